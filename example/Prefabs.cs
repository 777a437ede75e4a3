// The world prefabs of the host's scene: blank placeholders carrying only the
// components, named children and inspector values that the game's scripts look up on them.
using UnityEngine;
using System.Collections.Generic;

public static partial class Scene
{
	// World layers. 9 is the characters' (Simulation.SetOurLayerTo puts sprites back on it);
	// 10 walkable tiles, 11 blocks, 12 ladders, 13 mess and 21 broken blocks are fixed by
	// Engine.ConstructTile; enemy ship tiles go to 15 (ShipReloader), which Simulation.Sail tests
	// as the village mask's bit, so island ground is on 15 too.
	public const int PirateLayer = 9, WalkLayer = 10, BlockLayer = 11, VillageLayer = 15, DestroyedLayer = 21;
	// Ground and ship-tile boxes reach this deep in z: the world is a side view, and characters
	// (z about -2) cast down onto ground at other depths (tiles sit at z 0-2, sails at -15), while
	// the main camera (z -50) stays in front of them, so its mouse rays hit them.
	const float Deep = 40f;

	static partial void BuildPrefabs()
	{
		engine.piratelayermask = 1 << PirateLayer;
		engine.blocklayermask = 1 << BlockLayer;
		engine.villagelayermask = 1 << VillageLayer;
		engine.saillayermask = 1 << WalkLayer; // the sail (tile 16) is a non-block tile
		engine.blockandvillagemask = (1 << BlockLayer) | (1 << VillageLayer);
		engine.destroymask = 1 << DestroyedLayer;
		// The walking graph lies on the ship tiles (10-13, 21) and the island ground (15).
		StandIn.PathLayers = (0xF << WalkLayer) | (1 << VillageLayer) | (1 << DestroyedLayer);
		// On a ship it is a grid over the tiles: a cell stands on a block, whole or broken, or holds a ladder.
		StandIn.GridBlock = go => TileIs(go, t => t.BLOCK || t.DESTROYD);
		StandIn.GridLadder = go => TileIs(go, t => t.LADDER);

		// Ship tile (Engine.ConstructTile): its own AnimateTiledTexture, box and material.
		GameObject tile = Skin(Prefab("TILE"));
		Add<ShipItemData>(tile);
		Add<AnimateTiledTexture>(tile);
		Box(tile, Deep);
		engine.TilePrefab = tile;
		// The lantern's (tile 19) flickering lamp, hung on each one placed (Engine.ConstructTile).
		Light2D lamp = Add<Light2D>(Prefab("LANTERN_LIGHT"));
		Add<RealisticLightLogic>(lamp.gameObject).light = lamp;
		engine.Tiles.Find(t => t.INDEX == 19).LightEmit = lamp.gameObject;

		// Characters (ShipData.AddCrew, Pirate.Init): the sprite is the first renderer, so the
		// skin goes on it, and pulses while paused; the weapon's swing tweens stay off until an
		// attack plays them.
		for (int i = 0; i < engine.Pirates.Count; i++)
		{
			GameObject body = Prefab("PIRATE_" + engine.Pirates[i].NAME);
			body.layer = PirateLayer;
			Add<Seeker>(body);
			Add<PirateLadderLogic>(body);
			Add<TweenRotation>(body);
			Add<Rigidbody>(body);
			CapsuleCollider capsule = Add<CapsuleCollider>(body);
			capsule.radius = 0.15f;
			capsule.height = 0.5f;
			GameObject sprite = Skin(Obj("Sprite", body.transform));
			sprite.layer = PirateLayer;
			Add<Sliceable>(sprite);
			TweenScale pulse = Add<TweenScale>(sprite);
			pulse.from = Vector3.one * 1.2f;
			pulse.enabled = false;
			GameObject weapon = Skin(Obj("Weapon", body.transform, 0.15f));
			Add<Rigidbody>(weapon).isKinematic = true;
			TweenRotation swing = Add<TweenRotation>(weapon);
			swing.from = new Vector3(0, 0, 60);
			swing.to = new Vector3(0, 0, -40);
			TweenPosition thrust = Add<TweenPosition>(weapon);
			thrust.from = weapon.transform.localPosition;
			thrust.to = thrust.from + new Vector3(0.1f, 0, 0);
			swing.duration = thrust.duration = 0.3f;
			swing.enabled = thrust.enabled = false;
			engine.Pirates[i].PREFAB = body;
		}
		engine.Emblem = Prefab("EMBLEM");
		Add<AnimateTiledTexture>(Skin(Obj("GROUP", engine.Emblem.transform)));

		// Floating texts (Engine.DisplayDamage/DisplayCombatMessage and DisplayText).
		engine.DamageText = Prefab("DAMAGETEXT");
		Add<Rigidbody>(engine.DamageText);
		Add<DestroyAfterSomeTime>(engine.DamageText);
		TweenScale pop = Add<TweenScale>(engine.DamageText);
		pop.from = Vector3.one * 3000;
		pop.to = Vector3.one * 2000;
		Label("LABEL", engine.DamageText.transform);
		engine.MessageText = Prefab("MESSAGETEXT");
		Add<DestroyAfterSomeTime>(engine.MessageText);
		GameObject text = Label("LABEL", engine.MessageText.transform).gameObject;
		Add<TweenScale>(text).enabled = false;
		Add<TweenPosition>(text).enabled = false;

		// Loose things: blood, guts, coins and items, shots, cannonballs, the boarding hook.
		engine.BloodCube = Brief("BLOODCUBE", 5);
		Add<Rigidbody>(engine.BloodCube);
		engine.Coin = Skin(Prefab("COIN"));
		Add<Rigidbody>(engine.Coin);
		Add<BoxCollider>(engine.Coin).size = Vector3.one * 0.3f; // lands on the deck or ground
		Add<IfAboveThenSlow>(engine.Coin); // loot that falls into the sea sinks
		engine.HitEffects.Add(Fx("HIT"));
		engine.DeathEffects.Add(Fx("DEATH"));
		engine.BloodEffects.Add(Fx("BLOOD"));
		// But 25 is the cannon a gunner carries from the crate to a mount (Simulation): it lasts until placed.
		for (int i = 0; i <= 27; i++)
			engine.OtherEffects.Add(i == 25 ? new Effects { Effect = Skin(Prefab("CARRIED_CANNON")) } : Fx("EFFECT_" + i));
		Effects guts = Fx("GUTS");
		Add<Rigidbody>(guts.Effect);
		Add<IfAboveThenSlow>(guts.Effect);
		engine.Guts.Add(guts);
		for (int i = 0; i < 3; i++)
		{
			GameObject shot = Shot("BULLET_" + i, engine.RangedBullets);
			Add<Rigidbody>(shot);
			Add<LookAtProjectile>(shot)._object = shot; // faces its flight
			if (i > 0) Add<StickOnHit>(shot); // 1 dagger, 2 dart (ShipData's ranged attack)
		}
		for (int i = 0; i < 2; i++)
		{
			GameObject ball = Shot("CANNONBALL_" + i, engine.Cannons);
			// SpawnCannon's AddForce (Force mode, one step) gives it the launch velocity that
			// GetTrajectoryVelocity works out: force * fixedDeltaTime / mass, so the mass is 0.02.
			Add<Rigidbody>(ball).mass = 0.02f;
			Box(ball, 1).enabled = false; // CannonCollider switches it on after 2 s
			Add<CannonCollider>(ball);
			Add<IfAboveThenSlow>(ball).drag = 0; // flies undragged until the sea
		}
		// The boarding hook flies straight (20 units a second from ShootHookAndGo's one-step force)
		// and holds where its box meets a deck or the ground.
		engine.Graple = Prefab("GRAPPLE");
		Add<Grapple>(engine.Graple);
		Rigidbody hook = Add<Rigidbody>(engine.Graple);
		hook.mass = 0.02f;
		hook.useGravity = false;
		Add<BoxCollider>(engine.Graple).size = Vector3.one * 0.2f;
		Add<AnimateTiledTexture>(Skin(Obj("HOOK", engine.Graple.transform)));
		// 0 stays on a corpse, 1 on the mess tile; 2, the equip picker entry, is the screens'.
		engine.RandomPrefabs.Add(Prefab("CORPSE"));
		engine.RandomPrefabs.Add(Prefab("MESS"));
		engine.RandomPrefabs.Add(null); // set by Screens.cs

		// Wild: scenery placed by its own position about the ship's middle, fish in the water.
		wild.Distant.Add(Prefab("DISTANT_ROCKS"));
		wild.DistantMainland.Add(Prefab("MAINLAND"));
		wild.Wildlife.Add(Prefab("GULL"));
		wild.Fish.Add(Prefab("FISH"));
		wild.Distant[0].transform.position = wild.DistantMainland[0].transform.position = new Vector3(0, -5, 60);
		wild.Wildlife[0].transform.position = new Vector3(0, 5, 10);
		wild.Fish[0].transform.position = new Vector3(0, -8, 1);
		Add<WildSpawn>(wild.Fish[0]).index = 1;

		BuildIslandTiles();
		BuildShops();
		BuildShips();
	}

