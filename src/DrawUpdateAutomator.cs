/*
 * Redraws a UIPanel, its own or else its parent's, whenever the object moves or rescales, and on
 * every frame that a TweenColor runs.
 */
using UnityEngine;

public class DrawUpdateAutomator : MonoBehaviour {

	Vector3 old_pos,old_scale;
	UIPanel panel;
	TweenColor col;
	// Use this for initialization
	void Start () {
		col = GetComponent<TweenColor>();
		panel = GetComponent<UIPanel>();
		if (panel == null) {
			panel = transform.parent.GetComponent<UIPanel>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The stored values start at zero, so the first frame redraws unless position and scale
		// are both zero.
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
