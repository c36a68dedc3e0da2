/*
 * Holds one stunt's cooldown length and its countdown timer, which StartCooldownTimer fills and
 * AnimationController decrements. GetCooldownDiff gives the elapsed time; for example, a cooldown
 * of 15 with 5 left gives 10.
 */
using UnityEngine;

public class SStuntProp {
	public float cooldown;
	public float cooldownTimer;
	public STUNT stunt;
	public Color iconColor;
	public float targetAlpha;
	public float alphaVelo;

	public SStuntProp (float inCooldown, STUNT inStunt) {
		Init (inCooldown, inStunt);
	}

	public void Init (float inCooldown, STUNT inStunt) {
		cooldown = inCooldown;
		stunt = inStunt;
		iconColor = Color.white;
	}

	public void Reset () {
		cooldownTimer = 0.0f;
	}

	public void StartCooldownTimer () {
		cooldownTimer = cooldown;
	}

	public float GetCooldownDiff () {
		return cooldown - cooldownTimer;
	}
}
