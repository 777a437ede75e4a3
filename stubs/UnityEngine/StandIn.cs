// Stand-in for UnityEngine (Unity 4): host controls of the engine stand-in. Not a Unity API — the
// host program plays Unity's part through these. Written for this project; it is not Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class StandIn
    {
        // -1, or the level Application.LoadLevel asked for (the host rebuilds the scene and resets this).
        public static int PendingLevel = -1;
        public static bool QuitRequested;
        public static Vector3 MousePosition;
        internal static int ScreenWidth = 1280, ScreenHeight = 720;
        internal static string PlayerPrefsPath = "PlayerPrefs.txt";
        // The layers the A* graph is scanned on (a scene's graph settings); elsewhere is water.
        public static int PathLayers = ~0;
        // The tiles of a ship's grid graph (a scene's graph settings): the blocks that a cell stands
        // on, and the ladders.
        public static System.Predicate<GameObject> GridBlock = go => false, GridLadder = go => false;

        // One frame of deltaTime seconds (game time advances by deltaTime * Time.timeScale):
        // pending Start calls, FixedUpdate per Time.fixedDeltaTime of game time, Update, coroutines,
        // LateUpdate, deferred Destroy, then the per-frame input flags are cleared.
        public static void Frame(float deltaTime) { Runtime.Frame(deltaTime); }

        // Destroys every scene object at once (no OnDisable/OnDestroy); prefabs stay; time continues.
        public static void UnloadAll() { Runtime.UnloadAll(); }

        // A fresh launch of the program: the clock and frame count from 0, timeScale 1, no input held.
        public static void Restart() { Runtime.Restart(); }

        // Seeds Random, so that a run can be repeated (the tests' worlds).
        public static void Seed(int seed) { Random.rng = new System.Random(seed); }

        // The hierarchy becomes an asset: no lifecycle calls, not found by Find, FindGameObjectsWithTag,
        // Camera.main or Raycast. Instantiate of it gives a live scene object.
        public static void MarkPrefab(GameObject root)
        {
            if (Object.Alive(root)) Runtime.MarkPrefabTree(root);
        }

        // Down (or up) shows for the next frame; the button stays held until released.
        public static void SetMouseButton(int button, bool down)
        {
            if (button < 0 || button >= Input.held.Length) return;
            if (down && !Input.held[button]) Input.down[button] = true;
            if (!down && Input.held[button]) Input.up[button] = true;
            Input.held[button] = down;
        }

        // The key is held (GetKey and GetKeyDown true) for the next frame only.
        public static void TapKey(KeyCode key) { Input.tapped.Add(key); }

        // Every live scene object (not prefabs, not destroyed), in creation order.
        public static IEnumerable<GameObject> SceneObjects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (var g in Runtime.objects) if (g.InScene) list.Add(g);
                return list;
            }
        }
    }
}
