using UnityEngine;

/// <summary>
/// Holds the movement and facing vectors, all hidden from the Inspector.
/// </summary>
public class MovementMotor : MonoBehaviour {

	// Put the vectors along which we move here.
	[HideInInspector]
	public Vector3 movementDirection;
	[HideInInspector]
	public Vector3 movementTarget;
	[HideInInspector]
	public Vector3 facingDirection;
}
