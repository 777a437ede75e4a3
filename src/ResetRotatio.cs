using UnityEngine;

public class ResetRotatio : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Runs every frame so the object shows no rotation even under a rotating parent.
		transform.eulerAngles = Vector3.zero;
	}
}
