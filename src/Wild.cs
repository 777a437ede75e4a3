using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Wildlife and distant scenery around our ship. SpawnNewDistant runs on every area change: it
/// removes the earlier spawns, then places the scenery of the area (main land or open sea), the
/// wildlife, and fish in the water along the ship, so a fisher on board has one within reach. When
/// the ship grows, the fish follow its new span.
/// </summary>
public class Wild : MonoBehaviour {

	public static Wild instance;

	// Prefabs set in the scene. A prefab's own position gives its place: x is an offset from the
	// ship's middle, y and z are kept (fish below the waterline at y -7). Each may carry a
	// WildSpawn with its index; one without gets a WildSpawn of index 1 for fish, 0 otherwise.
	public List<GameObject> Distant = new List<GameObject>();         // open-sea scenery, one of each
	public List<GameObject> DistantMainland = new List<GameObject>(); // scenery at an island, one of each
	public List<GameObject> Wildlife = new List<GameObject>();        // creatures about the ship, one of each
	public List<GameObject> Fish = new List<GameObject>();            // fish, one picked per spot
	// A fish every 2 units, from 1 before the ship's first tile to 1 past its last, so a fisher
	// (standing within 0.75 of a tile) always has one within 2 units in x.
	public float FishSpacing = 2f;

	internal List<WildSpawn> SpawnedWilds = new List<WildSpawn>();
	// The x of the first and last fish laid along the ship, and the ship's child count then (-1
	// before an area is loaded).
	float fishFirst, fishLast;
	int shipSeen = -1;

	void Start() {
		instance = this;
	}

	public void SpawnNewDistant(bool mainland) {
		for (int i = 0; i < SpawnedWilds.Count; i++)
			if (SpawnedWilds[i] != null) Destroy(SpawnedWilds[i].gameObject);
		SpawnedWilds.Clear();

		float min, max;
		ShipSpan(out min, out max);
		float mid = (min + max) / 2f;

		List<GameObject> scenery = mainland ? DistantMainland : Distant;
		for (int i = 0; i < scenery.Count; i++)
			Spawn(scenery[i], mid + scenery[i].transform.position.x + Random.Range(-10f, 10f), 0);
		for (int i = 0; i < Wildlife.Count; i++)
			Spawn(Wildlife[i], mid + Wildlife[i].transform.position.x + Random.Range(-5f, 5f), 0);
		fishFirst = min - 1f;
		fishLast = fishFirst - FishSpacing;
		FishAlong();
	}

	// The ship's span in x from its tiles (they sit at world positions; building starts at -17).
	void ShipSpan(out float min, out float max) {
		min = max = -17f;
		ShipItemData[] tiles = Engine.instance.OurShip.GetComponentsInChildren<ShipItemData>();
		for (int i = 0; i < tiles.Length; i++) {
			float x = tiles[i].transform.position.x;
			if (i == 0 || x < min) min = x;
			if (i == 0 || x > max) max = x;
		}
	}

	// Lays more fish beyond the first and last ones until they reach 1 past the ship's ends.
	void FishAlong() {
		shipSeen = Engine.instance.OurShip.transform.childCount;
		if (Fish.Count == 0) return;
		float min, max;
		ShipSpan(out min, out max);
		while (fishFirst - FishSpacing >= min - 1f)
			Spawn(Fish[Random.Range(0, Fish.Count)], fishFirst -= FishSpacing, 1);
		while (fishLast + FishSpacing <= max + 1f)
			Spawn(Fish[Random.Range(0, Fish.Count)], fishLast += FishSpacing, 1);
	}

	void Spawn(GameObject prefab, float x, int index) {
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.position = new Vector3(x, prefab.transform.position.y, prefab.transform.position.z);
		WildSpawn w = go.GetComponent<WildSpawn>();
		if (w == null) {
			w = go.AddComponent<WildSpawn>();
			w.index = index;
		}
		SpawnedWilds.Add(w);
	}

	// A caught creature glides to its catched point and is removed there; a new fish takes the
	// caught one's place below the fisher. Tiles built or removed since the fish were laid may
	// widen the ship.
	void Update() {
		if (shipSeen >= 0 && Engine.instance.OurShip.transform.childCount != shipSeen) FishAlong();
		for (int i = SpawnedWilds.Count - 1; i >= 0; i--) {
			WildSpawn w = SpawnedWilds[i];
			if (w == null) { SpawnedWilds.RemoveAt(i); continue; }
			if (w.catched == Vector3.zero) continue;
			w.transform.position = Vector3.Lerp(w.transform.position, w.catched, 0.2f);
			if (Vector3.Distance(w.transform.position, w.catched) < 0.1f) {
				SpawnedWilds.RemoveAt(i);
				if (w.index == 1 && Fish.Count > 0) Spawn(Fish[Random.Range(0, Fish.Count)], w.catched.x, 1);
				Destroy(w.gameObject);
			}
		}
	}
}
