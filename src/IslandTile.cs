/*
 * Serializable pairing of a string tag with a list of prefab GameObjects.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class IslandTile
{
	public string TAG;
	public List<GameObject> Prefab;
}
