using UnityEngine;

/// <summary>
/// A weapon type in Equips.Weapons or Equips.RangedWeapons. Each float pair is (minimum, maximum).
/// </summary>
[System.Serializable]
public class WeaponTemplate
{
	public string TAG = "";
	public int[] textures = new int[0];
	public float[] DELAY = new float[2];
	public float[] DAMAGE = new float[2];
	public float[] KNOK = new float[2];
	public float[] RANGE = new float[2];
	public float DELAY_DAMAGE;
	public int[] AMMO = new int[2];
}

/// <summary>
/// An unlock entry: WEAPON_ID is a weapon template (TAG "melee" or "ranged") or a tile index
/// (TAG "food", "ship", "goods").
/// </summary>
[System.Serializable]
public class WeaponProgression
{
	public int LV_REQUIRED;
	public int COMBINED_LV_REQUIRED;
	public string TAG = "";
	public int WEAPON_ID;
}

/// <summary>
/// The GROUP numbers of the crew's station jobs.
/// </summary>
public enum Groups
{
	Guardian = 2,
	Cooker = 3,
	Carpenter = 4,
	Animal_Collector = 5,
	Landlubber = 6,
	Gunner = 7,
	Leader = 8,
	Captain = 10
}

/// <summary>
/// Item teams: the enemy ship's crew and items are team 2.
/// </summary>
public enum GOODTEAM
{
	TEAM_PIRATES = 2
}
