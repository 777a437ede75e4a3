using UnityEngine;

public class DestroyAfterSome : MonoBehaviour {

	public float _time;
	private float kill;

	// Use this for initialization
	void Start () {
		// _time is read once, so later changes have no effect.
		kill = Time.time + _time;
	}
	
	// Update is called once per frame
	void Update () {
		if (kill < Time.time) {
			Destroy(gameObject);	
			Destroy(this);
			return;
		}
	}
}
