using UnityEngine;

public class DestroyAfterSomeTime : MonoBehaviour {

	internal float del;
	internal float del2;
	internal bool manual;
	
	void Start () {
		// The automatic lifetime is always 1.5 seconds from Start.
		del = Time.time + 1.5f;
	}

	void Update () {
		if (!manual) {	
			if (del < Time.time) {
				Destroy (gameObject);	
				Destroy(this);
				return;
			}
		} else {
			// del2 is an absolute time, not a duration. Left at 0, manual mode destroys on the
			// next Update.
			if (del2 < Time.time) {
				Destroy (gameObject);
				Destroy(this);
				return;
			}
		}
	}
}
