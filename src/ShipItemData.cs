/*
 * Per-piece ship state with two scale animations. CREATE grows a newly placed piece from near zero
 * to a random size. Fade shrinks a piece and then destroys it; it starts when a collider enters
 * while the piece's tile type is flagged WEB, and it raises deleting at once.
 */
using UnityEngine;
using System.Collections;

public enum SHIPITEMTYPE { SWORD, CANNON, WALL, FLOOR, CART, DOOR, ARMCHAIR, LADDER, MAST,
       WHEEL, RAFT, SIT, LADDERUP, SPEAR, SPELL, BOMB, FISHTRAP, LADDERDOWN, HAMMOCK,
CHESSBOARD, SKULLDECO,
       ANCHOR, TELESCOPE, RUDDER, BED, PIPE, DECO, PORTHOLE, CRATE, FOOD
};
public class ShipItemData : MonoBehaviour {
	internal int MAINTANANCED = 100;
	internal float cooldown_cannonfire = 0;
	internal float SLEEP_RECOVER = 10f;
    public int INUSEBY = -1;
	internal Vector3 ORIGINAL_POS;
	internal float HP;
	internal float MAXHP;
	internal float FOOD;
	internal float FOODMAX;
	internal float FOODSTOCK;
	internal int CANNONS;
	internal int CANNONS_MAX;
	internal int TILE_INDEX;
	internal int team;
	internal int SHACKLED;
	internal Pirate shackledpirate;
	internal bool deleting;
	bool triggered;
	void OnTriggerEnter(Collider other) {
		// The flag lets the fade start at most once, however many colliders enter.
		if(triggered) return;
		if(Engine.instance.Tiles[TILE_INDEX].WEB) {
			triggered = true;
			StartCoroutine(Fade());
		}
	}
	IEnumerator Fade() {
		deleting = true;
		for(int i = 0; i < 10; i++) {
			yield return new WaitForSeconds(0.1f);
			// Ten divisions by 1.5 leave about 1.7% of the starting scale after roughly one
			// second.
			gameObject.transform.localScale /= 1.5f;
		}
		Destroy(gameObject);
	}
	internal IEnumerator CREATE() {
		gameObject.transform.eulerAngles += new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
		Vector3 targetScale = gameObject.transform.localScale * UnityEngine.Random.Range(0.8f, 1.4f);
		gameObject.transform.localScale = new Vector3(0.01f,0.01f,0.01f);
		for(int i = 0; i < 10; i++) {
			yield return new WaitForSeconds(0.1f);
			gameObject.transform.localScale = Vector3.Lerp(gameObject.transform.localScale, targetScale, 0.2f);
		}
		// Each step closes 20% of the remaining gap, so after ten steps about 11% is still
		// missing; this assignment lands on the target exactly.
		gameObject.transform.localScale = targetScale;
	}
}
