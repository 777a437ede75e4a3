/*
 * Serializable record pairing a name with a texture, a prefab and an array of maximum HP values.
 */
using UnityEngine;

[System.Serializable]
public class PirateTemplate
{
	public string NAME;
	public Texture2D _TEXTURE;
	public GameObject PREFAB;
	
	public float[] MAXHP;
}
