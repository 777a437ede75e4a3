/*
 * Holds the texture and template lists that set up characters and weapons, plus the runtime ITEMS
 * list that the two generator methods append to. GeneratePassiveItem and GenerateWeapon each build
 * one PirateEquip, add it to ITEMS and return its index, and callers keep that index as the item
 * reference; InfoLabel, for example, reads a pirate's EQUIP1 and EQUIP2 values as ITEMS indices.
 * GenerateWeapon filters WeaponProgression by level and tag, treats the chosen WEAPON_ID as an
 * index into Weapons or RangedWeapons, and rolls each stat from that template's two-element
 * ranges. Nothing in this class removes from ITEMS, so earlier indices stay valid across later
 * calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Serializable lets Unity serialize these public lists when an Equips value is a field of a
/// serialized object.
/// </summary>
[Serializable]
public class Equips {
    public Texture2D ROPE;
    public Texture2D EMPTY;

    public List<Texture2D> Parrots = new List<Texture2D>();
    public List<Texture2D> Dogs = new List<Texture2D>();
    public List<Texture2D> Boss = new List<Texture2D>();

    public List<Texture2D> Face = new List<Texture2D>();
    public List<Texture2D> Face_Tribe = new List<Texture2D>();

    public List<Texture2D> Hair = new List<Texture2D>();
    public List<Texture2D> Hair_Skeleton = new List<Texture2D>();

    public List<Texture2D> Shirt = new List<Texture2D>();
    public List<Texture2D> Jacket = new List<Texture2D>();

    public List<Texture2D> Acc1 = new List<Texture2D>();
    public List<Texture2D> Acc2 = new List<Texture2D>();

    public List<WeaponTemplate> Weapons = new List<WeaponTemplate>();
    public List<WeaponTemplate> RangedWeapons = new List<WeaponTemplate>();

    public List<PassiveTemplate> PassiveItems = new List<PassiveTemplate>();

    public List<int> FoodPointers = new List<int>();
    public List<int> ShipPointers = new List<int>();
    public List<int> GoodsPointers = new List<int>();

    /// <summary>
    /// InfoLabel indexes this list with a PirateEquip's SKIN value when it shows the equipped
    /// weapon's texture.
    /// </summary>
    public List<Texture2D> WeaponSkins = new List<Texture2D>();
    public List<Texture2D> PassiveItemSkins = new List<Texture2D>();

    public List<Texture2D> Blood = new List<Texture2D>();




    //RUNTIME
    public List<PirateEquip> ITEMS = new List<PirateEquip>();
    /// <summary>
    /// Each entry gates one template: LV_REQUIRED is compared with maxLevel, TAG selects the melee
    /// or ranged pool, and WEAPON_ID is the index into Weapons or RangedWeapons.
    /// </summary>
    public List<WeaponProgression> WeaponProgression = new List<WeaponProgression>();
    public List<WeaponProgression> TileProgression = new List<WeaponProgression>(); 


    /// <summary>
    /// Creates an item that records only the passive number and leaves every weapon stat at its
    /// default. It returns the item's position in ITEMS, so with three items already stored the
    /// result is 3.
    /// </summary>
    public int GeneratePassiveItem(int passive)
    {
        PirateEquip itemnew = new PirateEquip();
        itemnew.passive = passive;
        ITEMS.Add(itemnew);

        return ITEMS.Count - 1;
    }


    /// <summary>
    /// Builds a melee or ranged item from the entries unlocked at or below the level given as
    /// maxLevel. Returns the new ITEMS index, or -1 when no ranged weapon is unlocked.
    /// </summary>
    public int GenerateWeapon(bool melee, int maxLevel, int unit_type, int forcedTemplate)
    {
        PirateEquip itemnew = new PirateEquip();

        if (melee)
        {
            // Collects WEAPON_IDs, not progression indices. An id listed in several matching
            // entries appears several times, so it is proportionally more likely to be picked.
            List<int> possible_weapons = new List<int>();
            for (int i = 0; i < WeaponProgression.Count; i++)
            {
                // With maxLevel 2, entries that need levels 0, 1 and 2 qualify and an entry that
                // needs level 3 does not.
                if (WeaponProgression[i].LV_REQUIRED <= maxLevel)
                {
                    if (WeaponProgression[i].TAG == "melee")
                    {
                        possible_weapons.Add(WeaponProgression[i].WEAPON_ID);
                    }
                }
            }


            // Random.Range with int arguments excludes the upper bound, so the pick is a valid
            // position in the pool; with three candidates it returns 0, 1 or 2.
            int templateIndex = possible_weapons[UnityEngine.Random.Range(0, possible_weapons.Count)];


            // A non-negative forcedTemplate replaces the random pick with that template index, which
            // need not pass the level filter.
            if (forcedTemplate >= 0)
                templateIndex = forcedTemplate;

            // Unit types 1 and 3 always get templates 5 and 7, overriding both the random pick and
            // forcedTemplate.
            if (unit_type == 1) templateIndex = 5;
            if (unit_type == 3) templateIndex = 7;

            // Templates are read through Engine.instance.Equips. SKIN takes one entry of the
            // template's textures array at random, and InfoLabel later uses that value as an index
            // into WeaponSkins.
            itemnew.SKIN = Engine.instance.Equips.Weapons[templateIndex].textures[UnityEngine.Random.Range(0, Engine.instance.Equips.Weapons[templateIndex].textures.Length)];
            itemnew.WEAPON_NAME = Engine.instance.Equips.Weapons[templateIndex].TAG;
            // DELAY, DAMAGE, KNOK and RANGE are each rolled between the template's element 0 and
            // element 1, so each of those arrays needs at least two entries; DELAY_DAMAGE is
            // copied without a roll.
            itemnew.DELAY = UnityEngine.Random.Range(Engine.instance.Equips.Weapons[templateIndex].DELAY[0], Engine.instance.Equips.Weapons[templateIndex].DELAY[1]);
            itemnew.DAMAGE = UnityEngine.Random.Range(Engine.instance.Equips.Weapons[templateIndex].DAMAGE[0], Engine.instance.Equips.Weapons[templateIndex].DAMAGE[1]);
            itemnew.KNOK = UnityEngine.Random.Range(Engine.instance.Equips.Weapons[templateIndex].KNOK[0], Engine.instance.Equips.Weapons[templateIndex].KNOK[1]);
            itemnew.DELAY_DAMAGE = Engine.instance.Equips.Weapons[templateIndex].DELAY_DAMAGE;
            itemnew.RANGE = UnityEngine.Random.Range(Engine.instance.Equips.Weapons[templateIndex].RANGE[0], Engine.instance.Equips.Weapons[templateIndex].RANGE[1]);
        }
        else
        {
            List<int> possible_weapons = new List<int>();
            for (int i = 0; i < WeaponProgression.Count; i++)
            {
                if (WeaponProgression[i].LV_REQUIRED <= maxLevel)
                {
                    if (WeaponProgression[i].TAG == "ranged")
                    {
                        possible_weapons.Add(WeaponProgression[i].WEAPON_ID);
                    }
                }
            }

            // This return comes before the forcedTemplate check, so a forced ranged template is
            // ignored when no ranged entry is unlocked at maxLevel.
            if (possible_weapons.Count == 0)
                return -1;

            // Same random pick and forcedTemplate override as the melee branch (no unit_type override),
            // indexing RangedWeapons.
            int templateIndex = possible_weapons[UnityEngine.Random.Range(0, possible_weapons.Count)];

            if (forcedTemplate >= 0)
                templateIndex = forcedTemplate;



            itemnew.SKIN = Engine.instance.Equips.RangedWeapons[templateIndex].textures[UnityEngine.Random.Range(0, Engine.instance.Equips.RangedWeapons[templateIndex].textures.Length)];
            itemnew.WEAPON_NAME = Engine.instance.Equips.RangedWeapons[templateIndex].TAG;
            itemnew.DELAY = UnityEngine.Random.Range(Engine.instance.Equips.RangedWeapons[templateIndex].DELAY[0], Engine.instance.Equips.RangedWeapons[templateIndex].DELAY[1]);
            itemnew.DAMAGE = UnityEngine.Random.Range(Engine.instance.Equips.RangedWeapons[templateIndex].DAMAGE[0], Engine.instance.Equips.RangedWeapons[templateIndex].DAMAGE[1]);
            itemnew.KNOK = UnityEngine.Random.Range(Engine.instance.Equips.RangedWeapons[templateIndex].KNOK[0], Engine.instance.Equips.RangedWeapons[templateIndex].KNOK[1]);
            itemnew.DELAY_DAMAGE = Engine.instance.Equips.RangedWeapons[templateIndex].DELAY_DAMAGE;
            itemnew.RANGE = UnityEngine.Random.Range(Engine.instance.Equips.RangedWeapons[templateIndex].RANGE[0], Engine.instance.Equips.RangedWeapons[templateIndex].RANGE[1]);
            // Only ranged items get ammo: ammo_max is rolled from the template's AMMO range, then
            // the starting ammo is rolled between 0 and that maximum.
            itemnew.ammo_max = UnityEngine.Random.Range(Engine.instance.Equips.RangedWeapons[templateIndex].AMMO[0], Engine.instance.Equips.RangedWeapons[templateIndex].AMMO[1]);
            itemnew.ammo = UnityEngine.Random.Range(0, itemnew.ammo_max);

        }


        // Both branches append here, and the returned value is the new item's index in ITEMS.
        ITEMS.Add(itemnew);

        return ITEMS.Count - 1;
    }




}
