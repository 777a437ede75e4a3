// The world of a new game: the noise map and its islands, wildlife and fishing,
// the town's shops and tavern.
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : Play
{
	[Fact]
	public void ANewWorldIsBuiltFromTheNoiseMap()
	{
		Run(NewGame);
		Material map = Engine.instance.MAP.renderer.material;
		NoiseManager noise = PauseMenu.instance.Noise;
		Texture2D world = noise.GetHeightMapTex(map);
		Assert.Equal(0, Differences(world, noise.GetHeightMapTex(map)));

		// The main island stands on this map's land, where the ship starts.
		int x = (int)Simulation.instance.X, y = (int)Simulation.instance.Y;
		Assert.True(world.GetPixel(x, y).g >= 0.6f);
		var records = IslandGenerator.instance.RawIslandData;
		Assert.Contains(Enumerable.Range(0, records.size), i => records[i][1] == x + "_" + y && records[i][5] == "999");
		Assert.True(records.size > 5);
		Assert.True(STATE.instance.SeaPoints.size > 5);
		var ships = Enumerable.Range(0, STATE.instance.SHIPS.size).Select(i => STATE.instance.SHIPS[i].dificulty).ToList();
		Assert.True(ships.Count > 5);
		// STATE picks two bosses at random ships, which may be the same one.
		Assert.InRange(ships.Count(d => d >= 1000), 1, 2);

		Vector4 offset = map.GetVector("_NoiseOffset");
		map.SetVector("_NoiseOffset", new Vector4(offset.x, offset.y, offset.z + 1, 0));
		Assert.True(Differences(world, noise.GetHeightMapTex(map)) > 1000);
	}

	static int Differences(Texture2D a, Texture2D b)
	{
		int n = 0;
		for (int x = 0; x < 256; x++)
			for (int y = 0; y < 256; y++)
				if (!a.GetPixel(x, y).Equals(b.GetPixel(x, y))) n++;
		return n;
	}

	[Fact]
	public void AFisherAtSeaCatchesAFish()
	{
		Run(NewGame);
		ShipData ship = Engine.instance.OurShipDATA;
		// A deck and a fishing spot on it, an animal collector on board, then out to sea.
		for (int x = -17; x <= -12; x++) Engine.instance.ConstructTile(new Vector3(x, -7, 0), 1, false, false);
		Engine.instance.ConstructTile(new Vector3(-14, -6, 1), 13, true, false);
		ship.AddCrew("Fisher", 0, 0, Vector3.zero, true).SetGroup((int)Groups.Animal_Collector);
		var earlier = Wild.instance.SpawnedWilds.ToList();
		IslandGenerator.instance.SailToArea((int)Simulation.instance.X, (int)Simulation.instance.Y);
		Run("wait 1");
		Assert.NotEmpty(earlier);
		Assert.All(earlier, w => Assert.True(w == null));

		var fish = Wild.instance.SpawnedWilds.Where(w => w.index == 1).ToList();
		// A cast every 2 s lands a fish once in 13 casts.
		for (int i = 0; i < 40 && fish.All(f => f.catched == Vector3.zero); i++) Run("wait 5");
		Assert.Contains(fish, f => f.catched != Vector3.zero);
		Assert.Contains(Enumerable.Range(0, ship.ITEMS.size), i => ship.ITEMS[i].category == "tiles" && ship.ITEMS[i].index == 20);
	}

	[Fact]
	public void AFishingSpotBuiltAfterArrivingAtTheFarEndOfALongDeckCatches()
	{
		Run(NewGame);
		ShipData ship = Engine.instance.OurShipDATA;
		for (int x = -17; x >= -28; x--) Engine.instance.ConstructTile(new Vector3(x, -7, 0), 1, false, false);
		Engine.instance.ConstructTile(new Vector3(-27, -6, 1), 13, true, false);
		ship.AddCrew("Fisher", 0, 0, new Vector3(-25, -6, 0), true).SetGroup((int)Groups.Animal_Collector);
		// The fish stock (tile 20) rises with the first catch.
		for (int i = 0; i < 40 && !Enumerable.Range(0, ship.ITEMS.size).Any(k => ship.ITEMS[k].category == "tiles" && ship.ITEMS[k].index == 20); i++) Run("wait 5");
		Assert.Contains(Enumerable.Range(0, ship.ITEMS.size), k => ship.ITEMS[k].category == "tiles" && ship.ITEMS[k].index == 20);
	}

	[Fact]
	public void TheTownShopsSellHireAndBuy()
	{
		Run(NewGame);
		ShipData ship = Engine.instance.OurShipDATA;
		// Wood blocks (tile 1, 8 of them at the start) from the main island's ship shop.
		ShopSystem.instance.OpenShop(Sign("ships_shop"));
		int price = int.Parse(ShopSystem.instance.shown.Select(e => e.GetComponent<ShopItem>()).First(e => e.BUY.name == "tile_1").PRICE.text);
		Run("click tile_1");
		Assert.Equal(500 - price, ship.GOLD);
		Assert.Equal(9, ship.ITEMS[0].amount);
		ship.GOLD = price - 1;
		Run("click tile_1");
		Assert.Equal(price - 1, ship.GOLD);
		Assert.Equal(9, ship.ITEMS[0].amount);

		ship.GOLD = 100000;
		ShopSystem.instance.OpenShop(Sign("tavern_shop"));
		string hire = ShopSystem.instance.shown[0].GetComponent<ShopItem>().BUY.name;
		Pirate recruit = ship.Crew[int.Parse(hire.Split('_')[1])];
		Run("click " + hire);
		Assert.Equal(0, recruit.STATS.TEAM);
		Assert.Equal(recruit.STATS.BASE_GROUP, recruit.STATS.GROUP);
		Assert.DoesNotContain(recruit.name, IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][3]);

		ShopSystem.instance.OpenShopSell();
		int gold = ship.GOLD;
		Run("click sell_0");
		Assert.Equal(gold + Engine.instance.Tiles[1].COST / 10, ship.GOLD);
		Assert.Equal(8, ship.ITEMS[0].amount);
	}

	// The stock of a shop sign on the island, as the town generator wrote it.
	static string Sign(string kind)
	{
		return Engine.instance.shop_activators.First(s => s.data != null && s.data.StartsWith(kind)).data;
	}
}
