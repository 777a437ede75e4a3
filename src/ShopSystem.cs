using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists a town shop's offers, the tavern crowd for hire, or the ship's inventory for sale, one
/// ShopItem each under ENTRIES. Each entry's BUY button sends Buy to this object; the button is
/// named "tile_id", "wep_id" (melee), "rwep_id" (ranged), "hire_crewindex" or "sell_itemsindex"
/// so Buy knows the deal.
/// </summary>
public class ShopSystem : MonoBehaviour {
	public static ShopSystem instance;
	public GameObject SHOPITEM_PREFAB;
	public Transform ENTRIES;
	internal List<GameObject> shown = new List<GameObject>();
	internal string data = string.Empty;
	internal bool selling;

	void Start() {
		instance = this;
	}

	/// <summary>
	/// data is "kind&lt;id&lt;id&lt;..." as IslandGenerator writes it: tile indices for food_shop,
	/// ships_shop and goods_shop, WeaponProgression WEAPON_IDs for weapon_shop, none for tavern_shop.
	/// </summary>
	public void OpenShop(string _data) {
		data = _data;
		selling = false;
		Clear();
		ShipData ship = Engine.instance.OurShipDATA;
		string[] parts = data.Split(new char[] {'<'}, System.StringSplitOptions.RemoveEmptyEntries);
		if(parts.Length == 0) return;
		if(parts[0] == "tavern_shop") {
			for(int i = 0; i < ship.Crew.size; i++) {
				Stats st = ship.Crew[i].STATS;
				if(st.TEAM == 3) {
					AddEntry("hire_" + i, ship.Crew[i].name.ToUpper(), (int)st.SALARY,
					         Engine.instance.ClassNames[st.BASE_GROUP], "LEVEL " + (int)st.AGE);
				}
			}
			return;
		}
		for(int a = 1; a < parts.Length; a++) {
			int id = int.Parse(parts[a]);
			if(parts[0] == "weapon_shop") {
				// Melee and ranged templates share WEAPON_IDs: an id offers both, the ranged one
				// ("rwep_id") once the crew's combined levels unlock it.
				for(int r = 0; r < 2; r++) {
					WeaponProgression wp = Progression(id, r == 0 ? "melee" : "ranged");
					if(wp == null || r == 1 && wp.COMBINED_LV_REQUIRED > ship.SIM_LOGIC.GetCombinedLevels()) continue;
					WeaponTemplate w = Template(wp);
					AddEntry((r == 0 ? "wep_" : "rwep_") + id, w.TAG.ToUpper(), ship.SIM_LOGIC.GetFinalShopPrice(WeaponPrice(w)),
					         "DAMAGE " + (int)w.DAMAGE[0] + "  RANGE " + string.Format("{0:0.00}", w.RANGE[0] / 100f),
					         wp.TAG == "ranged" ? "AMMO " + w.AMMO[0] : "DELAY " + string.Format("{0:0.00}", w.DELAY[0]));
				}
			} else {
				Tile t = Engine.instance.Tiles[id];
				AddEntry("tile_" + id, t.NAME, ship.SIM_LOGIC.GetFinalShopPrice(t.COST), t.INFO, t.FUNNY);
			}
		}
	}

	/// <summary>
	/// Lists OurShipDATA.ITEMS, each at a tenth of its price.
	/// </summary>
	public void OpenShopSell() {
		selling = true;
		Clear();
		ShipData ship = Engine.instance.OurShipDATA;
		for(int i = 0; i < ship.ITEMS.size; i++) {
			Item it = ship.ITEMS[i];
			string title;
			if(it.category == "tiles") title = Engine.instance.Tiles[it.index].NAME;
			else if(it.category == "wep" || it.category == "r wep") title = Engine.instance.Equips.ITEMS[it.index].WEAPON_NAME.ToUpper();
			else title = Engine.instance.Equips.PassiveItems[it.index].TAG.ToUpper();
			AddEntry("sell_" + i, title, ship.SIM_LOGIC.GetFinalShopSellPrice(ItemPrice(it)), "AMOUNT " + it.amount, string.Empty);
		}
	}

