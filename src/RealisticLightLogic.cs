/*
 * Flickers a 2D light. Every 0.1 s, its radius is set to a random value between 0.5 below the
 * current radius and the radius it had at start.
 */
using UnityEngine;
using System.Collections;

public class RealisticLightLogic : MonoBehaviour {
	public Light2D light;

	// Use this for initialization
	void Start () {
		StartCoroutine(Realistic());
	}

	private IEnumerator Realistic(){

		float originalRadius = light.LightRadius;

		while(true){
			light.LightRadius = Random.Range(light.LightRadius - 0.5f, originalRadius);

			yield return new WaitForSeconds(0.1f);

		}
	}
}
