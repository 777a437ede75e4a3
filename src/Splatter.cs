using UnityEngine;

/// <summary>
/// 슬라이스된 결과물의 위치에 particlePrefab을 인스턴스화하는 AbstractSliceHandler 구현체입니다.
/// An implementation of AbstractSliceHandler that
/// instantiates a particlePrefab at the location of the sliced result
/// </summary>
public class Splatter : AbstractSliceHandler {
	public  Object particlePrefab;

	/// <summary>
	/// 슬라이스된 결과 위치에 particlePrefab을 인스턴스화합니다.
	/// Instantiate the particlePrefab at the sliced result's location
	/// </summary>
	public override void handleSlice(GameObject[] results) {
		// Only the first result is used. An empty array throws IndexOutOfRangeException. The
		// instance is unrotated and left unparented.
		Vector3 position = results[0].transform.position;
		Instantiate(particlePrefab, position, Quaternion.identity);
	}
}
