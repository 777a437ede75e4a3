// The game's flow around play: story events at sea, back to the main menu, game over, music and
// sounds, credits and quit, the clock and sky.
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

public class FlowTests : Play
{
	[Fact]
	public void AStoryEventAtSeaIsAnsweredAndCloses()
	{
		Run(NewGame);
		ShipData ship = Engine.instance.OurShipDATA;
		STATE.instance.SHIPS.Clear(); // open sea: no ship on the way
		// The captain and Bill on a deck beside the island (built as ship building does; crew left on
		// the island would fall into the sea when the ship leaves it), a place on the world map (it
		// recentres half a second of real time after it opens), Sail, and the first leg of the
		// voyage to a sea point, where a crew event comes up.
		for (int x = -17; x <= -13; x++) Engine.instance.ConstructTile(new Vector3(x, -7, 0), 1, true, false);
		Pirate bill = ship.AddCrew("Bill Bones", 0, 0, ship.ShipCenter(), true);
		Run("mouse MainCamera -15 -6.5\npress 0\nrelease 0\nwait 10\nkey Space\nwait 1\nclick WORLD MAP\nwait 1");
		Thread.Sleep(600);
		Run("wait 0.1");
		Vector3 place = PauseMenu.instance.MapLocations.First(a => a.transform.localScale.x > 0.01f && a.name != Simulation.instance.X + "_" + Simulation.instance.Y).transform.position;
		Run("mouse NGUICamera " + place.x + " " + place.y + "\nwait 0.1\npress 0\nrelease 0\nclick WORLD MAP\nkey Space\nwait 1");
		Vector3 at = ship.Crew[Engine.instance.selected_pirate].prefab.transform.position;
		string asked = Run("mouse MainCamera " + at.x + " " + at.y + "\npress 1\nrelease 1\nclick MAIN/SAIL\nkey Space\nwait 30\nshow");
		// This world's event: he would be another class, and answer 2 makes him one.
		Match wish = Regex.Match(asked, "Story/Panel/Text: Bill Bones thinks he can become a good (.+)!\n");
		Assert.True(wish.Success);
		Assert.Contains("Story/Panel/Answers/2: Let him change profession", asked);
		string told = Run("click Answers/2\nwait 6\nshow");
		TextLibrary library = Engine.instance.LIBRARY;
		Assert.Contains(library.AgreeMessages.Concat(library.NegativeMessages), m => told.Contains("Story/Panel/Text: " + m + "\n"));
		Assert.Equal(wish.Groups[1].Value, Engine.instance.ClassNames[bill.STATS.GROUP]);
		Assert.Contains("Story/Panel/Answers/2: Close", told);
		Assert.DoesNotContain("Story/Panel", Run("click Answers/2\nwait 4\nshow"));
		Assert.False(STATE.instance.story.writing);
	}

