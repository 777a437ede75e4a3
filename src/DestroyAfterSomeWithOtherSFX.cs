using UnityEngine;

public class DestroyAfterSomeWithOtherSFX : MonoBehaviour {

	public float _time;
	private float kill;
	public int otherid;

	// Use this for initialization
	void Start () {
		kill = Time.time + _time;
	}
	
	// Update is called once per frame
	void Update () {
		if (kill < Time.time) {
			Destroy(gameObject);	
			Destroy(this);
			// Destroy is deferred to the end of the frame, so transform.position still reads
			// correctly here.
			Engine.instance.OtherEffect(transform.position,otherid);
			return;
		}
	}
}
