using System.IO;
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
}
