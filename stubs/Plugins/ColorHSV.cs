// Stand-in for the community script ColorHSV (a colour in hue, saturation, value), written for
// this project from the game's calls: each part in 0..1, ToColor() converts to RGB.
using UnityEngine;

public class ColorHSV
{
    float h, s, v;

    public ColorHSV(float h, float s, float v) { this.h = h; this.s = s; this.v = v; }

    public Color ToColor()
    {
        float hue = (h - Mathf.Floor(h)) * 6f, sat = Mathf.Clamp01(s), val = Mathf.Clamp01(v);
        int sector = (int)hue % 6;
        float f = hue - Mathf.Floor(hue);
        float p = val * (1f - sat), q = val * (1f - sat * f), t = val * (1f - sat * (1f - f));
        switch (sector)
        {
            case 0: return new Color(val, t, p);
            case 1: return new Color(q, val, p);
            case 2: return new Color(p, val, t);
            case 3: return new Color(p, q, val);
            case 4: return new Color(t, p, val);
            default: return new Color(val, p, q);
        }
    }
}
