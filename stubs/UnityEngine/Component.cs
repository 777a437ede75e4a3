// Stand-in for UnityEngine.Component / Behaviour / MonoBehaviour and coroutines (Unity 4).
// Written for this project; it is not Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NoClone] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject?.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public Camera camera { get { return m_GameObject.GetComponent<Camera>(); } }
        public Collider collider { get { return m_GameObject.GetComponent<Collider>(); } }
        public ParticleSystem particleSystem { get { return m_GameObject.GetComponent<ParticleSystem>(); } }
        public Renderer renderer { get { return m_GameObject.GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return m_GameObject.GetComponent<Rigidbody>(); } }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                // Only MonoBehaviours react to this flag. For any other Behaviour it is only
                // stored, so disabling an AudioSource here leaves isPlaying unchanged, while Unity
                // stops its sound.
                if (this is MonoBehaviour mb) Runtime.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NoClone] internal bool m_Awoken, m_Live, m_Started, m_StartQueued;
        [NoClone] internal List<Coroutine> m_Coroutines;
        [NoClone] internal LifeInfo m_Life;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Runtime.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitFrame;
        internal double waitUntil = -1;
        internal Coroutine waitFor;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
