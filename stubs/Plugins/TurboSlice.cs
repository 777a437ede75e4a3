// Stand-in for TurboSlice (mesh slicer plug-in), written for this project from the game's calls:
// meshes are not cut; the results are whole copies of the object, handed to its slice handlers.
using UnityEngine;

public class Sliceable : MonoBehaviour { }

public class TurboSlice : MonoBehaviour
{
    static TurboSlice current;
    public static TurboSlice instance
    {
        get
        {
            if (current == null) current = new GameObject("TurboSlice").AddComponent<TurboSlice>();
            return current;
        }
    }

    void Awake() { if (current == null) current = this; }

    public GameObject[] splitByLine(GameObject target, Camera camera, Vector3 _start, Vector3 _end) { return Slice(target, 2); }

    public GameObject[] shatter(GameObject go, int steps) { return Slice(go, steps); }

    static GameObject[] Slice(GameObject go, int count)
    {
        GameObject[] results = new GameObject[Mathf.Max(count, 0)];
        for (int i = 0; i < results.Length; i++)
            results[i] = (GameObject)Object.Instantiate(go, go.transform.position, go.transform.rotation);
        // AbstractSliceHandler is a game class: reach its handleSlice by message.
        go.SendMessage("handleSlice", results, SendMessageOptions.DontRequireReceiver);
        return results;
    }
}
