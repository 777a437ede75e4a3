// Runs the game as the host program joins it: a fresh working folder (saves, PlayerPrefs), the
// host's scene, typed commands.
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
	readonly string home = Directory.GetCurrentDirectory();
	protected readonly string folder = Directory.CreateTempSubdirectory("game").FullName;
	protected Host host;

	protected Play()
	{
		Directory.SetCurrentDirectory(folder);
		UnityEngine.StandIn.Seed(7);
		host = new Host();
	}

	public void Dispose()
	{
		Directory.SetCurrentDirectory(home);
		Directory.Delete(folder, true);
	}

	// Runs the typed commands, one a line, and returns what they printed.
	protected string Run(string commands)
	{
		return string.Concat(commands.Split('\n').Select(line => host.Run(line)));
	}

	// The world-map place "x_y" as a point.
	protected static UnityEngine.Vector2 Grid(string place)
	{
		string[] xy = place.Split('_');
		return new UnityEngine.Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
	}

	// A new game in slot 1 through the story to its first save.
	protected const string NewGame = @"
		wait 1
		click Slots/1
		type CaptainName Jack
		type WorldName Tortuga
		click NewGame
		wait 8
		click Answers/1
		wait 8
		click Answers/2
		wait 8
		click Answers/3
		wait 8
		click Answers/1
		wait 4
		click Answers/2
		wait 12";
}
