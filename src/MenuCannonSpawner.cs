using UnityEngine;
using System.Collections.Generic;

public class MenuCannonSpawner : MonoBehaviour {

	#region Variables

	public List<GameObject> body;

	#endregion

	#region Functions

	private float nextDropTime;

	void Update () 
	{
		if(this.nextDropTime < Time.time)
		{
			// nextDropTime starts at zero, so the first cannon drops on the first frame, then every 20
			// seconds.
			this.nextDropTime = Time.time + 20;
			
			// Integer Random.Range excludes the max, so any index can be picked; an empty list
			// throws.
			GameObject cannonian = Instantiate(body[Random.Range(0,body.Count)]) as GameObject;
			cannonian.transform.position = new Vector3(Random.Range(-15,15),15,5);
		}
	}
	
	#endregion
}
