/*
 * Answers crew and inventory questions about Engine.instance.OurShipDATA and turns shop prices
 * into final buy and sell values. Every method rescans the Crew or ITEMS list on each call, so
 * results reflect the lists at that moment. Most crew queries count only members whose STATS.TEAM
 * is 0, and the buy price uses the best INT and DEX among them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimulationLogics
{
    public SimulationLogics()
    {
    }
	internal int GetBestDex()
	{
		// Starting at 0 means the result is 0 when there are no TEAM 0 members or none has DEX
		// above 0. The highest value is truncated to int.
		int result = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && result < Engine.instance.OurShipDATA.Crew[i].STATS.DEX)
				result = (int)Engine.instance.OurShipDATA.Crew[i].STATS.DEX;
		}
		return result;
	}

	internal int GetPassiveItemAmount(int index)
	{
		// The loop does not stop early, so if several passive entries share the index, the last
		// one's amount is returned. The result is 0 when nothing matches.
		int result = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
		{
			if (Engine.instance.OurShipDATA.ITEMS[i].category == "passive" && Engine.instance.OurShipDATA.ITEMS[i].index == index)
			{
				result = Engine.instance.OurShipDATA.ITEMS[i].amount;
			}
		}
		return result;
	}

	internal void SetPassiveItemAmount(int index, int amount)
	{
		// A positive amount is added to the first matching passive entry, or a new entry is
		// appended. A zero or negative amount is added to the first match, which is removed once
		// it reaches 0 or less; for example, 3 plus -5 removes it. With no match, nothing happens.
		if (amount > 0)
		{
			bool found = false;
			for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
			{
				if (Engine.instance.OurShipDATA.ITEMS[i].category == "passive" && Engine.instance.OurShipDATA.ITEMS[i].index == index)
				{
					Engine.instance.OurShipDATA.ITEMS[i].amount += amount;
					found = true;
					break;
				}
			}
			if (!found)
			{
				Item item = new Item();
				item.index = index;
				item.category = "passive";
				item.amount = amount;
				Engine.instance.OurShipDATA.ITEMS.Add(item);
			}
		}
		else
		{
			for (int j = 0; j < Engine.instance.OurShipDATA.ITEMS.size; j++)
			{
				if (Engine.instance.OurShipDATA.ITEMS[j].category == "passive" && Engine.instance.OurShipDATA.ITEMS[j].index == index)
				{
					Engine.instance.OurShipDATA.ITEMS[j].amount += amount;
					if (Engine.instance.OurShipDATA.ITEMS[j].amount <= 0)
					{
						Engine.instance.OurShipDATA.ITEMS.RemoveAt(j);
					}
					break;
				}
			}
		}
	}

	internal int GetBestInt()
	{
		int result = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && result < Engine.instance.OurShipDATA.Crew[i].STATS.INT)
				result = (int)Engine.instance.OurShipDATA.Crew[i].STATS.INT;
		}
		return result;
	}

	internal int GetCombinedLevels()
	{
		int result = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
				result += (int)Engine.instance.OurShipDATA.Crew[i].STATS.AGE;
		}
		return result;
	}

	internal int GetCrewSize()
	{
		int result = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
				result++;
		}
		return result;
	}

	internal List<int> GetCrewIndexes(int team)
	{
		List<int> result = new List<int>();
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			// The values are positions in Crew at call time, so they go stale if the list is
			// reordered or shrinks. Members with GROUP 10 are left out.
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == team && Engine.instance.OurShipDATA.Crew[i].STATS.GROUP != 10)
			{
				result.Add(i);
			}
		}
		return result;
	}

	internal int GetClassSize(int _class)
	{
		int result = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && Engine.instance.OurShipDATA.Crew[i].STATS.GROUP == _class)
				result++;
		}
		return result;
	}

	internal bool AnyEnemy()
	{
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 2)
				return true;
		}
		return false;
	}

	internal bool AnyAllys()
	{
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 1)
				return true;
		}
		return false;
	}

	internal int OurAvgLevels()
	{
		int result = 0;
		int count = 0;
		for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
		{
			if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
			{
				result += (int)Engine.instance.OurShipDATA.Crew[i].STATS.AGE;
				count++;
			}
		}
		// This guards the division. Each AGE is truncated before summing, so ages 3 and 4 give 7 /
		// 2 = 3.
		if (count == 0)
		{
			return 0;
		}
		result /= count;
		return result;
	}

	internal int GetFinalShopPrice(int price)
	{
		// The integer math runs left to right. A price of 250 with best INT 30 and best DEX 20
		// gives 250/100 = 2, times 50 = 100, /25 = 4, so 246. Any price under 100 gets no
		// discount.
		return price - price / 100 * (GetBestInt() + GetBestDex()) / 25;
	}

	internal int GetFinalShopSellPrice(int price)
	{
		// The division truncates, so 95 sells for 9 and anything under 10 sells for 0.
		return price / 10;
	}
}
