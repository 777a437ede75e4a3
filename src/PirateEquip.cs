/*
 * Field-only holder for one piece of equipment's skin, weapon name, combat numbers, price,
 * passive, upgrade level and ammo.
 */
using UnityEngine;

public class PirateEquip
{
	public int SKIN;
	public string WEAPON_NAME = "empty";
	public float DELAY;
	public float DAMAGE;
	public float DELAY_DAMAGE;
	public float KNOK;
	public float RANGE;
	public float PRICE;
	public int passive;
	public int upgradelevel=1;
	
	public int ammo_max;
	public int ammo;

}
