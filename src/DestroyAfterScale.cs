using UnityEngine;

public class DestroyAfterScale : MonoBehaviour {

	public Vector3 scale;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Nothing here changes the scale. The object lives until its localScale comes within 0.05
		// of scale.
		if (Vector3.Distance(scale, transform.localScale) < 0.05f) {
			Destroy(gameObject);	
		}
	}
}
