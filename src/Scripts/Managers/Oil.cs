using UnityEngine;

public class Oil : Pickup {
	public float extraTime = 5.0f;	// seconds added to the timer

	protected override void HandlePickedUp() {
		base.HandlePickedUp();

		SFX.PlayOneShot(SFX.SFXType.PickupOil);

		// Adds extraTime seconds to the timer and counts one oil can.
		Game.AddTime(extraTime, 1);
	}
}
