/*
 * Handles the UI button callbacks for crew, equipment, ship building, sailing and menus. Each
 * public handler takes the pressed control's Transform and reads the data it needs from that
 * object's name or from its parent's or grandparent's name, such as a crew index, an item index, a
 * tile index or a menu title. Game state is read and changed through shared singletons such as
 * Engine, PauseMenu, STATE, Simulation, ShipLibrary and IslandGenerator. Equipping takes two
 * steps. First EnableEquipMelee, EnableEquipRanged or EnableEquipPassive stores the crew index and
 * category in equip_pi_index and equip_wep, and ShowEquipsToEquip lists the matching inventory
 * entries. Then FinalEquip swaps the chosen entry into the crew member's slot and, for passives,
 * runs PassiveEffect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ionic.Zip;

public class UICommands : MonoBehaviour
{
	public List<UILabel> Commands = new List<UILabel>();
	
	public AudioClip upgrade_clip;
    public AudioClip potion_clip;
    public AudioClip pay_salary;

    /// <summary>
    /// Set in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static UICommands instance;

    /// <summary>
    /// A Time.time deadline: the "sail" action in PirateAction does nothing until Time.time passes
    /// this value.
    /// </summary>
    internal float sail_delay;

    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// The button's name must parse as a short. It becomes both the crew member's GROUP and the
    /// emblem sprite frame, so the group number and the emblem frame stay the same value. For
    /// example, a button named "3" sets GROUP to 3 and shows emblem frame 3.
    /// </summary>
    public void SetNewUnitCategory(Transform caller)
    {
        SFX.instance.PlaySound("category");
        Pirate pirate = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
        pirate.STATS.GROUP = short.Parse(caller.name);
        pirate.emblemtile._sprite = pirate.STATS.GROUP;
        // ApplyOffset is called after _sprite changes, so the emblem shows the new frame.
        pirate.emblemtile.ApplyOffset();

        // Plays effect 4 at the pirate's position, shifted by -10 on z, and then redraws the
        // character card so the new group shows.
        Engine.instance.OtherEffect(pirate.prefab.transform.position + new Vector3(0, 0, -10), 4);
        Engine.instance.OurShipDATA.ShowFullCharCard(Engine.instance.selected_pirate);
    }

    /// <summary>
    /// Holds the category of the equip list being shown: "wep", "r wep" or "passive". These strings
    /// must equal Item.category, because ShowEquipsToEquip and FinalEquip compare against them
    /// directly.
    /// </summary>
    private string equip_wep = "wep";
    /// <summary>
    /// Crew index of the pirate being equipped or paid. It is set by the Enable* handlers and
    /// PaySalary, and later read by ShowInfo, ShowEquipsToEquip, FinalEquip and PassiveEffect, so
    /// those only work after one of the setters has run.
    /// </summary>
    private int equip_pi_index;

    /// <summary>
    /// Handles two name formats. "equip_&lt;itemIndex&gt;" comes from the slots built by
    /// ShowEquipsToEquip and pairs the item with equip_pi_index. "&lt;crewIndex&gt;_&lt;slot&gt;"
    /// comes from the crew card, where slot is 1, 2, 3, "pay" or "ai". For example, "4_2" looks up
    /// crew member 4's EQUIP2.
    /// </summary>
    public void ShowInfo(Transform caller)
    {
        string[] split_name = caller.name.Split('_');

        // For "pay" and "ai", no branch below changes eindex, so it stays 0. This lets those
        // tooltips pass the -1 check below.
        int eindex = 0;
        int pindex = 0;

        if (split_name[0] == "equip")
        {
            eindex = int.Parse(split_name[1]);
            pindex = equip_pi_index;
        }
        else
        {
            if (split_name[1] == "1")
            {
                eindex = Engine.instance.OurShipDATA.Crew[int.Parse(split_name[0])].STATS.EQUIP1;
                pindex = int.Parse(split_name[0]);
            }
            else if (split_name[1] == "2")
            {
                eindex = Engine.instance.OurShipDATA.Crew[int.Parse(split_name[0])].STATS.EQUIP2;
                pindex = int.Parse(split_name[0]);
            }
            else if (split_name[1] == "3")
            {
                eindex = Engine.instance.OurShipDATA.Crew[int.Parse(split_name[0])].STATS.EQUIP3;
                pindex = int.Parse(split_name[0]);
            }
        }

        // A -1 equipment index is an empty slot, so no tooltip is shown and the panels keep their
        // current scale.
        if (eindex != -1)
        {
            GameObject info = PauseMenu.instance.ShowEquipInfo;

            // The passive-style panel is used for passive list entries, slot 3 on the crew card,
            // the salary button and the AI button. All other cases use the weapon stats panel.
            if ((equip_wep == "passive" && split_name[0]=="equip") || split_name[1] == "3" || split_name[1] == "pay" || split_name[1] == "ai") //if passive show passive
            {
                info = PauseMenu.instance.ShowPassiveItemInfo;

                if (split_name[1] == "pay")
                {
                    UILabel l = info.transform.FindChild("_name").GetComponent<UILabel>();
                    l.text = "PAY SALARY";
                    l = info.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                    // Shows the crew member's current salary. PaySalary charges this amount and
                    // then raises it.
                    l.text = "\nTOTAL: [FFFF55]" + Engine.instance.OurShipDATA.Crew[int.Parse(split_name[0])].STATS.SALARY + "[-]"+"\n\nRECOVERS ALL MORALE";
                }
                else if (split_name[1] == "ai")
                {
                    UILabel l = info.transform.FindChild("_name").GetComponent<UILabel>();
                    l.text = "[55FF55]CONFIGURE COMMANDS[-]";
                    l = info.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                    l.text = "Tactical behavior";
                }
                else
                {
                    UILabel l = info.transform.FindChild("_name").GetComponent<UILabel>();
                    l.text = "" + Engine.instance.Equips.PassiveItems[eindex].TAG.ToUpper();
                    l = info.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                    l.text = "" + Engine.instance.Equips.PassiveItems[eindex].INFO.ToUpper();
                }
            }
            else
            {


                // Attack speed shown to the player falls as agility and weapon delay rise. For
                // example, AGI 60 and DELAY 2 give (35 − 5 − 6) / 10 = 2.40.
                float speed = (35.0f -(Engine.instance.OurShipDATA.Crew[pindex].STATS.AGI / 12.0f) - (Engine.instance.Equips.ITEMS[eindex].DELAY * 3.0f)) / 10.0f;

                UILabel t = info.transform.FindChild("atk_text").GetComponent<UILabel>();
                t.text = "" + (int)Engine.instance.Equips.ITEMS[eindex].DAMAGE;

                t = info.transform.FindChild("spd_text").GetComponent<UILabel>();
                t.text = "" + string.Format("{0:0.00}", speed);

                t = info.transform.FindChild("knokback_text").GetComponent<UILabel>();
                // KNOK and RANGE are stored scaled by 100. For example, a RANGE of 150 is shown as
                // 1.50.
                t.text = "" + string.Format("{0:0.00}", (Engine.instance.Equips.ITEMS[eindex].KNOK/100.0f));

                t = info.transform.FindChild("range_text").GetComponent<UILabel>();
                t.text = "" + string.Format("{0:0.00}", (Engine.instance.Equips.ITEMS[eindex].RANGE/100.0f));

                //skin
                int skin = Engine.instance.Equips.ITEMS[eindex].SKIN;
                info.transform.FindChild("item").gameObject.renderer.material.SetTexture("_MainTex",Engine.instance.Equips.WeaponSkins[skin]);

                //update equip cards
                for (int i = 1; i < 7; i++)
                {
                    UISprite jewels = info.transform.FindChild("star" + i).GetComponent<UISprite>();
                    jewels.color = Color.white;
                }
                // Lights stars 1 to upgradelevel. For example, level 3 shows stars 1 to 3 as
                // yellow and 4 to 6 as white. Any star index above 6 would fail to be found.
                for (int i = 1; i < Engine.instance.Equips.ITEMS[eindex].upgradelevel + 1; i++)
                {
                    UISprite jewels = info.transform.FindChild("star" + i).GetComponent<UISprite>();
                    jewels.color = Color.yellow;
                }
            }
            // By default the tooltip is placed to the left of the button. Entries in the equip
            // list place it to the right instead.
            info.transform.position = caller.transform.position + new Vector3(-0.64f, -0.15f, -5);

            if (split_name[0] == "equip")
            {
                info.transform.position = caller.transform.position + new Vector3(0.14f, -0.15f, -5);
            }

            // The tooltip is shown by scaling it up. HideInfo hides it again by scaling it to
            // nearly zero rather than deactivating it.
            info.transform.localScale = new Vector3(1.2f, 1.2f, 0.01f);
        }
    }
    public void HideInfo(Transform caller)
    {
        // Both panels are shrunk whichever one is visible. The caller is ignored, which is why
        // other methods pass null.
        PauseMenu.instance.ShowEquipInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
        PauseMenu.instance.ShowPassiveItemInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
    }

    public void ai_grapple(Transform caller)
    {
        // The button's parent is named after the crew index.
        int pirateindex = int.Parse(caller.transform.parent.name);

        // Toggles between 0 and 1. Any other value is treated as on and is set to 0.
        if (Engine.instance.OurShipDATA.Crew[pirateindex].STATS.AI_GRAPPLE == 0)
        {
            Engine.instance.OurShipDATA.Crew[pirateindex].STATS.AI_GRAPPLE = 1;
            // The child sprite's alpha mirrors the flag: fully opaque when on, 0.4 when off.
            caller.GetComponentInChildren<UISprite>().alpha = 1;
        }
        else
        {
            Engine.instance.OurShipDATA.Crew[pirateindex].STATS.AI_GRAPPLE = 0;
            caller.GetComponentInChildren<UISprite>().alpha = 0.4f;
        }
    }

    /// <summary>
    /// The button name's first '_' part is the crew index. The Debug.Log call only writes a trace
    /// to the console.
    /// </summary>
    public void EnableEquipPassive(Transform caller)
    {
        Debug.Log("pas");
        string[] split_name = caller.name.Split('_');
        equip_pi_index = int.Parse(split_name[0]);
        equip_wep = "passive";
        ShowEquipsToEquip();
    }
    public void EnableEquipRanged(Transform caller)
    {
        string[] split_name = caller.name.Split('_');
        equip_pi_index = int.Parse(split_name[0]);
        equip_wep = "r wep";
        ShowEquipsToEquip();
    }
    /// <summary>
    /// Pays only when the salary is above zero and the ship has at least that much gold. Otherwise
    /// gold, morale and salary stay as they are, but the crew view is still redrawn.
    /// </summary>
    public void PaySalary(Transform caller)
    {
        string[] split_name = caller.name.Split('_');
        equip_pi_index = int.Parse(split_name[0]);

        if (Engine.instance.OurShipDATA.GOLD >= Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.SALARY && Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.SALARY > 0)
        {
            // Paying fills morale to MORALE_MAX and raises the next salary by 1 + AGE/5.
            // (int)AGE/5 is integer division, so AGE 23 adds 1 + 4 = 5.
            Engine.instance.OurShipDATA.GOLD -= (int)Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.SALARY;
            //update salary
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.SALARY += 1 + (int)Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AGE/5;

            // Effect volume is the stored sfx option times 0.7, and the pitch is random between
            // 0.8 and 1.2 so repeated payments do not sound the same.
            NGUITools.PlaySound(pay_salary, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(0.8f, 1.2f));
            STATE.instance.ui_golddisplay.text = Engine.instance.OurShipDATA.GOLD.ToString();
            // The gold label pulses only when its text differs from lastgold. Storing the new text
            // in lastgold stops the tween from replaying until the amount changes again.
            if ((STATE.instance.ui_golddisplay.text != Engine.instance.OurShipDATA.lastgold))
            {
                Engine.instance.OurShipDATA.lastgold = STATE.instance.ui_golddisplay.text;
                STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
                STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
                STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
                STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
            }
        }
        // Redrawing the crew view refreshes the salary and morale shown.
        PauseMenu.instance.ShowCrew();
    }
    public void EnableEquipMelee(Transform caller)
    {
        string[] split_name = caller.name.Split('_');
        equip_pi_index = int.Parse(split_name[0]);
        equip_wep = "wep";
        ShowEquipsToEquip();
    }

    /// <summary>
    /// The clicked control is a child of a list slot. ShowEquipsToEquip named that slot after the
    /// item index, so the parent's name is the item to equip. Which slot receives it depends on
    /// equip_wep.
    /// </summary>
    public void FinalEquip(Transform caller)
    {
        caller = caller.transform.parent;

        // For melee, the inventory entry of the chosen weapon is rewritten to hold the previous
        // weapon's index. The swap happens in place, so the inventory size stays the same.
        if (equip_wep == "wep")
        {
            int oldweapon = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1;
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1 = int.Parse(caller.name);

            //remove new weapon and return old
            for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1 == Engine.instance.OurShipDATA.ITEMS[i].index && Engine.instance.OurShipDATA.ITEMS[i].category == "wep")
                {
                    Engine.instance.OurShipDATA.ITEMS[i].index = oldweapon;
                    break;
                }
            }

            // The held weapon's texture changes to the new weapon's skin. Ranged is set to false
            // so the melee weapon is the active one.
            int skin = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1].SKIN;
            Engine.instance.OurShipDATA.Crew[equip_pi_index].Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.Ranged = false;
        }
        else if (equip_wep == "r wep")
        {
            int oldweapon = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2;
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2 = int.Parse(caller.name);

            //remove new weapon and return old
            for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {
                // Same swap for the ranged slot, except that an empty old slot removes the entry.
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2 == Engine.instance.OurShipDATA.ITEMS[i].index && Engine.instance.OurShipDATA.ITEMS[i].category == "r wep")
                {
                    // An empty slot (-1) has nothing to return, so the entry leaves the inventory.
                    if (oldweapon == -1) Engine.instance.OurShipDATA.ITEMS.Remove(Engine.instance.OurShipDATA.ITEMS[i]);
                    else Engine.instance.OurShipDATA.ITEMS[i].index = oldweapon;
                    break;
                }
            }
        }
        else if (equip_wep == "passive")
        {
            int oldpassive = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3;
            // Passive items are stacked by amount. The chosen stack loses one, and a stack that
            // reaches zero is removed. The break is needed because Remove shifts the later
            // entries.
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = int.Parse(caller.name);

            //remove new equip and return old
            for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {
                //instead of remove, just reduce
                if (Engine.instance.OurShipDATA.ITEMS[i].index == Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 && Engine.instance.OurShipDATA.ITEMS[i].category == "passive")
                {
                    Engine.instance.OurShipDATA.ITEMS[i].amount--;
                    if (Engine.instance.OurShipDATA.ITEMS[i].amount <= 0)
                    {
                        Engine.instance.OurShipDATA.ITEMS.Remove(Engine.instance.OurShipDATA.ITEMS[i]);
                    }
                    break;
                }
            }

            //old passive mod
            if (oldpassive != -1)
            {                
                bool found = false;
                //check to see if already exist
                for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
                {
                    if (Engine.instance.OurShipDATA.ITEMS[i].index == oldpassive && Engine.instance.OurShipDATA.ITEMS[i].category == "passive")
                    {
                        Engine.instance.OurShipDATA.ITEMS[i].amount++;
                        found = true;
                        break;
                    }
                }
                Debug.Log(oldpassive + " " + found);
                if (!found)
                {
                    //new one
                    Item item = new Item();
                    item.index = oldpassive;
                    item.category = "passive";
                    item.amount = 1;
                    Engine.instance.OurShipDATA.ITEMS.Add(item);
                }
            }

            // Runs after the inventory update, so a consumable passive that PassiveEffect clears
            // from EQUIP3 has already been taken out of its stack.
            PassiveEffect();
        }

        // Refreshes the crew view, rebuilds the item list to show the new counts, and hides any
        // open tooltip.
        PauseMenu.instance.ShowCrew();


        ShowEquipsToEquip();
        HideInfo(null);
    }

    /// <summary>
    /// Applies the effect of the passive in the EQUIP3 slot of crew member equip_pi_index. Each
    /// handled index below clears EQUIP3 to -1 when it takes effect, so the item is used up once.
    /// Any index not handled, or a handled one whose condition fails, stays equipped.
    /// </summary>
    public void PassiveEffect()
    {
        int passiveIndex = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3;

        if (passiveIndex != -1)
        {
            // Index 2 raises the melee weapon's upgrade level by one, up to 6. If the weapon is
            // already at 6, nothing happens and the item stays equipped.
            if (passiveIndex == 2)
            {
                int weaponIndex = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1;
                if (Engine.instance.Equips.ITEMS[weaponIndex].upgradelevel < 6)
                {
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                    Engine.instance.Equips.ITEMS[weaponIndex].upgradelevel++;

                    // The base weapon is found by matching WEAPON_NAME against each Weapons TAG.
                    // If nothing matches, the level still rises but the stats are not
                    // recalculated.
                    for (int j = 0; j < Engine.instance.Equips.Weapons.Count; j++)
                    {
                        if (Engine.instance.Equips.ITEMS[weaponIndex].WEAPON_NAME == Engine.instance.Equips.Weapons[j].TAG)
                        {
                            NGUITools.PlaySound(upgrade_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(0.8f, 1.2f));

                            // Each stat is interpolated between the base weapon's two bounds at
                            // level/7, so level 6 stops short of the upper bound. For example,
                            // DAMAGE bounds 10 and 24 at level 3 give 10 + 14 × 3/7 = 16.
                            Engine.instance.Equips.ITEMS[weaponIndex].DAMAGE = Mathf.Lerp(Engine.instance.Equips.Weapons[j].DAMAGE[0], Engine.instance.Equips.Weapons[j].DAMAGE[1], Engine.instance.Equips.ITEMS[weaponIndex].upgradelevel / 7.0f);
                            Engine.instance.Equips.ITEMS[weaponIndex].DELAY = Mathf.Lerp(Engine.instance.Equips.Weapons[j].DELAY[0], Engine.instance.Equips.Weapons[j].DELAY[1], Engine.instance.Equips.ITEMS[weaponIndex].upgradelevel / 7.0f);
                            Engine.instance.Equips.ITEMS[weaponIndex].RANGE = Mathf.Lerp(Engine.instance.Equips.Weapons[j].RANGE[0], Engine.instance.Equips.Weapons[j].RANGE[1], Engine.instance.Equips.ITEMS[weaponIndex].upgradelevel / 7.0f);
                            break;
                        }
                    }
                }
            }

            if (passiveIndex == 7)
            { //potion 1
                // Heals 20, capped at LIFE_MAX. For example, LIFE 90 with a maximum of 100 ends at
                // 100.
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE += 20;
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE_MAX)
                {
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE_MAX;
                }
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (passiveIndex == 11)
            { //potion 2
                // Raises the maximum by 1 but leaves current LIFE unchanged.
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE_MAX += 1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(1.4f, 1.8f));
            }
            if (passiveIndex == 13)
            { //morale 1
                // Morale gain of 200, capped at MORALE_MAX. Index 15 below does the same with 100.
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE += 200;
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX)
                {
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;
                }
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(0.8f, 1.2f));
            }
            if (passiveIndex == 14)
            { //str
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.STR += 1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(1.4f, 1.8f));
            }
            if (passiveIndex == 16)
            { //XP
                // Adds 50 XP and 50 morale, with morale capped at MORALE_MAX.
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.XP += 50;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE += 50;
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX)
                {
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;
                }
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(1.5f, 2f));
            }
            if (passiveIndex == 15)
            { //morale 2
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE += 100;
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX)
                {
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;
                }
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, 0.7f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (passiveIndex == 17)
            { //ammo 
                // Refills 4 ammo, capped at ammo_max. This needs a ranged weapon in EQUIP2 that
                // uses ammo (ammo_max above 0). Otherwise the passive is not consumed.
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2 != -1)
                {
                    PirateEquip rangedequip = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2];
                    if (rangedequip.ammo_max > 0)
                    {
                        rangedequip.ammo += 4;
                        if (rangedequip.ammo > rangedequip.ammo_max)
                        {
                            rangedequip.ammo = rangedequip.ammo_max;
                        }
                        Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;

                        NGUITools.PlaySound(upgrade_clip, 0.5f * PlayerPrefs.GetFloat("options_sfx"), UnityEngine.Random.Range(0.8f, 1.2f));

                        // Stores rangedequip back into ITEMS at the same slot, so the change is
                        // kept whether PirateEquip is a class or a struct.
                        Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2] = rangedequip;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the equip list for the crew member at equip_pi_index. It shows only inventory
    /// entries whose category equals equip_wep. The heading tween and the panel tween are replayed
    /// on every call, including when FinalEquip refreshes the list.
    /// </summary>
    public void ShowEquipsToEquip()
    {
        //add equips and passive items
        Transform ITEM_POINTER = STATE.instance.MeleeEquip.transform.FindChild("ITEM_POINTER");
        Transform message = STATE.instance.MeleeEquip.transform.FindChild("PName");

        message.GetComponent<TweenScale>().Reset();
        message.GetComponent<TweenScale>().Play(true);
        message.GetComponentInChildren<UILabel>().text = "[FFFFFF]Give to[-] " + Engine.instance.OurShipDATA.Crew[equip_pi_index].name;

        STATE.instance.MeleeEquip.Reset();
        STATE.instance.MeleeEquip.Play(true);

        // Unity's Destroy takes effect at the end of the frame, so childCount and the child
        // indices stay stable while this loop runs.
        for (int i = 0; i < ITEM_POINTER.childCount; i++)
        {
            if (i < ITEM_POINTER.childCount)
            {
                Destroy(ITEM_POINTER.GetChild(i).gameObject);
            }
        }

        int x = 0;
        int y = 0;

        for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
        {
            if (Engine.instance.OurShipDATA.ITEMS[i].category == equip_wep)
            {
                GameObject item = Instantiate(Engine.instance.RandomPrefabs[2]) as GameObject;
                item.transform.parent = ITEM_POINTER;
                // The grid is four columns wide, and rows go downward from y = 5 in steps of 2.
                // For example, the sixth matching item lands at x = 1, y = 1, which is
                // localPosition (2, 3, 0).
                item.transform.localPosition = new Vector3(x * 2, -y * 2 + 5, 0);
                item.transform.localScale = new Vector3(285.714f / 20.0f, 285.714f / 20.0f, 285.714f / 20.0f);
                // The slot name carries the item index, and FinalEquip reads it from the clicked
                // button's parent.
                item.transform.name = Engine.instance.OurShipDATA.ITEMS[i].index.ToString(); //name to index to wep info

                if (equip_wep == "passive")
                {

                    // Passive entries take their icon from PassiveItemSkins and show their stack
                    // count. Weapons take their icon from WeaponSkins through the item's SKIN.
                    int skin = Engine.instance.Equips.PassiveItems[Engine.instance.OurShipDATA.ITEMS[i].index].texture;
                    item.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetTexture("_MainTex", Engine.instance.Equips.PassiveItemSkins[skin]);
                    item.GetComponentInChildren<UILabel>().text = Engine.instance.OurShipDATA.ITEMS[i].amount.ToString();
                }
                else
                {
                    int skin = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.ITEMS[i].index].SKIN;
                    item.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
                }

                //set buttons
                UIButtonMessage[] MessageButtons = item.GetComponentsInChildren<UIButtonMessage>();
                for (int z = 0; z < MessageButtons.Length; z++)
                {
                    // All slot buttons send their messages to the Engine's game object. The "back"
                    // button is renamed "equip_<index>" so that ShowInfo takes its equip branch
                    // for it.
                    MessageButtons[z].target = Engine.instance.gameObject;
                    if (MessageButtons[z].name == "back")
                    {
                        MessageButtons[z].name = "equip_"+ Engine.instance.OurShipDATA.ITEMS[i].index;
                    }
                }

                x++;
                // Wraps to the next row after the fourth column (x values 0 to 3).
                if (x > 3)
                {
                    x = 0;
                    y++;
                }
            }
        }
    }

    public void SetPaintTile(Transform caller)
    {
        // The parent's name is the tile index. It becomes Engine.tile_index, and the paint preview
        // shows that tile's INDEX frame.
        caller = caller.transform.parent;
        Debug.Log("SetPaintTile -> " + caller.gameObject.name.ToString());
        Engine.instance.tile_index = int.Parse(caller.gameObject.name);
        Engine.instance.PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Engine.instance.Tiles[Engine.instance.tile_index].INDEX;
        Engine.instance.PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
    }

    public void PaintInfo(Transform caller)
    {
        // Places the shared build tooltip at the hovered tile. The text has three lines: name,
        // info in grey, then FUNNY in a darker grey.
        caller = caller.transform.parent;
        int tile = int.Parse(caller.gameObject.name);
        Engine.instance.ShipBuildTooltipOverlay.transform.position = caller.transform.position + new Vector3(0, 0, +0);
        Engine.instance.ShipBuildTooltipOverlay.GetComponentInChildren<UILabel>().text = Engine.instance.Tiles[tile].NAME.ToUpper() + "\n[B5B5B5]" + Engine.instance.Tiles[tile].INFO.ToUpper() + "[-]\n[8B8B8B]" + Engine.instance.Tiles[tile].FUNNY.ToUpper()+"[-]";
    }
    public void PaintInfoHide(Transform caller)
    {
        // Hides the tooltip by moving it far out of view rather than disabling it. PaintInfo moves
        // it back.
        Engine.instance.ShipBuildTooltipOverlay.transform.position = new Vector3(10000, 1000, 1000);
    }


    public void ShipCategorySet(Transform caller)
    {
        // The button's name is the category key that DisplayCategory then lists.
        STATE.instance.SHIPITEMS_category = caller.gameObject.name;
        PauseMenu.instance.DisplayCategory();
    }

    public void SetAI(Transform caller)
    {
        // The grandparent is named after the crew index. AI cycles through 0 to
        // AiCommandTextures.Count − 1. For example, with 3 textures a value of 2 goes to 3 and
        // wraps to 0.
        int pirateindex = int.Parse(caller.parent.parent.name);

        Engine.instance.OurShipDATA.Crew[pirateindex].STATS.AI++;

        if (PauseMenu.instance.AiCommandTextures.Count <= Engine.instance.OurShipDATA.Crew[pirateindex].STATS.AI)
        {
            Engine.instance.OurShipDATA.Crew[pirateindex].STATS.AI = 0;
        }

        PauseMenu.instance.ShowCrew();
    }


 
	//actions from mms
	
	public void PirateAction (Transform caller)
	{
		// Dispatches on the button name: "grapple", "chest" or "sail". Any other name does
		// nothing. All three act on Engine.selected_pirate.
		if (caller.name == "grapple")
		{
			Grapple(caller);
		}
		else if (caller.name == "chest")
		{     
            IslandGenerator.instance.OpenChest(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position);
		}
		else if (caller.name == "sail" && sail_delay < Time.time && !STATE.instance.story.writing && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1)
		{
           
            // A first 2-second cooldown is set before the raycast, so even a press that fails the
            // checks below blocks repeats for 2 seconds.
            sail_delay = Time.time + 2;

            RaycastHit hit;
            // Casts downward from 100 units above the selected pirate, up to 200 units, against
            // the block layer. Sailing can only be toggled while that pirate stands over a block.
            if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit,200, (int)Engine.instance.blocklayermask))
            {
                if (Simulation.instance.SAILING == 0)
                {
                    // Sailing starts only when both SAIL_x and SAIL_y are at least 1. Otherwise
                    // the pirate says ActionInfos[0]. Both starting and stopping extend the
                    // cooldown to 10 seconds.
                    if (Simulation.instance.SAIL_x >= 1 && Simulation.instance.SAIL_y >= 1)
                    {
                        sail_delay = Time.time + 10;
                        Simulation.instance.MINUTES_SAIL_CURRENT = 0;
                        Simulation.instance.SAILING = 1;
                        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk(Engine.instance.LIBRARY.SailMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.SailMessages.Count)], 15, 30);
                        STATE.instance.StartSailBegin();
                    }
                    else
                    {
                        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk(Engine.instance.LIBRARY.ActionInfos[0], 15, 30);
                    }
                }
                else if (Simulation.instance.SAILING == 1)
                {
                    sail_delay = Time.time + 10;
                    //STOP SAIL
                    Simulation.instance.SAILING = 0;
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk(Engine.instance.LIBRARY.StopSailMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.StopSailMessages.Count)], 15, 30);
                }
            }
		}
	}
	
	/// <summary>
	/// Does nothing if no pirate is selected or the pirate already has a grapple in
	/// Engine.Grapples. Over the village layer, the pirate is sent toward the island and both
	/// GrappleToIsland and pathdelay are set to 6 seconds ahead. Over the block layer, once
	/// GrappleToIsland has passed, the pirate is moved to the ship end and a 4-second cooldown is
	/// set.
	/// </summary>
	public void Grapple(Transform caller)
	{     		
		Debug.Log("Trying to Grapple -> " + Engine.instance.selected_pirate);
        if (Engine.instance.selected_pirate != -1)
        {
            for (int i = 0; i < Engine.instance.Grapples.Count; i++)
            {
                if (Engine.instance.Grapples[i].dragwith == Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab)
                {
                    return;
                }
            }

            RaycastHit hit;
            if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200, (int)Engine.instance.villagelayermask))
            {
                Vector3 pos = Engine.instance.OurShipDATA.ShipEnd();
                // Vector3.zero from ShipEnd and IslandCenter means no position was found. Each
                // such result ends that branch without moving the pirate.
                if (pos != Vector3.zero)
                {
                    Vector3 island = Engine.instance.OurShipDATA.IslandCenter(0.01f);

                    // Outside an encounter, on an island other than index 0, the pirate walks to
                    // IslandCenter(0.01f). Otherwise it is placed directly at IslandCenter()
                    // raised 0.5 on y.
                    if (ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1 && IslandGenerator.instance.index != 0)
                    {
                        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GOTO(island);
                        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].goingto = island;
                    }
                    else
                    {
                        Vector3 outside = Engine.instance.OurShipDATA.IslandCenter();
                        if (outside != Vector3.zero)
                        {
                            Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position = outside + new Vector3(0, +0.5f, 0);
                        }
                    }

                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = Time.time + 6;
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].pathdelay = Time.time + 6;
                }
            }
            else if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200, (int)Engine.instance.blocklayermask) && Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland < Time.time)
            {
                Vector3 pos = Engine.instance.OurShipDATA.ShipEnd();
                Vector3 island = Engine.instance.OurShipDATA.IslandCenter();
                if (island == Vector3.zero)
                {
                    return;
                }

                // The pirate is placed at the ship end only when more than 0.6 units away from it.
                // For example, a distance of 0.4 only restarts the 4-second cooldown.
                float bonus_dist = 0.6f;
                float ocean_bridge_dist = Vector3.Distance(pos, Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position);
                if (ocean_bridge_dist > bonus_dist)
                {
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = Time.time + 4;

                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position = pos + new Vector3(0, +0.5f, 0);
                }
                else
                {
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = Time.time + 4;
                }
            }
        }
	}
	
	/// <summary>
	/// Uses the same raycasts as Grapple, but throws a physical Grapple object. It targets
	/// ShipCenter from the village layer or IslandCenter from the block layer. The force comes from
	/// GetTrajectoryVelocity, and the pirate is set as the grapple's dragwith.
	/// </summary>
	public void GrappleOld(Transform caller)
	{     		
		Debug.Log ("Trying to Grapple -> "+Engine.instance.selected_pirate);
		
		if (Engine.instance.selected_pirate != -1)
		{
            for (int i = 0; i < Engine.instance.Grapples.Count; i++)
			{
                if (Engine.instance.Grapples[i].dragwith == Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab)
                {
                    return;
                }
			}
			
			//CHECK IF ONLAND
			RaycastHit hit;
			if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position+new Vector3(0,100,0), -Vector3.up, out hit, 200, (int)Engine.instance.villagelayermask)) 
			{			
				Vector3 pos =Engine.instance.OurShipDATA.ShipCenter();
				Debug.Log(pos);
				if (pos != Vector3.zero)
				{				
					Vector3 dragfrom =Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position+new Vector3(0,0,0);
					
					var grappleObject = Instantiate(Engine.instance.Graple) as GameObject;
					grappleObject.transform.position = dragfrom;
					grappleObject.GetComponent<Grapple>().dragwith = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab;
					
					// From the village layer, the pirate is parented to the ship. From the block
					// layer it is unparented.
					Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.parent = Engine.instance.OurShipDATA.transform;
					
					grappleObject.transform.rigidbody.AddForce(Engine.instance.OurShipDATA.GetTrajectoryVelocity(dragfrom,pos,0.8f,Physics.gravity,3.8f));
					grappleObject.transform.parent = Engine.instance.OurShipDATA.transform;
					
					// Registering the grapple in Engine.Grapples makes the early-return check in
					// Grapple and GrappleOld skip this pirate.
					Engine.instance.Grapples.Add(grappleObject.GetComponent<Grapple>());
				}
			}
			else if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position+new Vector3(0,100,0), -Vector3.up, out hit, 200, (int)Engine.instance.blocklayermask)) 
			{							
				Vector3 pos = Engine.instance.OurShipDATA.IslandCenter();
				Debug.Log(pos);
				if (pos != Vector3.zero)
				{		
					Vector3 dragfrom =Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position+new Vector3(0,0,0);

					var grappleObject = Instantiate(Engine.instance.Graple) as GameObject;
					grappleObject.transform.position = dragfrom;					
					grappleObject.GetComponent<Grapple>().dragwith = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab;
					
					grappleObject.transform.rigidbody.AddForce(Engine.instance.OurShipDATA.GetTrajectoryVelocity(dragfrom,pos,0.8f,Physics.gravity,3.8f));
					
					Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.parent = null;
					grappleObject.transform.parent = Engine.instance.OurShipDATA.transform;
					
					Engine.instance.Grapples.Add(grappleObject.GetComponent<Grapple>());
				}
			}
		}
	}
	
	/// <summary>
	/// Works as a toggle. When a menu is open, any button closes it. When none is open, the
	/// button's name becomes the menu title and that menu opens. The info label always ends up
	/// showing the title, which is empty after closing.
	/// </summary>
	public void MenuSet(Transform caller)
	{     		
		if (PauseMenu.instance.menu != String.Empty)
		{
            // On close, HITZONE's z is set to 29 while its x and y stay the same.
            Engine.instance.HITZONE.transform.position = new Vector3(Engine.instance.HITZONE.transform.position.x, Engine.instance.HITZONE.transform.position.y, 29);

            //INVENTORY RESET
            if (PauseMenu.instance.menu == "SHIP SYSTEM")
            {
                // The SHIP SYSTEM close path undoes the open path below. It toggles ShipSystem
                // again, tweens the camera holder from where it is now back to
                // old_camera_holder_pos, clears the allowed areas and moves the build info panel
                // out of view.
                STATE.instance.ShipSystem.Toggle();
                Engine.instance.CAMERA_HOLDER.from = Engine.instance.CAMERA_HOLDER.transform.localPosition;
                Engine.instance.CAMERA_HOLDER.to = Engine.instance.old_camera_holder_pos;
                Engine.instance.CAMERA_HOLDER.Reset();
                Engine.instance.CAMERA_HOLDER.enabled = true;
                Engine.instance.CAMERA_HOLDER.Play(true);

                Engine.instance.ClearAllowedAreas();

                PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(1000, 1000, 1000);
			}


			// Objects created for the closing menu are destroyed and the list is cleared, so the
			// next menu starts empty.
			for (int i = 0; i < PauseMenu.instance.objs.Count; i++)
				Destroy(PauseMenu.instance.objs[i]);
				
			PauseMenu.instance.objs.Clear();
            HideInfo(null);
			
			PauseMenu.instance.menu = String.Empty;
            PauseMenu.instance.ClearPoint();

            // The equip panel and the MAP.SAIL panel are played in reverse. GameObject.Find
            // requires the object named "MAP.SAIL" to be active, or tw is null.
            STATE.instance.MeleeEquip.Play(false);

            TweenPosition tw = GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>();
            tw.Play(false);
        }
		else
		{
			PauseMenu.instance.menu = caller.name;
						
			// Opening any menu hides the second character overlay. It also closes the character
			// sheet and clears selected_pirate, so pirate actions have no target while the menu is
			// open.
			Engine.instance.CharOverlay2.transform.position = new Vector3(1000,1000,1000);
            Engine.instance.CharOverlay2.DrawUpdate();
			
			if (Engine.instance.selected_pirate != -1)
			{
				Engine.instance.CharSheet.transform.GetComponent<TweenPosition>().Reset();
				Engine.instance.CharSheet.DrawUpdate();
				Engine.instance.selected_pirate = -1;
			}
			
			//Focus
			if (PauseMenu.instance.menu == "PIRATE CREW")
			{
				PauseMenu.instance.ShowCrew();
			}
			
			if (PauseMenu.instance.menu == "WORLD MAP")
			{
				PauseMenu.instance.ShowWorldMap();
			}

            if (PauseMenu.instance.menu == "SHIP SYSTEM")
            {
                //ENABLE LAYERMASK UI PART
                STATE.instance.ShipSystem.Toggle();
                // The camera holder tweens from its current local position to a fixed target. The
                // clear before SetAllowedAreas keeps earlier areas from piling up.
                Engine.instance.CAMERA_HOLDER.from = Engine.instance.CAMERA_HOLDER.transform.localPosition;
                Engine.instance.CAMERA_HOLDER.to = new Vector3(775506.93f, 0, 477.494f);
                Engine.instance.CAMERA_HOLDER.Reset();
                Engine.instance.CAMERA_HOLDER.enabled = true;
                Engine.instance.CAMERA_HOLDER.Play(true);

                Engine.instance.ClearAllowedAreas();
                Engine.instance.SetAllowedAreas();

                PauseMenu.instance.ShipSystem();
            }
        }

        Debug.Log(PauseMenu.instance.menu);
        // Redraws the panel so the new title is shown.
        PauseMenu.instance.info.text = PauseMenu.instance.menu;
        PauseMenu.instance.panel.DrawUpdate();

    }
}