	/// <summary>
	/// The BUY button of an entry: buys, hires or sells what its name says. Buying and hiring
	/// need GOLD at least the price; otherwise nothing changes.
	/// </summary>
	public void Buy(Transform caller) {
		ShipData ship = Engine.instance.OurShipDATA;
		string[] split = caller.name.Split('_');
		int id = int.Parse(split[1]);
		if(split[0] == "sell") {
			if(id >= ship.ITEMS.size) return;
			Item it = ship.ITEMS[id];
			ship.GOLD += ship.SIM_LOGIC.GetFinalShopSellPrice(ItemPrice(it));
			it.amount--;
			if(it.amount <= 0) ship.ITEMS.RemoveAt(id);
			SFX.instance.PlaySound("coin1");
			OpenShopSell();
			return;
		}
		int price;
		WeaponProgression wp = null;
		if(split[0] == "hire") {
			if(id >= ship.Crew.size || ship.Crew[id].STATS.TEAM != 3) return;
			price = (int)ship.Crew[id].STATS.SALARY;
		} else if(split[0] == "wep" || split[0] == "rwep") {
			wp = Progression(id, split[0] == "wep" ? "melee" : "ranged");
			price = ship.SIM_LOGIC.GetFinalShopPrice(WeaponPrice(Template(wp)));
		} else {
			price = ship.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[id].COST);
		}
		if(ship.GOLD < price) return;

		if(split[0] == "hire") {
			Pirate pi = ship.Crew[id];
			pi.STATS.TEAM = 0;
			pi.STATS.GROUP = pi.STATS.BASE_GROUP;
			pi.SetGroup(pi.STATS.BASE_GROUP);
			pi.STATS.BOUNDTO = Vector3.zero;
			pi.STATS.BOUNDTO_RANGE = 0;
			IslandGenerator.instance.RemovePirateFromIslandRegistery(pi.name);
		} else if(wp != null) {
			// The maxLevel is the entry's own level, so GenerateWeapon always has a candidate; the
			// forcedTemplate then picks this template.
			int index = Engine.instance.Equips.GenerateWeapon(wp.TAG == "melee", wp.LV_REQUIRED, 0, id);
			if(index == -1) return;
			Engine.instance.Equips.ITEMS[index].PRICE = WeaponPrice(Template(wp));
			Item it = new Item();
			it.index = index;
			it.category = wp.TAG == "ranged" ? "r wep" : "wep";
			it.amount = 1;
			ship.ITEMS.Add(it);
		} else {
			Engine.instance.AddTileFromInventory(id, 1);
		}
		ship.GOLD -= price;
		SFX.instance.PlaySound("coin1");
		OpenShop(data);
	}

	void Clear() {
		for(int i = 0; i < shown.Count; i++) {
			Destroy(shown[i]);
		}
		shown.Clear();
	}

	// One entry per row, 2 units apart, its BUY button named after the deal.
	void AddEntry(string deal, string info, int price, string desc1, string desc2) {
		GameObject go = Instantiate(SHOPITEM_PREFAB) as GameObject;
		go.transform.parent = ENTRIES;
		go.transform.localPosition = new Vector3(0, -shown.Count * 2, 0);
		go.transform.localScale = Vector3.one;
		shown.Add(go);
		ShopItem item = go.GetComponent<ShopItem>();
		item.INFO.text = info;
		item.PRICE.text = price.ToString();
		item.DESC1.text = desc1;
		item.DESC2.text = desc2;
		UIButtonMessage[] buttons = item.BUY.GetComponentsInChildren<UIButtonMessage>();
		for(int p = 0; p < buttons.Length; p++) {
			buttons[p].target = gameObject;
			buttons[p].functionName = "Buy";
			buttons[p].name = deal;
		}
	}

	// The first WeaponProgression entry of a weapon shop id with that TAG ("melee" or "ranged").
	WeaponProgression Progression(int id, string tag) {
		List<WeaponProgression> list = Engine.instance.Equips.WeaponProgression;
		for(int i = 0; i < list.Count; i++) {
			if(list[i].WEAPON_ID == id && list[i].TAG == tag) return list[i];
		}
		return null;
	}

	WeaponTemplate Template(WeaponProgression wp) {
		if(wp.TAG == "ranged") return Engine.instance.Equips.RangedWeapons[wp.WEAPON_ID];
		return Engine.instance.Equips.Weapons[wp.WEAPON_ID];
	}

	// Templates carry no price: ten gold per point of the template's minimum damage, DAMAGE[0].
	int WeaponPrice(WeaponTemplate w) {
		return (int)(w.DAMAGE[0] * 10);
	}

	int ItemPrice(Item it) {
		if(it.category == "tiles") return Engine.instance.Tiles[it.index].COST;
		if(it.category == "wep" || it.category == "r wep") return (int)Engine.instance.Equips.ITEMS[it.index].PRICE;
		return 0;
	}
}
