using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The in-game screens through the host: the crew cards, ship building, the world map and the
// orders that follow it.
public class ScreenTests : Play
{
	static ShipData Ship { get { return Engine.instance.OurShipDATA; } }

	// The crew index of the first pirate of a team (0 ours: at first only the captain; 3 the tavern's).
	static int Member(int team)
	{
		return Enumerable.Range(0, Ship.Crew.size).First(i => Ship.Crew[i].STATS.TEAM == team);
	}

	[Fact]
	public void CrewCardsShowTheCaptainPaySalariesAndEquipFromThePicker()
	{
		Run(NewGame);
		int cap = Member(0), hand = Member(3);
		// A richer captain hires a hand at the tavern and buys a sabre at the weapon shop.
		Ship.GOLD = 1000;
		ShopSystem.instance.OpenShop("tavern_shop");
		Run("click hire_" + hand);
		ShopSystem.instance.OpenShop("weapon_shop<1");
		Run("click wep_1");
		int sabre = Ship.ITEMS[Ship.ITEMS.size - 1].index, old = Ship.Crew[cap].STATS.EQUIP1;
		Assert.True(AboveTheMinimum(Engine.instance.Equips.ITEMS[sabre], Engine.instance.Equips.Weapons[1]));
		Stats stats = Ship.Crew[hand].STATS;
		stats.MORALE = 10;
		int gold = Ship.GOLD, salary = (int)stats.SALARY;

		string shown = Run("key Space\nwait 1\nclick PIRATE CREW\nshow");
		Assert.Contains("POINT/" + cap + "/name: " + Ship.Crew[cap].name, shown);

		shown = Run("click POINT/" + hand + "/pay/" + hand + "_pay\nshow");
		Assert.Equal(gold - salary, Ship.GOLD);
		Assert.Equal(stats.MORALE_MAX, stats.MORALE);
		Assert.Contains("Gold: " + (gold - salary), shown);
		Assert.Contains("POINT/" + hand + "/stat_MORALE/txt_value: " + (int)stats.MORALE_MAX + " / ", shown);

		shown = Run("click POINT/" + cap + "/eq1/" + cap + "_1\nshow");
		Assert.Contains("Give to " + Ship.Crew[cap].name, shown);
		Run("click ITEM_POINTER/" + sabre + "/equip");
		Assert.Equal(sabre, Ship.Crew[cap].STATS.EQUIP1);
		Assert.Contains(Enumerable.Range(0, Ship.ITEMS.size), i => Ship.ITEMS[i].category == "wep" && Ship.ITEMS[i].index == old);
	}

	[Fact]
	public void ARangedWeaponBoughtInTheWeaponShopIsEquippedFromTheRangedPicker()
	{
		Run(NewGame);
		int cap = Member(0), gold = Ship.GOLD;
		// The captain's level 2 unlocks the Throwing Dagger (ranged 1): two bought.
		ShopSystem.instance.OpenShop("weapon_shop<1");
		Run("click rwep_1");
		int price = gold - Ship.GOLD;
		Run("click rwep_1");
		Assert.True(price > 0);
		Assert.Equal(gold - 2 * price, Ship.GOLD);
		int[] bought = Enumerable.Range(0, Ship.ITEMS.size).Where(i => Ship.ITEMS[i].category == "r wep").Select(i => Ship.ITEMS[i].index).ToArray();
		Assert.Equal(2, bought.Length);
		// Each dagger rolls its own stats between the template's bounds.
		PirateEquip[] daggers = bought.Select(i => Engine.instance.Equips.ITEMS[i]).ToArray();
		WeaponTemplate dagger = Engine.instance.Equips.RangedWeapons[1];
		Assert.All(daggers, d => Assert.True(AboveTheMinimum(d, dagger)));
		Assert.NotEqual(daggers[0].DAMAGE, daggers[1].DAMAGE);
		Assert.Contains(daggers, d => d.ammo_max > dagger.AMMO[0]);

		Run("key Space\nwait 1\nclick PIRATE CREW\nclick POINT/" + cap + "/eq2/" + cap + "_2\nclick ITEM_POINTER/" + bought[0] + "/equip");
		Assert.Equal(bought[0], Ship.Crew[cap].STATS.EQUIP2);
		Assert.DoesNotContain(Enumerable.Range(0, Ship.ITEMS.size), i => Ship.ITEMS[i].category == "r wep" && Ship.ITEMS[i].index == bought[0]);
		Run("click ITEM_POINTER/" + bought[1] + "/equip");
		Assert.Equal(bought[1], Ship.Crew[cap].STATS.EQUIP2);
		Assert.Equal(new[] { bought[0] }, Enumerable.Range(0, Ship.ITEMS.size).Where(i => Ship.ITEMS[i].category == "r wep").Select(i => Ship.ITEMS[i].index));
		Assert.Contains("CharSheet/Equip2: Throwing Dagger", Run("click PIRATE CREW\nkey Space\nwait 0.1\nshow"));
	}

