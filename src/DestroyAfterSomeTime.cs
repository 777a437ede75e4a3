using UnityEngine;

public class DestroyAfterSomeTime : MonoBehaviour {

	internal float killTime;
	internal float manualKillTime;
	internal bool manual;
	
	void Start () {
		// The automatic lifetime is always 1.5 seconds from Start.
		killTime = Time.time + 1.5f;
	}

	void Update () {
		if (!manual) {	
			if (killTime < Time.time) {
				Destroy (gameObject);	
				Destroy(this);
				return;
			}
		} else {
			// manualKillTime is an absolute time, not a duration. Left at 0, manual mode destroys on the
			// next Update.
			if (manualKillTime < Time.time) {
				Destroy (gameObject);
				Destroy(this);
				return;
			}
		}
	}
}
