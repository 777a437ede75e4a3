/*
 * Turns a ship prefab's placeholder markers into live pieces when it starts. Each child
 * AnimateTiledTexture holds a tile id in _sprite and a position in its name. Each marker whose
 * tile is not WEB becomes crew, a chest, or a constructed tile registered in
 * ShipLibrary.instance.ITEMS, and every marker is then destroyed. The pathfinding graph is
 * rescanned once, after all markers are handled.
 */
using UnityEngine;
using System.Collections;

public class ShipReloader : MonoBehaviour {
	/// <summary>
	/// Waits 0.2 seconds, then adds a crew member one unit above the marker and parents it to this
	/// ship; ids 52 and 58 make identical calls, and 51 differs only in the third argument.
	/// </summary>
	IEnumerator AddPirate(int index, Vector3 pos) {
		yield return new WaitForSeconds(0.2f);
		// Depth moves by crew size / 1000, so with 3 crew z is -1.997.
		float z = -2f + (Engine.instance.OurShipDATA.Crew.size / 1000f);
		pos = new Vector3(pos.x, pos.y + 1, z);
		if(index == 51) {
			Pirate p = Engine.instance.OurShipDATA.AddCrew(
			    Engine.instance.LIBRARY.GenerateRandomName(), 0, 2, pos, true);
			p.prefab.transform.parent = transform;
		} else if(index == 52) {
			Pirate p = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 1, pos, true);
			p.prefab.transform.parent = transform;
		} else if(index == 58) {
			Pirate p = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(), 0, 1, pos, true);
			p.prefab.transform.parent = transform;
		}
	}
	void Start () {
		AnimateTiledTexture[] anis = GetComponentsInChildren<AnimateTiledTexture>();
		for(int i = 0; i < anis.Length; i++) {
			int tileId = anis[i]._sprite;
			bool placed = true;
			if(Engine.instance.Tiles[anis[i]._sprite].WEB == false) {
				// The name must begin with two underscore-separated numbers or float.Parse throws;
				// "3.6_2.2" becomes (4, 2) after rounding, and z becomes the tile's LAYER.
				string[] split = anis[i].name.Split('_');
				Vector3 pos = new Vector3(float.Parse(split[0]),float.Parse(split[1]),0);
				pos.x = Mathf.Round(pos.x / 1f) * 1f;
				pos.y = Mathf.Round(pos.y / 1f) * 1f;
				pos.z = Mathf.Round(pos.z / 1f) * 1f + Engine.instance.Tiles[tileId].LAYER;
				if(tileId == 51 || tileId == 52 || tileId == 58) {
					StartCoroutine(AddPirate(tileId, pos));
					placed = false;
				} else if(tileId == 53) {
					// Tile id 53 places a random prefab from IslandTile[9], half a unit below the
					// marker.
					int r = UnityEngine.Random.Range(0, IslandGenerator.instance.IslandTile[9].Prefab.Count);
					GameObject chest = Instantiate(IslandGenerator.instance.IslandTile[9].Prefab[r]) as GameObject;
					chest.transform.parent = transform;
					chest.transform.rotation = Quaternion.identity;
					chest.transform.localRotation = Quaternion.identity;
					chest.transform.eulerAngles = new Vector3(0,
		                anis[i].transform.eulerAngles.y, 0);
					chest.transform.parent = transform;
					chest.transform.position = pos + new Vector3(0, -0.5f, 0);
					chest.layer = 12;
					chest.tag = "chest";
				} else {
					GameObject tileObject = Engine.instance.ConstructTile(pos, tileId, false, true);
					// Tiles on layer 10 keep it and other tiles move to 15, but ladders are always
					// set to 12.
					if(tileObject.layer != 10) {
						tileObject.layer = 15;
					}
					if(Engine.instance.Tiles[tileId].LADDER == true) {
						tileObject.layer = 12;
					}
					tileObject.transform.rotation = Quaternion.identity;
					tileObject.transform.localRotation = Quaternion.identity;
					tileObject.transform.eulerAngles = new Vector3(0,
					 anis[i].transform.eulerAngles.y, 0);
					tileObject.transform.parent = transform;
					ShipItemData ship_item_data = tileObject.GetComponent<ShipItemData>();
					ship_item_data.team = (int)GOODTEAM.TEAM_PIRATES;
					ShipLibrary.instance.ITEMS.Add(ship_item_data);
				}
			}
			// This also runs for WEB markers, so every marker is removed.
			Destroy(anis[i].gameObject);
		}
		AstarPath.active.Scan();
	}
}
