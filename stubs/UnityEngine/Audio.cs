// Stand-in for UnityEngine audio (Unity 4): clips with a length, sources that "play" for the clip's
// length in game time. Nothing is heard. Written for this project; it is not Unity.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode { Linear = 1 }

    public sealed class AudioClip : Object
    {
        readonly float m_Length;
        public AudioClip(string name, float length) { m_Name = name ?? ""; m_Length = length; }
        internal float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Loop;
        float m_Volume = 1f, m_Pitch = 1f, m_MinDistance = 1f, m_MaxDistance = 500f, m_Spread;
        AudioRolloffMode m_Rolloff;
        [NoClone] bool m_Playing;
        [NoClone] double m_EndTime;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = value < 0f ? 0f : (value > 1f ? 1f : value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
        public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
        public float spread { get { return m_Spread; } set { m_Spread = value; } }
        public AudioRolloffMode rolloffMode { get { return m_Rolloff; } set { m_Rolloff = value; } }

        public bool isPlaying
        {
            get { return m_Playing && Object.Alive(m_Clip) && (m_Loop || Runtime.time < m_EndTime); }
        }

        public void Play()
        {
            if (!Object.Alive(m_Clip)) { m_Playing = false; return; }
            m_Playing = true;
            float p = Math.Abs(m_Pitch);
            // The end time is fixed at Play, so later pitch changes don't move it as they would in
            // Unity, and a pitch near zero plays forever.
            m_EndTime = p < 1e-6f ? double.PositiveInfinity : Runtime.time + m_Clip.length / p;
        }

        public void Stop() { m_Playing = false; }
    }
}