	// IslandGenerator.IslandTile: 0-4 are found by TAG; GenerateIsland and GenerateHouse index
	// 5 village, 6 walkable, 7 decor and 8 actions; ShipReloader takes ship chests from 9.
	static void BuildIslandTiles()
	{
		islands.IslandTile.Clear();
		Group("sand", 4);          // 0 shore ends, 1-2 grass, 3 village grass
		Group("palm", 2).ForEach(p => Add<TweenRotation>(p));
		Group("flower", 2).ForEach(p => Add<TweenRotation>(p));
		Group("rock", 2);
		GameObject chest = Group("chest", 1)[0];
		Group("village", 15);      // 0-2 and 3-5 house walls, 6-7 village ground, 8-14 houses
		GameObject ground = Group("walkable", 1)[0];
		ground.layer = VillageLayer;
		// Its surface is at its own height (-6.5, where floors, tables and chests are placed): the
		// box hangs below it, so characters stand (ground + 0.5) within reach of what lies there.
		Box(ground, Deep).center = new Vector3(0, -0.5f, 0);
		Group("decor", 10);        // 0 table, then each house's furniture
		List<GameObject> signs = Group("actions", 0);
		signs.Add(Sign("SHOP_SIGN", false));
		signs.Add(Sign("TAVERN_SIGN", true));
		Group("ship_chest", 0).Add(chest); // OpenChest finds a live chest by "CHEST" in its name
	}

