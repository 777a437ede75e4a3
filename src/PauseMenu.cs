/*
 * Drives the game's pause-time screens: crew cards, a grid of ship items, and a world map you can
 * drag, with sailing routes drawn on it. It also handles the mouse when selecting crew and giving
 * them orders on the ship. Update sends each frame to one of two paths. With no menu set, or when
 * the game is unpaused, crew hover and click orders run through UpdateSelectPirate. When menu is
 * "WORLD MAP" and the game is paused, UpdateWorldMapLogic runs. ShowWorldMap builds the markers
 * that UpdateWorldMapLogic and OnPathComplete depend on, so it must run before them. Clicking a
 * map marker starts an A* Seeker path, and OnPathComplete turns the returned points into marker
 * names in Simulation.SAIL_PATH. Most shared state lives in the Engine, Simulation, STATE and
 * IslandGenerator singletons.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using JsonFx.Json;
using Pathfinding;
using Ionic.Zip;
using JsonFx.Serialization;
using JsonFx.Model;

/// <summary>
/// Holds prefabs, anchors and labels assigned in the inspector. Start publishes the component
/// through the static instance field.
/// </summary>
public class PauseMenu : MonoBehaviour {
    public List<Texture2D> AiCommandTextures;
    public GameObject PirateCardPrefab;
    public GameObject ShowEquipInfo;
    public GameObject ShowPassiveItemInfo;
    /// <summary>
    /// Set to true by UpdateGraph after it rescans the A* graph.
    /// </summary>
    internal bool generatedonce = false;
    /// <summary>
    /// Latest successful world-map route from OnPathComplete. Its vectorPath points ignore map
    /// dragging, so every drawing use adds (mapbackinstance.localPosition - corepo). It is set to
    /// null when a new destination is clicked or the destination marker is removed.
    /// </summary>
    internal Pathfinding.Path path_destionation;
    /// <summary>
    /// Index into path_destionation.vectorPath that the travel marker is gliding toward. ResetTrail
    /// sets it back to 0.
    /// </summary>
    private int currentWaypoint = 0; 
    /// <summary>
    /// Direction of the waypoint ping-pong in UpdateWorldMapLogic: true steps toward the last
    /// point, false steps back toward index 0.
    /// </summary>
    private bool forward = true;

    public UILabel SHIPBUILD_INFOLABEL;
    public UILabel info;
    public UIPanel panel;
    public UILabel SAILPERCENT;
    public TrailRenderer TravelPoint;
    public GameObject TravelDot;
    /// <summary>
    /// Live clone of the TravelPoint trail that rides along the route. ResetTrail destroys and
    /// recreates it whenever the route or the map offset changes.
    /// </summary>
    internal TrailRenderer insTravelPoint;
    public NoiseManager Noise;
    public GameObject POINT;
    public GameObject POINT2;
    public GameObject ActionTrail;
    public GameObject ActionTrailEnd;

    public UIPanel MAIN_PANEL;
    public GameObject PauseText;
    public GameObject ActivePauseText;
    public GameObject MAP_BACK;
    public GameObject MAP_BACK2;
    public List<GameObject> WorldMapTiles;

    /// <summary>
    /// Map background created by ShowWorldMap. Its local position minus corepo is the current drag
    /// offset.
    /// </summary>
    internal GameObject mapbackinstance;
    public Material backmat;
    /// <summary>
    /// Assigned in Start, so the most recently started PauseMenu is the one reachable here.
    /// </summary>
    public static PauseMenu instance;
    /// <summary>
    /// Chooses what Update runs while paused: empty for crew handling, "WORLD MAP" for map logic.
    /// Any other value runs neither.
    /// </summary>
    internal string menu = string.Empty;
    /// <summary>
    /// Destination marker. It exists only while Simulation.SAIL_x and SAIL_y are both positive.
    /// </summary>
    internal GameObject instanceDestination;
    /// <summary>
    /// World-space x of the map background. It is passed as the "_Loc" float to every map marker
    /// material.
    /// </summary>
    float locc;
    /// <summary>
    /// Local position where ShowWorldMap places the background; the drag offset is measured from
    /// here.
    /// </summary>
    Vector3 corepo = Vector3.zero;
    Vector3 corepo2 = Vector3.zero;
    /// <summary>
    /// DateTime.ToBinary stamp of the last ShowWorldMap call. Delayer waits on it before centring
    /// the map.
    /// </summary>
    long currentDate;

    /// <summary>
    /// Island markers come first, in RawIslandData order, then ship markers. That order lets a
    /// hovered index i double as the RawIslandData row for islands.
    /// </summary>
    public List<GameObject> MapLocations = new List<GameObject>();
    /// <summary>
    /// Invisible sea points named "x_y". OnPathComplete checks these before MapLocations when
    /// naming route points.
    /// </summary>
    public List<GameObject> MapLocationsPoints = new List<GameObject>();

    /// <summary>
    /// Offset from POINT2 to the last marker built by ShowWorldMap. Delayer applies half of it
    /// once, then sets it back to zero.
    /// </summary>
    Vector3 jumpto = Vector3.zero;

    /// <summary>
    /// Map hit point from the previous frame; each drag step moves the map by the difference from
    /// this point.
    /// </summary>
    Vector3 lastHitPoint = new Vector3();
    bool dragStarted = false;
    bool offMap = false;

    /// <summary>
    /// Reset to -1 by ClearPirateColor. A right-click hover opens the full character card only
    /// while it is -1.
    /// </summary>
    int selected_pi = -1;

    GameObject actioner = null;
    /// <summary>
    /// Set to Time.time on a mouse release while a pirate is selected and the game runs. It goes
    /// back to 0 on clicks, on the menu guard in Update and on deselection. A nonzero value stops
    /// it being stamped again.
    /// </summary>
    internal float pressed = 0;

    /// <summary>
    /// Mouse position where the radial menu was last opened by a right click.
    /// </summary>
    internal Vector3 initial_radial = new Vector3();

	// Use this for initialization
	void  Start () {
		// Both timers start at the current time, so the first trail dot and the first waypoint
		// step each wait their full interval.
		lastWaypointStepTime = DateTime.Now.ToBinary();
		lastTrailDotTime = DateTime.Now.ToBinary();
        instance = this;
        // Parks the radial overlay at (10000, 10000, 10000). UpdateSelectPirate treats a radial
        // close to this point as closed.
        Engine.instance.RadialOverlay.transform.position = new Vector3(10000, 10000, 10000);
    }

    /// <summary>
    /// Trail dots spawned on the world map. Each is named with its spawn timestamp, which later
    /// decides when it is destroyed. Update destroys all of them whenever the game runs unpaused.
    /// </summary>
    internal List<GameObject> objs = new List<GameObject>();
    /// <summary>
    /// Counts UpdateWorldMapLogic calls between hover scans.
    /// </summary>
    float hoverCheckCounter = 0;
    float pathdelay;
    /// <summary>
    /// This stamp and lastTrailDotTime are DateTime.ToBinary values compared as plain longs.
    /// DateTime counts 10,000,000 ticks per second, so the amounts added to them in
    /// UpdateWorldMapLogic are time spans.
    /// </summary>
    long lastWaypointStepTime;
    long lastTrailDotTime;
    /// <summary>
    /// Map coordinates parsed from the name of the last hovered ship marker. A click uses them when
    /// map_id marks a ship.
    /// </summary>
    int enc_x;
    int enc_y;
    /// <summary>
    /// Hovered map entry: -1 for none, a RawIslandData row for an island, or 10000 plus the
    /// MapLocations index for a ship.
    /// </summary>
    int map_id;

    /// <summary>
    /// Rebuilds the crew cards under POINT, one per team-0 member, each stacked below the last.
    /// Each card gets name, age, emblem, sprite, stat bars, XP and abilities, plus buttons whose
    /// names carry the crew index so Engine's handlers can tell members apart.
    /// </summary>
    public void ShowCrew() {
        ClearPoint();
        int shownCount = 0;
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0) {
                Pirate PI = Engine.instance.OurShipDATA.Crew[i];
                GameObject go = Instantiate(PirateCardPrefab) as GameObject;
                go.transform.parent = POINT.transform;
                // The card is named after its Crew index rather than shownCount, so the card maps
                // back to its crew entry even when rows are skipped.
                go.transform.name = i.ToString();
                // shownCount counts only the cards actually shown, so members of other teams leave no
                // gaps. The third card sits at y = -2*0.22 + 0.059 = -0.381.
                go.transform.localPosition = new Vector3(-0.1f, -shownCount * 0.22f + 0.059f, 0);
                shownCount++;

                go.transform.FindChild("name").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[i].name;
                go.transform.FindChild("level").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[i].STATS.AGE.ToString();

                AnimateTiledTexture ATT = go.transform.FindChild("EMBLEM").GetComponent<AnimateTiledTexture>();	
                ATT._sprite = Engine.instance.OurShipDATA.Crew[i].STATS.GROUP;
                ATT.ApplyOffset();


                // Reuses the material from the crew prefab's "Sprite" child, so the card looks the
                // same as the character in the scene.
                go.transform.FindChild("SPRITE").renderer.material = Engine.instance.OurShipDATA.Crew[i].prefab.transform.FindChild("Sprite").transform.renderer.material;
                // Bar width is stat / max_skillpoints * 4, so a stat at the maximum fills 4 units.
                // For example, STR 125 with the maximum of 500 gives a width of 1.
                go.transform.FindChild("stat_STR").FindChild("value").transform.localScale = new Vector3(PI.STATS.STR / Engine.instance.max_skillpoints * 4, 0.25f, 1f);
                go.transform.FindChild("stat_STR").FindChild("txt_value").GetComponent<UILabel>().text = PI.STATS.STR.ToString();

                go.transform.FindChild("stat_VIT").FindChild("value").transform.localScale = new Vector3(PI.STATS.VIT / Engine.instance.max_skillpoints * 4, 0.25f, 1f);
                go.transform.FindChild("stat_VIT").FindChild("txt_value").GetComponent<UILabel>().text = PI.STATS.VIT.ToString();

                go.transform.FindChild("stat_INT").FindChild("value").transform.localScale = new Vector3(PI.STATS.INT / Engine.instance.max_skillpoints * 4, 0.25f, 1f);
                go.transform.FindChild("stat_INT").FindChild("txt_value").GetComponent<UILabel>().text = PI.STATS.INT.ToString();

                go.transform.FindChild("stat_AGI").FindChild("value").transform.localScale = new Vector3(PI.STATS.AGI / Engine.instance.max_skillpoints * 4, 0.25f, 1f);
                go.transform.FindChild("stat_AGI").FindChild("txt_value").GetComponent<UILabel>().text = PI.STATS.AGI.ToString();
                
                go.transform.FindChild("stat_DEX").FindChild("value").transform.localScale = new Vector3(PI.STATS.DEX / Engine.instance.max_skillpoints * 4, 0.25f, 1f);
                go.transform.FindChild("stat_DEX").FindChild("txt_value").GetComponent<UILabel>().text = PI.STATS.DEX.ToString();

                go.transform.FindChild("stat_LUK").FindChild("value").transform.localScale = new Vector3(PI.STATS.LUCK / Engine.instance.max_skillpoints * 4, 0.25f, 1f);
                go.transform.FindChild("stat_LUK").FindChild("txt_value").GetComponent<UILabel>().text = PI.STATS.LUCK.ToString();


                // The hunger and life bars scale against the member's own maximum and are full at
                // 4 units. The morale bar below is full at 8.7 units.
                go.transform.FindChild("stat_SALARY").FindChild("value").transform.localScale = new Vector3(PI.STATS.HUNGER / PI.STATS.HUNGER_MAX * 4, 0.25f, 1f);
                go.transform.FindChild("stat_SALARY").FindChild("txt_value").GetComponent<UILabel>().text = ((int)PI.STATS.HUNGER).ToString();

                go.transform.FindChild("stat_LIFE").FindChild("value").transform.localScale = new Vector3(PI.STATS.LIFE / PI.STATS.LIFE_MAX * 4, 0.25f, 1f);
                go.transform.FindChild("stat_LIFE").FindChild("txt_value").GetComponent<UILabel>().text = ((int)PI.STATS.LIFE).ToString() + " / " +((int)PI.STATS.LIFE_MAX).ToString();

                go.transform.FindChild("stat_MORALE").FindChild("value").transform.localScale = new Vector3(PI.STATS.MORALE / PI.STATS.MORALE_MAX * 8.7f, 0.25f, 1f);
                go.transform.FindChild("stat_MORALE").FindChild("txt_value").GetComponent<UILabel>().text = ((int)PI.STATS.MORALE).ToString() + " / " + ((int)PI.STATS.MORALE_MAX).ToString();

                // totalXP = AGE * (BASE_XP + AGE * 10). For example, AGE 3 with BASE_XP 100 gives
                // 3 * 130 = 390. XP 195 then sets the bar to 0.28 * 195 / 390 = 0.14, half of the
                // 0.28 full width.
                float totalXP = Engine.instance.OurShipDATA.Crew[i].STATS.AGE * (Engine.instance.OurShipDATA.Crew[i].STATS.BASE_XP + Engine.instance.OurShipDATA.Crew[i].STATS.AGE * 10f);
                go.transform.FindChild("xp").transform.localScale = new Vector3(0.28f * Engine.instance.OurShipDATA.Crew[i].STATS.XP / totalXP, go.transform.FindChild("xp").transform.localScale.y, go.transform.FindChild("xp").transform.localScale.z);
                go.transform.FindChild("perk1").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY1.ToString();
                go.transform.FindChild("perk2").GetComponent<UILabel>().text = Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY2.ToString();
                go.transform.FindChild("Command").FindChild("COMMAND.GRAPPLE").GetComponent<UIButtonMessage>().target = Engine.instance.gameObject;
                // The grapple button's brightness follows the AI_GRAPPLE setting: 0 gives alpha
                // 0.4, 1 gives alpha 1.0.
                go.transform.FindChild("Command").FindChild("COMMAND.GRAPPLE").GetComponentInChildren<UISprite>().alpha = 0.4f + Engine.instance.OurShipDATA.Crew[i].STATS.AI_GRAPPLE * 0.6f;
                // The grapple button is looked up through the "Command" name just above. Renaming
                // this child first would make that FindChild miss.
                go.transform.FindChild("Command").name = i.ToString();

                // Pay and AI buttons send to Engine and are named "index_pay" and "index_ai"; crew
                // member 2 gets "2_pay".
                UIButtonMessage[] buttons = go.transform.FindChild("pay").GetComponentsInChildren<UIButtonMessage>();
			    for (int p = 0; p < buttons.Length; p++) {
				    buttons[p].target = Engine.instance.gameObject;
				    buttons[p].name = i + "_pay";
			    }

                buttons = go.transform.FindChild("ai").GetComponentsInChildren<UIButtonMessage>();
                for (int p = 0; p < buttons.Length; p++) {
                    buttons[p].target = Engine.instance.gameObject;
                    buttons[p].name = i + "_ai";
                }

                // Equipment is shown only when MORALE exceeds MORALE_MAX / 10. With a maximum of
                // 100, morale 11 shows the slots and morale 10 removes them.
                if ((Engine.instance.OurShipDATA.Crew[i].STATS.MORALE_MAX / 10f) < Engine.instance.OurShipDATA.Crew[i].STATS.MORALE) {
                
                    int skin = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[i].STATS.EQUIP1].SKIN;
                    go.transform.FindChild("eq1").FindChild("weapon1").renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);            
                    Transform eq2 = go.transform.FindChild("eq2");

                    // Hides all six ammo and armed pips before showing the ones that belong to the
                    // equipped item.
                    for (int sh = 0; sh < 6; sh++) {
                        eq2.transform.FindChild("ammo" + sh).gameObject.SetActive(false);
                        eq2.transform.FindChild("armed" + sh).gameObject.SetActive(false);
                    }

                    if (Engine.instance.OurShipDATA.Crew[i].STATS.EQUIP2 != -1) {
                        skin = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[i].STATS.EQUIP2].SKIN;
                        eq2.FindChild("weapon2").renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);

                        // Shows one pip per ammo_max and marks the first "ammo" pips as armed. For
                        // ammo_max 4 and ammo 2, pips 0 to 3 show and pips 0 and 1 are armed. The
                        // pip names stop at 5, so ammo_max must stay at 6 or below.
                        for (int sh = 0; sh < Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[i].STATS.EQUIP2].ammo_max; sh++) {
                            eq2.transform.FindChild("ammo" + sh).gameObject.SetActive(true);
                            if (Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[i].STATS.EQUIP2].ammo > sh) {
                                eq2.transform.FindChild("armed" + sh).gameObject.SetActive(true);
                            }
                        }
                    }
                
                    if (Engine.instance.OurShipDATA.Crew[i].STATS.EQUIP3 != -1) {
                        // Passive items index PassiveItemSkins through their texture field, not
                        // through SKIN.
                        skin = Engine.instance.Equips.PassiveItems[Engine.instance.OurShipDATA.Crew[i].STATS.EQUIP3].texture;
                        go.transform.FindChild("eq3").FindChild("weapon3").renderer.material.SetTexture("_MainTex", Engine.instance.Equips.PassiveItemSkins[skin]);
                    }


                    // Slot buttons are named "index_slot"; the second slot of crew member 4 is
                    // "4_2".
                    buttons = go.transform.FindChild("eq1").GetComponentsInChildren<UIButtonMessage>();
                    for (int p = 0; p < buttons.Length; p++) {
                        buttons[p].target = Engine.instance.gameObject;
                      
                        buttons[p].name = i + "_" + 1;
                    }

                    buttons = go.transform.FindChild("eq2").GetComponentsInChildren<UIButtonMessage>();
                    for (int p = 0; p < buttons.Length; p++) {
                        buttons[p].target = Engine.instance.gameObject;
        
                        buttons[p].name = i + "_" + 2;
                    }

                    buttons = go.transform.FindChild("eq3").GetComponentsInChildren<UIButtonMessage>();
                    for (int p = 0; p < buttons.Length; p++) {
                        buttons[p].target = Engine.instance.gameObject;
                    
                        buttons[p].name = i + "_" + 3;
                    }

           
				    if(Engine.instance.OurShipDATA.Crew[i].STATS.EQUIP2!=-1){
                        skin = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[i].STATS.EQUIP2].SKIN;
                        Debug.Log(skin);
                        go.transform.FindChild("eq2").FindChild("weapon2").renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
                    }
                } else {
                    // At low morale the three equipment slot objects are destroyed instead of
                    // filled.
                    Destroy(go.transform.FindChild("eq1").gameObject);
                    Destroy(go.transform.FindChild("eq2").gameObject);
                    Destroy(go.transform.FindChild("eq3").gameObject);
                }

            }
        }
    }
	/// <summary>
	/// Clears both anchors, then puts the background under POINT and every marker under POINT2. All
	/// markers share one transform: local x = x * 0.00777 - 0.08348244 and local y = -y * 0.00777 +
	/// 0.084683. Map point (100, 100), for example, lands at (0.6935, -0.6923). UpdateGraph and
	/// UpdateWorldMapLogic use the same transform when they request paths.
	/// </summary>
	public void ShowWorldMap () {
		ClearPoint ();
        // scanrange = 35 + 10 * GetClassSize(8). A class size of 2 gives 55 map units; islands and
        // ships outside that square are shrunk or skipped.
        float scanrange = 35 + Engine.instance.OurShipDATA.SIM_LOGIC.GetClassSize(8) * 10;
        GameObject go = Instantiate(MAP_BACK) as GameObject;
		corepo = new Vector3 (1.899214f,-1.897987f,-0.9f);
		Texture2D heightMap = Noise.GetHeightMapTex(Engine.instance.MAP.renderer.material);
		// Point filtering keeps each height-map texel a sharp square instead of blending
		// neighbours.
		heightMap.filterMode = FilterMode.Point;
		go.renderer.material.SetTexture("_MainTex",heightMap);
		go.transform.parent = POINT.transform;
		go.transform.localPosition = corepo;
		corepo2 = go.transform.position;
        go.renderer.material.SetFloat("_Loc", go.transform.position.x);
        go.transform.GetChild(0).renderer.material.SetFloat("_Loc", go.transform.position.x);
        mapbackinstance = go;
        locc = go.transform.position.x;


		// A copy of the background is placed behind it, given backmat, and stripped of its first
		// child, leaving only a plain back layer.
		GameObject backing = Instantiate(go) as GameObject;
		backing.transform.parent = POINT.transform;
		backing.transform.position = go.transform.position + new Vector3(0,0,-0.4408677f);	

		backing.renderer.material = backmat;
		Destroy(backing.transform.GetChild(0).gameObject);
        // The lists are emptied before refilling, so lookups never match markers that ClearPoint
        // has destroyed.
        MapLocations.Clear();
        MapLocationsPoints.Clear();

        for (int i = 0; i < STATE.instance.SeaPoints.size; i++) {
            // Sea points are empty objects tagged "water_point", named "x_y" and placed at z -1.
            // OnPathComplete matches route points against them.
            go = new GameObject("sea_point");

            go.tag = "water_point";

            go.transform.parent = POINT2.transform;
            go.transform.localPosition = new Vector3(STATE.instance.SeaPoints[i].x * 0.00777f - 0.08348244f, -STATE.instance.SeaPoints[i].y * 0.00777f + 0.084683f, -1f);
           
            go.transform.name = STATE.instance.SeaPoints[i].x + "_" +STATE.instance.SeaPoints[i].y;
            MapLocationsPoints.Add(go);
        }

        for (int i = 0; i < IslandGenerator.instance.RawIslandData.size;i++ ) {
            // Field 1 of each island row holds "x_y" coordinates split on '_'.
            string[] pdata = IslandGenerator.instance.RawIslandData[i][1].Split('_');
            
            go = Instantiate(WorldMapTiles[0]) as GameObject;
            go.transform.parent = POINT2.transform;
            go.transform.localPosition = new Vector3(float.Parse(pdata[0]) * 0.00777f - 0.08348244f, -float.Parse(pdata[1]) * 0.00777f + 0.084683f, -2f);
            go.transform.localScale = new Vector3(0.07f,0.07f,0.05f);
            go.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);
            go.transform.name = float.Parse(pdata[0]) + "_" + float.Parse(pdata[1]);

            // Field 4 is "explored" or "unexplored" and field 5 is a code. In both states "0"
            // gives sprite 3, while "1" and "999" give sprite 2. Any other value keeps the
            // prefab's sprite.
            if (IslandGenerator.instance.RawIslandData[i][4] == "explored"){

                if (IslandGenerator.instance.RawIslandData[i][5] == "0") {
                    go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 3;
                    go.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                } else
                if (IslandGenerator.instance.RawIslandData[i][5] == "1") {
                    go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
                    go.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                } else if (IslandGenerator.instance.RawIslandData[i][5] == "999") {
                    go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
                    go.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                }

            } else if (IslandGenerator.instance.RawIslandData[i][4] == "unexplored") {
                if (IslandGenerator.instance.RawIslandData[i][5] == "0") {
                    go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 3;
                    go.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                } else
                    if (IslandGenerator.instance.RawIslandData[i][5] == "1") {
                        go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
                    go.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                }
                else if (IslandGenerator.instance.RawIslandData[i][5] == "999") {
                    go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 2;
                    go.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                }
            }


            // This is a square range test, not a circle. With the ship at (100, 100) and scanrange
            // 55, an island at (150, 40) is 50 away in x but 60 in y, so it shrinks to 0.007.
            if (Mathf.Abs(Simulation.instance.X - int.Parse(pdata[0])) < scanrange && Mathf.Abs(Simulation.instance.Y - int.Parse(pdata[1])) < scanrange)
            { } else {
                go.transform.localScale = new Vector3(0.007f, 0.007f, 0.05f);
            }

            // Shrunk islands are still added, which keeps MapLocations indices in step with
            // RawIslandData rows.
            MapLocations.Add(go);
        }

        // Player marker with sprite 0 at z -2.1, just in front of the other markers at -2. It is
        // not added to MapLocations, so it is never hovered.
        go = Instantiate(WorldMapTiles[0]) as GameObject;
        go.transform.parent = POINT2.transform;
        go.transform.localPosition = new Vector3(Simulation.instance.X * 0.00777f - 0.08348244f, -Simulation.instance.Y * 0.00777f + 0.084683f, -2.1f);
        go.transform.localScale = new Vector3(0.07f,0.07f,0.05f);
        go.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);

        go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 0;
        go.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();



        // The range ring is cloned from the scene object "RADIUS" and scaled by scanrange / 5. For
        // 55 that is 11, and the tween pulses it between about 10.78 and 11.22.
        GameObject radiusRing = Instantiate(GameObject.Find("RADIUS")) as GameObject;
        radiusRing.transform.parent = go.transform;
        radiusRing.transform.localPosition = Vector3.zero + new Vector3(0, 0, 11);
        radiusRing.transform.localScale = new Vector3(scanrange/5, scanrange/5, 1);
        radiusRing.GetComponent<TweenScale>().from = new Vector3(scanrange/5.1f, scanrange/5.1f, 1);
        radiusRing.GetComponent<TweenScale>().to = new Vector3(scanrange/4.9f, scanrange/4.9f, 1);
        radiusRing.transform.GetChild(0).renderer.material.SetFloat("_Loc", locc);
        radiusRing.renderer.materials[0].SetFloat("_Loc", locc);

        // Ship markers are created only for ships inside the same square range.
        for (int i = 0; i < STATE.instance.SHIPS.size;i++ ) {
            float[] pdata = new []{STATE.instance.SHIPS[i].location.x,STATE.instance.SHIPS[i].location.y };
            if (Mathf.Abs(Simulation.instance.X - pdata[0]) < scanrange && Mathf.Abs(Simulation.instance.Y - pdata[1]) < scanrange) {

                 go = Instantiate(WorldMapTiles[0]) as GameObject;
                 go.transform.parent = POINT2.transform;
                 go.transform.localPosition = new Vector3(pdata[0] * 0.00777f - 0.08348244f, -pdata[1] * 0.00777f + 0.084683f, -2f);
                 go.transform.localScale = new Vector3(0.07f, 0.07f, 0.05f);

                 // Sprite 1 is the default; higher difficulty picks later sprites: over 1 gives 6,
                 // and each further step up to over 9 adds one, reaching 14. Over 10 gives 15 and
                 // over 999 gives 17. Difficulty 7, for example, passes "> 6" and gets sprite 11.
                 go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 1;
                 if (STATE.instance.SHIPS[i].dificulty > 999) {
                     go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 17;
                 } else
                 if (STATE.instance.SHIPS[i].dificulty > 10)
                 {
                     go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 15;
                 } else
                     if (STATE.instance.SHIPS[i].dificulty > 9) {
                         go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 14;
                     } else
                         if (STATE.instance.SHIPS[i].dificulty > 8) {
                             go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 13;
                         } else
                             if (STATE.instance.SHIPS[i].dificulty > 7) {
                                 go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 12;
                             } else
                             if (STATE.instance.SHIPS[i].dificulty > 6) {
                                 go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 11;
                             } else
                             if (STATE.instance.SHIPS[i].dificulty > 5) {
                                 go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 10;
                             } else
                                 if (STATE.instance.SHIPS[i].dificulty > 4) {
                                     go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 9;
                                 }
                                 else
                                     if (STATE.instance.SHIPS[i].dificulty > 3) {
                                         go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 8;
                                     }
                                     else
                                         if (STATE.instance.SHIPS[i].dificulty > 2) {
                                             go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 7;
                                         }
                                         else
                                             if (STATE.instance.SHIPS[i].dificulty > 1) {
                                                 go.GetComponentInChildren<AnimateTiledTexture>()._sprite = 6;
                                             }
                 go.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();

                 go.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);

                 // The name is "x_y_label" and the label contains "DANGER". UpdateWorldMapLogic
                 // uses that word to tell ships from islands, and reads the first two fields as
                 // encounter coordinates.
                 go.transform.name = ((int)pdata[0]).ToString() + "_" + ((int)pdata[1]).ToString() + "_[FF9999]" + STATE.instance.SHIPS[i].crew_name + "[-]\n[FFFFFF]DANGER [-][FF5544]" + STATE.instance.SHIPS[i].dificulty.ToString() + "[-]";
                 MapLocations.Add(go);
            }
        }


        // go is the last ship marker in range, or the player marker if no ship was in range.
        // jumpto holds its offset so Delayer can pull the map toward it.
        jumpto = new Vector3(go.transform.localPosition.x - POINT2.transform.localPosition.x, go.transform.localPosition.y - POINT2.transform.localPosition.y, 0);
        currentDate = DateTime.Now.ToBinary();
    }

    /// <summary>
    /// Runs once, at least 5,000,000 ticks (half a second) after ShowWorldMap. It moves POINT2 and
    /// the background together by -jumpto / 2 so markers stay on the terrain, then clears jumpto so
    /// the move doesn't repeat.
    /// </summary>
    private void Delayer() {

        if (jumpto != Vector3.zero) {
            if (currentDate + 5000000 < DateTime.Now.ToBinary()) {
                POINT2.transform.localPosition -= jumpto/2;
                mapbackinstance.transform.localPosition -= jumpto / 2;
                jumpto = Vector3.zero;
            }
        }
    }
    /// <summary>
    /// Rescans the whole A* graph, then asks the Seeker for a route from the current position to
    /// the sail target. It asks only when all four coordinates are positive and the map background
    /// exists; the result arrives in OnPathComplete.
    /// </summary>
    void UpdateGraph()
    {
        generatedonce = true;
        AstarPath.active.Scan();


        Debug.Log("Sail: " + Simulation.instance.SAIL_x + " " + Simulation.instance.SAIL_y);
        Debug.Log("Current: " + Simulation.instance.X + " " + Simulation.instance.Y);
        if (Simulation.instance.X > 0 && Simulation.instance.Y > 0 && Simulation.instance.SAIL_y > 0 && Simulation.instance.SAIL_x > 0 && mapbackinstance != null) {
            Seeker seeker = GetComponent<Seeker>();

            // Both ends use the marker transform plus POINT2's position, minus the drag offset.
            // Routes requested after dragging therefore land at the same points as before the
            // drag.
            seeker.StartPath(POINT2.transform.position
                + new Vector3(Simulation.instance.X * 0.00777f - 0.08348244f, -Simulation.instance.Y * 0.00777f + 0.084683f, -1f)
                - (mapbackinstance.transform.localPosition - corepo),
                POINT2.transform.position + new Vector3(Simulation.instance.SAIL_x * 0.00777f - 0.08348244f, -Simulation.instance.SAIL_y * 0.00777f + 0.084683f, -1f)
                - (mapbackinstance.transform.localPosition - corepo), OnPathComplete);
        }
    }

    void Update() {
        // While Engine reports anything open, all pause-menu handling stops and the click stamp is
        // cleared.
        if (Engine.instance.Opens() > 0) {
            pressed = 0;
            return;
        }
        if (Simulation.instance.pause == false) {
            // Trail dots are destroyed every frame while the game runs, so they exist only on the
            // paused map.
            for (int i = 0; i < objs.Count; i++) {
                Destroy(objs[i]);
            }
            objs.Clear();

            UpdateSelectPirate();
        }
        else {
            if (menu == string.Empty) {
               
                if (Engine.instance.CharSheet.enabled) {
                    Engine.instance.CharSheet.DrawUpdate();
                }
                UpdateSelectPirate();
            }
            if (menu == "WORLD MAP") {
                UpdateWorldMapLogic();
            }
        }
    }

    /// <summary>
    /// Runs crew hover highlighting, the hover overlay, the full character card, and mouse orders
    /// for the selected pirate. Left click sends the pirate through PirataAction; right click
    /// toggles the radial menu.
    /// </summary>
    public void UpdateSelectPirate() {

        bool crewHovered = false;
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++ ) {
            // crewHovered records a hover over any crew member, of any team, within 0.6 units.
            // That is what keeps the small overlay from being parked off-screen.
            if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - Engine.instance.mouseposition.x) < 0.6f) {
                if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - Engine.instance.mouseposition.y) < 0.6f) {
                    crewHovered = true;
                }
            }
            
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0) {
                Color hitTint = Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.GetColor("_Hit");

                // The hover highlight applies only to team-0 members in GROUP 10 who are not
                // already the selected pirate.
                if (Engine.instance.OurShipDATA.Crew[i].STATS.GROUP == 10 && Engine.instance.selected_pirate!=i) {
                if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - Engine.instance.mouseposition.x) < 0.6f &&
                    Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - Engine.instance.mouseposition.y) < 0.6f) {

                    if (Simulation.instance.pause) {
                        Engine.instance.CharOverlay2.enabled = true;
                        Engine.instance.CharOverlay2.transform.position = new Vector3(Engine.instance.mouseposition.x, 
                                                                                      Engine.instance.mouseposition.y, -190) + new Vector3(4, -0.5f, 0);
                        Overlay overlay = Engine.instance.CharOverlay2.GetComponent<Overlay>();
                        overlay.Life.transform.localScale = new Vector3(Engine.instance.OurShipDATA.Crew[i].STATS.LIFE / Engine.instance.OurShipDATA.Crew[i].STATS.LIFE_MAX * 2.5f, overlay.Life.transform.localScale.y, overlay.Life.transform.localScale.z);
                        overlay.Nimi.text = Engine.instance.OurShipDATA.Crew[i].name;

                        Engine.instance.CharOverlay2.DrawUpdate();
                    }
                            // Holding the right button over the member while selected_pi is -1
                            // plays the sheet's tween in, selects them and fills the full card.
                            if (Input.GetMouseButton(1) && selected_pi == -1) {
                                Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
                                Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);

                                Engine.instance.selected_pirate = i;
                                Engine.instance.OurShipDATA.ShowFullCharCard(i);
                            }
                            // The tint rises by 0.05 per frame up to 0.4, so it takes 8 frames
                            // from 0. The continue then skips the fade-out step below.
                            hitTint.a += 0.05f;
                        if (hitTint.a > 0.4f) { hitTint.a = 0.4f; }
                        Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.SetColor("_Hit", hitTint);
                        continue;
                    }
                }

                // Every team-0 member not hovered this frame fades its tint by 0.05 per frame down
                // to 0.
                hitTint.a -= 0.05f;
                if (hitTint.a < 0) { hitTint.a = 0; }
                Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.SetColor("_Hit", hitTint);
            }
        }
        // With nobody hovered, the small overlay is moved far away to (1000, 1000, 1000) and
        // redrawn there.
        if (!crewHovered) {
            Engine.instance.CharOverlay2.transform.position = new Vector3(1000, 1000, 1000);
            Engine.instance.CharOverlay2.DrawUpdate();
        }
        // Click orders need no open island menu and a selected pirate. Otherwise the radial is
        // closed and the stamp cleared.
        if (!IslandGenerator.instance.menu && Engine.instance.selected_pirate != -1) {

            if ((Input.GetMouseButtonUp(0) && !Simulation.instance.pause && pressed == 0) || (Input.GetMouseButtonUp(1) && !Simulation.instance.pause && pressed == 0)) {
                pressed = Time.time;
            }

            if (Input.GetMouseButtonDown(0) && !Simulation.instance.pause) {
                if (Engine.instance.collidedobject.layer != 19 && Engine.instance.selected_pirate != -1) {

                    // A left click gives an order only when the radial is closed, meaning within
                    // 10 units of its parking point. Either way the radial ends up parked.
                    if (Vector3.Distance(Engine.instance.RadialOverlay.transform.position, new Vector3(10000, 10000, 10000)) < 10) {

                        PirataAction(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate], Engine.instance.selected_pirate, Engine.instance.mouseposition);
                    }
                    Engine.instance.RadialOverlay.transform.position = new Vector3(10000, 10000, 10000);
                }
                pressed = 0;
            } else if (Input.GetMouseButtonDown(1) && !Simulation.instance.pause) {

                // Right click toggles the radial. If it is parked (within 1 unit) and the clicked
                // object is not on layer 19, it opens beside the mouse with effect 17 and a scale
                // tween. If it is open, it is parked again.
                if (Vector3.Distance(Engine.instance.RadialOverlay.transform.position, new Vector3(10000, 10000, 10000)) < 1) {
                 
                    if (Engine.instance.collidedobject.layer != 19) {

                        Engine.instance.OtherEffect(Engine.instance.mouseposition + new Vector3(0, 0, -13), 17);
                        initial_radial = Engine.instance.mouseposition;
                        Engine.instance.RadialOverlay.GetComponent<RadialController>().CloseRadial();
                        Engine.instance.RadialOverlay.transform.position = Engine.instance.mouseposition + new Vector3(3.5f, 2.5f, -190);
                        Engine.instance.RadialOverlay.GetComponent<TweenScale>().Reset();
                        Engine.instance.RadialOverlay.GetComponent<TweenScale>().Play(true);
                    }

					pressed = 0;
                } else {
                    Engine.instance.RadialOverlay.transform.position = new Vector3(10000, 10000, 10000);
					pressed = 0;
				}
            }
        } else {
            Engine.instance.RadialOverlay.transform.position = new Vector3(10000, 10000, 10000);
					pressed = 0;
        }
    }

    /// <summary>
    /// Prepares the ship-item view. It pushes HITZONE to z -100, disables the main panel collider
    /// (UpdateWorldMapLogic re-enables it), puts the ship parent back at the origin with no
    /// rotation, and shows the "hull" category.
    /// </summary>
    public void ShipSystem () {
        Engine.instance.HITZONE.transform.position = new Vector3(Engine.instance.HITZONE.transform.position.x, Engine.instance.HITZONE.transform.position.y, -100);
        MAIN_PANEL.collider.enabled = false;
        Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;
        STATE.instance.SHIPITEMS_category = "hull";
        DisplayCategory();
    }

    /// <summary>
    /// Destroys the previous item tiles, then lays out tiles for ship items in category "tiles"
    /// whose tile matches STATE.SHIPITEMS_category. The grid is four columns wide with 2-unit
    /// spacing, so the sixth matching item (xpos 1, ypos 1) sits at (2, -2). Each tile is named by
    /// tile index, shows that sprite and is labelled with its amount.
    /// </summary>
    internal void DisplayCategory() {
        int xpos = 0;
        int ypos = 0;
        for (int i = 0; i < STATE.instance.ShipItemsList.Count; i++) {
            Destroy(STATE.instance.ShipItemsList[i]);
        }
        STATE.instance.ShipItemsList.Clear();

        for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++) {
            if (Engine.instance.OurShipDATA.ITEMS[i].category == "tiles" && Engine.instance.Tiles[Engine.instance.OurShipDATA.ITEMS[i].index].CATEGORY == STATE.instance.SHIPITEMS_category) {

                GameObject go = Instantiate(STATE.instance.SHIPITEM_PREFAB) as GameObject;
                go.transform.parent = STATE.instance.SHIPITEMPOINTER.transform;
                go.transform.localPosition = new Vector3(xpos * 2, -ypos * 2, 0);
                go.transform.localScale = new Vector3(14.28571f, 14.28571f, 14.28571f);
                go.transform.name = Engine.instance.OurShipDATA.ITEMS[i].index.ToString();
                STATE.instance.ShipItemsList.Add(go);
                UIButtonMessage[] buttons = go.GetComponentsInChildren<UIButtonMessage>();
                for (int p = 0; p < buttons.Length; p++) {
                    buttons[p].target = Engine.instance.gameObject;
                }

                go.GetComponentInChildren<AnimateTiledTexture>()._sprite = Engine.instance.OurShipDATA.ITEMS[i].index;
                go.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
                go.GetComponentInChildren<UILabel>().text = Engine.instance.OurShipDATA.ITEMS[i].amount.ToString();

                xpos++;
                if (xpos > 3) {
                    xpos = 0;
                    ypos++;
                }
            }
        }
    }

    /// <summary>
    /// Turns a left click into one order for the selected pirate, trying each in turn: target an
    /// enemy near the mouse, cross between ship and island, or walk to the nearest walkable point.
    /// A successful step returns. If every step fails, only ActivePauseText is destroyed.
    /// </summary>
    public void PirataAction(Pirate pi, int index, Vector3 pos) {
        Vector3 origpos = pos;

        // No orders are given while the story is writing or the fader is active or not fully
        // transparent; the radial is closed instead.
        if (!STATE.instance.story.writing && !STATE.instance.FaderTweener.enabled && STATE.instance.FaderTweener.alpha == 0) {
        } else {
            Engine.instance.RadialOverlay.transform.position = new Vector3(10000, 10000, 10000);
            return;
        }

        // Any team-2 member within 1.2 units of the mouse on both axes becomes the target.
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
            if (i != index && Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 2) {
                if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.x - Engine.instance.mouseposition.x) < 1.2f) {
                    if (Mathf.Abs(Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.y - Engine.instance.mouseposition.y) < 1.2f) {

                        Engine.instance.OtherEffect(origpos + new Vector3(0, 0, -3), 16);
                        // The path is cleared and the target's scale tween replayed only when the
                        // target changes, so repeated clicks on the same enemy change nothing.
                        if (pi.STATS.TARGET != Engine.instance.OurShipDATA.Crew[i]) {
                            pi.pathdelay = 0;
                            pi.path = null;
                            pi.STATS.TARGET = Engine.instance.OurShipDATA.Crew[i];
                            Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Reset();
                            Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.gameObject.GetComponent<TweenScale>().Play(true);
                        }

                        Destroy(ActivePauseText);
                        return;
                    }
                }
            }
        }

        RaycastHit hit = new RaycastHit();
        // Drops a ray onto the scene under the click and moves pos to the hit point. If nothing is
        // hit, hit.collider stays null and the walking step at the end is skipped.
        Physics.Raycast(pos + new Vector3(0, 1, 0), -Vector3.up, out hit, Mathf.Infinity);
        pos = hit.point + new Vector3(0, 0, 0);

        RaycastHit hit2 = new RaycastHit();
        // This branch handles a pirate standing over the village layer who clicks over the block
        // layer.
        if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), 
            -Vector3.up, out hit2, 200, (int)Engine.instance.villagelayermask)) {
            if (Physics.Raycast(origpos + new Vector3(0, 100, 0),
             -Vector3.up, out hit2, Mathf.Infinity, (int)Engine.instance.blocklayermask)) {

                Vector3 end = Engine.instance.OurShipDATA.ShipEnd();
                if (end != Vector3.zero) {
                    Vector3 islandCenter = Engine.instance.OurShipDATA.IslandCenter();
                    if (islandCenter != Vector3.zero) {

                        // Tries IslandCenter(i / 50) for i from 0 to 14, so parameters 0 to 0.28,
                        // and sends the pirate to the first point CanTravelTo accepts.
                        for (int i = 0; i < 15; i++) {

                            end = Engine.instance.OurShipDATA.IslandCenter(0 + i / 50f);
                            if (Engine.instance.OurShipDATA.CanTravelTo(
                                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position, end)) {
                                Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GOTO(end);
                                Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].goingto = end;

                                Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GRAPPLESHOOTLOCATION = end;
                                // GrappleToIsland is set 60 seconds ahead and pathdelay 6 seconds
                                // ahead, both from the current Time.time.
                                Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = (Time.time+60);
                                Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].pathdelay = (Time.time + 6);
                                Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].block_randompath = true;
                                Engine.instance.OtherEffect(origpos + new Vector3(0, 0, -3), 15);

                                // Leaving releases the pirate's preferred ship item, clearing both
                                // its INUSEBY and the pirate's link to it.
                                if (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM != -1){
                                    Engine.instance.OurShipDATA.ShipItems[Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM].INUSEBY = -1;
                                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM = -1;
                                }
                                break;
                            }
                        }


                    }
                    // Returns whenever ShipEnd is nonzero, even if no candidate was reachable.
                    // With a zero ShipEnd the click falls through to the walking step.
                    return;
                }
            }
        }
        else if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0),
             -Vector3.up, out hit2, 200, (int)Engine.instance.blocklayermask)) {
            if (Physics.Raycast(origpos + new Vector3(0, 100, 0),
             -Vector3.up, out hit2, Mathf.Infinity, (int)Engine.instance.villagelayermask)) {

                Vector3 islandCenter = Engine.instance.OurShipDATA.IslandCenter();
                if (islandCenter != Vector3.zero) {

                            for (int i = 0; i < 15; i++) {

                                // Candidates run ShipCenter(1) down to ShipCenter(0.72), and the
                                // first reachable one is used.
                                Vector3 shipPoint = Engine.instance.OurShipDATA.ShipCenter(1- i / 50f);

                                if (Engine.instance.OurShipDATA.CanTravelTo(
                                        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position, shipPoint)) {
                                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GOTO(shipPoint);
                                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].goingto = shipPoint;

                                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GRAPPLESHOOTLOCATION = shipPoint;
                                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = (Time.time + 60);
                                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].pathdelay = (Time.time + 6);

                                    Engine.instance.OtherEffect(origpos + new Vector3(0, 0, -3), 15);
                                  
                                    if (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM != -1) {
                                        Engine.instance.OurShipDATA.ShipItems[Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM].INUSEBY = -1;
                                        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM = -1;
                                    }
                                    break;
                                }
                            }
                        
                    // Returns only when IslandCenter is nonzero; otherwise the walking step below
                    // still runs.
                    return;
                }
            }
        }
        
        if (hit.collider != null) {
            // Probes vertical offsets i / 4 from -1.25 to 1.0 in 0.25 steps and walks to the first
            // whose nearest A* node is walkable. A pirate taking damage is never moved here.
            for (int i = -5; i < 5; i++) {
                if (AstarPath.active.GetNearest(pos + new Vector3(0, i / 4.0f, 0)).node.walkable && !pi.STATS.TakingDamage) {

                    Engine.instance.OtherEffect(origpos + new Vector3(0, 0, -3), 15);
                    pi.block_randompath = true;
                    pi.path = null;
                    pi.STATS.TARGET = null;
                    pi.GOTO(pos + new Vector3(0, i / 4.0f, 0));

                    // The end-of-move marker is placed at the mouse, 30 units back on z, with both
                    // trails tinted blue while keeping their alpha.
                    GameObject trailEnd = Instantiate(ActionTrailEnd) as GameObject;
                    trailEnd.transform.position = Engine.instance.mouseposition - new Vector3(0, 0, 30);
                    TrailEnd TE = trailEnd.GetComponent<TrailEnd>();
                    TE.Trail1.material.SetColor("_TintColor", new Color(0, 0, 1.0f, TE.Trail1.material.GetColor("_TintColor").a));
                    TE.Trail2.material.SetColor("_TintColor", new Color(0, 0, 1.0f, TE.Trail2.material.GetColor("_TintColor").a));

                    Destroy(ActivePauseText);
                    if (Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM != -1) {
                        Engine.instance.OurShipDATA.ShipItems[Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM].INUSEBY = -1;
                        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.PREFFERED_SHIPITEM = -1;
                    }
                    return;
                }
            }
        }

        Destroy(ActivePauseText);
    }

    /// <summary>
    /// Recreates the travel marker at the route's first point, shifted by the drag offset and
    /// parented to POINT2, then restarts the ping-pong from index 0 going forward. It does nothing
    /// without a route or when both sail coordinates are zero.
    /// </summary>
    void ResetTrail() {

        if (path_destionation == null || (Simulation.instance.SAIL_x == 0 && Simulation.instance.SAIL_y == 0)) { 
            return; 
        }

        if (insTravelPoint != null) { 
            Destroy(insTravelPoint.gameObject);
        }

        Debug.Log("try");
        insTravelPoint = (Instantiate(TravelPoint.gameObject) as GameObject).GetComponent<TrailRenderer>();
        insTravelPoint.transform.position = path_destionation.vectorPath[0]
                                            + (mapbackinstance.transform.localPosition - corepo) 
                                            + new Vector3(0, 0, 0);
        insTravelPoint.transform.parent = POINT2.transform;
      
        currentWaypoint = 0;
        forward = true;
    }

    /// <summary>
    /// Handles finished Seeker requests. Failed paths leave SAIL_PATH and the previous route
    /// untouched.
    /// </summary>
    public void OnPathComplete(Pathfinding.Path p) {


        Debug.Log(p.vectorPath.Count);
        if (!p.error) {
            Simulation.instance.SAIL_PATH.Clear();
            path_destionation = p;
            ResetTrail();
            // A voyage already under way has SAILING set back to 1 when the new path has more than
            // two nodes.
            if (Simulation.instance.SAILING > 0 && path_destionation.path.Count > 2) {
                Simulation.instance.SAILING = 1;
            }

            // Each route point, shifted by the drag offset, is named after the first sea point
            // within 0.1 units in x and y. Failing that, it takes the name of the first island or
            // ship marker within 0.1. Points that match neither add nothing, so SAIL_PATH can be
            // shorter than vectorPath.
            for (int i = 0; i < path_destionation.vectorPath.Count; i++) {
                bool found = false;
                Vector3 point = path_destionation.vectorPath[i]
                                            + (mapbackinstance.transform.localPosition - corepo)
                                            + new Vector3(0, 0, 0);
                for(int j =0;j < MapLocationsPoints.Count;j++){
                    // The marker's own z is copied into the compared point, so only x and y count
                    // toward the 0.1 distance.
                    if (Vector3.Distance(MapLocationsPoints[j].transform.position, new Vector3(point.x, point.y, MapLocationsPoints[j].transform.position.z)) <= 0.1f) {
                    found = true;
                    Simulation.instance.SAIL_PATH.Add(MapLocationsPoints[j].name);
                    break;
                    }
                }
                if (!found) {
                for(int j =0;j < MapLocations.Count;j++){
                    if (Vector3.Distance(MapLocations[j].transform.position, new Vector3(point.x, point.y, MapLocations[j].transform.position.z)) <= 0.1f) {
                    Simulation.instance.SAIL_PATH.Add(MapLocations[j].name);
                    break;
                    }
                }
                }
            }
            Debug.Log("Total Sail Path: " + Simulation.instance.SAIL_PATH.Count);
        }
    }

    /// <summary>
    /// Runs every paused frame on the world map. It animates the route and its trail dots, starts a
    /// new route when a hovered marker is clicked, keeps the destination marker, drags the map, and
    /// scans for the hovered marker.
    /// </summary>
    public void UpdateWorldMapLogic () {

        Delayer();

        if (insTravelPoint != null && path_destionation != null) {

            // The "MAP.SAIL" tween plays forward only when not sailing and no ship encounter is
            // active; otherwise it plays in reverse.
            if (Simulation.instance.SAILING == 0 && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1) {
                TweenPosition TP = GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>();
                TP.Play(true);
            }
            else
            {
                TweenPosition TP = GameObject.Find("MAP.SAIL").GetComponent<TweenPosition>();
                TP.Play(false);
            }

            // The marker moves 20% of the way to its current waypoint each frame, drawn 0.25 units
            // in front on z.
            insTravelPoint.transform.position = Vector3.Lerp(insTravelPoint.transform.position, path_destionation.vectorPath[currentWaypoint]
                                            + (mapbackinstance.transform.localPosition - corepo)
                                            + new Vector3(0, 0, -0.25f), 0.2f);

            // A new dot is dropped at least every 300,000 ticks (0.03 s) and named with its
            // timestamp.
            if (lastTrailDotTime + 300000 < DateTime.Now.ToBinary()) {
                lastTrailDotTime = DateTime.Now.ToBinary();
                GameObject dot = Instantiate(TravelDot, insTravelPoint.transform.position + new Vector3(0, 0, -0.9f), Quaternion.identity) as GameObject;
                dot.name = lastTrailDotTime.ToString(); 
                objs.Add(dot);
            }

            for(int i =0;i < objs.Count;i++){
                // Each frame a dot's "_Alpa" moves 6% of the way toward 0.
                objs[i].renderer.material.SetFloat("_Alpa",Mathf.Lerp(objs[i].renderer.material.GetFloat("_Alpa"),0,0.06f));

                // A dot is destroyed once its name's timestamp is more than 30,000,000 ticks (3 s)
                // old.
                if (long.Parse(objs[i].name) + 30000000 < DateTime.Now.ToBinary()) {
                    Destroy(objs[i]);
                    objs.RemoveAt(i);
                }
            
            }

            

            // Every 1,200,000 ticks (0.12 s) the waypoint steps in a ping-pong that holds each end
            // for one step. With 3 points the index goes 0, 1, 2, 2 (direction flips), 1, 0, 0
            // (flips back), 1, and so on.
            if (lastWaypointStepTime + 1200000 < DateTime.Now.ToBinary()) {
                lastWaypointStepTime = DateTime.Now.ToBinary();
                    if (currentWaypoint < path_destionation.vectorPath.Count && forward) { 
                        if (currentWaypoint+1 == path_destionation.vectorPath.Count) {
                            forward = false;
                        } else {
                            currentWaypoint++;
                        }
                    } else if (currentWaypoint-1 == -1) {
                        forward = true;
                    } else {
                        currentWaypoint--;
                    }
                }
                
           
        }

        // Needs the left button held over a hovered marker, plus one of three things: no sail
        // target yet, not sailing, or a nonzero IslandGenerator.index. It runs on every frame the
        // button stays down.
        if (Input.GetMouseButton(0) && map_id >= 0 && Simulation.instance.SAIL_x <= 0  && Simulation.instance.SAIL_y <= 0 
            || (Input.GetMouseButton(0) && map_id >= 0 && Simulation.instance.SAILING ==0) || (Input.GetMouseButton(0) && map_id >= 0 && IslandGenerator.instance.index!=0)) {
            // map_id above 10000 marks a ship, which is targeted at the enc_x and enc_y parsed
            // while hovering.
            if (map_id > 10000) {
                string[] pdata = new string[] { enc_x.ToString(), enc_y.ToString() };
                Simulation.instance.SAIL_x = float.Parse(pdata[0]);
                Simulation.instance.SAIL_y = float.Parse(pdata[1]);
                TravelPoint.time = 0;
                path_destionation = null;
                Seeker seeker = GetComponent<Seeker>();

                seeker.StartPath(POINT2.transform.position
                    + new Vector3(Simulation.instance.X * 0.00777f - 0.08348244f, -Simulation.instance.Y * 0.00777f + 0.084683f, -1f)
                    - (mapbackinstance.transform.localPosition - corepo),
                    POINT2.transform.position + new Vector3(float.Parse(pdata[0]) * 0.00777f - 0.08348244f, -float.Parse(pdata[1]) * 0.00777f + 0.084683f, -1f)
                        - (mapbackinstance.transform.localPosition - corepo), OnPathComplete);
                    
            } else {


                // For an island, the row's "x_y" field becomes the target, unless it is the
                // current position.
                string[] pdata = IslandGenerator.instance.RawIslandData[map_id][1].Split('_');
                if (float.Parse(pdata[0]) != Simulation.instance.X || float.Parse(pdata[1]) != Simulation.instance.Y) {
                    Simulation.instance.SAIL_x = float.Parse(pdata[0]);
                    Simulation.instance.SAIL_y = float.Parse(pdata[1]);
                    TravelPoint.time = 0;
                    path_destionation = null;
                    Seeker seeker = GetComponent<Seeker>();

                    seeker.StartPath(POINT2.transform.position
                        + new Vector3(Simulation.instance.X * 0.00777f - 0.08348244f, -Simulation.instance.Y * 0.00777f + 0.084683f, -1f)
                        - (mapbackinstance.transform.localPosition - corepo),
                        POINT2.transform.position + new Vector3(float.Parse(pdata[0]) * 0.00777f - 0.08348244f, -float.Parse(pdata[1]) * 0.00777f + 0.084683f, -1f)
                            - (mapbackinstance.transform.localPosition - corepo), OnPathComplete);
                }
            }
        }

        // The destination marker uses sprite 5 at z -3 so it draws above the other markers.
        if (Simulation.instance.SAIL_x > 0 && Simulation.instance.SAIL_y > 0) {
            if (instanceDestination == null) {
                instanceDestination = Instantiate(WorldMapTiles[0]) as GameObject;
            }
            instanceDestination.transform.parent = POINT2.transform;
            instanceDestination.transform.localScale = new Vector3(0.07f, 0.07f, 0.07f);
            instanceDestination.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetFloat("_Loc", locc);
            instanceDestination.GetComponentInChildren<AnimateTiledTexture>()._sprite = 5;
            instanceDestination.GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
            instanceDestination.transform.localPosition = new Vector3(Simulation.instance.SAIL_x * 0.00777f - 0.08348244f, -Simulation.instance.SAIL_y * 0.00777f + 0.084683f, -3f);

        } else if (instanceDestination != null) {
            Destroy(instanceDestination);
            instanceDestination = null;
            path_destionation = null;
        }
        // Re-enables the panel collider that ShipSystem turns off, so the map raycast below can
        // hit it.
        MAIN_PANEL.collider.enabled = true;
        Ray ray = Engine.instance.NGUICamera.camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Dragging moves POINT2 and the background by the same hit-point difference, keeping
        // markers on the terrain. ResetTrail then redraws the route at the new offset.
        if (Physics.Raycast(ray, out hit, 1000f)) {
            if (hit.collider.gameObject.tag == "world_map") {
                if (Input.GetMouseButton(0)) {
                    if (dragStarted == false) {
                        lastHitPoint = hit.point;
                        dragStarted= true;
                    }

                    if (offMap == false) {
                        POINT2.transform.localPosition += new Vector3(hit.point.x - lastHitPoint.x, hit.point.y - lastHitPoint.y, 0);
                        mapbackinstance.transform.localPosition += new Vector3(hit.point.x - lastHitPoint.x, hit.point.y - lastHitPoint.y, 0);
                        ResetTrail();
                    }
                    // offMap is set whenever the ray misses the map. It stops the first frame
                    // back on the map from applying a jump based on a stale lastHitPoint.
                    offMap = false;
                    lastHitPoint = hit.point;
                } else {
                    dragStarted = false;
                }

            } else {
                // When the ray hits something other than the map, a held button still applies one
                // last delta if the previous frame was on the map, then offMap stops further
                // moves.
                if (Input.GetMouseButton(0)) {
                if (!offMap) { 
                    POINT2.transform.localPosition += new Vector3(hit.point.x - lastHitPoint.x, hit.point.y - lastHitPoint.y, 0);
                    mapbackinstance.transform.localPosition += new Vector3(hit.point.x - lastHitPoint.x, hit.point.y - lastHitPoint.y, 0);
                    ResetTrail();
                }
                }
                offMap = true;
                lastHitPoint = hit.point;
            }
        } else {
            offMap = true;
        }

        bool locationHovered = false;
        // Hover is checked every third call, when hoverCheckCounter passes 2, to reduce the
        // per-frame scan over all map locations.
        hoverCheckCounter += 1;
        if (hoverCheckCounter > 2) {
            hoverCheckCounter = 0;
            for (int i = 0; i < MapLocations.Count; i++) {
                if (Mathf.Abs(MapLocations[i].transform.position.x - hit.point.x) < 0.03f) {
                    // Islands shrunk to 0.007 for being out of range are skipped, so only visible
                    // markers can be hovered.
                    if (Mathf.Abs(MapLocations[i].transform.position.y - hit.point.y) < 0.03f && MapLocations[i].transform.localScale !=  new Vector3(0.007f, 0.007f, 0.05f)) {
                        locationHovered = true;
                        float labelOffsetX = 0.04f;
                        // On the right half of the screen the label is shifted 0.46 units left so
                        // it stays on screen.
                        if (Screen.width / 2 < Input.mousePosition.x) {
                            labelOffsetX = -0.46f;
                        }
                        if (Screen.height / 2 > Input.mousePosition.y) {
                        }

                        Engine.instance.MapOverlay.transform.position = MapLocations[i].transform.position + new Vector3(labelOffsetX, -0.01f, -2);

                        // Ship marker names hold "DANGER". Splitting on '_' gives the coordinates
                        // and the label, and map_id becomes 10000 plus the index.
                        if (MapLocations[i].name.Contains("DANGER")) {
                            string[] pdata = MapLocations[i].name.Split('_');
                            enc_x = int.Parse(pdata[0]);
                            enc_y = int.Parse(pdata[1]);
                            map_id = 10000 + i;
                            Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = string.Empty +pdata[2]+ string.Empty;
                        } else {
                            Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text = "[FFFF66]LOCATION[-]\n" + IslandGenerator.instance.RawIslandData[i][0];
                            map_id = i;
                        }
                        continue;
                    }
                } 
                // Runs for each non-matching entry scanned before a hover is found. Once a marker
                // is hovered, later entries leave the overlay and map_id alone.
                if (!locationHovered) {
                    Engine.instance.MapOverlay.transform.position = new Vector3(1000, 1000, 1000);
                    map_id = -1;
                }
            }

            Engine.instance.MapOverlay.DrawUpdate();
        }
    }

    /// <summary>
    /// Fills the map overlay's icons from island row index. Rows with more than 9 fields use field
    /// 6; shorter rows show question marks on every icon.
    /// </summary>
    public void SetMapIcons(int index) {
        Overlay overlay = Engine.instance.MapOverlay.GetComponent<Overlay>();
        if (IslandGenerator.instance.RawIslandData[index].size > 9) {
            for (int i = 0; i < overlay.Icons.Count; i++) {
                overlay.Icons[i].spriteName = "map_empty";
            }
            // "empty," entries are dropped and the rest split on commas, so "empty,a,b" becomes
            // "map_a" and "map_b". Names beyond the overlay's icon count are ignored.
            string[] iconNames = IslandGenerator.instance.RawIslandData[index][6].Replace("empty,", string.Empty).Split(',');
            for (int i = 0; i < iconNames.Length; i++) {

                if (overlay.Icons.Count > i && iconNames[i] != string.Empty) {
                    overlay.Icons[i].spriteName = "map_" + iconNames[i];
                }

            }
        } else {
            for (int i = 0; i < overlay.Icons.Count; i++) {
                overlay.Icons[i].spriteName = "question_mark";
            }
        }

    }

    /// <summary>
    /// Destroys every object under POINT that carries a TrailRenderer, including ones deeper in the
    /// hierarchy.
    /// </summary>
    public void ClearTrailsOnly() {
        TrailRenderer[] trails = POINT.GetComponentsInChildren<TrailRenderer>();
        for (int i = 0; i < trails.Length; i++) {

            Destroy(trails[i].gameObject);
        }


    }
    /// <summary>
    /// Destroys all children of POINT and POINT2. Unity's Destroy takes effect at the end of the
    /// frame, so the child count stays stable while this loop runs. It then recentres POINT2 and
    /// clears the crew tint and selection.
    /// </summary>
    public void ClearPoint() {
        for (int i = 0; i < POINT.transform.GetChildCount(); i++) {

            Destroy(POINT.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < POINT2.transform.GetChildCount(); i++) {

            Destroy(POINT2.transform.GetChild(i).gameObject);
        }
        POINT2.transform.localPosition = new Vector3(0, 0, 0);

        ClearPirateColor();
    }
    /// <summary>
    /// Resets selected_pi and sets the "_Hit" tint alpha of every team-0 member to 0.
    /// </summary>
    public void ClearPirateColor() {
        selected_pi = -1;
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0) {
                Color hitTint = Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.GetColor("_Hit");
                hitTint.a = 0;
                Engine.instance.OurShipDATA.Crew[i].SPRITE_SLICE.renderer.material.SetColor("_Hit", hitTint);
            }
        }
    }
}
