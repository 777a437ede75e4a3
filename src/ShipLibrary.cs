/*
 * Replaces the current ship. CreateShip destroys every piece listed in ITEMS, picks a prefab that
 * matches the current encounter's difficulty, and instantiates it under the island generator.
 * ShipReloader.Start refills ITEMS as the new pieces are built.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ShipLibraryItem {
	public string TAG;
	public GameObject Prefab;
	public int rank;
	public int boss = -1;
}
public class ShipLibrary : MonoBehaviour {
	public List<ShipItemData> ITEMS = new List<ShipItemData>();
	public List<ShipLibraryItem> ShipPrefabs = new List<ShipLibraryItem>();
	internal int SHIP_ENCOUNTER_ID = -1;
	internal int temp_ship_encounter_id = -1;
	public static ShipLibrary instance;
	void Start() {
		instance = this;
	}
	/// <summary>
	/// SHIP_ENCOUNTER_ID must be a valid index into STATE.instance.SHIPS before this is called; a
	/// special_index other than -1 replaces the random choice.
	/// </summary>
	internal void CreateShip(int special_index) {
		Light2D sunLight = Simulation.instance.SunLight;
		// Sets the village bits in the shadow layer; a repeated call leaves them set.
		sunLight.ShadowLayer = sunLight.ShadowLayer | (int)Engine.instance.villagelayermask;
		for(int i = 0; i < ITEMS.Count; i++) {
			if(ITEMS[i] != null) {
				if(ITEMS[i].gameObject != null) {
					Destroy(ITEMS[i].gameObject);
				}
			}
		}
		ITEMS.Clear();
		List<int> available = new List<int>();
		int difficulty = STATE.instance.SHIPS[SHIP_ENCOUNTER_ID].dificulty;
		for(int i = 0; i < ShipPrefabs.Count; i++) {
			// Difficulties above 999 are matched against the boss field and the rest against rank;
			// for rank 2 with rank-2 prefabs at indices 3 and 5, one of those two is picked at
			// random.
			if(difficulty > 999) {
				if(ShipPrefabs[i].boss == difficulty) {
					available.Add(i);
				}
			} else {
				if(ShipPrefabs[i].rank == difficulty) {
					available.Add(i);
				}
			}
		}
		// When nothing matches, the first prefab is used.
		if(available.Count == 0) {
			available.Add(0);
		}
		int prefabIndex = available[Random.Range(0, available.Count)];
		if(special_index != -1) {
			prefabIndex = special_index;
		}
		GameObject ship = Instantiate(ShipPrefabs[prefabIndex].Prefab) as GameObject;
		ship.transform.parent = IslandGenerator.instance.transform;
		ship.transform.position = new Vector3(5, 0, 0);
	}
}
