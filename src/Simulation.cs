/*
 * Runs the game clock and crew simulation from a coroutine that loops every 0.25 seconds of scaled
 * time, advancing the clock one game minute per pass (a tick). Each tick updates the day-night
 * lighting and the sun and moon positions. Then, while STATE's story is not writing and its fader
 * is idle, it refreshes item reservations, applies healing, hunger and morale, offers crew members
 * ship-item jobs through InnerSimulator and the Simulation_* handlers, handles targeting, movement
 * and combat, and advances the voyage in Sail. Busy flags are shared fields reset before each
 * pirate's turn, so a handler that claims a pirate blocks most later ones. Crew totals are written
 * to the ship data only at the end of a tick, so enhp read during a tick is the previous tick's
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Singleton MonoBehaviour: instance is set in Start, and Sail and the progress label read the
/// route fields through instance, which is this same object once Start has run.
/// </summary>
public class Simulation : MonoBehaviour
{
    /// <summary>
    /// Waypoints of the current voyage as "x_y" strings. SAILING is a one-based index into this
    /// list, and Sail splits the entry at SAILING - 1 on '_' and parses both halves as integers.
    /// </summary>
    internal List<string> SAIL_PATH = new List<string>();
    /// <summary>
    /// SAIL_x and SAIL_y stay at -1 until a destination is set; Sail only finishes a leg while both
    /// are at least 1.
    /// </summary>
    internal float SAIL_x = -1f;
    internal float SAIL_y = -1f;
    /// <summary>
    /// Game minutes (ticks) per sailing leg; MINUTES_SAIL_CURRENT counts up to it. With 60, each
    /// waypoint takes one game hour, which is 15 seconds at full time scale.
    /// </summary>
    internal int MINUTES_SAIL = 60;
    /// <summary>
    /// Nonzero once the game is over: Space no longer toggles pause, a resume in PauseManual is
    /// ignored, and a single Escape press returns to the main menu.
    /// </summary>
    internal float gameover;
    public static Simulation instance;
    /// <summary>
    /// When true, the crew loop and shooting stars are skipped, and Update skips input, time
    /// scaling and grayscale; the clock, sky and Sail still run.
    /// </summary>
    public bool menu;
    public UILabel TIME_LABEL;
    public UILabel DATE_LABEL;
    public GameObject OURCREW_HP;
    public GameObject ENEMYCREW_HP;
    internal int minute = 10;
    /// <summary>
    /// The clock starts at hour 24, minute 10. Hour only wraps when it passes 23 at a minute
    /// rollover, so the label shows 24:10 through 24:59, and the next rollover sets hour 0 and
    /// advances the day.
    /// </summary>
    internal int hour = 24;
    internal int day = 1;
    internal int month = 1;
    internal int year = 1;
    /// <summary>
    /// Time.time after which the pathfinding graph may be scanned again.
    /// </summary>
    internal float rescan;
    /// <summary>
    /// Current map coordinates of the ship, taken from SAIL_PATH waypoints and passed to
    /// DestinationIndex, the ship lookup and SailToArea.
    /// </summary>
    internal float X;
    internal float Y;
    /// <summary>
    /// 0 when not sailing; otherwise the one-based number of the waypoint being sailed to.
    /// </summary>
    internal int SAILING;
    internal int MINUTES_SAIL_CURRENT;
    /// <summary>
    /// Arrival distance for most item jobs: a pirate farther than this from the item's position
    /// (often lowered by 0.25) walks there, otherwise it performs the job.
    /// </summary>
    internal float closeby = 0.75f;
    internal float closeby2 = 0.95f;
    /// <summary>
    /// Set at the end of each tick: true from 21:00 through 05:59. Simulation_Sleep reads it on the
    /// next tick to send crew to bed or wake them.
    /// </summary>
    internal bool night;
    /// <summary>
    /// Toggled by PauseManual; Update eases Time.timeScale and the grayscale effect toward the
    /// paused or running state every frame.
    /// </summary>
    internal bool pause;
    public GameObject Comet;
    public Light2D Sun;
    public TweenPosition SunTween;
    public TweenPosition MoonTween;
    public Light2D Moon;
    public Light2D SunLight;
    public ParticleSystem Clouds;
    public ParticleSystem Stars;
    public GameObject Night;
    /// <summary>
    /// Tint colors captured in Start. Each tick scales only their alpha from these saved values, so
    /// the fade never compounds from one tick to the next.
    /// </summary>
    private Color alphacloud;
    private Color alphaStars;
    private Color alphanight;
    internal Color defaultdaycolor;
    internal float defaultcolorradius;
    /// <summary>
    /// Position of the item being considered, moved to the current pirate's z; set in
    /// InnerSimulator and read by the job handlers for their arrival distance.
    /// </summary>
    private Vector3 samez = Vector3.zero;
    /// <summary>
    /// Per-pirate flags reset before each pirate's turn. busywithaction makes the later job
    /// handlers skip the pirate, busywithcombataction also clears its melee target and stops its
    /// free movement, and busywithfoodaction prevents a second meal in the same turn.
    /// </summary>
    private bool busywithaction;
    private bool busywithcombataction;
    private bool busywithfoodaction;
    private float tim = Time.time;
    /// <summary>
    /// Number of item tiles marked CRAP found in the last tick.
    /// </summary>
    internal int CRAP_COUNT;
    /// <summary>
    /// Grayscale effect on the main camera, looked up in Update once the camera exists and then
    /// kept.
    /// </summary>
    private CC_Grayscale gray;
    /// <summary>
    /// Hour at which the last tick ran its item loop; GrowWeb acts only while this differs from the
    /// current hour.
    /// </summary>
    private int webhour;
    /// <summary>
    /// Time.time at which Tutorial may show its next message.
    /// </summary>
    internal float tutdelay;
    private float del;
    private bool onceesc;
    /// <summary>
    /// When this lags Time.time by more than a second, Update starts a new UpdateSimulation loop
    /// and resets it.
    /// </summary>
    private float simulationrunning = Time.time;


    // Use this for initialization
    private void Start()
    {
        // Runs once: caches the material tints and the sun light settings, publishes the
        // singleton, then starts the simulation loop; UpdateTime fills the labels at once instead
        // of waiting for the first tick.
        alphaStars = Stars.renderer.material.GetColor("_TintColor");
        alphacloud = Clouds.renderer.material.GetColor("_TintColor");
        alphanight = Night.renderer.material.GetColor("_TintColor");
        defaultdaycolor = SunLight.LightColor;
        defaultcolorradius = SunLight.LightRadius;
        instance = this;
        StartCoroutine(UpdateSimulation());
        UpdateTime();
    }

    /// <summary>
    /// Called once per game hour from the minute rollover. Each crew member decays, and each ship
    /// item's MAINTANANCED counter goes up by one; Simulation_Cook needs that counter above 2, so
    /// after a cook resets it to 0, three hourly calls must pass before that item can be cooked at
    /// again.
    /// </summary>
    public void ApplyDecay()
    {
        for (var i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            Engine.instance.OurShipDATA.Crew[i].Decay();
        }
        for (var i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++)
        {
            Engine.instance.OurShipDATA.ShipItems[i].MAINTANANCED++;
        }
    }

    /// <summary>
    /// Decides what one pirate (crew index i) does with one item (index x) at one priority level;
    /// UpdateSimulation calls it for every item and for priorities 0, 1 and 2 in that order. Only
    /// items of the pirate's own team count. Priority 0 covers the item the pirate already prefers,
    /// priority 1 lets a free pirate eat anywhere, and priority 2 offers every other job on any
    /// item. Because the handlers set the shared busy flags, later job handlers in the same turn
    /// skip a pirate once one has claimed it.
    /// </summary>
    private void InnerSimulator(Pirate pi, ShipItemData shipitem, int x, int i, int priority, int shackles)
    {
        if (shipitem != null && shipitem.team == pi.STATS.TEAM)
        {
            var usedBy = shipitem.INUSEBY;
            samez = shipitem.transform.position;
            samez = new Vector3(samez.x, samez.y, pi.prefab.transform.position.z); // set target at our level
            // An item is usable when free (-1) or already reserved by this pirate. An item held by
            // someone else gets no job calls, but the reservation step at the end still runs.
            if (usedBy == -1 || usedBy == i)
            {
                // Sleeping and the crap timer are handled for every usable item, before any
                // priority filter.
                Simulation_Sleep(pi, shipitem, x, i);
                Simulation_Crap(pi, shipitem, x, i);
                // A sleeping pirate gets no other job; Simulation_Sleep keeps it at its bed until
                // it wakes.
                if (!pi.STATS.SLEEPING)
                {
                    if (priority == 0)
                    {
                        //prefered
                        if (pi.STATS.PREFFERED_SHIPITEM == x && pi.GrappleToIsland == 0f && pi.STATS.shacklepos == Vector3.zero)
                        {
                            // Reached only for the preferred item of a pirate with GrappleToIsland
                            // 0 and a zero shacklepos. Prisoner taking comes before the target
                            // check below because it works on the pirate's current target.
                            Simulation_TakePrisoner(pi, shipitem, x, i, shackles);
                            // && binds tighter than ||, so this reads: on our ship with no target,
                            // or team 2 with no target. A pirate chasing a target takes no item
                            // job.
                            if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.STATS.TARGET == null || pi.STATS.TEAM == 2 && pi.STATS.TARGET == null)
                            {
                                // Order matters: Simulation_Sleep and Simulation_Eat set
                                // busywithaction, and every handler after them skips a pirate once
                                // it is set, so sleeping and eating come before cannons, cooking,
                                // repair, training, cleaning, fishing and cards.
                                Simulation_Sleep(pi, shipitem, x, i);
                                Simulation_Eat(pi, shipitem, x, i);
                                Simulation_FireCannon(pi, shipitem, x, i);
                                Simulation_CannonAmmo(pi, shipitem, x, i);
                                Simulation_Cook(pi, shipitem, x, i);
                                Simulation_RepairHull(pi, shipitem, x, i);
                                Simulation_Training(pi, shipitem, x, i);
                                Simulation_CleanSailor(pi, shipitem, x, i);
                                Simulation_Fishing(pi, shipitem, x, i);
                                Simulation_Cards(pi, shipitem, x, i);
                            }
                        }
                    }
                    else if (priority == 1 && pi.GrappleToIsland == 0f && pi.STATS.TARGET == null)
                    {
                        // not prefered but SHIP belonging
                        if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform || pi.STATS.TEAM == 2)
                        {
                            // A free pirate can eat at any matching food item, not just its
                            // preferred one, and this level runs before the priority 2 job search,
                            // so hunger is served before other work.
                            Simulation_Eat(pi, shipitem, x, i);
                        }
                    }
                    else if (priority == 2 && pi.GrappleToIsland == 0f && pi.STATS.shacklepos == Vector3.zero)
                    {
                        // EVERYONE ELSE
                        Simulation_TakePrisoner(pi, shipitem, x, i, shackles);
                        // Same job list as priority 0 without eating, now for any item. The
                        // handlers set PREFFERED_SHIPITEM when they take a job, which is how a
                        // pirate gets a preferred item in the first place.
                        if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.STATS.TARGET == null || pi.STATS.TEAM == 2 && pi.STATS.TARGET == null)
                        {
                            Simulation_Sleep(pi, shipitem, x, i);
                            Simulation_FireCannon(pi, shipitem, x, i);
                            Simulation_CannonAmmo(pi, shipitem, x, i);
                            Simulation_Cook(pi, shipitem, x, i);
                            Simulation_RepairHull(pi, shipitem, x, i);
                            Simulation_Training(pi, shipitem, x, i);
                            Simulation_CleanSailor(pi, shipitem, x, i);
                            Simulation_Fishing(pi, shipitem, x, i);
                            Simulation_Cards(pi, shipitem, x, i);
                        }
                    }
                }
            }
            // If this item is now the pirate's preferred one, possibly just set by a handler
            // above, it is reserved for this pirate so others skip it. The start of each tick
            // releases reservations whose owner no longer prefers the item.
            if (x == pi.STATS.PREFFERED_SHIPITEM)
            {
                shipitem.INUSEBY = i; //use util for current pirate
            }
        }
    }

    /// <summary>
    /// Each pass is one game minute followed by a 0.25 second wait in scaled time, so a game hour
    /// lasts 15 seconds and a day 6 minutes at full speed; at timeScale 0 the wait never ends,
    /// which freezes the clock. Everything inside a pass runs in a single frame.
    /// </summary>
    private IEnumerator UpdateSimulation()
    {
        while (true)
        {
            // Marks this coroutine as alive for the watchdog in Update. tim is Time.time as of the
            // last Update, or of the creation before the first one.
            simulationrunning = tim;
            // Totals for this tick, written to OurShipDATA at the end of the pass. Until then
            // OurShipDATA.enhp still holds last tick's enemy HP, which is what the heal, hunger
            // and job checks read.
            float ourhp = 0f;
            float enhp = 0f;
            var en = 0;
            var we = 0;
            int we_land = 0;
            int we_ship = 0;
            // Number of free shackle items (SHACKLED == 1) on our ship, counted before the crew
            // loop so every pirate sees the same value this tick.
            var shackles = 0;
            // The pathfinding graph is rescanned at most once per second of game time, because ship tiles
            // and items change while the game runs.
            if (rescan < Time.time)
            {
                rescan = Time.time + 1f;
                AstarPath.active.Scan();
            }
            // Calendar: 60 minutes per hour, 24 hours per day, 29 days per month (day runs 1 to
            // 29) and 12 months per year. For example, 23:59 on day 29 of month 12 rolls to 00:00
            // on day 1 of month 1 of the next year.
            minute = minute + 1;
            if (minute > 59)
            {
                minute = 0;
                hour = hour + 1;
                // ApplyDecay runs on each hour change, not each minute.
                ApplyDecay();
                if (hour > 23)
                {
                    hour = 0;
                    day = day + 1;
                    if (day > 29)
                    {
                        day = 1;
                        month = month + 1;
                        if (month > 12)
                        {
                            month = 1;
                            year = year + 1;
                        }
                    }
                    // Once per day three analytics design events are sent, keyed by the new date:
                    // the date itself, the crew size and the gold.
                    GA.API.Design.NewEvent("GAME:CORE:TIME:" + instance.year + ":" + instance.month + ":" + instance.day);
                    GA.API.Design.NewEvent("GAME:STATS:TIME_CREWSIZE:" + instance.year + "_" + instance.month + "_" + instance.day + ":" + Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize().ToString());
                    GA.API.Design.NewEvent("GAME:STATS:TIME_GOLD:" + instance.year + "_" + instance.month + "_" + instance.day + ":" + Engine.instance.OurShipDATA.GOLD.ToString());
                }
            }
            UpdateTime();
            //TIME
            float daylight = 0f;
            // daylight runs from 0 at night to 1 by day: it rises linearly over 05:00–09:59 (07:30
            // gives 2.5 / 5 = 0.5), stays 1 for 10:00–17:59, falls over 18:00–22:59 (20:30 gives 1
            // - 2.5 / 5 = 0.5), and is 0 for hour 23 and 00:00–04:59.
            if (hour > 4 && hour < 10)
            {
                daylight = (hour - 5 + ((float)minute / 60f)) / 5f;
            }
            else if (hour >= 10 && hour <= 17)
            {
                daylight = 1f;
            }
            else if (hour >= 18 && hour < 23)
            {
                daylight = 1f - ((hour + ((float)minute / 60f)) - 18f) / 5f;
            }
            // Photo filter density is 0.5 at full night and 0 at full day; 07:30 gives 0.25.
            var strength = 0.5f * (1f - daylight);
            // Mathf.Lerp clamps its t to 0..1, and t is 23 minus the time of day, so the color
            // stays pure red until 22:00, shifts to blue during hour 22 (22:30 gives red 0.5 and
            // blue 0.5) and is blue from 23:00. Before 10:00 it is replaced by plain blue.
            Color newColor = new Color(Mathf.Lerp(0f, 1f, 23f - ((float)hour + (float)minute / 60f)), 0f, Mathf.Lerp(1f, 0f, 23f - ((float)hour + (float)minute / 60f)), 1f);
            if (hour < 10)
            {
                newColor = Color.blue;
            }
            Engine.instance.MAINCAMERA_PHOTOFILTER.density = strength;
            Engine.instance.MAINCAMERA_PHOTOFILTER.color = newColor;
            // Cloud alpha is the original alpha times daylight, so clouds vanish at night.
            Clouds.renderer.material.SetColor("_TintColor", new Color(alphacloud.r, alphacloud.g, alphacloud.b, alphacloud.a * daylight));
                SunLight.LightColor = new Color(SunLight.LightColor.r,SunLight.LightColor.g, SunLight.LightColor.b,SunLight.LightColor.a);
            // Stars and the night overlay use 1 - 4 × daylight: full at daylight 0, zero alpha at
            // daylight 0.25, which is about 06:15 in the morning and 21:45 in the evening. The
            // night overlay peaks at alpha 0.3.
            Stars.renderer.material.SetColor("_TintColor", new Color(alphaStars.r, alphaStars.g, alphaStars.b, (float)((double)alphaStars.a * (1f - (double)daylight * 4.0))));
            Night.renderer.material.SetColor("_TintColor", new Color(alphanight.r, alphanight.g, alphanight.b, (float)(0.300000011920929 * (1f - (double)daylight * 4.0))));
            // Celestial bodies
            var center = new Vector2(0f, -47f);
            // The sun moves on an ellipse around (0, -47) with radii -40 on x and -58 on y. Its
            // angle is time of day / 12 + 9.9 radians, a twelfth of a radian per game hour; at
            // 12:00 the angle is 10.9, which puts the sun near (3.8, 10.7), well above the center.
            var semi_major = center.x - 40f;
            var semi_minor = center.y - 11f;
            var alp = ((float)hour + (float)minute/ 60f) / 12f + 9.9f;
            var xx = center.x + semi_major * (float)Math.Cos(alp);
            var yy = center.y + semi_minor * (float)Math.Sin(alp);
            // Each tick the tween restarts from the body's current local position to the new
            // point, so the sun glides between ticks instead of jumping; the sun sits at z 19 and
            // the moon at z 23.
            SunTween.from = Sun.transform.localPosition;
            SunTween.to = new Vector3(xx, yy, 19f);
            SunTween.Reset();
            SunTween.Play(true);
            //SUN END
            center = new Vector2(0f, -47f);
            semi_major = center.x - 40f;
            semi_minor = center.y - 11f;
            // The moon uses the same ellipse with angle time of day / 4 - 2.31 radians, a quarter
            // radian per game hour.
            alp = ((float)hour + ((float)minute / 60f)) / 12f * 3f - 2.31f;
            xx = (float)(center.x + semi_major * Math.Cos(alp));
            yy = (float)(center.y + semi_minor * Math.Sin(alp));
            MoonTween.from = Moon.transform.localPosition;
            MoonTween.to = new Vector3(xx, yy, 23f);
            MoonTween.Reset();
            MoonTween.Play(true);
            //MOON END
            //SHOOTING STARS
            if (hour > 0 && hour < 4 && UnityEngine.Random.Range(1, 200) < 5 && !menu)
            {
                // From 01:00 through 03:59, outside the menu, each tick has a 4 in 199 chance (int
                // Random.Range excludes 200) to spawn a comet at x 40 and a random height from 4
                // to 10, pushed left by an impulse of 60 to 99.
                var meteor = Instantiate(Comet, new Vector3(40f, UnityEngine.Random.Range(4f, 10f), 0f), new Quaternion(0f, 0f, 0f, 0f)) as GameObject;
                meteor.rigidbody.AddForce(new Vector3(-UnityEngine.Random.Range(60, 100), 5f, 0f), ForceMode.Impulse);
            }
            // The crew part of the tick, including Sail and publishing the totals, runs only while
            // the story is not writing and the fader tween is disabled and fully transparent; the
            // clock and sky above keep advancing.
            if (!STATE.instance.story.writing && !STATE.instance.FaderTweener.enabled && STATE.instance.FaderTweener.alpha == 0f)
            {
                // While in the menu the crew loop is skipped, but Sail still runs and the totals
                // written afterwards are all zero.
                if ((Engine.instance.OurShipDATA != null) && !menu)
                {
                    float craps = 0f;
                    var crap_count = 0;
                    // During an encounter, reservations on the other ship's items are released
                    // unless the holder still prefers that item.
                    if (ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1)
                    {
                        for (var x = 0; x < ShipLibrary.instance.ITEMS.Count; x++)
                        {
                            if (ShipLibrary.instance.ITEMS[x] != null && !ShipLibrary.instance.ITEMS[x].deleting)
                            {
                                var usedBy = ShipLibrary.instance.ITEMS[x].INUSEBY;
                                // Guarding against usedBy reaching the crew size keeps a stale index,
                                // left after a crew member was removed, from going out of range.
                                if (usedBy != -1 && usedBy < Engine.instance.OurShipDATA.Crew.size)
                                {
                                    if (Engine.instance.OurShipDATA.Crew[usedBy].STATS.PREFFERED_SHIPITEM == x)
                                    {
                                        continue;
                                    }
                                }
                                ShipLibrary.instance.ITEMS[x].INUSEBY = -1;
                            }
                        }
                    }
                    for (var x = 0; x < Engine.instance.OurShipDATA.ShipItems.Length; x++)
                    {
                        if (Engine.instance.OurShipDATA.ShipItems[x] != null && !Engine.instance.OurShipDATA.ShipItems[x].deleting)
                        {
                            var usedBy = Engine.instance.OurShipDATA.ShipItems[x].INUSEBY;
                            // Same release rule for our own items in one test; the || order reads
                            // Crew[usedBy] only after usedBy was checked against -1 and the crew
                            // size.
                            if (usedBy == -1 || usedBy >= Engine.instance.OurShipDATA.Crew.size || Engine.instance.OurShipDATA.Crew[usedBy].STATS.PREFFERED_SHIPITEM != x)
                            {
                                Engine.instance.OurShipDATA.ShipItems[x].INUSEBY = -1;
                            }

                            //crap
                            if (Engine.instance.Tiles[Engine.instance.OurShipDATA.ShipItems[x].TILE_INDEX].CRAP)
                            {
                                // Every item tile marked CRAP adds 0.05 to each crew member's
                                // morale loss for this tick. For example, 3 such tiles give
                                // a loss of 0.15 + 0.15 = 0.30.
                                craps += 0.05f;
                                crap_count++;
                            }
                            // A shackle item in state 2 whose prisoner is gone returns to state 1;
                            // every item left in state 1 counts as a free shackle for
                            // Simulation_TakePrisoner.
                            if (Engine.instance.OurShipDATA.ShipItems[x].SHACKLED == 2 && Engine.instance.OurShipDATA.ShipItems[x].shackledpirate == null)
                            {
                                Engine.instance.OurShipDATA.ShipItems[x].SHACKLED = 1;
                            }
                            if (Engine.instance.OurShipDATA.ShipItems[x].SHACKLED == 1)
                            {
                                shackles++;
                            }

                            // Every item with a solid (non-trigger) collider is a candidate spot
                            // for a web; GrowWeb itself limits the attempts to one tick per hour.
                            if (Engine.instance.OurShipDATA.ShipItems[x] != null)
                            {
                                if (Engine.instance.OurShipDATA.ShipItems[x].collider != null)
                                {
                                    if (!Engine.instance.OurShipDATA.ShipItems[x].collider.isTrigger)
                                    {
                                        GrowWeb(Engine.instance.OurShipDATA.ShipItems[x].transform.position);
                                    }
                                }
                            }

                        }
                    }
                    CRAP_COUNT = crap_count;
                    // webhour is set only after the item loop, so in the tick where the hour
                    // changes every item gets one GrowWeb attempt, and later ticks in that hour
                    // get none.
                    webhour = hour;
                    // One turn per crew member, enemies included, in list order: item pickup for
                    // the selected pirate, totals, upkeep (healing, hunger, morale), job choice,
                    // targeting, movement or attack, XP and death.
                    for (var i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
                    {
                        Pirate pi = Engine.instance.OurShipDATA.Crew[i];
                        if (pi != null)
                        {
                            //drag item
                            if (i == Engine.instance.selected_pirate)
                            {
                                // Only the pirate selected by the player picks up dropped items.
                                CollectDroppedItem(pi);
                            }
                            busywithaction = false; //pirates are allowed to perform item actions
                            busywithcombataction = false; //pirate, but can chase and attack
                            busywithfoodaction = false; //pirates are allowed to perform eating
                            if (pi.STATS.TEAM == 0)
                            {
                                // Team 0 pirates are our crew and add to ourhp and to the ship or
                                // land count by whether their transform's parent is our ship; team
                                // 2 pirates that are not shackled count as enemies.
                                ourhp += pi.STATS.LIFE; //calc our HP
                                we++; //count our crew
                                if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform) we_ship++; //if he is on ship, not on one of the islands
                                else we_land++; //if he is on a land (village or other island)
                            }
                            else if (pi.STATS.TEAM == 2 && pi.STATS.shacklepos==Vector3.zero)
                            {
                                enhp += pi.STATS.LIFE; //calc enemy HP
                                en++; //count enemy crew
                            }
                            // Upkeep applies to our crew and to shackled pirates of any team.
                            if (pi.STATS.TEAM == 0 || pi.STATS.shacklepos != Vector3.zero)
                            {
                                //heal
                                if (Engine.instance.OurShipDATA.enhp == 0f && pi.STATS.LIFE != pi.STATS.LIFE_MAX && pi.STATS.lasthourheal != hour)
                                {
                                    // At most one LIFE point per game hour (lasthourheal remembers
                                    // the hour), only while last tick counted no enemy HP, clamped
                                    // to LIFE_MAX.
                                    pi.STATS.lasthourheal = hour;
                                    pi.STATS.LIFE = pi.STATS.LIFE + 1;
                                    if (pi.STATS.LIFE > pi.STATS.LIFE_MAX)
                                    {
                                        pi.STATS.LIFE = pi.STATS.LIFE_MAX;
                                    }
                                }
                                //food
                                if (!pi.STATS.SLEEPING && Engine.instance.OurShipDATA.enhp == 0f)
                                {
                                    // Hunger drops every awake tick out of combat: 0.1 when field
                                    // 5 of the current island's raw data is "999", otherwise 0.5.
                                    // At 0.5 per game minute a HUNGER of 50 lasts 100 minutes.
                                    if (IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][5] == "999")
                                    {
                                        pi.STATS.HUNGER = pi.STATS.HUNGER - 0.1f;
                                    }
                                    else
                                    {
                                        pi.STATS.HUNGER = pi.STATS.HUNGER - 0.5f;
                                    }
                                    if (pi.STATS.HUNGER < 0f)
                                    {
                                        if (pi.STATS.TalkDelay < Time.time)
                                        {
                                            pi.Talk(Engine.instance.LIBRARY.HungerMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.HungerMessages.Count)], 15f, 30f);
                                        }
                                        // Once HUNGER would go below zero it is held at 0 and the
                                        // pirate loses one LIFE per tick until fed; at LIFE 0
                                        // KillPirate runs at the end of the turn.
                                        pi.STATS.HUNGER = 0f;
                                        pi.STATS.LIFE--;
                                    }
                                }
                                // Morale applies to awake non-animal pirates outside group 10.
                                if (pi.STATS.ANIMAL == 0 && pi.STATS.GROUP != 10 && !pi.STATS.SLEEPING)
                                {
                                    //MORALE
                                    float morale_loss = 0.150f + craps;
                                    // With two CRAP tiles the loss is 0.15 + 0.10 = 0.25 per tick,
                                    // halved to 0.125 with passive 10; a MORALE of 30 then lasts
                                    // 120 or 240 game minutes.
                                    if (pi.STATS.PassiveID() == 10)
                                    {
                                        morale_loss /= 2f;
                                    }
                                    pi.STATS.MORALE = pi.STATS.MORALE - (morale_loss);
                                    // Morale below zero turns the pirate to team 2 with group 1,
                                    // so it is counted as an enemy and can be targeted from the
                                    // next tick; its morale restarts at 0.
                                    if (pi.STATS.MORALE < 0f)
                                    {
                                        pi.STATS.TEAM = 2;
                                        pi.STATS.MORALE = 0f;
                                        pi.SetGroup(1);
                                        pi.Talk(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count)], 15f, 30f);
                                    }
                                    else if (pi.STATS.MORALE > pi.STATS.MORALE_MAX)
                                    {
                                        pi.STATS.MORALE = pi.STATS.MORALE_MAX;
                                    }
                                }
                            }


                            //ENEMY AI
                            if (pi.STATS.OnHook == null)
                            {
                                //ITEM ACTIONS   ITEM ACTIONS   ITEM ACTIONS   ITEM ACTIONS   ITEM ACTIONS
                                if (pi.STATS.TEAM == 2 && ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1)
                                {
                                    // priority options
                                    for (var priority = 0; priority < 3; priority++)
                                    {
                                        // Team 2 pirates look for jobs among the encounter ship's
                                        // items, priority level by level; InnerSimulator only acts
                                        // on items whose team matches theirs.
                                        for (var x = 0; x < ShipLibrary.instance.ITEMS.Count; x++)
                                        {
                                            var shipitem = ShipLibrary.instance.ITEMS[x];
                                            InnerSimulator(pi, shipitem, x, i, priority, shackles);
                                        }
                                    }
                                }
                                //----------------------------------------------
                                if (pi.STATS.ANIMAL == 0 && pi.path == null && pi.STATS.TEAM == 0)
                                {
                                    // priority options
                                    for (var priority = 0; priority < 3; priority++)
                                    {
                                        // Our human crew are offered jobs only while pi.path is
                                        // null, that is, while not following a path.
                                        for (var x = 0; x < Engine.instance.OurShipDATA.ShipItems.Length; x++)
                                        {
                                            var shipitem = Engine.instance.OurShipDATA.ShipItems[x];
                                            InnerSimulator(pi, shipitem, x, i, priority, shackles);
                                        }
                                    }
                                }
                                // RANDOM MOVES
                                if (!pi.block_randompath)
                                {
                                    // allowed to random
                                    var targetwasfound = false;
                                    // FIND ANY TARGET
                                    for (var pass = 0; pass < 2; pass++)
                                    {
                                        // Target search in two passes. A candidate must be on
                                        // another team, out of water, on team 2, not on a hook,
                                        // not shackled and reachable, so only pirates of other
                                        // teams look for targets here. Pass 0 takes the first
                                        // candidate nobody else targets; if every reachable one is
                                        // taken, pass 1 takes the first reachable one anyway. The
                                        // candidate targets this pirate back.
                                        if (pi.STATS.TARGET == null)
                                        {
                                            for (var z = 0; z < Engine.instance.OurShipDATA.Crew.size; z++)
                                            {
                                                if (Engine.instance.OurShipDATA.Crew[z].STATS.TEAM != pi.STATS.TEAM && !Engine.instance.OurShipDATA.Crew[z].STATS.INWATER)
                                                {
                                                    if (Engine.instance.OurShipDATA.Crew[z].STATS.TEAM == 2 && Engine.instance.OurShipDATA.Crew[z].STATS.OnHook == null && Engine.instance.OurShipDATA.Crew[z].STATS.shacklepos == Vector3.zero)
                                                    {
                                                        if (pi.CanTravelTo(Engine.instance.OurShipDATA.Crew[z].prefab.transform.position))
                                                        {
                                                            if (pass == 0)
                                                            {
                                                                targetwasfound = true;
                                                            }
                                                            if (!Engine.instance.OurShipDATA.IsTargetedByAnybody(Engine.instance.OurShipDATA.Crew[z], i) || targetwasfound && pass == 1) // dont target someone who already targeted dont pick at first pass, always pick at 2 pass
                                                            {
                                                                pi.STATS.TARGET = Engine.instance.OurShipDATA.Crew[z];
                                                                Engine.instance.OurShipDATA.Crew[z].STATS.TARGET = pi;
                                                                // break leaves only the crew loop; pass 1 then sees
                                                                // a target and does nothing.
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    //check
                                    if (pi.STATS.TARGET != null && pi != null)
                                    {
                                        // The target is dropped when it is in water or this pirate
                                        // is shackled (also clearing the path), when it can no
                                        // longer be reached, or when it is shackled.
                                        if (pi.STATS.TARGET.STATS.INWATER || pi.STATS.shacklepos!=Vector3.zero)
                                        {
                                            pi.STATS.TARGET = null;
                                            pi.path = null;
                                        }
                                        else if (pi != null && pi.STATS.TARGET != null && pi.STATS.TARGET.prefab != null)
                                        {
                                            if (!pi.CanTravelTo(pi.STATS.TARGET.prefab.transform.position))
                                            {
                                                pi.STATS.TARGET = null;
                                            }
                                            else if (pi.STATS.TARGET.STATS.shacklepos != Vector3.zero)
                                            {
                                                pi.STATS.TARGET = null;
                                                pi.path = null;
                                            }
                                        }
                                    }
                                    if (busywithcombataction)
                                    {
                                        //reset current target if we busy with other actions as priority
                                        pi.STATS.TARGET = null;
                                    }
                                }
                                Engine.instance.OurShipDATA.SwitchToPistol(pi);
                                Engine.instance.OurShipDATA.SwitchToMelee(pi);
                            }
                            // Pirates flagged to attack our ship grapple to it instead of moving;
                            // pirates on a hook, busy with cannons or blocked from random paths
                            // get no movement order this tick.
                            if (pi.attackplayership)
                            {
                                Engine.instance.OurShipDATA.GrappleToPlayerShip(i);
                            }
                            else
                            {
                                if (pi.STATS.OnHook != null)
                                {
                                }
                                else if (busywithcombataction || pi.block_randompath)
                                {
                                }
                                else
                                {
                                    // Idle movement happens only when pathdelay has passed, the
                                    // pirate is awake and no job was taken. A pirate bound to a
                                    // nonzero BOUNDTO and outside BOUNDTO_RANGE walks back; other
                                    // humans step up to 1 unit left or right (Random.Range(-2f,
                                    // 2f) / 2); animals of kind 2 step up to 2 units; any other
                                    // animal kind hops via RandomFlyJump.
                                    if (pi.STATS.TARGET == null)
                                    {
                                        //no target
                                        if (!pi.block_randompath && pi.pathdelay < Time.time && !pi.STATS.SLEEPING && !busywithaction)
                                        {
                                            if ((Vector3.Distance(pi.STATS.BOUNDTO, pi.prefab.transform.position) > pi.STATS.BOUNDTO_RANGE) && pi.STATS.BOUNDTO != Vector3.zero)
                                            {
                                                pi.GOTO(pi.STATS.BOUNDTO);
                                            }
                                            else if (pi.STATS.ANIMAL == 0)
                                            {
                                                pi.GOTO(pi.prefab.transform.position + new Vector3(UnityEngine.Random.Range((float)(-2), (float)2) / 2f, 0f, 0f)); //RANDOM MOVES
                                                if (pi.STATS.TalkDelay < Time.time)
                                                {
                                                    pi.Talk(Engine.instance.LIBRARY.IdleMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.IdleMessages.Count)], 20f, 50f);
                                                }
                                            }
                                            else if (pi.STATS.ANIMAL == 2)
                                            {
                                                pi.GOTO(pi.prefab.transform.position + new Vector3(UnityEngine.Random.Range((float)(-4), (float)4) / 2f, 0f, 0f)); //RANDOM MOVES
                                            }
                                            else
                                            {
                                                RandomFlyJump(pi);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Combat needs a weapon in EQUIP1 and a GrappleToIsland
                                        // time already in the past.
                                        if (pi.STATS.EQUIP1!=-1 && pi.GrappleToIsland < Time.time)
                                        {
                                            if (pi.STATS.TalkDelay < Time.time)
                                            {
                                                pi.Talk(Engine.instance.LIBRARY.CombatMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.CombatMessages.Count)], 15f, 50f);
                                            }
                                            // Range comes from the EQUIP1 weapon; a ranged pirate
                                            // more than 1 unit away switches to the pistol and
                                            // uses EQUIP2's range instead.
                                            var range = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].RANGE;
                                            if (pi.STATS.Ranged && Vector3.Distance(pi.prefab.transform.position, pi.STATS.TARGET.prefab.transform.position) > 1.0f)
                                            {
                                                Engine.instance.OurShipDATA.SwitchToPistol(pi);
                                                range = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP2].RANGE;
                                            }
                                            else
                                            {
                                                Engine.instance.OurShipDATA.SwitchToMelee(pi);
                                            }

                                            // In range and out of water, the pirate stops walking
                                            // and strikes once its delay for the weapon type has
                                            // passed. The victim targets the attacker back, and
                                            // our crew hitting a pirate not on team 2 makes it
                                            // hostile first.
                                            if (Vector3.Distance(pi.prefab.transform.position, pi.STATS.TARGET.prefab.transform.position) < range && !pi.STATS.INWATER)
                                            {
                                                pi.path = null;
                                                if (pi.STATS.Ranged)
                                                {
                                                    if (pi.STATS.RangedAttackDelay < Time.time)
                                                    {
                                                        pi.STATS.TARGET.STATS.TARGET = pi;
                                                        if (pi.STATS.TEAM == 0 && pi.STATS.TARGET.STATS.TEAM != 2)
                                                        {
                                                            pi.STATS.TARGET.MakeHostile(true);
                                                        }
                                                        Engine.instance.OurShipDATA.TakeDamage(pi.STATS.TARGET, pi);
                                                    }
                                                }
                                                else if (pi.STATS.AttackDelay < Time.time)
                                                {
                                                    pi.STATS.TARGET.STATS.TARGET = pi;
                                                    if (pi.STATS.TEAM == 0 && pi.STATS.TARGET.STATS.TEAM != 2)
                                                    {
                                                        pi.STATS.TARGET.MakeHostile(true);
                                                    }
                                                    Engine.instance.OurShipDATA.TakeDamage(pi.STATS.TARGET, pi);
                                                }
                                            }
                                            else
                                            {
                                                // Out of range, the pirate walks 75% of the way
                                                // along x to the target, at the target's y and z:
                                                // from x 0 toward a target at x 4 it goes to x 3.
                                                pi.GOTO(new Vector3(Mathf.Lerp(pi.prefab.transform.position.x, pi.STATS.TARGET.prefab.transform.position.x, 0.75f), pi.STATS.TARGET.prefab.transform.position.y, pi.STATS.TARGET.prefab.transform.position.z));
                                            }
                                        }
                                    }
                                }
                            }
                            //XP
                            var maxxp = (int)(pi.STATS.AGE * (pi.STATS.BASE_XP + pi.STATS.AGE * 10f));
                            // The level threshold grows with age: AGE 2 and BASE_XP 50 give 2 ×
                            // (50 + 2 × 10) = 140 XP. While sailing with no enemy HP last tick,
                            // each tick adds 1 or 2 XP (int Range excludes 3), and reaching the
                            // threshold calls LevelUp.
                            if (Engine.instance.OurShipDATA.enhp == 0f && SAILING > 0)
                            {
                                pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(1, 3);
                            }
                            if (maxxp <= pi.STATS.XP)
                            {
                                Engine.instance.OurShipDATA.LevelUp(pi, pi.STATS.GROUP, false);
                            }
                            //DEATH
                            if (pi.STATS.LIFE <= 0f)
                            {
                                // Death is checked last, after hunger, combat and jobs may have
                                // lowered LIFE this turn.
                                Engine.instance.OurShipDATA.KillPirate(pi);
                            }
                        }
                    }
                    //GUI
                    if (OURCREW_HP!=null)
                    {
                        // The bars scale on x by the share of max HP times 2000; they read the
                        // totals from the previous tick, since this tick's totals are written
                        // after Sail.
                        OURCREW_HP.transform.localScale = new Vector3((Engine.instance.OurShipDATA.ourhp / (Engine.instance.OurShipDATA.ourmaxhp)) * 2000f, OURCREW_HP.transform.localScale.y, OURCREW_HP.transform.localScale.z);
                        ENEMYCREW_HP.transform.localScale = new Vector3((Engine.instance.OurShipDATA.enhp / (Engine.instance.OurShipDATA.enmaxhp)) * 2000f, ENEMYCREW_HP.transform.localScale.y, ENEMYCREW_HP.transform.localScale.z);
                    }
                }
                // Sail runs once per tick inside the gate above, so voyage progress also stops
                // during story text and fades.
                Sail(); //SAIL!!!
                // Writing the totals here, after the crew loop, is what leaves OurShipDATA.enhp,
                // enemies and allies one tick behind for everything read during the loop.
                Engine.instance.OurShipDATA.ourhp = ourhp;
                Engine.instance.OurShipDATA.enhp = enhp;
                Engine.instance.OurShipDATA.enemies = en;
                Engine.instance.OurShipDATA.allies = we;
                Engine.instance.OurShipDATA.allies_land = we_land;
                Engine.instance.OurShipDATA.allies_ship = we_ship;
            }
            // Both branches wait the same 0.25 seconds of scaled time; night is read by
            // Simulation_Sleep on the next tick.
            if (hour < 6 || hour > 20)
            {
                night = true;
                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                night = false;
                yield return new WaitForSeconds(0.25f);
            }
        }
    }

    /// <summary>
    /// Called once per tick. Clears a won encounter, adjusts the sun light's shadow layers for
    /// encounters and islands, plays the wind particles at sea, counts minutes on the current leg,
    /// shows route progress, and when a leg is done moves to the next waypoint and chooses between
    /// an encounter, arrival or sailing on.
    /// </summary>
    private void Sail()
    {
        //ENCOUNTER
        if (ShipLibrary.instance != null)
        {
            // An encounter counts as won when last tick's enemy HP is 0. Its ship is removed from
            // STATE.SHIPS by the encounter id and the id reset, but only once MINUTES_SAIL_CURRENT
            // is above 1.
            if (Engine.instance.OurShipDATA.enhp == 0f && ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1) //ONLY WIN
            {
                if (MINUTES_SAIL_CURRENT > 1)
                {
                    Debug.Log("clean encounter: " + ShipLibrary.instance.SHIP_ENCOUNTER_ID);
                        STATE.instance.SHIPS.RemoveAt(ShipLibrary.instance.SHIP_ENCOUNTER_ID);
                    ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                }
            
            }
            else if (ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1) // if encounter the other ship then make it light
            {
                // Bit 15 of ShadowLayer is tested before villagelayermask is added or subtracted,
                // so the add happens only while that bit is clear and the subtract only while it
                // is set. The mask is added during an encounter and removed on an island other
                // than index 0 with no encounter.
                if (((int)SunLight.ShadowLayer & (1 << 15)) != 1 << 15)
                {
                    SunLight.ShadowLayer = SunLight.ShadowLayer + (int)Engine.instance.villagelayermask;
                }
            }
            else if (IslandGenerator.instance.index != 0 && ((int)SunLight.ShadowLayer & (1 << 15)) == 1 << 15) // fos other cases make light like on our ship
            {
                SunLight.ShadowLayer = SunLight.ShadowLayer - (int)Engine.instance.villagelayermask;
            }
        }
        //WIND
        if (SAILING > 0 && IslandGenerator.instance.index == 0)
        {
            // Wind particles play only while sailing at sea (island index 0), placed 0.75 past the
            // ship's end; they are started only when not already playing, so the effect is not
            // restarted every tick.
            if (Engine.instance.SailParticle.isPlaying == false)
            {
                Engine.instance.SailParticle.transform.position = new Vector3(Engine.instance.OurShipDATA.ShipEnd().x + 0.75f, Engine.instance.SailParticle.transform.position.y, Engine.instance.SailParticle.transform.position.z);
                Engine.instance.SailParticle.Play();
            }
        }
        else
        {
            Engine.instance.SailParticle.Stop();
        }
        // One game minute on the current leg per tick; it keeps counting when not sailing and is
        // reset to 0 at each new waypoint.
        MINUTES_SAIL_CURRENT = MINUTES_SAIL_CURRENT + 1;
        Debug.Log("MINUTES_SAIL_CURRENT:" + MINUTES_SAIL_CURRENT + " - minutes sail:" + MINUTES_SAIL + " SAILING:" + SAILING + "/" + instance.SAIL_PATH.Count + "  " + instance.SAIL_x + " " + instance.SAIL_y + " / our sail loc: " + instance.X + " " + instance.Y);
        if (PauseMenu.instance != null)
        {
            if (instance.SAILING > 0)
            {
                // Progress is the completed legs plus the fraction of the current one, over the
                // number of legs. With 5 waypoints, SAILING 2 and 30 of 60 minutes: (0.5 + 1) / 4
                // = 37.5, shown as 37%.
                PauseMenu.instance.SAILPERCENT.text = "[FFFFFF]"+((int)((((float)MINUTES_SAIL_CURRENT / (float)MINUTES_SAIL) + ((float)(instance.SAILING - 1))) / ((float)(instance.SAIL_PATH.Count - 1)) * 100f))+"[-]%";
            }
            else
            {
                PauseMenu.instance.SAILPERCENT.text = string.Empty;
            }
        }
        // A leg ends when a destination is set, MINUTES_SAIL minutes have passed, a voyage is
        // under way and the ship is at sea. SAILING then advances, clamped to the waypoint count,
        // and its waypoint becomes the new X and Y.
        if (instance.SAIL_x >= 1f && instance.SAIL_y >= 1f && MINUTES_SAIL_CURRENT >= MINUTES_SAIL && SAILING > 0 && IslandGenerator.instance.index == 0)
        {
            MINUTES_SAIL_CURRENT = 0;
            instance.SAILING = instance.SAILING + 1;
            if (instance.SAILING > instance.SAIL_PATH.Count)
            {
                instance.SAILING = instance.SAIL_PATH.Count;
            }
            string[] coord = instance.SAIL_PATH[instance.SAILING - 1].Split('_');
            // int.Parse throws for either half that is not integer text; a "0_0" waypoint keeps
            // the previous X and Y.
            if (int.Parse(coord[0]) != 0 || int.Parse(coord[1]) != 0)
            {
                instance.X = float.Parse(coord[0]);
                instance.Y = float.Parse(coord[1]);
            }
            // A nonzero DestinationIndex for the new point ends the voyage below; the loop finds
            // the first ship in STATE.SHIPS whose location equals (X, Y) exactly.
            var dest = IslandGenerator.instance.DestinationIndex((int)instance.X, (int)instance.Y);
            //find ship
            int ship_encounter_id = -1;
            for (var sh = 0; sh < STATE.instance.SHIPS.size; sh++) {
                if (STATE.instance.SHIPS[sh].location == new Vector2(instance.X, instance.Y)) {
                    ship_encounter_id = sh;
                    break;
                }
            }
            if (instance.SAILING > 0)
            { //if we are sailing we ignore regular castaway situations
                // A ship at the new point takes precedence: its index goes to
                // temp_ship_encounter_id and story 1000 starts. Otherwise a destination ends the
                // voyage, the last waypoint ends it too, and any other point calls SailToArea to
                // move on.
                if (ship_encounter_id != -1) {
                    Debug.Log("encounter: " + ship_encounter_id);
                    ShipLibrary.instance.temp_ship_encounter_id = ship_encounter_id;
                    STATE.instance.PirateStory(1000);
                }
                else if (dest != 0)
                {
                    STATE.instance.StartSailEnd();
                    ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                }
                else 
                {
                    if (instance.SAIL_PATH.Count <= instance.SAILING)
                    {
                        STATE.instance.StartSailEnd();
                    }
                    else
                    {
                        ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
                        IslandGenerator.instance.SailToArea((int)instance.X, (int)instance.Y);
                    }
                }
                
            }
            
        }
    }

    /// <summary>
    /// Feeds a hungry pirate from an item holding FOOD. Hunger qualifies when below max with
    /// decay_eat above 3, or below a fifth of max. Each tick at the item adds 50 HUNGER and removes
    /// 50 FOOD, and decay_eat becomes 100 so the first condition stays true until full. HUNGER 20
    /// of 100 goes to 70, then 120 clamped to 100, after which decay_eat is 0 and the preference is
    /// released.
    /// </summary>
    private void Simulation_Eat(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (shipitem.FOOD > 0f && !busywithfoodaction)
        {
            if ((pi.STATS.HUNGER < pi.STATS.HUNGER_MAX && pi.STATS.decay_eat > 3) || (pi.STATS.HUNGER < pi.STATS.HUNGER_MAX / 5f))
            {
                busywithaction = true;
                busywithfoodaction = true;
                pi.STATS.PREFFERED_SHIPITEM = x;
                // Arrival is measured to a point 0.25 below the item; farther than closeby the
                // pirate walks, with goingto cleared for GOTO and then set to the item's
                // ORIGINAL_POS, as most handlers here do.
                if (Vector3.Distance(pi.prefab.transform.position, samez + new Vector3(0f, -0.25f, 0f)) > closeby)
                {
                    Debug.Log("Simulation_Eat-> go");
                    pi.goingto = Vector3.zero;
                    pi.GOTO(shipitem.transform.position);
                    pi.goingto = shipitem.ORIGINAL_POS;
                }
                else
                {
                    Debug.Log("Simulation_Eat-> perform");
                    // While eating, the pirate is pulled 20% of the way along x toward the item
                    // each tick, keeping its own y and z.
                    pi.prefab.transform.position = Vector3.Lerp(pi.prefab.transform.position, new Vector3(shipitem.transform.position.x, pi.prefab.transform.position.y, pi.prefab.transform.position.z), 0.2f);
                    if (pi.STATS.TalkDelay < Time.time) {
                        pi.Talk(Engine.instance.LIBRARY.EatMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.EatMessages.Count)], 15f, 30f);
                    }
                    pi.STATS.decay_eat = 100;
                    pi.STATS.HUNGER = pi.STATS.HUNGER + 50f;
                    shipitem.FOOD = shipitem.FOOD - 50f;
                    // MAINTANANCED becomes 2, so cooking at this item waits for at least one more
                    // hourly ApplyDecay.
                    shipitem.MAINTANANCED = 2;
                    SFX.instance.PlaySound("eat", false, Vector3.zero);
                    Engine.instance.OtherEffect(pi.prefab.transform.position + new Vector3(0f, 0f, -10f), 5);
                    // The item is destroyed once FOOD and FOODSTOCK are both used up, and the
                    // eater's preference is cleared.
                    if (shipitem.FOOD <= 0f && shipitem.FOODSTOCK <= 0f)
                    {
                        shipitem.FOOD = 0f;
                        pi.STATS.PREFFERED_SHIPITEM = -1;
                        Destroy(shipitem.gameObject);
                    }
                    if (pi.STATS.HUNGER >= pi.STATS.HUNGER_MAX)
                    {
                        pi.STATS.decay_eat = 0;
                        pi.STATS.HUNGER = pi.STATS.HUNGER_MAX;
                        pi.STATS.PREFFERED_SHIPITEM = -1;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Gunners (group 7) and all team 2 pirates man cannons. Two cases qualify: a loaded mount
    /// (CANNONS above 0 on a CANNON tile) while last tick had enemy HP, or an empty mount while the
    /// pirate carries a cannonball from Simulation_CannonAmmo. Setting busywithcombataction makes
    /// the pirate drop its melee target this turn.
    /// </summary>
    private void Simulation_FireCannon(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if ((pi.STATS.GROUP == 7 && !busywithaction) || (!busywithaction && (pi.STATS.TEAM == 2)))
        { //on demand
            if ((shipitem.CANNONS > 0 && Engine.instance.Tiles[shipitem.TILE_INDEX].CANNON && Engine.instance.OurShipDATA.enhp > 0f) || (shipitem.CANNONS == 0 && Engine.instance.Tiles[shipitem.TILE_INDEX].CANNON && pi.DragCannon != null))
            {
                pi.STATS.PREFFERED_SHIPITEM = x;
                busywithcombataction = true;
                // The target is looked up before the distance check; a negative index means no
                // target, so the mount can load but does not fire.
                var targetIndex = Engine.instance.OurShipDATA.FindAnyTargetForCannon(pi);
                busywithaction = true;
                if (Vector3.Distance(pi.prefab.transform.position, samez) > closeby)
                {
                    pi.goingto = Vector3.zero;
                    pi.GOTO(shipitem.transform.position);
                    pi.goingto = shipitem.ORIGINAL_POS;
                }
                else
                {
                    // Arriving with a carried cannonball loads it: the carried object is
                    // destroyed, the mount gains one shot, and firing waits 2 seconds.
                    if (pi.DragCannon != null)
                    {
                        Destroy(pi.DragCannon.gameObject);
                        pi.DragCannon = null;
                        shipitem.CANNONS++;
                        SFX.instance.PlaySound2("lock", false, Vector3.zero, UnityEngine.Random.Range(0.4f, 0.8f));
                        Engine.instance.DisplayText(Color.white, "[FFFFFF]ARMED[-]", 3f, pi.prefab.transform.position, new Vector3(0f, 2f, 0f));
                        shipitem.cooldown_cannonfire = Time.time + 2f;
                    }
                    pi.prefab.transform.position = Vector3.Lerp(pi.prefab.transform.position, new Vector3(shipitem.transform.position.x, pi.prefab.transform.position.y, pi.prefab.transform.position.z), 0.2f);
                    // Firing costs one shot and sets a 3 second cooldown; the ball flies from the
                    // mount to the target crew member. Random.Range(1, 4) yields 1 to 3, so a fire
                    // message is said one time in three.
                    if (shipitem.cooldown_cannonfire < Time.time && targetIndex >= 0)
                    {
                        shipitem.cooldown_cannonfire = Time.time + 3f;
                        shipitem.CANNONS--;
                        Engine.instance.OurShipDATA.SpawnCannon(shipitem.transform.position, Engine.instance.OurShipDATA.Crew[targetIndex].prefab.transform.position, true, 0);
                        if (UnityEngine.Random.Range(1, 4) < 2)
                        {
                            pi.Talk(Engine.instance.LIBRARY.FireMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.FireMessages.Count)], 20f, 50f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fetches a cannonball from an item with CANNONS on a tile that is not a CANNON tile, only
    /// while the pirate carries nothing and an empty mount is free or reserved by it. Team 2 checks
    /// the encounter ship's items, others our own. Picking up spawns the carried object (effect 25)
    /// and takes one from the store, destroyed at zero. Simulation_FireCannon then walks the
    /// carrier to an empty mount to load; it is called first, so a pirate at a loaded mount fires
    /// before fetching.
    /// </summary>
    private void Simulation_CannonAmmo(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (((pi.STATS.GROUP == 7 && !busywithaction) || (!busywithaction && pi.STATS.TEAM == 2)))
        { //on demand
            if (shipitem.CANNONS > 0 && !Engine.instance.Tiles[shipitem.TILE_INDEX].CANNON && pi.DragCannon == null)
            {
                var freecannons = false;
                if (pi.STATS.TEAM == 2)
                {
                    freecannons = AnyFreeUnarmedCannons(i, ShipLibrary.instance.ITEMS.ToArray());
                }
                else
                {
                    freecannons = AnyFreeUnarmedCannons(i, Engine.instance.OurShipDATA.ShipItems);
                }
                if (freecannons)
                {
                    pi.STATS.PREFFERED_SHIPITEM = x;
                    busywithcombataction = true;
                    busywithaction = true;
                    if (Vector3.Distance(pi.prefab.transform.position, samez) > closeby)
                    {
                        pi.goingto = Vector3.zero;
                        pi.GOTO(shipitem.transform.position);
                        pi.goingto = shipitem.ORIGINAL_POS;
                    }
                    else
                    {
                        pi.DragCannon = Instantiate(Engine.instance.OtherEffects[25].Effect) as GameObject;
                        Debug.Log(shipitem.CANNONS + " " + shipitem.CANNONS_MAX);
                        shipitem.CANNONS--;
                        if (shipitem.CANNONS <= 0)
                        {
                            pi.STATS.PREFFERED_SHIPITEM = -1;
                            Destroy(shipitem.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Repairers (group 4) fix items that still have some HP but are below MAXHP, adding 1 HP per
    /// second of game time. The reach is four times the usual distance.
    /// </summary>
    private void Simulation_RepairHull(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (pi.STATS.GROUP == 4 && !busywithaction && shipitem.HP > 0f && shipitem.MAXHP != shipitem.HP)
        {
            pi.STATS.PREFFERED_SHIPITEM = x;
            busywithaction = true;
            if (Vector3.Distance(pi.prefab.transform.position, samez) > closeby * 4f)
            {
                Debug.Log("Simulation_RepairHull-> go");
                // The nine spots around the item (offsets -1 to 1 on x and y) are tried in order,
                // each only while pathdelay is still in the past, so GOTO stops being issued once
                // pathdelay moves past Time.time.
                if (pi.pathdelay < Time.time)
                {
                    for (var h = -1; h < 2; h++)
                    {
                        if (pi.pathdelay < Time.time)
                        {
                            for (var w = -1; w < 2; w++)
                            {
                                if (pi.pathdelay < Time.time)
                                {
                                    pi.goingto = Vector3.zero;
                                    pi.GOTO(shipitem.transform.position + new Vector3((float)w, (float)h, 0f));
                                    pi.goingto = shipitem.ORIGINAL_POS;
                                }
                            }
                        }
                    }
                }
            }
            else if (pi.STATS.ActionEffectDelay < Time.time)
            {
                SFX.instance.PlaySound("repair", false, Vector3.zero);
                Engine.instance.OtherEffect(pi.emblem.transform.position, 19);
                Engine.instance.OtherEffect(shipitem.ORIGINAL_POS, 20);
                shipitem.HP = shipitem.HP + 1f;
                pi.STATS.ActionEffectDelay = Time.time + 1f;
            }
        }
    }

    /// <summary>
    /// Cooks (group 3) turn FOODSTOCK into FOOD while the item has stock, is below FOODMAX and has
    /// MAINTANANCED above 2. Willingness 2 always works, 1 works one time in three (Random.Range(0,
    /// 3) == 1), and a refusal brings a complaint that can be said up to 5 seconds before TalkDelay
    /// expires.
    /// </summary>
    private void Simulation_Cook(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (pi.STATS.GROUP == 3 && !busywithaction && shipitem.FOODSTOCK > 0f && shipitem.FOOD < shipitem.FOODMAX && shipitem.MAINTANANCED > 2f)
        {
            if (CanDoActionMorale(pi) == 2 || (CanDoActionMorale(pi) == 1 && UnityEngine.Random.Range(0, 3) == 1))
            {
                pi.STATS.PREFFERED_SHIPITEM = x;
                busywithaction = true;
                if (Vector3.Distance(pi.prefab.transform.position, samez + new Vector3(0f, -0.25f, 0f)) > closeby)
                {
                    Debug.Log("Simulation_Cook-> go");
                    pi.goingto = Vector3.zero;
                    pi.GOTO(shipitem.transform.position);
                    pi.goingto = shipitem.ORIGINAL_POS;
                }
                else
                {
                    Debug.Log("Simulation_Cook-> perform");
                    // Each tick at the item moves 10 stock into 10 food, 15 with passive 5: a
                    // stock of 30 gives 30 food in three ticks, or 45 with the passive.
                    shipitem.FOODSTOCK = shipitem.FOODSTOCK - 10f;
                    shipitem.FOOD = shipitem.FOOD + 10f;
                    if (pi.STATS.PassiveID() == 5)
                    {
                        shipitem.FOOD = shipitem.FOOD + 5f;
                    }
                    pi.prefab.transform.position = Vector3.Lerp(pi.prefab.transform.position, new Vector3(shipitem.transform.position.x, pi.prefab.transform.position.y, pi.prefab.transform.position.z), 0.2f);
                    if (pi.STATS.ActionEffectDelay < Time.time)
                    {
                        SFX.instance.PlaySound("preparefood", false, Vector3.zero);
                        Engine.instance.OtherEffect(pi.emblem.transform.position, 7);
                        pi.STATS.ActionEffectDelay = Time.time + 1f;
                        pi.STATS.decay_eat = 2;
                    }
                    // Cooking stops when stock runs out or food reaches FOODMAX; MAINTANANCED
                    // returns to 0, so three hourly ApplyDecay calls must pass before this item
                    // can be cooked at again.
                    if (shipitem.FOODSTOCK <= 0f || shipitem.FOOD >= shipitem.FOODMAX)
                    {
                        pi.Talk(Engine.instance.LIBRARY.ReadyMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.ReadyMessages.Count)], 15f, 30f);
                        shipitem.MAINTANANCED = 0;
                        pi.STATS.PREFFERED_SHIPITEM = -1;
                    }
                }
            }
            else if (pi.STATS.TalkDelay - 5f < Time.time)
            {
                pi.Talk(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count)], 15f, 30f);
            }
        }
    }

    /// <summary>
    /// Fishers (group 5) work at a FISHING tile while not dragging a pirate and while last tick had
    /// no enemy HP. At the spot the weapon shows the EQUIP1 skin each tick; every 2 seconds it
    /// switches to skin 35 with an animation and gives 8 or 9 XP.
    /// </summary>
    private void Simulation_Fishing(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if ((pi.STATS.GROUP == 5 && !busywithaction && pi.DragPirate == null) && Engine.instance.Tiles[shipitem.TILE_INDEX].FISHING && Engine.instance.OurShipDATA.enhp == 0f)
        {
            pi.STATS.PREFFERED_SHIPITEM = x;
            busywithaction = true;
            if (Vector3.Distance(pi.prefab.transform.position, samez + new Vector3(0f, -0.25f, 0f)) > closeby)
            {
                Debug.Log("Simulation_Fishing-> go");
                pi.goingto = Vector3.zero;
                pi.GOTO(shipitem.transform.position);
                pi.goingto = shipitem.ORIGINAL_POS;
            }
            else
            {
                pi.Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].SKIN]);
                Debug.Log("Simulation_Fishing-> perform");
                if (pi.STATS.ActionEffectDelay < Time.time)
                {
                    Engine.instance.OtherEffect(pi.emblem.transform.position, 23);
                    SFX.instance.PlaySound2("fishing2", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
                    pi.Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[35]);
                    pi.MakeWeaponAnimation();
                    pi.STATS.ActionEffectDelay = Time.time + 2f;
                    pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(8, 10);
                    // Random.Range(1, 14) gives 1 to 13, so a catch is tried one time in thirteen.
                    // It takes the first uncaught wild with index 1 within 2 units along x, lifts
                    // it to 1 above the pirate, and adds 10 to 19 XP and one inventory tile 20.
                    if (UnityEngine.Random.Range(1, 14) == 6)
                    {
                        //catch a fish
                        for (int ww = 0; ww < Wild.instance.SpawnedWilds.Count; ww++)
                        {
                            if (Wild.instance.SpawnedWilds[ww].index == 1 && Wild.instance.SpawnedWilds[ww].catched == Vector3.zero)
                            {
                                if (Mathf.Abs(Wild.instance.SpawnedWilds[ww].transform.position.x - pi.prefab.transform.position.x) < 2f)
                                {
                                    SFX.instance.PlaySound2("fishing", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
                                    Wild.instance.SpawnedWilds[ww].catched = pi.prefab.transform.position + new Vector3(0f, 1f, 0f);
                                    Engine.instance.DisplayText(Color.white, "[FFFFFF]FISH[-]", 3f, pi.prefab.transform.position, new Vector3(0f, 2f, 0f));
                                    pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(10, 20);
                                    Engine.instance.AddTileFromInventory(20, 1);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Any pirate not busy, not dragging a pirate and not blocked from random paths can play at a
    /// CARDS tile while last tick had no enemy HP. Every 2.2 seconds this gives 1 XP (int
    /// Random.Range(1, 2) always returns 1) and 1 gold. As the last handler in both job lists, it
    /// runs only when nothing else claimed the pirate.
    /// </summary>
    private void Simulation_Cards(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (!busywithaction && pi.DragPirate == null)
        {
            if (!pi.block_randompath)
            {
                if (Engine.instance.Tiles[shipitem.TILE_INDEX].CARDS && Engine.instance.OurShipDATA.enhp == 0f)
                {
                    pi.STATS.PREFFERED_SHIPITEM = x;
                    busywithaction = true;
                    if (Vector3.Distance(pi.prefab.transform.position, samez + new Vector3(0f, -0.25f, 0f)) > closeby)
                    {
                        Debug.Log("Simulation_Cards-> go : " + pi.name);
                        pi.goingto = Vector3.zero;
                        pi.GOTO(shipitem.transform.position);
                        pi.goingto = shipitem.ORIGINAL_POS;
                    }
                    else
                    {
                        Debug.Log("Simulation_Cards-> perform");
                        pi.prefab.transform.position = Vector3.Lerp(pi.prefab.transform.position, new Vector3(shipitem.transform.position.x, pi.prefab.transform.position.y, pi.prefab.transform.position.z), 0.2f);
                        if (pi.STATS.ActionEffectDelay < Time.time)
                        {
                            pi.STATS.ActionEffectDelay = Time.time + 2.2f;
                            Engine.instance.OtherEffect(pi.emblem.transform.position, 24);
                            pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(1, 2);
                            Engine.instance.OurShipDATA.GOLD++;
                            SFX.instance.PlaySound2("cards", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.2f));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fighters (group 2) train at a tile with FIGTER_TRAINING above 0 while last tick had no enemy
    /// HP; every 2.2 seconds this plays training1 or training2 and gives 8 or 9 XP.
    /// </summary>
    private void Simulation_Training(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if ((pi.STATS.GROUP == 2 && !busywithaction && pi.DragPirate == null) && Engine.instance.Tiles[shipitem.TILE_INDEX].FIGTER_TRAINING > 0 && Engine.instance.OurShipDATA.enhp == 0f)
        {
            pi.STATS.PREFFERED_SHIPITEM = x;
            busywithaction = true;
            if (Vector3.Distance(pi.prefab.transform.position, samez + new Vector3(0f, -0.25f, 0f)) > closeby)
            {
                Debug.Log("Simulation_Training-> go");
                pi.goingto = Vector3.zero;
                pi.GOTO(shipitem.transform.position);
                pi.goingto = shipitem.ORIGINAL_POS;
            }
            else
            {
                Debug.Log("Simulation_Training-> perform");
                pi.prefab.transform.position = Vector3.Lerp(pi.prefab.transform.position, new Vector3(shipitem.transform.position.x, pi.prefab.transform.position.y, pi.prefab.transform.position.z), 0.2f);
                if (pi.STATS.ActionEffectDelay < Time.time)
                {
                    SFX.instance.PlaySound("training" + UnityEngine.Random.Range(1, 3), false, Vector3.zero);
                    Engine.instance.OtherEffect(pi.emblem.transform.position, 21);
                    pi.STATS.ActionEffectDelay = Time.time + 2.2f;
                    pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(8, 10);
                    pi.MakeWeaponAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Lets a fighter (group 2) shackle the last enemy: it needs a free shackle, enemy HP last
    /// tick, exactly one enemy and more than one ally. The target must be of prefab 0 or 1, within
    /// 2 units and not yet shackled. Once shacklepos is set the prisoner is left out of the enemy
    /// totals from the next tick, so enemy HP can drop to 0.
    /// </summary>
    private void Simulation_TakePrisoner(Pirate pi, ShipItemData shipitem, int x, int i, int shackles)
    {
        if ((pi.STATS.GROUP == 2 && !busywithaction && pi.DragPirate == null) && shackles > 0 && Engine.instance.OurShipDATA.enhp > 0 && Engine.instance.OurShipDATA.enemies == 1 && Engine.instance.OurShipDATA.allies > 1)
        {
            if (pi.STATS.TARGET != null)
            {
                if (pi.STATS.TARGET.prefab_index == 0 || pi.STATS.TARGET.prefab_index == 1)
                {
                    if (Vector3.Distance(pi.prefab.transform.position, pi.STATS.TARGET.prefab.transform.position) < 2f)
                    {
                        if (pi.STATS.TARGET.STATS.shacklepos == Vector3.zero)
                        {
                            busywithaction = true;
                            pi.DragPirate = pi.STATS.TARGET;
                            pi.STATS.TARGET.STATS.shacklepos = pi.prefab.transform.position;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// At night with no enemies, an awake pirate claims an item with SLEEP_RECOVER, walks within
    /// 0.9 of it and sleeps there. A sleeper has gravity on and, at its preferred bed, is pulled
    /// toward it with a sleep effect every 2.2 seconds. In daytime, or once enemies appear, any
    /// unshackled sleeper wakes up.
    /// </summary>
    private void Simulation_Sleep(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        //NIGHT TIME
        if (night && Engine.instance.OurShipDATA.enemies == 0)
        {
            //SLEEP FORM
            if (pi.STATS.SLEEPING)
            {
                pi.prefab.rigidbody.useGravity = true;
                if (pi.STATS.PREFFERED_SHIPITEM == x)
                {
                    pi.prefab.transform.position = Vector3.Lerp(pi.prefab.transform.position, new Vector3(shipitem.transform.position.x, pi.prefab.transform.position.y, pi.prefab.transform.position.z), 0.2f);
                    if (pi.STATS.ActionEffectDelay < Time.time)
                    {
                        pi.STATS.ActionEffectDelay = Time.time + 2.2f;
                        Engine.instance.OtherEffect(pi.emblem.transform.position, 26);
                    }
                }
            }
            //IS GONNA SLEEP
            if (shipitem.SLEEP_RECOVER > 0 && !pi.STATS.SLEEPING)
            {
                busywithaction = true;
                pi.STATS.PREFFERED_SHIPITEM = x;
                if (Vector3.Distance(pi.prefab.transform.position, samez) > 0.9f)
                {
                    pi.goingto = Vector3.zero;
                    pi.GOTO(shipitem.transform.position);
                    pi.goingto = shipitem.ORIGINAL_POS;
                }
                else
                {
                    pi.MakeSleep();
                    pi.goingto = shipitem.ORIGINAL_POS;
                    pi.path = null;
                }
            }
        }
        else if (pi.STATS.SLEEPING && pi.STATS.shacklepos == Vector3.zero)
        {
            //MORNING
            pi.MakeAwake();
        }
    }

    /// <summary>
    /// Runs for awake human crew of team 0 (prefab 0) with no path. crap rises by one per game
    /// hour, guarded by crap_hour. Above base_crap, a pirate on our ship with gravity on and
    /// without passive 4 leaves tile 54 at its feet, with that tile's LAYER as z, and resets to 0;
    /// otherwise each call lowers crap by one.
    /// </summary>
    private void Simulation_Crap(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (pi.path == null && pi.prefab_index == 0 && pi.STATS.TEAM == 0 && !pi.STATS.SLEEPING)
        {
            //CRAP
            if (pi.STATS.crap > pi.STATS.base_crap)
            {
                if (pi.prefab.transform.parent == Engine.instance.OurShipDATA.transform && pi.prefab.rigidbody.useGravity && pi.STATS.PassiveID() != 4)
                {
                    pi.STATS.crap = 0;
                    SFX.instance.PlaySound2("fart", false, Vector3.zero, UnityEngine.Random.Range(0.2f, 1.2f));
                    Engine.instance.OtherEffect(pi.emblem.transform.position, 22);
                    Engine.instance.ConstructTile(pi.prefab.transform.position + new Vector3(0f, -0.1f, (float)Engine.instance.Tiles[54].LAYER), 54, false, false);
                }
                else
                {
                    pi.STATS.crap--;
                }
            }
            if (pi.STATS.crap_hour != hour)
            {
                pi.STATS.crap_hour = hour;
                pi.STATS.crap++;
            }
        }
    }

    /// <summary>
    /// Cleaners (group 6) carry away items on CRAP tiles while carrying nothing and while last tick
    /// had no enemy HP, with the same morale willingness as Simulation_Cook. The reach is 2.5 ×
    /// 0.75 = 1.875 units from a point 0.25 below the item, and the approach aims 0.5 above it.
    /// </summary>
    private void Simulation_CleanSailor(Pirate pi, ShipItemData shipitem, int x, int i)
    {
        if (pi.STATS.GROUP == 6 && !busywithaction)
        {
            if (pi.DragObject == null)
            {
                if (Engine.instance.Tiles[shipitem.TILE_INDEX].CRAP && Engine.instance.OurShipDATA.enhp == 0f)
                {
                    if (CanDoActionMorale(pi) == 2 || (CanDoActionMorale(pi) == 1 && UnityEngine.Random.Range(0, 3) == 1))
                    {
                        pi.STATS.PREFFERED_SHIPITEM = x;
                        busywithaction = true;
                        if (Vector3.Distance(pi.prefab.transform.position, samez + new Vector3(0f, -0.25f, 0f)) > closeby * 2.5f)
                        {
                            Debug.Log("Simulation_CleanSailor-> go");
                            pi.goingto = Vector3.zero;
                            pi.GOTO(shipitem.transform.position + new Vector3(0f, 0.5f, 0f));
                            pi.goingto = shipitem.ORIGINAL_POS + new Vector3(0f, 0.5f, 0f);
                        }
                        else
                        {
                            Debug.Log("Simulation_CleanSailor-> perform");
                            // On arrival the item becomes the dragged object and loses its
                            // rigidbody, and the cleaner heads for the first reachable point among
                            // ShipCenter(1 - step / 50) for steps 0 to 14, arguments 1.0 down to
                            // 0.72.
                            pi.STATS.XP = pi.STATS.XP + UnityEngine.Random.Range(10, 20);
                            pi.DragObject = shipitem;
                            Destroy(pi.DragObject.rigidbody);
                            for (var step = 0; step < 15; step++)
                            {
                                var centerPoint = Engine.instance.OurShipDATA.ShipCenter(1f - ((float)step / 50));
                                if (Engine.instance.OurShipDATA.CanTravelTo(pi.prefab.transform.position, centerPoint))
                                {
                                    pi.GOTO(centerPoint);
                                    pi.goingto = centerPoint;
                                    break;
                                }
                            }
                        }
                    }
                    else if (pi.STATS.TalkDelay - 5f < Time.time)
                    {
                        pi.Talk(Engine.instance.LIBRARY.NegativeMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count)], 15f, 30f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Willingness from morale: 2 at half of MORALE_MAX or more, 1 between a fifth and a half, 0
    /// below a fifth. With a max of 100, morale 60 gives 2, 30 gives 1 and 10 gives 0.
    /// </summary>
    internal int CanDoActionMorale(Pirate pi)
    {
        var willingness = 2;
        if (pi.STATS.MORALE_MAX / 2f > pi.STATS.MORALE)
        {
            willingness = 1;
        }
        if (pi.STATS.MORALE_MAX / 5f > pi.STATS.MORALE)
        {
            willingness = 0;
        }
        return willingness;
    }

    /// <summary>
    /// Returns the index of the first of our items within 0.4 of pos on both x and y whose tile is
    /// WALKABLE, or -1 when none is.
    /// </summary>
    private int ShipItemUnderUs(Vector3 pos)
    {
        for (var i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++)
        {
            if (Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.x - pos.x) < 0.4f && Mathf.Abs(Engine.instance.OurShipDATA.ShipItems[i].transform.position.y - pos.y) < 0.4f && Engine.instance.Tiles[Engine.instance.OurShipDATA.ShipItems[i].TILE_INDEX].WALKABLE)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns true when any unarmed cannon mount is free or held by crewIndex.
    /// </summary>
    private bool AnyFreeUnarmedCannons(int crewIndex, ShipItemData[] items)
    {
        for (var i = 0; i < items.Length; i++)
        {
            // An unarmed mount is an item with CANNONS 0 on a CANNON tile.
            if ((items[i].CANNONS == 0 && Engine.instance.Tiles[items[i].TILE_INDEX].CANNON && items[i].INUSEBY == crewIndex) || (items[i].CANNONS == 0 && Engine.instance.Tiles[items[i].TILE_INDEX].CANNON && items[i].INUSEBY == -1))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// DroppedItems and DroppedItemsCD are parallel lists: entry i can be taken once its cooldown
    /// time has passed, and both are removed at the same index with i stepped back so no entry is
    /// skipped. Items within 1.5 units on x and 2.5 on y are taken; null entries are pruned.
    /// </summary>
    private void CollectDroppedItem(Pirate pi)
    {
        for (var i = 0; i < Engine.instance.DroppedItems.Count; i++)
        {
            var dropped = Engine.instance.DroppedItems[i];
            if (dropped != null)
            {
                if (Engine.instance.DroppedItemsCD[i] < Time.time)
                {
                    if (Mathf.Abs(dropped.transform.position.x - pi.prefab.transform.position.x) < 1.5f)
                    {
                        if (Mathf.Abs(dropped.transform.position.y - pi.prefab.transform.position.y) < 2.5f)
                        {
                            //COIN
                            if (dropped.name.Contains("Coin"))
                            {
                                // The amount is the text after the first underscore, so an object
                                // named "Coin_25" adds 25 gold.
                                var parts = dropped.name.Split('_');
                                Engine.instance.OurShipDATA.GOLD += int.Parse(parts[1]);
                            }
                            else if (dropped.name.Contains("passive"))
                            {
                                // Passive items stack: the index after the underscore raises the
                                // amount of an existing passive entry with that index, or adds a
                                // new entry with amount 1.
                                var addedToExisting = false;
                                var parts = dropped.name.Split('_');
                                for (var q = 0; q < Engine.instance.OurShipDATA.ITEMS.size; q++)
                                {
                                    if (Engine.instance.OurShipDATA.ITEMS[q].category == "passive" && Engine.instance.OurShipDATA.ITEMS[q].index == int.Parse(parts[1]))
                                    {
                                        Engine.instance.OurShipDATA.ITEMS[q].amount++;
                                        addedToExisting = true;
                                        break;
                                    }
                                }
                                if (!addedToExisting)
                                {
                                    var it = new Item();
                                    it.index = int.Parse(parts[1]);
                                    it.category = "passive";
                                    it.amount = 1;
                                    Engine.instance.OurShipDATA.ITEMS.Add(it);
                                }
                            }
                            else if (dropped.name.Contains("weapon"))
                            {
                                // Weapons never stack; each pickup adds its own "wep" entry. A
                                // name matching none of the three kinds is removed without a
                                // reward.
                                var parts = dropped.name.Split('_');
                                var it = new Item();
                                it.index = int.Parse(parts[1]);
                                it.category = "wep";
                                it.amount = 1;
                                Engine.instance.OurShipDATA.ITEMS.Add(it);
                            }
                            Engine.instance.DroppedItems.RemoveAt(i);
                            Engine.instance.DroppedItemsCD.RemoveAt(i);
                            i--;
                            Destroy(dropped);
                            SFX.instance.PlaySound2("coin"+UnityEngine.Random.Range(1,3), false, Vector3.zero, UnityEngine.Random.Range(0.5f, 1f));
                        }
                    }
                }
            }
            else
            {
                Engine.instance.DroppedItems.RemoveAt(i);
                Engine.instance.DroppedItemsCD.RemoveAt(i);
                i--;
            }
        }
    }
    /// <summary>
    /// Hop for animals other than kinds 0 and 2, started only when nearly still (speed 0.1 or
    /// less). The landing x is random between IslandCenter(0.2) and IslandCenter(0.8), moved 25%
    /// toward the current x, at height 1: with x values 2 and 8, a random 0.5 and the pirate at 9,
    /// Lerp(5, 9, 0.25) = 6. Gravity is turned off and the rotation tween faces the travel
    /// direction (y 0 right, 180 left).
    /// </summary>
    private void RandomFlyJump(Pirate pi)
    {
        if (Vector3.Distance(pi.prefab.rigidbody.velocity, Vector3.zero) > 0.1f) return;
        var toward = Engine.instance.OurShipDATA.IslandCenter(0.2f);
        var fromward = Engine.instance.OurShipDATA.IslandCenter(0.8f);
        var to = new Vector3(Mathf.Lerp(Mathf.Lerp(toward.x,fromward.x,UnityEngine.Random.Range(0f, 1f)), pi.prefab.transform.position.x, 0.25f), 1f, pi.prefab.transform.position.z);
        pi.prefab.rigidbody.AddForce(Engine.instance.OurShipDATA.GetTrajectoryVelocity(pi.prefab.transform.position, to, 0.011170f, Physics.gravity, 1.5f));
        pi.prefab.rigidbody.useGravity = false;
        //rotate
        if (to.x > pi.prefab.transform.position.x)
        {
            pi.tween_rotate.from = new Vector3(0f, 0f, 350f);
            pi.tween_rotate.to = new Vector3(0f, 0f, 10f);
        }
        else
        {
            pi.tween_rotate.from = new Vector3(0f, 180f, 350f);
            pi.tween_rotate.to = new Vector3(0f, 180f, 10f);
        }
    }

    /// <summary>
    /// Shows the clock as hh:mm and the date as dd.mm.yyyy with zero padding, for example 07:05 and
    /// 03.11.0001; DATE_LABEL is only written when TIME_LABEL is set.
    /// </summary>
    private void UpdateTime()
    {
        if (TIME_LABEL != null)
        {
            TIME_LABEL.text = (hour.ToString("00") + ":" + minute.ToString("00"));
            DATE_LABEL.text = day.ToString("00") + "." + month.ToString("00") + "." + year.ToString("0000");
        }
    }

    /// <summary>
    /// Probes a spot 1 or 2 units below pos and, when it has no block tile, no webs near it and
    /// PiratesNear with 6 and 1 reports none, builds web tile 56 on the wall point found there, 0.2
    /// closer on z. A zero wall point means none was found. The new tile's CREATE coroutine runs on
    /// this component.
    /// </summary>
    private void GrowWeb(Vector3 pos)
    {
        if (webhour != hour)
        {
            var rnd = UnityEngine.Random.Range(1, 3);
            if (!Engine.instance.HasBlockTileOnSpot(pos + new Vector3(0f, (float)(-rnd), 0f)))
            {
                if (!Engine.instance.HasWebsNear(pos + new Vector3(0f, (float)(-rnd), 0f)))
                {
                    if (!Engine.instance.OurShipDATA.PiratesNear(pos + new Vector3(0f, (float)(-rnd), 0f), 6f, 1f))
                    {
                        var wallPoint = Engine.instance.GetPostionOfWall(pos + new Vector3(0f, (float)(-rnd), 0f));
                        if (wallPoint != Vector3.zero)
                        {
                            var web = Engine.instance.ConstructTile(wallPoint + new Vector3(0f, 0f, -0.2f), 56, false, false);
                            if (web != null)
                            {
                                StartCoroutine(web.GetComponent<ShipItemData>().CREATE());
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves our crew's sprites and emblems to the given layer: PauseManual uses 18 when pausing,
    /// which also replays each sprite's scale tween, and 9 when resuming.
    /// </summary>
    private void SetOurLayerTo(int id)
    {
        for (var i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
            {
                Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.layer = id;
                Engine.instance.OurShipDATA.Crew[i].emblemtile.gameObject.layer = id;
                if (id == 18)
                {
                    Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Reset();
                    Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Play(true);
                }
            }
        }
    }

    /// <summary>
    /// Shows tutorial messages one stage at a time: once tutdelay passes, the current stage's text
    /// appears at the screen center for 7 seconds, shrunk to a ninth, and the stage advances with
    /// the next message 8 seconds later. After stage 21 no branch matches and nothing more is
    /// shown.
    /// </summary>
    private void Tutorial()
    {
        if (!menu && STATE.instance.tutorial)
        {
            var point = Engine.instance.UICAMERA.camera.ScreenToWorldPoint(new Vector3((float)(Screen.width / 2), (float)(Screen.height / 2), 0f));
            var yy = 2;
            var duration = 7f;
            var wait = 8f;
            if (STATE.instance.tutorial_stage == 0 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "The Pirate that has the [FFFF55]C[-] over their head is your captain!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 1 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "If your captain dies the game will be over!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 2 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "You can move your captain by clicking the [FF6666]LEFT[-] mouse button!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 3 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "You can also move your camera with [FF6666]A/D/Left Arrow/Right Arrow[-] keyboard buttons!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 4 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "You can access the game menu by pressing the [FF6666]SPACE[-] keyboard button!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 5 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "From the in game menu you can build your pirate ship or do other things!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 6 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "You can also stock up on supplies, hire new pirates, and even buy new ship parts or weapons in a town!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 7 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "Try hiring a cook for example!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 8 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "Without a cook and food your crew will starve to death!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 9 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "You can control your other pirates by pressing the [FF6666]RIGHT[-] mouse button!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 10 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "It wil bring up a menu that has different commands that you can give to your crew!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 11 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "Try grappling your pirates back to your ship once you have one constructed", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 12 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "Then press [FF6666]GENERAL ACTIONS[-] and the [FF6666]GRAPPLE[-] key", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 13 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "Then press [FF6666]GENERAL ACTIONS[-] and the [FF6666]GRAPPLE[-] key", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 14 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "Pirates with [FF6666]HIGH MORALE[-] will do as you say", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 15 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "Pirates with [FF6666]LOW MORALE[-] will not obey and might even rebel against you!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 16 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "When building a ship try to create realistic looking ships with walls and a hull", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 17 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "When you are a more experienced player you will have much more freedom.", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 18 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "I think this is enough for now...", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 19 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "I bet you wont survive a single day out on the open sea", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 20 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "But hey... its not my problem anymore!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
            else if (STATE.instance.tutorial_stage == 21 && this.tutdelay < Time.time)
            {
                var label = Engine.instance.DisplayText(Color.white, "Good luck!", duration, new Vector3(point.x, point.y, 0f), new Vector3(0f, (float)yy, 0f));
                label.transform.localScale /= 9f;

                this.tutdelay = Time.time + wait;
                STATE.instance.tutorial_stage++;
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // The coroutine copies tim into simulationrunning each pass; if that has not happened for
        // a second of game time, as when an exception has ended the coroutine, a new loop starts.
        // Time.time does not advance at timeScale 0, so a paused game never triggers this.
        tim = Time.time;
        if (simulationrunning + 1f < Time.time)
        {
            simulationrunning = Time.time;
            StartCoroutine(UpdateSimulation());
        }
        //GRAY
        if (Engine.instance.MainCamera != null)
        {
            // The grayscale component is looked up once the main camera exists and then kept.
            if (gray == null) {
                gray = Engine.instance.MainCamera.GetComponent<CC_Grayscale>();
            }
        }
        if (!menu)
        {
            // Space toggles pause unless the game is over; after game over, Escape returns to the
            // main menu only once, guarded by onceesc.
            if (Input.GetKeyDown(KeyCode.Space) && gameover == 0f)
            {
                PauseManual();
            }
            if (gameover != 0f && !onceesc)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    Debug.Log("GAME OVER EXIT");
                    onceesc = true;
                    STATE.instance.ReturnToMainMenu();
                }
            }
            // Pausing lowers timeScale by 0.1 per frame and snaps it to 0 once below 0.2, about
            // nine frames from full speed; resuming raises it 0.1 per frame and clamps it at 1.
            // The loop's WaitForSeconds uses scaled time, so the simulation slows along and stops
            // at 0.
            if (pause)
            {
                if (Time.timeScale > 0f)
                {
                    if (Time.timeScale < 0.2)
                    {
                        Time.timeScale = 0f;
                    }
                    else
                    {
                        Time.timeScale -= 0.1f;
                    }
                }
            }
            else if (!pause)
            {
                if (Time.timeScale < 1f)
                {
                    Time.timeScale += 0.1f;
                }
                else
                {
                    Time.timeScale = 1f;
                }
            }
            // While paused the grayscale amount rises 0.1 per frame up to 1; after resuming it
            // falls 0.1 per frame and the effect is disabled at 0.
            if (pause)
            {
                if (gray.amount != 1f)
                {
                    gray.enabled = true;
                    gray.amount += 0.1f;
                    if (gray.amount > 1f)
                    {
                        gray.amount = 1f;
                    }
                }
            }
            else if (gray.enabled)
            {
                gray.amount -= 0.1f;
                if (gray.amount <= 0f)
                {
                    gray.enabled = false;
                }
            }
        }
    }

    //MANUAL activation
    internal void PauseManual()
    {
        // Toggles pause. Pausing shows the pause camera and menu anchor, moves our crew to layer
        // 18, starts grayscale from 0, turns music down to 0.1 and saves the camera holder's
        // position. Resuming hides the pause UI, moves overlays to (1000, 1000, 1000), returns
        // crew to layer 9, restores music volume from the options_music preference and tweens the
        // camera holder back to the saved position. While the game is over a resume is ignored.
        SFX.instance.PlaySound("pause", false, Vector3.zero);
        if (pause && gameover == 0f)
        {
            Engine.instance.PauseCamera.gameObject.SetActive(false);
            SetOurLayerTo(9);
            STATE.instance.CloseSeperators();
            STATE.instance.InGameAnchors[4].transform.GetChild(0).GetComponent<TweenPosition>().Play(false);
            pause = false;
            PauseMenu.instance.ClearPoint();
            STATE.instance.MeleeEquip.Play(false);
            SFX.instance.FadeClipTo(SFX.instance.GetLoopSong(), PlayerPrefs.GetFloat("options_music"), false);
            Engine.instance.CharOverlay2.transform.position = new Vector3(1000f, 1000f, 1000f);
            Engine.instance.CharOverlay2.DrawUpdate();
            Engine.instance.MapOverlay.transform.position = new Vector3(1000f, 1000f, 1000f);
            Engine.instance.CAMERA_HOLDER.from = Engine.instance.CAMERA_HOLDER.transform.localPosition;
            Engine.instance.CAMERA_HOLDER.to = Engine.instance.old_camera_holder_pos;
            Engine.instance.CAMERA_HOLDER.Reset();
            Engine.instance.CAMERA_HOLDER.enabled = true;
            Engine.instance.CAMERA_HOLDER.Play(true);
            Engine.instance.ClearAllowedAreas();
            GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>().Play(false);
            UICommands.instance.HideInfo(null);
            PauseMenu.instance.SHIPBUILD_INFOLABEL.transform.parent.transform.position = new Vector3(1000f, 1000f, 1000f);
            Engine.instance.HITZONE.transform.position = new Vector3(Engine.instance.HITZONE.transform.position.x, Engine.instance.HITZONE.transform.position.y, 29f);
        }
        else if (!pause)
        {
            STATE.instance.InGameAnchors[4].transform.GetChild(0).GetComponent<TweenPosition>().Play(true);
            Engine.instance.PauseCamera.gameObject.SetActive(true);
            SetOurLayerTo(18);
            this.gray.amount = 0f;
            pause = true;
            SFX.instance.FadeClipTo(SFX.instance.GetLoopSong(), 0.1f, false);
            //old coords
            Engine.instance.old_camera_holder_pos = Engine.instance.CAMERA_HOLDER.transform.localPosition;
        }
    }
}
