// Deaths: kills in the crew list, passives that act on a fatal hit, and a swimmer's path, with
// crew spawned as the game spawns them after a new game.
using System.Linq;
using UnityEngine;
using Xunit;

public class DeathTests : Play
{
	static ShipData Ship { get { return Engine.instance.OurShipDATA; } }
	static Pirate Captain { get { return Ship.Crew[Engine.instance.selected_pirate]; } }

	static Pirate Hire(float x, float y)
	{
		return Ship.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 0, new Vector3(x, y, -2), true);
	}

	// After a new game the islanders come before the captain in the crew list.
	[Fact]
	public void KillingAnIslanderListedFirstKeepsTheCaptainSelected()
	{
		Run(NewGame);
		Pirate captain = Captain;
		Ship.TakeDamage(Ship.Crew[0], 1000);
		Ship.KillPirate(Ship.Crew[0]);
		Assert.Equal(captain.name, Captain?.name);
		Assert.Contains("CharSheet/Nimi: " + captain.name, Run("wait 0.1\nshow"));
	}

	// A bomber (passive 12) dies next to a hand whose passive 1 revives him at 1 LIFE.
	[Fact]
	public void BomberDiesOnceAndHisBlastLeavesTheRevivedHandAlive()
	{
		Run(NewGame);
		Pirate bomber = Hire(-20, -6), hand = Hire(-19, -6);
		bomber.STATS.EQUIP3 = 12;
		hand.STATS.EQUIP3 = 1;
		hand.STATS.LIFE = 5;
		Ship.TakeDamage(bomber, 1000);
		Assert.Single(Engine.instance.DroppedItems, d => d == bomber.Weapon);
		Assert.Equal(1, hand.STATS.LIFE);
		Assert.Contains(hand, Enumerable.Range(0, Ship.Crew.size).Select(i => Ship.Crew[i]));
	}

	// A swimmer whose path ends where he is reaches its last waypoint and drops the path.
	[Fact]
	public void SwimmerDropsThePathAtItsLastWaypoint()
	{
		Run(NewGame);
		Pirate swimmer = Hire(-20, -8);
		Run("wait 0.1");
		Pathfinding.Path path = new Pathfinding.Path();
		path.vectorPath.Add(swimmer.prefab.transform.position);
		swimmer.OnPathComplete(path);
		Run("wait 0.2");
		Assert.Null(swimmer.path);
	}
}
