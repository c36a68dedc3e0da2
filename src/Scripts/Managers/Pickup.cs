using UnityEngine;

public class Pickup : MonoBehaviour {
	[HideInInspector]
	public bool bPicked = false;

	protected MeshRenderer[] rends;

	/// <summary>
	/// Renderers are gathered once here; any added later are neither hidden nor shown.
	/// </summary>
	protected virtual void Awake() {
		rends = GetComponentsInChildren<MeshRenderer>();
	}

	void OnTriggerEnter(Collider other) {
		// Every collider counts, but a picked pickup, or one touched while the game is not
		// playing, does nothing.
		if (bPicked || !Game.IsPlaying()) {
			return;
		}

		HandlePickedUp();
	}

	protected virtual void HandlePickedUp() {
		foreach (MeshRenderer rend in rends) {
			rend.enabled = false;
		}

		bPicked = true;
	}

	// Shown again and ready to be picked, when its manager puts it back on the road
	public void Respawn() {
		bPicked = false;

		foreach (MeshRenderer rend in rends) {
			rend.enabled = true;
		}

		foreach (ParticleEmitter em in GetComponentsInChildren<ParticleEmitter>()) {
			em.emit = true;
		}
	}
}
