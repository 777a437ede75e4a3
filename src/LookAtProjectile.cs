using UnityEngine;

public class LookAtProjectile : MonoBehaviour {

	public GameObject _object;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Without a rigidbody, _object keeps its last facing instead of aiming along the velocity.
		if(rigidbody != null)
		{
			_object.transform.LookAt(this.transform.position + this.rigidbody.velocity);
		}
	}
}
