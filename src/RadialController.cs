/*
 * Drives a radial command menu for the selected crew member. A category is shown by placing it at
 * local (0,0,0) and hidden by moving it far away. OPEN routes a pressed item by its transform name
 * either to one of five commands or to the subcategory of the same name. Commands read the
 * selected pirate and shared state from the Engine, PauseMenu, Simulation and STATE singletons.
 * The grapple, attack, reprimand and chest commands reset PauseMenu.pressed and move RadialOverlay
 * away. Sailing instead pauses the simulation and pans the camera before its own checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RadialController : MonoBehaviour
{

    /// <summary>
    /// Root of the top-level ring. MAIN and CloseRadial put it at local (0,0,0), and OPEN moves it
    /// away before any command or subcategory runs.
    /// </summary>
    public GameObject MainCategory; 
    /// <summary>
    /// Subcategory roots. OPEN matches a caller to one of these by transform name, and CloseRadial
    /// and MAIN move every one of them away.
    /// </summary>
    public List<GameObject> CommandsCategories; 


    /// <summary>
    /// Time.time before which COMMAND_SAIL ignores a request. It is set 2 s ahead on each accepted
    /// attempt and 10 s ahead once sailing starts.
    /// </summary>
    private float sail_delay = 0;
    /// <summary>
    /// Radius around PauseMenu.instance.initial_radial inside which COMMAND_GRAPPLE orders crew to
    /// grapple; 15 units by default.
    /// </summary>
    internal float shout_distance = 15f;

    void Start()
    {

    }
    /// <summary>
    /// Hides every subcategory and shows the main ring again, without restarting its color tweens
    /// as MAIN does.
    /// </summary>
    public void CloseRadial()
    {
        for (int i = 0; i < CommandsCategories.Count; ++i)
        {
            CommandsCategories[i].transform.localPosition = new Vector3(100000f, 100000f, 100000f);
        }
        MainCategory.transform.localPosition = new Vector3(0, 0, 0f);
    }
    /// <summary>
    /// Same placement as CloseRadial, followed by a restart of every TweenColor under the main
    /// ring.
    /// </summary>
    public void MAIN(Transform caller)
    {
        for (int i = 0; i < CommandsCategories.Count; ++i)
        {
            CommandsCategories[i].transform.localPosition = new Vector3(100000f, 100000f, 100000f);
        }
        MainCategory.transform.localPosition = new Vector3(0,  0, 0f);

        //animate color text subcategory
        TweenColor[] tc = MainCategory.GetComponentsInChildren<TweenColor>();
        for (int k = 0; k < tc.Length; ++k)
        {
            tc[k].enabled = true;
            // Reset and then Play(true) restart each color tween every time the ring is opened,
            // rather than continuing from wherever it stopped.
            tc[k].Reset();
            tc[k].Play(true);
        }

    }


    /// <summary>
    /// Dispatches on caller.name. GRAPPLE, SAIL, CHEST, REPRIMAND and HOSTILE run a command, and
    /// any other name is treated as a subcategory. Every branch first moves the main ring away, so
    /// a name that matches no subcategory leaves no category newly shown.
    /// </summary>
    public void OPEN(Transform caller)
    {
        Debug.Log("open:" + caller.name);

        if (caller.name == "GRAPPLE" )
        {
            MainCategory.transform.localPosition = new Vector3(10000, 10000, 10000f);

            COMMAND_GRAPPLE();
            return;
        }
        else if (caller.name == "SAIL" )
        {
            MainCategory.transform.localPosition = new Vector3(10000, 10000, 10000f);


            COMMAND_SAIL();
            return;
        }
        else if (caller.name == "CHEST" )
        {
            MainCategory.transform.localPosition = new Vector3(10000, 10000, 10000f);

            COMMAND_OPENCHEST();
            return;
        }
        else if (caller.name == "REPRIMAND")
        {
            MainCategory.transform.localPosition = new Vector3(10000, 10000, 10000f);
            COMMAND_REPRIMAND();
            return;
        }
        else if (caller.name == "HOSTILE")
        {
            MainCategory.transform.localPosition = new Vector3(10000, 10000, 10000f);

            COMMAND_ATTACK();
            return;
        }
        else
        {
            MainCategory.transform.localPosition = new Vector3(10000, 10000, 10000f);
            //validate subcategory
            for (int i = 0; i < CommandsCategories.Count; ++i)
            {
                // Every subcategory whose name equals the caller's is shown. The others are not
                // moved here, so they keep whatever place CloseRadial or MAIN last gave them.
                if (CommandsCategories[i].transform.name == caller.name)
                {
                    CommandsCategories[i].transform.localPosition = new Vector3(0, 0, 0f);

                    //animate color text subcategory
                    TweenColor[] tc = CommandsCategories[i].GetComponentsInChildren<TweenColor>();
                    for (int k = 0; k < tc.Length; ++k)
                    {
                        tc[k].enabled = true;
                        tc[k].Reset();
                        tc[k].Play(true);
                    }
                }
            }
        }

    }

    /// <summary>
    /// The selected pirate shouts a random grapple line, and the effect plays 3 units along -z from
    /// initial_radial before the menu state is cleared. Each eligible crew member then gets its own
    /// GrappleInitiator coroutine, so several can respond with independent delays.
    /// </summary>
    public void COMMAND_GRAPPLE()
    {
        Pirate P = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
        // Count-1.
        P.Talk(Engine.instance.LIBRARY.GrappleMessages[Random.Range(0, Engine.instance.LIBRARY.GrappleMessages.Count)], 15f, 30f);

        Engine.instance.OtherEffect(PauseMenu.instance.initial_radial + new Vector3(0, 0, -3), 18);
        PauseMenu.instance.pressed = 0;

        Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
        

        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            // To be eligible, a crew member must not be the speaker, must be on team 0 and must
            // have AI_GRAPPLE equal to 1. For example, with shout_distance 15, a crew member 10
            // units right of and 12 units above initial_radial is about 15.6 away and is skipped.
            if (i != Engine.instance.selected_pirate && Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[i].STATS.AI_GRAPPLE == 1)
            {
                Vector3 crewPosition = new Vector3(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x, Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y, PauseMenu.instance.initial_radial.z);
                // The distance is taken at initial_radial's depth, so only x and y count against
                // shout_distance.
                if (Vector3.Distance(crewPosition, PauseMenu.instance.initial_radial) < shout_distance)
                {
                    StartCoroutine(GrappleInitiator(i));
                }

            }
        }
    }


    /// <summary>
    /// Calls MakeHostile(true) on the first crew member not on team 0, which also turns every
    /// other crew member not on team 0 hostile.
    /// </summary>
    public void COMMAND_ATTACK()
    {
        Pirate P = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
        P.Talk(Engine.instance.LIBRARY.ReprimandMessages[Random.Range(0, Engine.instance.LIBRARY.ReprimandMessages.Count)], 15f, 30f);


        Engine.instance.OtherEffect(PauseMenu.instance.initial_radial + new Vector3(0, 0, -3), 18);
        PauseMenu.instance.pressed = 0;

        Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);
        

        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 0)
            {
                Engine.instance.OurShipDATA.Crew[i].MakeHostile(true);
                break;
            }
        }
    }
    /// <summary>
    /// Only the spoken line, the effect and the menu reset happen here; no crew state is changed.
    /// </summary>
    public void COMMAND_REPRIMAND()
    {
        Pirate P = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
        P.Talk(Engine.instance.LIBRARY.ReprimandMessages[Random.Range(0, Engine.instance.LIBRARY.ReprimandMessages.Count)], 15f, 30f);


        Engine.instance.OtherEffect(PauseMenu.instance.initial_radial + new Vector3(0, 0, -3), 18);
        PauseMenu.instance.pressed = 0;

        Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f); 
    }

    /// <summary>
    /// Unlike the other commands, the effect and the chest call use the selected pirate's own
    /// position rather than initial_radial, and no line is spoken.
    /// </summary>
    public void COMMAND_OPENCHEST()
    {
        Pirate P = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];

        Engine.instance.OtherEffect(P.prefab.transform.position + new Vector3(0, 0, -3), 18);
        PauseMenu.instance.pressed = 0;

        Engine.instance.RadialOverlay.transform.position = new Vector3(10000f, 10000f, 10000f);

        IslandGenerator.instance.OpenChest(P.prefab.transform.position);

    }


    void COMMAND_SAIL()
    {

        

        // The simulation is paused and the camera panned before any check, so both happen even
        // when the request is then ignored.
        Simulation.instance.PauseManual();
        STATE.instance.PanCamera();

        RaycastHit hit = new RaycastHit();

        Pirate P = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];

        // Both halves require the delay to have passed, no story text to be in the middle of
        // writing, and SHIP_ENCOUNTER_ID to be -1. Beyond that, either SAILING must be 0 or
        // IslandGenerator.instance.index must not be 0.
        if ( (sail_delay < Time.time && !STATE.instance.story.writing && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1 &&  Simulation.instance.SAILING == 0) ||
              (sail_delay < Time.time && !STATE.instance.story.writing && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1 && IslandGenerator.instance.index != 0))
        {
            // This is set before the raycast, so an attempt that then fails still blocks the next
            // one for 2 s.
            sail_delay = Time.time + 2;

            // The ray starts 100 units above the pirate and reaches 200 down, so it finds
            // block-layer colliders from 100 above to 100 below. Without a hit, nothing is said
            // and sailing does not start.
            if (Physics.Raycast( Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200f, (int)Engine.instance.blocklayermask))
            {
                // Both sail values must be at least 1. Otherwise the pirate speaks ActionInfos[0]
                // instead.
                if (Simulation.instance.SAIL_x >= 1f && Simulation.instance.SAIL_y >= 1f)
                {

                    // Starting to sail sets a 10 s lockout, calls STATE's sail start, resets the
                    // current sail minutes to 0 and sets SAILING to 1. That last step makes the
                    // SAILING == 0 half of the check above false.
                    sail_delay = Time.time + 10;
                    STATE.instance.StartSailBegin();
                    Simulation.instance.MINUTES_SAIL_CURRENT = 0;
                    Simulation.instance.SAILING = 1;
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk(Engine.instance.LIBRARY.SailMessages[Random.Range(0, Engine.instance.LIBRARY.SailMessages.Count)], 15f, 30f);
                }
                else
                {
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk(Engine.instance.LIBRARY.ActionInfos[0], 15f, 30f);
                }
            }


        }
        
    }

    /// <summary>
    /// For one crew member, this shows "..." and waits 0.5 to 2.4 s. It then refuses if a grapple
    /// already drags this crew member's prefab, or, with a 1 in 3 chance, when morale is below half
    /// its maximum.
    /// </summary>
    IEnumerator GrappleInitiator(int crewIndex)
    {

        Engine.instance.OurShipDATA.Crew[crewIndex].Talk("...", 99f, 99f);
        yield return new WaitForSeconds(Random.Range(0.5f, 2.4f));
        bool failed = false;

        for (int i = 0; i < Engine.instance.Grapples.Count; i++)
        {
            if (Engine.instance.Grapples[i].dragwith == Engine.instance.OurShipDATA.Crew[crewIndex].prefab)
            {
                failed = true;
            }
        }

        // With MORALE_MAX 100 and MORALE 40, 50 > 40 so the roll happens. A result of 1 out of 0,
        // 1 or 2 makes the crew member refuse, speak a negative line and lose 5 morale.
        if (Engine.instance.OurShipDATA.Crew[crewIndex].STATS.MORALE_MAX / 2f > Engine.instance.OurShipDATA.Crew[crewIndex].STATS.MORALE && Random.Range(0, 3) == 1)
        {
            failed = true;
            Engine.instance.OurShipDATA.Crew[crewIndex].Talk( Engine.instance.LIBRARY.NegativeMessages[Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count)] , 15f, 30f);
            Engine.instance.OurShipDATA.Crew[crewIndex].STATS.MORALE -= 5;
        }

        if (!failed)
        {
            RaycastHit hit;

            //island destination
            if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[crewIndex].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200f, (int)Engine.instance.villagelayermask))
            {
                Vector3 ship_center = Engine.instance.OurShipDATA.ShipEnd();
                // A zero vector from ShipEnd or IslandCenter(0) ends the attempt with no move and
                // no reply.
                if (ship_center != Vector3.zero)
                {

                    Vector3 isle_center = Engine.instance.OurShipDATA.IslandCenter(0f);
                    if (isle_center != Vector3.zero)
                    {
                        for (int l = 0; l < 15; l++)
                        {
                            ship_center = Engine.instance.OurShipDATA.IslandCenter(0f + (l / 50f));
                            if (Engine.instance.OurShipDATA.CanTravelTo(Engine.instance.OurShipDATA.Crew[crewIndex].prefab.transform.position, ship_center))
                            {
                                // The first point that CanTravelTo accepts is used. GOTO, goingto
                                // and GRAPPLESHOOTLOCATION all get that point, GrappleToIsland is
                                // set 60 s ahead and pathdelay 6 s ahead. If none of the 15 points
                                // is reachable, the crew member stays put and says nothing.
                                Engine.instance.OurShipDATA.Crew[crewIndex].GOTO(ship_center);
                                Engine.instance.OurShipDATA.Crew[crewIndex].goingto = ship_center;
                                Engine.instance.OurShipDATA.Crew[crewIndex].GRAPPLESHOOTLOCATION = ship_center;

                                Engine.instance.OurShipDATA.Crew[crewIndex].GrappleToIsland = Time.time + 60;
                                Engine.instance.OurShipDATA.Crew[crewIndex].pathdelay = Time.time + 6;
                                Engine.instance.OurShipDATA.Crew[crewIndex].Talk(Engine.instance.LIBRARY.AgreeMessages[Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count)], 15f, 30f);
                                break;
                            }

                        }
                    }
                }
            }//ship destination 
            else if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[crewIndex].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200f, (int)Engine.instance.blocklayermask))
            {
                // This branch is reached only when no village-layer collider lies below. After
                // IslandCenter(0) is checked to be non-zero, the candidates are ShipCenter(1 - l /
                // 50), stepping from 1 down to 0.72 with the same first-reachable rule.
                Vector3 island_center = Engine.instance.OurShipDATA.IslandCenter(0f);
                if (island_center != Vector3.zero)
                {
                    for (int l = 0; l < 15; l++)
                    {
                        Vector3 shipPoint = Engine.instance.OurShipDATA.ShipCenter( 1f - (l / 50f));

                        if (Engine.instance.OurShipDATA.CanTravelTo(Engine.instance.OurShipDATA.Crew[crewIndex].prefab.transform.position, shipPoint))
                        {
                            Engine.instance.OurShipDATA.Crew[crewIndex].GOTO(shipPoint);
                            Engine.instance.OurShipDATA.Crew[crewIndex].goingto = shipPoint;
                            Engine.instance.OurShipDATA.Crew[crewIndex].GRAPPLESHOOTLOCATION = shipPoint;

                            Engine.instance.OurShipDATA.Crew[crewIndex].GrappleToIsland = Time.time + 60;
                            Engine.instance.OurShipDATA.Crew[crewIndex].pathdelay = Time.time + 6;
                            Engine.instance.OurShipDATA.Crew[crewIndex].Talk(Engine.instance.LIBRARY.AgreeMessages[Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count)], 15f, 30f);
                            break;
                        }

                    }
                }
            }
        }

    }
}
