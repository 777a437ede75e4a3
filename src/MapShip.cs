/*
 * Plain map ship record: 2D location, difficulty starting at 1, and crew name.
 */
using UnityEngine;

public class MapShip {

	#region Variables

	internal Vector2 location;
	internal int dificulty = 1;
	internal string crew_name = string.Empty;

	#endregion
}
