/*
 * Tracks contact with layer 12 triggers: entering or staying sets onladder and turns gravity off,
 * and leaving starts a 0.25 second timer after which Update turns gravity back on and clears the
 * flag; a new touch zeroes the timer first.
 */
using UnityEngine;

public class PirateLadderLogic : MonoBehaviour
{
	/// <summary>
	/// Absolute exit time; 0 means no exit is pending.
	/// </summary>
	float tim;
	Vector3 xchange;
	Vector3 ychange;
	
	internal bool onladder;
	
	void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.layer == 12)
		{
			onladder=true;
			tim=0;
			
			xchange = transform.position;
			ychange = transform.position;
			rigidbody.useGravity = false;
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		if(col.gameObject.layer == 12)
		{
			tim = Time.time+0.25f;
		}
	}
	
	void OnTriggerStay(Collider col)
	{
		if(col.gameObject.layer == 12)
		{
			onladder=true;
			tim=0;
			
			xchange = transform.position;
			ychange = transform.position;
			rigidbody.useGravity = false;
		}
	}
	
	void Update()
	{
		if(rigidbody != null)
		rigidbody.AddForce(Vector3.zero);
		
		if(tim!=0)
		if(tim < Time.time)
		{
			rigidbody.useGravity = true;
			onladder=false;
			tim=0;
		}
		
	}
}
