/*
 * Drives a clickable shop sign. While no sign is open, Update hides the sign by shrinking it to
 * near zero unless the ship may trade and the selected pirate is within two units on x. It then
 * casts a mouse ray to highlight the sign and handle clicks. A shop sign toggles the shared
 * overlay and inner menu and opens or closes the shop with its data string; a buy_sell sign
 * switches between buying and selling.
 */
using UnityEngine;

public class ShopActivator : MonoBehaviour {
	internal Vector3 localscale;
	public GameObject tile;
	internal bool open;
	internal string data;
	public bool shop;
	public bool buy_sell;
	public bool tavern;
	ShopActivator[] acts;
	float del;
	void Start() {
		 localscale = transform.localScale;	
	}
	/// <summary>
	/// Counts open signs across Engine.instance.shop_activators, so every sign sees the same total.
	/// </summary>
	public int Opens() {
		int opens = 0;
		for(int i = 0; i < Engine.instance.shop_activators.Count; i++) {
			if(Engine.instance.shop_activators[i].open == true) {
				opens++;
			}
		}
		return opens;
	}
	void Update() {
		if(Camera.main == null || Simulation.instance.pause) {
			return;
		}
		if(Opens() == 0) {
			// Any one of these conditions hides the sign; if this sign was open, the overlay is
			// toggled again to close it.
			if(Engine.instance.OurShipDATA.enhp > 1f ||
			Engine.instance.OurShipDATA.Pirates(0) == 0 || Engine.instance.selected_pirate == -1 ||
			!Engine.instance.OurShipDATA.SIM_LOGIC.AnyAllys()) {
				if(open == true) {
					Engine.instance.ShopOverlay.GetComponent<TweenScale>().Toggle();
				}
				open = false;
				GetComponentInChildren<AnimateTiledTexture>()._sprite = 0;
				GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
				// A near-zero scale hides the sign while its collider stays in place. The check
				// below looks for this exact value to restore the scale.
				transform.localScale = new Vector3(0.00001f, 0.00001f, 0.00001f);
				return;
			}
			if(Mathf.Abs(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate]
			           .prefab.transform.position.x - transform.localPosition.x) > 2) {
				transform.localScale = new Vector3(0.00001f, 0.00001f, 0.00001f);
				return;
			}
			// buy_sell signs are never rescaled here, so they stay hidden after being shrunk.
			if(transform.localScale == new Vector3(0.00001f, 0.00001f, 0.00001f)) {
				if(buy_sell == false) {
					transform.localScale = localscale;
				}
			}
			if(gameObject.activeSelf == false) {
				gameObject.SetActive(true);
			}
		}
		int menuIndex = 0;
		if(tavern) {
			menuIndex = 1;
		}
	    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
    	if (Physics.Raycast(ray, out hit, 1000)) {
			// Matching on position rather than on the object means any collider at exactly the
			// sign's position counts as a hit.
			if(hit.collider.gameObject.transform.position == gameObject.transform.position) {
				tile.transform.localScale = new Vector3(1f, 1f, 1f);
			if(Input.GetMouseButtonDown(0)) {
				if(shop) {
				// A click acts only when no sign is open or this sign is the only open one, so a
				// second shop cannot open over the first.
				if(Opens() == 1 && open == true || Opens() == 0) {
												 Engine.instance.InnerShopActons[menuIndex].GetComponent<TweenScale>().Toggle();
					Engine.instance.InnerShopActons[menuIndex].transform.position =
					hit.collider.gameObject.transform.position + new Vector3(-2,0,0);
					SFX.instance.PlaySound("open_shop", false, Vector3.zero);
					Engine.instance.ShopOverlay.transform.position =
					hit.collider.gameObject.transform.position + new Vector3(-0.65f, 5.25f,10);
				Engine.instance.ShopOverlay.GetComponent<TweenScale>().Toggle();
									Engine.instance.InnerShopActons[menuIndex].GetComponent<ShopActivator>().data = data;
					Engine.instance.InnerShopActons[menuIndex].GetComponentInChildren<AnimateTiledTexture>()._sprite = 1;
				    Engine.instance.InnerShopActons[menuIndex].GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
				// The overlay's tween direction after the toggle sets the new state: Forward opens
				// the shop, and any other direction closes this sign.
				if(Engine.instance.ShopOverlay.GetComponent<TweenScale>().direction == 
				   AnimationOrTween.Direction.Forward) {
					ShopSystem.instance.OpenShop(data);
					open = true;
					GetComponentInChildren<AnimateTiledTexture>()._sprite = 1;
					GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
				} else {
					open = false;
					GetComponentInChildren<AnimateTiledTexture>()._sprite = 0;
					GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
				}
				}
				} else if(buy_sell) {
					// Sprite frame 0 also serves as the state: frame 0 opens buying, frame 1 opens
					// selling, and each click flips the frame.
					if(GetComponentInChildren<AnimateTiledTexture>()._sprite == 0) {
				ShopSystem.instance.OpenShop(data);
						GetComponentInChildren<AnimateTiledTexture>()._sprite = 1;
						GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					} else {
				ShopSystem.instance.OpenShopSell();
						GetComponentInChildren<AnimateTiledTexture>()._sprite = 0;
						GetComponentInChildren<AnimateTiledTexture>().ApplyOffset();
					}
				}
				}
			} else {
				// Runs only when the ray hits some other collider; a ray that hits nothing leaves
				// the highlight scale unchanged.
				tile.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			}
		}
	}
}
