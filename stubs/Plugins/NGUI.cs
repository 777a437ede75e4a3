// Stand-in for NGUI 2.x (Tasharen Entertainment UI plug-in), written for this project from the
// game's calls: BetterList, the tweeners, widgets, panel, slider, camera, button message/sound and
// NGUITools.PlaySound. No drawing: widgets and panels only keep their values.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Forward = 1 }
}

/// <summary>Growable list with a public item count.</summary>
public class BetterList<T>
{
    T[] buffer = new T[8];
    public int size;
    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }
    public void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
        buffer[size++] = item;
    }
    public void Clear() { System.Array.Clear(buffer, 0, size); size = 0; }
    public bool Remove(T item)
    {
        int i = System.Array.IndexOf(buffer, item, 0, size);
        if (i < 0) return false;
        RemoveAt(i);
        return true;
    }
    public void RemoveAt(int index)
    {
        if (index < 0 || index >= size) return;
        size--;
        System.Array.Copy(buffer, index + 1, buffer, index, size - index);
        buffer[size] = default(T);
    }
}

/// <summary>
/// Animates a property from `from` (factor 0) to `to` (factor 1) over `duration` seconds of
/// unscaled time while enabled, then switches itself off. Play(forward) runs from the current
/// factor, Reset() goes back to the start of the current direction, Toggle() reverses.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    float factor;
    int dir = 1;
    public AnimationOrTween.Direction direction { get { return dir < 0 ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; } }

    public void Play(bool forward) { dir = forward ? 1 : -1; enabled = true; }
    public void Reset() { factor = dir > 0 ? 0f : 1f; }
    public void Toggle() { dir = factor >= 1f ? -1 : factor <= 0f ? 1 : -dir; enabled = true; }

    protected void Update()
    {
        // Pause menus set Time.timeScale to 0 and their tweens still run, as NGUI's do.
        float dt = Time.unscaledDeltaTime;
        factor = duration > 0f ? Mathf.Clamp01(factor + dir * dt / duration) : (dir > 0 ? 1f : 0f);
        Sample(factor);
        if (dir > 0 ? factor >= 1f : factor <= 0f) enabled = false;
    }

    protected abstract void Sample(float f);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float f) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, f)); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

/// <summary>Tints the UIWidget on its object, or else its renderer's material.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;
    protected override void Sample(float f)
    {
        Color c = Color.Lerp(from, to, f);
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) { w.color = c; return; }
        Renderer r = GetComponent<Renderer>();
        if (r != null && r.material != null) r.material.color = c;
    }
}

/// <summary>Fades the UIWidget on its object, or else its UIPanel.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    float own = 1f;
    public float alpha
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>(); if (w != null) return w.alpha;
            UIPanel p = GetComponent<UIPanel>(); if (p != null) return p.alpha;
            return own;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>(); if (w != null) { w.alpha = value; return; }
            UIPanel p = GetComponent<UIPanel>(); if (p != null) { p.alpha = value; return; }
            own = value;
        }
    }
    protected override void Sample(float f) { alpha = Mathf.Lerp(from, to, f); }
}

public class UIWidget : MonoBehaviour
{
    public enum Pivot { Left = 3, Center = 4 }
    Color mColor = Color.white;
    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public Pivot pivot { get; set; } = Pivot.Center;
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}

public class UISprite : UIWidget
{
    public string spriteName { get; set; }
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    /// <summary>Redraws the panel's widgets: nothing to draw in the stand-in.</summary>
    public void DrawUpdate() { }
}

public class UISlider : MonoBehaviour
{
    float mValue = 1f;
    public float sliderValue { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UICamera : MonoBehaviour
{
    /// <summary>The UI object under the pointer: none in the stand-in.</summary>
    public GameObject selectedObject2() { return null; }
}

/// <summary>On click, sends functionName to target (or its own object) with its own Transform.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    public void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        GameObject go = target != null ? target : gameObject;
        go.SendMessage(functionName, transform, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIButtonSound : MonoBehaviour
{
    public AudioClip audioClip;
    public float volume = 1f;
    internal float pitch = 1f;
    public void OnClick() { if (enabled) NGUITools.PlaySound(audioClip, volume, pitch); }
}

public static class NGUITools
{
    static GameObject soundObject;
    static readonly List<AudioSource> sources = new List<AudioSource>();

    /// <summary>Plays the clip on a free AudioSource of the kept "NGUI sound" object.</summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (clip == null) return null;
        if (soundObject == null) { soundObject = new GameObject("NGUI sound"); sources.Clear(); }
        AudioSource src = sources.Find(s => s != null && !s.isPlaying);
        if (src == null) { src = soundObject.AddComponent<AudioSource>(); sources.Add(src); }
        src.clip = clip; src.volume = volume; src.pitch = pitch; src.loop = false;
        src.Play();
        return src;
    }
}
