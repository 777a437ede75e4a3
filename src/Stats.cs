/*
 * Holds per-character state: team and AI settings, life, hunger and morale with their maxima, six
 * attributes with base copies, appearance indices and colors, three equipment slots, two ability
 * names and assorted timers. Most members are plain fields that other code reads and writes. The
 * few methods derive values from these fields or from Engine.instance.Abilities.
 */
using System;
using System.Linq;
using UnityEngine;


public class Stats
{
    internal Grapple OnHook;
    internal float HookStage;
    internal float GrappleShootDelay;
    internal Pirate TARGET;

	internal int PREFFERED_SHIPITEM = -1;
	/// <summary>
	/// Reports the third equipment slot, which is -1 by default.
	/// </summary>
	public int PassiveID()
	{
		return EQUIP3;
	}


	internal float TalkDelay;
	internal float AttackDelay;
	internal float RangedAttackDelay;
	internal bool TakingDamage;
    internal bool Ranged;
    internal float ActionEffectDelay;
    internal bool ON_ISLAND;
    internal int lasthourheal = 0;
    internal int AI_GRAPPLE = 1;
    internal int decay_eat = 0;
    internal int EQUIP1 = -1;
    internal int EQUIP2 = -1;
    internal int EQUIP3 = -1;
    /// <summary>
    /// An unweighted sum of the six current attributes.
    /// </summary>
    public float EXP()
    {
        return this.STR + this.VIT + this.INT + this.AGI + this.DEX + this.LUCK;
    }
    internal string ABILITY1 = string.Empty;
    internal string ABILITY2 = string.Empty;
    public bool HasAbility(string _name)
    {
        // An empty name always counts as held, so an empty requirement always passes.
        if (ABILITY1 == _name || ABILITY2 == _name || _name == string.Empty)
            return true;
        return false;
    }
    public string AddAbility()
    {
        // Draws from Engine.instance.Abilities without assigning the pick. It returns "-" if
        // either slot already holds the pick, and an empty list makes the index throw.
        string pick = Engine.instance.Abilities[UnityEngine.Random.Range(0, Engine.instance.Abilities.Count)];
        if (ABILITY1 != pick && ABILITY2 != pick)
            return pick;
        else
            return "-";
    }
    internal bool INWATER;
    /// <summary>
    /// SimulationLogics treats 0 as the ship's own crew and checks 1 in AnyAllys and 2 in AnyEnemy.
    /// </summary>
    internal int TEAM;

    internal float LIFE;

    internal float LIFE_MAX;

    internal float HUNGER;

    internal float HUNGER_MAX;

    internal float MORALE;

    internal float MORALE_MAX;

    internal int AI;

    /// <summary>
    /// GetCrewIndexes skips GROUP 10, and GetClassSize counts members by GROUP.
    /// </summary>
    internal int GROUP = 2;
    internal int BASE_GROUP = 2;

    internal float AGE;

    internal float XP;

    internal float SALARY;

	internal float STR;
	internal float VIT;
	internal float INT;
	internal float AGI;
	internal float DEX;
	internal float LUCK;

	internal float BASE_STR;
	internal float BASE_VIT;
	internal float BASE_INT;
	internal float BASE_AGI;
	internal float BASE_DEX;
	internal float BASE_LUCK;
	internal float BASE_HP;
	internal float BASE_XP;

	internal int KILLS;

    internal int FACE;
    internal int HAIR;
    internal int JACKET;
    internal int SHIRT;
    internal int ACC1;
    internal int ACC2;

    internal Color COLOR_FACE;
    internal Color COLOR_HAIR;
    internal Color COLOR_JACKET;
    internal Color COLOR_SHIRT;
    internal Color COLOR_ACC1;
    internal Color COLOR_ACC2;

    internal float SIZE;
    internal Vector3 BOUNDTO = Vector3.zero;
    internal float BOUNDTO_RANGE;
    internal int ANIMAL;


    internal string voice = "none";

    internal float voice_pitch = 1.0f;

    internal int crap = 0;
    internal int base_crap = 0;
    internal int crap_hour = 0;

    internal Vector3 shacklepos = Vector3.zero;

    internal bool SLEEPING;


}
