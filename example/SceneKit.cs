// The host's scene (level 0), built in code as a Unity scene would hold it: blank placeholders
// carrying only the components, names and inspector values that the game's scripts read.
using UnityEngine;

public static partial class Scene
{
	// The managers the scripts reach through `instance` or inspector fields (set by Build).
	public static Engine engine;
	public static STATE state;
	public static Simulation simulation;
	public static IslandGenerator islands;
	public static PauseMenu pause;
	public static SFX sfx;
	public static TextLibrary library;
	public static UICommands commands;
	public static StoryWriter story;
	public static ShipLibrary shipLibrary;
	public static RadialController radial;
	public static Wild wild;
	public static ShopSystem shop;
	public static NoiseManager noise;

	// A scene object, under parent when given, at a local position.
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		// Authored in its parent's space, as a scene's children are.
		go.transform.localPosition = new Vector3(x, y, z);
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = new Vector3(1, 1, 1);
		return go;
	}

	// A prefab: an asset object, never live until it is instantiated.
	public static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		StandIn.MarkPrefab(go);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	// A label object with its text.
	public static UILabel Label(string name, Transform parent, string text = "")
	{
		UILabel label = Obj(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	// A button: clicking it sends function to target with the button's Transform, as NGUI does.
	public static GameObject Button(string name, Transform parent, GameObject target, string function)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return go;
	}
}
