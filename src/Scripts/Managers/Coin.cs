/*
 * A pickup that, when caught, plays the coin sound and passes its value to Game.AddCoin.
 */
using UnityEngine;

public class Coin : Pickup {
	public int value = 1;

	protected override void HandlePickedUp() {
		base.HandlePickedUp();

		SFX.PlayOneShot(SFX.SFXType.PickupCoin);

		Game.AddCoin(value);
	}
}
