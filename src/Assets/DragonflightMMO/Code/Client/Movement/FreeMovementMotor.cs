using UnityEngine;

/// <summary>
/// Capping the factor at 1 stops overshoot on long frames; at snappyness 8 and 0.02 s per frame,
/// 16% of the gap closes each frame.
/// </summary>
public class FreeMovementMotor : MovementMotor {

	// The speed sideways when the direction is full.
	public float walkingSpeed = 5.0f;
	// How quickly the velocity follows the direction.
	public float walkingSnappyness = 8.0f;
	// The road's edges the motor keeps the player between.
	public float minX = -1.8f;
	public float maxX = 1.8f;

	private Vector3 velocity;
	private Vector3 pausedVelocity;
	private bool paused = false;

	void Update () {
		if (paused)
			return;

		// Follow the direction along which we move, snappily.
		Vector3 targetVelocity = movementDirection * walkingSpeed;
		velocity += (targetVelocity - velocity) * Mathf.Min(1.0f, walkingSnappyness * Time.deltaTime);

		Vector3 position = transform.position + velocity * Time.deltaTime;
		position.x = Mathf.Clamp(position.x, minX, maxX);
		// Clamp returns the bound itself, so exact equality finds the edge; zeroing x keeps speed
		// from piling up against it.
		if (position.x == minX || position.x == maxX)
			velocity.x = 0.0f;
		transform.position = position;
	}

	public void OnPaused () {
		paused = true;
		pausedVelocity = velocity;
		velocity = Vector3.zero;
	}

	public void OnUnpaused () {
		paused = false;
		velocity = pausedVelocity;
	}

	public void ResetVelocity () {
		velocity = Vector3.zero;
		pausedVelocity = Vector3.zero;
		movementDirection = Vector3.zero;
		paused = false;
	}
}
