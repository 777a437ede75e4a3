/*
 * Runs the title menu and the life of a save slot: it plays the intro camera blink, starts new
 * games, generates a new world's islands and map ships, and writes and reads the slot's plain-text
 * save file. SaveGame builds eight sections, each ending in '@', made of records that end in '='
 * with '/' between fields. SaveFinal puts a header of newline-separated lines and a
 * "[game_data_begin]" marker in front and writes "<SLOT>.save". The Loading coroutine reads the
 * sections back in the same order and then switches the UI from menu anchors to in-game anchors.
 * SaveNewGame empties the slot and loads it, so defaults stay in place, then builds the world,
 * adds the captain and saves. Shared state lives on the static instance and on the Engine,
 * Simulation and IslandGenerator singletons.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Scene singleton for menu, save and load flow. Other scripts reach its lists and fields through
/// the static instance, which Start assigns.
/// </summary>
public class STATE : MonoBehaviour
{
    // BASIC
    internal int tutorial_stage = 0;
    internal bool tutorial = false;
    internal string captain_name;
    internal string world_name;
    /// <summary>
    /// Seconds played in earlier sessions, read from the save header. SaveFinal adds the current
    /// session's time to it, so the value kept in memory does not grow while the game runs.
    /// </summary>
    internal float played_time;
    /// <summary>
    /// Value of Time.time when the current session began. It is set after a load finishes and again
    /// just before a new game's first save, so SaveFinal counts only time spent in play.
    /// </summary>
    internal float this_session_played_time;

    public UILabel ui_captainname;
    public UILabel ui_worldname;
    public UILabel ui_golddisplay;

    public TweenScale COMMANDS;
    /// <summary>
    /// Delay kept for showing the COMMANDS tween.
    /// </summary>
    internal float commandsshowdelay;

    public StoryWriter story;

    public UITweener LogoTween;
    public TweenAlpha FaderTweener;
    public TweenAlpha FaderTweener2;

    // STATES
    public TweenPosition Seperator1;
    public TweenPosition Seperator2;
    public TweenPosition Seperator3;
    public TweenPosition ShipSystem;
    public TweenPosition MeleeEquip;
    
    // SHIPSYSTEM
    internal string SHIPITEMS_category;
    /// <summary>
    /// Pieces of world description text. SaveFinal joins them with a '_' after each piece, and
    /// Loading splits on '_' and drops empty pieces. A piece that contains '_' therefore comes back
    /// as several pieces.
    /// </summary>
    public List<string> WorldDescription = new List<string>();
    public GameObject SHIPITEMPOINTER;
    public GameObject SHIPITEM_PREFAB;
    /// <summary>
    /// Instantiated ship item objects kept for the ship system list.
    /// </summary>
    internal List<GameObject> ShipItemsList = new List<GameObject>();

    // ANCHORS
    public List<GameObject> MenuAnchors = new List<GameObject>();
    public List<GameObject> InGameAnchors = new List<GameObject>();
    public List<GameObject> StoryAnchors = new List<GameObject>();

    // SEA POINTS
    internal BetterList<Vector2> SeaPoints = new BetterList<Vector2>();
    /// <summary>
    /// Map ships, each with a location, a difficulty and a crew name. GenerateIslandSkeletons gives
    /// some of them a difficulty of 1000 plus an index into Engine.instance.Equips.Boss.
    /// </summary>
    internal BetterList<MapShip> SHIPS = new BetterList<MapShip>();

    /// <summary>
    /// Assigned in Start, so it is null until this component's Start has run. Code that runs in
    /// another object's Awake cannot rely on it.
    /// </summary>
    public static STATE instance;

    /// <summary>
    /// True while the Loading coroutine runs. SaveNewGame polls it every 0.1 seconds to wait until
    /// the load has finished.
    /// </summary>
    private bool loading;

    public ParticleSystem MenuRain;

    // SLOT SELECTED
    internal int SLOT = 0;

    // Use this for initialization
    void Start()
    {
        // Starts the "adventure" clip for the menu. Loading stops it by the same name once the
        // game is loaded.
        SFX.instance.PlaySound2("adventure",true,Vector3.zero,2.6f/4f);
		
        // Assigned after the sound call, so the SFX singleton must already exist when this Start
        // runs.
        instance = this;
        // Starts the intro camera sequence right away.
        StartCoroutine(logodelay(0.0f));
    }

    /// <summary>
    /// Intro sequence of about one second. After 0.25 s both main cameras come on, then go off for
    /// 0.25 s and come back on, which gives a single black blink. After a final 0.25 s the second
    /// fader object is destroyed.
    /// </summary>
    IEnumerator logodelay(float waitTime)
    {
        // INITIALIZE APPEARANCE ANIMATION
        yield return new WaitForSeconds(0.25f);
        Engine.instance.MainCamera.enabled = true;
        Engine.instance.MainCamera.gameObject.SetActive(true);
        Engine.instance.MainCameraSail.enabled = true;
        Engine.instance.MainCameraSail.gameObject.SetActive(true);
        Debug.Log("Initialize Logo");

        // SOME BLACK IN-OUT
        yield return new WaitForSeconds(0.25f);
        Engine.instance.MainCamera.enabled = false;
        Engine.instance.MainCamera.gameObject.SetActive(false);
        Engine.instance.MainCameraSail.enabled = false;
        Engine.instance.MainCameraSail.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.25f);
        Engine.instance.MainCamera.enabled = true;
        Engine.instance.MainCamera.gameObject.SetActive(true);
        Engine.instance.MainCameraSail.enabled = true;
        Engine.instance.MainCameraSail.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.25f);

        // The second fader is destroyed, not hidden, and this coroutine runs only once, from
        // Start.
        Destroy(FaderTweener2.gameObject);
    }

    /// <summary>
    /// Plays back every separator panel and the ship system panel whose direction is Forward, then
    /// clears the pause menu's current menu name. Panels whose direction is already Reverse are
    /// left alone. MeleeEquip is not touched here.
    /// </summary>
    public void CloseSeperators()
    {
        if (Seperator1.direction == AnimationOrTween.Direction.Forward)
            Seperator1.Play(false);
        if (Seperator2.direction == AnimationOrTween.Direction.Forward)
            Seperator2.Play(false);
        if (Seperator3.direction == AnimationOrTween.Direction.Forward)
            Seperator3.Play(false);
        // Goes through the static instance instead of this. The two are the same object while this
        // component is the singleton.
        if (instance.ShipSystem.direction == AnimationOrTween.Direction.Forward)
            instance.ShipSystem.Play(false);

        // The empty name tells the pause menu that no submenu is open once the panels close.
        PauseMenu.instance.menu = "";
    }

    /// <summary>
    /// Writes the eight core sections in the fixed order Loading reads them by index. Every section
    /// gets a closing '@' even when it is empty, so an empty section still takes up its slot and
    /// later sections keep their positions. For example, one item with index 3, category "tiles"
    /// and amount 5 makes the first section "3/tiles/5=@". The header is added later by SaveFinal.
    /// </summary>
    public void SaveGame()
    {
        // The stopwatch only times the save for the log line at the end.
        System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
        clock.Start();

        Debug.Log("Save Game 0%"); 
        string _core = string.Empty;
        string _data_segment = string.Empty;

        // SHIP ITEMS
        _data_segment = string.Empty;
        // Each inventory item becomes "index/category/amount", matching the three fields Loading
        // reads. A category containing '/', '=' or '@' would break the record apart on load.
        for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
        {
            Item item = Engine.instance.OurShipDATA.ITEMS[i];
            // Starting with string.Empty makes the int join as text.
            _data_segment += string.Empty + item.index;
            _data_segment += "/" + item.category;
            _data_segment += "/" + item.amount;
            _data_segment += "=";
        }
        _core += _data_segment + "@";

        // WEAPON ITEMS
        _data_segment = string.Empty;
        // Each equip is written as twelve fields in the order Loading reads parsed[0] to
        // parsed[11]. WEAPON_NAME is field 5. If it contains a separator character, every field
        // after it moves.
        for (int i = 0; i < Engine.instance.Equips.ITEMS.Count; i++)
        {
            PirateEquip equip = Engine.instance.Equips.ITEMS[i];
            _data_segment += string.Empty + equip.DAMAGE;
            _data_segment += "/" + equip.DELAY;
            _data_segment += "/" + equip.DELAY_DAMAGE;
            _data_segment += "/" + equip.KNOK;
            _data_segment += "/" + equip.SKIN;
            _data_segment += "/" + equip.WEAPON_NAME;
            _data_segment += "/" + equip.RANGE;
            _data_segment += "/" + equip.PRICE;
            _data_segment += "/" + equip.passive;
            _data_segment += "/" + equip.upgradelevel;
            _data_segment += "/" + equip.ammo_max;
            _data_segment += "/" + equip.ammo;

            _data_segment += "=";
        }
        _core += _data_segment + "@";

        // PIRATE ITEMS
        _data_segment = string.Empty;
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            Pirate pi = Engine.instance.OurShipDATA.Crew[i];
            // A crew member is saved only if it is on team 0, or has a nonzero shackle position,
            // or its prefab is a direct child of the ship's transform. Crew that meet none of
            // these are left out of the file and are not restored on load.
            if (pi.STATS.TEAM == 0 || pi.STATS.shacklepos != Vector3.zero || pi.prefab.transform.parent  == Engine.instance.OurShipDATA.transform)
            {
                // GeneratePirateBlueprint gives the sixty-field record that LoadPirate reads back
                // by index.
                _data_segment += GeneratePirateBlueprint(pi, "/");
                _data_segment += "=";
            }
        }
        _core += _data_segment + "@";

        // RAW ISLAND DATA
        _data_segment = "";
        // Each outer entry is one island's list of strings. A record with no entries is only "=",
        // and Loading's split with RemoveEmptyEntries drops it, so an empty island is not
        // restored.
        for (int i = 0; i < IslandGenerator.instance.RawIslandData.size; i++)
        {
            for (int index = 0; index < IslandGenerator.instance.RawIslandData[i].size; index++)
            {
                // Every island entry is followed by '/', so each record ends in a trailing '/'. On
                // load, the empty piece after it is dropped; empty entries inside are kept.
                _data_segment += IslandGenerator.instance.RawIslandData[i][index] + "/";
            }
            _data_segment += "=";
        }
        _core += _data_segment + "@";

        // SHIP PARTS
        _data_segment = string.Empty;
        // One record per ship tile in the ShipItems array, in the fifteen-field layout
        // LoadPirateShipPart reads.
        for (int i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++)
        {
            _data_segment += GeneratePirateShipBlueprintPart(Engine.instance.OurShipDATA.ShipItems[i], "/");
            _data_segment += "=";
        }
        _core += _data_segment + "@";

        // SEAPOINTS
        _data_segment = string.Empty;
        for (int i = 0; i < SeaPoints.size; i++)
        {
            // For example, a sea point at (40, 12) is written as "40_12=". ConvertStringToV2
            // splits it back on '_'.
            _data_segment += string.Empty + SeaPoints[i].x + "_" + SeaPoints[i].y;
            _data_segment += "=";
        }
        _core += _data_segment + "@";

        // SAILPATHS
        _data_segment = string.Empty;
        for (int i = 0; i < Simulation.instance.SAIL_PATH.Count; i++)
        {
            // Sail path entries are stored unchanged. An entry that contains '=' or '@' would be
            // split into extra entries on load.
            _data_segment += Simulation.instance.SAIL_PATH[i];
            _data_segment += "=";
        }
        _core += _data_segment + "@";

        // SHIPS
        _data_segment = string.Empty;
        for (int i = 0; i < SHIPS.size; i++)
        {
            // Record layout is "x_y/difficulty/crew", for example "40_12/3/<crew name>=". Loading
            // splits with RemoveEmptyEntries, so an empty crew name would leave the record one
            // field short.
            _data_segment += string.Empty + SHIPS[i].location.x + "_" + SHIPS[i].location.y + "/" + SHIPS[i].dificulty + "/" + SHIPS[i].crew_name;
            _data_segment += "=";
        }
        _core += _data_segment + "@";

        // SaveFinal adds the header and the marker, then overwrites the slot file.
        SaveFinal(_core);

        clock.Stop();
        Debug.Log("Save Game 100% -> Elapsed time: "+clock.ElapsedMilliseconds+"ms");
    }

    /// <summary>
    /// Only starts the coroutine and returns before anything is loaded. Callers that need the
    /// result wait on the loading flag, as SaveNewGame does.
    /// </summary>
    public void LoadGame()
    {
        StartCoroutine(Loading());
    }

    /// <summary>
    /// Only sends an analytics event.
    /// </summary>
    public void Credits()
    {
        GA.API.Design.NewEvent("GAME:CORE:PAGE:CREDITS");

    }

    public void ContinueGame()
    {
        // PlayerPrefs.GetFloat returns 0 for a missing key, so the first continue on a slot stores
        // 1. The counter is kept separately for each slot under "<SLOT>S/continues".
        float continues = PlayerPrefs.GetFloat(SLOT + "S/" + "continues")+1;
        PlayerPrefs.SetFloat(SLOT + "S/" + "continues", continues);

        // The event ends with the running count, for example "GAME:CORE:CONTINUE:3".
        GA.API.Design.NewEvent("GAME:CORE:CONTINUE:"+continues);

        StartCoroutine(Loading());
    }

    /// <summary>
    /// Fades to black, clears the old island state, parses the slot file into the singletons, then
    /// switches from the menu UI to the game. It also serves new games: there the slot file is
    /// empty, the parse is skipped, and the defaults SaveNewGame set stay in place. The loading
    /// flag is true from the start until just before the spawn and camera pan at the end.
    /// </summary>
    System.Collections.IEnumerator Loading()
    {
        System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
        clock.Start();

        // Resetting gameover makes a later ReturnToMainMenuCourotine save the game rather than
        // empty the slot.
        Simulation.instance.gameover = 0;
        loading = true;

        // The logo tween is replayed only when the sprite's alpha is exactly 0 or exactly 1. A
        // logo caught partway through a tween is left as it is.
        if (LogoTween.GetComponent<UISprite>().alpha == 0)
        {
            LogoTween.enabled = true;
            LogoTween.Play(true);
        }
        else if (LogoTween.GetComponent<UISprite>().alpha == 1)
        {
            LogoTween.enabled = true;
            LogoTween.Play(true);
        }

        // The fader starts only when fully transparent. If its last target was 0.8 it now runs
        // from 0.8 to 1, otherwise it runs to 1 from its current from value. Reset rewinds it
        // before playing.
        if (FaderTweener.GetComponent<UISprite>().alpha == 0)
        {
            if (FaderTweener.to == 0.8f)
            {
                FaderTweener.from = 0.8f;
                FaderTweener.to = 1f;
            }
            else
            {
                FaderTweener.to = 1f;
            }

            FaderTweener.Reset();
            FaderTweener.Play(true);
        }

        // Waits for the fade to cover the screen before the scene is rebuilt.
        yield return new WaitForSeconds(1f);

        // The old island data and tiles are cleared before parsing, because the island section
        // below only adds to the existing lists.
        IslandGenerator.instance.CleanGameStateForNewGame();

        Debug.Log("Load Game 0%"); 

        // [HEADER]
        //
        // Captain Name
        // World Name
        // [MINUTE]_[HOUR]_[DAY]_[MONTH]_[YEAR]
        // played_time
        // Simulation.instance.SAIL_x
        // Simulation.instance.SAIL_y
        // Simulation.instance.SAILING
        // Simulation.instance.MINUTES_SAIL_CURRENT
        // Engine.instance.OurShipDATA.GOLD
        // Simulation.instance.X
        // Simulation.instance.Y
        // World Meta Data

        // [CORE DATA]
        //
        // SHIP ITEMS
        // WEAPON ITEMS
        // PIRATE ITEMS
        // RAW ISLAND DATA
        // SHIP PARTS
        // SEAPOINTS
        // SAILPATHS
        // SHIPS

        string[] RAW_SPLITTED = File.ReadAllText(string.Empty + SLOT + ".save").Split(new string[] { "[game_data_begin]" }, System.StringSplitOptions.RemoveEmptyEntries);
        // Splitting on the marker with RemoveEmptyEntries gives no pieces for an empty file, which
        // is how SaveNewGame and the game-over path write it, so the whole parse is skipped. A
        // file with content must hold both the header piece and the core piece after the marker.
        if (RAW_SPLITTED.Length > 0)
        {
            // SaveFinal writes twelve header lines, each ending in '\n', so indices 0 to 11 are
            // the values listed above and a trailing empty element follows them.
            string[] initial_values = RAW_SPLITTED[0].Split('\n');
            captain_name = initial_values[0];
            world_name = initial_values[1];
            // The date line is "minute_hour_day_month_year". A new game saves "0_7_1_1_1".
            string[] date = initial_values[2].Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            Simulation.instance.minute = int.Parse(date[0]);
            Simulation.instance.hour = int.Parse(date[1]);
            Simulation.instance.day = int.Parse(date[2]);
            Simulation.instance.month = int.Parse(date[3]);
            Simulation.instance.year = int.Parse(date[4]);
            // SaveFinal writes played time as an int, so int.Parse accepts it.
            played_time = int.Parse(initial_values[3]);
            // These are parsed as ints. X and Y come from whole pixel coordinates in
            // GenerateIslandSkeletons, so their text form has no fraction.
            Simulation.instance.SAIL_x = int.Parse(initial_values[4]);
            Simulation.instance.SAIL_y = int.Parse(initial_values[5]);
            Simulation.instance.SAILING = int.Parse(initial_values[6]);
            Simulation.instance.MINUTES_SAIL_CURRENT = int.Parse(initial_values[7]);
            Engine.instance.OurShipDATA.GOLD = int.Parse(initial_values[8]);
            Simulation.instance.X = int.Parse(initial_values[9]);
            Simulation.instance.Y = int.Parse(initial_values[10]);
            // World description pieces come back from the '_'-joined line. Empty pieces, including
            // the one after the final '_', are dropped.
            string[] meta = initial_values[11].Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < meta.Length; i++)
            {
                // Pieces are added to the existing list without clearing it first.
                instance.WorldDescription.Add(meta[i]);
            }
        
            // The core starts with the '\n' that follows the marker. The item section's Trim
            // removes it.
            string _data = RAW_SPLITTED[1];
            // SaveGame closes all eight sections with '@', so this split gives nine pieces and the
            // last is empty. The index checks below let a shorter core load the sections it does
            // have.
            string[] _categories = _data.Split('@');
            // Sets the map noise offset with the same expression SaveNewGame uses, applied here to
            // the saved world name.
            Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0f, 0f, (float)Mathf.Abs((NoiseManager.NameHash(world_name)) / 100000), 0f));

            if (_categories.Length > 0)
            {
                // Item records are split on '=' with empty pieces dropped. Each record needs at
                // least three '/' fields.
                string[] gamedata = _categories[0].Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < gamedata.Length; i++)
                {
                    // Trim removes the newline that starts the core, and any stray whitespace
                    // around a record.
                    gamedata[i] = gamedata[i].Trim();
                    if (gamedata[i].Length > 0)
                    {
                        string[] parsed = gamedata[i].Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                        Item item = new Item();
                        item.index = int.Parse(parsed[0]);
                        item.category = parsed[1];
                        item.amount = int.Parse(parsed[2]);
                        // Loaded items are added to whatever ITEMS already holds. The list is not
                        // cleared first.
                        Engine.instance.OurShipDATA.ITEMS.Add(item);
                    }
                }
            }

            if (_categories.Length > 1)
            {
                // Equip records shorter than two characters after trimming are skipped. The others
                // need all twelve fields, in SaveGame's order.
                string[] gamedata = _categories[1].Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < gamedata.Length; i++)
                {
                    gamedata[i] = gamedata[i].Trim();
                    if (gamedata[i].Length > 1)
                    {
                        // Logs each raw equip record as it is parsed.
                        Debug.Log(gamedata[i]);
                        string[] parsed = gamedata[i].Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                        PirateEquip equip = new PirateEquip();
                        // Numeric equip fields are parsed as float or int to match how each one
                        // was written.
                        equip.DAMAGE = float.Parse(parsed[0]);
                        equip.DELAY = float.Parse(parsed[1]);
                        equip.DELAY_DAMAGE = float.Parse(parsed[2]);
                        equip.KNOK = float.Parse(parsed[3]);
                        equip.SKIN = int.Parse(parsed[4]);
                        equip.WEAPON_NAME = parsed[5];
                        equip.RANGE = float.Parse(parsed[6]);
                        equip.PRICE = float.Parse(parsed[7]);
                        equip.passive = int.Parse(parsed[8]);
                        equip.upgradelevel = int.Parse(parsed[9]);
                        equip.ammo_max = int.Parse(parsed[10]);
                        equip.ammo = int.Parse(parsed[11]);
                        Engine.instance.Equips.ITEMS.Add(equip);
                    }
                }
            }

            if (_categories.Length > 2)
            {
                // Pirate records of two characters or more go to LoadPirate, which creates the
                // crew member on the ship.
                string[] gamedata = _categories[2].Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < gamedata.Length; i++)
                {
                    gamedata[i] = gamedata[i].Trim();
                    if (gamedata[i].Length > 1)
                    {
                        LoadPirate(gamedata[i], "/");
                    }
                }
            }

            if (_categories.Length > 3)
            {
                // Island records, one per island. This section follows an '@' directly, so it
                // needs no Trim.
                string[] gamedata = _categories[3].Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < gamedata.Length; i++)
                {
                    // One BetterList is added per island record before its entries are filled.
                    // last_island is the index of the list just added.
                    IslandGenerator.instance.RawIslandData.Add(new BetterList<string>());
                    // A plain split keeps empty entries, and the loop stops one piece early to
                    // skip the empty piece after the trailing '/'. For example, "a//b/" gives "a",
                    // "" and "b".
                    string[] parsed = gamedata[i].Split('/');
                    int last_island = IslandGenerator.instance.RawIslandData.size - 1;
                    for (int index = 0; index < parsed.Length - 1; index++)
                    {
                        IslandGenerator.instance.RawIslandData[last_island].Add(parsed[index]);
                    }
                }
                // Island memory is built only after every island list is restored. It uses the X
                // and Y read from the header.
                IslandGenerator.instance.GenerateIslandMemory((int)Simulation.instance.X, (int)Simulation.instance.Y);
            }

            if (_categories.Length > 4)
            {
                // Ship part records are passed on without trimming. LoadPirateShipPart returns
                // early on records with fewer than two fields.
                string[] gamedata = _categories[4].Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < gamedata.Length; i++)
                {
                    LoadPirateShipPart(gamedata[i], "/");
                }
            }

            if (_categories.Length > 5)
            {
                string[] gamedata = _categories[5].Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                // Sea points are cleared first, so a load replaces them. Items and equips are only
                // added to.
                SeaPoints.Clear();
                for (int i = 0; i < gamedata.Length; i++)
                {
                    // Each entry must be "x_y", or ConvertStringToV2 fails.
                    SeaPoints.Add(ConvertStringToV2(gamedata[i]));
                }
            }

            if (_categories.Length > 6)
            {
                
               string[] gamedata = _categories[6].Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
               // Sail paths are replaced, not added to.
               Simulation.instance.SAIL_PATH.Clear();
               for (int i = 0; i < gamedata.Length; i++)
               {
                   Simulation.instance.SAIL_PATH.Add(gamedata[i]);
               }
            
            }

            if (_categories.Length > 7)
            {
                // Map ships are replaced by the saved ones. Each record needs its location,
                // difficulty and crew name fields.
                SHIPS.Clear();
                string[] gamedata = _categories[7].Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < gamedata.Length; i++)
                {
                    string[] parsed = gamedata[i].Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                    MapShip newswarm = new MapShip();
                    newswarm.location = ConvertStringToV2(parsed[0]);
                    newswarm.dificulty = int.Parse(parsed[1]);
                    newswarm.crew_name = parsed[2];
                    SHIPS.Add(newswarm);
                }
            }
        }
        // A second wait, under the still-black fader, before the game UI appears.
        yield return new WaitForSeconds(1f);

        // Hides every menu anchor and shows every in-game anchor.
        for (int i = 0; i < MenuAnchors.Count; i++)
        {
            MenuAnchors[i].SetActive(false);
        }

        for (int i = 0; i < InGameAnchors.Count; i++)
        {
            InGameAnchors[i].SetActive(true);
        }

        
        // Toggle reverses each ship tween's direction and plays it, so every load flips the ship's
        // rotation and position tweens.
        Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
        Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();

        // Rescans the pathfinding graphs now that ship tiles and islands exist, so paths match the
        // loaded layout.
        AstarPath.active.Scan();

        // Turns off the grayscale and depth-of-field effects on the main camera for play.
        Camera.mainCamera.GetComponent<CC_Grayscale>().enabled = false;
        Camera.mainCamera.GetComponent<DepthOfField34>().enabled = false;

        // Session time counts from here, so time spent in menus and loading is not counted.
        this_session_played_time = Time.time;

        // Clears the menu flags so the simulation and island generator leave menu mode.
        Simulation.instance.menu = false;
        IslandGenerator.instance.menu = false;
        IslandGenerator.instance.showcaseStatus = false;

        // Stops the menu rain.
        MenuRain.Stop();

        // Stops the menu music that Start began.
        SFX.instance.StopClip("adventure");

        // Cleared before the spawn and camera pan. SaveNewGame resumes on its next 0.1 s poll.
        loading = false;

        clock.Stop();
        Debug.Log("Load Game 100% -> Elapsed time: "+clock.ElapsedMilliseconds+"ms");
        // SpawnNewDistant gets true only when SAILING is zero or below, and false while it is
        // above zero.
        if (Simulation.instance.SAILING > 0)
        {
            Wild.instance.SpawnNewDistant(false);
        }
        else
        {
            Wild.instance.SpawnNewDistant(true);
        }
        // Centres the camera on the captain, the crew member whose group is 10, if one exists.
        PanCamera();

        // With from set to 0, playing in reverse fades the screen back to transparent.
        FaderTweener.from = 0;
        FaderTweener.Play(false);
    }

    /// <summary>
    /// Serialises one pirate with the given separator between fields ('/' from SaveGame, '&' from
    /// IslandGenerator) and '_' inside vectors and colours.
    /// The field positions are fixed and LoadPirate reads them by index. Most stats are cast to
    /// int, so their fractions are lost.
    /// </summary>
    internal string GeneratePirateBlueprint(Pirate pi, string separator)
    {
        string dat = string.Empty;
        // Field 0 is the name, field 1 the prefab index and field 2 the world position as "x_y_z".
        // LoadPirate splits with RemoveEmptyEntries, so an empty name, ability or voice string
        // would move every later field down by one index.
        dat += pi.name + separator + pi.prefab_index + separator + pi.prefab.transform.position.x.ToString() + "_" + pi.prefab.transform.position.y.ToString() + "_" + pi.prefab.transform.position.z.ToString();
        dat += separator + pi.STATS.TEAM; 
        dat += separator + (int)pi.STATS.LIFE; 
        dat += separator + (int)pi.STATS.LIFE_MAX; 
        dat += separator + (int)pi.STATS.HUNGER; 
        dat += separator + (int)pi.STATS.HUNGER_MAX; 
        dat += separator + (int)pi.STATS.MORALE; 
        dat += separator + (int)pi.STATS.MORALE_MAX; 
        dat += separator + (int)pi.STATS.AGE; 
        dat += separator + (int)pi.STATS.SALARY; 
        dat += separator + (int)pi.STATS.STR; 
        dat += separator + (int)pi.STATS.VIT; 
        dat += separator + (int)pi.STATS.INT; 
        dat += separator + (int)pi.STATS.AGI; 
        dat += separator + (int)pi.STATS.DEX; 
        dat += separator + (int)pi.STATS.LUCK; 
        // Fields 18 and 19 are always written as 0, and LoadPirate skips them, which keeps fields
        // 20 to 59 at fixed indices.
        dat += separator + 0; 
        dat += separator + 0; 
        dat += separator + pi.STATS.EQUIP1; 
        dat += separator + pi.STATS.EQUIP2; 
        dat += separator + pi.STATS.ABILITY1; 
        dat += separator + pi.STATS.ABILITY2; 
        dat += separator + pi.STATS.FACE; 
        dat += separator + pi.STATS.HAIR; 
        dat += separator + pi.STATS.JACKET; 
        dat += separator + pi.STATS.SHIRT; 
        dat += separator + pi.STATS.ACC1; 
        dat += separator + pi.STATS.ACC2; 
        dat += separator + pi.STATS.GROUP;
        // Each colour is written as "r_g_b" without alpha. ConvertStringToColor restores alpha as
        // 1.
        dat += separator + pi.STATS.COLOR_FACE.r + "_" + pi.STATS.COLOR_FACE.g + "_" + pi.STATS.COLOR_FACE.b;
        dat += separator + pi.STATS.COLOR_HAIR.r + "_" + pi.STATS.COLOR_HAIR.g + "_" + pi.STATS.COLOR_HAIR.b;
        dat += separator + pi.STATS.COLOR_JACKET.r + "_" + pi.STATS.COLOR_JACKET.g + "_" + pi.STATS.COLOR_JACKET.b;
        dat += separator + pi.STATS.COLOR_SHIRT.r + "_" + pi.STATS.COLOR_SHIRT.g + "_" + pi.STATS.COLOR_SHIRT.b;
        dat += separator + pi.STATS.COLOR_ACC1.r + "_" + pi.STATS.COLOR_ACC1.g + "_" + pi.STATS.COLOR_ACC1.b;
        dat += separator + pi.STATS.COLOR_ACC2.r + "_" + pi.STATS.COLOR_ACC2.g + "_" + pi.STATS.COLOR_ACC2.b;
        dat += separator + pi.STATS.SIZE;
        dat += separator + pi.STATS.BOUNDTO.x + "_" + pi.STATS.BOUNDTO.y + "_" + pi.STATS.BOUNDTO.z;
        dat += separator + pi.STATS.BOUNDTO_RANGE; 
        dat += separator + pi.STATS.ANIMAL;
        dat += separator + (int)pi.STATS.BASE_STR; 
        dat += separator + (int)pi.STATS.BASE_VIT; 
        dat += separator + (int)pi.STATS.BASE_INT; 
        dat += separator + (int)pi.STATS.BASE_AGI; 
        dat += separator + (int)pi.STATS.BASE_DEX; 
        dat += separator + (int)pi.STATS.BASE_LUCK; 
        dat += separator + (int)pi.STATS.BASE_HP; 
        dat += separator + (int)pi.STATS.BASE_XP; 
        dat += separator + pi.STATS.KILLS; 
        dat += separator + (int)pi.STATS.XP; 
        dat += separator + pi.STATS.voice; 
        dat += separator + pi.STATS.voice_pitch; 
        dat += separator + pi.STATS.BASE_GROUP; 
        dat += separator + pi.STATS.crap; 
        dat += separator + pi.STATS.base_crap;
        // The shackle position is field 56. SaveGame also uses it when choosing which crew members
        // to save.
        dat += separator + pi.STATS.shacklepos.x.ToString() + "_" + pi.STATS.shacklepos.y.ToString() + "_" + pi.STATS.shacklepos.z;
        dat += separator + pi.STATS.AI; 
        dat += separator + pi.STATS.EQUIP3; 
        dat += separator + pi.STATS.AI_GRAPPLE;

        return dat;

    }

    /// <summary>
    /// Writes a ship tile as fifteen fields: the tile index, the original position, the euler
    /// angles and the world position (each "x_y_z"), then the stats from SLEEP_RECOVER to SHACKLED.
    /// LoadPirateShipPart reads the tile index, fields 2 and 3 for placement, and fields 4 to 14
    /// for the stats. Field 1 is not read back.
    /// </summary>
    internal string GeneratePirateShipBlueprintPart(ShipItemData ship_item, string separator)
    {
        string dat = string.Empty;
        dat += ship_item.TILE_INDEX;
        dat += separator + ship_item.ORIGINAL_POS.x.ToString() + "_" + ship_item.ORIGINAL_POS.y.ToString() + "_" + ship_item.ORIGINAL_POS.z.ToString();
        dat += separator + ship_item.transform.eulerAngles.x.ToString() + "_" + ship_item.transform.eulerAngles.y.ToString() + "_" + ship_item.transform.eulerAngles.z.ToString();
        dat += separator + ship_item.transform.position.x.ToString() + "_" + ship_item.transform.position.y.ToString() + "_" + ship_item.transform.position.z.ToString();
        dat += separator + ship_item.SLEEP_RECOVER;
        dat += separator + ship_item.HP;
        dat += separator + ship_item.MAXHP;
        dat += separator + ship_item.FOOD;
        dat += separator + ship_item.FOODMAX;
        dat += separator + ship_item.FOODSTOCK;
        dat += separator + ship_item.MAINTANANCED;
        dat += separator + ship_item.CANNONS;
        dat += separator + ship_item.CANNONS_MAX;
        dat += separator + ship_item.team;
        dat += separator + ship_item.SHACKLED;
        return dat;
    }

    /// <summary>
    /// Rebuilds one ship tile from a record made by GeneratePirateShipBlueprintPart. It places the
    /// tile at the saved world position snapped to the grid, sets its rotation from the saved y and
    /// z angles, and copies the eleven stat fields.
    /// </summary>
    internal void LoadPirateShipPart(string data, string separator)
    {
        // Only the first character of separator is used to split.
        string[] spliced_string = data.Split(new char[] { separator[0] }, System.StringSplitOptions.RemoveEmptyEntries);
        string Name = spliced_string[0];
        // A record with a single field, such as a tile index alone, is logged and skipped, and no
        // tile is built.
        if (spliced_string.Length < 2)
        {

            Debug.Log("LoadPirateShip Error: Name:" + Name);
            return;
        }

        // Placement starts from field 3, the saved world position. Its z is replaced by 0 on the
        // next line.
        Vector3 ORPOS = ConvertStringToV3(spliced_string[3]);
        Vector3 XORPOS = new Vector3(ORPOS.x, ORPOS.y, 0);

        // Rounds x and y to whole units. The z value is 0 plus the tile type's LAYER, so depth
        // comes from the tile type and not from the file. For example, position (3.4, -1.6, 7)
        // with LAYER 2 becomes (3, -2, 2).
        XORPOS.x = Mathf.Round(XORPOS.x / (float)1) * (float)1;
        XORPOS.y = Mathf.Round(XORPOS.y / (float)1) * (float)1;
        XORPOS.z = Mathf.Round(XORPOS.z / (float)1) * (float)1 + Engine.instance.Tiles[int.Parse(spliced_string[0])].LAYER;
        
        // The tile type index is field 0, the same value used for the LAYER lookup above.
        GameObject ship_tile = Engine.instance.ConstructTile(XORPOS, int.Parse(spliced_string[0]), false,false);
        Vector3 EP = ConvertStringToV3(spliced_string[2]);

        // Rotation is reset first, then set from the saved y and z angles with x forced to 0.
        ship_tile.transform.rotation = Quaternion.identity;
        ship_tile.transform.localRotation = Quaternion.identity;
        ship_tile.transform.eulerAngles = new Vector3(0f, EP.y, EP.z);

        ShipItemData sid = ship_tile.GetComponent<ShipItemData>();
        // ORIGINAL_POS is set to the snapped position, not to the saved field 1.
        sid.ORIGINAL_POS = XORPOS;
        sid.SLEEP_RECOVER = float.Parse(spliced_string[4]);
        sid.HP = float.Parse(spliced_string[5]);
        sid.MAXHP = float.Parse(spliced_string[6]);
        sid.FOOD = float.Parse(spliced_string[7]);
        sid.FOODMAX = float.Parse(spliced_string[8]);
        sid.FOODSTOCK = float.Parse(spliced_string[9]);
        sid.MAINTANANCED = int.Parse(spliced_string[10]);
        sid.CANNONS = int.Parse(spliced_string[11]);
        sid.CANNONS_MAX = int.Parse(spliced_string[12]);
        sid.team = int.Parse(spliced_string[13]);
        sid.SHACKLED = int.Parse(spliced_string[14]);
    }

    /// <summary>
    /// Creates a crew member from a sixty-field record made by GeneratePirateBlueprint, using the
    /// same indices. Stats saved as int casts are parsed with int.Parse, and size, range and voice
    /// pitch with float.Parse.
    /// </summary>
    internal void LoadPirate(string data, string separator)
    {
        string[] spliced_string = data.Split(new char[] { separator[0] }, System.StringSplitOptions.RemoveEmptyEntries);
        string Name = spliced_string[0];
        // Records with a single field are logged and skipped.
        if (spliced_string.Length < 2)
        {
            Debug.Log("LoadPirate Error: Name:" + Name);
            return;
        }
        int Model = int.Parse(spliced_string[1]);

        Vector3 Pos = ConvertStringToV3(spliced_string[2]);

        // The saved position is raised by 0.7 units on y before the pirate is created.
        Pos += new Vector3(0f, 0.7f, 0f);

        // Team field 3 is passed to AddCrew and then assigned to STATS again below.
        Pirate newPirate = Engine.instance.OurShipDATA.AddCrew(Name, Model, int.Parse(spliced_string[3]), Pos,false);
        newPirate.prefab_index = Model;
        newPirate.STATS.TEAM = int.Parse(spliced_string[3]); 
        newPirate.STATS.LIFE = int.Parse(spliced_string[4]); 
        newPirate.STATS.LIFE_MAX = int.Parse(spliced_string[5]); 
        newPirate.STATS.HUNGER = int.Parse(spliced_string[6]); 
        newPirate.STATS.HUNGER_MAX = int.Parse(spliced_string[7]); 
        newPirate.STATS.MORALE = int.Parse(spliced_string[8]); 
        newPirate.STATS.MORALE_MAX = int.Parse(spliced_string[9]); 
        newPirate.STATS.AGE = int.Parse(spliced_string[10]); 
        newPirate.STATS.SALARY = int.Parse(spliced_string[11]); 
        newPirate.STATS.STR = int.Parse(spliced_string[12]); 
        newPirate.STATS.VIT = int.Parse(spliced_string[13]); 
        newPirate.STATS.INT = int.Parse(spliced_string[14]); 
        newPirate.STATS.AGI = int.Parse(spliced_string[15]); 
        newPirate.STATS.DEX = int.Parse(spliced_string[16]); 
        newPirate.STATS.LUCK = int.Parse(spliced_string[17]);

        // Fields 18 and 19 hold the placeholder zeros and are skipped.
        newPirate.STATS.EQUIP1 = int.Parse(spliced_string[20]); 
        newPirate.STATS.EQUIP2 = int.Parse(spliced_string[21]); 
        // Ability values are kept as strings.
        newPirate.STATS.ABILITY1 = (spliced_string[22]); 
        newPirate.STATS.ABILITY2 = (spliced_string[23]); 
        newPirate.STATS.FACE = int.Parse(spliced_string[24]); 
        newPirate.STATS.HAIR = int.Parse(spliced_string[25]); 
        newPirate.STATS.JACKET = int.Parse(spliced_string[26]); 
        newPirate.STATS.SHIRT = int.Parse(spliced_string[27]); 
        newPirate.STATS.ACC1 = int.Parse(spliced_string[28]); 
        newPirate.STATS.ACC2 = int.Parse(spliced_string[29]); 
        newPirate.STATS.GROUP = int.Parse(spliced_string[30]); 
        newPirate.STATS.COLOR_FACE = ConvertStringToColor(spliced_string[31]);
        newPirate.STATS.COLOR_HAIR = ConvertStringToColor(spliced_string[32]);
        newPirate.STATS.COLOR_JACKET = ConvertStringToColor(spliced_string[33]);
        newPirate.STATS.COLOR_SHIRT = ConvertStringToColor(spliced_string[34]);
        newPirate.STATS.COLOR_ACC1 = ConvertStringToColor(spliced_string[35]);
        newPirate.STATS.COLOR_ACC2 = ConvertStringToColor(spliced_string[36]);
        newPirate.STATS.SIZE = float.Parse(spliced_string[37]); 
        newPirate.STATS.BOUNDTO = ConvertStringToV3(spliced_string[38]);
        newPirate.STATS.BOUNDTO_RANGE = float.Parse(spliced_string[39]); 
        newPirate.STATS.ANIMAL = int.Parse(spliced_string[40]); 
        newPirate.STATS.BASE_STR = int.Parse(spliced_string[41]); 
        newPirate.STATS.BASE_VIT = int.Parse(spliced_string[42]); 
        newPirate.STATS.BASE_INT = int.Parse(spliced_string[43]); 
        newPirate.STATS.BASE_AGI = int.Parse(spliced_string[44]); 
        newPirate.STATS.BASE_DEX = int.Parse(spliced_string[45]); 
        newPirate.STATS.BASE_LUCK = int.Parse(spliced_string[46]); 
        newPirate.STATS.BASE_HP = int.Parse(spliced_string[47]); 
        newPirate.STATS.BASE_XP = int.Parse(spliced_string[48]); 
        newPirate.STATS.KILLS = int.Parse(spliced_string[49]); 
        newPirate.STATS.XP = int.Parse(spliced_string[50]); 
        newPirate.STATS.voice = spliced_string[51]; 
        newPirate.STATS.voice_pitch = float.Parse(spliced_string[52]);

        // Init runs after fields 3 to 52 are set but before fields 53 to 59. Init sees BASE_GROUP,
        // crap, shacklepos, AI, EQUIP3 and AI_GRAPPLE as AddCrew left them, and the saved values
        // then overwrite them. Moving Init would change which values it sees.
        newPirate.Init();

        newPirate.STATS.BASE_GROUP = int.Parse(spliced_string[53]); 
        newPirate.STATS.crap = int.Parse(spliced_string[54]); 
        newPirate.STATS.base_crap = int.Parse(spliced_string[55]);
        newPirate.STATS.shacklepos = ConvertStringToV3(spliced_string[56]);
        newPirate.STATS.AI = int.Parse(spliced_string[57]); 
        newPirate.STATS.EQUIP3 = int.Parse(spliced_string[58]);
        newPirate.STATS.AI_GRAPPLE = int.Parse(spliced_string[59]);
        // Appearance is refreshed from the restored stats, then the group is applied from field
        // 30.
        Engine.instance.OurShipDATA.RandomizeLook(newPirate, newPirate.prefab_index, false);
        newPirate.SetGroup(int.Parse(spliced_string[30]));
    }

    /// <summary>
    /// Parses "x_y_z", for example "1.5_0_-2" into (1.5, 0, -2). Because the separator is '_',
    /// minus signs survive. Fewer than three parts cause a failure.
    /// </summary>
    internal Vector3 ConvertStringToV3(string dat)
    {
        string[] parsed = dat.Split('_');
        return new Vector3(float.Parse(parsed[0]), float.Parse(parsed[1]), float.Parse(parsed[2]));
    }

    /// <summary>
    /// Parses "x_y" the same way for map points.
    /// </summary>
    internal Vector2 ConvertStringToV2(string dat)
    {
        string[] parsed = dat.Split('_');
        return new Vector2(float.Parse(parsed[0]), float.Parse(parsed[1]));
    }

    /// <summary>
    /// Parses "r_g_b" and sets alpha to 1, since alpha is never saved.
    /// </summary>
    internal Color ConvertStringToColor(string dat)
    {
        string[] parsed = dat.Split('_');
        return new Color(float.Parse(parsed[0]), float.Parse(parsed[1]), float.Parse(parsed[2]),1);
    }

    /// <summary>
    /// Takes the world and captain names from the UI labels with newlines removed. They go into the
    /// save header, where each value must stay on one line. It then toggles the logo and story
    /// panels and starts the story coroutine.
    /// </summary>
    public void StartNewGame()
    {
        world_name = ui_worldname.text.Replace("\n", "");
        captain_name = ui_captainname.text.Replace("\n", "");
        LogoTween.Toggle();
        story.Toggle();
        StartCoroutine(story.StartStory());
    }

    /// <summary>
    /// Coroutine wrap, switches between menu Screens
    /// </summary>
    public void ReturnToMainMenu ()
    {
        // Does nothing unless the game is paused or over.
        if (!Simulation.instance.pause && Simulation.instance.gameover == 0)
            return;

        StartCoroutine(ReturnToMainMenuCourotine());
    }

    /// <summary>
    /// Quits the application.
    /// </summary>
    public void Close()
    {
        Application.Quit();
    }

    /// <summary>
    /// Fades out, saves the game (or clears the slot after game over) and reloads the menu level
    /// </summary>
    /// <returns></returns>
    public IEnumerator ReturnToMainMenuCourotine()
    {
        // The time scale goes back to 1 before waiting, because WaitForSeconds uses scaled time
        // and would never finish while the pause holds it at 0.
        Simulation.instance.menu = true;
        Simulation.instance.pause = false;
        Time.timeScale = 1f;

        // Fades to black from fully transparent.
        FaderTweener.from = 0;
        FaderTweener.to = 1;
        FaderTweener.Play(true);

        yield return new WaitForSeconds(1f);

        // OFF TWEENERS
        UITweener[] shiptweeners = Engine.instance.OurShipDATA.transform.parent.transform.parent.GetComponentsInChildren<UITweener>();
        // Disables every UI tweener under the ship's grandparent, so none of them moves the ship
        // while it is reset.
        for (int i = 0; i < shiptweeners.Length; i++)
        {
            shiptweeners[i].enabled = false;
        }

        // Records the return to the main menu as an analytics event.
        GA.API.Design.NewEvent("GAME:CORE:TO_MAINMENU");

        LogoTween.Play(true);

        // Moves the ship's parent back to the origin with no rotation before the save.
        Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;
        yield return new WaitForSeconds(1f);


        // Saves a running game. After a game over the slot file is emptied instead, so a later
        // continue loads nothing.
        if (Simulation.instance.gameover == 0)
        {
            SaveGame();
        }
        else
        {
            File.WriteAllText(string.Empty + SLOT + ".save", string.Empty);
        }

        // Reloads scene 0. This component and its state are rebuilt by the new scene.
        Application.LoadLevel(0);
    }
    /// <summary>
    /// Adds the four starting tile stacks to the inventory: index 1 ×8, index 2 ×6, index 5 ×2 and
    /// index 23 ×2, all in category "tiles". SaveNewGame calls it after the load, so the stacks are
    /// added to whatever the load left.
    /// </summary>
    public void StartingItems()
    {

        Item RWOOD1 = new Item();
        RWOOD1.index = 1;
        RWOOD1.category = "tiles";
        RWOOD1.amount = 8;
        Engine.instance.OurShipDATA.ITEMS.Add(RWOOD1);
        Item CANNON1 = new Item();
        CANNON1.index = 2;
        CANNON1.category = "tiles";
        CANNON1.amount = 6;
        Engine.instance.OurShipDATA.ITEMS.Add(CANNON1);

        Item DOOR1 = new Item();
        DOOR1.index = 5;
        DOOR1.category = "tiles";
        DOOR1.amount = 2;
        Engine.instance.OurShipDATA.ITEMS.Add(DOOR1);

        Item WINDOW1 = new Item();
        WINDOW1.index = 23;
        WINDOW1.category = "tiles";
        WINDOW1.amount = 2;
        Engine.instance.OurShipDATA.ITEMS.Add(WINDOW1);
    }

    /// <summary>
    /// Gives 199 of every tile type through the engine's inventory call, once for each entry in
    /// Engine.instance.Tiles.
    /// </summary>
    public void DevItems()
    {

        for (int i = 0; i < Engine.instance.Tiles.Count; i++)
        {
            Engine.instance.AddTileFromInventory(i, 199);
        }
    }

    /// <summary>
    /// Writes the header lines in the order Loading reads them, then the marker and the core, and
    /// overwrites the whole slot file. Names must not contain newlines, or every later header line
    /// would shift.
    /// </summary>
    public void SaveFinal(string _core)
    {
        string _data = "" + captain_name + "\n";

        _data += "" + world_name + "\n";

        _data += "" + Simulation.instance.minute + "_" + Simulation.instance.hour + "_" + Simulation.instance.day + "_" + Simulation.instance.month + "_" + Simulation.instance.year + "\n";

        // Total played time is the stored seconds plus this session, cut to an int. For example,
        // 3600 stored with a session that began at Time.time 20 and is now 320 gives 3900.
        _data += "" + (int)(played_time + (Time.time - this_session_played_time)) + "\n";

        _data += "" + Simulation.instance.SAIL_x + "\n";

        _data += "" + Simulation.instance.SAIL_y + "\n";

        _data += "" + Simulation.instance.SAILING + "\n";

        _data += "" + Simulation.instance.MINUTES_SAIL_CURRENT + "\n";

        _data += "" + Engine.instance.OurShipDATA.GOLD + "\n";

        _data += "" + Simulation.instance.X + "\n";

        _data += "" + Simulation.instance.Y + "\n";

        // Each description piece is followed by '_', for example "calm_north_". Loading drops the
        // empty piece at the end.
        string metaworld = string.Empty;
        for (int i = 0; i < instance.WorldDescription.Count; i++)
        {
            metaworld += instance.WorldDescription[i] + "_";
        }
        _data += metaworld + "\n";
        // The marker separates the header from the core and starts its own line, so the core
        // begins with a newline.
        _data += "[game_data_begin]\n" + _core;

        // The slot file is overwritten in full.
        File.WriteAllText(string.Empty + SLOT + ".save", _data);
    }

    // SAVE -> LOAD
    public System.Collections.IEnumerator SaveNewGame()
    {
        // Clean Save File
        File.WriteAllText(string.Empty + SLOT + ".save", string.Empty);

        // Analytics events also carry the typed world and captain names.
        GA.API.Design.NewEvent("GAME:CORE:NEWGAME");
        GA.API.Design.NewEvent("GAME:CORE:WORLD_NAME:" + ui_worldname.text.Replace("\n", ""));
        GA.API.Design.NewEvent("GAME:CORE:CREW_NAME:" + ui_captainname.text.Replace("\n", ""));

        // Starts the logo tween and fades to black, using the same 0.8 rule as Loading.
        LogoTween.Play(true);
        if (FaderTweener.to == 0.8f)
        {
            FaderTweener.from = 0.8f;
            FaderTweener.to = 1f;
        }
        else {
            FaderTweener.to = 1f;
        }

        FaderTweener.Reset();
        FaderTweener.Play(true);

        // Waits for the fade before the world is set up.
        yield return new WaitForSeconds(1f);

        // Default calendar and sail position. The slot file is empty, so the load that follows
        // keeps these values.
        Simulation.instance.hour = 7;
        Simulation.instance.day = 1;
        Simulation.instance.month = 1;
        Simulation.instance.year = 1;
        Simulation.instance.minute = 0;
        Simulation.instance.SAIL_x = 0;
        Simulation.instance.SAIL_y = 0;

        // Starts Loading. With the empty file it only switches the UI and clears the loading flag.
        LoadGame();

        // The noise offset is set here from the typed world name, because Loading skips its own
        // offset line for an empty file. GenerateIslandSkeletons reads the heightmap from this
        // material.
        Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0f, 0f, (float)Mathf.Abs((NoiseManager.NameHash(ui_worldname.text.Replace("\n", ""))) / 100000),0f));

        // Polls until Loading has finished its UI switch.
        while (loading)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Starting items are added after the load.
        StartingItems();

        Simulation.instance.SAILING = 0;

        //Generate Island
        Engine.instance.OurShipDATA.GOLD = 500;
        // Clears the raw island lists before generating, so only the new world's islands are
        // saved.
        IslandGenerator.instance.RawIslandData.Clear();
        GenerateIslandSkeletons();

        //Generate Character
        for (int i = 0; i < 1; i++)
        {
            // Creates one captain with a random name, prefab 0 and team 0, and moves it to the
            // island centre.
            Pirate New_captain = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 0, Vector3.zero, true);
            New_captain.prefab.transform.position = Engine.instance.OurShipDATA.IslandCenter();

            // Group 10 is the value PanCamera searches for. Salary is set to 0, base HP is raised
            // by 20%, and the captain is levelled to its group.
            New_captain.STATS.GROUP = 10;
            New_captain.STATS.SALARY = 0;
            New_captain.STATS.BASE_HP *= 1.2f;
            Engine.instance.OurShipDATA.LevelUp(New_captain, New_captain.STATS.GROUP,true);
            New_captain.SetGroup(New_captain.STATS.GROUP);

            // When the story set a voice, the captain takes the story's hair, face, shirt, jacket,
            // first accessory, colours and voice, and its look is refreshed.
            if (story.voice != string.Empty)
            {
                New_captain.STATS.HAIR = story.hair;
                New_captain.STATS.COLOR_HAIR = story.hair2;
                New_captain.STATS.FACE = story.face;
                New_captain.STATS.COLOR_FACE = story.face2;
                New_captain.STATS.SHIRT = story.shirt;
                New_captain.STATS.COLOR_SHIRT = story.shirt2;
                New_captain.STATS.JACKET = story.jacket;
                New_captain.STATS.COLOR_JACKET = story.jacket2;
                New_captain.STATS.ACC1 = story.acc;
                New_captain.STATS.COLOR_ACC1 = story.acc2;
                New_captain.STATS.voice = story.voice;
                New_captain.STATS.voice_pitch = story.pitch;
                Engine.instance.OurShipDATA.RandomizeLook(New_captain, New_captain.prefab_index, false);
            }
        }

        // The session timer restarts just before the first save, so that save records only the
        // time already stored.
        this_session_played_time = Time.time;
        // Writes the new world, crew and ships to the slot right away.
        SaveGame();

        for (int i = 0; i < instance.StoryAnchors.Count; i++)
        {
            // Moves every story anchor to local x 1000 and keeps its y and z.
            instance.StoryAnchors[i].transform.localPosition = new Vector3(1000,instance.StoryAnchors[i].transform.localPosition.y, instance.StoryAnchors[i].transform.localPosition.z);
        }

        // Records the starting date, crew size and gold as analytics events.
        GA.API.Design.NewEvent("GAME:CORE:TIME:" + Simulation.instance.year + ":" + Simulation.instance.month + ":" + Simulation.instance.day);
        GA.API.Design.NewEvent("GAME:STATS:TIME_CREWSIZE:" + Simulation.instance.year + "_" + Simulation.instance.month + "_" + Simulation.instance.day + ":" + Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize());
        GA.API.Design.NewEvent("GAME:STATS:TIME_GOLD:" + Simulation.instance.year + "_" + Simulation.instance.month + "_" + Simulation.instance.day + ":" + Engine.instance.OurShipDATA.GOLD);

        // Centres the camera on the new captain.
        PanCamera();
    }

    /// <summary>
    /// Finds the first crew member in group 10, selects it and plays the character sheet tween. It
    /// then tweens the camera holder to a point worked out from that member's local x. For example,
    /// x = 2 gives 2 × 1700 + 800452.4 = 803852.4. If no member is in group 10, the selection stays
    /// -1 and the camera does not move.
    /// </summary>
    public void PanCamera()
    {
        Engine.instance.selected_pirate = -1;
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.GROUP == 10)
            {
                Engine.instance.selected_pirate = i;
                Engine.instance.CharSheet.GetComponent<TweenPosition>().Reset();
                Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
                Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);
                break;
            }
        }

        if (Engine.instance.selected_pirate != -1)
        {
            Pirate pi = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
            
            Engine.instance.CAMERA_HOLDER.from = Engine.instance.CAMERA_HOLDER.transform.localPosition;
            Engine.instance.CAMERA_HOLDER.to = new Vector3(pi.prefab.transform.localPosition.x * 1700f + 800452.4f, 0f, 477.494f);
            Engine.instance.CAMERA_HOLDER.Reset();
            Engine.instance.CAMERA_HOLDER.enabled = true;
            Engine.instance.CAMERA_HOLDER.Play(true);
        }
    }

    /// <summary>
    /// Scans the noise heightmap between a 3-pixel margin on each side, treating green of 0.6 or
    /// more as land and high blue as water. The first land match near a random point becomes the
    /// main island and sets Simulation.X and Y. Other land matches become island trunks, spaced 25
    /// pixels from islands and 18 from trunks. Water cells become sea points spaced 13 apart. Map
    /// ships are then placed on sea points, and two of them are made bosses.
    /// </summary>
    public void GenerateIslandSkeletons()
    {

        List<Vector2> prev_islands = new List<Vector2>();
        List<Vector2> prev_trunks = new List<Vector2>();
        bool main_done = false;
        int cell_size = 1;
        // The heightmap is taken from the map material, so the noise offset must be set before
        // this runs.
        Texture2D heightmap = PauseMenu.instance.Noise.GetHeightMapTex(Engine.instance.MAP.renderer.material);
        // The main island target is random within the middle band of the map. For example, a width
        // of 256 gives x from 102 to 170.
        int main_x = (int)UnityEngine.Random.Range(heightmap.width / 2.5f, heightmap.width / 1.5f);
        int main_y = (int)UnityEngine.Random.Range(heightmap.height / 2.5f, heightmap.height / 1.5f);
        // The outer loop runs once with r = 0, so every r == 0 check below holds and the r != 1
        // branch is always taken.
        for (int r = 0; r < 1; r++)
        {
            for (int i = 3; i < heightmap.width / cell_size - 3; i++)
            {
                for (int k = 3; k < heightmap.height / cell_size - 3; k++)
                {
                    
                    int parsed_x = i * cell_size;
                    int parsed_y = k * cell_size;
                    Color color_with_center = heightmap.GetPixel(parsed_x, parsed_y);

                    // The eight patterns each need the centre and two more cells along one
                    // direction to be land, with water at distances 1 to 4 on the perpendicular
                    // axis or on both sides. Any one match places an island.
                    if ((
                        color_with_center.g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size).g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size * 2).g >= 0.6f
                        && heightmap.GetPixel(parsed_x - cell_size, parsed_y).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x - cell_size * 2, parsed_y).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x + cell_size, parsed_y).b >= (0.4f) 
                        && heightmap.GetPixel(parsed_x + cell_size * 2, parsed_y).b >= (0.4f)
                        )
                    //V4
                    || (
                       color_with_center.g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size).g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size * 2).g >= 0.6f
                        && heightmap.GetPixel(parsed_x - cell_size, parsed_y).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x - cell_size * 2, parsed_y).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x + cell_size, parsed_y).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x + cell_size * 2, parsed_y).b >= (0.4f)
                    )
                    //H4
                    || (
                       color_with_center.g >= 0.6f
                        && heightmap.GetPixel(parsed_x + cell_size, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x + cell_size * 2, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size * 2).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size * 2).b >= (0.4f)
                        )
                    //V3
                    || (
                       color_with_center.g >= 0.6f
                        && heightmap.GetPixel(parsed_x - cell_size, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x - cell_size * 2, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size * 2).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size * 2).b >= (0.4f)
                        )
                    //H3
                    || (
                       color_with_center.g >= 0.6f
                        && heightmap.GetPixel(parsed_x + cell_size, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x + cell_size * 3, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size * 3).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size * 3).b >= (0.4f)
                        )
                    //V2
                    || (
                       color_with_center.g >= 0.6f
                        && heightmap.GetPixel(parsed_x - cell_size, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x - cell_size * 3, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size * 3).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size * 3).b >= (0.4f)
                        )
                    //H2
                    || (
                       color_with_center.g >= 0.6f
                        && heightmap.GetPixel(parsed_x + cell_size, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x + cell_size * 4, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size * 4).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size * 4).b >= (0.4f)
                        )
                    //V
                    || color_with_center.g >= 0.6f
                        && heightmap.GetPixel(parsed_x - cell_size, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x - cell_size * 4, parsed_y).g >= 0.6f
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y - cell_size*4).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size).b >= (0.4f)
                        && heightmap.GetPixel(parsed_x, parsed_y + cell_size*4).b >= (0.4f)
                        
                    )
                    {
                        if (r == 0)
                        { //IS ISLAND
                            bool can = true; Vector2 vec = new Vector2((float)parsed_x, (float)parsed_y);
                            for (int f = 0; f < prev_islands.Count; f++)
                            {
                                // A new island must be at least 25 pixels from every placed island
                                // and at least 18 from every trunk.
                                if (Vector2.Distance(vec, prev_islands[f]) < 25f)
                                {
                                    can = false;
                                    break;
                                }
                            }
                            for (int f = 0; f < prev_trunks.Count; f++)
                            {
                                if (Vector2.Distance(vec, prev_trunks[f]) < 18f)
                                {
                                    can = false;
                                    break;
                                }
                            }
                            if (can)
                            {
                                // The first spaced candidate within 60 pixels of the target on
                                // both axes becomes the main island, with size 80 to 109. If no
                                // candidate qualifies, main_done stays false and Simulation.X and
                                // Y keep their old values.
                                if (!main_done && Mathf.Abs(main_x - parsed_x) < 60
                                         && Mathf.Abs(main_y - parsed_y) < 60)
                                    {
                                        main_x = parsed_x;
                                        main_y = parsed_y;
                                        main_done = true;
                                        Simulation.instance.X = (float)parsed_x;
                                        Simulation.instance.Y = (float)parsed_y;
                                        IslandGenerator.instance.GenerateIsland(999, UnityEngine.Random.Range(80, 110), parsed_x, parsed_y);
                                        prev_islands.Add(new Vector2((float)parsed_x,(float)parsed_y));
                                }
                                else {
                                    // Trunks from this branch use type 1 and size 4 to 99, and are
                                    // kept in prev_islands, not prev_trunks.
                                    IslandGenerator.instance.GenerateIslandTrunk(1, UnityEngine.Random.Range(4, 100), parsed_x, parsed_y);
                                    prev_islands.Add(new Vector2((float)parsed_x, (float)parsed_y));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Second land test: a land centre with water at distances 1 and 2 in all
                        // four directions, which marks a single cell surrounded by water.
                        if (color_with_center.g >= 0.6f
                                && heightmap.GetPixel(parsed_x, parsed_y + cell_size).b >= 0.6f
                                && heightmap.GetPixel(parsed_x, parsed_y + cell_size * 2).b >= 0.6f
                                && heightmap.GetPixel(parsed_x, parsed_y - cell_size).b >= 0.6f
                            && heightmap.GetPixel(parsed_x, parsed_y - cell_size * 2).b >= 0.6f
                            && heightmap.GetPixel(parsed_x + cell_size, parsed_y).b >= 0.6f
                            && heightmap.GetPixel(parsed_x + cell_size * 2, parsed_y).b >= 0.6f
                            && heightmap.GetPixel(parsed_x - cell_size, parsed_y).b >= 0.6f
                            && heightmap.GetPixel(parsed_x - cell_size * 2, parsed_y).b >= 0.6f
                            )
                        { //IS ISLAND
                            bool can = true; Vector2 vec = new Vector2((float)parsed_x, (float)parsed_y);
                            for (int f = 0; f < prev_trunks.Count; f++)
                            {
                                if (Vector2.Distance(vec, prev_trunks[f]) < 18f)
                                {
                                    can = false;
                                    break;
                                }
                            }

                            for (int f = 0; f < prev_islands.Count; f++)
                            {
                                if (Vector2.Distance(vec, prev_islands[f]) < 25f)
                                {
                                    can = false;
                                    break;
                                }
                            }
                            if (can)
                            {
                                // Here the main island must lie within 40 pixels of the target on
                                // both axes.
                                if (!main_done && Mathf.Abs(main_x - parsed_x) < 40 
                                    && Mathf.Abs(main_y - parsed_y) < 40)
                                {
                                    main_x = parsed_x;
                                    main_y = parsed_y;
                                    main_done = true;
                                    Simulation.instance.X = (float)parsed_x;
                                    Simulation.instance.Y = (float)parsed_y;
                                    IslandGenerator.instance.GenerateIsland(999, UnityEngine.Random.Range(80, 110), parsed_x, parsed_y);
                                    prev_islands.Add(new Vector2((float)parsed_x, (float)parsed_y));
                                }
                                else {
                                    // Trunks from this branch use type 0 and are kept in
                                    // prev_trunks, so they enforce 18-pixel spacing.
                                    prev_trunks.Add(new Vector2((float)parsed_x, (float)parsed_y));
                                    IslandGenerator.instance.GenerateIslandTrunk(0, UnityEngine.Random.Range(4, 100), parsed_x, parsed_y);
                                }
                            }
                        }
                        //WATER
                        else if (r != 1)
                        {
                            //Respect distance to ISLANDS
                            if (color_with_center.b >= 0.7f
                                && heightmap.GetPixel(parsed_x, parsed_y + cell_size).b >= 0.6f
                                && heightmap.GetPixel(parsed_x, parsed_y + cell_size*2).b >= 0.7f
                                && heightmap.GetPixel(parsed_x, parsed_y + cell_size*3).b >= 0.7f
                                && heightmap.GetPixel(parsed_x, parsed_y - cell_size).b >= 0.7f
                                    && heightmap.GetPixel(parsed_x, parsed_y - cell_size*2).b >= 0.7f
                            && heightmap.GetPixel(parsed_x, parsed_y - cell_size*3).b >= 0.7f
                            && heightmap.GetPixel(parsed_x + cell_size, parsed_y).b >= 0.6f
                            && heightmap.GetPixel(parsed_x + cell_size * 2, parsed_y).b >= 0.7f
                            && heightmap.GetPixel(parsed_x + cell_size * 3, parsed_y).b >= 0.7f
                            && heightmap.GetPixel(parsed_x - cell_size, parsed_y).b >= 0.7f
                                    && heightmap.GetPixel(parsed_x - cell_size * 2, parsed_y).b >= 0.7f
                                    && heightmap.GetPixel(parsed_x - cell_size * 3, parsed_y).b >= 0.7f
                            )
                            {//ONLY IF CELLS ARE WATER
                                bool can = true; Vector2 vec = new Vector2((float)parsed_x, (float)parsed_y);
                                // A sea point must be at least 13 pixels from other sea points and
                                // trunks, and 18 from islands.
                                if (r == 0)
                                {
                                    for (int f = 0; f < SeaPoints.size; f++)
                                    {
                                        if (Vector2.Distance(vec, SeaPoints[f]) < 13f)
                                        {
                                            can = false;
                                            break;
                                        }
                                    }
                                }
                                for (int f = 0; f < prev_trunks.Count; f++)
                                {
                                    if (Vector2.Distance(vec, prev_trunks[f]) < 13f)
                                    {
                                        can = false;
                                        break;
                                    }
                                }
                                for (int f = 0; f < prev_islands.Count; f++)
                                {
                                    if (Vector2.Distance(vec, prev_islands[f]) < 18f)
                                    {
                                        can = false;
                                        break;
                                    }
                                }
                                if(can && r == 0)
                                    SeaPoints.Add(vec);
                            }
                            
                        }
                    }
                }
            }
        }

        // A sea point gets a ship unless it lies within 7 pixels of the main island on both axes
        // or within 24 of a ship already placed. Difficulty is 1 plus the whole number of 35-pixel
        // steps from the main island. For example, a distance of 80 gives 1 + 2 = 3.
        for (int i = 0; i < SeaPoints.size; i++)
        {
            bool can_place = true;
            float distance = Mathf.Abs(Vector2.Distance(SeaPoints[i], new Vector2((float)main_x, (float)main_y)));           
            if (Mathf.Abs(main_x - SeaPoints[i].x) < 7)
            {
                if (Mathf.Abs(main_y - SeaPoints[i].y) < 7)
                {
                    can_place = false;
                }
            }
            for (int o = 0; o < SHIPS.size; o++)
            {
                if (Vector2.Distance(SeaPoints[i], SHIPS[o].location) < 24)
                {
                    can_place = false;
                    break;
                }
            }
            if (can_place)
            {
                MapShip new_swarm = new MapShip();
                new_swarm.location = SeaPoints[i];               
                new_swarm.dificulty = 1 + (int)(distance / 35f);
                // Crew names come from the engine's name library.
                new_swarm.crew_name = Engine.instance.LIBRARY.GenerateRandomCrewName();
                SHIPS.Add(new_swarm);
               
            }
        }

        //GENERATE COOL BOSSES
        List<int> rndlist = new List<int>();
        // Picks two different boss indices, so Equips.Boss must hold at least two entries for this
        // loop to end.
        while (rndlist.Count < 2)
        {
            int index = Random.Range(0,Engine.instance.Equips.Boss.Count);
            if (!rndlist.Contains(index))
                rndlist.Add(index);
        }

        // Each boss index goes to a random ship. The same ship can be picked twice, and then the
        // second index overwrites the first. SHIPS must hold at least one ship.
        for (int i = 0; i < rndlist.Count; i++)
        {
            // For example, boss index 3 gives difficulty 1003.
            SHIPS[Random.Range(0,SHIPS.size)].dificulty = 1000+rndlist[i];
        }
    }

    public void SelectSlot(Transform caller)
    {
        // The clicked object's name must be an integer. An object named "2" selects the file
        // "2.save".
        SLOT = int.Parse(caller.name);
        Debug.Log("Game Slot "+SLOT+" Selected");
    }

    /// <summary>
    /// Runs the story's sail start coroutine on this component. Like the three forwarders below, it
    /// stops if this GameObject is deactivated.
    /// </summary>
    internal void StartSailBegin()
    {
       StartCoroutine(story.StartSailBegin());
    }

    internal void StartSailEnd()
    {
        // Runs the story's sail end sequence.
        StartCoroutine(story.StartSailEnd());
    }

    internal void Encounter(int enc)
    {
        // Runs the story's encounter sequence for the given encounter number.
        StartCoroutine(story.StartEncounter(enc));
    }

    internal void PirateStory(int enc)
    {
        // Runs the story's pirate sequence for the given number.
        StartCoroutine(story.PirateStory(enc));
    }
}
