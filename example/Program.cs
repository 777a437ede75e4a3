// The host: plays Unity's part for the one scene. It builds the scene, runs the player loop in
// frames of 0.02 s and turns typed commands into the input a player would give (see README).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class Host
{
	public const float FrameTime = 0.02f;

	public Host()
	{
		// A new host starts afresh, as a new run of the game would.
		StandIn.UnloadAll();
		StandIn.Restart();
		StandIn.QuitRequested = false;
		StandIn.PendingLevel = -1;
		Scene.Build();
	}

	/// <summary>True once the game has called Application.Quit.</summary>
	public bool Ended { get { return StandIn.QuitRequested; } }

	/// <summary>Runs one typed command and returns what it printed.</summary>
	public string Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#") || Ended) return string.Empty;
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Substring(a[0].Length).Trim();
		StringBuilder o = new StringBuilder();
		float x, y;
		int b;
		KeyCode key;
		GameObject go;
		switch (a[0])
		{
			case "wait":
				if (a.Length != 2 || !float.TryParse(a[1], out x)) return "usage: wait <seconds>\n";
				for (int i = 0; i < Mathf.Round(x / FrameTime) && !Ended; i++) Frame();
				break;
			case "click":
				if ((go = Find(rest, o)) == null) break;
				// NGUI sends no click to an object whose collider is switched off.
				if (go.collider != null && !go.collider.enabled) return "not clickable: " + rest + "\n";
				go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
				Frame();
				break;
			case "type":
				if (a.Length < 2) return "usage: type <object> <text>\n";
				if ((go = Find(a[1], o)) == null) break;
				UILabel label = go.GetComponentInChildren<UILabel>();
				if (label == null) return "no label on " + a[1] + "\n";
				label.text = rest.Substring(a[1].Length).Trim();
				Frame();
				break;
			case "slide":
				if (a.Length != 3 || !float.TryParse(a[2], out x)) return "usage: slide <object> <0..1>\n";
				if ((go = Find(a[1], o)) == null) break;
				if (go.GetComponent<UISlider>() == null) return "no slider on " + a[1] + "\n";
				go.GetComponent<UISlider>().sliderValue = x;
				Frame();
				break;
			case "mouse":
				if (a.Length != 4) return "usage: mouse <camera> <x> <y>\n";
				if ((go = Find(a[1], o)) == null) break;
				if (go.GetComponent<Camera>() == null || !float.TryParse(a[2], out x) || !float.TryParse(a[3], out y))
					return "usage: mouse <camera> <x> <y>\n";
				StandIn.MousePosition = go.GetComponent<Camera>().WorldToScreenPoint(new Vector3(x, y, 0));
				Frame();
				break;
			case "press":
			case "release":
				if (a.Length != 2 || !int.TryParse(a[1], out b) || b < 0 || b > 1) return "usage: " + a[0] + " <0|1>\n";
				StandIn.SetMouseButton(b, a[0] == "press");
				Frame();
				break;
			case "key":
				if (!Enum.TryParse(rest, true, out key)) return "unknown key: " + rest + "\n";
				StandIn.TapKey(key);
				Frame();
				break;
			case "show":
				Show(o);
				break;
			case "where":
				// A line for each active object so named (the game's clones share names).
				foreach (GameObject w in Matches(rest))
				{
					Vector3 p = w.transform.position;
					o.AppendFormat("{0}: {1:0.##} {2:0.##} {3:0.##}\n", rest, p.x, p.y, p.z);
				}
				if (o.Length == 0) o.Append("no such object: ").Append(rest).Append('\n');
				break;
			default:
				return "unknown command: " + a[0] + "\n";
		}
		return o.ToString();
	}

	// One frame of the player loop; Application.LoadLevel rebuilds the scene after it.
	void Frame()
	{
		StandIn.Frame(FrameTime);
		if (StandIn.PendingLevel >= 0)
		{
			StandIn.UnloadAll();
			StandIn.PendingLevel = -1;
			Scene.Build();
		}
	}

	// What the player sees and hears: every label shown (path: text) and every sound playing.
	void Show(StringBuilder o)
	{
		foreach (GameObject go in StandIn.SceneObjects)
		{
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled && label.text.Length > 0 && go.activeInHierarchy && Alpha(label) > 0)
				o.Append(Path(go)).Append(": ").Append(Regex.Replace(label.text, @"\[([0-9A-Fa-f]{6}|-)\]", "").Replace("\n", " | ")).Append('\n');
		}
		foreach (GameObject go in StandIn.SceneObjects)
			foreach (AudioSource s in go.GetComponentsInChildren<AudioSource>())
				if (s.gameObject == go && s.isPlaying && s.clip != null)
					o.Append("sound: ").Append(s.clip.name).Append(s.loop ? " (loop)\n" : "\n");
	}

	// A label's alpha times that of the panels it sits in; none while the game has it (or a
	// parent) shrunk to a speck, its way of hiding a panel.
	static float Alpha(UILabel label)
	{
		float alpha = label.alpha;
		for (Transform t = label.transform; t != null; t = t.parent)
		{
			if (Mathf.Abs(t.localScale.x) <= 0.001f) return 0;
			if (t.GetComponent<UIPanel>() != null) alpha *= t.GetComponent<UIPanel>().alpha;
		}
		return alpha;
	}

	static string Path(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	// The one active object called name (see Matches).
	static GameObject Find(string name, StringBuilder o)
	{
		List<GameObject> found = Matches(name);
		if (found.Count == 1) return found[0];
		o.Append(found.Count == 0 ? "no such object: " : "several objects named ").Append(name).Append('\n');
		return null;
	}

	// The active objects called name: their name, or a slash path ending in it (their parents').
	static List<GameObject> Matches(string name)
	{
		string[] names = name.Split('/');
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject go in StandIn.SceneObjects)
		{
			Transform t = go.transform;
			int i = names.Length - 1;
			while (i >= 0 && t != null && t.name == names[i]) { t = t.parent; i--; }
			if (i < 0 && go.activeInHierarchy) found.Add(go);
		}
		return found;
	}
}

public static class Program
{
	public static void Main()
	{
		Host host = new Host();
		string line;
		while (!host.Ended && (line = Console.ReadLine()) != null)
			Console.Write(host.Run(line));
	}
}
