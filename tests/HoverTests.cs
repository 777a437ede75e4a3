// Hover tips on the selected pirate's card (InfoLabel): a weapon slot shows the weapon card over
// the hidden commands, the hunger bar speaks its line.
using UnityEngine;
using Xunit;

public class HoverTests : Play
{
	string Hover(string name)
	{
		string[] p = Run("where " + name).Split(' ');
		return Run("mouse NGUICamera " + p[1] + " " + p[2] + "\nwait 0.2\nshow");
	}

	[Fact]
	public void HoveringTheCardShowsWeaponAndMood()
	{
		Run(NewGame);
		Pirate pi = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
		string shown = Hover("equip1");
		Assert.Contains("ShowEquipInfo/atk_text: " + (int)Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].DAMAGE + "\n", shown);
		Assert.Equal(1.2f, PauseMenu.instance.ShowEquipInfo.transform.localScale.x, 3);
		Assert.True(STATE.instance.COMMANDS.transform.localScale.x < 0.01f);
		Assert.Contains("CharSheet/Info: My stomach is full!", Hover("hunger"));
		Assert.Equal(1f, STATE.instance.COMMANDS.transform.localScale.x);
	}
}
