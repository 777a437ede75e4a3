using System.Linq;
using UnityEngine;
using Xunit;

public class IslandTests : Play
{
	static ShipData Ship { get { return Engine.instance.OurShipDATA; } }
	static Pirate Captain { get { return Ship.Crew[Engine.instance.selected_pirate]; } }
	static IslandGenerator Islands { get { return IslandGenerator.instance; } }

	// A new game with a deck beside the start island (built as ship building does) and the
	// captain walked onto it.
	void NewGameOnDeck()
	{
		Run(NewGame);
		for (int x = -17; x <= -13; x++) Engine.instance.ConstructTile(new Vector3(x, -7, 0), 1, true, false);
		Run("mouse MainCamera -15 -6.5\npress 0\nrelease 0\nwait 10");
	}

	// Sails to the grid place "x_y": the target and route the world map sets, then Sail from the
	// captain's orders (the order pauses the game, Space resumes it) and the voyage.
	void SailTo(string place)
	{
		Simulation sim = Simulation.instance;
		sim.SAIL_x = Grid(place).x;
		sim.SAIL_y = Grid(place).y;
		sim.SAIL_PATH.Clear();
		sim.SAIL_PATH.Add(sim.X + "_" + sim.Y);
		sim.SAIL_PATH.Add(place);
		Vector3 at = Captain.prefab.transform.position;
		Run("mouse MainCamera " + at.x + " " + at.y + "\npress 1\nrelease 1\nclick MAIN/SAIL\nkey Space\nwait 35");
	}

	// Sails to the nearest enemy ship on the map, which starts its encounter.
	MapShip SailToNearestShip()
	{
		BetterList<MapShip> ships = STATE.instance.SHIPS;
		Vector2 here = new Vector2(Simulation.instance.X, Simulation.instance.Y);
		MapShip enemy = Enumerable.Range(0, ships.size).Select(i => ships[i]).OrderBy(s => Vector2.Distance(here, s.location)).First();
		SailTo(enemy.location.x + "_" + enemy.location.y);
		return enemy;
	}

	// The record of the nearest island of a type (0 wild, 1 town) other than the one we are at.
	static int Nearest(string type)
	{
		Vector2 here = new Vector2(Simulation.instance.X, Simulation.instance.Y);
		return Enumerable.Range(0, Islands.RawIslandData.size)
			.Where(i => Islands.RawIslandData[i][5] == type && i != Islands.index)
			.OrderBy(i => Vector2.Distance(here, Grid(Islands.RawIslandData[i][1]))).First();
	}

	// From the deck, a click on the island ground at x: the first click closes the orders ring,
	// the next hooks the captain over, the last walks him to x.
	void Land(float x)
	{
		Run("mouse MainCamera " + x + " -6.8\npress 0\nrelease 0\npress 0\nrelease 0\nwait 8\npress 0\nrelease 0\nwait 4");
	}

	static string[] People()
	{
		return Enumerable.Range(0, Ship.Crew.size).Where(i => Ship.Crew[i].STATS.TEAM != 0).Select(i => Ship.Crew[i].name).OrderBy(n => n).ToArray();
	}

	static Pirate[] Team(int team)
	{
		return Enumerable.Range(0, Ship.Crew.size).Select(i => Ship.Crew[i]).Where(p => p.STATS.TEAM == team).ToArray();
	}

	// The HP of the deck blocks among items.
	static float Hull(System.Collections.Generic.IEnumerable<ShipItemData> items)
	{
		return items.Where(i => i != null && Engine.instance.Tiles[i.TILE_INDEX].BLOCK).Sum(i => i.HP);
	}

