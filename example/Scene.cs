// The core of the host's scene (level 0): the managers, cameras, our ship, the main menu, the
// story panel and the in-game HUD, with the inspector values the scripts read. Catalogs, the world
// prefabs and the in-game screens are added by Catalogs.cs, Prefabs.cs and Screens.cs.
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public static partial class Scene
{
	static partial void BuildPrefabs();
	static partial void BuildScreens();

	// The UI root (NGUI pixels: 1/360 of a unit). Its in-game anchors (STATE.InGameAnchors) are
	// TopLeft, TopRight, Bottom, Center and Pause, whose first child is the sliding pause panel.
	public static Transform ui;

	public static void Build()
	{
		// Managers first, in the order their Starts read each other.
		Add<AstarPath>(Obj("AstarPath"));
		sfx = Add<SFX>(Obj("SFX"));
		sfx.SoundSourceFileTemplate = Prefab("SoundSource");
		library = Add<TextLibrary>(Obj("TextLibrary"));
		engine = Add<Engine>(Obj("Engine"));
		engine.Equips = new Equips();
		engine.LIBRARY = library;
		state = Add<STATE>(Obj("STATE"));
		story = Add<StoryWriter>(Obj("StoryWriter"));
		state.story = story;
		simulation = Add<Simulation>(Obj("Simulation"));
		simulation.menu = true;
		shipLibrary = Add<ShipLibrary>(Obj("ShipLibrary"));
		// The card, picker and ship-item buttons send to the Engine object (PauseMenu, UICommands).
		commands = Add<UICommands>(engine.gameObject);
		pause = Add<PauseMenu>(Obj("PauseMenu"));
		Add<Seeker>(pause.gameObject);
		noise = pause.Noise = Add<NoiseManager>(Obj("NoiseManager"));
		wild = Add<Wild>(Obj("Wild"));
		shop = Add<ShopSystem>(Obj("ShopSystem"));
		islands = Add<IslandGenerator>(Obj("IslandGenerator"));
		islands.menu = islands.showcaseStatus = true;

		BuildWorld();
		BuildMenu();
		BuildStory();
		BuildHud();

		Catalogs.Fill(engine, sfx, library);
		BuildPrefabs();
		BuildScreens();

		// Every button clicks audibly, as NGUI's UIButtonSound does.
		SoundFile click = sfx.CLIP.Find(s => s.CLIP.name == "click");
		foreach (GameObject go in StandIn.SceneObjects)
			if (go.GetComponent<UIButtonMessage>() != null && go.GetComponent<UIButtonSound>() == null)
				Add<UIButtonSound>(go).audioClip = click.CLIP;
	}

	// Cameras, sky, our ship and the world objects the scripts move about.
	static void BuildWorld()
	{
		// CAMERA_HOLDER works in 1/1700 units: STATE.PanCamera puts it at x*1700 + 800452.4 to
		// look at x, so its parent is scaled down and shifted back by that offset.
		Transform rig = Obj("CameraRig", null, -800452.4f / 1700f).transform;
		rig.localScale = new Vector3(1, 1, 1) / 1700f;
		engine.CAMERA_HOLDER = Add<TweenPosition>(Obj("CAMERA_HOLDER", rig, 800452.4f, 0, 477.494f));
		engine.CAMERA_HOLDER.enabled = false;
		Transform shake = Obj("CameraShake", engine.CAMERA_HOLDER.transform).transform;
		shake.localScale = new Vector3(1700, 1700, 1700);
		engine.MainCameraTweener = Add<TweenPosition>(shake.gameObject);
		engine.MainCameraTweener.enabled = false;
		engine.MainCamera = Camera3D("MainCamera", shake);
		engine.MainCamera.gameObject.tag = "MainCamera";
		engine.MAINCAMERA_PHOTOFILTER = Add<CC_PhotoFilter>(engine.MainCamera.gameObject);
		Add<CC_Grayscale>(engine.MainCamera.gameObject).enabled = false;
		Add<DepthOfField34>(engine.MainCamera.gameObject);
		Add<Bloom>(engine.MainCamera.gameObject);
		engine.MainCameraSail = Camera3D("MainCameraSail", shake);
		engine.PauseCamera = Camera3D("PauseCamera", shake);
		engine.PauseCamera.gameObject.SetActive(false);

		// The mouse ray's backstop, far behind everything (ship building moves it).
		engine.HITZONE = Obj("HITZONE", null, 0, 0, 29);
		Add<BoxCollider>(engine.HITZONE).size = new Vector3(100000, 100000, 1);
		engine.PaintTile = Skin(Obj("PaintTile", null, 10000, 10000, 10000));
		Add<AnimateTiledTexture>(engine.PaintTile);
		engine.TileMaterial = new Material();
		engine.TileMaterialNonBlock = new Material();
		engine.rope_material = new Material();
		engine.SailParticle = Particles("SailParticle", null);
		state.MenuRain = Particles("MenuRain", null);
		state.MenuRain.Play();

		// Our ship: tiles and crew go under OurShip; its parent carries the menu-to-game tweens.
		Transform parent = Obj("ShipParent", Obj("Ship").transform).transform;
		Add<TweenRotation>(parent.gameObject).enabled = false;
		Add<TweenPosition>(parent.gameObject).enabled = false;
		engine.OurShip = Obj("OurShip", parent);
		Add<ShipData>(engine.OurShip).parent = parent.gameObject;

		// Sky (Simulation): sun and moon glide along their orbits, clouds, stars and night fade.
		Transform sky = Obj("Sky", null, 0, 0, 20).transform;
		simulation.Sun = Add<Light2D>(Obj("Sun", sky));
		simulation.SunTween = Add<TweenPosition>(simulation.Sun.gameObject);
		simulation.Moon = Add<Light2D>(Obj("Moon", sky));
		simulation.MoonTween = Add<TweenPosition>(simulation.Moon.gameObject);
		simulation.SunTween.duration = simulation.MoonTween.duration = 0.25f;
		simulation.SunTween.enabled = simulation.MoonTween.enabled = false;
		simulation.SunLight = Add<Light2D>(Obj("SunLight", sky));
		simulation.Clouds = Particles("Clouds", sky);
		// CloudAnim drifts the clouds by the second material's _AnimSpeed.
		simulation.Clouds.renderer.materials = new[] { new Material(), new Material() };
		Add<CloudAnim>(simulation.Clouds.gameObject);
		simulation.Stars = Particles("Stars", sky);
		simulation.Night = Skin(Obj("Night", sky));
		foreach (Renderer r in sky.GetComponentsInChildren<Renderer>())
			r.material.SetColor("_TintColor", new Color(1, 1, 1, 0.5f));
		simulation.Comet = Prefab("Comet");
		Add<Rigidbody>(simulation.Comet);
		Add<DestroyAfterSome>(simulation.Comet)._time = 5;

		// Hover overlays (Engine, PauseMenu): parked far off until the mouse is over something.
		Transform overlays = Obj("Overlays").transform;
		engine.CharOverlay = Overlay("CharOverlay", overlays);
		Add<TweenRotation>(engine.CharOverlay.gameObject).enabled = false;
		engine.CharOverlay2 = Overlay("CharOverlay2", overlays);
		engine.HullOverlay = Overlay("HullOverlay", overlays);
		engine.FoodOverlay = Overlay("FoodOverlay", overlays);
		engine.CannonOverlay = Overlay("CannonOverlay", overlays);
		engine.CannonGunOverlay = Overlay("CannonGunOverlay", overlays);

		// The UI root with its camera, far from the world so the world cameras never meet it.
		ui = Obj("UI", null, 10000).transform;
		ui.localScale = new Vector3(1, 1, 1) / 360f;
		engine.NGUICamera = Camera3D("NGUICamera", ui);
		engine.NGUICamera.orthographicSize = 1;
		engine.UICAMERA = Add<UICamera>(engine.NGUICamera.gameObject);
	}

	// Main menu: save slots, the two names, the buttons, option sliders and the backdrop.
	static void BuildMenu()
	{
		Transform menu = Obj("Menu", ui).transform;
		state.MenuAnchors.Add(menu.gameObject);
		// Two rows of slots: Slots to choose one for a new game, loadgame_slots the load menu's, whose
		// free slots SlotDataDisplay makes unclickable.
		foreach (string row in new[] { "Slots", "loadgame_slots" })
		{
			Transform slots = Obj(row, menu).transform;
			for (int i = 1; i <= 3; i++)
			{
				GameObject slot = Button(i.ToString(), slots, state.gameObject, "SelectSlot");
				Add<SlotDataDisplay>(slot).LABEL = Label("Label", slot.transform);
			}
		}
		state.ui_captainname = Label("CaptainName", menu, "Captain");
		state.ui_worldname = Label("WorldName", menu, "World");
		MenuButton("NewGame", "New Game", menu, "StartNewGame");
		MenuButton("Continue", "Continue", menu, "ContinueGame");
		MenuButton("Credits", "Credits", menu, "Credits");
		MenuButton("Quit", "Quit", menu, "Close");
		// The credits page: the Credits button also fades it in and out (STATE.Credits only
		// records the visit).
		UILabel credits = Label("CreditsPage", menu, "Credits\nUI: NGUI 2\nPaths: A* Pathfinding Project 3\nRopes: QuickRope2\nSlicing: TurboSlice\nRun here on plain stand-ins of Unity 4 and these plug-ins");
		Fade(credits.gameObject, 0, 1);
		credits.alpha = 0;
		UIButtonMessage toggle = Add<UIButtonMessage>(menu.Find("Credits").gameObject);
		toggle.target = credits.gameObject;
		toggle.functionName = "Toggle";
		Transform options = Obj("Options", menu).transform;
		foreach (string option in new[] { "music", "sfx", "bloom" })
		{
			GameObject slider = Obj(option, options);
			Add<UISlider>(slider);
			Add<SliderController>(slider).tag = option;
		}

		// Backdrop: the metro tiles and the falling cannons (the menu island is IslandGenerator's).
		MenuMetro metro = Add<MenuMetro>(Obj("Metro", menu));
		metro.button_prefab = Prefab("MetroButton");
		metro.pointer = Obj("Pointer", metro.transform);
		GameObject cannon = Prefab("MenuCannon");
		Add<Rigidbody>(cannon);
		Box(cannon, 1);
		Add<CannonCollider>(cannon); // explodes where it lands
		Add<DestroyAfterSome>(cannon)._time = 10;
		GameObject cannons = Obj("MenuCannons");
		Add<MenuCannonSpawner>(cannons).body = new List<GameObject> { cannon };
		state.MenuAnchors.Add(cannons);
	}

	// The story panel (StoryWriter): its text, the three answers and the look preview ASK.
	static void BuildStory()
	{
		GameObject anchor = Obj("Story", ui);
		state.StoryAnchors.Add(anchor);
		GameObject panel = Obj("Panel", anchor.transform);
		Add<UIPanel>(panel).alpha = 0;
		story.tweener = Fade(panel, 0, 1);
		story.label = Label("Text", panel.transform);
		Transform answers = Obj("Answers", panel.transform).transform;
		story.answer1 = Add<UILabel>(Button("1", answers, story.gameObject, "Answer"));
		story.answer2 = Add<UILabel>(Button("2", answers, story.gameObject, "Answer"));
		story.answer3 = Add<UILabel>(Button("3", answers, story.gameObject, "Answer"));
		GameObject ask = Skin(Obj("ASK", panel.transform));
		Add<TweenScale>(ask).enabled = false;

		// Logo, the fader between menu and game, and the black of the opening (gone after 1 s).
		state.LogoTween = Fade(Add<UISprite>(Obj("Logo", ui)).gameObject, 1, 0);
		state.FaderTweener = Fade(Add<UISprite>(Obj("Fader", ui)).gameObject, 0, 1);
		state.FaderTweener.GetComponent<UISprite>().alpha = 0;
		state.FaderTweener2 = Fade(Add<UISprite>(Obj("Opening", ui)).gameObject, 1, 0);
		state.FaderTweener2.enabled = true;
	}

	// In-game HUD under the in-game anchors (off in the menu): gold, clock, crew bars, char sheet.
	static void BuildHud()
	{
		string[] names = { "TopLeft", "TopRight", "Bottom", "Center", "Pause" };
		foreach (string name in names)
		{
			GameObject anchor = Obj("InGame." + name, ui);
			anchor.SetActive(false);
			state.InGameAnchors.Add(anchor);
		}
		Transform top = state.InGameAnchors[0].transform;
		state.ui_golddisplay = Label("Gold", top);
		Add<TweenScale>(state.ui_golddisplay.gameObject).from = new Vector3(1.5f, 1.5f, 1);
		Add<TweenColor>(state.ui_golddisplay.gameObject).from = Color.yellow;
		state.ui_golddisplay.GetComponent<TweenScale>().enabled = false;
		state.ui_golddisplay.GetComponent<TweenColor>().enabled = false;
		simulation.TIME_LABEL = Label("Time", top);
		simulation.DATE_LABEL = Label("Date", top);
		pause.SAILPERCENT = Label("SailPercent", top);
		simulation.OURCREW_HP = Obj("OurCrewHP", state.InGameAnchors[1].transform);
		simulation.ENEMYCREW_HP = Obj("EnemyCrewHP", state.InGameAnchors[1].transform);

		Transform center = state.InGameAnchors[3].transform;
		Fade(Label("GAMEOVER", center, "GAME OVER").gameObject, 0, 1).GetComponent<UILabel>().alpha = 0;
		Fade(Label("GAMEOVER.INFO", center, "Press Escape to return to the main menu").gameObject, 0, 1).GetComponent<UILabel>().alpha = 0;
		Transform pausing = state.InGameAnchors[4].transform;
		Add<TweenPosition>(Obj("PausePanel", pausing)).enabled = false;
		Add<TweenPosition>(Obj("MAP.SAIL", pausing)).enabled = false;
		engine.MAP = Skin(Obj("MAP", pausing));
		// The world map's scan ring, cloned by PauseMenu.ShowWorldMap; the template stays hidden.
		GameObject radius = Skin(Obj("RADIUS", pausing, 100000));
		Add<TweenScale>(radius).enabled = false;
		Skin(Obj("Ring", radius.transform));

		// The selected pirate's card: one child per CharSheet widget, and the three commands,
		// buttons whose names ShipData.ShowFullCharCard sets to the command they run.
		GameObject sheet = Obj("CharSheet", state.InGameAnchors[2].transform);
		engine.CharSheet = Add<UIPanel>(sheet);
		Add<TweenPosition>(sheet).enabled = false;
		Widgets(Add<CharSheet>(sheet));
		engine.InfoLabelCharSheet = Label("Info", sheet.transform);
		state.COMMANDS = Add<TweenScale>(Obj("COMMANDS", sheet.transform));
		state.COMMANDS.enabled = false;
		for (int i = 0; i < 3; i++)
			commands.Commands.Add(Label("Label", Button("null", state.COMMANDS.transform, commands.gameObject, "PirateAction").transform));
	}

	static Camera Camera3D(string name, Transform parent)
	{
		Camera cam = Add<Camera>(Obj(name, parent, 0, -3, -50));
		cam.orthographic = true;
		cam.orthographicSize = 8;
		return cam;
	}

	static ParticleSystem Particles(string name, Transform parent)
	{
		ParticleSystem ps = Add<ParticleSystem>(Skin(Obj(name, parent)));
		ps.Stop();
		return ps;
	}

	// A TweenAlpha from a to b over a second, off until played.
	static TweenAlpha Fade(GameObject go, float a, float b)
	{
		TweenAlpha fade = Add<TweenAlpha>(go);
		fade.from = a;
		fade.to = b;
		fade.enabled = false;
		return fade;
	}

	static void MenuButton(string name, string text, Transform parent, string function)
	{
		Add<UILabel>(Button(name, parent, state.gameObject, function)).text = text;
	}

	static UIPanel Overlay(string name, Transform parent)
	{
		GameObject go = Obj(name, parent, 1000, 1000, 1000);
		Widgets(Add<Overlay>(go));
		return Add<UIPanel>(go);
	}

	// Links every GameObject, UILabel and UISprite field of a script to a blank child named
	// after the field, as the inspector links a prefab's parts.
	static void Widgets(MonoBehaviour script)
	{
		foreach (FieldInfo f in script.GetType().GetFields())
		{
			Transform t = script.transform;
			object v = f.FieldType == typeof(GameObject) ? Obj(f.Name, t)
				: f.FieldType == typeof(UILabel) ? Label(f.Name, t)
				: f.FieldType == typeof(UISprite) ? (object)Add<UISprite>(Obj(f.Name, t)) : null;
			if (v != null) f.SetValue(script, v);
		}
	}
}
