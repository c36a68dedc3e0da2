using UnityEngine;

public class CoinManager : PickupManager {
	const float LANE = 1.2f;	// metres between lanes
	const float GAP = 2.5f;		// metres between the coins of a row
	const float DRIFT = 0.8f;	// coins this far either side of a lane are caught only by a drift
	
	// Coin layouts by the ids SpawnManager names, as offsets from the middle lane's spawn point:
	// 0-2 straight rows in the middle, left and right lanes, 3-6 rows across the lanes, 7-9 pairs to drift through
	static readonly Vector3[][] layouts = {
		Row(0, 0, 5),
		Row(-LANE, -LANE, 5),
		Row(LANE, LANE, 5),
		new Vector3[] { At(-LANE, 0), At(0, 1), At(LANE, 2), At(0, 3), At(-LANE, 4) },
		Row(-LANE, LANE, 5),
		Row(LANE, -LANE, 5),
		new Vector3[] { At(-LANE, 0), At(LANE, 0), At(-LANE, 1), At(LANE, 1), At(-LANE, 2), At(LANE, 2) },
		Pairs(0),
		Pairs(-LANE),
		Pairs(LANE),
	};
	
	static Vector3 At(float x, int i) {
		return new Vector3(x, 0.0f, i * GAP);
	}
	
	static Vector3[] Row(float fromX, float toX, int n) {
		Vector3[] row = new Vector3[n];
		for (int i = 0; i < n; i++) {
			// Spreads x evenly from fromX to toX, e.g. Row(-LANE, LANE, 5) gives -1.2, -0.6, 0,
			// 0.6, 1.2 at z 0 to 10; n must be at least 2.
			row[i] = At(fromX + (toX - fromX) * i / (n - 1), i);
		}
		return row;
	}
	
	static Vector3[] Pairs(float x) {
		// Coins 1.6 apart straddling the lane, e.g. Pairs(0) at -0.8 and 0.8, three rows deep.
		return new Vector3[] { At(x - DRIFT, 0), At(x + DRIFT, 0), At(x - DRIFT, 1), At(x + DRIFT, 1), At(x - DRIFT, 2), At(x + DRIFT, 2) };
	}
	
	// Draws the layout of that id (-1 draws none) from the spawn point plus the offset
	public override GameObject Spawn(Vector3 offset, int layoutId, GameObject spawnPoint) {
		// Any id out of range, -1 included, places nothing and returns null.
		if (layoutId < 0 || layoutId >= layouts.Length) {
			return null;
		}
		
		if (spawnPoint == null) {
			spawnPoint = spawnPoints[0];
		}
		
		// Once the pool runs out, the rest of the layout is skipped; the spawn point is still
		// returned.
		foreach (Vector3 p in layouts[layoutId]) {
			Place(spawnPoint.transform.position + offset + p);
		}
		return spawnPoint;
	}
}
