// Stand-in for the camera image effects CC_PhotoFilter, CC_Grayscale (Colorful), DepthOfField34 and
// Bloom (Unity Pro Standard Assets), written for this project from the game's calls: no rendering,
// the components keep their settings.
using UnityEngine;

public class CC_PhotoFilter : MonoBehaviour
{
    public Color color = Color.white;
    public float density = 0.35f;
}

public class CC_Grayscale : MonoBehaviour
{
    public float amount = 1f;
}

public class DepthOfField34 : MonoBehaviour { }

public class Bloom : MonoBehaviour
{
    public float bloomIntensity = 0.5f;
    /// <summary>Switches the effect on.</summary>
    public void Enabling() { enabled = true; }
    /// <summary>Switches the effect off.</summary>
    public void Disabling() { enabled = false; }
}
