using UnityEngine;

/// <summary>
/// Destroys its game object once its particle system has stopped playing.
/// </summary>
public class ParticleDestructor : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// This is also false before playback starts, so a system that never plays is destroyed on
		// the first frame.
		if (!particleSystem.isPlaying) {
			Destroy(gameObject);
		}
	}
}
