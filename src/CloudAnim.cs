using UnityEngine;

public class CloudAnim : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The renderer needs at least two materials. The increase is per frame, so speed depends
		// on frame rate: 0.6 per second at 60 fps.
		renderer.materials[1].SetFloat("_AnimSpeed",renderer.materials[1].GetFloat("_AnimSpeed")+0.01f);
	}
}
