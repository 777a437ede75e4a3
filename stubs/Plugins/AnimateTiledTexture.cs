// Stand-in for the community script AnimateTiledTexture (sprite sheet frames on a material),
// written for this project from the game's calls: _sprite is the frame index and ApplyOffset()
// moves the material's texture offset to that frame of a columns x rows sheet.
using UnityEngine;

public class AnimateTiledTexture : MonoBehaviour
{
    internal int columns = 1;
    internal int rows = 1;
    public int _sprite;

    public void ApplyOffset()
    {
        Renderer r = GetComponent<Renderer>();
        if (r == null || r.material == null) return;
        int c = Mathf.Max(columns, 1), n = Mathf.Max(rows, 1);
        r.material.SetTextureOffset("_MainTex", new Vector2((float)(_sprite % c) / c, (float)(_sprite / c) / n));
    }
}
