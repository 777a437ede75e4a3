using UnityEngine;

public class DestroyRigidBodyAfter4 : MonoBehaviour {

	private float del;

	// Use this for initialization
	void Start () {
		del = Time.time + 4f;
	}

	// Update is called once per frame
	void Update ()
	{
		// Only the Rigidbody is removed; the object itself stays.
		if (del < Time.time) {
			Destroy(rigidbody);
			Destroy(this);
		}
	}
}
