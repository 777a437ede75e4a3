using UnityEngine;

/// <summary>
/// A creature or piece of scenery that Wild spawned. Index 1 marks a fish. Fishing sets catched to
/// the point above the fisher; Wild then moves the creature there and removes it.
/// </summary>
public class WildSpawn : MonoBehaviour {
	public int index;
	internal Vector3 catched = Vector3.zero;
}
