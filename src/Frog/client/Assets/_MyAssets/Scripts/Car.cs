/*
 * Plays traffic sounds for one car relative to the object named Player. A horn sounds once when
 * the car's z drops below the player's while within 0.9 units in x. A pass sound plays once when
 * the car comes within 4 units of the player in z. Reset, called by CarManager on spawn, rearms
 * both.
 */
using UnityEngine;

public class Car : MonoBehaviour {

	Transform myTransform;
	Transform playerTransform;
	bool beepOnce;
	bool carPassOnce;
	
	void Start () {
		this.myTransform = this.transform;
		
		GameObject player = GameObject.Find ("Player");
		if (player != null) {
			playerTransform = player.transform;
		} else {
			Debug.LogError ("GameObject.Find (\"Player\"); has returned null. Have you changed player's root object name!??");
		}
	}
	
	public void Reset() {
		beepOnce = false;
		carPassOnce = false;
	}
	
	void Update () {
		// Cars more than 1 unit below the player, such as those parked out of sight by CarManager,
		// stay silent.
		if (myTransform.position.y < playerTransform.position.y - 1.0f)
			return;
		
		//beep
		if (!beepOnce) {
			if (myTransform.position.z < playerTransform.position.z) {
				if (playerTransform.position.x > myTransform.position.x - 0.9f) {
					if (playerTransform.position.x < myTransform.position.x + 0.9f) {
						SFX.PlayOneShot (SFX.SFXType.CarBeep);
						beepOnce = true;
					}
				}
			}
		}
			
		if (!carPassOnce) {
			if (myTransform.position.z < playerTransform.position.z + 4.0f) {
				SFX.PlayOneShot (SFX.SFXType.CarPass);
				carPassOnce = true;
			}
		}
	}
}
