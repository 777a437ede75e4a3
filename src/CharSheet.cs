/*
 * Holds the character sheet's UI widgets and, each frame, tints the six attribute sprites by their
 * horizontal scale; the life, hunger and morale sprites are gathered in Start but not recolored
 * here.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharSheet : MonoBehaviour {

	public UISprite Hunger, Morale;
	public UISprite STAT_SPRITE_LEVEL;
	public UILabel STAT_TEXT_LEVEL;
	public UISprite STAT_SPRITE_SALARY;
	public UILabel STAT_TEXT_SALARY;
	public UISprite STAT_SPRITE_LIFE;
	public UILabel STAT_TEXT_LIFE;
	public UISprite STAT_SPRITE_STR;
	public UILabel STAT_TEXT_STR;
	public UISprite STAT_SPRITE_VIT;
	public UILabel STAT_TEXT_VIT;
	public UISprite STAT_SPRITE_INT;
	public UILabel STAT_TEXT_INT;
	public UISprite STAT_SPRITE_AGI;
	public UILabel STAT_TEXT_AGI;
	public UISprite STAT_SPRITE_DEX;
	public UILabel STAT_TEXT_DEX;
	public UISprite STAT_SPRITE_LUCK;
	public UILabel STAT_TEXT_LUCK;
	public UILabel STAT_TEXT_MORALE;
	public UILabel STAT_TEXT_HUNGER;
	public UILabel Equip1,Equip2,Equip3,Equip4;
	public UILabel Nimi;
	public UILabel AgeSalary;
	public UILabel INFO;
	/// <summary>
	/// Filled in Start, which Unity runs before the first Update, so the loop below never sees an
	/// empty list once the sheet is live.
	/// </summary>
	List<UISprite> Sprites = new List<UISprite>();
	List<UISprite> BasicSprites = new List<UISprite>();
	
	// Use this for initialization
	void Start ()
	{
		Sprites.Add (STAT_SPRITE_STR);
		Sprites.Add (STAT_SPRITE_VIT);
		Sprites.Add (STAT_SPRITE_INT);
		Sprites.Add (STAT_SPRITE_AGI);
		Sprites.Add (STAT_SPRITE_DEX);
		Sprites.Add (STAT_SPRITE_LUCK);
		BasicSprites.Add (STAT_SPRITE_LIFE);
		BasicSprites.Add (Hunger);
		BasicSprites.Add (Morale);
	}
	
	// Update is called once per frame
	void Update ()
	{
		for (int i=0; i<Sprites.Count; i++) {
			// Example: x scale 2 gives scale 0.5 and colour (1, 0.5, 0.1, 1), so wider bars shift
			// from white toward red; at x scale 4 green and blue reach 0, pure red.
			float scale = Sprites [i].transform.localScale.x / 4f;
			Sprites [i].color = new Color (1, 1 - scale, (1 - scale) / 5f, 1f);
		}
	}
}
