// Stand-in for Light2D (2D light and shadow plug-in), written for this project from the game's
// calls: no lighting is rendered, the light keeps its settings.
using UnityEngine;

public class Light2D : MonoBehaviour
{
    public Color LightColor { get; set; } = Color.white;
    public float LightRadius { get; set; } = 1f;
    public LayerMask ShadowLayer { get; set; }
}
