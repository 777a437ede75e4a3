// Crew needs, station jobs (Simulation.InnerSimulator and the Simulation_* jobs) and deaths, mostly on a
// deck built by the game's own ship-building call, with crew spawned as the game spawns them.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CrewTests : Play
{
	static ShipData Ship { get { return Engine.instance.OurShipDATA; } }

	// A new game and a deck of eight wood blocks (the starting stock) at y -7, x -17 to -24, laid by
	// the ship builder's call; built blocks start at half HP.
	void NewGameWithDeck()
	{
		Run(NewGame);
		for (int x = -17; x >= -24; x--) Engine.instance.ConstructTile(new Vector3(x, -7, 0), 1, true, false);
	}

	// A tile standing on the deck at x, as the ship builder places it.
	static ShipItemData Place(int tile, float x)
	{
		return Engine.instance.ConstructTile(new Vector3(x, -6, Engine.instance.Tiles[tile].LAYER), tile, true, false).GetComponent<ShipItemData>();
	}

	// A new crew member of a station group (2 fighter, 3 cook, 4 carpenter, 6 landlubber, 7 gunner) on
	// the deck at x, given the group as the tavern hire does.
	static Pirate Hire(int group, float x)
	{
		Pirate pi = Ship.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 0, new Vector3(x, -6, -2), true);
		pi.STATS.GROUP = group;
		pi.SetGroup(group);
		return pi;
	}

	static Pirate Enemy(float x, float y)
	{
		return Ship.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 2, new Vector3(x, y, -2), true);
	}

	static bool InCrew(Pirate pi)
	{
		for (int i = 0; i < Ship.Crew.size; i++) if (Ship.Crew[i] == pi) return true;
		return false;
	}

	// Runs the game a quarter second (one simulation tick) at a time until done, at most seconds long.
	bool Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.25f) Run("wait 0.25");
		return done();
	}

	[Fact]
	public void HungryCrewEatsAndSleepsInABedAtNight()
	{
		NewGameWithDeck();
		ShipItemData pork = Place(8, -23);
		Place(6, -19); Place(25, -17);
		Pirate pi = Hire(2, -21);
		// The captain walked aboard: left on the island, he would claim each bed he cannot reach.
		for (int i = 0; i < Ship.Crew.size; i++)
			if (Ship.Crew[i].STATS.GROUP == 10) Ship.Crew[i].prefab.transform.position = new Vector3(-18, -6, -2);
		pi.STATS.HUNGER = 10;
		Assert.True(Until(() => pork == null, 5), "the hungry pirate eats the pork barrel up");
		Assert.True(pi.STATS.HUNGER > 250, "300 food eaten");
		Simulation.instance.hour = 20;
		Simulation.instance.minute = 59;
		Assert.True(Until(() => pi.STATS.SLEEPING, 5), "asleep in a bed at night");
		float hunger = pi.STATS.HUNGER, morale = pi.STATS.MORALE;
		Run("wait 2");
		Assert.True(pi.STATS.HUNGER == hunger && pi.STATS.MORALE == morale, "needs rest while asleep");
		Simulation.instance.hour = 5;
		Simulation.instance.minute = 59;
		Assert.True(Until(() => !pi.STATS.SLEEPING, 2), "awake in the morning");
	}

	[Fact]
	public void HandClimbsTheLadderToEatOnTheUpperDeckAndComesBackDown()
	{
		NewGameWithDeck();
		// An upper deck at x -22 and -21 (its floor at y -4), and a ladder up to it at x -20.
		Engine.instance.ConstructTile(new Vector3(-22, -4, 0), 1, true, false);
		Engine.instance.ConstructTile(new Vector3(-21, -4, 0), 1, true, false);
		for (int y = -6; y <= -3; y++) Engine.instance.ConstructTile(new Vector3(-20, y, Engine.instance.Tiles[4].LAYER), 4, true, false);
		ShipItemData above = Engine.instance.ConstructTile(new Vector3(-22, -3, Engine.instance.Tiles[8].LAYER), 8, true, false).GetComponent<ShipItemData>();
		for (int i = 0; i < Ship.Crew.size; i++) Ship.Crew[i].STATS.HUNGER = Ship.Crew[i].STATS.HUNGER_MAX;
		Pirate pi = Hire(6, -17);
		// Frame by frame until he has eaten the pork up, never inside a block of either deck.
		Action<ShipItemData> eatsUp = pork =>
		{
			pi.STATS.HUNGER = 10;
			for (float t = 0; pork != null && t < 8; t += 0.02f)
			{
				Run("wait 0.02");
				Vector3 p = pi.prefab.transform.position;
				Assert.False(p.y < -6.5f || (p.x > -22.5f && p.x < -20.5f && p.y > -4.5f && p.y < -3.5f), "inside a deck at " + p);
			}
			Assert.True(pork == null, "the pork eaten up");
		};
		eatsUp(above);
		Vector3 at = pi.prefab.transform.position;
		Assert.True(at.x < -21.4f && Mathf.Abs(at.y + 3) < 0.1f, "on the upper deck: " + at);
		eatsUp(Place(8, -17));
		at = pi.prefab.transform.position;
		Assert.True(at.x > -17.6f && Mathf.Abs(at.y + 6) < 0.1f, "on the lower deck: " + at);
	}

	[Fact]
	public void CookTurnsFishIntoFood()
	{
		NewGameWithDeck();
		ShipItemData fish = Place(20, -22);
		Hire(3, -19);
		Assert.True(Until(() => fish.FOOD >= 50, 5), "cooked");
		Assert.Equal(100, fish.FOOD + fish.FOODSTOCK);
	}

	[Fact]
	public void CarpenterRepairsTheHalfBuiltDeck()
	{
		NewGameWithDeck();
		Hire(4, -20);
		Run("wait 4");
		float hp = 0;
		foreach (ShipItemData item in Ship.ShipItems) hp += item.HP;
		Assert.True(hp > 8 * 50, "some deck block above its built 50 HP");
	}

	[Fact]
	public void FighterTrainsAtTheDummyAndLevelsUp()
	{
		NewGameWithDeck();
		Place(11, -23);
		Pirate pi = Hire(2, -20);
		float level = pi.STATS.AGE;
		pi.STATS.XP = (int)(level * (pi.STATS.BASE_XP + level * 10f)) - 20;
		Assert.True(Until(() => pi.STATS.AGE == level + 1, 10), "trained up to the next level");
		Assert.True(pi.STATS.XP < 20, "XP starts over");
		Assert.Contains("LEVEL " + (level + 1), Run("show"));
	}

	[Fact]
	public void IdleCrewPlaysCardsForGold()
	{
		NewGameWithDeck();
		Place(9, -22);
		Pirate pi = Hire(6, -19);
		Assert.True(Until(() => Ship.GOLD >= 503, 10), "won gold at the card table");
		Assert.True(pi.STATS.XP > 0);
	}

	[Fact]
	public void MessIsMadeAndMoppedOverboard()
	{
		NewGameWithDeck();
		Pirate messy = Hire(2, -22);
		messy.STATS.crap = messy.STATS.base_crap + 1;
		Assert.True(Until(() => Simulation.instance.CRAP_COUNT == 1, 3), "a mess on deck");
		Assert.True(messy.STATS.crap < messy.STATS.base_crap, "relieved");
		Pirate mopper = Hire(6, -18);
		Assert.True(Until(() => Simulation.instance.CRAP_COUNT == 0, 5), "mopped off the ship");
		Assert.True(mopper.STATS.XP >= 10);
	}

	[Fact]
	public void LowMoraleEndsInMutiny()
	{
		NewGameWithDeck();
		Pirate pi = Hire(7, -20);
		int crew = Ship.SIM_LOGIC.GetCrewSize();
		OneRefusalLine();
		pi.STATS.MORALE = 1;
		Run("wait 0.5");
		Assert.True(pi.STATS.MORALE < 1 && pi.STATS.TEAM == 0, "morale falls");
		Assert.True(Until(() => pi.STATS.TEAM == 2, 3), "mutiny below zero morale");
		Assert.Contains("HELL no!", Run("show"));
		Assert.Equal(1, pi.STATS.GROUP);
		Assert.Equal(crew - 1, Ship.SIM_LOGIC.GetCrewSize());
	}

	// A library of other lengths than the host's: one refusal line (NegativeMessages), "HELL no!",
	// and a hundred battle cries and agreements (CombatMessages, AgreeMessages).
	static void OneRefusalLine()
	{
		TextLibrary library = Engine.instance.LIBRARY;
		library.NegativeMessages.RemoveRange(1, library.NegativeMessages.Count - 1);
		while (library.CombatMessages.Count < 100) library.CombatMessages.Add("Arr!");
		while (library.AgreeMessages.Count < 100) library.AgreeMessages.Add("Aye!");
	}

	// A cook by a fish and a landlubber by a mess, both below a fifth of their morale, refuse aloud.
	[Fact]
	public void LowMoraleCookAndCleanerRefuseWork()
	{
		NewGameWithDeck();
		OneRefusalLine();
		ShipItemData fish = Place(20, -23);
		Engine.instance.ConstructTile(new Vector3(-19, -6.1f, Engine.instance.Tiles[54].LAYER), 54, false, false); // a mess
		Pirate cook = Hire(3, -22), cleaner = Hire(6, -18);
		cook.STATS.MORALE = cleaner.STATS.MORALE = 10;
		cook.STATS.TalkDelay = cleaner.STATS.TalkDelay = 0; // past a new hire's first silence
		TextWriter stderr = Console.Error;
		StringWriter errors = new StringWriter();
		Console.SetError(errors);
		try { Run("wait 1"); }
		finally { Console.SetError(stderr); }
		Assert.DoesNotContain("ArgumentOutOfRangeException", errors.ToString());
		Assert.Equal(0, fish.FOOD);
		Assert.Equal(1, Simulation.instance.CRAP_COUNT);
		string shown = Run("show");
		Assert.Equal(2, shown.Split("HELL no!").Length - 1);
	}

	// On the hour a cobweb grows on a back wall 1 or 2 below a block, but not where a pirate stands:
	// a block with back walls under it at y -6 and -7 at x -18 (the deck fills -7) and off the deck at -32.
	[Fact]
	public void WebsGrowOnTheHourAwayFromPirates()
	{
		NewGameWithDeck();
		Pirate pi = Hire(6, -18);
		foreach (float x in new float[] { -18, -32 })
		{
			Engine.instance.ConstructTile(new Vector3(x, -5, 0), 1, true, false);
			for (int y = -7; y <= -6; y++) Engine.instance.ConstructTile(new Vector3(x, y, Engine.instance.Tiles[3].LAYER), 3, true, false);
		}
		Func<float, bool> web = x => Array.Exists(Ship.GetComponentsInChildren<ShipItemData>(), it => it.TILE_INDEX == 56 && Mathf.Abs(it.transform.position.x - x) < 0.5f);
		Simulation.instance.minute = 59;
		pi.prefab.transform.position = new Vector3(-18, -6, -2);
		Run("wait 0.5");
		Assert.True(web(-32), "a web on the free wall");
		Assert.False(web(-18), "no web beside the pirate");
	}

	// Passive items the ship gains several at once are all kept.
	[Fact]
	public void PassiveItemsAddedSeveralAtOnceAreKept()
	{
		Run(NewGame);
		Ship.SIM_LOGIC.SetPassiveItemAmount(13, 3);
		Assert.Equal(3, Ship.SIM_LOGIC.GetPassiveItemAmount(13));
		Ship.SIM_LOGIC.SetPassiveItemAmount(13, 2);
		Assert.Equal(5, Ship.SIM_LOGIC.GetPassiveItemAmount(13));
	}

	[Fact]
	public void WoundedCrewHealsAndStarvingCrewDies()
	{
		NewGameWithDeck();
		Pirate wounded = Hire(3, -19);
		Pirate starving = Hire(4, -22);
		float life = wounded.STATS.LIFE = wounded.STATS.LIFE_MAX - 5;
		starving.STATS.HUNGER = 0;
		starving.STATS.LIFE = 3;
		Assert.True(Until(() => !InCrew(starving), 3), "starved to death and gone from the crew");
		Assert.True(Until(() => wounded.STATS.LIFE == life + 2, 20), "one life a game hour");
	}

	// After a new game the islanders come before the captain in the crew list.
	[Fact]
	public void KillingAnIslanderListedFirstKeepsTheCaptainSelected()
	{
		Run(NewGame);
		Pirate captain = Ship.Crew[Engine.instance.selected_pirate];
		Ship.TakeDamage(Ship.Crew[0], 1000);
		Ship.KillPirate(Ship.Crew[0]);
		Assert.Equal(captain.name, Ship.Crew[Engine.instance.selected_pirate]?.name);
		Assert.Contains("CharSheet/Nimi: " + captain.name, Run("wait 0.1\nshow"));
	}

	// A bomber (passive 12) dies next to a hand whose passive 1 revives him at 1 LIFE.
	[Fact]
	public void BomberDiesOnceAndHisBlastLeavesTheRevivedHandAlive()
	{
		Run(NewGame);
		Pirate bomber = Hire(2, -20), hand = Hire(2, -19);
		bomber.STATS.EQUIP3 = 12;
		hand.STATS.EQUIP3 = 1;
		hand.STATS.LIFE = 5;
		Ship.TakeDamage(bomber, 1000);
		Assert.Single(Engine.instance.DroppedItems, d => d == bomber.Weapon);
		Assert.Equal(1, hand.STATS.LIFE);
		Assert.True(InCrew(hand));
	}

	// A swimmer whose path ends where he is reaches its last waypoint and drops the path.
	[Fact]
	public void SwimmerDropsThePathAtItsLastWaypoint()
	{
		Run(NewGame);
		Pirate swimmer = Ship.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 0, new Vector3(-20, -8, -2), true);
		Run("wait 0.1");
		Pathfinding.Path path = new Pathfinding.Path();
		path.vectorPath.Add(swimmer.prefab.transform.position);
		swimmer.OnPathComplete(path);
		Run("wait 0.2");
		Assert.Null(swimmer.path);
	}

	[Fact]
	public void GunnerArmsTheCannonAndFiresAtAnEnemy()
	{
		NewGameWithDeck();
		ShipItemData cannon = Place(2, -18);
		ShipItemData crate = Place(7, -23);
		Hire(7, -21);
		Assert.True(Until(() => cannon.CANNONS == 1, 5), "a cannon carried from the crate to the mount");
		Assert.Equal(3, crate.CANNONS);
		Assert.Contains(": ARMED", Run("show"));
		Enemy(-35, -8); // swimming, out of reach
		Assert.True(Until(() => cannon.CANNONS == 0, 3), "fired");
		Assert.Contains("sound: cannon_shoot", Run("show"));
	}

	[Fact]
	public void FighterShacklesTheLastEnemy()
	{
		NewGameWithDeck();
		ShipItemData shackles = Place(12, -23);
		Hire(2, -19);
		Pirate enemy = Enemy(-18, -6);
		Assert.True(Until(() => shackles.SHACKLED == 2, 5), "carried to the shackles and locked");
		Run("wait 1");
		Assert.Equal(shackles.transform.position, enemy.STATS.shacklepos);
		Assert.Equal(11, enemy.STATS.GROUP);
		Assert.Equal(0, Ship.enemies);
	}
}
