/*
 * Keeps a camera behind its target each frame: LateUpdate copies the target's yaw, keeps the pitch
 * read in Start, and sets the camera distance back along its view and targetHeight above.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraTransformModifier : MonoBehaviour
{
	public CameraTransformModifier()
	{
		this.distance = 3.04f;
		this.targetHeight = 0.78f;
	}

	public virtual void Start()
	{
		Vector3 euler = transform.eulerAngles;
		this.x = euler.x;
		this.y = euler.y;
	}

	public virtual void LateUpdate()
	{
		if (!target)
		{
			return;
		}

		y = target.eulerAngles.y;

		Quaternion rotation = Quaternion.Euler(x, y, 0.0f);
		transform.rotation = rotation;

		// With zero pitch and the defaults, this puts the camera 3.04 units behind the target and
		// 0.78 above it.
		Vector3 position = target.position - ((rotation * Vector3.forward) * distance + new Vector3(0.0f, -targetHeight, 0.0f));
		transform.position = position;
	}

	public virtual void Main()
	{
	}

	public Transform target;

	public float distance;

	public float targetHeight;

	private float x;

	private float y;
}