	// A generated weapon's delay, damage, knock-back and range, each above the template's minimum.
	static bool AboveTheMinimum(PirateEquip w, WeaponTemplate t)
	{
		return w.DELAY > t.DELAY[0] && w.DAMAGE > t.DAMAGE[0] && w.KNOK > t.KNOK[0] && w.RANGE > t.RANGE[0];
	}

	[Fact]
	public void ShipBuildingPlacesAndRemovesTilesWithTheMouse()
	{
		Run(NewGame);
		Item wood = Enumerable.Range(0, Ship.ITEMS.size).Select(i => Ship.ITEMS[i]).First(i => i.category == "tiles" && i.index == 1);
		Assert.Equal(8, wood.amount);
		string shown = Run(@"
			key Space
			wait 1
			click SHIP SYSTEM
			wait 1.5
			click SHIPITEMPOINTER/1/BUTTON
			mouse MainCamera -17 -7
			press 0
			release 0
			wait 0.3
			show");
		Assert.Contains("SHIPITEMPOINTER/1/COUNT: 7", shown);
		Assert.Equal(7, wood.amount);
		Assert.Equal(11, Engine.instance.OurShip.transform.Find("-17_-7_0").gameObject.layer);

		Run("press 1\nrelease 1\nwait 0.3");
		Assert.Equal(8, wood.amount);
		Assert.Null(Engine.instance.OurShip.transform.Find("-17_-7_0"));
	}

	[Fact]
	public void APlaceChosenOnTheWorldMapIsWhereSailSetsOutTo()
	{
		Run(NewGame);
		// A deck beside the island to sail from (built as ship building does).
		for (int x = -17; x <= -13; x++) Engine.instance.ConstructTile(new Vector3(x, -7, 0), 1, true, false);
		int cap = Member(0);

		// The map recentres itself half a second (real time) after it opens.
		Run("key Space\nwait 1\nclick WORLD MAP\nwait 1");
		Thread.Sleep(600);
		Run("wait 0.1");
		// A place in scan range, on its own, away from where we are.
		PauseMenu map = PauseMenu.instance;
		string here = Simulation.instance.X + "_" + Simulation.instance.Y + "_";
		GameObject place = map.MapLocations.First(a => a.transform.localScale.x > 0.01f && !(a.name + "_").StartsWith(here)
			&& map.MapLocations.Count(b => Near(a, b)) == 1);
		string[] grid = place.name.Split('_');
		Run("mouse NGUICamera " + place.transform.position.x + " " + place.transform.position.y + "\nwait 0.1\npress 0\nrelease 0\nwait 0.1");
		Assert.Equal(float.Parse(grid[0]), Simulation.instance.SAIL_x);
		Assert.Equal(float.Parse(grid[1]), Simulation.instance.SAIL_y);
		Assert.NotNull(map.path_destionation);
		// The route runs over sea points between here and there, none more than 26 map units
		// from the next.
		var route = Simulation.instance.SAIL_PATH;
		string[] sea = route.Skip(1).Take(route.Count - 2).ToArray();
		Assert.True(sea.Length > 1);
		Assert.All(sea, n => Assert.Contains(map.MapLocationsPoints, p => p.name == n));
		Assert.All(sea.Skip(1), (n, i) => Assert.InRange(Vector2.Distance(Grid(n), Grid(sea[i])), 1, 26));
		// No place twice in a row: the start and end points stand in for the first and last node.
		Assert.All(route.Skip(1), (n, i) => Assert.NotEqual(route[i], n));

		// Back in the game: a right click on the captain selects him and opens the orders ring.
		Run("click WORLD MAP\nkey Space\nwait 1");
		Vector3 at = Ship.Crew[cap].prefab.transform.position;
		Run("mouse MainCamera " + at.x + " " + at.y + "\npress 1\nrelease 1\nwait 0.1");
		Assert.Equal(cap, Engine.instance.selected_pirate);
		Assert.NotEqual(new Vector3(10000, 10000, 10000), Engine.instance.RadialOverlay.transform.position);
		// A left click closes the ring, the next one walks him over onto the deck.
		Run("mouse MainCamera -15 -6.5\npress 0\nrelease 0\npress 0\nrelease 0\nwait 10");
		Assert.True(Ship.Crew[cap].prefab.transform.position.x < -12);

		at = Ship.Crew[cap].prefab.transform.position;
		Run("mouse MainCamera " + at.x + " " + at.y + "\npress 1\nrelease 1\nclick MAIN/SAIL");
		Assert.Equal(1, Simulation.instance.SAILING);
	}

	// Within hover reach (0.03 units) of each other, with a margin.
	static bool Near(GameObject a, GameObject b)
	{
		return Mathf.Abs(a.transform.position.x - b.transform.position.x) < 0.05f && Mathf.Abs(a.transform.position.y - b.transform.position.y) < 0.05f;
	}
}
