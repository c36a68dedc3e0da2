/*
 * Pools car objects and keeps up to three of them moving on the road. Start makes two inactive
 * copies of each template, parked below the road 5 units apart along z. Spawn activates a free
 * copy at a spawn point not among the last two used. Update shifts active cars along z by the
 * difference between their fixed speed and the motorcycle's. Remove returns a car to its parking
 * spot once it passes the camera or nears a ramp.
 */
using UnityEngine;

public class CarManager : MonoBehaviour {
	public GameObject[] templates;
	public Transform[] spawnPoints;
	/// <summary>
	/// Ring buffer of the two most recent spawn points, where -1 means empty; lastIndex is the next
	/// slot to overwrite.
	/// </summary>
	int[] lastUsedSpawnPointIds = new int[2]{ -1, -1 };
	int lastIndex;
	/// <summary>
	/// Every pooled copy; a copy is free while its GameObject is inactive.
	/// </summary>
	public Transform[] instances;
	[HideInInspector]
	public CarProp[] carSeries;
	int numInstancesPerTemplate = 2;
	int maxCars = 3;
	float spawnRanInterval = 1.0f;
	float spawnFixInterval;
	float timeAcc;
	MotorcycleController mc;
	Vector3 hidePosition = new Vector3 (0.0f, -25.0f, 0.0f);
	public RampManager rampManager;
	float speed = Mathf.Max (0.0f, 9.0f);
	
	// Use this for initialization
	void Start () {
		instances = new Transform[templates.Length * numInstancesPerTemplate];
		int i;
		for (int iTmp = 0; iTmp < instances.Length; iTmp++) {
			// Integer division gives template 0 instances 0 and 1, template 1 instances 2 and 3,
			// and so on.
			i = iTmp / (numInstancesPerTemplate);
			GameObject goTmp = Instantiate (templates[i], spawnPoints[Random.Range (0, spawnPoints.Length)].position, Quaternion.identity) as GameObject;
			// The name ends in the instance index, which Remove parses to find the car's parking
			// spot.
			goTmp.name = templates[i].name + "_" + (iTmp % numInstancesPerTemplate) + "_" + iTmp;
			instances[iTmp] = goTmp.transform;
			// Example: instance 3 parks at (0, -25, 15).
			instances[iTmp].position = hidePosition + Vector3.forward * 5.0f * iTmp;
			instances[iTmp].gameObject.active = false;
		}
		carSeries = new CarProp[maxCars];
		
		mc = GetComponent<MotorcycleController>();
	}

	public void ResetGame() {
		if (carSeries != null) {
			for (int i = 0; i < carSeries.Length; i++) {
				Remove(i);
			}
		}
		
		lastIndex = 0;
		for (int i = 0; i < lastUsedSpawnPointIds.Length; i++)
			lastUsedSpawnPointIds[i] = -1;
	}
	
	// Update is called once per frame
	void Update () {
		if (!Game.IsPlaying ())
			return;
		
		for (int i = 0; i < carSeries.Length; i++) {
			if (carSeries [i] != null) {
				// Cars move at speed minus the motorcycle's speed; with the motorcycle at 12, a
				// car moves 3 units per second toward negative z.
				carSeries[i].transform.position += Vector3.forward * (speed - mc.currentSpeed) * Time.deltaTime;
				
				if (rampManager.instances != null && rampManager.instances.Length > 0) {
					bool isCarAirborne = false;
					
					foreach (Transform rampTransform in rampManager.instances) {
						if (rampTransform == null)
							continue;
						
						bool isThisCarNearToTheRamp = false;
						
						// Only cars with z under 20 are tested against ramps.
						if (carSeries[i].transform.position.z < 20.0f)
							isThisCarNearToTheRamp = true;
						
							if (isThisCarNearToTheRamp == true) {
								float zDiff = rampTransform.position.z - carSeries [i].transform.position.z;
								float xDiff = Mathf.Abs (rampTransform.position.x - carSeries [i].transform.position.x);
								// A car is removed when a ramp lies between 0 and 10 units past it
								// in z and within 0.5 in x. Example: a ramp at z 15 and a car at z
								// 8 give zDiff 7.
								if (zDiff > 0.0f && zDiff < 10.0f && xDiff < 0.5f) {
									Vector3 posTmp = carSeries [i].transform.position;
									posTmp.y = 1.0f;
									carSeries [i].transform.position = posTmp;
									Remove (i);
									isCarAirborne = true;
									break;
								}
							}
						}
					
					if (isCarAirborne)
						continue; //because the below code removes the car according to the camera's position.
				}
				
				// Cars behind the main camera go back to the pool.
				if (carSeries [i].transform.position.z < Camera.main.transform.position.z) {
					Remove (i);
				}
			}
		}
	}
	
