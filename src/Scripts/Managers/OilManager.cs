using UnityEngine;

public class OilManager : PickupManager {
	GameObject lastSpawnedSpawnPoint;
	
	public GameObject LastSpawnedSpawnPoint {
		get { return lastSpawnedSpawnPoint; }
	}
	
	// An oil can in a lane drawn at random; returns its spawn point, or null when no can is free
	public GameObject Spawn(Vector3 offset) {
		// The index is drawn over all spawn points, so spawnPoints must not be empty.
		GameObject spawnPoint = Spawn(offset, Random.Range(0, spawnPoints.Length));
		if (spawnPoint != null) {
			// On failure the previous spawn point is kept.
			lastSpawnedSpawnPoint = spawnPoint;
		}
		
		return spawnPoint;
	}
}