	// Runs the game a quarter second at a time until done, at most seconds long.
	bool Until(System.Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.25f) Run("wait 0.25");
		return done();
	}

	[Fact]
	public void ArrivingInATownBuildsAndRecordsItWithItsPeopleAndShopSigns()
	{
		NewGameOnDeck();
		// A town too short for a house has no people or signs: then on to the next one.
		int town = -1;
		for (int tries = 0; tries < 3 && (town < 0 || Islands.househelper.HouseType.Count == 0); tries++)
		{
			town = Nearest("1");
			SailTo(Islands.RawIslandData[town][1]);
		}
		Assert.Equal(town, Islands.index);
		BetterList<string> record = Islands.RawIslandData[town];
		Assert.Equal("explored", record[4]);
		Assert.True(record.size > 8);
		Assert.Equal(record.size - 8, Islands.LoadedTiles.size);
		Assert.NotEmpty(People());

		// The signs are found by their clones' name; beside one, a click opens its shop.
		string[] at = Run("where SHOP_SIGN(Clone)\nwhere TAVERN_SIGN(Clone)").Split('\n').First(l => l.Contains("(Clone): ")).Split(' ');
		Land(float.Parse(at[1]));
		Run("mouse MainCamera " + at[1] + " " + at[2] + "\npress 0\nrelease 0\nwait 1");
		Assert.Contains("ShopOverlay/ENTRIES/SHOPITEM(Clone)/PRICE", Run("show"));
	}

	[Fact]
	public void ARevisitRebuildsTheIslandFromMemory()
	{
		NewGameOnDeck();
		int home = Islands.index;
		string[] record = Enumerable.Range(0, Islands.RawIslandData[home].size).Select(i => Islands.RawIslandData[home][i]).ToArray();
		string[] people = People();
		SailTo(Islands.RawIslandData[Nearest("0")][1]);
		Assert.NotEqual(home, Islands.index);

		SailTo(record[1]);
		Assert.Equal(home, Islands.index);
		Assert.Equal(record, Enumerable.Range(0, Islands.RawIslandData[home].size).Select(i => Islands.RawIslandData[home][i]));
		Assert.Equal(record.Length - 8, Islands.LoadedTiles.size);
		Vector3 first = Islands.LoadedTiles[0].transform.position;
		Assert.Equal(record[8].Split(',')[2], first.x + "_" + first.y + "_" + first.z);
		Assert.Equal(people, People());
	}

	[Fact]
	public void AnIslandWhosePeopleAreGoneContinuesWithItsRecordIntact()
	{
		NewGameOnDeck();
		int wild = Nearest("0");
		SailTo(Islands.RawIslandData[wild][1]);
		foreach (Pirate p in Enumerable.Range(0, Ship.Crew.size).Select(i => Ship.Crew[i]).Where(p => p.STATS.TEAM != 0).ToArray())
			Ship.TakeDamage(p, 1000);
		Run("wait 2");
		string[] record = Enumerable.Range(0, Islands.RawIslandData[wild].size).Select(i => Islands.RawIslandData[wild][i]).ToArray();
		Assert.Equal("", record[3]);
		Run("key Space\nwait 1\nclick MainMenu\nwait 4\nclick loadgame_slots/1\nclick Continue\nwait 6");
		Assert.Equal(record, Enumerable.Range(0, Islands.RawIslandData[wild].size).Select(i => Islands.RawIslandData[wild][i]));
		Assert.Equal(wild, Islands.index);
		Assert.Equal(record.Length - 8, Islands.LoadedTiles.size);
	}

	[Fact]
	public void OpeningAChestPaysGoldAndMarksTheRecord()
	{
		NewGameOnDeck();
		int wild = Nearest("0");
		SailTo(Islands.RawIslandData[wild][1]);
		GameObject chest = GameObject.FindGameObjectsWithTag("chest").Single();
		// The wild people on the ground would fight the captain: made friendly, the chest is all he meets.
		for (int i = 0; i < Ship.Crew.size; i++) if (Ship.Crew[i].STATS.TEAM == 2) Ship.Crew[i].STATS.TEAM = 1;
		Land(chest.transform.position.x);

		// A moment at the chest, then the order.
		Run("wait 3");
		Vector3 at = Captain.prefab.transform.position;
		int dropped = Engine.instance.DroppedItems.Count;
		Run("mouse MainCamera " + at.x + " " + at.y + "\npress 1\nrelease 1\nclick MAIN/ORDERS\nclick ORDERS/CHEST");
		// Paid once: one reward's 5 to 29 coins, then at most two heals and two passive items.
		string paid = string.Concat(Engine.instance.DroppedItems.Skip(dropped).Select(o => o.name.StartsWith("Coin_") ? "c" : "p"));
		Assert.Matches("^c{5,29}p{0,4}$", paid);
		Run("wait 3");
		Assert.True(Ship.GOLD > 500);
		Assert.True(chest == null);
		BetterList<string> record = Islands.RawIslandData[wild];
		Assert.DoesNotContain(Enumerable.Range(8, record.size - 8), i => record[i].Contains(",chest,"));
		Assert.Contains(Enumerable.Range(8, record.size - 8), i => record[i].Split(',')[6] == "empty");
	}

	[Fact]
	public void AnEncounterBuildsTheEnemyShipWhoseCrewFightsOursAndWinningRemovesIt()
	{
		NewGameOnDeck();
		BetterList<MapShip> ships = STATE.instance.SHIPS;
		MapShip enemy = SailToNearestShip();
		Assert.Contains("Attack Enemy!", Run("show"));

		// Attack, then close the story: the ship's markers become its tiles and its crew.
		Run("click Answers/2\nwait 3\nclick Answers/2\nwait 5");
		Assert.NotEmpty(ShipLibrary.instance.ITEMS);
		Pirate[] foes = Enumerable.Range(0, Ship.Crew.size).Select(i => Ship.Crew[i]).Where(p => p.STATS.TEAM == 2).ToArray();
		Assert.NotEmpty(foes);
		float life = foes.Sum(p => p.STATS.LIFE);

		// A click low on their deck (clear of their crew) sends the captain over on a hook.
		Run("mouse MainCamera 3 -7.3\npress 0\nrelease 0\npress 0\nrelease 0\nwait 12");
		Assert.True(foes.Sum(p => p.STATS.LIFE) < life);
		Assert.Contains(enemy, Enumerable.Range(0, ships.size).Select(i => ships[i]));

		// Won: the ship leaves the map.
		foreach (Pirate foe in foes) foe.STATS.LIFE = 0;
		Run("wait 3");
		Assert.DoesNotContain(enemy, Enumerable.Range(0, ships.size).Select(i => ships[i]));
		Assert.Equal(-1, ShipLibrary.instance.SHIP_ENCOUNTER_ID);
	}

	// The enemy ship built again, as the next encounter builds it: the sun's shadow mask holds the
	// village bits once, no more.
	[Fact]
	public void AnEnemyShipBuiltAgainSetsTheVillageShadowBitsOnce()
	{
		NewGameOnDeck();
		SailToNearestShip();
		int shadows = Simulation.instance.SunLight.ShadowLayer;
		Run("click Answers/2\nwait 3");
		Assert.NotEmpty(ShipLibrary.instance.ITEMS);
		ShipLibrary.instance.CreateShip(-1);
		Assert.Equal(shadows | Engine.instance.villagelayermask, (int)Simulation.instance.SunLight.ShadowLayer);
	}

	// A town whose record already lists every shop (as after its first houses): each house then
	// finds its shop there and, on the second pass, becomes a tavern, in the tavern's house.
	[Fact]
	public void AHouseWhoseShopTheTownHasIsATavernInTheTavernHouse()
	{
		NewGameOnDeck();
		int town = Nearest("1");
		Islands.RawIslandData[town][6] += ",weapons,tavern,food,ships,goods";
		SailTo(Islands.RawIslandData[town][1]);
		BetterList<string> record = Islands.RawIslandData[town];
		string[][] tiles = Enumerable.Range(8, record.size - 8).Select(i => record[i].Split(',')).ToArray();
		Assert.Contains(tiles, f => f[0] == "8" && f[1] == "1"); // a tavern sign
		Assert.All(tiles.Where(f => f[0] == "5" && int.Parse(f[1]) >= 8), f => Assert.Equal("9", f[1]));
	}

	// An islander aboard (parented to our ship, as a hook climb to our deck does) sails on with
	// us; arriving at the island leaves the sun's shadow mask without the village bits, no other change.
	[Fact]
	public void AnIslanderAboardSailsOnAndTheIslandClearsOnlyTheVillageShadowBits()
	{
		NewGameOnDeck();
		Pirate guest = Ship.AddCrew("Gus Guest", 0, 1, new Vector3(-14, -6, -2), true);
		guest.prefab.transform.parent = Ship.transform;
		int shadows = Simulation.instance.SunLight.ShadowLayer;
		SailTo(Islands.RawIslandData[Nearest("0")][1]);
		Assert.Contains(guest, Enumerable.Range(0, Ship.Crew.size).Select(i => Ship.Crew[i]));
		Assert.True(guest.prefab != null);
		Assert.Equal(shadows & ~Engine.instance.villagelayermask, (int)Simulation.instance.SunLight.ShadowLayer);
	}

	[Fact]
	public void ContinuedTwiceTheCrewStandsOnTheDeckEatsAndHooksOverToTheIsland()
	{
		NewGameOnDeck();
		Engine.instance.ConstructTile(new Vector3(-16, -6, 1), 8, true, false); // salted pork
		Ship.AddCrew("Gus Hand", 0, 0, new Vector3(-14, -6, -2), true);
		Run("wait 2");
		float[] heights = Team(0).Select(p => p.prefab.transform.position.y).ToArray();
		for (int i = 0; i < 2; i++)
			Run("key Space\nwait 1\nclick MainMenu\nwait 4\nclick loadgame_slots/1\nclick Continue\nwait 6");
		Pirate[] crew = Team(0);
		Assert.Equal(heights.Length, crew.Length);
		for (int i = 0; i < crew.Length; i++) Assert.InRange(crew[i].prefab.transform.position.y, heights[i] - 0.1f, heights[i] + 0.1f);

		Pirate hand = crew.Single(p => p.name == "Gus Hand");
		hand.STATS.HUNGER = 10;
		Assert.True(Until(() => hand.STATS.HUNGER > 100, 5), "eats from the pork barrel");
		Land(5);
		Assert.True(Captain.prefab.transform.position.x > 0, "hooked over onto the island");
	}

	[Fact]
	public void CannonShotsFlyBetweenTheShipsAndHurtHullAndCrew()
	{
		NewGameOnDeck();
		// A longer deck with the captain in its middle, and a cannon at its end, loaded.
		for (int x = -24; x < -17; x++) Engine.instance.ConstructTile(new Vector3(x, -7, 0), 1, true, false);
		Run("mouse MainCamera -20 -6.5\npress 0\nrelease 0\nwait 3");
		Engine.instance.ConstructTile(new Vector3(-14, -6, 1), 2, true, false).GetComponent<ShipItemData>().CANNONS = 1;
		SailToNearestShip();
		Run("click Answers/2\nwait 3\nclick Answers/2");
		float ours = Hull(Ship.ShipItems), theirs = Hull(ShipLibrary.instance.ITEMS), life = Team(2).Sum(p => p.STATS.LIFE);

		// Their crew carries a cannon from their crate to their gun and fires it at ours.
		Assert.True(Until(() => Hull(Ship.ShipItems) < ours, 12), "their shot hits our deck");
		// Our gunner, hired now, fires ours back.
		Pirate gunner = Ship.AddCrew("Gus Gunner", 0, 0, new Vector3(-15, -6, -2), true);
		gunner.STATS.GROUP = 7;
		gunner.SetGroup(7);
		Assert.True(Until(() => Hull(ShipLibrary.instance.ITEMS) < theirs, 12), "our shot hits their deck");
		Assert.True(Team(2).Sum(p => p.STATS.LIFE) < life, "and their crew");
	}
}
