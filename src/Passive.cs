/*
 * Serializable passive template (tag, texture number, info text) and a plain item record.
 */
using UnityEngine;

[System.Serializable]
public class PassiveTemplate
{
	public string TAG = "";
	public int texture;
	public string INFO = "";
}

public class Item
{
	internal int index;
	internal string category;
	internal int amount;
}
