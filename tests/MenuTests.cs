using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	[Fact]
	public void NewGameRunsTheStoryAndSavesTheWorld()
	{
		Run(NewGame);
		string shown = Run("show");
		Assert.Contains("Gold: 500", shown);
		Assert.Equal("Jack", STATE.instance.captain_name);
		string[] save = File.ReadAllLines("1.save");
		Assert.Equal("Jack", save[0]);
		Assert.Equal("Tortuga", save[1]);
		Assert.Contains("[game_data_begin]", save);
		float minute = Simulation.instance.minute;
		Run("wait 5");
		Assert.NotEqual(minute, Simulation.instance.minute);
	}

	[Fact]
	public void ContinueBringsBackTheSavedGame()
	{
		Run(NewGame);
		int islands = IslandGenerator.instance.RawIslandData.size;
		// The story's three answers describe the world, in header line 12.
		Assert.Equal("sick_peace_coward_", File.ReadAllLines("1.save")[11]);
		host = new Host();
		Assert.Contains("Jack", Run("wait 1\nshow"));
		// The load menu's free slot can't be clicked; the saved one continues.
		Assert.Equal("not clickable: loadgame_slots/3\n", Run("click loadgame_slots/3"));
		Run("click loadgame_slots/1\nclick Continue\nwait 6");
		Assert.Equal("Jack", STATE.instance.captain_name);
		Assert.Equal(500, Engine.instance.OurShipDATA.GOLD);
		Assert.Equal(islands, IslandGenerator.instance.RawIslandData.size);
		Assert.Equal(new[] { "sick", "peace", "coward" }, STATE.instance.WorldDescription);
	}

	// On a machine whose culture writes 0,5 for 0.5 the island records, whose fields are split at
	// commas, still hold each tile's "x_y_z" position, and Continue rebuilds the island from them.
	[Fact]
	public void AGameMadeWhereNumbersHaveCommaDecimalsContinues()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Run(NewGame);
			Vector3[] tiles = TilesOnRecord();
			Assert.Contains(tiles, t => t.y % 1 != 0);
			host = new Host();
			Run("wait 1\nclick loadgame_slots/1\nclick Continue\nwait 6");
			Assert.Equal(tiles, TilesOnRecord());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	// The positions in the current island's tile records (after its 8 header fields), each where a
	// loaded tile stands.
	static Vector3[] TilesOnRecord()
	{
		IslandGenerator islands = IslandGenerator.instance;
		var island = islands.RawIslandData[islands.index];
		string[][] fields = Enumerable.Range(8, island.size - 8).Select(i => island[i].Split(',')[2].Split('_')).ToArray();
		Assert.All(fields, p => Assert.Equal(3, p.Length));
		Vector3[] tiles = fields.Select(p => new Vector3(Number(p[0]), Number(p[1]), Number(p[2]))).ToArray();
		Assert.All(tiles, t => Assert.Contains(Enumerable.Range(0, islands.LoadedTiles.size), i => islands.LoadedTiles[i].transform.position == t));
		return tiles;
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
