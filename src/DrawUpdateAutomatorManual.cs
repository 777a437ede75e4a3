/*
 * Same redraw logic as DrawUpdateAutomator, but the panel comes from the Inspector instead of a
 * lookup, and nothing draws while it is unset.
 */
using UnityEngine;

public class DrawUpdateAutomatorManual : MonoBehaviour {

	Vector3 old_pos,old_scale;
	public UIPanel panel;
	TweenColor col;
	// Use this for initialization
	void Start () {
		col = GetComponent<TweenColor>();
	}
	
	// Update is called once per frame
	void Update () {
		if (old_pos != transform.position || old_scale != transform.localScale) {
				old_pos = transform.position;
				old_scale = transform.localScale;
				DrawUpdate();
		}
		if (col != null && col.enabled) {
			DrawUpdate();
		}
	}
	
	public void DrawUpdate() {
			if (panel != null) {
				panel.DrawUpdate();
			}
	}
}
