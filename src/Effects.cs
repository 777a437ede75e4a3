/*
 * Serializable, so its GameObject reference shows in the Inspector when nested.
 */
using UnityEngine;

[System.Serializable]
public class Effects {
	public GameObject Effect;
}
