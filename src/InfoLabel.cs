/*
 * Turns pointer hover over a character-sheet element into info text. Each frame, every instance
 * first restores the COMMANDS panel once its hide timer has lapsed, then casts a ray from the NGUI
 * camera through the mouse, and acts only when the nearest collider hit is this object. Objects
 * named with "equip" show the selected pirate's equipped weapon stats, skin and upgrade stars in
 * EquipInfoLabel and hide COMMANDS. Stat rows such as "life" or "cooking" pick one of four lines
 * for InfoLabelCharSheet from the x scale of their "value" child.
 */
using UnityEngine;

public class InfoLabel : MonoBehaviour
{
    /// <summary>
    /// Panel whose children atk_text, spd_text, knokback_text, range_text and star1 to star6 are
    /// looked up by name each time it is filled.
    /// </summary>
    public GameObject EquipInfoLabel;

    /// <summary>
    /// Its material's main texture is swapped to the equipped weapon's skin.
    /// </summary>
    public GameObject maWeapon;
    // Update is called once per frame
    void Update()
    {
       


        // COMMANDS is shared through STATE.instance, so this check runs in every InfoLabel. It
        // brings the panel back 0.1 seconds after the last frame in which any equip slot was
        // hovered.
        if (STATE.instance.commandsshowdelay < Time.time)
        {
            STATE.instance.COMMANDS.transform.localScale = new Vector3(1, 1, 1);
        }


        // The ray has no length limit and Physics.Raycast reports only the nearest hit, so another
        // collider in front of this object blocks the hover.
        Ray ray = Engine.instance.NGUICamera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;

        hit = new RaycastHit();

        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.gameObject == gameObject)
            {
                // Contains matches any name with "equip" in it; below, "equip1" reads EQUIP1 and
                // every other matching name reads EQUIP2.
                if (gameObject.name.Contains("equip"))
                {
                    // selected_pirate is -1 when no pirate is chosen, and the upper bound keeps
                    // the Crew lookups below in range.
                    if (Engine.instance.selected_pirate != -1 && Engine.instance.selected_pirate < Engine.instance.OurShipDATA.Crew.size)
                    {

                        // COMMANDS is hidden by shrinking it, not by deactivating it. The timer
                        // moves 0.1 seconds ahead on every hovered frame, so the panel stays
                        // hidden while the pointer rests here.
                        STATE.instance.COMMANDS.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

                        STATE.instance.commandsshowdelay = Time.time + 0.1f;

                        // This runs on every hovered frame, so the label's scale tween keeps
                        // restarting from its from value for as long as the pointer stays.
                        EquipInfoLabel.GetComponent<TweenScale>().enabled = false;
                        EquipInfoLabel.GetComponent<TweenScale>().Reset();
                        EquipInfoLabel.GetComponent<TweenScale>().enabled = true;
                        EquipInfoLabel.GetComponent<TweenScale>().Play(true);

                        EquipInfoLabel.transform.localScale = EquipInfoLabel.GetComponent<TweenScale>().from;

                        int equipped = 0;
                        

                        if (gameObject.name == "equip1")
                        {
                            equipped = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.EQUIP1;
                        }
                        else
                        {
                            equipped = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.EQUIP2;
                        }

                        // -1 marks an empty slot. The panel still opens, but its texts, skin and
                        // stars keep whatever the last shown item set.
                        if (equipped != -1)
                        {
                            // Higher AGI and higher DELAY both lower the shown speed. For example,
                            // AGI 60 and DELAY 2 give 35 - 5 - 6 = 24, divided by 10 and shown as
                            // 2.40.
                            float spd = 35f - (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.AGI / 12f) - (Engine.instance.Equips.ITEMS[equipped].DELAY * 3.0f);
                            spd/=10f;

                            UILabel lab = EquipInfoLabel.transform.FindChild("atk_text").GetComponent<UILabel>();
                            // If DAMAGE holds a fraction, the int cast drops it, so 12.8 shows as
                            // 12.
                            lab.text = "" + (int)Engine.instance.Equips.ITEMS[equipped].DAMAGE;

                            lab = EquipInfoLabel.transform.FindChild("spd_text").GetComponent<UILabel>();
                            lab.text = "" + string.Format("{0:0.00}", spd);

                            lab = EquipInfoLabel.transform.FindChild("knokback_text").GetComponent<UILabel>();
                            // Knockback and range are divided by 100 and shown with two decimals,
                            // so KNOK 150 displays as 1.50.
                            lab.text = "" + string.Format("{0:0.00}", Engine.instance.Equips.ITEMS[equipped].KNOK / 100.0f);

                            lab = EquipInfoLabel.transform.FindChild("range_text").GetComponent<UILabel>();
                            lab.text = "" + string.Format("{0:0.00}", Engine.instance.Equips.ITEMS[equipped].RANGE / 100.0f);

                            int skin = Engine.instance.Equips.ITEMS[equipped].SKIN;
                            // SKIN is the value GenerateWeapon drew from the template's textures
                            // array, used here as a WeaponSkins index.
                            maWeapon.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);


                            // i runs from 1 to 6, setting star1 to star6 back to white before the
                            // yellow pass.
                            for (int i = 1; i < 7; i++)
                            {
                                UISprite stars = EquipInfoLabel.transform.FindChild("star" + i).GetComponent<UISprite>();
                                stars.color = Color.white;
                            }

                            // Stars turn yellow from star1 upward: upgradelevel 3 colors star1 to
                            // star3, and upgradelevel 0 leaves all six white.
                            for (int i = 1; i < Engine.instance.Equips.ITEMS[equipped].upgradelevel + 1; i++)
                            {
                                UISprite stars = EquipInfoLabel.transform.FindChild("star" + i).GetComponent<UISprite>();
                                stars.color = Color.yellow;
                            }
                        }

                    }
                }
                // Stat rows use their value child's x scale as the level. A scale of 3 or more, 2
                // to under 3, 1 to under 2, or below 1 selects the four lines from best to worst,
                // so a scale of 2.5 picks the second line.
                if (gameObject.name == "life")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I am in great condition!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I took some damage but you can count me in!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I should be carefull or i might die!";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "The Reaper is close! I am scared!";
                    }
                }
                // Combat row, with the same four bands read from its own value child.
                if (gameObject.name == "combat")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Nobody will defeat me!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I am veteran!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I know how to use this sword!";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Sword?! What is that!";
                    }
                }
                // Guns row; a scale of exactly 3 already falls in the top band because every test
                // uses >=.
                if (gameObject.name == "guns")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "My aim is steady!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I saw few ships sink!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Ignite & fire? Got it!";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "So.. how do i use those cannons?";
                    }
                }
                // Morale row; anything below 1, including 0 or a negative scale, falls to the last
                // line.
                if (gameObject.name == "morale")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I enjoy my time on this ship!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "It's fine.";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "It could be better...";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "There is no way i am obeying you!";
                    }
                }
                // Sailing row; this name test is exact, unlike the Contains test for equip slots,
                // so a name such as "sailing2" matches no row.
                if (gameObject.name == "sailing")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I am very good at navigating the seas!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I know basics of sailing";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I can try but don't blame me!";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Sorry cap, i can't spin the sail wheel!";
                    }
                }
                // Rigging row; these checks are separate ifs, but an object has a single name, so
                // at most one block writes the text each frame.
                if (gameObject.name == "rigging")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Ship is operating at full potential cap!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I know few tricks!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I can try setting sails!";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I can mop!";
                    }
                }
                // Cooking row; as with every stat row, the object needs a child named value, which
                // FindChild looks up again for each comparison.
                if (gameObject.name == "cooking")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Everyone loves my food! Sea Biscuits is my signature dish!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I am good cook!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I can boil few potatoes!";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I never made any food, my wife does all the cooking cap!";
                    }
                }
                // Survival row; a scale of 0.99 is still the lowest band, since only 1 or more
                // reaches the third line.
                if (gameObject.name == "survival")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "With my tactics and tricks we will prevail any nasty situation!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I survived 1 week in a wilderness!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Yeah.. i can fish!";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I don't know how to survive and i don't know how to fish.";
                    }
                }
                // Speech row; nothing in this method clears the text when the pointer leaves, so
                // the last line written stays shown.
                if (gameObject.name == "speech")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I am born to lead, i handle any situation with my tongue!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "You can realy on me most of the time!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I can solve some problems with my speech!";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Don't let me communicate with people!";
                    }
                }
                // Hunger row: a larger scale means fuller here, so 3 or more reads as full and
                // below 1 as starving.
                if (gameObject.name == "hunger")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "My stomach is full!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "My belly is fine!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I really could eat something!";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I am hungry, feed me or i will die!";
                    }
                }
                // Carpentry is the last row tested, and a hit on an object that matches none of
                // these names leaves InfoLabelCharSheet unchanged.
                if (gameObject.name == "carpentry")
                {
                    if (gameObject.transform.FindChild("value").localScale.x >= 3)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Our ship was never damaged!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 2)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I can stop sinking!";
                    }
                    else if (gameObject.transform.FindChild("value").localScale.x >= 1)
                    {
                        Engine.instance.InfoLabelCharSheet.text = "I can try to repair something, but it will take some time.";
                    }
                    else
                    {
                        Engine.instance.InfoLabelCharSheet.text = "Hammer and nails? Never used those...";
                    }
                }
            }
        }
    }
}
