using UnityEngine;

/// <summary>
/// Pins a projectile to the first object it hits.
/// </summary>
public class StickOnHit : MonoBehaviour
{
    private bool sticked;
    private Vector3 localPos;
    private Quaternion rot;
    void OnCollisionEnter(Collision collision)
    {
        // A second contact before the deferred Destroy keeps it on the first object hit.
        if (sticked) return;
        sticked = true;
        // Parenting to the hit collider makes the projectile move with the target.
        transform.parent = collision.collider.transform;
        localPos = transform.localPosition;
        rot = transform.localRotation;

        // Removing the physics stops further collisions and forces acting on the projectile.
        Destroy(gameObject.rigidbody);
        Destroy(gameObject.collider);
    }

    void Update()
    {
        // Reapplies the local pose captured on impact every frame, so it stays fixed relative to
        // the target.
        if (sticked)
        {
            transform.localPosition = localPos;
            transform.localRotation = rot;
        }
    }
}
