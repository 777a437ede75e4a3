using UnityEngine;

/// <summary>
/// Base class for components that react once their object has been sliced.
/// </summary>
public abstract class AbstractSliceHandler : MonoBehaviour {
	/// <summary>
	/// Called with the objects that result from a slice.
	/// </summary>
	public abstract void handleSlice(GameObject[] results);

	/// <summary>
	/// The base version ignores hierarchyPresence and always returns false; only overrides can
	/// return true.
	/// </summary>
	public virtual bool cloneAlternate(System.Collections.Generic.Dictionary<string, bool> hierarchyPresence) {
		return false;
	}
}
