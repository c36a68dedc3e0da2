using UnityEngine;

public class CoinOnRampManager : PickupManager {
	// along the jump from the ramp, where only a jumping bike reaches them
	static readonly Vector3[] arc = {
		new Vector3(0.0f, 2.4f, 3.5f),
		new Vector3(0.0f, 3.0f, 7.0f),
		new Vector3(0.0f, 2.4f, 10.5f),
	};
	
	/// <summary>
	/// spawnPointId is read only when no spawn point is given; the arc is placed even partly, and
	/// the spawn point is returned either way.
	/// </summary>
	public override GameObject Spawn(Vector3 offset, int spawnPointId, GameObject spawnPoint) {
		if (spawnPoint == null) {
			spawnPoint = spawnPoints[spawnPointId];
		}
		
		foreach (Vector3 p in arc) {
			Place(spawnPoint.transform.position + offset + p);
		}
		return spawnPoint;
	}
}
