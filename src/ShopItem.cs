/*
 * Holds one shop entry's four UI labels and its buy button.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour {
	public UILabel INFO;
	public UILabel PRICE;
	public UILabel DESC1;
	public UILabel DESC2;
	public GameObject BUY;
	void Start () {
	
	}
}
