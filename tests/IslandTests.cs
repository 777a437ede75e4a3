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

	// The record of the nearest island of a type (0 wild, 1 town) other than the one we are at.
	static int Nearest(string type)
	{
		Vector2 here = new Vector2(Simulation.instance.X, Simulation.instance.Y);
		return Enumerable.Range(0, Islands.RawIslandData.size)
			.Where(i => Islands.RawIslandData[i][5] == type && i != Islands.index)
			.OrderBy(i => Vector2.Distance(here, Grid(Islands.RawIslandData[i][1]))).First();
	}

	static Vector2 Grid(string place)
	{
		string[] xy = place.Split('_');
		return new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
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
		Land(chest.transform.position.x);

		Vector3 at = Captain.prefab.transform.position;
		Run("mouse MainCamera " + at.x + " " + at.y + "\npress 1\nrelease 1\nclick MAIN/ORDERS\nclick ORDERS/CHEST\nwait 3");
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
		Vector2 here = new Vector2(Simulation.instance.X, Simulation.instance.Y);
		MapShip enemy = Enumerable.Range(0, ships.size).Select(i => ships[i]).OrderBy(s => Vector2.Distance(here, s.location)).First();
		SailTo(enemy.location.x + "_" + enemy.location.y);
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
}
