/*
 * Builds side-view island areas from tile prefabs and records every placed object as a
 * comma-separated text entry, so an area can later be rebuilt object for object. RawIslandData
 * holds one record per location, and the shared index field picks the record that AddToRawData,
 * OpenChest, the spawners and UpdateMusic work on, so it must be set before any of them run.
 * GenerateIslandTrunk writes a record's header. GenerateIsland then lays ground, a village band,
 * props and a chest, calls GenerateHouse for buildings and shops, and then spawns or reloads the
 * inhabitants, whose blueprints live in header slot 3. SailToArea tears down the current area and
 * calls GenerateIslandMemory, which either regenerates a sparse record or reinstantiates every
 * stored entry, while OpenChest rewrites a looted chest's entry so that rebuild skips it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class IslandGenerator : MonoBehaviour
{
	/// <summary>
	/// Position of the current area's record in RawIslandData. AddToRawData, OpenChest, the
	/// spawners, RemovePirateFromIslandRegistery and UpdateMusic all act on RawIslandData[index],
	/// so it has to point at the right record before any of them runs. UpdateMusic treats 0 as the
	/// area that plays gull sounds.
	/// </summary>
	internal int index = 0;
	/// <summary>
	/// Menu layout number, drawn as 1 or 2 in Start because the integer Random.Range excludes its
	/// upper bound. GenerateShowcase uses it to choose between two menu islands.
	/// </summary>
	internal int MENU_STYLE = 0;
	public bool showcaseStatus = false;
	/// <summary>
	/// Time.time at which Update reloads the scene; 0 means no reload is scheduled.
	/// </summary>
	float showcaseReloadTime = 0.0F;

	/// <summary>
	/// Music names drawn at random when a record is created: town music for types 1 and 999, island
	/// music for type 0. The chosen name is stored in slot 2 and played by GenerateIslandMemory and
	/// UpdateMusic.
	/// </summary>
	internal string[] music_town = new string[] {"happy_island"};
	internal string[] music_island = new string[] {"jungle"};


	public bool menu = false;
	/// <summary>
	/// Assigned in Start, so it is null until this component's Start has run.
	/// </summary>
	public static IslandGenerator instance = null;

	/// <summary>
	/// Every live object of the current area, whether placed by generation or rebuilt from memory.
	/// SailToArea and CleanGameStateForNewGame destroy them all, and OpenChest searches it for the
	/// chest object to remove.
	/// </summary>
	internal BetterList<GameObject> LoadedTiles  = new BetterList <GameObject>();
	/// <summary>
	/// One record per known area. Slots 0 to 7 are the header written by GenerateIslandTrunk: name,
	/// "x_y" location, music, inhabitant blueprints, explored flag, type, built-house tags and one
	/// more slot. From slot 8 on, each entry is one placed object as written by AddToRawData, which
	/// is why GenerateIslandMemory starts rebuilding at 8.
	/// </summary>
	internal BetterList<BetterList<string>> RawIslandData = new BetterList<BetterList<string>> ();
	/// <summary>
	/// Prefab groups per tile kind. GenerateIsland finds groups by their TAG, the numeric fields
	/// below find them by position, and each stored entry keeps both the group position and the
	/// prefab position so a rebuild picks the same prefab.
	/// </summary>
	public List<IslandTile> IslandTile = new List<IslandTile>();
	float sailbuttondelay = 0.0F;
	float UpdateMusicDelay;
	/// <summary>
	/// Positions in IslandTile of the village pieces, walkable ground, furniture and shop-trigger
	/// groups. The prefab numbers used with them below, such as village 6 and 7 for ground, must
	/// match what those groups hold.
	/// </summary>
	int village     =   5;
	int walkable    =   6;
	int decor		=	7;
	int actions		= 	8;
	/// <summary>
	/// Ground depth. Sand sits at -groundDepth+0.5 and the shore strip at -groundDepth-0.3, so
	/// with 7 these are -6.5 and -7.3.
	/// </summary>
	float groundDepth = 7.0F;

	/// <summary>
	/// Local positions of the first and last shore pieces of the latest generated island;
	/// GenerateShowcase scatters allies between their x values.
	/// </summary>
	Vector3 start = Vector3.zero;
	Vector3 end = Vector3.zero;

	/// <summary>
	/// Per-island list of house spans and kinds, cleared at the start of each generation.
	/// GenerateHouse fills it and SpawnIslandPirates(false) places one villager per entry.
	/// </summary>
	internal HouseHelper househelper = new HouseHelper();


	
	/// <summary>
	/// Sets up the singleton and, when showcaseStatus is on, builds a demo island and schedules a
	/// scene reload: 25 seconds after start for a showcase island, 11125 seconds in the menu.
	/// </summary>
	void Start ()
	{
		// Records and saves write and read numbers with '.' decimals whatever the machine's
		// culture: a ',' decimal would split a record's comma-separated fields.
		System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		MENU_STYLE = UnityEngine.Random.Range(1,3);
		Time.timeScale = 1;
		instance = this; // make static

		showcaseReloadTime = 0.0F;
		

		if(showcaseStatus)
		{

			if(menu) showcaseReloadTime = Time.time+11125f;
			else showcaseReloadTime = Time.time+25f;
			GenerateShowcase();
		}
	}


	/// <summary>
	/// Builds a demo island with no saved location. Passing -1 as id makes GenerateIsland create a
	/// fresh record first. Outside the menu the island is a random type 0 to 2 and width 5 to 69,
	/// after which five allies are placed along the shore.
	/// </summary>
	private void GenerateShowcase()
	{
		if(!menu) GenerateIsland(UnityEngine.Random.Range(0,3), UnityEngine.Random.Range(5,70), 0 , 0 , -1);
		else 
		{
			// Menu style 1 is a five-column island with the clock at hour 24. Style 2 is a
			// sixty-column island at hour 12, with the camera moved 20 units right.
			if(MENU_STYLE == 1) 
			{
				GenerateIsland(0, 5, 0 , 0 , -1);
				Simulation.instance.hour = 24;
			}
			else if(MENU_STYLE == 2)
			{
				GenerateIsland(0, 60, 0 , 0 , -1);
				Simulation.instance.hour = 12;
				Engine.instance.CAMERA_HOLDER.transform.position += new Vector3(20,0,0);
			}
		}
		if(!menu)
		{
			float allies_pos = 0;
			for(int a = 0; a <= 4; a++) // Generate random allies on the island
			{
				// Each ally's z is offset by the crew count over 1000, so with 12 crew it is
				// -1.988. The x is random between the shore ends, and y is 2.1 below the first
				// shore piece.
				allies_pos = -2 +  Engine.instance.OurShipDATA.Crew.size/1000F;
				Pirate ALLY = Engine.instance.OurShipDATA.AddCrew("Ally",0,0,new Vector3(UnityEngine.Random.Range(start.x, end.x),start.y-2.1f,allies_pos),true);
				// Parenting under this object means SailToArea and CleanGameStateForNewGame
				// destroy the allies together with the island's other children.
				ALLY.prefab.transform.parent = transform;
				ALLY.SetGroup(2);

			}
			// Runs after all ground pieces and allies exist, so the rescanned pathfinding graph
			// covers the newly built island.
			AstarPath.active.Scan();
		}
	}

	/// <summary>
	/// Reloads the current scene once a scheduled showcase time has passed, then checks music every
	/// frame. UpdateMusic throttles itself to twice a second.
	/// </summary>
	void Update ()
	{

		// SETS SHOWCASE
		if(showcaseReloadTime < Time.time && showcaseReloadTime != 0.0F)
		{
			Application.LoadLevel( Application.loadedLevel);
		}


		UpdateMusic(); // Loads offline music while at the island...
	}

	// Opens chest and retrieves items list
	public void OpenChest(Vector3 pos)
	{
		// Only the current area's record is searched. Its header slots hold no "chest"
		// text under normal naming.
		for(int a = 0; a < RawIslandData[index].size; a++)
		{
			// Any entry whose text contains "chest" is a candidate. In this file only
			// GenerateIsland's chest branch writes that word, as field 6. The chest position is
			// field 2, written as "x_y_z".
			if(RawIslandData[index][a].Contains("chest"))
			{
				string[] fields = RawIslandData[index][a].Split(',');
				Vector3 chest_pos = STATE.instance.ConvertStringToV3(fields[2]);
				// A hit needs both axes within 1.5 units of the given point. A chest at (10,
				// -6.85) answers to any pos with x from 8.5 to 11.5 and y from -8.35 to -5.35.
				if(Mathf.Abs(pos.x - chest_pos.x) < 1.5f)
				{
					if(Mathf.Abs(pos.y - chest_pos.y) < 1.5f)
					{
						SFX.instance.PlaySound2("chest",false,Vector3.zero,UnityEngine.Random.Range(0.7f,1.2f));
						// Rewriting the word turns field 6 into "empty", which
						// GenerateIslandMemory reads as a removed object and skips, so a looted
						// chest is not rebuilt on a later visit. Replace changes every "chest" in
						// the entry.
						RawIslandData[index][a] = RawIslandData[index][a].Replace("chest","empty");
						Engine.instance.OtherEffect(chest_pos+ (new Vector3(0,0,-1)), 13);
						GA.API.Design.NewEvent("GAME:STATS:CHESTS");
						ChestReward(chest_pos);

						// Removes the matching live chest object. It is matched by name and the
						// same 1.5 unit window, because the record holds no reference to the
						// object. It is untagged too, so the tag search below does not pay it
						// again before the deferred Destroy.
						for(int b = 0; b < LoadedTiles.size; b++)
						{
							if(LoadedTiles[b].name .Contains("CHEST"))
							{
								if(Mathf.Abs(pos.x - LoadedTiles[b].transform.position.x) < 1.5f)
								{
									if(Mathf.Abs(pos.y - LoadedTiles[b].transform.position.y) < 1.5f)
									{
										LoadedTiles[b].tag = "Untagged";
										GameObject.Destroy(LoadedTiles[b]);
										LoadedTiles.RemoveAt(b);
									}
								}
							}
						}
					}
				}
			}
		}

		// Parrot chests
		var ALLCHESTS = GameObject.FindGameObjectsWithTag("chest");
		// Any object still tagged "chest" within the same window also pays out and is destroyed,
		// whether or not the record lists it.
		for(int a = 0; a < ALLCHESTS.Length; a++)
		{
			if(Mathf.Abs(pos.x - ALLCHESTS[a].transform.position.x) < 1.5f)
			{
				if(Mathf.Abs(pos.y - ALLCHESTS[a].transform.position.y) < 1.5f)
				{
					ChestReward(ALLCHESTS[a].transform.position);
					GameObject.Destroy(ALLCHESTS[a]);
				}
			}
		}
	}

	// Gives chest reward depending on spot on the map
	private void ChestReward(Vector3 chest_pos)
	{
		// CHESTS GIVES REWARD
		int randomreward = UnityEngine.Random.Range(0,1);;
		// The integer Random.Range(0,1) returns only 0, so the coin shower happens for every
		// chest. The two later rolls add small heals half the time and random passive items one
		// time in three.
		if(randomreward == 0)
		{
			// The loop bound is redrawn from 5 to 29 at every check, so the loop ends at the first
			// draw that does not exceed the passes already done. At least five coins drop and at
			// most 29.
			for(int a = 0; a < UnityEngine.Random.Range(5,30); a++)
			{
				int coin_value = UnityEngine.Random.Range(10,40);
				GameObject Coin = Instantiate(Engine.instance.Coin) as GameObject;
				// The coin value, 10 to 39, is carried in the object's name, for example
				// "Coin_25", and is also shown on the gold label.
				Coin.name = "Coin_" + coin_value.ToString();
				Coin.transform.position = chest_pos + (new Vector3(0,0,-1));
				// An impulse with x from -2 to 2 and y from 1 to 3, scaled by 2 to 3, throws the
				// coin up and sideways out of the chest.
				Coin.rigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-2f,2f),UnityEngine.Random.Range(1f,3f),0) * UnityEngine.Random.Range(2f,3f),ForceMode.Impulse);
				Coin.AddComponent<RaycastParent>();

				// DroppedItems and DroppedItemsCD are parallel lists. Each add pairs an object
				// with a time one second ahead, and SailToArea removes both at the same position,
				// so the two lists must stay the same length and order.
				Engine.instance.DroppedItems.Add(Coin);
				Engine.instance.DroppedItemsCD.Add(Time.time + 1);


				// The label sits 0.15 to the right, is left-pivoted and is parented to the coin so
				// it follows it, at 1/1.6 of its created scale.
				GameObject Description = Engine.instance.DisplayText(Color.white, "[FFFFFF]" + coin_value +"[-] [FFFF00]G[-]" , 99999 , Coin.transform.position+ new Vector3(0.15f,0,0) , new Vector3(0,0,0)); // Display gold text stats
				Description.GetComponentInChildren<UILabel>().pivot = UIWidget.Pivot.Left;
				Description.transform.parent = Coin.transform;
				Description.transform.localScale /= 1.6F;

			}
		}


		randomreward = UnityEngine.Random.Range(0,2);
		if(randomreward == 1)
		{
			// The bound Random.Range(1,3) is redrawn at each check, so one or two heals drop. ID 2
			// is passed straight to SpawnItem as a PassiveItems position.
			for(int a = 0; a < (UnityEngine.Random.Range(1,3)); a++) // spawns a few items
			{
				int ID = 2; // Small Heal
				SpawnItem(ID, chest_pos, true);
			}
		}

		randomreward = UnityEngine.Random.Range(0,3);
		if(randomreward == 1)
		{
			for(int a = 0; a < (UnityEngine.Random.Range(1,3)); a++) // spawns a few items
			{
				// Spawn random items
				int ID = UnityEngine.Random.Range(1,Engine.instance.Equips.PassiveItems.Count);
				SpawnItem(ID, chest_pos,true);
			}
		}
	}

	// Spawn an item as a manuveable coin
	public GameObject SpawnItem (int id, Vector3 pos,bool gravity)
	{
		// Reuses the coin prefab as the item's body and swaps its texture for the skin chosen
		// through PassiveItems[id].texture, so id must be a valid PassiveItems position.
		int ItemType = id;

		string textspawned;
		GameObject Item = Instantiate(Engine.instance.Coin) as GameObject;
		Item.renderer.material.SetTexture("_MainTex",Engine.instance.Equips.PassiveItemSkins[Engine.instance.Equips.PassiveItems[ItemType].texture]);
		// The name is "passive_" followed by the id, for example "passive_2". Unlike a coin, the
		// item is doubled in scale.
		Item.name = "passive_" + ItemType;
		Item.transform.localScale *= 2;
		Item.transform.position = pos + (new Vector3(0,0,-1));

		// Only when gravity is set is the item thrown with the same random impulse as coins;
		// otherwise it receives no impulse.
		if(gravity)Item.rigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-2f,2f),UnityEngine.Random.Range(1f,3f),0) * UnityEngine.Random.Range(2f,3f),ForceMode.Impulse);

		Item.AddComponent<RaycastParent>();
		textspawned = "[66FF66]" + Engine.instance.Equips.PassiveItems[ItemType].TAG+ "[-]";

		Engine.instance.DroppedItems.Add(Item);
		// Items get a two-second entry in the parallel cooldown list, against one second for
		// coins.
		Engine.instance.DroppedItemsCD.Add(Time.time + 2);

		GameObject Description = Engine.instance.DisplayText(Color.white, textspawned , 99999 , Item.transform.position+ new Vector3(0.15f,0,0) , new Vector3(0,0,0)); // Display item text
		Description.GetComponentInChildren<UILabel>().pivot = UIWidget.Pivot.Left;
		Description.transform.parent = Item.transform;
		Description.transform.localScale /= 1.2F;
		// Returned so callers can adjust the item further; ChestReward does not use it.
		return Item;
	}

	// Adds all created objects from an origin to our memory buffer
	// So they can be regenerated when we enter the main island later
	public void AddToRawData(int tile_index , int prefab_index, Vector3 pos ,Vector3 _scale, GameObject tile , string data1 , string data2, string data3, string data4, string data5 )
	{
		// Records the object twice: live in LoadedTiles, and as text appended to
		// RawIslandData[index], so index must already name the current area. The entry holds
		// tile_index, prefab_index, position, euler angles and scale (each vector written x_y_z),
		// then data1 to data5 as fields 5 to 9, then the tween fields, and ends with a comma.
		// Rotation and scale are read from the object's transform.
		LoadedTiles.Add(tile);
		string RotationSV = string.Empty; // Blank
		string PositionSV = string.Empty; // Blank

		TweenRotation rotationTween = tile.GetComponent<TweenRotation>(); // if the object has a rotation tween save its variables
		// Tween data is written as "from,to,duration", so it spans three comma-separated fields,
		// and a missing tween leaves a single empty field. When a rotation tween exists it fills
		// fields 10 to 12 and a position tween's values follow at 13 to 15, which is where
		// GenerateIslandMemory reads them.
		if(rotationTween != null)RotationSV =rotationTween.from.x+"_"+rotationTween.from.y+"_"+rotationTween.from.z+","+rotationTween.to.x+"_"+rotationTween.to.y+"_"+rotationTween.to.z+","+rotationTween.duration+"";

		TweenPosition positionTween = tile.GetComponent<TweenPosition>(); // if the object has a position tween save its variables
		if(positionTween != null)PositionSV =positionTween.from.x+"_"+positionTween.from.y+"_"+positionTween.from.z+","+positionTween.to.x+"_"+positionTween.to.y+"_"+positionTween.to.z+","+positionTween.duration+"";

		// Adds data to our fileregistry
		RawIslandData[index].Add( tile_index + "," +prefab_index + "," + pos.x +"_"+ pos.y+"_"+pos.z  + "," + tile.transform.localEulerAngles.x + "_" + tile.transform.localEulerAngles.y+"_"+ tile.transform.localEulerAngles.z + "," + tile.transform.localScale.x+"_"+ tile.transform.localScale.y+"_"+tile.transform.localScale.z+"," + data1 + "," + data2+ "," + data3+ "," + data4 + "," + data5 + "," + RotationSV + "," + PositionSV + ",");
	}

	// Either generates from memory or spawns fresh island map
	public void GenerateIslandMemory(int X, int Y)
	{
		if(X != Simulation.instance.X) return; // 2x2 system - we want to cancel pictures of the map if we're changing areas to fast
		if(Y != Simulation.instance.Y) return;
		// Cleared before either path. Only the short-record path refills it, through
		// GenerateIsland and GenerateHouse.
		househelper.Clear();


		// Linear search on slot 1, the "x_y" key. The first match wins, and with no match the
		// scene stays empty and index keeps its old value.
		for(int a = 0; a < RawIslandData.size; a++) // Find if that location has been beemed around
		{
			if(RawIslandData[a][1] == X + "_" + Y)
			{
				index = a;
				// A record with fewer than 10 entries holds the 8 header slots and at most one
				// object, so it is treated as never built. GenerateIsland then runs with the
				// stored type (slot 5), a new width of 6 to 59 and id 0, which reuses this record
				// instead of making a new one.
				if(RawIslandData[a].size < 10) // Simply point island
				{
					Debug.Log("[Island Generator] - Loading Defined map without trunk");
					GenerateIsland(int.Parse(RawIslandData[index][5]), UnityEngine.Random.Range(6,60), 0,0, 0);
				}
				else // Load memory
				{
					Debug.Log("[Island Generator] - Loading Defined map from memory");
					// Rebuilding starts at slot 8, the first object entry. Each entry instantiates
					// IslandTile[field 0].Prefab[field 1] with the stored position, angles and
					// scale, and entries with an empty first field are skipped.
					for(int b = 8; b < RawIslandData[a].size; b++) // Recreate assets in the map
					{
						string [] fields = RawIslandData[a][b].Split(',');
						if(fields[0] != string.Empty)
						{
							// Field 6 holds data2; the value "empty" there marks a chest that
							// OpenChest has looted.
							bool rebuild = true;
							// IF THE OBJECTS WERE DESTROYED - make sure they are not added
							if(fields[6].Length > 0)
								if(fields[6] == "empty")
									rebuild = false;

							if(rebuild)
							{
								GameObject island = Instantiate(this.IslandTile[int.Parse(fields[0])].Prefab[int.Parse(fields[1])]) as GameObject;
								island.transform.parent = gameObject.transform;
								island.transform.position = STATE.instance.ConvertStringToV3(fields[2]);
								island.transform.localEulerAngles = STATE.instance.ConvertStringToV3(fields[3]);
								island.transform.localScale =  STATE.instance.ConvertStringToV3(fields[4]);

								// SHOP DATA
								if(fields[5].Length > 0)
								{
									// Field 5 is data1, which holds the stock string for shop
									// triggers. Putting it back gives the shop the same stock that
									// was generated on the first visit.
									island.GetComponent<ShopActivator>().data = fields[5];
								}
								// ROTATION DATA
								if(island.GetComponent<TweenRotation>() != null)
								{
									// Stored tween values are applied only when the new object's
									// prefab carries the matching tween component.
									TweenRotation TweenProperties = island.GetComponent<TweenRotation>();
									TweenProperties.from = STATE.instance.ConvertStringToV3(fields[10]);
									TweenProperties.to = STATE.instance.ConvertStringToV3(fields[11]);
									TweenProperties.duration = float.Parse(fields[12]);
								}
								// POSITION DATA
								if(island.GetComponent<TweenPosition>() != null)
								{
									TweenPosition TweenProperties = island.GetComponent<TweenPosition>();
									TweenProperties.from = STATE.instance.ConvertStringToV3(fields[13]);
									TweenProperties.to = STATE.instance.ConvertStringToV3(fields[14]);
									TweenProperties.duration = float.Parse(fields[15]);
								}

								// Rebuilt objects go into LoadedTiles directly rather than through
								// AddToRawData, so the record is not appended to again on each
								// visit.
								LoadedTiles.Add(island);
							}
						}
					}

					// Slot 3 stays the literal "empty" until a spawner writes it. Any other value,
					// even an empty string, reloads blueprints from it.
					if(RawIslandData[a][3] != "empty") // load saved pirates if the list is not empty
					{
						SpawnIslandPirates(true);
					}


				}

				// Play music
				SFX.instance.PlaySound(RawIslandData[a][2],true,Vector3.zero);
				return;
			}
		}
	}


	/// <summary>
	/// Performs the same slot 1 lookup as GenerateIslandMemory but returns the position. When
	/// nothing matches it logs the coordinates and returns 0, the same value SailToArea uses for
	/// its no-island branch.
	/// </summary>
	public int DestinationIndex(int x, int y)
	{
		for(int a = 0; a < RawIslandData.size; a++) // Find if that location has been beemed around
		{
			if(RawIslandData[a][1] == x + "_" + y)
			{
				return a;
			}
		}

		Debug.Log(x+ " "+y);

		return 0; // ERROR
	}

	/// <summary>
	/// Leaves the current area and enters (x, y). It clears floating items and music, picks the
	/// record, destroys everything this object built along with the island's characters, then
	/// either rebuilds the island or takes the no-island branch for index 0.
	/// </summary>
	public void SailToArea(int x, int y)
	{
		// HOUSEKEEPING
		for(int a= 0; a < Engine.instance.DroppedItems.Count; a++) // Destroys all floating items in the ocean
		{
			// Items parented to the ship are kept. The rest are removed from both parallel lists
			// at the same position, and a-- rechecks the entry that slid into that slot.
			if(Engine.instance.DroppedItems[a].transform.parent != Engine.instance.OurShipDATA.transform)
			{
				GameObject.Destroy(Engine.instance.DroppedItems[a]);
				Engine.instance.DroppedItems.RemoveAt(a);
				Engine.instance.DroppedItemsCD.RemoveAt(a);
				a--;
			}
		}
		SFX.instance.StopClipLoop(); // Stop old music clip
		// -------------


		// Find out where we need to go
		int _index = DestinationIndex(x,y);
		index = _index;
		// With SAILING below 2 the target is forced to record 0, so no island is built even when
		// the location has its own record.
		if(Simulation.instance.SAILING < 2)  // Load our defined map instead - 0.2 version supports multi location spawning
		{
			_index = 0;
			index = 0;
		}
		Debug.Log("Sail index -> " + _index + " sailing;" + Simulation.instance.SAILING);

		// Clean island trash
		foreach (Transform child in transform) 
		{
			// Children include allies that GenerateShowcase parented here, which LoadedTiles does
			// not hold, so both sets are destroyed.
			GameObject.Destroy(child.gameObject);
		}
		for(int a = 0; a < LoadedTiles.size; a++)
		{
			GameObject.Destroy(LoadedTiles[a]);
		}
		LoadedTiles.Clear();


		// Clear own ship crew on the island
		for(int a= 0; a < Engine.instance.OurShipDATA.Crew.size; a++)
		{
			// Keeps team 0 (the ship's own crew), anyone shackled and anyone parented to the ship.
			// All other characters belong to the island being left and are removed with it.
			if(Engine.instance.OurShipDATA.Crew[a].STATS.TEAM != 0 && Engine.instance.OurShipDATA.Crew[a].STATS.shacklepos == Vector3.zero  && Engine.instance.OurShipDATA.Crew[a].prefab.transform.parent != Engine.instance.OurShipDATA.transform) // Removed for parrot chests
			{
				GameObject.Destroy(Engine.instance.OurShipDATA.Crew[a].prefab);
				GameObject.Destroy(Engine.instance.OurShipDATA.Crew[a].emblem);
				Engine.instance.OurShipDATA.EraseTarget(Engine.instance.OurShipDATA.Crew[a]);
				Engine.instance.OurShipDATA.Crew.Remove(Engine.instance.OurShipDATA.Crew[a]);
				// Steps back because Remove shifted the list; the selection shifts with it.
				if(a < Engine.instance.selected_pirate) Engine.instance.selected_pirate--;
				a--;
			}
		}

		if(_index != 0) // GENERATE AN ISLAND
		{
			// Remove village & hideout lights (enchantment!)
			Light2D sunlight = Simulation.instance.SunLight;
			// AND with the inverted village mask switches off exactly those layer bits in the
			// sun's shadow mask; every other layer keeps its setting.
			sunlight.ShadowLayer = sunlight.ShadowLayer & ~(int)Engine.instance.villagelayermask;
			// GenerateIslandMemory builds only if (x, y) is still the simulation's current area
			// and a record matches; otherwise the area stays empty.
			instance.GenerateIslandMemory(x,y);
			Wild.instance.SpawnNewDistant(true); // Load main land
		}
		else
		{
			Wild.instance.SpawnNewDistant(false); // Load random new type shadows
			// A story starts only when SAILING is above 1 and the crew holds more than one member.
			if(Simulation.instance.SAILING >1)
				if(Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize() > 1 ) // if captain has a crew
					STATE.instance.PirateStory(-1); // Start a Story
		}




	}


	// Generates an island
	public int GenerateIslandTrunk(int type, int width, int _x , int _y) // Return location index
	{
		// Appends a new record with the eight header slots that every other method indexes into,
		// and returns its position; no objects are built here. Only type 0 gets the name "Island";
		// every other type draws a town name.
		string final_name = string.Empty;
		if(type == 0)  // wild
		{
			final_name = "Island";
		}
		else // tavern/village/burrow
		{
			final_name = Engine.instance.LIBRARY.GenerateRandomTownName();
		}

		// generate starting data
		RawIslandData.Add (new BetterList<string>());
		int store_index = RawIslandData.size - 1;

		// Defines main attributes about the island for saving
		RawIslandData[store_index].Add(final_name); //0
		RawIslandData[store_index].Add(_x + "_" + _y);

		// Type 999 shares the town music, and types other than 0, 1 and 999 get "empty" as their
		// music name.
		if(type == 1 || type == 999)RawIslandData[store_index].Add(music_town[UnityEngine.Random.Range(0,music_town.Length)]); // 2
		else if(type == 0)RawIslandData[store_index].Add(music_island[UnityEngine.Random.Range(0,music_island.Length)]); // 2
		else RawIslandData[store_index].Add("empty"); // 2
			
		// Slot 3 starts as "empty", the marker GenerateIsland checks to decide whether inhabitants
		// still need spawning. Slot 6 also starts as "empty" and gains ",weapons", ",tavern" and
		// similar tags as GenerateHouse builds.
		RawIslandData[store_index].Add("empty"); // 3  DEFAULT TO UNINITIALISED
		RawIslandData[store_index].Add("unexplored"); // 4
		RawIslandData[store_index].Add(type.ToString()); // 5 //TYPE
		RawIslandData[store_index].Add("empty"); // 6
		RawIslandData[store_index].Add("empty"); //7

		return store_index;



	}
	// Main map generation script
	public void GenerateIsland(int type, int width, int _x , int _y, int id = -1)
	{
		househelper.Clear(); // Clear household helper - keeps track of where we are spawning houses

		// DEFINE SAVE FILE INDEX  // NOT DEFINED - simply generate new map now by the request of the player
		if(id == -1) 
		{
			Debug.Log("[Island Generator] - Generating fresh map");
			// With id -1 a new record is created and becomes current. Any other id keeps the
			// current index, so the caller must already have set it, as GenerateIslandMemory does.
			index = GenerateIslandTrunk(type, width, _x, _y);
		}
	
		// ============================ GENERATE ISLAND
		RawIslandData[index][4] = "explored"; // Mark index as explored <- safety measurement for multiple players exploring different maps
		Debug.Log("Generating New Island (" + type + ")");


		// A village (type 1) ignores the width it was given and draws 14 to 59 columns.
		if(type == 1)  width = UnityEngine.Random.Range(14,60);  // GENERATE A VILLAGE
		// Columns left before another house may start. Only the village band reads and decrements
		// it.
		int columns_before_next_house = 0;

	
		// Start tiles
		for (int i = 0; i < IslandTile.Count; i++) {

			// Tile groups are handled in IslandTile order, one TAG check per group; a group whose
			// TAG matches none of the checks adds nothing.
			if (IslandTile [i].TAG == "sand") {
				// Column x = _sand gets a walkable piece 0.5 above the ground line and a shore
				// piece below it. The sand group's prefab 0 goes at both ends, village pieces go
				// in the middle band, and plain grass goes everywhere else.
				for (int _sand = 0; _sand < width; _sand++) {
					GameObject island = Instantiate(IslandTile[walkable].Prefab[0]) as GameObject; // Generate random prefab
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * _sand , -groundDepth+0.5f , 2);
					AddToRawData(walkable, 0, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);

					if( _sand == 0 ) { // start
						island = Instantiate(IslandTile[i].Prefab[0]) as GameObject; // Generate random prefab
						island.transform.parent = gameObject.transform;
						island.transform.position = new Vector3((1) * _sand , -groundDepth-0.3f , 2);
						// start and end keep the first and last shore pieces for GenerateShowcase.
						start = island.transform.localPosition;
						AddToRawData(i, 0, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					}
					else if( _sand + 1 == width) { // End
						island = Instantiate(IslandTile[i].Prefab[0]) as GameObject; // Generate random prefab
						island.transform.rotation = new Quaternion(0,0,0,0);
						island.transform.parent = gameObject.transform;
						island.transform.position = new Vector3((1) * _sand , -groundDepth-0.3f , 2);
						end = island.transform.localPosition;
						AddToRawData(i, 0, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					}
					else if(type > 0 && Mathf.Abs((width/2f) - _sand) < width/4f) // Generate a village
					{
						//Generate grass
						int grass_prefab = UnityEngine.Random.Range(3,4);
						// The band is the set of columns less than a quarter of the width from the
						// centre, and it applies only to types above 0. With width 20 the centre
						// is 10 and the limit 5, so columns 6 to 14 qualify. Random.Range(3,4) can
						// only give prefab 3.
						island = Instantiate(IslandTile[i].Prefab[grass_prefab]) as GameObject; // Generate random prefab
						island.transform.parent = gameObject.transform;
						island.transform.position = new Vector3((1) * _sand , -groundDepth-0.3f , 2);
						AddToRawData(i, grass_prefab, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
						// GENERATE VILLAGE
						if(UnityEngine.Random.Range(1,3) == 2 && columns_before_next_house <= 0)
						{

							// Half the band columns roll a house start, since Random.Range(1,3)
							// gives 1 or 2, and a start is allowed only once the countdown is
							// spent. Both outcomes lay the same two village ground pieces, at 1
							// and 2 units above the ground line.
							island = Instantiate(IslandTile[village].Prefab[6]) as GameObject;
							island.transform.parent = gameObject.transform;
							island.transform.position = new Vector3((1) * _sand , (-groundDepth+1) - 0.37f, 4.55f);
							AddToRawData(village, 6, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
							
							island = Instantiate(IslandTile[village].Prefab[7]) as GameObject;
							island.transform.parent = gameObject.transform;
							island.transform.position = new Vector3((1) * _sand , (-groundDepth+2) - 0.37f, 4.55f);
							AddToRawData(village, 7, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);



							// Generate houses
							int house_width = UnityEngine.Random.Range(7,10); // width for this village
							int house_height = UnityEngine.Random.Range(5,7); // height for this village

							// The house must end inside the island: at column 12 of 20, a width of
							// 7 fits (19 < 20) but 8 does not. When it does not fit, the countdown
							// is left unchanged.
							if(house_width + _sand < width) // If we have space, generate a village
							{
								GenerateHouse(_sand, house_width, house_height , type , index);

								columns_before_next_house = house_width + 2;
							}
						}
						else // OR only the ground pieces, no house
						{
							island = Instantiate(IslandTile[village].Prefab[6]) as GameObject;
							island.transform.parent = gameObject.transform;
							island.transform.position = new Vector3((1) * _sand , (-groundDepth+1) - 0.37f, 4.55f);
							AddToRawData(village, 6, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
							
							island = Instantiate(IslandTile[village].Prefab[7]) as GameObject;
							island.transform.parent = gameObject.transform;
							island.transform.position = new Vector3((1) * _sand , (-groundDepth+2)- 0.37f , 4.55f);
							AddToRawData(village, 7, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
						}
						// Counts down one column per band column. A house start sets it to
						// width+2, so for width 8 the next nine columns cannot start one.
						columns_before_next_house--;
					
					}
					else
					{
						// Generate just grass
						int grass_prefab = UnityEngine.Random.Range(1,3);
						island = Instantiate(IslandTile[i].Prefab[grass_prefab]) as GameObject; // Generate random prefab
						island.transform.parent = gameObject.transform;
						island.transform.position = new Vector3((1) * _sand , -groundDepth-0.3f , 2);
						AddToRawData(i, grass_prefab, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					}
				}
			}

			// PALM TREES ISLAND
			if(IslandTile [i].TAG == "palm") {
				
				// GENERATE PROPS
				int palm_count = UnityEngine.Random.Range(2,4) * width;  // How many palm trees to generate
				// Two or three palms per column, for example 40 or 60 for width 20, each at a
				// random x between 1 and width-2.
				for (int _props = 0; _props < palm_count;_props++) {
					
					
					// Palm depth grows with size: z is scale+6, so it ranges from 9.5 to 12.5.
					float scale = UnityEngine.Random.Range(3.5f,6.5f);
					
					// Generate random prefab
					int random_prefab =  UnityEngine.Random.Range(0,IslandTile [i].Prefab.Count);
					GameObject island = Instantiate(IslandTile[i].Prefab[random_prefab]) as GameObject;
					island.transform.parent = gameObject.transform;
					
					// Half of the palms are mirrored
					if( UnityEngine.Random.Range(1,3) == 2) {
						// Mirroring adds 180 degrees of y to both tween ends, so every palm prefab
						// needs a TweenRotation. The stored entry keeps these tween values for
						// rebuilding.
						island.GetComponent<TweenRotation>().from += new Vector3(0,180,0);
						island.GetComponent<TweenRotation>().to += new Vector3(0,180,0);
						island.transform.position = new Vector3(1 * UnityEngine.Random.Range(1f,width-2f) , -groundDepth , scale+6);
					} else {
						island.transform.position = new Vector3(1 * UnityEngine.Random.Range(1f,width-2f) , -groundDepth , scale+6);
					}
					island.transform.localScale = new Vector3(scale,scale,1);
					island.GetComponent<TweenRotation>().duration = UnityEngine.Random.Range(3f,15f);
					
					AddToRawData(i, random_prefab, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
				}
			}
			
			// FLOWERS ISLAND
			if(IslandTile [i].TAG == "flower") {
				
				// GENERATE PROPS
				int flower_count = (int)(UnityEngine.Random.Range(2,4) * width/3 * 1.5f);  // How many flowers to generate
				// The count is divided as integers before the 1.5 factor is applied. Width 20 with
				// a roll of 2 gives 40/3 = 13, then 19.5, cast to 19; a roll of 3 gives 30.
				for (int _props = 0; _props < flower_count;_props++) {
					
					// Flowers use z scale+4.6, so from 6.1 to 8.6, below the palms' z range.
					float scale = UnityEngine.Random.Range(1.5f,4f);

					// Generate random prefab
					int random_prefab =  UnityEngine.Random.Range(0,IslandTile [i].Prefab.Count);
					GameObject island = Instantiate(IslandTile[i].Prefab[random_prefab]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.localScale = new Vector3(scale,scale,1);
					
						
					// Half of the flowers are mirrored
					if( UnityEngine.Random.Range(1,3)  == 2) {
						island.GetComponent<TweenRotation>().from += new Vector3(0,180,0);
						island.GetComponent<TweenRotation>().to += new Vector3(0,180,0);
						island.transform.position = new Vector3(1 * UnityEngine.Random.Range(1f,width-2f) , -groundDepth , scale+4.6f);
					} else {
						island.transform.position = new Vector3(1 * UnityEngine.Random.Range(1f,width-2f) , -groundDepth , scale+4.6f);
					}
					island.GetComponent<TweenRotation>().duration = UnityEngine.Random.Range(1f,10f);

					AddToRawData(i, random_prefab, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
				}
			}
			
			// HUILS (rocks) ISLAND
			if(IslandTile [i].TAG == "rock") {
				
				// GENERATE PROPS
				int rock_count = (UnityEngine.Random.Range(2,4) * width/3);  // How many rocks to generate
				// The rock count is the integer Range(2,4)*width/3, for example 13 or 20 for width
				// 20. Rocks sit at z 14, beyond palms and flowers, with a random stretch on each
				// axis.
				for (int _props = 0; _props < rock_count;_props++) {
					
					float scale_y = UnityEngine.Random.Range(4.5f,12f);
					
					// Generate random prefab
					int random_prefab =  UnityEngine.Random.Range(0,IslandTile [i].Prefab.Count);
					GameObject island = Instantiate(IslandTile[i].Prefab[random_prefab]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.localScale = new Vector3(UnityEngine.Random.Range(4f,8f),scale_y,UnityEngine.Random.Range(1f,2f));
					island.transform.position = new Vector3(1 * UnityEngine.Random.Range(1f,width-2f) , (-groundDepth-0.2f)  , 14);

					if( UnityEngine.Random.Range(1,3) == 2) {
						// A half-turn about the world y axis mirrors the rock. It is stored
						// through the euler angles, unlike the tween-based mirroring of palms and
						// flowers.
						island.transform.Rotate(new Vector3(0,1,0), 180, Space.World );
					}

					AddToRawData(i, random_prefab, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
				}
			}

			// CHEST POSSIBILITY
			if(IslandTile [i].TAG == "chest") {

				// Only wild islands (type 0) get a chest, and then exactly one.
				if(type == 0)
				{
					// GENERATE CHEST PROP // Only 1 chest pr area
					int chest_count = 1;  // How many chests to generate
					for (int _props = 0; _props < chest_count; _props++)
					{
						float chest_scale = 2.5f;

						// Generate random prefab
						int random_prefab =  UnityEngine.Random.Range(0,IslandTile [i].Prefab.Count);
						GameObject island = Instantiate(IslandTile[i].Prefab[random_prefab]) as GameObject;
						island.transform.parent = gameObject.transform;
						island.transform.localScale = new Vector3(chest_scale,chest_scale,UnityEngine.Random.Range(1f,2f));
						// The chest's y is 0.15 above the ground line, at z 1.
						island.transform.position = new Vector3(1 * UnityEngine.Random.Range(1f,width-2f) , (-groundDepth+0.15f)  , 1);
						// The tag lets OpenChest's tag search find the chest, and "chest" passed
						// as data2 becomes field 6 of the entry, which OpenChest later rewrites.
						island.tag = "chest";
						AddToRawData(i, random_prefab, island.transform.position , island.transform.localScale ,island, string.Empty,"chest",string.Empty,string.Empty,string.Empty);
					}
				}
			}

		}

		// ---------------------Spawn parrots
		float randomNumber = UnityEngine.Random.Range(0,1001);
		// Integer Range(0,1001) gives 0 to 1000, so for an untouched wild island the odds out of
		// 1001 are 10 parrots, 50 skeletons, 440 tribals, 200 pirates and 301 dogs. The last test
		// covers every remaining value, so a wild island with slot 3 "empty" never reaches the
		// villager branch.
		if(!menu && type == 0 && RawIslandData[index][3] == "empty" && randomNumber <10)  // Parrots
		{
			SpawnParrots();
		}else if(!menu && type == 0 && RawIslandData[index][3] == "empty" && randomNumber <60)  // Skeletons
		{
			SpawnSkeletons();
		}else if(!menu && type == 0 && RawIslandData[index][3] == "empty" && randomNumber <500)  // Tribals
		{
			SpawnWilTribals();
		}else if(!menu && type == 0 && RawIslandData[index][3] == "empty" && randomNumber <700)  // Pirates
		{
			SpawnWildPirates();
		}else if(!menu && type == 0 && RawIslandData[index][3] == "empty" && randomNumber <1001)  // Dogs
		{
			SpawnDogs();
		}else if(!menu && RawIslandData[index][3] == "empty") // normal spawn pirates which are not here
		{
			// Villagers are placed from the house list built above, so this branch must run after
			// the tile loop.
			RawIslandData[index][3] = string.Empty;
			SpawnIslandPirates(false);
		}else if(!menu) // load pirates from memory
		{
			// A filled slot 3 reloads the saved inhabitants; menu islands get no inhabitants at
			// all.
			SpawnIslandPirates(true);
		}

	}

	// Spawn parrots
	internal void SpawnParrots() // Spawn parrots
	{
		// Places exactly one parrot at a random x between those of IslandCenter(0.1f) and
		// IslandCenter(0.9f), at y 1, and saves its blueprint to slot 3, replacing whatever was
		// there. Group 11, no equipment, no gravity and ANIMAL 1 are set on it.
		string pirate_raw_data = string.Empty;
		
		Pirate PIRATE;
		
		Vector3 PositionMIN = Engine.instance.OurShipDATA.IslandCenter(0.1f);
		Vector3 PositionMAX = Engine.instance.OurShipDATA.IslandCenter(0.9f);
		
		int randomgen =(1); // Generate parrots
		for(int a = 0; a < randomgen; a++)
		{
			// The same crew-count z offset as the showcase allies, so 12 crew gives z -1.988.
			float pos_z_value = -2 +  Engine.instance.OurShipDATA.Crew.size/1000F;
			Vector3 GeneratedPosition = new Vector3(Mathf.Lerp(PositionMIN.x,PositionMAX.x,UnityEngine.Random.Range(0f,1f)) ,1,pos_z_value);
			
			PIRATE = Engine.instance.OurShipDATA.AddCrew("Parrot",2,1,GeneratedPosition,true); // generate at x location
			PIRATE.STATS.GROUP = 11; // 11
			PIRATE.SetGroup(11); // 11
			PIRATE.STATS.EQUIP1 = -1;
			PIRATE.STATS.EQUIP2 = -1;
			PIRATE.prefab.rigidbody.useGravity = false;

			PIRATE.STATS.ANIMAL = 1;
			
			// Blueprints are built with "&" between fields and end with "?", the separators that
			// SpawnIslandPirates and RemovePirateFromIslandRegistery split on.
			pirate_raw_data += STATE.instance.GeneratePirateBlueprint(PIRATE , "&") + "?";
		}
		RawIslandData[index][3] = pirate_raw_data; // SAVE DATA
	}

	// Spawn Dogs
	internal void SpawnDogs() // Spawn dogs
	{
		string pirate_raw_data = string.Empty;
		
		Pirate PIRATE;
		
		Vector3 PositionMIN = Engine.instance.OurShipDATA.IslandCenter(0.1f);
		Vector3 PositionMAX = Engine.instance.OurShipDATA.IslandCenter(0.9f);
		
		// The count is allies plus -3 to 0, so 4 allies give 1 to 4 dogs. With 3 or fewer allies
		// the roll can give no dogs, which leaves slot 3 an empty string rather than "empty".
		int randomgen = Engine.instance.OurShipDATA.allies +UnityEngine.Random.Range(-3,1);  // Generate dogs
		for(int a = 0; a < randomgen; a++)
		{
			float pos_z_value = -2 +  Engine.instance.OurShipDATA.Crew.size/1000F;
			Vector3 GeneratedPosition = new Vector3(Mathf.Lerp(PositionMIN.x,PositionMAX.x,UnityEngine.Random.Range(0f,1f)) ,1,pos_z_value);
			
			PIRATE = Engine.instance.OurShipDATA.AddCrew("Dog",3,2,GeneratedPosition,true); // generate at x location
			PIRATE.STATS.GROUP = 11;
			PIRATE.SetGroup(11);
			PIRATE.prefab.rigidbody.useGravity = false;

			PIRATE.STATS.ANIMAL = 2;
			
			pirate_raw_data += STATE.instance.GeneratePirateBlueprint(PIRATE , "&") + "?";
		}
		RawIslandData[index][3] = pirate_raw_data; // SAVE DATA
	}

	// Spawn skeletons
	internal void SpawnSkeletons() // Spawn Skeletons
	{
		string pirate_raw_data = string.Empty;
		
		Pirate PIRATE;
		
		Vector3 PositionMIN = Engine.instance.OurShipDATA.IslandCenter(0.1f);
		Vector3 PositionMAX = Engine.instance.OurShipDATA.IslandCenter(0.9f);
		
		// The count is allies plus -2 to 6, for example 2 to 10 skeletons for 4 allies.
		int randomgen = Engine.instance.OurShipDATA.allies +UnityEngine.Random.Range(-2,7);  // Generate skeletons
		for(int a = 0; a < randomgen; a++)
		{
			float pos_z_value = -2 +  Engine.instance.OurShipDATA.Crew.size/1000F;
			Vector3 GeneratedPosition = new Vector3(Mathf.Lerp(PositionMIN.x,PositionMAX.x,UnityEngine.Random.Range(0f,1f)) ,1,pos_z_value);
			
			// Names carry the loop count: "Skeleton 0", "Skeleton 1" and so on.
			PIRATE = Engine.instance.OurShipDATA.AddCrew("Skeleton " + a,4,2,GeneratedPosition,true); // generate at x location
			pirate_raw_data += STATE.instance.GeneratePirateBlueprint(PIRATE , "&") + "?";
		}
		RawIslandData[index][3] = pirate_raw_data; // SAVE DATA
	}

	// Spawn wild pirates
	internal void SpawnWildPirates() // Spawn wild pirates
	{
		string pirate_raw_data = string.Empty;
		
		Pirate PIRATE;
		
		Vector3 PositionMIN = Engine.instance.OurShipDATA.IslandCenter(0.1f);
		Vector3 PositionMAX = Engine.instance.OurShipDATA.IslandCenter(0.9f);
		
		// The count is allies plus -3 to 2, for example 1 to 6 pirates for 4 allies.
		int randomgen = Engine.instance.OurShipDATA.allies +UnityEngine.Random.Range(-3,3);  // Generate pirates
		for(int a = 0; a < randomgen; a++)
		{
			float pos_z_value = -2 +  Engine.instance.OurShipDATA.Crew.size/1000F;
			Vector3 GeneratedPosition = new Vector3(Mathf.Lerp(PositionMIN.x,PositionMAX.x,UnityEngine.Random.Range(0f,1f)) ,1,pos_z_value);
			
			PIRATE = Engine.instance.OurShipDATA.AddCrew("Pirate " + a,0,2,GeneratedPosition,true); // generate at x location
			pirate_raw_data += STATE.instance.GeneratePirateBlueprint(PIRATE , "&") + "?";
		}
		RawIslandData[index][3] = pirate_raw_data; // SAVE DATA
	}

	// Spawn wild tribals
	internal void SpawnWilTribals() // Spawn tribals
	{
		string pirate_raw_data = string.Empty;
		
		Pirate PIRATE;
		
		Vector3 PositionMIN = Engine.instance.OurShipDATA.IslandCenter(0.1f);
		Vector3 PositionMAX = Engine.instance.OurShipDATA.IslandCenter(0.9f);
		
		// The count is allies plus -2 to 1, for example 2 to 5 tribals for 4 allies.
		int randomgen = Engine.instance.OurShipDATA.allies  +UnityEngine.Random.Range(-2,2);  // Generate tribals
		for(int a = 0; a < randomgen; a++)
		{
			float pos_z_value = -2 +  Engine.instance.OurShipDATA.Crew.size/1000F;
			Vector3 GeneratedPosition = new Vector3(Mathf.Lerp(PositionMIN.x,PositionMAX.x,UnityEngine.Random.Range(0f,1f)) ,1,pos_z_value);
			
			PIRATE = Engine.instance.OurShipDATA.AddCrew("Tribal " + a,1,2,GeneratedPosition,true); // generate at x location
			pirate_raw_data += STATE.instance.GeneratePirateBlueprint(PIRATE , "&") + "?";
		}
		RawIslandData[index][3] = pirate_raw_data; // SAVE DATA
	}

	// Create Tavern DATA
	internal string GenerateTavernData()
	{
		// Tavern stock carries no ids, only the kind prefix with its "<" terminator.
		return "tavern_shop<";
	}

	// Create weapon shop DATA
	internal string GenerateWeaponShopData()
	{
		// A shop string is the kind followed by each id, every part ended by "<", for example
		// "weapon_shop<4<9<". It is stored as data1 and restored to the ShopActivator on rebuild.
		string final_weapons =string.Empty;
		List<int> WEAPONS= new List<int>();

		// An entry counts as unlocked when its COMBINED_LV_REQUIRED is at most the value from
		// GetCombinedLevels.
		int combined_level = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();

		// GET ACCESSIBLE IDS
		int unlocked_count = 0;
		for(int a = 0; a < Engine.instance.Equips.WeaponProgression.Count; a++)
		{
			// Counts the unlocked entries. Only the first unlocked_count entries are sampled, so the
			// list is expected to be ordered by required level.
			if(Engine.instance.Equips.WeaponProgression[a].COMBINED_LV_REQUIRED <= combined_level)
			{
				unlocked_count++;
			}
		}

		for(int a = 0; a < 3; a++) // 3 items
		{
			// Three draws are made among the first unlocked_count entries. Repeats are dropped, so
			// the shop lists one to three ids.
			int weapon_id = Engine.instance.Equips.WeaponProgression[UnityEngine.Random.Range(0,unlocked_count)].WEAPON_ID;
			if(!WEAPONS.Contains(weapon_id))WEAPONS.Add(weapon_id);
		}

		for(int a = 0; a < WEAPONS.Count; a++)
		{
			final_weapons += WEAPONS[a].ToString() + "<";
		}

		return ("weapon_shop<" + final_weapons);
	}

	internal string GenerateFoodShopData()
	{
		string category = "food";
		string final =string.Empty;
		List<int> itemz= new List<int>();

		int combined_level = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();

		

		// The outer pass count of 7 to 16 does not change the result. Each pass scans the same
		// list and Contains drops repeats, so the shop lists every unlocked "food" id once, in
		// list order.
		for(int i = 0; i < 7 + UnityEngine.Random.Range(0,10); i++)
		{
			for(int a = 0; a < Engine.instance.Equips.TileProgression.Count; a++) // Keep track of tile progression level
			{
				if(Engine.instance.Equips.TileProgression[a].COMBINED_LV_REQUIRED <= combined_level && Engine.instance.Equips.TileProgression[a].TAG == category && !itemz.Contains(Engine.instance.Equips.TileProgression[a].WEAPON_ID))
				{
					itemz.Add(Engine.instance.Equips.TileProgression[a].WEAPON_ID);
				}
			}
		}
		
		for(int a = 0; a < itemz.Count; a++)
		{
			final += itemz[a].ToString() + "<";
		}

		return ("food_shop<" + final);
	}

	internal string GenerateShipShopData()
	{
		string category = "ship";
		string final =string.Empty;
		List<int> itemz= new List<int>();
		
		int combined_level = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();
		
		
		
		// Same scan as the food shop, for entries tagged "ship", with the prefix "ships_shop<".
		for(int i = 0; i < 7 + UnityEngine.Random.Range(0,10); i++)
		{
			for(int a = 0; a < Engine.instance.Equips.TileProgression.Count; a++) // Keep track of tile progression level
			{
				if(Engine.instance.Equips.TileProgression[a].COMBINED_LV_REQUIRED <= combined_level && Engine.instance.Equips.TileProgression[a].TAG == category && !itemz.Contains(Engine.instance.Equips.TileProgression[a].WEAPON_ID))
				{
					itemz.Add(Engine.instance.Equips.TileProgression[a].WEAPON_ID);
				}
			}
		}
		
		for(int a = 0; a < itemz.Count; a++)
		{
			final += itemz[a].ToString() + "<";
		}
		
		return ("ships_shop<" + final);
	}

	internal string GenerateGoodsShopData()
	{
		string category = "goods";
		string final =string.Empty;
		List<int> itemz= new List<int>();
		
		int combined_level = Engine.instance.OurShipDATA.SIM_LOGIC.GetCombinedLevels();

		
		
		// Same scan as the food shop, for entries tagged "goods", with the prefix "goods_shop<".
		for(int i = 0; i < 7 + UnityEngine.Random.Range(0,10); i++)
		{
			for(int a = 0; a < Engine.instance.Equips.TileProgression.Count; a++) // Keep track of tile progression level
			{
				if(Engine.instance.Equips.TileProgression[a].COMBINED_LV_REQUIRED <= combined_level && Engine.instance.Equips.TileProgression[a].TAG == category && !itemz.Contains(Engine.instance.Equips.TileProgression[a].WEAPON_ID))
				{
					itemz.Add(Engine.instance.Equips.TileProgression[a].WEAPON_ID);
				}
			}
		}
		
		for(int a = 0; a < itemz.Count; a++)
		{
			final += itemz[a].ToString() + "<";
		}
		
		return ("goods_shop<" + final);
	}

	// Generates houses and their furniture
	internal void GenerateHouse(int column, int w, int h, int type , int _index)// column, width, height, island type, record index
	{
		// TYPE - WILD ISLAND , VILLAGE, MINING
		int typedefined = type;
		// typedefined keeps the island type for branching, while type becomes a prefab offset into
		// the village group: 0 for types 1 and 999, 3 for type 2. The wall pieces are therefore
		// prefabs 0 to 2 or 3 to 5.
		int randomhouse = 0; // default
		if(type == 999)type = 0; // burrow
		else type = (type-1)*3;

		GameObject island;

		// CREATE HOUSE DATA FOR THE AI TO USE
		househelper.Location_A.Add(new Vector3((1) * column , (-groundDepth+1) - 0.37f, 0 )); // Define house
		househelper.Location_B.Add(new Vector3((1) * column + w , (-groundDepth+1) - 0.37f, 0 )); // Define house
		househelper.HouseType.Add("Basic"); // NORMAL HOUSE

		if(typedefined == 1 || typedefined == 999)
		{ // Village - town - burrow houses
			
			// Only types 1 and 999 get a building, from a roll of 8 to 12. For type 999 the roll
			// is replaced by the first of ships (11), tavern (9), weapons (8) and food (10) not
			// yet listed in slot 6.
			randomhouse = UnityEngine.Random.Range(8,13); // spawn random house
			if(typedefined == 999)
			{
				if(!RawIslandData[_index][6].Contains("ships")) randomhouse = 11;
				else if(!RawIslandData[_index][6].Contains("tavern")) randomhouse = 9;
				else if(!RawIslandData[_index][6].Contains("weapons")) randomhouse = 8;
				else if(!RawIslandData[_index][6].Contains("food")) randomhouse = 10;
			}

			// Every branch sets ac to 5 to end the loop, so the second pass runs only when the
			// first built nothing because the rolled kind was already present. That pass takes the
			// tavern branch.
			for(int ac = 0; ac < 2 ; ac++)
			{

				#region WEAPON_HOUSE
				if(randomhouse == 8 && !RawIslandData[_index][6].Contains("weapons"))
				{
					// Slot 6 gains ",weapons", and the Contains checks on it keep a second weapon
					// shop from being built on the same island.
					RawIslandData[_index][6] +=",weapons";
					island = Instantiate(IslandTile[village].Prefab[randomhouse]) as GameObject;
					island.transform.parent = gameObject.transform;
					// The building sits one unit left of the span, with its y set by the height: h
					// 5 gives -7+4-0.37 = -3.37, at z 4.5.
					island.transform.position = new Vector3((1) * column - 1 , (-groundDepth+(h-1)) - 0.37f, 4.5f);
					AddToRawData(village, randomhouse, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					//Generate furniture
					island = Instantiate(IslandTile[decor].Prefab[1]) as GameObject;
					island.transform.parent = gameObject.transform;
					// Furniture and table stand at the span's middle, x = column + w/2, so column
					// 10 with w 8 gives 14, at y -6.8. The table and the shop trigger use z -10.
					island.transform.position = new Vector3((1) * column + (w/2f)-0.5f, -groundDepth+0.57f - 0.37f, 0f);
					AddToRawData(decor, 1, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					// Generate Table
					island = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+0.57f - 0.37f, -10f);
					AddToRawData(decor, 0, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					// Create an actionable item which activates a new menu
					island = Instantiate(IslandTile[actions].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					// The shop trigger sits at y -3.55. Its stock string goes both onto the live
					// ShopActivator and into data1, so a rebuilt island offers the same stock.
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+3.82f - 0.37f, -10f);
					string shop_data = GenerateWeaponShopData();
					island.GetComponent<ShopActivator>().data = shop_data;
					AddToRawData(actions, 0, island.transform.position , island.transform.localScale ,island, shop_data, string.Empty,string.Empty,string.Empty,string.Empty);
					
					ac = 5;
				}
				#endregion

				#region TAVERN_HOUSE
				else if(randomhouse == 9 && !RawIslandData[_index][6].Contains("tavern") || ac == 1)
				{
					randomhouse = 9; // the second pass builds a tavern whatever house was rolled
					RawIslandData[_index][6] +=",tavern";
					island = Instantiate(IslandTile[village].Prefab[randomhouse]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column - 1 , (-groundDepth+(h-1)) - 0.37f, 4.5f);
					AddToRawData(village, randomhouse, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					

					// Generate bar
					island = Instantiate(IslandTile[decor].Prefab[4]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f)-0.5f, -groundDepth+0.57f - 0.37f, 0f);
					AddToRawData(decor, 4, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);

					// Generate Table
					island = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+0.57f - 0.37f, -10f);
					AddToRawData(decor, 0, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);


					// Create an actionable item which activates a new menu
					island = Instantiate(IslandTile[actions].Prefab[1]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+3.82f - 0.37f, -10f);
					string shop_data = GenerateTavernData();
					island.GetComponent<ShopActivator>().data = shop_data;
					AddToRawData(actions, 1, island.transform.position , island.transform.localScale ,island, shop_data, string.Empty,string.Empty,string.Empty,string.Empty);
					// Marks this house as a tavern so SpawnIslandPirates(false) adds patrons
					// around it.
					househelper.HouseType[househelper.HouseType.Count-1] = "Tavern"; // House index is now a tavern house

					ac = 5;
				}
				#endregion

				#region FOOD_HOUSE
				else if(randomhouse == 10 && !RawIslandData[_index][6].Contains("food"))
				{
					RawIslandData[_index][6] +=",food";
					island = Instantiate(IslandTile[village].Prefab[randomhouse]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column - 1 , (-groundDepth+(h-1)) - 0.37f, 4.5f);
					AddToRawData(village, randomhouse, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					//Generate furniture
					island = Instantiate(IslandTile[decor].Prefab[8]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f)-0.5f, -groundDepth+0.57f - 0.37f, 0f);
					AddToRawData(decor, 8, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					// Generate Table
					island = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+0.57f - 0.37f, -10f);
					AddToRawData(decor, 0, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					// Create an actionable item which activates a new menu
					island = Instantiate(IslandTile[actions].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+3.82f - 0.37f, -10f);
					string shop_data = GenerateFoodShopData();
					island.GetComponent<ShopActivator>().data = shop_data;
					AddToRawData(actions, 0, island.transform.position , island.transform.localScale ,island, shop_data, string.Empty,string.Empty,string.Empty,string.Empty);
					
					ac = 5;
				}
				#endregion

				#region SHIP_HOUSE
				else if(randomhouse == 11 && !RawIslandData[_index][6].Contains("ships"))
				{
					RawIslandData[_index][6] +=",ships";
					island = Instantiate(IslandTile[village].Prefab[randomhouse]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column - 1 , (-groundDepth+(h-1)) - 0.37f, 4.5f);
					AddToRawData(village, randomhouse, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					//Generate furniture
					island = Instantiate(IslandTile[decor].Prefab[3]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f)-0.5f, -groundDepth+0.57f - 0.37f, 0f);
					AddToRawData(decor, 3, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					// Generate Table
					island = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+0.57f - 0.37f, -10f);
					AddToRawData(decor, 0, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					// Create an actionable item which activates a new menu
					island = Instantiate(IslandTile[actions].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+3.82f - 0.37f, -10f);
					string shop_data = GenerateShipShopData();
					island.GetComponent<ShopActivator>().data = shop_data;
					AddToRawData(actions, 0, island.transform.position , island.transform.localScale ,island, shop_data, string.Empty,string.Empty,string.Empty,string.Empty);
					
					ac = 5;
				}

				#endregion

				#region GOODS_HOUSE
				else if(randomhouse == 12 && !RawIslandData[_index][6].Contains("goods"))
				{
					RawIslandData[_index][6] +=",goods";
					island = Instantiate(IslandTile[village].Prefab[randomhouse]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column - 1 , (-groundDepth+(h-1)) - 0.37f, 4.5f);
					AddToRawData(village, randomhouse, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					//Generate furniture
					island = Instantiate(IslandTile[decor].Prefab[2]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f)-0.5f, -groundDepth+0.57f - 0.37f, 0f);
					AddToRawData(decor, 2, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					// Generate Table
					island = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+0.57f - 0.37f, -10f);
					AddToRawData(decor, 0, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					// Create an actionable item which activates a new menu
					island = Instantiate(IslandTile[actions].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+3.82f - 0.37f, -10f);
					string shop_data = GenerateGoodsShopData();
					island.GetComponent<ShopActivator>().data = shop_data;
					AddToRawData(actions, 0, island.transform.position , island.transform.localScale ,island, shop_data, string.Empty,string.Empty,string.Empty,string.Empty);
					
					ac = 5;
				}
				#endregion

				#region MAYOR_HOUSE
				else if(randomhouse == 13 && !RawIslandData[_index][6].Contains("mayor"))
				{
					RawIslandData[_index][6] +=",mayor";
					island = Instantiate(IslandTile[village].Prefab[randomhouse]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column - 1 , (-groundDepth+(h-1)) - 0.37f, 4.5f);
					AddToRawData(village, randomhouse, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					//Generate furniture
					island = Instantiate(IslandTile[decor].Prefab[5]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f)-0.5f, -groundDepth+0.57f - 0.37f, 0f);
					AddToRawData(decor, 5, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					// Generate Table
					island = Instantiate(IslandTile[decor].Prefab[0]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f), -groundDepth+0.57f - 0.37f, -10f);
					AddToRawData(decor, 0, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					
					ac = 5;
				}
				#endregion

				#region PAPERS_HOUSE
				else if(randomhouse == 14 && !RawIslandData[_index][6].Contains("papers"))
				{

					// Generate papers
					island = Instantiate(IslandTile[decor].Prefab[6]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f)-0.5f, -groundDepth+0.57f - 0.37f, 0f);
					AddToRawData(decor, 6, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					// A width of 0 means the wall loop below adds nothing for this house.
					w = 0;
					ac = 5;
				}
				#endregion

				#region WANTED_HOUSE
				else if(randomhouse == 15 && !RawIslandData[_index][6].Contains("wanted"))
				{
					
					// Generate wanted poster
					island = Instantiate(IslandTile[decor].Prefab[7]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f)-0.5f, -groundDepth+0.57f - 0.37f, 0f);
					AddToRawData(decor, 7, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					// As with the papers, a width of 0 leaves this house without walls.
					w = 0;
					ac = 5;
				}
				#endregion

				#region GARRISON_HOUSE
				else if(randomhouse == 16 && !RawIslandData[_index][6].Contains("garrison"))
				{
					RawIslandData[_index][6] +=",garrison";
					// The garrison uses village prefab 14 as its building.
					island = Instantiate(IslandTile[village].Prefab[14]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column - 1 , (-groundDepth+(h-1)) - 0.37f, 4.5f);
					AddToRawData(village, 14, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					
					//Generate fridge
					island = Instantiate(IslandTile[decor].Prefab[9]) as GameObject;
					island.transform.parent = gameObject.transform;
					island.transform.position = new Vector3((1) * column + (w/2f)-0.5f, -groundDepth+0.57f - 0.37f, 0f);
					AddToRawData(decor, 9, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);

					ac = 5;
				}
				#endregion
			}
		}

		// Generate walls
		for(int p = 0; p < w; p++)
		{
			// Fills a w by h grid starting at the house column, with row l at y l-6.37 and z 4.5.
			// Only types 1, 999 and 2 place wall pieces.
			for(int l = 0; l < h; l++)
			{
				if(typedefined == 1 || typedefined == 999)
				{
					
					// Generate Fence
					if(l == 0 && p != 0 && p+1 != w || (p != 0&& p+1 != w && l+1 != h))
					{
						// Inner columns get a half-scale fence piece on every row except the top.
						// For w 8 and h 5 that is columns 1 to 6 and rows 0 to 3, 24 pieces.
						island = Instantiate(IslandTile[village].Prefab[1+type]) as GameObject;
						island.transform.parent = gameObject.transform;
						island.transform.position = new Vector3((1) * column + p , (-groundDepth+(l+1)) - 0.37f, 4.5f);
						island.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
						AddToRawData(village, 1+type, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					}
					else
					{
						
						// Generate triangle selector
						if((p == 0 && l == 1) || ((p+1) == w && l == 1) || ((p == 0 && l == 0) || ((p+1) == w  && l == 0)))
						{
							
							// The two bottom rows of each end column get triangle pieces at
							// quarter width. The left one is turned round, and both are pulled
							// 0.25 toward the inside of the house.
							island = Instantiate(IslandTile[village].Prefab[2+type]) as GameObject;
							island.transform.parent = gameObject.transform;
							island.transform.position = new Vector3((1) * column + p , (-groundDepth+(l+1)) - 0.37f, 4.5f);
							if(p == 0)
							{
								island.transform.Rotate(new Vector3(0,1,0), 180, Space.World );
								island.transform.position += new Vector3(0.25f,0,0);
							}
							else
							{
								island.transform.position -= new Vector3(0.25f,0,0);
							}
							island.transform.localScale = new Vector3(0.25f,0.5f,0.5f);
							AddToRawData(village, 2+type, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
						}
						else // generate slot
						{
							// Remaining cells, the top row and the end columns from row 2 up, get
							// slot pieces. For w 8 and h 5 that is 6 top plus 6 end pieces, so all
							// 40 cells are filled.
							island = Instantiate(IslandTile[village].Prefab[0+type]) as GameObject;
							island.transform.parent = gameObject.transform;
							island.transform.position = new Vector3((1) * column + p , (-groundDepth+(l+1)) - 0.37f, 4.5f);
							
							island.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
							AddToRawData(village, 0+type, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
						}
					}
				}
				else if(typedefined == 2)
				{
					// Generate Fence // BASIC VILLAGE
					if(l == 0 && p != 0 && p+1 != w || (p != 0&& p+1 != w && l+1 != h))
					{
						island = Instantiate(IslandTile[village].Prefab[1+type]) as GameObject;
						island.transform.parent = gameObject.transform;
						island.transform.position = new Vector3((1) * column + p , (-groundDepth+(l+1)) - 0.37f, 4.5f);
						island.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
						AddToRawData(village, 1+type, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					}
					else
					{
						
						// Generate triangle selector
						if((p == 0 && l == 1) || ((p+1) == w && l == 1) || ((p == 0 && l == 0) || ((p+1) == w  && l == 0)))
						{
							
							island = Instantiate(IslandTile[village].Prefab[2+type]) as GameObject;
							island.transform.parent = gameObject.transform;
							island.transform.position = new Vector3((1) * column + p , (-groundDepth+(l+1)) - 0.37f, 4.5f);
							if(p == 0)
							{
								island.transform.Rotate(new Vector3(0,1,0), 180, Space.World );
								island.transform.position += new Vector3(0.25f,0,0);
							}
							else
							{
								island.transform.position -= new Vector3(0.25f,0,0);
							}
							island.transform.localScale = new Vector3(0.25f,0.5f,0.5f);
							AddToRawData(village, 2+type, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
						}
						else if((l+1 != h && p != 0) || ((l+1 != h && (p+1) != w) || (p != 0 && (p+1) != w)))
						{ // generate slot
							// Type 2 leaves the two top corners empty, because in this branch a
							// top-row cell matches only the third test, which needs an inner
							// column.
							island = Instantiate(IslandTile[village].Prefab[0+type]) as GameObject;
							island.transform.parent = gameObject.transform;
							island.transform.position = new Vector3((1) * column + p , (-groundDepth+(l+1)) - 0.37f, 4.5f);
							
							island.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
							AddToRawData(village, 0+type, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
						}
					}
					if(l+1 != h && p == 1 && (l+2) == h)
					{
						// Type 2 adds a second slot piece at z 4.4 on the row below the top, at
						// column 1 and at column w-2. For w 3 these are the same column and only
						// one is placed.
						island = Instantiate(IslandTile[village].Prefab[0+type]) as GameObject;
						island.transform.parent = gameObject.transform;
						island.transform.position = new Vector3((1) * column + p , (-groundDepth+(l+1)) - 0.37f, 4.4f);
						island.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
						AddToRawData(village, 0+type, island.transform.position , island.transform.localScale ,island,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					}
					else if(l+1 != h && (l+2) == h && p == (w-2))
					{
						island = Instantiate(IslandTile[village].Prefab[0+type]) as GameObject;
						island.transform.parent = gameObject.transform;
						island.transform.position = new Vector3((1) * column + p , (-groundDepth+(l+1)) - 0.37f, 4.4f);
						island.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
						AddToRawData(village, 0+type, island.transform.position , island.transform.localScale ,island, string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
					}		
				}
			}
		}

	}

	// Remove from recordings
	internal void RemovePirateFromIslandRegistery(string _name)
	{
		// Rebuilds slot 3 without any entry that begins with the name followed by "&". Every entry
		// with that name is dropped, and removing the last one leaves an empty string rather than
		// "empty".
		string FinalNew = string.Empty;
		string[] Entries = RawIslandData[index][3].Split (new char[] {'?'}, StringSplitOptions.RemoveEmptyEntries);
		for(int h = 0; h < Entries.Length; h++)
		{
			if(!Entries[h].StartsWith(_name + "&"))
			{
				FinalNew += Entries[h] + "?";
			}
		}
		RawIslandData[index][3] = FinalNew;
	}

	// Spawn pirate raw data
	internal void SpawnIslandPirates(bool memory)
	{
		string pirate_raw_data = string.Empty;
		
		Pirate PIRATE;

		// Callers pass true only when slot 3 is something other than "empty". Each "?" part is one
		// blueprint handed to STATE.LoadPirate, and this path does not rewrite slot 3.
		if(memory == true) // LOAD PIRATES
		{
			string [] PIRATELOAD = RawIslandData[index][3].Split(new char[] {'?'}, StringSplitOptions.RemoveEmptyEntries);
			for(int a = 0; a < PIRATELOAD.Length; a++)
			{
				STATE.instance.LoadPirate(PIRATELOAD[a],"&");
			}
		}

		else // create a bare bone new system
		{
			for(int a = 0; a <househelper.HouseType.Count; a++)
			{
				// One villager per house, at the middle of its span and one unit up: column 10
				// with w 8 gives x 14 and y -5.37. The villager is bound there with range 1.
				float pos_z_value = -2 +  Engine.instance.OurShipDATA.Crew.size/1000F;
				Vector3 GeneratedPosition = new Vector3((househelper.Location_B[a].x - househelper.Location_A[a].x)/2 + househelper.Location_A[a].x ,househelper.Location_A[a].y+1,pos_z_value);
				PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),0,1,GeneratedPosition,true); // generate at x location
				PIRATE.prefab.rigidbody.useGravity = false;
				PIRATE.STATS.BOUNDTO = GeneratedPosition;
				PIRATE.STATS.BOUNDTO_RANGE = 1f;


				pirate_raw_data += STATE.instance.GeneratePirateBlueprint(PIRATE , "&") + "?";
				
				
				// THERE IS A TAVERN - SPAWN A TAVERN CREW
				if(househelper.HouseType[a] == "Tavern")
				{
					// 7 to 14 patrons, spread from 6 units left to 5 units right of the tavern.
					int tavern_pirates = UnityEngine.Random.Range(7,15);
					for(int b = 0; b < tavern_pirates; b ++)
					{
						PIRATE = Engine.instance.OurShipDATA.AddCrew(Engine.instance.LIBRARY.GenerateRandomName(),0,3,GeneratedPosition + (new Vector3((float)UnityEngine.Random.Range(-6,6),0,0)),true); // generate at x location
						PIRATE.prefab.rigidbody.useGravity = false;
						PIRATE.STATS.BOUNDTO_RANGE = 15f;
						PIRATE.STATS.BOUNDTO = GeneratedPosition;
						// Patrons 0 to 6 take BASE_GROUP 2 to 8 in turn, so each of those seven
						// groups is filled before any extra patron draws one at random from the
						// same range.
						if(b < 7) PIRATE.STATS.BASE_GROUP = 2+b; // Set popular spawns
						else PIRATE.STATS.BASE_GROUP = UnityEngine.Random.Range(2,9);

						pirate_raw_data += STATE.instance.GeneratePirateBlueprint(PIRATE , "&") + "?";
					}
				}
			}
			// Slot 3 is replaced by the new blueprints. With no houses it becomes an empty string.
			RawIslandData[index][3] = pirate_raw_data; // SAVE DATA
		}
	}

	// Removes all objects in workspace
	public void CleanGameStateForNewGame()
	{
		// Forgets every area record and destroys every child of this object and every tracked
		// tile.
		RawIslandData.Clear();
		foreach (Transform child in transform) 
		{
			GameObject.Destroy(child.gameObject);
		}
		for(int a = 0; a < LoadedTiles.size; a++)
		{
			GameObject.Destroy(LoadedTiles[a]);
		}
		LoadedTiles.Clear();
	}

	/// <summary>
	/// Acts at most every half second and only outside the menu. Battle music has priority while
	/// both ships have hp, then night music, then the area's own track. A track is restarted only
	/// when it is not already playing.
	/// </summary>
	public void UpdateMusic()
	{
		if(!menu && UpdateMusicDelay < Time.time)
		{
			UpdateMusicDelay = Time.time + 0.5f;

			if(Engine.instance.OurShipDATA.enhp > 0 && Engine.instance.OurShipDATA.ourhp > 0) // IF BATTLE
			{
				if(!SFX.instance.IsPlaying("battle_1"))
				{
					SFX.instance.StopClipLoop();
					SFX.instance.PlaySound("battle_1",true,Vector3.zero);
				}
			}else if(Simulation.instance.night)
			{
				if(!SFX.instance.IsPlaying("island_night"))
					{
						SFX.instance.StopClipLoop();
						SFX.instance.PlaySound("island_night",true,Vector3.zero);
					}
			}else{

				// Guards index against a shorter record list, and each record against a missing
				// slot 2.
				if(RawIslandData.size>index)
				{
					// Record 0 always plays gull sounds instead of its slot 2 music.
					if(index == 0) // IS GULL ISLAND
					{
						if(RawIslandData[index].size > 2)
							if(!SFX.instance.IsPlaying("gulls"))
							{
								SFX.instance.StopClipLoop();
								SFX.instance.PlaySound("gulls",true,Vector3.zero);
							}
					}
					else
					{
						if(RawIslandData[index].size > 2)
							if(!SFX.instance.IsPlaying(RawIslandData[index][2]))
							{
								SFX.instance.StopClipLoop();
								SFX.instance.PlaySound(RawIslandData[index][2],true,Vector3.zero);
							}
					}
				}
			}
		}
	}
}
