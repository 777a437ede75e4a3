/*
 * Changes a rigidbody's drag by height. Below -7.5 it sets drag to 10, splashes once and emits
 * bubbles every half second. Above that it uses the drag field, and below -30 it destroys the
 * object.
 */
using UnityEngine;

public class IfAboveThenSlow : MonoBehaviour 
{
    public float drag = 2;
	
	// Update is called once per frame
	void Update () 
    {
        if (rigidbody != null)
        {
            rigidbody.AddForce(new Vector3(0, 0, 0));
            if (transform.position.y < -7.5f)
            {
                rigidbody.drag = 10;
                // done is never reset, so the splash effect and sound play once per object even if
                // it rises and sinks again.
                if (!done)
                {
                    done = true;
                    Engine.instance.OtherEffect(transform.position, 6);
                    SFX.instance.PlaySound2("splash", false, Vector3.zero, UnityEngine.Random.Range(0.8f, 1.4f));
                }
                //BUBBLES
                if (bubbledelay < Time.time)
                {
                    bubbledelay = Time.time + 0.5f;
                    Engine.instance.OtherEffect(transform.position + new Vector3(0, 0, -2), 8);

                }
            }
            else
            {
                rigidbody.drag = drag;
                //default values
            }
        }

        //REMOVE
        if (transform.position.y < -30)
        {
            Destroy(gameObject);
            Destroy(this);
        }
	}

    float bubbledelay;
    bool done;
}
