/*
 * Projectile whose collider switches on two seconds after Start; on its first collision it removes
 * its own physics, plays effects and a sound, shakes the camera, damages the ship hull, knocks
 * loose any object named with BLOCK, then destroys itself.
 */
using UnityEngine;

public class CannonCollider : MonoBehaviour {

	private float timer;

	// Use this for initialization
	void Start () {
		// Absolute time, not a duration; Update compares against it.
		timer = Time.time + 2.0f;
	}

	void OnCollisionEnter(Collision collision) {
		Debug.Log(collision.collider.name);
		Destroy(rigidbody);
		Destroy(collider); 
		Engine.instance.OtherEffect(transform.position, 27);
		Engine.instance.OtherEffect(transform.position, 2);
		Engine.instance.ShakeMainCamera(new Vector3(1, 0, 0));
		SFX.instance.PlaySound2("explosion", false, Vector3.zero, Random.Range(0.8f, 1.4f));
		// Integer Random.Range excludes its maximum, so hull damage is 8 to 11.
		Engine.instance.OurShipDATA.DamageHull(gameObject,3.0f,Random.Range(8,12));
		if (collision.collider.gameObject.name.Contains("BLOCK")) {
			Destroy(collision.collider.gameObject.collider);
			collision.collider.gameObject.AddComponent<Rigidbody>();
			collision.collider.gameObject.transform.position -= new Vector3(0,0,5);
			Engine.instance.OtherEffect(collision.collider.gameObject.transform.position,3);
		}
		Destroy(this);
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		// The null check matters because OnCollisionEnter destroys the collider.
		if (timer < Time.time && collider != null) {
			collider.enabled = true;
		}
	}
}
