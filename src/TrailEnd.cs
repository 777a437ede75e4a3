using UnityEngine;

/// <summary>
/// Holds references to two trail renderers; it has no behaviour of its own.
/// </summary>
public class TrailEnd : MonoBehaviour 
{
	public TrailRenderer Trail1;
	public TrailRenderer Trail2;
	
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