	// Right after a theft event the next crew event is picked again; when the pick lands on the theft
	// once more it is turned down as a repeat, and no gold goes with it. Bill, a thief, is the only
	// hand; the pick is made as PirateStory(-1) makes it, with StoryWriter's memory of the last event
	// set to the theft (5) each time.
	[Fact]
	public void ATheftPickedAgainAsARepeatTakesNoGold()
	{
		Run(NewGame);
		ShipData ship = Engine.instance.OurShipDATA;
		Stats bill = ship.AddCrew("Bill Bones", 0, 0, ship.ShipCenter(), true).STATS;
		bill.ABILITY1 = bill.ABILITY2 = "Thief";
		ship.GOLD = 10000;
		StoryWriter story = STATE.instance.story;
		for (int i = 0; i < 30; i++)
		{
			Set(story, "old_event", 5);
			Set(story, "EVENT_ID", -1);
			story.PirateStoryLogic(false, 0);
			Assert.Equal(10000, ship.GOLD);
		}
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	[Fact]
	public void ThePauseScreenSavesAndReturnsToTheMainMenu()
	{
		Run(NewGame);
		string[] first = File.ReadAllLines("1.save");
		Run("wait 5\nkey Space\nwait 1");
		Assert.True(Simulation.instance.pause);
		string menu = Run("click MainMenu\nwait 4\nshow");
		Assert.Contains("Slots/1/Label: Jack | Tortuga | ", menu);
		Assert.Contains("Menu/NewGame: New Game", menu);
		Assert.DoesNotContain("Gold:", menu);
		string[] save = File.ReadAllLines("1.save");
		Assert.Equal("Jack", save[0]);
		Assert.NotEqual(first[2], save[2]); // the clock of the return, not of the first save
		// The menu's new scene runs one clock, a game minute each 0.25 s, not two.
		int minute = Simulation.instance.minute;
		Run("wait 5");
		Assert.InRange((Simulation.instance.minute - minute + 60) % 60, 18, 22);
	}

	[Fact]
	public void TheCaptainsDeathEndsTheGameAndEscapeLeaves()
	{
		Run(NewGame);
		ShipData ship = Engine.instance.OurShipDATA;
		Pirate captain = Enumerable.Range(0, ship.Crew.size).Select(i => ship.Crew[i]).First(p => p.STATS.GROUP == 10);
		ship.TakeDamage(captain, 1000);
		string over = Run("wait 1\nshow");
		Assert.Contains("GAMEOVER: GAME OVER", over);
		Assert.Contains("GAMEOVER.INFO: Press Escape to return to the main menu", over);
		Run("key Space\nwait 1");
		Assert.False(Simulation.instance.pause);
		string menu = Run("key Escape\nwait 4\nshow");
		Assert.Contains("Slots/1/Label: Free Data Slot 1", menu);
		Assert.Equal("", File.ReadAllText("1.save"));
	}

	[Fact]
	public void MusicFollowsTheAreaAndTheOptionsSetTheVolumes()
	{
		string menu = Run("wait 1\nslide Options/music 0.25\nslide Options/sfx 0.5\nwait 0.5\nshow");
		Assert.Contains("sound: adventure (loop)", menu);
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("options_music"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("options_sfx"));
		Assert.Equal(0.25f, SFX.instance.sources.Find(s => s.clip.name == "adventure").volume, 3);
		// Stopped in the menu, the music fades out for good: the menu's upkeep of the music volume
		// leaves a fading loop alone.
		SFX.instance.StopClip("adventure");
		Assert.DoesNotContain("sound: adventure", Run("wait 2\nshow"));

		Run(NewGame);
		string island = IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][2];
		Assert.Contains("sound: " + island + " (loop)", Run("show"));
		// Out to open sea: the island's music fades out and the gulls take over.
		IslandGenerator.instance.SailToArea(1, 1);
		string sea = Run("wait 3\nshow");
		Assert.Contains("sound: gulls (loop)", sea);
		Assert.DoesNotContain(island, sea);
		// The story's typing clicks went through the pool; its sources free up for new sounds.
		Assert.InRange(SFX.instance.sources.Count, 1, SFX.instance.MaxSourcesAllowed);
		Assert.Contains("sound: pause\n", Run("key Space\nshow"));
		Assert.Equal(0.5f, SFX.instance.sources.Find(s => s.isPlaying && s.clip.name == "pause").volume, 3);
	}

	[Fact]
	public void CreditsShowAndQuitEndsTheGame()
	{
		Assert.Contains("Menu/CreditsPage: Credits | UI: NGUI 2", Run("wait 1\nclick Credits\nwait 1\nshow"));
		Assert.DoesNotContain("CreditsPage", Run("click Credits\nwait 1\nshow"));
		Run("click Quit");
		Assert.True(host.Ended);
	}

	[Fact]
	public void TheClockRunsAndTheSkyTurnsFromDayToNight()
	{
		Run(NewGame);
		Simulation sim = Simulation.instance;
		CC_PhotoFilter filter = Engine.instance.MAINCAMERA_PHOTOFILTER;
		Assert.Contains("Date: 01.01.0001", Run("show"));
		Assert.Equal(7, sim.hour);
		Assert.Equal(Color.blue, filter.color);
		Assert.InRange(filter.density, 0.1f, 0.4f);
		Vector3 sun = sim.Sun.transform.localPosition;
		// Full day from 10:00: no filter, the sun has moved on.
		string day = Run("wait 45\nshow");
		Assert.Contains("Time: " + sim.hour.ToString("00") + ":", day);
		Assert.InRange(sim.hour, 10, 11);
		Assert.Equal(0f, filter.density);
		Assert.Equal(Color.red, filter.color);
		Assert.NotEqual(sun, sim.Sun.transform.localPosition);
		// Late at night (a long wait put short): past midnight the date turns, the night shows.
		sim.hour = 23;
		sim.minute = 50;
		string night = Run("wait 5\nshow");
		Assert.Contains("Date: 02.01.0001", night);
		Assert.True(sim.night);
		Assert.Equal(0.5f, filter.density);
		Assert.Equal(0.3f, sim.Night.renderer.material.GetColor("_TintColor").a, 3);
		Assert.Contains("sound: island_night (loop)", night);
	}
}
