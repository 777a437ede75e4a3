// The in-game screens of the host's scene: the pause panel and its three screens (crew
// cards with the equip picker, ship building, the world map), the radial orders menu and the move
// marker. Blank placeholders carrying only the components, names and inspector values the
// scripts read; buttons send the handler names the scripts define.
using UnityEngine;
using System.Collections.Generic;

public static partial class Scene
{
	static partial void BuildScreens()
	{
		GameObject cmd = commands.gameObject;
		Transform overlays = engine.CharOverlay.transform.parent;
		AudioClip click = sfx.CLIP.Find(s => s.CLIP.name == "click").CLIP;

		// The pause panel (Space): its header, the screens by MenuSet's menu names, the way out.
		Transform panel = state.InGameAnchors[4].transform.GetChild(0);
		pause.panel = pause.MAIN_PANEL = Add<UIPanel>(panel.gameObject);
		Add<BoxCollider>(panel.gameObject);
		pause.info = Label("INFO", panel);
		foreach (string menu in new[] { "PIRATE CREW", "WORLD MAP", "SHIP SYSTEM" })
			Button(menu, panel, cmd, "MenuSet");
		Button("MainMenu", panel, state.gameObject, "ReturnToMainMenu");
		state.Seperator1 = Slide("Seperator1", panel);
		state.Seperator2 = Slide("Seperator2", panel);
		state.Seperator3 = Slide("Seperator3", panel);

		// Crew cards go under POINT, the map under POINT2: unscaled (the map's grid steps are
		// 0.00777 units) and before the NGUI camera, which sees 2 units high at the UI root.
		Transform map = Obj("WorldMap", null, ui.position.x - 1, 0.9f, 5).transform;
		pause.POINT = Obj("POINT", map);
		pause.POINT2 = Obj("POINT2", map);

		// Crew card (PauseMenu.ShowCrew), named by crew index; its slot buttons are renamed
		// "<index>_<slot>" and sent to the Engine object.
		GameObject card = Prefab("CREWCARD");
		Label("name", card.transform);
		Label("level", card.transform);
		Add<AnimateTiledTexture>(Skin(Obj("EMBLEM", card.transform)));
		Skin(Obj("SPRITE", card.transform));
		foreach (string s in new[] { "STR", "VIT", "INT", "AGI", "DEX", "LUK", "SALARY", "LIFE", "MORALE" })
		{
			Transform stat = Obj("stat_" + s, card.transform).transform;
			Obj("value", stat);
			Label("txt_value", stat);
		}
		Obj("xp", card.transform);
		Label("perk1", card.transform);
		Label("perk2", card.transform);
		Add<UISprite>(Button("COMMAND.GRAPPLE", Obj("Command", card.transform).transform, null, "ai_grapple"));
		Slot(card, "pay", "PaySalary");
		Slot(card, "ai", "SetAI");
		Skin(Obj("weapon1", Slot(card, "eq1", "EnableEquipMelee")));
		Transform eq2 = Slot(card, "eq2", "EnableEquipRanged");
		Skin(Obj("weapon2", eq2));
		for (int i = 0; i < 6; i++)
		{
			Obj("ammo" + i, eq2);
			Obj("armed" + i, eq2);
		}
		Skin(Obj("weapon3", Slot(card, "eq3", "EnableEquipPassive")));
		pause.PirateCardPrefab = card;
		pause.AiCommandTextures = new List<Texture2D> { new Texture2D(1, 1), new Texture2D(1, 1) };
		commands.pay_salary = new AudioClip("pay_salary", 1);
		commands.potion_clip = new AudioClip("potion", 1);
		commands.upgrade_clip = new AudioClip("upgrade", 1);

		// Item cards (UICommands.ShowInfo), shown by scaling up and hidden by scaling down.
		GameObject weaponInfo = Obj("ShowEquipInfo", panel);
		foreach (string t in new[] { "atk_text", "spd_text", "knokback_text", "range_text" })
			Label(t, weaponInfo.transform);
		Skin(Obj("item", weaponInfo.transform));
		for (int i = 1; i < 7; i++)
			Add<UISprite>(Obj("star" + i, weaponInfo.transform));
		GameObject passiveInfo = Obj("ShowPassiveItemInfo", panel);
		Label("_name", passiveInfo.transform);
		Label("info", Obj("GameObject", passiveInfo.transform).transform);
		weaponInfo.transform.localScale = passiveInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
		pause.ShowEquipInfo = weaponInfo;
		pause.ShowPassiveItemInfo = passiveInfo;

		// Hover tips on the selected pirate's card (InfoLabel): the weapon slots hold the weapon
		// card at its shown size ("from") and it shrinks away ("to") once the pointer leaves; the
		// hunger and morale bars (scaled 0-4 by ShipData) become the "value" of their tips.
		TweenScale pop = Add<TweenScale>(weaponInfo);
		pop.from = new Vector3(1.2f, 1.2f, 0.01f);
		pop.to = weaponInfo.transform.localScale;
		pop.enabled = false;
		for (int i = 1; i <= 2; i++)
		{
			InfoLabel tip = Tip("equip" + i, i);
			tip.EquipInfoLabel = weaponInfo;
			tip.maWeapon = weaponInfo.transform.Find("item").gameObject;
		}
		CharSheet cs = engine.CharSheet.GetComponent<CharSheet>();
		foreach (UISprite bar in new[] { cs.Hunger, cs.Morale })
		{
			Transform tip = Tip(bar.name.ToLower(), bar == cs.Hunger ? 3 : 4).transform;
			bar.transform.parent = tip;
			bar.name = "value";
		}

		// The equip picker (UICommands.ShowEquipsToEquip): an entry per item, named by its index.
		state.MeleeEquip = Slide("MeleeEquip", panel);
		Obj("ITEM_POINTER", state.MeleeEquip.transform);
		GameObject give = Obj("PName", state.MeleeEquip.transform);
		Add<TweenScale>(give).enabled = false;
		Label("Label", give.transform);
		GameObject entry = Prefab("EQUIP_ENTRY");
		Add<AnimateTiledTexture>(Skin(Obj("ICON", entry.transform)));
		Label("COUNT", entry.transform);
		Button("equip", entry.transform, null, "FinalEquip");
		Button("back", entry.transform, null, "ShowInfo");
		engine.RandomPrefabs[2] = entry;

		// The selected pirate's unit class (the sheet is the core scene's).
		Transform classes = Obj("CLASS", engine.CharSheet.transform).transform;
		for (int g = (int)Groups.Guardian; g <= (int)Groups.Leader; g++)
			Button(g.ToString(), classes, cmd, "SetNewUnitCategory");

		// Ship building: the categories (Tile.CATEGORY), the inventory (PauseMenu.DisplayCategory
		// names each entry by its tile index), the tooltip and the building marks.
		state.ShipSystem = Slide("SHIPSYSTEM", panel);
		foreach (string category in new[] { "hull", "ship", "food", "goods" })
			Button(category, state.ShipSystem.transform, cmd, "ShipCategorySet");
		state.SHIPITEMPOINTER = Obj("SHIPITEMPOINTER", state.ShipSystem.transform);
		GameObject item = Prefab("SHIPITEM");
		Add<AnimateTiledTexture>(Skin(Obj("ICON", item.transform)));
		Label("COUNT", item.transform);
		Add<UIButtonSound>(Button("BUTTON", item.transform, null, "SetPaintTile")).audioClip = click;
		Button("INFO", item.transform, null, "PaintInfo");
		Button("HIDE", item.transform, null, "PaintInfoHide");
		state.SHIPITEM_PREFAB = item;
		engine.ShipBuildTooltipOverlay = Add<UIPanel>(Label("ShipBuildTooltipOverlay", overlays).gameObject);
		engine.ShipBuildTooltipOverlay.transform.position = new Vector3(10000, 1000, 1000);
		pause.SHIPBUILD_INFOLABEL = Label("Label", Obj("SHIPBUILD_INFO", null, 1000, 1000, 1000).transform);
		engine.AllowArea = Skin(Prefab("ALLOWAREA"));
		engine.SAILPREFAB = Skin(Prefab("SAILPREFAB"));
		// The building grid's mouse catcher rides on HITZONE, far behind everything in play until
		// ship building pulls HITZONE to z -100: the mask is then at z -40, 10 units in front of
		// the main camera (z -50), so the camera's ray meets it first.
		GameObject mask = Obj("MASK", engine.HITZONE.transform, -15, -3, 60);
		mask.tag = "mask";
		Add<BoxCollider>(mask).size = new Vector3(40, 20, 1);

		// World map (PauseMenu.ShowWorldMap): backdrop, island/ship/marker tile, route marker and
		// its dots and the hover overlay (the scan ring RADIUS is the core scene's).
		GameObject back = Skin(Prefab("MAP_BACK"));
		back.tag = "world_map";
		Add<BoxCollider>(back).size = new Vector3(4, 4, 0.1f); // covers the 2x2 grid at POINT2
		Skin(Obj("GRID", back.transform));
		pause.MAP_BACK = back;
		pause.MAP_BACK2 = Skin(Prefab("MAP_BACK2"));
		pause.backmat = new Material();
		GameObject mapTile = Prefab("MAPTILE");
		Add<AnimateTiledTexture>(Skin(Obj("ICON", mapTile.transform)));
		pause.WorldMapTiles = new List<GameObject> { mapTile };
		pause.TravelPoint = Add<TrailRenderer>(Prefab("TravelPoint"));
		pause.TravelDot = Skin(Prefab("TravelDot"));
		engine.MapOverlay = Overlay("MapOverlay", overlays);

		// Orders: the radial menu (opened by a right click) and the marker a move leaves.
		GameObject ring = Obj("RadialOverlay", null, 10000, 10000, 10000);
		engine.RadialOverlay = Add<UIPanel>(ring);
		Add<DrawUpdateAutomator>(ring); // redraws the panel while its TweenScale grows it
		Add<TweenScale>(ring).enabled = false;
		radial = Add<RadialController>(ring);
		radial.MainCategory = Obj("MAIN", ring.transform);
		Button("SAIL", radial.MainCategory.transform, ring, "OPEN");
		Button("ORDERS", radial.MainCategory.transform, ring, "OPEN");
		Transform orders = Obj("ORDERS", ring.transform).transform;
		radial.CommandsCategories = new List<GameObject> { orders.gameObject };
		Button("GRAPPLE", orders, ring, "COMMAND_GRAPPLE");
		Button("HOSTILE", orders, ring, "COMMAND_ATTACK");
		Button("REPRIMAND", orders, ring, "COMMAND_REPRIMAND");
		Button("CHEST", orders, ring, "COMMAND_OPENCHEST");
		Button("BACK", orders, ring, "MAIN");
		pause.ActionTrail = Add<TrailRenderer>(Prefab("ActionTrail")).gameObject;
		pause.ActionTrailEnd = Brief("ActionTrailEnd", 1);
		TrailEnd trails = Add<TrailEnd>(pause.ActionTrailEnd);
		trails.Trail1 = Add<TrailRenderer>(Obj("Trail1", pause.ActionTrailEnd.transform));
		trails.Trail2 = Add<TrailRenderer>(Obj("Trail2", pause.ActionTrailEnd.transform));
	}

	// A hover spot of 60 NGUI pixels on the selected pirate's card, the n-th in its row.
	static InfoLabel Tip(string name, int n)
	{
		GameObject go = Obj(name, engine.CharSheet.transform, 80 * n, 150);
		Add<BoxCollider>(go).size = new Vector3(60, 60, 1);
		return Add<InfoLabel>(go);
	}

	// A TweenPosition panel, still until played.
	static TweenPosition Slide(string name, Transform parent)
	{
		TweenPosition slide = Add<TweenPosition>(Obj(name, parent));
		slide.enabled = false;
		return slide;
	}

	// A crew-card slot: its button, and below it the hover messages (ShowInfo, then HideInfo
	// under that), so each can be clicked on its own once ShowCrew has named them all alike.
	static Transform Slot(GameObject card, string name, string function)
	{
		Transform slot = Obj(name, card.transform).transform;
		Transform button = Button("button", slot, null, function).transform;
		Button("hide", Button("info", button, null, "ShowInfo").transform, null, "HideInfo");
		return slot;
	}
}