	// A TAG group of count blank prefabs named after it.
	static List<GameObject> Group(string tag, int count)
	{
		IslandTile group = new IslandTile();
		group.TAG = tag;
		group.Prefab = new List<GameObject>();
		for (int i = 0; i < count; i++) group.Prefab.Add(Prefab(tag.ToUpper() + "_" + i));
		islands.IslandTile.Add(group);
		return group.Prefab;
	}

	// A shop or tavern sign: ShopActivator with its tile, clicked through its own box.
	static GameObject Sign(string name, bool tavern)
	{
		GameObject sign = Prefab(name);
		sign.tag = "shop_action";
		Box(sign, 1);
		ShopActivator act = Add<ShopActivator>(sign);
		act.shop = true;
		act.tavern = tavern;
		act.tile = Skin(Obj("TILE", sign.transform));
		Add<AnimateTiledTexture>(act.tile);
		return sign;
	}

	// The opened shop (ShopActivator, ShopSystem), live objects that the signs move beside
	// themselves and grow in by their TweenScale: ShopOverlay with ShopSystem's ENTRIES, and
	// Engine.InnerShopActons, 0 the shop with its buy/sell switch, 1 the tavern.
	static void BuildShops()
	{
		engine.ShopOverlay = Add<UIPanel>(Hidden("ShopOverlay"));
		string[] menus = { "SHOP_MENU", "TAVERN_MENU" };
		engine.InnerShopActons = new List<GameObject>();
		for (int i = 0; i < menus.Length; i++)
		{
			GameObject menu = Hidden(menus[i]);
			Box(menu, 1);
			ShopActivator act = Add<ShopActivator>(menu);
			act.buy_sell = i == 0;
			act.tavern = i == 1;
			act.tile = Skin(Obj("TILE", menu.transform));
			Add<AnimateTiledTexture>(act.tile);
			engine.InnerShopActons.Add(menu);
		}

		// One offer: its labels and the BUY button that ShopSystem wires to Buy.
		GameObject item = Prefab("SHOPITEM");
		ShopItem entry = Add<ShopItem>(item);
		entry.INFO = Label("INFO", item.transform);
		entry.PRICE = Label("PRICE", item.transform);
		entry.DESC1 = Label("DESC1", item.transform);
		entry.DESC2 = Label("DESC2", item.transform);
		entry.BUY = Button("BUY", item.transform, null, "Buy");
		// Labelled so that `show` lists the button by the deal ShopSystem names it after (tile_1, hire_5, sell_0).
		Add<UILabel>(entry.BUY).text = "DEAL";
		shop.SHOPITEM_PREFAB = item;
		shop.ENTRIES = Obj("ENTRIES", engine.ShopOverlay.transform).transform;
	}

