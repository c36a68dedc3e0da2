/*
 * BGM swaps its AudioSource between the menu and game music; SFX plays one-shot effects. Their
 * static methods do nothing until an instance has run Awake, and the last instance to run Awake is
 * the one used.
 */
using UnityEngine;

public class BGM : MonoBehaviour {
	private static BGM me;

	public AudioClip gameClip;
	public AudioClip menuClip;
	
	void Awake() {
		me = this;
	}
	
	void Update () {
	}

	public static void PlayBGM(bool isMenu) {
		if(me != null) {
			me.DoPlayBGM(isMenu);
		}
	}

	private void DoPlayBGM(bool isMenu) {
		if(isMenu) {
			audio.clip = menuClip;
		}
		else {
			audio.clip = gameClip;
		}
		audio.Play();
	}
}

public class SFX : MonoBehaviour {
	private static SFX me;
	public enum SFXType {
		MotorStart=0,
		Click,
		CarCrash,
		PickupCoin,
		PickupOil,
		CarBeep,
		CarPass
	};

	public AudioClip[] motorStart;

	void Awake() {
		me = this;
	}
	
	void Update () {
	}

	public static void PlayOneShot(SFXType sfx) {
		if(me != null) {
			me.DoPlayOneShot(sfx);
		}
	}

	private void DoPlayOneShot(SFXType sfx) {
		// The clip array must follow the order of SFXType; for example, Click plays element 1.
		audio.PlayOneShot(motorStart[(int)sfx]);
	}

	public static void StopAll() {
		if(me != null) {
			me.audio.Stop();
		}
	}
}
