/*
 * Builds the static game data (tiles, character templates, class and ability names, weapon, item
 * and shop tables, sound clips and name lists) and stores it on the Engine, SFX and TextLibrary
 * objects passed to Fill. Fill runs the steps in a fixed order. The shared blank texture comes
 * first, because the pirate templates and the equipment lists store references to it. The name
 * lists come last, read from text files. Small builders (T, P, W, Prog, Passive, Clips) turn
 * compact arguments into single entries, and every Fill step creates new lists, so calling Fill
 * again replaces the tables instead of appending to them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The inspector data the scene hands to Engine, SFX and TextLibrary: tiles, pirate templates,
/// equipment tables, class names, sound clips and the name lists. Art is missing, so every
/// texture is one shared blank.
/// </summary>
static class Catalogs
{
	static Texture2D blank;

	public static void Fill(Engine engine, SFX sfx, TextLibrary library)
	{
		// Must come before FillPirates and FillEquips: P and Blank copy this reference, so
		// building them first would store null. Each Fill makes a new texture.
		blank = new Texture2D(4, 4);
		FillTiles(engine);
		FillPirates(engine);
		FillEquips(engine);
		FillClips(sfx);
		// The folder is resolved against the executable's directory, not the working directory. A
		// missing file makes File.ReadAllText throw, and Fill stops after the tables above are
		// already filled.
		string dir = Path.Combine(AppContext.BaseDirectory, "Data");
		library.Prefab_FirstNames = new TextAsset(File.ReadAllText(Path.Combine(dir, "FirstNames.txt")));
		library.Prefab_SurrNames = new TextAsset(File.ReadAllText(Path.Combine(dir, "SurNames.txt")));
		library.Prefab_TownsNames = new TextAsset(File.ReadAllText(Path.Combine(dir, "TownNames.txt")));
		library.Prefab_CrewNames = new TextAsset(File.ReadAllText(Path.Combine(dir, "CrewNames.txt")));
	}

	// Flags are words in one string: block sides tops walk ladder table gravity destroyd crap web
	// shackle fishing cards autoprepare cannon train.
	static Tile T(int i, string cat, int cost, string name, string info, string funny, int layer, string flags,
	              float hp = 0, float food = 0, int cannons = 0, float sleep = 0)
	{
		// Flags are matched with Contains, so any word containing a flag also sets it, and an
		// empty flag string sets none. For example, "block sides tops" for tile 1 sets BLOCK,
		// EDITOR_SIDES and EDITOR_TOPS and leaves every other flag false.
		Tile t = new Tile();
		t.INDEX = i; t.CATEGORY = cat; t.COST = cost; t.NAME = name; t.INFO = info; t.FUNNY = funny; t.LAYER = layer;
		t.BLOCK = flags.Contains("block"); t.EDITOR_SIDES = flags.Contains("sides"); t.EDITOR_TOPS = flags.Contains("tops");
		t.WALKABLE = flags.Contains("walk"); t.LADDER = flags.Contains("ladder"); t.TABLE = flags.Contains("table");
		t.GRAVITY = flags.Contains("gravity"); t.DESTROYD = flags.Contains("destroyd"); t.CRAP = flags.Contains("crap");
		t.WEB = flags.Contains("web"); t.SHACKLE = flags.Contains("shackle"); t.FISHING = flags.Contains("fishing");
		t.CARDS = flags.Contains("cards"); t.AUTOPREPARE = flags.Contains("autoprepare"); t.CANNON = flags.Contains("cannon");
		// The training flag becomes an int rather than a bool: 1 if "train" appears, else 0.
		t.FIGTER_TRAINING = flags.Contains("train") ? 1 : 0;
		// The optional stats are positional. Tile 8 passes 0, 300, which gives FOOD 300; tile 6
		// passes 0, 0, 0, 10, which gives SLEEP_RECOVER 10.
		t.HP = hp; t.FOOD = food; t.CANNONS = cannons; t.SLEEP_RECOVER = sleep;
		return t;
	}

	// Build categories (Tile.CATEGORY, the names of the category buttons): hull, ship, food, goods.
	// Blocks sit on z 0 (LAYER 0), furniture one unit behind, back walls two. 51, 52, 53 and 58
	// are ShipReloader's markers for enemy ships (enemy pirate, ally, chest, ally).
	static void FillTiles(Engine engine)
	{
		// INDEX values have gaps (26 to 47, 49, 50, 55, 57). Each must lie in 0..58 or the
		// assignment below throws. If two entries shared an index, the later one would win.
		Tile[] defined = {
			T(0, "", 0, "NOTHING", "", "", 0, ""),
			T(1, "hull", 20, "WOOD BLOCK", "Solid hull, the crew walks on it", "Smells of tar", 0, "block sides tops", 100),
			T(2, "ship", 150, "CANNON", "Gunners fire it in battle once a cannon is carried to it", "Boom", 1, "cannon gravity", 0, 0, 1),
			T(3, "hull", 10, "WOODEN WALL", "Back wall of a cabin", "Spiders love it", 2, "sides tops"),
			T(4, "hull", 15, "LADDER", "The crew climbs it", "Mind the gap", 1, "ladder tops"),
			T(5, "hull", 30, "DOOR", "The crew walks through it", "Knock knock", 1, "walk sides tops"),
			T(6, "ship", 40, "HAMMOCK", "The crew sleeps here at night", "Swings gently", 1, "", 0, 0, 0, 10),
			T(7, "ship", 100, "CANNON CRATE", "Four cannons for gunners to carry to an empty cannon", "Do not drop", 1, "gravity", 0, 0, 4),
			T(8, "food", 60, "SALTED PORK", "A barrel of food, ready to eat", "Salty", 1, "gravity autoprepare", 0, 300),
			T(9, "goods", 80, "CARD TABLE", "Idle crew play cards here and win gold", "No cheating", 1, "cards table gravity"),
			T(10, "ship", 50, "MAST", "Sails hang on a mast", "Tall and proud", 2, "tops"),
			T(11, "ship", 70, "TRAINING DUMMY", "Guardians train here", "Never hits back", 1, "train gravity"),
			T(12, "ship", 60, "SHACKLES", "Holds one prisoner", "Rattle rattle", 1, "shackle"),
			T(13, "ship", 40, "FISHING SPOT", "Animal collectors fish here", "Bring bait", 1, "fishing"),
			T(14, "goods", 15, "BARREL", "Things can stand on it", "Empty, sadly", 1, "table gravity"),
			T(15, "goods", 15, "CRATE", "Things can stand on it", "Full of nothing", 1, "table gravity"),
			T(16, "ship", 200, "SAIL", "Hangs on a mast, at most four", "Catch the wind", 1, ""),
			T(17, "goods", 25, "FLAG", "Decoration", "Skull and bones", 2, ""),
			T(18, "goods", 30, "SKULL", "Decoration", "Alas", 1, "gravity"),
			T(19, "goods", 35, "LANTERN", "Decoration", "Keeps the dark away", 1, ""),
			T(20, "food", 10, "FISH", "Raw, a cook turns it into food", "Still wriggling", 1, "gravity", 0, 100),
			T(21, "food", 40, "FRUIT BASKET", "Food, ready to eat", "Keeps scurvy away", 1, "gravity autoprepare", 0, 150),
			T(22, "food", 50, "RAW MEAT", "A cook turns it into food", "Do not ask what it was", 1, "gravity", 0, 250),
			T(23, "hull", 20, "WINDOW", "Back wall with a view", "Sea, sea and more sea", 2, "sides tops"),
			T(24, "hull", 60, "IRON BLOCK", "Strong hull, the crew walks on it", "Heavy", 0, "block sides tops", 200),
			T(25, "ship", 120, "BED", "The crew sleeps here at night", "Luxury", 1, "gravity", 0, 0, 0, 20),
			T(48, "hull", 0, "BROKEN BLOCK", "Shot to pieces, still holds the crew", "Needs a new one", 0, "destroyd sides tops"),
			T(51, "", 0, "ENEMY PIRATE", "Enemy ship marker", "", 0, ""),
			T(52, "", 0, "ALLY", "Enemy ship marker", "", 0, ""),
			T(53, "", 0, "CHEST", "Enemy ship marker", "", 0, ""),
			T(54, "", 0, "MESS", "Lowers morale until a landlubber cleans it", "Phew", 1, "crap"),
			T(56, "", 0, "COBWEB", "Grows on walls, goes when touched", "", 1, "web"),
			T(58, "", 0, "ALLY", "Enemy ship marker", "", 0, ""),
		};
		engine.Tiles = new List<Tile>();
		// Fills all 59 slots with placeholders first, so that Tiles[i].INDEX equals i and lookups
		// by tile index never fall off the list. Slots not defined above stay "UNUSED".
		for (int i = 0; i <= 58; i++)
			engine.Tiles.Add(T(i, "", 0, "UNUSED", "", "", 0, ""));
		foreach (Tile t in defined)
			engine.Tiles[t.INDEX] = t;
	}

	static PirateTemplate P(string name, float min, float max)
	{
		PirateTemplate p = new PirateTemplate();
		// MAXHP holds the range as two elements: minimum, then maximum.
		p.NAME = name; p._TEXTURE = blank; p.MAXHP = new float[] { min, max };
		return p;
	}

	static void FillPirates(Engine engine)
	{
		// The list position is the unit type (1 Tribal, 3 Dog, as the weapon comment below relies
		// on). Scene.BuildPrefabs makes a "PIRATE_" + NAME prefab for each entry.
		engine.Pirates = new List<PirateTemplate> {
			P("Pirate", 90, 120), P("Tribal", 80, 110), P("Parrot", 20, 30), P("Dog", 50, 70), P("Skeleton", 60, 90)
		};
		// Indexed by GROUP and BASE_GROUP: 0 ally, 1 enemy, 2..8 the station jobs (Groups), 9 the
		// tavern crowd, 10 the captain.
		engine.ClassNames = new List<string> {
			"Ally", "Enemy", "Guardian", "Cook", "Carpenter", "Animal Collector", "Landlubber", "Gunner", "Leader", "Recruit", "Captain"
		};
		// These are indices into ClassNames: the seven station jobs, leaving out Ally, Enemy,
		// Recruit and Captain.
		engine.TavernClass = new List<int> { 2, 3, 4, 5, 6, 7, 8 };
		// StoryWriter's events test the first three.
		engine.Abilities = new List<string> { "Alcoholic", "Thief", "Lier", "Brave", "Loyal", "Superstitious" };
	}

	static List<Texture2D> Blank(int n)
	{
		// n references to the one shared texture; only the count matters, and n = 0 gives an empty
		// list.
		List<Texture2D> list = new List<Texture2D>();
		for (int i = 0; i < n; i++) list.Add(blank);
		return list;
	}

	static WeaponTemplate W(string tag, int skin, float delay, float damage, float knok, float range, float delayDamage, int ammo = 0)
	{
		WeaponTemplate w = new WeaponTemplate();
		w.TAG = tag; w.textures = new int[] { skin };
		// Each stat becomes a {low, high} pair derived from one value. For the Pistol, delay 1
		// gives {1, 3}, damage 14 gives {14, 28}, knock 45 gives {45, 58.5}, range 7 gives {7,
		// 8.4} and ammo 6 gives {6, 12}. Ammo 0 stays {0, 0}.
		w.DELAY = new float[] { delay, delay + 2 }; w.DAMAGE = new float[] { damage, damage * 2 };
		w.KNOK = new float[] { knok, knok * 1.3f }; w.RANGE = new float[] { range, range * 1.2f };
		w.DELAY_DAMAGE = delayDamage; w.AMMO = new int[] { ammo, ammo * 2 };
		return w;
	}

	static WeaponProgression Prog(string tag, int id, int lv, int combined)
	{
		WeaponProgression p = new WeaponProgression();
		p.TAG = tag; p.WEAPON_ID = id; p.LV_REQUIRED = lv; p.COMBINED_LV_REQUIRED = combined;
		return p;
	}

	static PassiveTemplate Passive(int i, string tag, string info)
	{
		PassiveTemplate p = new PassiveTemplate();
		// texture is an index into PassiveItemSkins, whose 18 entries cover the indices 0 to 17
		// used below.
		p.TAG = tag; p.texture = i; p.INFO = info;
		return p;
	}

	static void FillEquips(Engine engine)
	{
		Equips e = new Equips();
		engine.Equips = e;
		e.ROPE = blank; e.EMPTY = blank;
		e.Parrots = Blank(3); e.Dogs = Blank(3);
		e.Boss = Blank(2); // STATE picks two distinct bosses: ship difficulties 1000 and 1001
		e.Face = Blank(4); e.Face_Tribe = Blank(4); e.Hair = Blank(4); e.Hair_Skeleton = Blank(2);
		e.Shirt = Blank(4); e.Jacket = Blank(4); e.Acc1 = Blank(4); e.Acc2 = Blank(1); e.Blood = Blank(3);
		// Skins 0..7 melee, 10..13 ranged, 35 the fishing rod (Simulation_Fishing).
		e.WeaponSkins = Blank(36);
		e.PassiveItemSkins = Blank(18);

		// Names matter: "Hammer" and "Dog" pick melee sounds, "Dagger" and "Dart" ranged bullets.
		// Unit type 1 (tribal) always gets 5, unit type 3 (dog) always 7.
		e.Weapons = new List<WeaponTemplate> {
			W("Cutlass", 0, 2, 8, 30, 1.1f, 0.2f), W("Rusty Sabre", 1, 1.5f, 6, 25, 1.1f, 0.2f),
			W("Hammer", 2, 1, 12, 55, 1f, 0.5f), W("Boarding Axe", 3, 1.5f, 14, 45, 1.1f, 0.3f),
			W("Rapier", 4, 3, 12, 25, 1.3f, 0.1f), W("Tribal Spear", 5, 2, 9, 35, 1.4f, 0.2f),
			W("Broadsword", 6, 2, 18, 50, 1.2f, 0.4f), W("Dog Bite", 7, 3, 6, 20, 0.9f, 0.1f)
		};
		// AMMO 0 is unlimited.
		e.RangedWeapons = new List<WeaponTemplate> {
			W("Pistol", 10, 1, 14, 45, 7, 0.3f, 6), W("Throwing Dagger", 11, 2, 8, 25, 4.5f, 0.1f, 6),
			W("Blow Dart", 12, 3, 6, 8, 5.5f, 1f), W("Musket", 13, 0, 24, 70, 9, 0.5f, 4)
		};
		// Ordered by COMBINED_LV_REQUIRED: the weapon shop samples only the unlocked head of the list.
		e.WeaponProgression = new List<WeaponProgression> {
			Prog("melee", 0, 1, 0), Prog("melee", 1, 1, 0), Prog("ranged", 1, 3, 2), Prog("melee", 2, 3, 3),
			Prog("ranged", 0, 5, 5), Prog("melee", 3, 5, 6), Prog("ranged", 2, 8, 10), Prog("melee", 4, 8, 12),
			Prog("ranged", 3, 12, 18), Prog("melee", 6, 12, 20)
		};
		// Shop stock: WEAPON_ID is a tile index.
		e.TileProgression = new List<WeaponProgression>();
		// Each array holds pairs of (tile index, COMBINED_LV_REQUIRED). For example, the pair 8, 3
		// makes Salted Pork need combined level 3. Within each category the levels ascend, but the
		// three categories are appended one after another, so the whole list does not.
		int[] food = { 20, 0, 21, 0, 8, 3, 22, 6 };
		int[] ship = { 1, 0, 3, 0, 4, 0, 5, 0, 23, 0, 2, 0, 7, 0, 6, 0, 10, 0, 16, 0, 13, 2, 11, 4, 12, 5, 24, 6, 25, 8 };
		int[] goods = { 14, 0, 15, 0, 17, 0, 9, 2, 18, 3, 19, 3 };
		// Steps by two over the pairs; an odd-length array would throw at i + 1. LV_REQUIRED is
		// always 0 here.
		for (int i = 0; i < food.Length; i += 2) e.TileProgression.Add(Prog("food", food[i], 0, food[i + 1]));
		for (int i = 0; i < ship.Length; i += 2) e.TileProgression.Add(Prog("ship", ship[i], 0, ship[i + 1]));
		for (int i = 0; i < goods.Length; i += 2) e.TileProgression.Add(Prog("goods", goods[i], 0, goods[i + 1]));

		// Indices are the ones PassiveEffect, TakingDamage_Passive, Simulation and StoryWriter test;
		// chests draw 1..17.
		e.PassiveItems = new List<PassiveTemplate> {
			Passive(0, "Trinket", "No use at all"),
			Passive(1, "Lucky Charm", "Saves its owner from death once"),
			Passive(2, "Whetstone", "Upgrades the melee weapon one level"),
			Passive(3, "Buckler", "Blocks one hit in five"),
			Passive(4, "Strong Stomach", "Its owner makes no mess on deck"),
			Passive(5, "Spice Pouch", "A cook makes more food"),
			Passive(6, "Skull Ring", "More XP for every kill"),
			Passive(7, "Small Potion", "Heals 20 life"),
			Passive(8, "Emergency Flask", "Heals 10 life when life runs low"),
			Passive(9, "Swift Boots", "Walks a quarter faster"),
			Passive(10, "Pipe", "Morale drops half as fast"),
			Passive(11, "Elixir", "Max life +1"),
			Passive(12, "Powder Keg", "Explodes when its owner dies"),
			Passive(13, "Bottle of Rum", "Morale +200"),
			Passive(14, "Strong Rum", "Strength +1"),
			Passive(15, "Grog", "Morale +100"),
			Passive(16, "Old Logbook", "XP +50 and morale +50"),
			Passive(17, "Powder Pouch", "Four rounds for the ranged weapon")
		};
	}

	static void Clips(SFX sfx, float length, params string[] names)
	{
		// Each name becomes a SoundFile wrapping an AudioClip of that name and length, appended in
		// call order. A repeated name would add a second entry.
		foreach (string n in names)
		{
			SoundFile f = new SoundFile();
			f.CLIP = new AudioClip(n, length);
			sfx.CLIP.Add(f);
		}
	}

	static void Numbered(SFX sfx, float length, string prefix, int count)
	{
		// Names get the number with no separator, starting at 1: "hit" with count 4 gives hit1 to
		// hit4. A count of 0 adds nothing.
		for (int i = 1; i <= count; i++) Clips(sfx, length, prefix + i);
	}

	// Every clip name the scripts play through SFX; looping music and ambience are longer.
	static void FillClips(SFX sfx)
	{
		// A fresh list, so a repeated Fill does not duplicate clips.
		sfx.CLIP = new List<SoundFile>();
		Clips(sfx, 60f, "adventure", "battle_1", "island_night", "gulls", "happy_island", "jungle", "ship");
		Clips(sfx, 0.3f, "click", "category", "lock", "block");
		Clips(sfx, 0.6f, "hammer", "fart", "splash");
		Clips(sfx, 1f, "pistol", "cannon_shoot", "eat", "cards", "repair", "preparefood", "fishing", "fishing2",
		      "potion", "pause", "open_shop");
		Clips(sfx, 2f, "explosion", "chest", "levelup");
		Numbered(sfx, 0.3f, "coin", 2);
		Numbered(sfx, 0.6f, "hit", 4);
		Numbered(sfx, 0.6f, "slash", 6);
		Numbered(sfx, 0.6f, "knife_range", 2);
		Numbered(sfx, 0.6f, "dog_attack", 2);
		Numbered(sfx, 1f, "training", 2);
		Numbered(sfx, 1f, "voice", 9);
		Numbered(sfx, 2f, "death", 9);
		Numbered(sfx, 2f, "dog_death", 2);
	}
}
