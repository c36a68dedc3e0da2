using UnityEngine;

/// <summary>
/// Fixed pool of numInstances copies of template; an inactive instance is free and an active one is
/// on the road.
/// </summary>
public class PickupManager : MonoBehaviour {
	public GameObject template;
	public int numInstances = 5;
	public GameObject[] spawnPoints;
	
	[HideInInspector]
	public Transform[] instances;
	
	protected MotorcycleController mc;
	/// <summary>
	/// Parked far behind the camera and below the road.
	/// </summary>
	protected Vector3 hidePosition = new Vector3(0.0f, -30.0f, -1000.0f);	// far behind, off the road
	
	// Use this for initialization
	public virtual void Start () {
		mc = GetComponent<MotorcycleController>();
		
		instances = new Transform[numInstances];
		for (int i = 0; i < numInstances; i++) {
			GameObject goTmp = Instantiate(template, hidePosition, Quaternion.identity) as GameObject;
			goTmp.name = template.name + "_" + i;
			instances[i] = goTmp.transform;
			// Every instance starts parked and inactive, so all are free.
			Hide(i);
		}
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if (!Game.IsPlaying() || instances == null) {
			return;
		}
		
		float cameraZ = Camera.main.transform.position.z;
		for (int i = 0; i < instances.Length; i++) {
			if (!instances[i].gameObject.active) {
				continue;
			}
			
			// pickups lie on the road, which runs towards the player
			instances[i].position += Vector3.forward * (-mc.currentSpeed * Time.deltaTime);
			
			// Past the camera it goes back to the pool, picked or not.
			if (instances[i].position.z < cameraZ) {
				Hide(i);
			}
		}
	}
	
	public void ResetGame() {
		if (instances == null) {
			return;
		}
		
		for (int i = 0; i < instances.Length; i++) {
			Hide(i);
		}
	}
	
	void Hide(int i) {
		instances[i].position = hidePosition;
		instances[i].gameObject.active = false;
	}
	
	public GameObject Spawn(Vector3 offset, int spawnPointId) {
		return Spawn(offset, spawnPointId, null);
	}
	
	// Places a free instance at the spawn point (the one given, else the one of that id) plus the offset;
	// returns the spawn point used, or null when every instance is on the road
	public virtual GameObject Spawn(Vector3 offset, int spawnPointId, GameObject spawnPoint) {
		if (spawnPoint == null) {
			// An id out of range throws here.
			spawnPoint = spawnPoints[spawnPointId];
		}
		
		// Null when every instance is already on the road.
		return Place(spawnPoint.transform.position + offset) != null ? spawnPoint : null;
	}
	
	protected Transform Place(Vector3 position) {
		// Takes the first free instance in index order and makes a picked pickup visible and
		// pickable again.
		for (int i = 0; i < instances.Length; i++) {
			if (!instances[i].gameObject.active) {
				instances[i].position = position;
				instances[i].gameObject.active = true;
				
				Pickup pickup = instances[i].GetComponent<Pickup>();
				if (pickup != null) {
					pickup.Respawn();
				}
				return instances[i];
			}
		}
		
		return null;
	}
}
