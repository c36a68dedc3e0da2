using UnityEngine;

// Just for matrix..
public static class MatrixHelper
{
	/// <summary>
	/// This is a static field, not a constant. Assigning to it changes the value for every caller.
	/// </summary>
	public static Matrix4x4 identity		= Matrix4x4.identity;
}
