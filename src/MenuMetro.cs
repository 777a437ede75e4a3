/*
 * On start, fills this object with a 40 by 20 grid of button instances, anchored at the pointer's
 * local position.
 */
using UnityEngine;

public class MenuMetro : MonoBehaviour {

	#region Variables

	public GameObject button_prefab;
	public GameObject pointer;

	#endregion

	#region Functions

	// Use this for initialization
	void Start ()
	{
		for(int i=0;i<40;i++)
		{
			for(int j=0;j<20;j++)
			{
				GameObject button = Instantiate(button_prefab) as GameObject;
				button.transform.parent = this.transform;
				button.transform.localScale = new Vector3(200,200,200);
				// Spacing of 200 matches the scale: cell i=2, j=3 lands at pointer + (400, -600).
				button.transform.localPosition = pointer.transform.localPosition + new Vector3(i*200,-j*200);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	#endregion
}