	bool IntersectOtherCars (int myId) {
		return false;
	}
	
	/// <summary>
	/// Overwrites the oldest entry; with two entries, lastIndex alternates 0, 1, 0.
	/// </summary>
	void AddLastUsedSpawnPointId(int id) {
		lastUsedSpawnPointIds[lastIndex] = id;
		lastIndex = (lastIndex + 1) % lastUsedSpawnPointIds.Length;
	}
	
	bool SpawnPointIdIsAlreadyUsed(int id) {
		for (int i = 0; i < lastUsedSpawnPointIds.Length; i++) {
			if (id == lastUsedSpawnPointIds[i])
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the lowest spawn point index not in the recent buffer, or -1 when every point is in
	/// it, which needs two or fewer points.
	/// </summary>
	public int GetUnusedSpawnPointId() {
		for (int iTmp = 0; iTmp < spawnPoints.Length; iTmp++) {
			if (SpawnPointIdIsAlreadyUsed (iTmp) == false)
				return iTmp;
		}
		return -1;
	}
	
	/// <summary>
	/// Tries only the first free slot. It takes a random free copy and a random spawn point,
	/// replacing that point with the lowest unused one if it was used recently. The car is placed
	/// up to 3 units either side of the point along z. Returns false, with the slot left empty,
	/// when no copy or point is free or when every slot is taken.
	/// </summary>
	public bool Spawn () {
		for (int i = 0; i < carSeries.Length; i++) {
			if (carSeries[i] == null) {
				int id = GetCarInstanceID ();
				carSeries[i] = new CarProp ();
				if (id != -1) {
					carSeries[i].transform = instances[id];
					
					int r = Random.Range (0, spawnPoints.Length);
					if (SpawnPointIdIsAlreadyUsed (r))
						r = GetUnusedSpawnPointId ();
					if (r != -1) {
						AddLastUsedSpawnPointId (r);
						
						carSeries[i].transform.position = spawnPoints[r].position + new Vector3 (0.0f, 0.0f, -3.0f + Random.Range (0.0f, 6.0f));
						carSeries[i].transform.GetComponent<Car>().Reset ();
						carSeries[i].transform.gameObject.active = true;
						return true;
					}
				}
				// On failure the slot is emptied again; a copy taken but not placed is moved to y
				// -15 and deactivated.
				if (carSeries[i] != null) {
					if (carSeries[i].transform != null) {
						Vector3 p = carSeries[i].transform.position;
						p.y = -15.0f;
						carSeries[i].transform.position = p;
						carSeries[i].transform.gameObject.active = false;
						carSeries[i].transform = null;
					}
					carSeries[i] = null;
				}
				break;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Reads the instance index after the last underscore to put the car back at its original
	/// parking spot, then deactivates it and frees the slot. Example: index 3 returns the car to
	/// (0, -25, 15).
	/// </summary>
	void Remove (int id){
		if (carSeries [id] != null) {
			int lastUnderscorePosition = carSeries [id].transform.name.LastIndexOf("_");
			string s = carSeries [id].transform.name.Substring (lastUnderscorePosition + 1);
			lastUnderscorePosition = int.Parse (s);
			carSeries [id].transform.position = hidePosition + Vector3.forward * 5.0f * lastUnderscorePosition;
			carSeries [id].transform.gameObject.active = false;
			carSeries [id] = null;
		}
	}
	
	/// <summary>
	/// Frees the slot whose car owns the given collider; nothing happens if no active car matches.
	/// </summary>
	public void RemoveCarByCollider (Collider collider) {
		for (int i = 0; i < carSeries.Length; i++) {
			if (carSeries[i] != null && carSeries[i].transform.collider == collider) {
				Remove (i);
				return;
			}
		}
	}
	
	/// <summary>
	/// Starts at a random copy and steps forward, wrapping around, to the first inactive one;
	/// returns -1 after checking every copy. Example: with 6 copies, starting at 4 with 4 and 5
	/// active, it returns 0.
	/// </summary>
	int GetCarInstanceID () {
		int i = Random.Range (0,instances.Length);
		int iterationCounter = 0;
		while (instances [i].gameObject.active) {
			i = (i + 1) % instances.Length;
			if (++iterationCounter == instances.Length)
				break;
		}
		if (iterationCounter == instances.Length)
			return -1;
		else
			return i;
	}

	void RemoveAllCars () {
		for (int i = 0; i < carSeries.Length; i++) {
			if (carSeries [i] != null) {
				Remove (i);
			}
		}
	}
	
	public void OnBoosterStart () {
		RemoveAllCars ();
	}
}

public class CarProp {
	public Transform transform;
	public float targetX;
}