	// A live object shrunk out of sight, with the TweenScale that grows it when toggled.
	static GameObject Hidden(string name)
	{
		GameObject go = Obj(name);
		go.transform.localScale = Vector3.one * 0.00001f;
		TweenScale grow = Add<TweenScale>(go);
		grow.from = go.transform.localScale;
		grow.enabled = false;
		return go;
	}

	// ShipLibrary.ShipPrefabs: an enemy ship for each rank STATE gives the map's ships (1 plus a
	// 35th of the distance on the 256-wide map) and one for each boss (1000 + Equips.Boss index).
	// Markers are AnimateTiledTexture children named "x_y" (world position) whose sprite is the
	// tile: 1 deck blocks, 51 hostile crew (team 2), 53 a chest, 2 a cannon and 7 the crate of
	// cannons its gunners carry to it.
	static void BuildShips()
	{
		for (int rank = 1; rank <= 8; rank++) AddShip("SHIP_RANK_" + rank, rank, -1, 5 + rank, 1 + rank / 2);
		for (int b = 0; b < engine.Equips.Boss.Count; b++) AddShip("SHIP_BOSS_" + b, 0, 1000 + b, 16, 8);
	}

	static void AddShip(string name, int rank, int boss, int width, int crew)
	{
		GameObject ship = Prefab(name);
		Add<ShipReloader>(ship);
		for (int x = 1; x <= width; x++) Marker(ship, 1, x, -7);
		for (int c = 0; c < crew; c++) Marker(ship, 51, 2 + c * (width - 2) / crew, -7);
		Marker(ship, 53, width - 1, -6);
		Marker(ship, 7, 1, -6);
		Marker(ship, 2, 3, -6);
		ShipLibraryItem item = new ShipLibraryItem();
		item.TAG = name;
		item.Prefab = ship;
		item.rank = rank;
		item.boss = boss;
		shipLibrary.ShipPrefabs.Add(item);
	}

	static void Marker(GameObject ship, int tile, int x, int y)
	{
		Add<AnimateTiledTexture>(Obj(x + "_" + y, ship.transform, x, y))._sprite = tile;
	}

	// An object with a renderer (its material is made when first read, as in Unity).
	static GameObject Skin(GameObject go)
	{
		Add<Renderer>(go).material = new Material();
		return go;
	}

	// Whether go is a ship tile (Engine.ConstructTile) of a kind that passes the test.
	static bool TileIs(GameObject go, System.Predicate<Tile> test)
	{
		ShipItemData item = go.GetComponent<ShipItemData>();
		return item != null && test(Engine.instance.Tiles[item.TILE_INDEX]);
	}

	// A box of unit width and height, depth deep, scaled with its object.
	static BoxCollider Box(GameObject go, float deep)
	{
		BoxCollider box = Add<BoxCollider>(go);
		box.size = new Vector3(1, 1, deep);
		return box;
	}

	// A short-lived prefab: it destroys itself seconds after it appears.
	static GameObject Brief(string name, float seconds)
	{
		GameObject go = Prefab(name);
		Add<DestroyAfterSome>(go)._time = seconds;
		return go;
	}

	static Effects Fx(string name)
	{
		Effects fx = new Effects();
		fx.Effect = Brief(name, 1);
		Add<ParticleSystem>(fx.Effect).Play(); // ParticleDestructor removes it once it stops
		Add<ParticleDestructor>(fx.Effect);
		return fx;
	}

	static GameObject Shot(string name, List<GameObject> list)
	{
		GameObject go = Brief(name, 3);
		list.Add(go);
		return go;
	}
}
