/*
 * Keeps an object parented to whatever structure lies below it, and plays a coin sound on its
 * first collision while flagged as loot. Update casts downward from 0.5 units above the object,
 * checking the block layer before the village layer. It makes the hit collider's parent the
 * object's own parent, and with no hit the object is unparented.
 */
using UnityEngine;

public class RaycastParent : MonoBehaviour {

	float lastCheckTime = 0;
	public bool loot = false;

	void Update () 
	{
	    if (lastCheckTime < Time.time)
	    {
		    RaycastHit hit = new RaycastHit();
		    lastCheckTime = Time.time;
		    if (Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), -Vector3.up, out hit, Mathf.Infinity, (int)Engine.instance.blocklayermask))
		    {
			    transform.parent = hit.collider.transform.parent;
		    }
		    else if (Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0), -Vector3.up, out hit, Mathf.Infinity, (int)Engine.instance.villagelayermask))
            {
			    transform.parent = hit.collider.transform.parent;
		    }
		    else
			    transform.parent = null;
	    }
	}

    void OnCollisionEnter(Collision collision)
    {
        if (loot)
        {

            // Integer Random.Range excludes 3, so the clip is coin1 or coin2. Vector3.zero makes
            // the sound non-positional, and clearing loot keeps later collisions silent.
            SFX.instance.PlaySound2("coin" + (Random.Range(1,3)), false, Vector3.zero, Random.Range(0.7f,1.3f));
            loot = false;
        }
    }
}
