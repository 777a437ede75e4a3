using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds inspector references only; with empty Start and Update, nothing here changes the bars.
/// </summary>
public class Overlay : MonoBehaviour {

	public GameObject Hunger;
	public GameObject Morale;
	public GameObject Life;
	public UILabel Nimi;
	public List<UISprite> Icons;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
