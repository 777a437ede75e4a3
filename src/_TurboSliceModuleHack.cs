/*
 * Reports no skinned-mesh support, and splitByPlaneRD ignores its arguments and returns an empty
 * array.
 */
using UnityEngine;

public class _TurboSliceModuleHack : MonoBehaviour {
    public const bool supportsSkinned = false;

    public GameObject[] splitByPlaneRD(GameObject go, Vector4 plane, bool destroyOriginal) {
        return new GameObject[0];
    }
}
