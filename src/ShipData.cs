/*
 * Runs one ship's crew of Pirate objects. It creates and levels them, dresses their sprites, and
 * moves them along grapple lines between ship and island. It also resolves melee, ranged and blast
 * damage, and turns the dead into ragdolls, pieces and loot. FixedUpdate drives it all: each step
 * it refreshes the gold label, rescans ship parts every 0.1 s, updates every member, fires and
 * advances grapples, and keeps the character card in step with Engine.instance.selected_pirate.
 * Damage flows from TakeDamage to TakingDamage_Passive to KillPirate, which removes the member
 * from Crew; DamageHull and SpawnCannon can call each other, so one blast can set off more. Deck
 * and island points come from rows of downward raycasts, with Vector3.zero as the failure value
 * that callers check.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class ShipData : MonoBehaviour
{
	public GameObject parent;
	/// <summary>
	/// Supplies OurAvgLevels, which sets the level of pirates generated by AddCrew.
	/// </summary>
	internal SimulationLogics SIM_LOGIC = new SimulationLogics();

		/// <summary>
		/// Shown in the gold label on every FixedUpdate; a change in its text replays the label's
		/// scale and colour tweens.
		/// </summary>
		internal int GOLD = 0;

	/// <summary>
	/// Every member aboard, of any team. Lookups in this class and Engine.instance.selected_pirate
	/// use indices into it, and those indices shift when KillPirate removes a member.
	/// </summary>
	internal BetterList<Pirate> Crew = new BetterList<Pirate>();

	/// <summary>
	/// Filled in Start and again every 0.1 s in FixedUpdate. DamageHullInternal writes null into
	/// the slots of destroyed parts in this same array, and they stay null until the next rescan.
	/// </summary>
	internal ShipItemData[] ShipItems = new ShipItemData[0];
	internal BetterList<Item> ITEMS = new BetterList<Item>();
	internal float ourhp;
	internal float ourmaxhp = 0.1f;
	internal float enhp;
	internal float enmaxhp = 0.1f;
	internal int enemies = 0;
	internal int allies = 0;
	/// <summary>
	/// Read by DamageHull when it decides whether surviving non-crew pirates are sent at our ship.
	/// </summary>
	internal int allies_ship = 0, allies_land = 0;

	/// <summary>
	/// Counts members whose TEAM equals team; an empty crew or an unused team number gives 0.
	/// </summary>
	internal int Pirates (int team)
	{
		int count = 0;

		for (int J = 0; J < Crew.size; J++) {
			if (Crew [J].STATS.TEAM == team) {
				++count;
			}
		}

		return count;
		
	}

	/// <summary>
	/// Returns the index in Crew of the first member who is on another team, is not on a grapple
	/// and stands more than 10 units from we horizontally. Returns -1 when none qualifies. Only x
	/// is compared, so height never rules a target out.
	/// </summary>
	internal int FindAnyTargetForCannon(Pirate we)
	{
		for (int i =0; i<Crew.size; i++)
		{
			if(Crew[i].STATS.TEAM != we.STATS.TEAM && Crew[i].STATS.OnHook == null)
			{
				if(Mathf.Abs(Crew[i].prefab.transform.position.x - 
				             we.prefab.transform.position.x) > 10f)
				{
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Time after which FixedUpdate next rescans ShipItems; it starts at 0, so the first step
	/// rescans.
	/// </summary>
	private float updatedelay;

	/// <summary>
	/// Returns true when any member other than index we is heading to exactly pos, so a true result
	/// means pos is already claimed; an empty crew gives false. Unity's Vector3 == allows a tiny
	/// tolerance, so points that are nearly identical count as the same.
	/// </summary>
	public bool LocationNotTargetedByOthersThan(Vector3 pos, int we)
	{
		for (int i =0; i<Crew.size; i++)
		{
			if(Crew[i].goingto == pos && we!=i)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when any member of any team stands within range_x horizontally and range_y vertically
	/// of pos; both bounds are strict and z is ignored.
	/// </summary>
	public bool PiratesNear(Vector3 pos, float range_x, float range_y)
	{
		for (int i =0; i<Crew.size; i++)
		{
			if(Mathf.Abs(Crew[i].prefab.transform.position.x - pos.x) < range_x)
			{
				if(Mathf.Abs(Crew[i].prefab.transform.position.y - pos.y) < range_y)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Compares TARGET by reference and skips the member at index we, so a pirate's own target
	/// never counts against itself.
	/// </summary>
	public bool IsTargetedByAnybody(Pirate tar, int we)
	{
		for (int i =0; i<Crew.size; i++)
		{
			if(Crew[i].STATS.TARGET == tar && we!=i)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Every member whose goingto equals pos is given the far point (1000,1000,1000) instead, so
	/// LocationNotTargetedByOthersThan stops reporting pos as claimed.
	/// </summary>
	public void ResetGoingTo(Vector3 pos)
	{
		for (int i =0; i<Crew.size; i++)
		{
			if(Crew[i].goingto == pos)
			{
				Crew[i].goingto = new Vector3(1000f,1000f,1000f);
			}
		}
	}

	/// <summary>
	/// Clears TARGET on every member aimed at victim; KillPirate calls this so that no one keeps
	/// chasing a removed body.
	/// </summary>
	public void EraseTarget(Pirate victim)
	{
		for (int i =0; i<Crew.size; i++)
		{
			if(Crew[i].STATS.TARGET == victim)
			{
				Crew[i].STATS.TARGET = null;
			}
		}
	}
	
	/// <summary>
	/// Returns a launch velocity in units per second that carries a projectile from
	/// startingPosition to targetPosition. SpawnCannon passes lob 0.55 and _time 4.5. With a 0.02 s
	/// fixed step that gives stepCount 225 and flightSteps 123.75, so a lob below 1 shortens the
	/// flight to part of _time.
	/// </summary>
	public Vector3 GetTrajectoryVelocity(Vector3 startingPosition, Vector3 targetPosition, float lob, Vector3 gravity, float _time){
		float timeStep = Time.fixedDeltaTime; // time of single frame
		
		// Rounded up, so a _time that is not a whole number of steps still gets a full last step.
		float stepCount = Mathf.Ceil( _time / timeStep);
		float flightSteps = lob * stepCount;
		
		Vector3 gravityPerStep = timeStep * timeStep * gravity;
		
		// Closed-form launch velocity: solves for a start velocity that reaches the target after
		// flightSteps fixed steps under gravity. The (n*n + n)/2 factor is the sum 1..n of per-step
		// gravity increments, so the fall is stepped the same way the physics loop steps it.
		// flightSteps must be non-zero, so lob and _time must both be positive.
		Vector3 finalvelocity = ((startingPosition + (flightSteps*flightSteps + flightSteps)*gravityPerStep/2 - targetPosition) * -1) / flightSteps;
		
		// The formula above yields a displacement per step; dividing by timeStep turns it into
		// units per second.
		finalvelocity /= timeStep;
		
		return finalvelocity;
	}
	
	/// <summary>
	/// Caches the ship parts once before the first FixedUpdate, which rescans them later.
	/// </summary>
	void Start () {
		ShipItems = GetComponentsInChildren<ShipItemData>();
	}
	
	/// <summary>
	/// Builds a Pirate from the Engine.instance.Pirates entry at _index, instantiates its prefab
	/// and adds it to Crew. With randomize false, only team, name, size and prefab are set, and the
	/// look stays as the prefab has it. With randomize true, stats, gear, abilities, level and
	/// salary are rolled, and RandomizeLook dresses the sprite. A pos of Vector3.zero places the
	/// pirate on the deck through Spawn; any other pos is used as given.
	/// </summary>
	public Pirate AddCrew(string _name, int _index, int _team, Vector3 pos, bool randomize = false)
	{
		Pirate pi = new Pirate();
		
		pi.STATS.TEAM = _team;
		pi.name = _name;
		
        // Size is rolled from 1.8 to 2.2 and becomes a uniform scale in RandomizeLook.
        pi.STATS.SIZE = UnityEngine.Random.Range(1.8f, 2.2f);
		
        pi.prefab = Instantiate(Engine.instance.Pirates[_index].PREFAB) as GameObject;
		pi.prefab.name = pi.name;
		pi.prefab_index = _index;
		if(randomize)
		{
			pi.Init();
			// Only prefab 0 gets a voice: voice1 to voice9, because the integer Range excludes its
			// maximum, and a pitch from 0.9 to 2.1.
			if(_index == 0)
			{
				pi.STATS.voice = "voice" + UnityEngine.Random.Range(1,10).ToString();
				pi.STATS.voice_pitch = UnityEngine.Random.Range(0.9f,2.1f);
			}

			// These are integer ranges, so the maxima run from 700 to 999; hunger and morale start
			// full.
			pi.STATS.HUNGER_MAX = Random.Range(700, 1000);
			pi.STATS.HUNGER = pi.STATS.HUNGER_MAX;
			pi.STATS.MORALE_MAX = Random.Range(700, 1000);
			pi.STATS.MORALE = pi.STATS.MORALE_MAX;

			pi.STATS.AGE = Random.Range(1,11);
			pi.STATS.base_crap = Random.Range(7,14);
			pi.STATS.crap = 0;
			
			bool dead = false;
			// This replaces the AGE rolled just above. The inner Range gives 2 to 4, so the offset
			// runs from -2 up to 1, 2 or 3. With a crew average of 5, the level lands between 3
			// and 8. A result at or below zero becomes 1.
			pi.STATS.AGE = SIM_LOGIC.OurAvgLevels() + Random.Range(-2, Random.Range(2, 5));
			if(pi.STATS.AGE <= 0)
			{
				pi.STATS.AGE = 1;
			}
			
			// Weapons are rolled only for non-animals. EQUIP1 is rolled with true and EQUIP2 with
			// false as the first argument, both at the pirate's level, and EQUIP3 starts empty at
			// -1.
			if(pi.STATS.ANIMAL == 0)
			{
				pi.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, (int)pi.STATS.AGE, _index, -1);
				pi.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, (int)pi.STATS.AGE, _index, -1);
				pi.STATS.EQUIP3 = -1;
				// Team 2 pirates get their EQUIP2 entry's ammo refilled to ammo_max when that
				// entry tracks ammo; an entry with ammo_max 0 is left alone.
				if(pi.STATS.EQUIP2 != -1 && _team == 2)
				{
					if(Engine.instance.Equips.ITEMS[pi.STATS.EQUIP2].ammo_max > 0)
					{
						Engine.instance.Equips.ITEMS[pi.STATS.EQUIP2].ammo = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP2].ammo_max;
					}
				}
			}


			pi.STATS.ABILITY1 = pi.STATS.AddAbility();
			pi.STATS.ABILITY2 = pi.STATS.AddAbility();

			// classRoll is 2 to 8 and is passed to every LevelUp below, where it is matched
			// against Groups values; a roll that matches none of them gives no class bonus.
			int classRoll = Random.Range(2, 9);
			
			List<int> random_stats = new List<int>();
			// Six rolls of 4 to 8, one per attribute, in the order STR, VIT, INT, AGI, DEX, LUCK.
			for(int i=0; i<6; i++)
			{

				random_stats.Add(Random.Range(4,9));
			}
			
			pi.STATS.STR = random_stats[0];
			pi.STATS.VIT = random_stats[1];
			pi.STATS.INT = random_stats[2];
			pi.STATS.AGI = random_stats[3];
			pi.STATS.DEX = random_stats[4];
			pi.STATS.LUCK = random_stats[5];

			// Each base is 10 plus ten times its roll, so it runs from 50 to 90 and drives that
			// attribute's growth curve in LevelUp; for example, a roll of 6 gives a base of 70.
			pi.STATS.BASE_STR = 10+((int)pi.STATS.STR * 10);
			pi.STATS.BASE_VIT = 10+((int)pi.STATS.VIT * 10);
			pi.STATS.BASE_INT = 10+((int)pi.STATS.INT * 10);
			pi.STATS.BASE_AGI = 10+((int)pi.STATS.AGI * 10);
			pi.STATS.BASE_DEX = 10+((int)pi.STATS.DEX * 10);
			pi.STATS.BASE_LUCK = 10+((int)pi.STATS.LUCK * 10);

			// MAXHP holds a [min, max] pair for this prefab; BASE_HP feeds the LIFE_MAX formula in
			// LevelUp.
			pi.STATS.BASE_HP = Random.Range(Engine.instance.Pirates[_index].MAXHP[0],Engine.instance.Pirates[_index].MAXHP[1]);
			pi.STATS.BASE_XP = Random.Range(90, 300);

			// AGE already equals targetLevel and each LevelUp raises it, so the loop applies the
			// growth steps for levels targetLevel+1 up to twice targetLevel; AGE is then set back
			// to targetLevel. For targetLevel 3 the steps are 4, 5 and 6.
			int targetLevel = (int)pi.STATS.AGE;

			for(int i =0; i<targetLevel; i++)
			{
				LevelUp(pi, classRoll, true);
			}
			pi.STATS.AGE = targetLevel;

			// Salary is EXP() plus 400 minus BASE_XP: a BASE_XP of 100 adds 300, and one of 299
			// adds 101.
			pi.STATS.SALARY = (int)pi.STATS.EXP() + (400f-pi.STATS.BASE_XP);
			if(dead)
			{
				pi.STATS.SALARY = 0;
			}
			RandomizeLook(pi, _index, randomize);
		}
		
		// Runs for both randomized and plain pirates, after the look has been set.
		pi.tween_rotate = pi.prefab.GetComponent<TweenRotation>();
		pi.SPRITE_SLICE = pi.prefab.GetComponentInChildren<Sliceable>();
		// Spawn receives the crew count before the Add, so each new member gets its own depth
		// offset.
		if(pos == Vector3.zero)
		{
			Spawn(pi.prefab, Crew.size);
		}
		else
		{
			pi.prefab.transform.position = pos;
		}
		Crew.Add(pi);
		return pi;
	}
	
	/// <summary>
	/// Raises AGE by one and adds to each attribute the difference between its growth curve at the
	/// new level and at the previous one. It then adds the class bonus and recomputes LIFE_MAX.
	/// generator true marks a silent level-up from AddCrew: no sound, effect or text, and LIFE is
	/// refilled. With generator false, LIFE is left as it is. XP resets to 0 on each call, and a
	/// call at AGE 99 does nothing.
	/// </summary>
	internal void LevelUp(Pirate pi, int _class, bool generator)
	{
		if(pi.STATS.AGE == 99)
		{
			return;
		}
		pi.STATS.AGE+=1;
		pi.STATS.XP = 0;
		if(!generator)
		{
			SFX.instance.PlaySound2("levelup", false, Vector3.zero, 1);
			Engine.instance.OtherEffect(pi.prefab.transform.position, 14);
			Engine.instance.DisplayText(Color.white, "[7FFF00]LEVEL[-] [FFFFFF]"+ pi.STATS.AGE +"[-]", 3f, 
			                            pi.prefab.transform.position, 
			                            new Vector3(0f, 2f, 0f)); 
		}
		int base_stat = (int)pi.STATS.BASE_STR;
		// The curve is 1 + base/50 + AGE*(2*base + AGE)/3/99, with base/50 as integer division.
		// For base 70, level 10 gives 2 + 500/99, which truncates to 7, and level 9 gives 2 +
		// 447/99, which truncates to 6, so STR gains 1. Because each level adds new minus
		// previous, the gains over many levels add up to the curve at the last level minus the
		// curve at the first.
		int new_stat = (int)(1 + Mathf.Ceil(base_stat/50) + (pi.STATS.AGE * ((2 * base_stat + pi.STATS.AGE)/3f) )/ 99);
		int prev_stat = (int)(1 + Mathf.Ceil(base_stat/50) + ((pi.STATS.AGE-1) * ((2 * base_stat + (pi.STATS.AGE-1))/3f) )/ 99);
		pi.STATS.STR += new_stat - prev_stat;

		base_stat = (int)pi.STATS.BASE_VIT;
		new_stat = (int)(1 + Mathf.Ceil(base_stat/50) + (pi.STATS.AGE * ((2 * base_stat + pi.STATS.AGE)/3f) )/ 99);
		prev_stat =(int)(1 + Mathf.Ceil(base_stat/50) + ((pi.STATS.AGE-1) * ((2 * base_stat + (pi.STATS.AGE-1))/3f) )/ 99);
		pi.STATS.VIT += new_stat - prev_stat;

		base_stat = (int)pi.STATS.BASE_INT;
		new_stat = (int)(1 + Mathf.Ceil(base_stat/50) + (pi.STATS.AGE * ((2 * base_stat + pi.STATS.AGE)/3f) )/ 99);
		prev_stat = (int)(1 + Mathf.Ceil(base_stat/50) + ((pi.STATS.AGE-1) * ((2 * base_stat + (pi.STATS.AGE-1))/3f) )/ 99);
		pi.STATS.INT += new_stat - prev_stat;
		
		base_stat = (int)pi.STATS.BASE_DEX;
		new_stat = (int)(1 + Mathf.Ceil(base_stat/50) + (pi.STATS.AGE * ((2 * base_stat + pi.STATS.AGE)/3f) )/ 99);
		prev_stat = (int)(1 + Mathf.Ceil(base_stat/50) + ((pi.STATS.AGE-1) * ((2 * base_stat + (pi.STATS.AGE-1))/3f) )/ 99);
		pi.STATS.DEX += new_stat - prev_stat;
		
		base_stat = (int)pi.STATS.BASE_AGI;
		new_stat = (int)(1 + Mathf.Ceil(base_stat/50) + (pi.STATS.AGE * ((2 * base_stat + pi.STATS.AGE)/3f) )/ 99);
		prev_stat = (int)(1 + Mathf.Ceil(base_stat/50) + ((pi.STATS.AGE-1) * ((2 * base_stat + (pi.STATS.AGE-1))/3f) )/ 99);
		pi.STATS.AGI += new_stat - prev_stat;
		
		base_stat = (int)pi.STATS.BASE_LUCK;
		new_stat = (int)(1 + Mathf.Ceil(base_stat/50) + (pi.STATS.AGE * ((2 * base_stat + pi.STATS.AGE)/3f) )/ 99);
		prev_stat = (int)(1 + Mathf.Ceil(base_stat/50) + ((pi.STATS.AGE-1) * ((2 * base_stat + (pi.STATS.AGE-1))/3f) )/ 99);
		pi.STATS.LUCK += new_stat - prev_stat;
		
		// Class bonuses stack on the curve gains at every level. Integer Range excludes its
		// maximum, so Range(1, 3) gives 1 or 2, and the Gunner's Range(1, 2) always gives 1.
		if(_class == (int)Groups.Guardian)
		{
			pi.STATS.STR += 2f;
			pi.STATS.VIT += UnityEngine.Random.Range(1, 3);
			pi.STATS.DEX += UnityEngine.Random.Range(0, 2);
		}
		if(_class == (int)Groups.Cooker)
		{
			pi.STATS.VIT += UnityEngine.Random.Range(0, 2);
			pi.STATS.INT += UnityEngine.Random.Range(1, 3);
			pi.STATS.DEX += 1;
			pi.STATS.AGI += 1;
		}
		if(_class == (int)Groups.Carpenter)
		{
			pi.STATS.STR += 1;
			pi.STATS.VIT += UnityEngine.Random.Range(2, 4);
			pi.STATS.DEX += 1;
			pi.STATS.AGI += 1;
		}
		if(_class == (int)Groups.Animal_Collector)
		{
			pi.STATS.STR += 1;
			pi.STATS.VIT += 1;
			pi.STATS.DEX += 1;
			pi.STATS.INT += UnityEngine.Random.Range(0, 2);
			pi.STATS.LUCK += UnityEngine.Random.Range(1, 3);
		}
		if(_class == (int)Groups.Landlubber)
		{
			pi.STATS.INT += UnityEngine.Random.Range(0, 3);
			pi.STATS.DEX += UnityEngine.Random.Range(2, 4);
			pi.STATS.AGI += UnityEngine.Random.Range(2, 4);
			pi.STATS.LUCK += UnityEngine.Random.Range(0, 2);
		}
		if(_class == (int)Groups.Gunner)
		{
			pi.STATS.VIT += 1;
			pi.STATS.DEX += UnityEngine.Random.Range(2, 5);
			pi.STATS.LUCK += UnityEngine.Random.Range(1, 2);
		}
		if(_class == (int)Groups.Captain)
		{
			pi.STATS.STR += 1;
			pi.STATS.VIT += 1;
			pi.STATS.INT += 1;
			pi.STATS.DEX += 1;
			pi.STATS.AGI += 1;
			pi.STATS.LUCK += 1;
		}


		// LIFE_MAX is BASE_HP/2 plus AGE*(5*(BASE_HP + AGE) + 2*VIT)/3/99, using VIT after this
		// level's gains. With BASE_HP 100, AGE 10 and VIT 60, that is 50 + 10*(550 + 120)/3/99,
		// about 72.6.
		pi.STATS.LIFE_MAX = pi.STATS.BASE_HP/2f + (pi.STATS.AGE * ((5f * (pi.STATS.BASE_HP + pi.STATS.AGE) + 2 * pi.STATS.VIT)/3f) )/ 99;
		if(generator)
		{
			pi.STATS.LIFE = pi.STATS.LIFE_MAX;
		}
	}
	
	/// <summary>
	/// Sets textures and tint colours on the pirate's body material, choosing from the
	/// Engine.instance.Equips lists by prefab _index. With randomize true, every part is rolled and
	/// the choice is saved into STATS. With false, the indices and colours already saved in STATS
	/// are reapplied, so the same look can be rebuilt. Prefabs 5, 2 and 3 set only skin and face
	/// and then return, leaving hair, clothes and weapon skin untouched.
	/// </summary>
	internal void RandomizeLook(Pirate pirate, int _index, bool randomize)
	{
		// Reading .material gives this renderer its own material instance, so the textures set
		// below change this pirate only.
		Material bodyMaterial = pirate.prefab.GetComponentInChildren<Renderer>().material;
		
		Material weaponMaterial = pirate.Weapon.GetComponent<Renderer>().material;
		
		float limit_min = 0f;
		float limit_max = 1f;
		
		pirate.prefab.transform.localScale = new Vector3(pirate.STATS.SIZE, pirate.STATS.SIZE, pirate.STATS.SIZE);
		//Skin
		bodyMaterial.SetTexture("_MainTex", Engine.instance.Pirates[_index]._TEXTURE);
		// Prefabs 5, 2 and 3 each pick a face from their own list and tint it white when it is
		// rolled. Prefab 3 also replaces EQUIP1 with a level-1 roll before returning. A texture
		// list is read only when it is non-empty, so an empty list leaves that layer unchanged.
		if(_index == 5)
		{
			if(Engine.instance.Equips.Boss.Count > 0)
			{
				int faceIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Boss.Count);
				if(!randomize)
				{
					faceIndex = pirate.STATS.FACE;
				}
				bodyMaterial.SetTexture("_Face", Engine.instance.Equips.Boss[faceIndex]);
				pirate.STATS.FACE = faceIndex;
				
				ColorHSV randomFaceHsv = new ColorHSV(UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max));
				Color faceColor = Color.white;
				if(!randomize)
				{
					faceColor = pirate.STATS.COLOR_FACE;
				}
				pirate.STATS.COLOR_FACE = faceColor;
				
				bodyMaterial.SetColor("_FaceColor", faceColor);
			}
			return;
		}
		else if(_index == 2)
		{
			if(Engine.instance.Equips.Parrots.Count > 0)
			{
				int faceIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Parrots.Count);
				if(!randomize)
				{
					faceIndex = pirate.STATS.FACE;
				}
				bodyMaterial.SetTexture("_Face", Engine.instance.Equips.Parrots[faceIndex]);
				pirate.STATS.FACE = faceIndex;
				
				ColorHSV randomFaceHsv = new ColorHSV(UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max));
				Color faceColor = Color.white;
				if(!randomize)
				{
					faceColor = pirate.STATS.COLOR_FACE;
				}
				pirate.STATS.COLOR_FACE = faceColor;
				
				bodyMaterial.SetColor("_FaceColor", faceColor);
			}
			return;
		}
		else if(_index == 3)
		{
			if(Engine.instance.Equips.Dogs.Count > 0)
			{
				int faceIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Dogs.Count);
				if(!randomize)
				{
					faceIndex = pirate.STATS.FACE;
				}
				bodyMaterial.SetTexture("_Face", Engine.instance.Equips.Dogs[faceIndex]);
				pirate.STATS.FACE = faceIndex;
				
				ColorHSV randomFaceHsv = new ColorHSV(UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max));
				Color faceColor = Color.white;
				if(!randomize)
				{
					faceColor = pirate.STATS.COLOR_FACE;
				}
				pirate.STATS.COLOR_FACE = faceColor;
				
				bodyMaterial.SetColor("_FaceColor", faceColor);
			}
			
			//Equipping, again..
			pirate.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 1, _index, 7);
			Debug.Log(pirate.STATS.EQUIP1 + " WEP");
			return;
		}
		else if(_index == 1)
		{
			// Prefab 1 takes its face from Face_Tribe and tints it white when it is rolled.
			if(Engine.instance.Equips.Face.Count > 0)
			{
				int faceIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Face_Tribe.Count);
				if(!randomize)
				{
					faceIndex = pirate.STATS.FACE;
				}
				bodyMaterial.SetTexture("_Face", Engine.instance.Equips.Face_Tribe[faceIndex]);
				pirate.STATS.FACE = faceIndex;
				
				ColorHSV randomFaceHsv = new ColorHSV(UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max));
				Color faceColor = Color.white;
				if(!randomize)
				{
					faceColor = pirate.STATS.COLOR_FACE;
				}
				pirate.STATS.COLOR_FACE = faceColor;
				
				bodyMaterial.SetColor("_FaceColor", faceColor);
				
			}
			
		}
		else
		{
			// Every other prefab index draws its face from Face, with a random HSV tint whose
			// three channels each run from 0 to 1.
			if(Engine.instance.Equips.Face.Count > 0)
			{
				int faceIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Face.Count);
				if(!randomize)
				{
					faceIndex = pirate.STATS.FACE;
				}
				bodyMaterial.SetTexture("_Face", Engine.instance.Equips.Face[faceIndex]);
				pirate.STATS.FACE = faceIndex;
				
				ColorHSV randomFaceHsv = new ColorHSV(UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max));
				Color faceColor = randomFaceHsv.ToColor();
				if(!randomize)
				{
					faceColor = pirate.STATS.COLOR_FACE;
				}
				pirate.STATS.COLOR_FACE = faceColor;
				
				bodyMaterial.SetColor("_FaceColor", faceColor);
				
			}
		}
		
		//Hair
		if(_index == 4)
		{
			// Prefab 4 draws hair from Hair_Skeleton and tints it white when it is rolled; all
			// other prefabs draw from Hair with a random tint.
			if(Engine.instance.Equips.Hair_Skeleton.Count > 0)
			{
				int hairIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Hair_Skeleton.Count);
				if(!randomize)
				{
					hairIndex = pirate.STATS.HAIR;
				}
				bodyMaterial.SetTexture("_Hair", Engine.instance.Equips.Hair_Skeleton[hairIndex]);
				pirate.STATS.HAIR = hairIndex;
				Color hairColor = Color.white;
				if(!randomize)
				{
					hairColor = pirate.STATS.COLOR_HAIR;
				}
				pirate.STATS.COLOR_HAIR = hairColor;
				bodyMaterial.SetColor("_HairColor", hairColor );
			}
			
		}
		else
		{
			if(Engine.instance.Equips.Hair.Count > 0)
			{
				int hairIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Hair.Count);
				if(!randomize)
				{
					hairIndex = pirate.STATS.HAIR;
				}
				bodyMaterial.SetTexture("_Hair", Engine.instance.Equips.Hair[hairIndex]);
				pirate.STATS.HAIR = hairIndex;
				ColorHSV randomHsv = new ColorHSV(UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max));
				Color hairColor = randomHsv.ToColor();
				if(!randomize)
				{
					hairColor = pirate.STATS.COLOR_HAIR;
				}
				pirate.STATS.COLOR_HAIR = hairColor;
				bodyMaterial.SetColor("_HairColor", hairColor );
				
			}
		}
		//Shirt
		if(Engine.instance.Equips.Shirt.Count > 0)
		{
			// Shirt, jacket and accessory follow one pattern. Each rolls an index and an HSV tint,
			// or reuses STATS when not randomizing, then stores both back so they can be reapplied
			// later.
			int shirtIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Shirt.Count);
			if(!randomize)
			{
				shirtIndex = pirate.STATS.SHIRT;
			}
			bodyMaterial.SetTexture("_Shirt", Engine.instance.Equips.Shirt[shirtIndex]);
			pirate.STATS.SHIRT = shirtIndex;
			ColorHSV randomHsv = new ColorHSV(UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max));
			Color shirtColor = randomHsv.ToColor();
			if(!randomize)
			{
				shirtColor = pirate.STATS.COLOR_SHIRT;
			}
			pirate.STATS.COLOR_SHIRT = shirtColor;
			bodyMaterial.SetColor("_ShirtColor", shirtColor );
		}
		
		//Jacket
		if(Engine.instance.Equips.Jacket.Count > 0)
		{
			int jacketIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Jacket.Count);
			if(!randomize)
			{
				jacketIndex = pirate.STATS.JACKET;
			}
			bodyMaterial.SetTexture("_Jacket", Engine.instance.Equips.Jacket[jacketIndex]);
			pirate.STATS.JACKET = jacketIndex;
			ColorHSV randomHsv = new ColorHSV(UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max));
			Color jacketColor = randomHsv.ToColor();
			if(!randomize)
			{
				jacketColor = pirate.STATS.COLOR_JACKET;
			}
			pirate.STATS.COLOR_JACKET = jacketColor;
			bodyMaterial.SetColor("_JacketColor", jacketColor );
		}
		
		//Acc
		if(Engine.instance.Equips.Acc1.Count > 0)
		{
			int accIndex = UnityEngine.Random.Range(0, Engine.instance.Equips.Acc1.Count);
			if(!randomize)
			{
				accIndex = pirate.STATS.ACC1;
			}
			bodyMaterial.SetTexture("_Acc", Engine.instance.Equips.Acc1[accIndex]);
			pirate.STATS.ACC1 = accIndex;
			ColorHSV randomHsv = new ColorHSV(UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max), UnityEngine.Random.Range(limit_min, limit_max));
			Color accColor = randomHsv.ToColor();
			if(!randomize)
			{
				accColor = pirate.STATS.COLOR_ACC1;
			}
			pirate.STATS.COLOR_ACC1 = accColor;
			bodyMaterial.SetColor("_AccColor", accColor );
		}
		
		//Weapon
		if(Engine.instance.Equips.Weapons.Count > 0)
		{
			Debug.Log(pirate.name + " " + pirate.STATS.EQUIP1 + " " + Engine.instance.Equips.ITEMS.Count);
			// The weapon skin is set only when EQUIP1 indexes ITEMS; -1 or an out-of-range value
			// leaves the weapon texture unchanged.
			if(pirate.STATS.EQUIP1 < Engine.instance.Equips.ITEMS.Count && pirate.STATS.EQUIP1 != -1)
			{
				int skin = Engine.instance.Equips.ITEMS[pirate.STATS.EQUIP1].SKIN;
				
				weaponMaterial.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
			}
		}
	}
	
	/// <summary>
	/// Puts a random Blood texture, tinted white, on the body's second accessory slot and records
	/// its index in ACC2; nothing changes when Blood is empty. Both KillPirate overloads call this
	/// after the body becomes a ragdoll.
	/// </summary>
	private void ApplyBlood(Pirate pirate)
	{
		Material bodyMaterial = 
			pirate.prefab.transform.FindChild("Sprite").gameObject.GetComponentInChildren<Renderer>().material;
		if (Engine.instance.Equips.Blood.Count > 0) {
			int bloodIndex = UnityEngine.Random.Range (0, Engine.instance.Equips.Blood.Count);
			bodyMaterial.SetTexture("_Acc2", Engine.instance.Equips.Blood [bloodIndex]);
			
			bodyMaterial.SetColor("_AccColor2", Color.white);
			pirate.STATS.ACC2 = bloodIndex;

		}
	}
	
	/// <summary>
	/// Arms the ranged weapon. This happens only once RangedAttackDelay has passed, EQUIP2 indexes
	/// ITEMS, the pirate is not an animal and the weapon rotation tween is idle. The EQUIP2 entry
	/// also needs ammo left, or ammo_max 0, which TakeDamage treats as a weapon that never spends
	/// ammo. Ranged becomes true only when RangedWeapons is non-empty.
	/// </summary>
	internal void SwitchToPistol(Pirate pirate)
	{
		if(pirate.STATS.RangedAttackDelay < Time.time && pirate.STATS.EQUIP2 != -1 && pirate.STATS.EQUIP2 < Engine.instance.Equips.ITEMS.Count && pirate.STATS.ANIMAL == 0)
		{
			if(!pirate.WeaponRotTween.enabled && Engine.instance.Equips.ITEMS[pirate.STATS.EQUIP2].ammo > 0
			   ||  !pirate.WeaponRotTween.enabled && Engine.instance.Equips.ITEMS[pirate.STATS.EQUIP2].ammo_max == 0)
				{	
						Material weaponMaterial = pirate.Weapon.GetComponent<Renderer>().material;
						if (Engine.instance.Equips.RangedWeapons.Count > 0)
						{
							int skin = Engine.instance.Equips.ITEMS[pirate.STATS.EQUIP2].SKIN;
							weaponMaterial.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
							pirate.STATS.Ranged = true;
						}
				}
		}
	}
	
	/// <summary>
	/// The reverse of SwitchToPistol: it acts only while RangedAttackDelay is still in the future.
	/// After a shot the pirate can therefore return to melee until the ranged cooldown ends, when
	/// SwitchToPistol can arm the ranged weapon again.
	/// </summary>
	internal void SwitchToMelee(Pirate pirate)
	{
		if(pirate.STATS.RangedAttackDelay > Time.time && pirate.STATS.EQUIP1 != -1 && pirate.STATS.EQUIP1 < Engine.instance.Equips.ITEMS.Count)
		{
			if(!pirate.WeaponRotTween.enabled)
			{
				Material weaponMaterial = pirate.Weapon.GetComponent<Renderer>().material;
				if (Engine.instance.Equips.Weapons.Count > 0)
				{
					int skin = Engine.instance.Equips.ITEMS[pirate.STATS.EQUIP1].SKIN;
					weaponMaterial.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
					pirate.STATS.Ranged = false;
				}
			}
		}
	}
	/// <summary>
	/// Fires a grapple from our crew member at index pirate toward loc and hangs that member on it;
	/// ProcessHook then moves the member along the line. The call does nothing when loc is
	/// Vector3.zero, the shot cooldown is still running or the member already has a hook.
	/// </summary>
	internal void ShootHookAndGo(int pirate, Vector3 loc)
	{
		if(loc != Vector3.zero)
		{
			// This acts on our ship's crew by index, and also reads this ship's Crew, so the index
			// must be valid in both. One hook at a time, and at most one shot per second. See the
			// delay set below.
			if(Engine.instance.OurShipDATA.Crew[pirate].STATS.GrappleShootDelay < Time.time && Engine.instance.OurShipDATA.Crew[pirate].STATS.OnHook == null)
			{
				Vector3 final_loc;
				
				
				
				// The hook starts 0.05 above the shooter's position.
				final_loc = Engine.instance.OurShipDATA.Crew[pirate].prefab.transform.position + new Vector3(0,0.05f,0);
				
				
				
				
					
				// GRAPPLE
				GameObject bullet = Instantiate(Engine.instance.Graple) as GameObject;
				bullet.transform.position = final_loc;
				Engine.instance.OtherEffect(bullet.transform.position, 0);
				if(ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1)
				{
					bullet.transform.LookAt(loc + new Vector3(0,-0.84f,0));
				}
				else
				{
					bullet.transform.LookAt(loc + new Vector3(0,-0.84f,0));
					
				}
				// A small push along the aim; the hook is parented to our ship, so it moves with
				// the ship.
				bullet.transform.rigidbody.AddForce(bullet.transform.forward * 20);
				
				
				
				bullet.transform.parent = Engine.instance.OurShipDATA.transform;
				// A target to the left of the shooter marks the hook as bound for our ship, and
				// ProcessHook uses that to choose the landing side.
				if(loc.x < Crew[pirate].prefab.transform.position.x)
				{
					bullet.GetComponent<Grapple>().TO_OUR_SHIP = true;
				}
				else
				{
					bullet.GetComponent<Grapple>().TO_OUR_SHIP = false;
				}
				bullet.GetComponent<Grapple>().tarzanlike = false;
				Engine.instance.Grapples.Add(bullet.GetComponent<Grapple>());
				bullet.GetComponent<Grapple>().dragwith = Engine.instance.OurShipDATA.Crew[pirate].prefab;
				Engine.instance.OurShipDATA.Crew[pirate].STATS.OnHook = bullet.GetComponent<Grapple>();
				if(!bullet.GetComponent<Grapple>().TO_OUR_SHIP)
				{
					// HookStage is the climb's progress from the hook's START toward the hook
					// itself, from 0 to 1. Starting at 0.2 skips ProcessHook's walk to START and
					// begins a fifth of the way along; starting at 0 makes the member walk to
					// START first.
					Engine.instance.OurShipDATA.Crew[pirate].STATS.HookStage = 0.2f;
				}
				else
				{
					Engine.instance.OurShipDATA.Crew[pirate].STATS.HookStage = 0f;
				}
				// Clearing path and attackplayership drops any route or ship attack the member had
				// before the hook.
				Engine.instance.OurShipDATA.Crew[pirate].STATS.GrappleShootDelay = Time.time + 1f;
				Engine.instance.OurShipDATA.Crew[pirate].path = null;
				Engine.instance.OurShipDATA.Crew[pirate].attackplayership = false;
			}
		}
	}
	
	/// <summary>
	/// Advances member i along its hook on each FixedUpdate; tarzanlike hooks are not handled here.
	/// While HookStage is 0 and the member is more than 3 units from START, it walks there. After
	/// that it climbs with gravity off, placed at a point lerped from START to the hook by
	/// HookStage. Each call adds 0.003, so reaching 0.9 takes 300 calls from 0 and about 234 from
	/// 0.2. Once HookStage is above 0, the distance test no longer applies.
	/// </summary>
	private void ProcessHook(int i)
	{
		if(Crew[i].STATS.OnHook != null)
		{
			if(Crew[i].STATS.OnHook.tarzanlike == false)
			{
				if(Vector3.Distance(Crew[i].STATS.OnHook.START, Crew[i].prefab.transform.position) > 3f && Crew[i].STATS.HookStage == 0)
				{
					Crew[i].GOTO(Crew[i].STATS.OnHook.START);
				}
				else
				{
					if(Crew[i].STATS.OnHook.TO_OUR_SHIP)
					{
						Crew[i].MakeClimb(false);
					}
					else
					{
						Crew[i].MakeClimb(true);
					}
					
					Crew[i].prefab.transform.rigidbody.useGravity = false;
					Crew[i].prefab.transform.position = Vector3.Lerp
						(Crew[i].STATS.OnHook.START, Crew[i].STATS.OnHook.transform.position, Crew[i].STATS.HookStage);
					
					Crew[i].STATS.HookStage += 0.003f;
					// At 0.9 the member lands. A hook bound for our ship puts it at the right end
					// of this ship's deck, parents it to our ship and sends it 40 to 60 percent
					// across. Otherwise it lands at the island's left end, unparented, and is sent
					// 40 to 60 percent across the island. Clearing OnHook ends the climb and
					// allows a new hook.
					if(Crew[i].STATS.HookStage >= 0.9f)
					{
						if(Crew[i].STATS.OnHook.TO_OUR_SHIP)
						{
							Crew[i].prefab.transform.position = ShipCenter(1f) + new Vector3(-0.5f,0.5f,0);
							Crew[i].prefab.transform.parent = Engine.instance.OurShipDATA.transform;
							Crew[i].GOTO(ShipCenter(UnityEngine.Random.Range(0.4f,0.6f)));
						}
						else
						{
							Crew[i].prefab.transform.position = IslandCenter(0f) + new Vector3(0.5f,0.5f,0);
							Crew[i].prefab.transform.parent = null;
							Crew[i].GOTO(IslandCenter(UnityEngine.Random.Range(0.4f,0.6f)));
						}
						Crew[i].STATS.OnHook = null;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The last gold text shown, so FixedUpdate replays the tweens only when the amount changes. It
	/// starts null, so the first step plays them.
	/// </summary>
	internal string lastgold;
	
	
	/// <summary>
	/// Drives the crew on each physics step, in this order: gold label, ship part rescan and engine
	/// sound, each member's Update and selection, grapples, and the character card.
	/// </summary>
	void FixedUpdate () {
		STATE.instance.ui_golddisplay.text = GOLD.ToString();
		if(STATE.instance.ui_golddisplay.text != lastgold)
		{
			lastgold = STATE.instance.ui_golddisplay.text;
		
			STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
			STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
			STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
			STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
		}


		// Rescans at most every 0.1 s. The ship loop sound plays while any ShipItemData sits under
		// this object and stops once none is left.
		if(updatedelay < Time.time)
		{
			ShipItems = GetComponentsInChildren<ShipItemData>();
			if(ShipItems == null)
			{
				ShipItems = new ShipItemData[0];
				if( SFX.instance.IsPlaying("ship"))
				{
					SFX.instance.StopClip("ship");
				}
			}
			else
			{
				if(ShipItems.Length == 0)
				{
					if( SFX.instance.IsPlaying("ship"))
					{
						SFX.instance.StopClip("ship");
					}
				}
				else
				{
					if( SFX.instance.IsPlaying("ship") == false)
					{
						SFX.instance.PlaySound("ship", true, this.transform.position);
					}
				}
			}
			updatedelay = Time.time + 0.1f;
		}

		// Only the first member whose Update reports a selection is used this step; members after
		// it are not checked for selection.
		bool selected = false;
		for (int i = 0; i < Crew.size; i++)
		{
			if(Crew[i] != null)
			{

				bool isselected = Crew[i].Update();
				
				if(!selected)
				{
					selected = isselected;
					if(Crew[i] != null)
					{
						// The card opens for our captain (team 0, not an animal) when nothing is
						// selected. It also opens when the right mouse button is held and another
						// of our captains reports selection from its Update.
						if((Crew[i].STATS.TEAM == 0 && Crew[i].STATS.ANIMAL == 0 && 
						     Crew[i].STATS.GROUP == (int)Groups.Captain && 
						     Engine.instance.selected_pirate == -1)
						   || 
						   (Engine.instance.selected_pirate != i && isselected == true
						 && Input.GetMouseButton(1) && Engine.instance.selected_pirate != i 
						 && Crew[i].STATS.TEAM == 0 && Crew[i].STATS.ANIMAL == 0
						 && Engine.instance.OurShipDATA.Crew[i].STATS.GROUP == (int)Groups.Captain
						 ))
						{
		                Engine.instance.CharSheet.GetComponent<TweenPosition>().Reset();
		                Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
		                Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);
		                Engine.instance.selected_pirate = i;
						}
					}
				}

				// Non-animals only: CanHookFromShip may fire a hook, and ProcessHook then advances
				// it within the same step.
				if(Crew[i] != null)
				{
					 if(Crew[i].STATS.ANIMAL == 0)
					 {
						CanHookFromShip(i);
						ProcessHook(i);
					 }
				}
			}
		}
		// If nothing was selected this step, the card closes only when the selected index points
		// at a pirate outside our crew (TEAM != 0). Overlays are always parked off-screen.
		if(selected == false)
		{
			if(Engine.instance.selected_pirate != -1)
			{
				if(Engine.instance.selected_pirate < Crew.size)
				{
					if(Crew[Engine.instance.selected_pirate] != null)
					{
						if(Crew[Engine.instance.selected_pirate].STATS.TEAM != 0)
						{
							Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
							Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);
							Engine.instance.selected_pirate = -1;
						}
					}
				}
			}

			Engine.instance.CharOverlay.enabled = false;
			Engine.instance.CharOverlay.transform.position = new Vector3(1000,1000,1000);
			Engine.instance.CharOverlay2.enabled = false;
			Engine.instance.CharOverlay2.transform.position = new Vector3(1000,1000,1000);

		}
		
		// The card is refreshed every step while a valid index is selected and Simulation's menu
		// is closed.
		if(Engine.instance.selected_pirate != -1 && !Simulation.instance.menu && Engine.instance.selected_pirate < Crew.size)
		{
			ShowFullCharCard(Engine.instance.selected_pirate);
		}
	}

	/// <summary>
	/// Finishes a trip set up by GrappleToPlayerShip. GrappleToIsland holds a deadline, with 0
	/// meaning none; once it passes nothing fires, but the value stays. A downward ray through the
	/// village mask tells whether member i stands over the island. If so, and it is within 1.6 of
	/// the island's left end, it is snapped there and hooks toward our deck's right end. If not, it
	/// hooks to the island's end once it is within 1.6 of GRAPPLESHOOTLOCATION. Index i must name
	/// the same member in this Crew and our ship's.
	/// </summary>
	private void CanHookFromShip(int i)
	{
		if(Crew[i].GrappleToIsland != 0)
		{
			if(Crew[i].GrappleToIsland > Time.time)
			{
				RaycastHit hit;
				if(Physics.Raycast(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position + new Vector3(0, 100f, 0), -Vector3.up, out hit, 200f, Engine.instance.villagelayermask)) 
				{ 
					Vector3 islandEdge = IslandCenter(0.01f);
					if(Vector3.Distance(islandEdge, Engine.instance.OurShipDATA.Crew[i].prefab.transform.position) < 1.6f)
					{
						Crew[i].prefab.transform.position = islandEdge;
						Engine.instance.OurShipDATA.ShootHookAndGo(i, Engine.instance.OurShipDATA.ShipEnd());
						// Cleared once the call is made, whether or not ShootHookAndGo's own
						// checks let the hook fire.
						Crew[i].GrappleToIsland = 0f;
					}
				}
				else
				{
					Vector3 islandEdge = Engine.instance.OurShipDATA.IslandCenter(0.01f);
					if(islandEdge != Vector3.zero)
					{
						if(Vector3.Distance(Engine.instance.OurShipDATA.Crew[i].GRAPPLESHOOTLOCATION, Crew[i].prefab.transform.position) < 1.6f)
						{
							Crew[i].GrappleToIsland = 0f;
							Engine.instance.OurShipDATA.ShootHookAndGo(i, islandEdge);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes member ind's bars and texts to the CharSheet and fills the command buttons for its
	/// group; FixedUpdate calls this every step while the member is selected. Each bar's x scale is
	/// its ratio times 4, so a full bar has scale 4.
	/// </summary>
	internal void ShowFullCharCard(int ind)
	{
		CharSheet sheet = Engine.instance.CharSheet.GetComponent<CharSheet>();
		Pirate pirate = Crew[ind];
		
		// MORALE above MORALE_MAX is cut back here, so the morale bar and percentage stop at full.
		if(pirate.STATS.MORALE_MAX < pirate.STATS.MORALE)
		{
			pirate.STATS.MORALE = pirate.STATS.MORALE_MAX;
		}
		sheet.Hunger.transform.localScale = new Vector3 (((pirate.STATS.HUNGER)/ (pirate.STATS.HUNGER_MAX))*4, sheet.Hunger.transform.localScale.y, 
		                                                 sheet.Hunger.transform.localScale.z);
		sheet.Morale.transform.localScale = new Vector3 (((pirate.STATS.MORALE)/ (pirate.STATS.MORALE_MAX))*4, sheet.Morale.transform.localScale.y, 
		                                                 sheet.Morale.transform.localScale.z);
		
		// The level bar's target is AGE*(BASE_XP + 10*AGE); at AGE 5 with BASE_XP 200 that is 1250
		// XP.
		float xpForNextLevel = pirate.STATS.AGE * (pirate.STATS.BASE_XP + pirate.STATS.AGE*10);

		sheet.STAT_SPRITE_LEVEL.transform.localScale = new Vector3 (((pirate.STATS.XP)/ (xpForNextLevel))*4, sheet.Morale.transform.localScale.y, 
		                                                            sheet.Morale.transform.localScale.z);
		sheet.STAT_TEXT_LEVEL.text = pirate.STATS.AGE.ToString();
		
		// Salary fills its bar at 1000; the attribute bars below are scaled against
		// Engine.instance.max_skillpoints.
		sheet.STAT_SPRITE_SALARY.transform.localScale = new Vector3 (((pirate.STATS.SALARY)/ (1000f))*4, sheet.Morale.transform.localScale.y, 
		                                                             sheet.Morale.transform.localScale.z);
		sheet.STAT_TEXT_SALARY.text = pirate.STATS.SALARY.ToString();
		
		
		sheet.STAT_SPRITE_STR.transform.localScale = new Vector3 (((pirate.STATS.STR)/ (Engine.instance.max_skillpoints))*4, sheet.Morale.transform.localScale.y, 
		                                                          sheet.Morale.transform.localScale.z);
		sheet.STAT_TEXT_STR.text = pirate.STATS.STR.ToString();
		
		sheet.STAT_SPRITE_VIT.transform.localScale = new Vector3 (((pirate.STATS.VIT)/ (Engine.instance.max_skillpoints))*4, sheet.Morale.transform.localScale.y, 
		                                                          sheet.Morale.transform.localScale.z);
		sheet.STAT_TEXT_VIT.text = pirate.STATS.VIT.ToString();
		
		sheet.STAT_SPRITE_INT.transform.localScale = new Vector3 (((pirate.STATS.INT)/ (Engine.instance.max_skillpoints))*4, sheet.Morale.transform.localScale.y, 
		                                                          sheet.Morale.transform.localScale.z);
		sheet.STAT_TEXT_INT.text = pirate.STATS.INT.ToString();
		
		sheet.STAT_SPRITE_AGI.transform.localScale = new Vector3 (((pirate.STATS.AGI)/ (Engine.instance.max_skillpoints))*4, sheet.Morale.transform.localScale.y, 
		                                                          sheet.Morale.transform.localScale.z);
		sheet.STAT_TEXT_AGI.text = pirate.STATS.AGI.ToString();
		
		sheet.STAT_SPRITE_DEX.transform.localScale = new Vector3 (((pirate.STATS.DEX)/ (Engine.instance.max_skillpoints))*4, sheet.Morale.transform.localScale.y, 
		                                                          sheet.Morale.transform.localScale.z);
		sheet.STAT_TEXT_DEX.text = pirate.STATS.DEX.ToString();
		
		sheet.STAT_SPRITE_LUCK.transform.localScale = new Vector3 (((pirate.STATS.LUCK)/ (Engine.instance.max_skillpoints))*4, sheet.Morale.transform.localScale.y, 
		                                                           sheet.Morale.transform.localScale.z);
		sheet.STAT_TEXT_LUCK.text = pirate.STATS.LUCK.ToString();
		
		
		sheet.STAT_SPRITE_LIFE.transform.localScale = new Vector3 (((pirate.STATS.LIFE)/ (pirate.STATS.LIFE_MAX))*4, sheet.Morale.transform.localScale.y, 
		                                                           sheet.Morale.transform.localScale.z);
		sheet.STAT_TEXT_LIFE.text = ((int)pirate.STATS.LIFE).ToString() + " / " + ((int)pirate.STATS.LIFE_MAX).ToString();
		// Percentages truncate, so 699 morale out of 1000 shows as 69%.
		sheet.STAT_TEXT_MORALE.text = ((int)((pirate.STATS.MORALE)/ (pirate.STATS.MORALE_MAX)*100)).ToString() + "%";
		sheet.STAT_TEXT_HUNGER.text = ((int)((pirate.STATS.HUNGER)/ (pirate.STATS.HUNGER_MAX)*100)).ToString() + "%";
		
		
		// EQUIP1 is read with no -1 check, so it must index ITEMS; EQUIP2 shows a dash when it is
		// -1.
		sheet.Equip1.text = Engine.instance.Equips.ITEMS[pirate.STATS.EQUIP1].WEAPON_NAME;
		if(pirate.STATS.EQUIP2 == -1)
		{
			sheet.Equip2.text = "-";
		}
		else
		{
			sheet.Equip2.text = Engine.instance.Equips.ITEMS[pirate.STATS.EQUIP2].WEAPON_NAME;
		}
		
		sheet.Equip3.text = pirate.STATS.ABILITY1;
		sheet.Equip4.text = pirate.STATS.ABILITY2;
		sheet.Nimi.text = pirate.name;
		
		
		sheet.AgeSalary.text = "[FFffff]" + pirate.STATS.KILLS + "[-] KILLS";
		
		
		// Every command slot is reset to a dash, with its parent named null. Slot 0 then becomes
		// Grapple, and slots 1 and 2 are set by group, with label and parent name set in pairs.
		// Commands must hold at least three entries for the group cases.
		for(int i=0; i< UICommands.instance.Commands.Count; i++)
		{
			UICommands.instance.Commands[i].text = "-";
			UICommands.instance.Commands[i].transform.parent.name = "null";
		}
		
		UICommands.instance.Commands[0].text = "Grapple";
		UICommands.instance.Commands[0].transform.parent.name = "grapple";
		
		if(pirate.STATS.GROUP == (int)Groups.Leader)
		{	
			UICommands.instance.Commands[1].text = "Sail";
			UICommands.instance.Commands[1].transform.parent.name = "sail";
			
			UICommands.instance.Commands[2].text = "Speech";
			UICommands.instance.Commands[2].transform.parent.name = "speech";
			
		}
		
		if(pirate.STATS.GROUP == (int)Groups.Gunner)
		{
			UICommands.instance.Commands[1].text = "Cannon Handling";
			UICommands.instance.Commands[1].transform.parent.name = "cannons";
			
			UICommands.instance.Commands[2].text = "Speech";
			UICommands.instance.Commands[2].transform.parent.name = "speech";
			
		}
		
		if(pirate.STATS.GROUP == (int)Groups.Guardian)
		{
			UICommands.instance.Commands[1].text = "Protect";
			UICommands.instance.Commands[1].transform.parent.name = "protect";
			
			UICommands.instance.Commands[2].text = "Open Chest";
			UICommands.instance.Commands[2].transform.parent.name = "chest";
		}
		
		if(pirate.STATS.GROUP == (int)Groups.Cooker)
		{
			UICommands.instance.Commands[1].text = "Cook";
			UICommands.instance.Commands[1].transform.parent.name = "cook";
			
			UICommands.instance.Commands[2].text = "First Aid";
			UICommands.instance.Commands[2].transform.parent.name = "first_aid";
		}
		
		if(pirate.STATS.GROUP == (int)Groups.Animal_Collector)
		{
			UICommands.instance.Commands[1].text = "Fish";
			UICommands.instance.Commands[1].transform.parent.name = "fish";
			
			UICommands.instance.Commands[2].text = "Tame Animal";
			UICommands.instance.Commands[2].transform.parent.name = "tame";
		}
		
		if(pirate.STATS.GROUP == (int)Groups.Carpenter)
		{
			UICommands.instance.Commands[1].text = "Repair";
			UICommands.instance.Commands[1].transform.parent.name = "repair";
			
			UICommands.instance.Commands[2].text = "First Aid";
			UICommands.instance.Commands[2].transform.parent.name = "first_aid";
		}
		
		if(pirate.STATS.GROUP == (int)Groups.Animal_Collector)
		{
			UICommands.instance.Commands[1].text = "Fish";
			UICommands.instance.Commands[1].transform.parent.name = "fish";
			
			UICommands.instance.Commands[2].text = "Tame Animal";
			UICommands.instance.Commands[2].transform.parent.name = "tame";
		}
		
		// Landlubber fills only slot 1, so slot 2 keeps its dash.
		if(pirate.STATS.GROUP == (int)Groups.Landlubber)
		{
			UICommands.instance.Commands[1].text = "Mop";
			UICommands.instance.Commands[1].transform.parent.name = "mop";
		}
	}
	
	/// <summary>
	/// Creates Engine.instance.Cannons[index] at fire_location; effect adds a camera shake, a shot
	/// sound and a flash. A non-zero target launches the ball on GetTrajectoryVelocity's arc.
	/// Vector3.zero instead detonates it on the spot through DamageHull, with range 3 and 10 to 13
	/// damage, and destroys it. DamageHullInternal uses this second form for cannons caught in a
	/// blast, so blasts can chain.
	/// </summary>
	internal void SpawnCannon(Vector3 fire_location, Vector3 target_location, bool effect, int index)
	{
		if(effect)
		{
			Engine.instance.ShakeMainCamera(new Vector3(0.5f, 0f, 0f));
			SFX.instance.PlaySound("cannon_shoot", false, Vector3.zero);
			Engine.instance.OtherEffect(fire_location + new Vector3(0f,0f,1f), 9);
		}
		
		GameObject cannonball = Instantiate(Engine.instance.Cannons[index]) as GameObject;
		cannonball.transform.position = fire_location;
		
		if(target_location != Vector3.zero)
		{
			// The arc is fixed at lob 0.55 over 4.5 s, and the result goes to AddForce in its
			// default mode.
			cannonball.rigidbody.AddForce( GetTrajectoryVelocity(fire_location, target_location, 0.55f, Physics.gravity, 4.5f));
		}
		else
		{
			Engine.instance.OtherEffect(cannonball.transform.position, 27);
			Engine.instance.OtherEffect(cannonball.transform.position, 2);
			
			Engine.instance.ShakeMainCamera(new Vector3(1f, 0f, 0f));
			SFX.instance.PlaySound2("explosion", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.4f));
			
			DamageHull(cannonball, 3f, UnityEngine.Random.Range(10, 14));
			UnityEngine.Object.Destroy(cannonball);
		}
	}
	
	
	/// <summary>
	/// Places a new member on the deck at the leftmost x where a downward ray hits anything, 0.5
	/// above the surface; unlike ShipCenter, these rays use no layer mask. z is -2 plus a
	/// thousandth for each member already aboard, so with three aboard the new one gets -1.997. If
	/// the last ray misses, the position stays as instantiated.
	/// </summary>
	private void Spawn(GameObject pirateObject, int piratesalreadyonboard)
	{
		RaycastHit hit;
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		// Ray origins run from 50 units right to 49 units left, 70 above this object, and each ray
		// reaches 100 down. The last hit wins, so start ends as the leftmost hit; the loop below
		// runs the other way, leaving end as the rightmost hit.
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(this.transform.position + new Vector3(-i,70f,0),-Vector3.up, out hit, 100f))
			{
				start = hit.point;
			}
		}
		
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(this.transform.position + new Vector3(i,70f,0),-Vector3.up, out hit, 100f))
			{
				end = hit.point;
			}
		}
		
		float xpos = start.x;
		
		
		
		
		//IN WORLD SPACE
		
		if(Physics.Raycast(new Vector3(xpos,this.transform.position.y + 70f,this.transform.position.z),-Vector3.up, out hit, 100f))
		{
			pirateObject.transform.position = new Vector3(xpos, hit.point.y + 0.5f, -2f + (float)(piratesalreadyonboard)/1000f);
		}
	}
	
	

	/// <summary>
	/// Returns a point 0.5 above the deck at its leftmost hit on blocklayermask, with z -2, or
	/// Vector3.zero when nothing is hit. The same scan underlies ShipCenter(fraction),
	/// ShipCenterReal and ShipEnd. Both IslandCenter overloads use it too, around the island's
	/// position with villagelayermask.
	/// </summary>
	internal Vector3 ShipCenter()
	{
		RaycastHit hit;
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(this.transform.position + new Vector3(-i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
			{
				start = hit.point;
			}
		}
		
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(this.transform.position + new Vector3(i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
			{
				end = hit.point;
			}
		}
		
		float xpos = start.x;
		
		
		
		
		//IN WORLD SPACE
		
		if(Physics.Raycast(new Vector3(xpos,this.transform.position.y + 70f,this.transform.position.z),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
		{
			return new Vector3(xpos, hit.point.y + 0.5f, -2f);
		}
		
		return Vector3.zero;
	}
	
	internal Vector3 ShipCenter(float fraction)
	{
		RaycastHit hit;
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(this.transform.position + new Vector3(-i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
			{
				start = hit.point;
			}
		}
		
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(this.transform.position + new Vector3(i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
			{
				end = hit.point;
			}
		}
		
		// fraction is the position across the deck: 0 is the left edge, 1 the right. Zero is
		// returned when no deck is found, and callers treat that as failure.
		float xpos = Mathf.Lerp(start.x, end.x, fraction);
		

		if(Physics.Raycast(new Vector3(xpos,this.transform.position.y + 70f,this.transform.position.z),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
		{
			return new Vector3(xpos, hit.point.y + 0.5f, -2f);
		}
		
		return Vector3.zero;
	}
	
	/// <summary>
	/// Midpoint between the deck's left and right hits, the same point as ShipCenter(0.5f).
	/// </summary>
	internal Vector3 ShipCenterReal()
	{
		RaycastHit hit;
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(this.transform.position + new Vector3(-i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
			{
				start = hit.point;
			}
		}
		
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(this.transform.position + new Vector3(i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
			{
				end = hit.point;
			}
		}
		
		float xpos = Mathf.Lerp(start.x, end.x, 0.5f);

		
		if(Physics.Raycast(new Vector3(xpos,this.transform.position.y + 70f,this.transform.position.z),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
		{
			return new Vector3(xpos, hit.point.y + 0.5f, -2f);
		}
		
		return Vector3.zero;
	}

	/// <summary>
	/// Right end of the deck, since Lerp at 1 gives end.x, the rightmost hit. ShootHookAndGo's
	/// callers and GrappleToPlayerShip use this, treating zero as no deck found.
	/// </summary>
	internal Vector3 ShipEnd()
	{
		RaycastHit hit;
			Vector3 start = Vector3.zero;
			Vector3 end = Vector3.zero;
			for(int i =-50; i<50; i++)
			{
				if(Physics.Raycast(this.transform.position + new Vector3(-i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
				{
					start = hit.point;
				}
			}
			
			for(int i =-50; i<50; i++)
			{
				if(Physics.Raycast(this.transform.position + new Vector3(i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
				{
					end = hit.point;
				}
			}
			
			float xpos = Mathf.Lerp(start.x, end.x, 1f);
			
			//IN WORLD SPACE
			
			if(Physics.Raycast(new Vector3(xpos,this.transform.position.y + 70f,this.transform.position.z),-Vector3.up, out hit, 100f, Engine.instance.blocklayermask))
			{
				return new Vector3(xpos, hit.point.y + 0.5f, -2f);
			}
		
		return Vector3.zero;
	}
	
	/// <summary>
	/// Asks the A* graph whether destination can be reached from pos. It returns false when both
	/// nearest nodes exist but are not connected, or when the node nearest destination is not
	/// walkable. When either nearest node is missing, the connectivity test is skipped.
	/// </summary>
	public bool CanTravelTo(Vector3 pos, Vector3 destination)
	{
		Pathfinding.NNInfo destinationInfo = AstarPath.active.GetNearest(destination, Pathfinding.NNConstraint.Default);
		
		Pathfinding.NNInfo startInfo = AstarPath.active.GetNearest(pos, Pathfinding.NNConstraint.Default);
		
		if(startInfo.node != null && destinationInfo.node != null)
		{
			if(!Pathfinding.PathUtilities.IsPathPossible(destinationInfo.node, startInfo.node))
			{
				return false;
			}
		}
		
		if(!AstarPath.active.GetNearest(pos).node.walkable)
		{
		}
		
		// A known disconnection or an unwalkable destination rules the trip out.
		if(!AstarPath.active.GetNearest(destination).node.walkable)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// True when the node nearest pos is walkable.
	/// </summary>
	public bool WalkableNode(Vector3 pos)
	{
		if(!AstarPath.active.GetNearest(pos).node.walkable)
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// A point 10 percent of the way across the island from its left end, found with
	/// villagelayermask around IslandGenerator.instance; Vector3.zero when the rays miss.
	/// </summary>
	internal Vector3 IslandCenter()
	{
		RaycastHit hit;
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(-i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
			{
				start = hit.point;
			}
		}
		
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
			{
				end = hit.point;
			}
		}
		
		float xpos = Mathf.Lerp(start.x, end.x, 0.1f);
		
		//IN WORLD SPACE
		
		if(Physics.Raycast(new Vector3(xpos,IslandGenerator.instance.transform.position.y + 70f, IslandGenerator.instance.transform.position.z),-Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
		{
			return new Vector3(xpos, hit.point.y + 0.5f, -2f);
		}
		
		return Vector3.zero;
	}
	
	/// <summary>
	/// Mathf.Lerp clamps fraction to 0..1, so 0 is the island's left end, 1 its right end, and
	/// values outside that range are pinned. CanHookFromShip uses 0.01 for the edge, and
	/// GrappleToPlayerShip tries 0 to 0.28.
	/// </summary>
	internal Vector3 IslandCenter(float fraction)
	{
		RaycastHit hit;
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(-i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
			{
				start = hit.point;
			}
		}
		
		for(int i =-50; i<50; i++)
		{
			if(Physics.Raycast(IslandGenerator.instance.transform.position + new Vector3(i,70f,0),-Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
			{
				end = hit.point;
			}
		}
		
		float xpos = Mathf.Lerp(start.x, end.x, fraction);
		
		//IN WORLD SPACE
		
		if(Physics.Raycast(new Vector3(xpos,IslandGenerator.instance.transform.position.y + 70f, IslandGenerator.instance.transform.position.z),-Vector3.up, out hit, 100f, Engine.instance.villagelayermask))
		{
			return new Vector3(xpos, hit.point.y + 0.5f, -2f);
		}
		
		return Vector3.zero;
	}
	
	/// <summary>
	/// Resolves one attack from attacker on victim. The attacker's Ranged flag picks EQUIP2 or
	/// EQUIP1, and that entry supplies the sound, cooldown, damage, knockback and stagger. Life is
	/// then reduced and passives run, after which the victim either dies through KillPirate or is
	/// knocked back. Ranged damage is applied within this call; the projectile is launched toward
	/// the victim, but nothing here waits for it.
	/// </summary>
	public void TakeDamage(Pirate victim, Pirate attacker)
	{
		
		victim.attackplayership = false;
		
		attacker.LookAtTarget();
		attacker.MakeWeaponAnimation();
		
		
		
		
		bool succesful_hit = true;
		if(!succesful_hit)
		{
			Engine.instance.DisplayCombatMessage
				(Color.yellow, 
				 "Miss", 
				 victim.prefab.transform.position, 
				 (attacker.prefab.transform.right + 
				 new Vector3(UnityEngine.Random.Range(-1,1), UnityEngine.Random.Range(2,5),0)) * UnityEngine.Random.Range(50, 70));
		}
		
		// Victim passive 3 blocks one hit in five: Range(1,6) gives 1 to 5, and only 2 blocks. A
		// block pushes the victim back and deals no damage. The attacker's sound, projectile,
		// cooldown and ammo use still happen before the early return below.
		if(victim.STATS.PassiveID() == 3 && UnityEngine.Random.Range(1,6) == 2)
		{
			victim.prefab.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3 (0, 0.5f, 0)) * (float)(100) / 80, ForceMode.Impulse);
			succesful_hit = false;
			
			SFX.instance.PlaySound2("block", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
			
			Engine.instance.DisplayCombatMessage
				(Color.yellow, 
				 "Block", 
				 victim.prefab.transform.position, 
				 (attacker.prefab.transform.right + 
				 new Vector3(UnityEngine.Random.Range(-1,1), UnityEngine.Random.Range(2,5),0)) * UnityEngine.Random.Range(50, 70));
		}
		
		int splitParts = 1;
		
		int damage = 0;
		int knok = 0;

		if(attacker.STATS.Ranged)
		{
			GameObject projectile = null;

			int bulletIndex = 0;
			float speed = 0;
			
			// The EQUIP2 name picks the projectile: Dagger uses bullet 1 at speed 1000, Dart uses
			// bullet 2 at 700, and anything else uses bullet 0 at 2500 with a muzzle effect.
			if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Dagger"))
			{
				bulletIndex = 1;
				SFX.instance.PlaySound2("knife_range" + 
				                        UnityEngine.Random.Range(1,3).ToString(), false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.7f));
				speed = 1000f;
			}
			else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].WEAPON_NAME.Contains("Dart"))
			{
				bulletIndex = 2;
				SFX.instance.PlaySound2("knife_range" + 
				                        UnityEngine.Random.Range(1,3).ToString(), false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.7f));
				speed = 700f;
			}
			else
			{
				Engine.instance.OtherEffect(attacker.Weapon.transform.position, 0);
				speed = 2500f;
				
				SFX.instance.PlaySound2("pistol", false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.7f));
			}

			projectile = Instantiate(Engine.instance.RangedBullets[bulletIndex], 
			                  attacker.Weapon.transform.position, new Quaternion(0,0,0,0)) as GameObject;
			projectile.transform.LookAt(victim.prefab.transform.position);
			projectile.transform.rigidbody.AddForce(projectile.transform.forward * 
			                                 speed, ForceMode.Force);
			
			
			// Ranged cooldown in seconds is (35 - AGI/12 - 3*DELAY)/10. With AGI 120 and DELAY 2
			// that is (35 - 10 - 6)/10 = 1.9 s. SwitchToMelee and SwitchToPistol both key off this
			// value.
			attacker.STATS.RangedAttackDelay = Time.time + ((35 - attacker.STATS.AGI/12 - (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DELAY * 3 ))/ 10f);
			
			// Weapons with ammo_max 0 never spend ammo; others stop at 0.
			if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].ammo_max > 0 && Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].ammo > 0)
			{
				Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].ammo--;
			}
			
			damage = (int)(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DAMAGE + (attacker.STATS.DEX/2f));
			// Knockback is a random value between KNOK/1.2 and KNOK, divided by 1.5 and truncated,
			// so KNOK 60 gives 33 to 40.
			knok = (int)(UnityEngine.Random.Range(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK /1.2f, 
			                                     Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].KNOK) / 1.5f);
			
			if(!succesful_hit)
			{
				return;
			}
			
			// Adds a random stagger of up to DELAY_DAMAGE to the victim's next attack time.
			victim.STATS.AttackDelay += UnityEngine.Random.Range(0f, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP2].DELAY_DAMAGE);
		}
		else
		{
			
			if(succesful_hit)
			{
				if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Hammer"))
				{
					SFX.instance.PlaySound2("hammer", false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.7f));
				}

				else if(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].WEAPON_NAME.Contains("Dog"))
				{
					SFX.instance.PlaySound2("dog_attack" + UnityEngine.Random.Range(1,3).ToString(), false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.7f));
				}
				else
				{
					// Weapons that are neither hammer nor dog add 0 or 1 to splitParts, so a
					// killing blow may cut the body in two through Split.
					splitParts += UnityEngine.Random.Range(0,2);

					SFX.instance.PlaySound2("slash" + UnityEngine.Random.Range(1,7).ToString(), false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.7f));

				}
			}
			
			// Melee sets AttackDelay with the same formula as the ranged cooldown, using EQUIP1's
			// DELAY instead.
			attacker.STATS.AttackDelay = Time.time + ((35 - attacker.STATS.AGI/12 - (Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].DELAY * 3 ))/ 10f);
			
			// Melee damage is DAMAGE + STR/15 + DEX/10, truncated, so DAMAGE 10, STR 90 and DEX 50
			// give 21. Ranged damage is DAMAGE + DEX/2.
			damage = (int)(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].DAMAGE + 
			               (attacker.STATS.STR/15f) + (attacker.STATS.DEX/10f));
			knok = (int)(UnityEngine.Random.Range(Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].KNOK /1.2f, 
			                                     Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].KNOK) / 1.5f);
			
			if(!succesful_hit)
			{
				return;
			}
			
			victim.STATS.AttackDelay += UnityEngine.Random.Range(0f, Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].DELAY_DAMAGE);
		}
		victim.STATS.LIFE -= damage;
		TakingDamage_Passive(victim);
		
		
		Engine.instance.BloodEffect(victim.prefab.transform.position);
		
		Engine.instance.HitEffect(victim.prefab.transform.position);
		
		
		// Damage numbers are reddish over team 2 victims and bluish over everyone else.
		if(victim.STATS.TEAM == 2)
		{
			Engine.instance.DisplayDamage(new Color(1f, 0.5f, 0.5f, 1f), 
			                              damage, 
			                              victim.prefab.transform.position, 
			                              (attacker.prefab.transform.right + 
			                               new Vector3(UnityEngine.Random.Range(-1,1), UnityEngine.Random.Range(2,5),0)) * UnityEngine.Random.Range(50, 70));
		}
		else
		{
			Engine.instance.DisplayDamage(new Color(0.5f, 0.5f, 1f, 1f), 
			                              damage, 
			                              victim.prefab.transform.position, 
			                              (attacker.prefab.transform.right + 
			                               new Vector3(UnityEngine.Random.Range(-1,1), UnityEngine.Random.Range(2,5),0)) * UnityEngine.Random.Range(50, 70));
		}
			
		if(UnityEngine.Random.Range(1,10) < 5)
		{
		}
		
		// A kill gives the attacker a twentieth of MORALE_MAX in morale and 100 to 199 XP;
		// attacker passive 6 adds a second roll of 100 to 199.
		if(victim.STATS.LIFE <= 0)
		{
			Engine.instance.DeathEffect(victim.prefab.transform.position);
			
						attacker.STATS.MORALE += (attacker.STATS.MORALE_MAX * 1)/20;
						
						attacker.STATS.XP += UnityEngine.Random.Range(100, 200);
			if(attacker.STATS.PassiveID() == 6)
			{
				attacker.STATS.XP += UnityEngine.Random.Range(100, 200);
			}
			
			KillPirate(victim, attacker, splitParts);
			
			return;
		}
		else
		{
			// Survivors are pushed along the attacker's right with some lift, scaled by knok/60,
			// unless TakingDamage is already set.
			if(!victim.STATS.TakingDamage)
			{
				victim.prefab.rigidbody.AddForce((attacker.prefab.transform.right + 
				                                  new Vector3(0f,0.5f,0f))* (float)knok / 60, ForceMode.Impulse);
			}
		}
		
		// DamageEffect runs as a coroutine owned by this component.
		StartCoroutine(victim.DamageEffect());
	}
	
	/// <summary>
	/// Applies victim passives after life has dropped, in this order. Passive 8 heals 10 when LIFE
	/// is under 10. Passive 1 sets LIFE to 1 when it is at or below 0, so the victim survives the
	/// death checks in both TakeDamage overloads. Passive 12 explodes when LIFE is at or below 0
	/// but leaves LIFE as it is. Each one clears EQUIP3 when it fires.
	/// </summary>
	public void TakingDamage_Passive(Pirate victim)
	{
		if(victim.STATS.PassiveID() == 8 && victim.STATS.LIFE < 10)
		{
			SFX.instance.PlaySound2("potion", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
			victim.STATS.EQUIP3 = -1;
			victim.STATS.LIFE += 10;
		}
		
		if(victim.STATS.PassiveID() == 1 && victim.STATS.LIFE <= 0)
		{
			SFX.instance.PlaySound2("potion", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
			victim.STATS.EQUIP3 = -1;
			victim.STATS.LIFE = 1;
		}
		
		if(victim.STATS.PassiveID() == 12 && victim.STATS.LIFE <= 0)
		{
			victim.STATS.EQUIP3 = -1;
			
			Engine.instance.OtherEffect(victim.prefab.transform.position, 27);
			Engine.instance.OtherEffect(victim.prefab.transform.position, 2);
			
			Engine.instance.ShakeMainCamera(new Vector3(1f, 0f, 0f));
			SFX.instance.PlaySound2("explosion", false, Vector3.zero, UnityEngine.Random.Range(0.6f, 1.2f));
			
			// Passive 12 explodes on death, hurting everything else within range 3 (the victim's
			// own death is its caller's). This may recurse into TakeDamage for nearby crew.
			GameObject blast = Instantiate(Engine.instance.Cannons[1]) as GameObject;
			blast.transform.position = victim.prefab.transform.position;
			
			DamageHull(blast, 3f, UnityEngine.Random.Range(6, 10), victim);
			UnityEngine.Object.Destroy(blast);
		}
	}
	
	
	/// <summary>
	/// Applies a fixed amount of damage with no attacker, as DamageHull's blasts do. The number is
	/// coloured with the victim's jacket, and a blood cube appears four times in nine. On death,
	/// KillPirate gets the victim as its own attacker and 4 to 6 parts, so Split always shatters
	/// and scatters the body. Survivors get a 0.25 to 1 s stagger and a push along their own right.
	/// </summary>
	public void TakeDamage(Pirate victim, int dmg)
	{
		victim.attackplayership = false;
		
		victim.STATS.LIFE -= dmg;
		
		SFX.instance.PlaySound("hit" + 
		                        UnityEngine.Random.Range(1,5).ToString(), false, Vector3.zero);
		
		TakingDamage_Passive(victim);
		
		Engine.instance.BloodEffect(victim.prefab.transform.position);
		
		Engine.instance.HitEffect(victim.prefab.transform.position);
		
		
		Engine.instance.DisplayDamage(victim.STATS.COLOR_JACKET, dmg, victim.prefab.transform.position,
		                              (victim.prefab.transform.right + 
		                               new Vector3(0f, 5f, 0f))* (float)UnityEngine.Random.Range(50, 70));
		
		//bloodcube
		
		if(UnityEngine.Random.Range(1,10) < 5)
		{
			Engine.instance.SpawnBloodCube(victim.prefab.transform.position, (victim.prefab.transform.right + 
			                                                                  new Vector3(0f,0.35f,0f))* (float)UnityEngine.Random.Range(300, 550), this);
		}
		
		if(victim.STATS.LIFE <= 0)
		{
			Engine.instance.DeathEffect(victim.prefab.transform.position);
			
			KillPirate(victim, victim,  UnityEngine.Random.Range(4, 7));
			
			return;
		}
		else
		{
			victim.STATS.AttackDelay += UnityEngine.Random.Range(0.25f, 1f);
			if(!victim.STATS.TakingDamage)
			{
				victim.prefab.rigidbody.AddForce((victim.prefab.transform.right + 
				                                  new Vector3(0f,0.35f,0f))* (float)UnityEngine.Random.Range(300, 550), ForceMode.Force);
			}
		}
		
		StartCoroutine(victim.DamageEffect());
	}
	
	/// <summary>
	/// Closes the card when victim is the selected member.
	/// </summary>
	private void ClosePirateMenu(Pirate victim)
	{
		if(Engine.instance.selected_pirate != -1)
		{
			if(victim == Crew[Engine.instance.selected_pirate])
			{
				Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
				Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(false);
				Engine.instance.selected_pirate = -1;
			}
		}
		// A selection listed after the victim steps back with its removal.
		for(int i = 0; i < Engine.instance.selected_pirate; i++) if(Crew[i] == victim) { Engine.instance.selected_pirate--; break; }
	}
	
	/// <summary>
	/// Removes victim from play as a body. It records the death, credits the attacker, takes the
	/// victim out of Crew, and drops its weapon and loot. The prefab then becomes a free ragdoll
	/// that is either left whole or cut up through Split. ClosePirateMenu must run before
	/// Crew.Remove, because it finds the victim's index in Crew to adjust the selection.
	/// </summary>
	public void KillPirate(Pirate victim, Pirate attacker, int parts)
	{
		KilledPirateStatistics(victim);
		
							attacker.STATS.KILLS++;
		
		// Prefab 4 always gets at least 5 parts, so it is shattered rather than left whole or cut
		// in two.
		if(victim.prefab_index == 4)
		{
			parts += 4;
		}
		
		ClosePirateMenu(victim);
		
		Crew.Remove(victim);
		
		
		Destroy(victim.emblem);
		
		Destroy(victim.prefab.GetComponent<PirateLadderLogic>());
		victim.prefab.GetComponent<CapsuleCollider>().radius = 0.05f;
		// Non-animals drop their EQUIP1 weapon as a physical, labelled pickup, so EQUIP1 must
		// index ITEMS here.
		if(victim.STATS.ANIMAL == 0)
		{
			victim.Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].SKIN]);
			
			victim.Weapon.renderer.enabled = true;
			victim.Weapon.GetComponent<TweenRotation>().enabled = false;
			victim.Weapon.GetComponent<TweenPosition>().enabled = false;
			
			victim.Weapon.rigidbody.isKinematic = false;
			victim.Weapon.rigidbody.AddForce((attacker.prefab.transform.right + 
			                                  new Vector3(0f,0.5f,0f))* (float)UnityEngine.Random.Range(1, 8), ForceMode.Impulse);
			
			victim.Weapon.transform.parent = Engine.instance.OurShipDATA.transform;
			
			victim.Weapon.AddComponent<IfAboveThenSlow>();
			
			
			
			victim.Weapon.transform.parent = null;
			

			
			GameObject label = Engine.instance.DisplayText(Color.white, "[0080FF]" + Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].WEAPON_NAME + "[-]", 99999f, 
			                          victim.Weapon.transform.position + new Vector3(0.15f,0,0), new Vector3(0,0,0));

			// The pickup's name carries its item index after weapon_.
			victim.Weapon.name = "weapon_" + victim.STATS.EQUIP1;
			label.GetComponentInChildren<UILabel>().pivot = UIWidget.Pivot.Left;
			
			label.transform.parent = victim.Weapon.transform;
			label.transform.localScale = label.transform.localScale / 1.4f;
			
			// DroppedItems and DroppedItemsCD are parallel lists. Each drop adds its object and a
			// time two seconds ahead, kept in step here, in SpawnLoot and in the one-argument
			// KillPirate.
			Engine.instance.DroppedItems.Add(victim.Weapon);
			Engine.instance.DroppedItemsCD.Add(Time.time + 2);
			victim.Weapon.AddComponent<RaycastParent>();
		}

		SpawnLoot(victim);

		// Frees the body: no constraints, gravity on, no drag, a small upward push and then an
		// impulse along the attacker's right.
		victim.MakeSleep();
		victim.prefab.GetComponent<CapsuleCollider>().height = 0.14f;
		victim.prefab.transform.parent = Engine.instance.OurShipDATA.transform;
		victim.prefab.rigidbody.constraints = RigidbodyConstraints.None;
		victim.prefab.rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		victim.prefab.rigidbody.useGravity = true;
		victim.prefab.rigidbody.drag = 0;
		victim.prefab.rigidbody.AddForce(victim.prefab.transform.up * 5);
		
		victim.prefab.rigidbody.AddForce((attacker.prefab.transform.right + new Vector3(0f,0.5f,0f)) * 
		                                 (float)UnityEngine.Random.Range(5, 10), ForceMode.Impulse);
		
		victim.prefab.AddComponent<IfAboveThenSlow>();
		
		
		
		victim.prefab.transform.parent = null;

		// With one part the body stays whole with RandomPrefabs[0] attached; two or more parts go
		// to Split.
		if(parts <= 1)
		{
			
		GameObject corpse = Instantiate(Engine.instance.RandomPrefabs[0], victim.prefab.transform.position, Quaternion.identity) as GameObject;
		corpse.transform.parent = victim.prefab.transform;
		
		}
		else
		{
			
		Split(victim, attacker, parts);

		}
		
		ApplyBlood(victim);
		
		// Clearing every TARGET that points at victim, then victim's own, leaves no member aimed
		// at the body and the body aimed at no one.
		EraseTarget(victim);
		victim.STATS.TARGET = null;
		
		victim = null;
	}

	/// <summary>
	/// Drops loot where victim fell. Non-animal prefab 0 scatters coins and has a one-in-three
	/// chance of item 13. Non-animal prefab 1 has one in five for item 14 and one in three for item
	/// 15. Prefab 3 has one in four for item 16, animal or not.
	/// </summary>
	internal void SpawnLoot(Pirate victim)
	{
		if(victim.STATS.ANIMAL == 0)
		{
			if(victim.prefab_index == 0)
			{
				// The bound is rolled again on each pass, so the loop ends at the first i that is
				// not below a fresh roll: always at least one coin and at most three.
				for(int i =0; i<UnityEngine.Random.Range(1,4); i++)
				{
					int amount = UnityEngine.Random.Range(10, 40);
					
					GameObject coin = Instantiate(Engine.instance.Coin) as GameObject;
					// The coin's value, 10 to 39, is kept in its name after Coin_.
					coin.name = "Coin_" + amount.ToString();
					coin.transform.position = victim.prefab.transform.position + new Vector3(0,0,-1);
					coin.rigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-2f,2f),
																						UnityEngine.Random.Range(1f,3f),
																						0) * UnityEngine.Random.Range(2f,3f), ForceMode.Impulse);	
					coin.AddComponent<RaycastParent>();
					Engine.instance.DroppedItems.Add(coin);
					Engine.instance.DroppedItemsCD.Add(Time.time + 2);
		GameObject label = Engine.instance.DisplayText(Color.white, "[FFFFFF]" + amount + "[-] [FFFF00]G[-]", 99999f, 
		                          coin.transform.position + new Vector3(0.15f,0,0), new Vector3(0,0,0));
				label.GetComponentInChildren<UILabel>().pivot = UIWidget.Pivot.Left;
					
					label.transform.parent = coin.transform;
					label.transform.localScale = label.transform.localScale / 1.25f;
				}
				SFX.instance.PlaySound2("coin" + 
				                        UnityEngine.Random.Range(1,3).ToString(), false, Vector3.zero, UnityEngine.Random.Range(0.7f, 1.3f));
				
				if(UnityEngine.Random.Range(1,4) == 2)
				{
					IslandGenerator.instance.SpawnItem(13, victim.prefab.transform.position, true);
				}
				
			}
			if(victim.prefab_index == 1)
			{
				if(UnityEngine.Random.Range(1,6) == 2)
				{
					IslandGenerator.instance.SpawnItem(14, victim.prefab.transform.position, true);
				}
				if(UnityEngine.Random.Range(1,4) == 2)
				{
					IslandGenerator.instance.SpawnItem(15, victim.prefab.transform.position, true);
				}
			}
		}
		if(victim.prefab_index == 3 && UnityEngine.Random.Range(1,5) == 2)
		{
			IslandGenerator.instance.SpawnItem(16, victim.prefab.transform.position, true);
		}
	}
	
	/// <summary>
	/// When a member is selected and the victim is our ship's member at that index, the game ends.
	/// The victim speaks, the camera pans, Simulation's gameover time is set two seconds ahead and
	/// the GAMEOVER overlays fade in; selected_pirate must index our ship's crew. The victim's name
	/// is then removed from IslandGenerator's registry. Non-animals and ANIMAL 2 get a death sound
	/// and, for teams 0 and 2, a GA.API.Design event; other kinds get neither.
	/// </summary>
	private void KilledPirateStatistics(Pirate victim)
	{

		if(Engine.instance.selected_pirate != -1)
		{
			if(victim == Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate])
			{
				victim.Talk("IT'S OVER!", 10f, 10f);
				
				STATE.instance.PanCamera();
				Simulation.instance.gameover = Time.time + 2f;
				GameObject.Find("GAMEOVER").GetComponent<TweenAlpha>().Play(true);
				GameObject.Find("GAMEOVER.INFO").GetComponent<TweenAlpha>().Play(true);
			}

		}

		IslandGenerator.instance.RemovePirateFromIslandRegistery(victim.name);
		
		//Special Death
		
		if(victim.STATS.ANIMAL == 0)
		{
			SFX.instance.PlaySound2("death" + 
			                        UnityEngine.Random.Range(1,10).ToString(), false, Vector3.zero, UnityEngine.Random.Range(0.5f, 1.3f));
			
			if(victim.STATS.TEAM == 0)
			{
				GA.API.Design.NewEvent("GAME:STATS:DEATHS:PIRATE_ALLY");
			}
			else if(victim.STATS.TEAM == 2)
			{
				GA.API.Design.NewEvent("GAME:STATS:DEATHS:PIRATE_ENEMY");
			}
		}
		else
			if(victim.STATS.ANIMAL == 2)//Dog
		{
			SFX.instance.PlaySound2("dog_death" + 
			                        UnityEngine.Random.Range(1,3).ToString(), false, Vector3.zero, UnityEngine.Random.Range(0.5f, 1.3f));

			if(victim.STATS.TEAM == 0)
			{
				GA.API.Design.NewEvent("GAME:STATS:DEATHS:DOG_ALLY");
			}
			else if(victim.STATS.TEAM == 2)
			{
				GA.API.Design.NewEvent("GAME:STATS:DEATHS:DOG_ENEMY");
			}

		}
		
	}
	
	/// <summary>
	/// The same removal as the three-argument overload, but with no attacker. There is no KILLS
	/// credit, loot is spawned before the weapon drops, and the weapon is pushed along the victim's
	/// own right. The body is always left whole, with no corpse prefab and no split.
	/// </summary>
	public void KillPirate(Pirate victim)
	{
		KilledPirateStatistics(victim);
		
		ClosePirateMenu(victim);
		
		Crew.Remove(victim);
		
		
		Destroy(victim.emblem);
		
		Destroy(victim.prefab.GetComponent<PirateLadderLogic>());
		victim.prefab.GetComponent<CapsuleCollider>().radius = 0.05f;

		SpawnLoot(victim);
		if(victim.STATS.ANIMAL == 0)
		{
			victim.Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].SKIN]);
			
			victim.Weapon.renderer.enabled = true;
			victim.Weapon.GetComponent<TweenRotation>().enabled = false;
			victim.Weapon.GetComponent<TweenPosition>().enabled = false;
			
			victim.Weapon.rigidbody.isKinematic = false;
			victim.Weapon.rigidbody.AddForce((victim.prefab.transform.right + 
			                                  new Vector3(0f,0.5f,0f))* (float)UnityEngine.Random.Range(4, 8), ForceMode.Impulse);
			
			victim.Weapon.transform.parent = Engine.instance.OurShipDATA.transform;
			
			victim.Weapon.AddComponent<IfAboveThenSlow>();
			
			victim.Weapon.transform.parent = null;
			
			
			GameObject label = Engine.instance.DisplayText(Color.white, "[0080FF]" + Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].WEAPON_NAME + "[-]", 99999f, 
			                          victim.Weapon.transform.position + new Vector3(0.15f,0,0), new Vector3(0,0,0));

			label.GetComponentInChildren<UILabel>().pivot = UIWidget.Pivot.Left;
			label.transform.parent = victim.Weapon.transform;
			label.transform.localScale = label.transform.localScale / 1.4f;
			
			Engine.instance.DroppedItems.Add(victim.Weapon);
			Engine.instance.DroppedItemsCD.Add(Time.time + 2);
			victim.Weapon.AddComponent<RaycastParent>();
		}
		
		victim.MakeSleep();
		victim.prefab.GetComponent<CapsuleCollider>().height = 0.14f;
		victim.prefab.transform.parent = Engine.instance.OurShipDATA.transform;
		victim.prefab.rigidbody.constraints = RigidbodyConstraints.None;
		victim.prefab.rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		victim.prefab.rigidbody.useGravity = true;
		victim.prefab.rigidbody.drag = 0;
		victim.prefab.rigidbody.AddForce(victim.prefab.transform.up * 5);
		victim.prefab.AddComponent<IfAboveThenSlow>();
		
		ApplyBlood(victim);
		
		EraseTarget(victim);
		victim.STATS.TARGET = null;
		
		victim = null;
	}

	
	/// <summary>
	/// Cuts the victim's SPRITE_SLICE into pieces through TurboSlice. Two parts or fewer use a
	/// near-level cut through the sprite's screen position, each end 1 pixel to the side and up to
	/// 2 pixels lower. More parts use shatter into that many pieces. Each piece becomes its own
	/// unparented physics body, with a collider and a continuous-detection Rigidbody.
	/// </summary>
	public void Split(Pirate victim, Pirate attacker, int parts)
	{
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(victim.SPRITE_SLICE.gameObject.transform.position + new Vector3(0,0,0));
		
		GameObject[] pieces = null;
		if(parts <= 2)
		{
		pieces = TurboSlice.instance.splitByLine(victim.SPRITE_SLICE.gameObject, Engine.instance.MainCamera, 
		                    screenPoint - new Vector3(1f, UnityEngine.Random.Range(-2f, 0f), 0),
		                    screenPoint + new Vector3(1f, UnityEngine.Random.Range(-2f, 0f), 0));
		}
		else
		{
			pieces = TurboSlice.instance.shatter(victim.SPRITE_SLICE.gameObject, parts);
		}
		
		
		victim.prefab.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		victim.prefab.GetComponent<TweenRotation>().enabled = false;
		
		for(int i = 0; i < pieces.Length; i++)
		{
			CapsuleCollider coll = pieces[i].AddComponent<CapsuleCollider>();
			coll.radius = 0.4f;
			coll.height = 0.7f;
			pieces[i].AddComponent<IfAboveThenSlow>();
			
			Rigidbody body = pieces[i].AddComponent<Rigidbody>();
			body.collisionDetectionMode = CollisionDetectionMode.Continuous;
			
			pieces[i].transform.parent = null;
			// Above three parts, pieces scatter in random directions; otherwise they fly along the
			// attacker's right with lift.
			if(parts > 3)
			{
				body.AddForce(new Vector3(UnityEngine.Random.Range(-20, 20), 
				                       UnityEngine.Random.Range(2, 20), 
				                       0), ForceMode.Impulse);
			}
			else
			{
				body.AddForce((attacker.prefab.transform.right + 
				            new Vector3(0f,1f,0f))	* 
				           (float)UnityEngine.Random.Range(2, 8), ForceMode.Impulse);
			}
			body.useGravity = true;
			
			// Prefab 4's pieces get no RandomPrefabs[0] child.
			if(victim.prefab_index != 4)
			{
				GameObject corpse = Instantiate(Engine.instance.RandomPrefabs[0], 
				                            pieces[i].transform.position, Quaternion.identity) as GameObject;
				corpse.transform.parent = pieces[i].transform;
				corpse.transform.localPosition = new Vector3(0,0,0);
				
			}
		}
	}
	
	
	
	/// <summary>
	/// Applies a blast at _cannon's x and y to each item in range, ignoring z; null slots and items
	/// without a collider are skipped. Cannon items whose tile has CANNON false are removed, and
	/// their slots in the passed array are set to null. Solid BLOCK tiles lose 30 HP scaled by
	/// nearness, so distance 1 in range 3 costs 20; at 0 HP they move to layer 21 and show tile 48.
	/// </summary>
	internal void DamageHullInternal(ShipItemData[] items, GameObject _cannon, float range, int damage)
	{
		List<Vector3> spawncannons = new List<Vector3>();
		for(int i =0; i<items.Length; i++)
		{
			if(items[i] != null)
			{
				if(items[i].collider != null)
				{
					
					if(items[i].CANNONS > 0 && Engine.instance.Tiles[items[i].TILE_INDEX].CANNON == false)
					{
						float distance = Vector3.Distance(items[i].gameObject.transform.position 
						                            , new Vector3(_cannon.transform.position.x,
						              _cannon.transform.position.y,
						              items[i].gameObject.transform.position.z));
						
						if(distance < range)
						{
							Vector3 loc = items[i].gameObject.transform.position;
							// Destroy takes effect later in the frame, so the item is first moved
							// far away; chained blasts fired below in the same frame then find it
							// out of range.
							items[i].gameObject.transform.position = new Vector3(10000, 10000, 10000);						
							Destroy(items[i].gameObject);
							items[i] = null;
							spawncannons.Add(loc);
						}
					}
					else
					if(items[i].collider.isTrigger == false && Engine.instance.Tiles[items[i].TILE_INDEX].BLOCK)
					{
						float distance = Vector3.Distance(items[i].gameObject.transform.position 
						                            , new Vector3(_cannon.transform.position.x,
						              _cannon.transform.position.y,
						              items[i].gameObject.transform.position.z));
						
						if(distance < range)
						{
							items[i].HP -= 30 * ((range - distance)/range);
							if(items[i].HP <= 0)
							{
								Engine.instance.OtherEffect(items[i].transform.position, 3);
							items[i].gameObject.layer = 21;
							items[i].TILE_INDEX = 48;
							items[i].GetComponent<AnimateTiledTexture>()._sprite = 48;
							items[i].GetComponent<AnimateTiledTexture>().ApplyOffset();
							}
						}
					}
				}
			}
		}
		
		// Queued cannons go off only after the scan, each through SpawnCannon with a zero target,
		// which calls DamageHull again.
		for(int i=0;i<spawncannons.Count;i++)
		{
			SpawnCannon(spawncannons[i],Vector3.zero, false,1);
		}
	}
	
	/// <summary>
	/// Hits ship parts on this ship and in ShipLibrary.instance.ITEMS, then every member of Crew
	/// within range in x and y except spared. Every member hit goes through TakeDamage(Pirate,
	/// int).
	/// </summary>
	internal void DamageHull(GameObject _cannon, float range, int damage, Pirate spared = null)
	{
		bool rescanGraph = false;
		DamageHullInternal(ShipItems, _cannon, range, damage);
		DamageHullInternal(ShipLibrary.instance.ITEMS.ToArray(), _cannon, range, damage);
		
		for(int i =0; i<Crew.size; i++)
		{
			float distance = Vector3.Distance(Crew[i].prefab.transform.position 
			                            , new Vector3(_cannon.transform.position.x,
			              _cannon.transform.position.y,
			              Crew[i].prefab.transform.position.z));
			
			int dmg = damage;
			
			if(distance < range && Crew[i] != spared)
			{
				bool kill = false;
				// A hit this large may kill, and KillPirate removes the member from Crew. The
				// index is stepped back afterwards, if it was removed, so the pirate that shifts
				// into slot i is not skipped.
				Pirate hit = Crew[i];
				// LIFE at or below dmg marks a kill before TakeDamage runs and throws the body in
				// a random direction. Passive 1 can still keep the member alive, and the index
				// check below then finds it still in place.
				if(Crew[i].STATS.LIFE <= dmg)
				{
					Crew[i].prefab.rigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-1f, 1f), 
					                                              UnityEngine.Random.Range(-1f, 1f), 
					                                              0) * (float)UnityEngine.Random.Range(200, 550), ForceMode.Force);
					kill = true;
				}
				else
				{
					if(Crew.size > i)
					{
						if(Crew[i].STATS.TEAM != 0)
						{
							if(Crew[i].STATS.ANIMAL == 0)
							{
								// Non-crew pirates (TEAM != 0) that survive may be sent after the player's
								// ship when our land party is small, under 2, and our ship crew is over 1.
								// Only those not already on our ship are sent.
								if(Engine.instance.OurShipDATA.allies_land < 2
								   && Engine.instance.OurShipDATA.allies_ship > 1
								   && Engine.instance.OurShipDATA.transform != Crew[i].prefab.transform.parent)
								{
									Crew[i].attackplayership = true;
								}
							}
						}
					}
				}
				//Asures the next might die too
				TakeDamage(Crew[i], dmg);
				
				if(kill && (Crew.size <= i || Crew[i] != hit))
				{
					i--;
				}
			}
		}
		
		if(rescanGraph)
		{
		AstarPath.active.Scan();
		}
	}
	
	/// <summary>
	/// Sends our crew member ind to the first island point it can reach, trying fractions 0, 0.02
	/// and so on up to 0.28. It then arms CanHookFromShip for 60 seconds to hook toward our ship
	/// once the member reaches the island's end. Nothing happens when our deck end or the island's
	/// left end cannot be found, or when no tried point is reachable.
	/// </summary>
	internal void GrappleToPlayerShip(int ind)
	{
		Vector3 target = Engine.instance.OurShipDATA.ShipEnd();
		if(target != Vector3.zero)
		{
			Vector3 islandStart;
			islandStart = Engine.instance.OurShipDATA.IslandCenter(0f);
			if(islandStart != Vector3.zero)
			{
				for(int i =0; i<15; i++)
				{
					target = Engine.instance.OurShipDATA.IslandCenter(0 + i/50f);
					if(Engine.instance.OurShipDATA.CanTravelTo(Engine.instance.OurShipDATA.Crew[ind].prefab.transform.position, target))
					{
						Engine.instance.OurShipDATA.Crew[ind].GOTO(target);
						Engine.instance.OurShipDATA.Crew[ind].goingto = target;
						Engine.instance.OurShipDATA.Crew[ind].GRAPPLESHOOTLOCATION = target;
						Engine.instance.OurShipDATA.Crew[ind].GrappleToIsland = Time.time + 60;
						
						// Route timers are pushed 6 and 10 seconds ahead, and random paths are
						// blocked.
						Engine.instance.OurShipDATA.Crew[ind].pathdelay = Time.time + 6f;
						Engine.instance.OurShipDATA.Crew[ind].block_randompath = true;
						Engine.instance.OurShipDATA.Crew[ind].timetonextwaypoint = Time.time + 10;
						break;
					}
				}
			}
		}

	}
}
