/*
 * Draws a line rope from an anchor point near where the object spawned to the object's current
 * position, then removes itself after a fixed lifetime. Start builds the rope with physics off.
 * Update keeps the rope end on the object and, once a second, moves the rope start onto the first
 * surface found below it. The first Update also launches KillOf, which waits about ten seconds,
 * takes the object out of Engine.instance.Grapples and fades both renderers before destroying
 * everything.
 */
using UnityEngine;
using System.Collections;

public class Grapple : MonoBehaviour
{
    public Vector3 START;
    public Quaternion ROT;
    public QuickRope2 rope;
    bool last = true;
    internal bool TO_OUR_SHIP;
    LineRenderer liner;
    AnimateTiledTexture tile;
    float colliderdis;
    float creation;
    internal float delay;
    void Start()
    {
        // START is set once, 0.75 below the spawn position, and later anchor scans search around
        // this point rather than around the moving object.
        START = transform.position + new Vector3(0, -0.75f, 0);
        ROT = transform.rotation;
        // The collider stays off for the first quarter second after Start.
        colliderdis = Time.time + 0.25f;

        last = false;
        rope = QuickRope2.Create(START, transform.position, BasicRopeTypes.Line);
        rope.enablePhysics = false;
        rope.enableRopeController = false;
        rope.dampening = 1;
        rope.maxRopeLength = 10;
        rope.ApplyRopeSettings();

        tile = GetComponentInChildren<AnimateTiledTexture>();

        liner = rope.GetComponent<LineRenderer>();
    }


    internal bool tarzanlike;
    internal GameObject dragwith;
    internal bool killoffgrapple;
    void Update()
    {
        if (collider)
            if (colliderdis > Time.time)
                collider.enabled = false;
            else
                collider.enabled = true;

        rope.ropeEnd.transform.position = transform.position;

        // delay starts at 0, so the first Update scans at once; after that the scan repeats once
        // per second.
        if (delay < Time.time)
        {
            delay = Time.time + 1;
            // Eight downward rays at x offsets from -0.4 to 0.3 in steps of 0.1, each starting 100
            // above START and reaching 200 down. A blocklayermask hit sets the anchor and stops
            // the loop; a village hit sets it but keeps looping, so a later village or block hit
            // can replace it.
            for (int i = -4; i < 4; i++)
            {
                RaycastHit hit;
                if (Physics.Raycast(START + new Vector3((float)i / 10.0f, 100, 0), -Vector3.up, out hit, 200, Engine.instance.blocklayermask))
                {
                    rope.Joints[0].transform.position = hit.point + new Vector3(0, -0.2f, 0);
                    break;
                }
                else
                {
                    if (Physics.Raycast(START + new Vector3((float)i / 10.0f, 100, 0), -Vector3.up, out hit, 200, Engine.instance.villagelayermask))
                    {
                        rope.Joints[0].transform.position = hit.point + new Vector3(0, -0.2f, 0);
                    }
                }

            }
        }

        // The flag makes KillOf start only once, on the first Update.
        if (!killoffgrapple)
        {
            killoffgrapple = true;
            StartCoroutine(KillOf());

        }


    }
    IEnumerator KillOf()
    {
        yield return new WaitForSeconds(10.05f);
        Engine.instance.Grapples.Remove(this);
        // alpha falls by 0.025 every 0.05 seconds, so the fade takes about 40 steps, roughly two
        // seconds.
        float alpha = 1;
        while (alpha > 0)
        {
            yield return new WaitForSeconds(0.05f);
            alpha -= 0.025f;
            liner.material.SetColor("_TintColor", new Color(0, 0, 0, alpha));
            tile.renderer.material.SetColor("_TintColor", new Color(1, 1, 1, alpha));
        }

        Destroy(rope.gameObject); Destroy(rope.ropeEnd); Destroy(rope); Destroy(gameObject); Destroy(this);
    }

}
