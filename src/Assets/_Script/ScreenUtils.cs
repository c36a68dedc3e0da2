/*
 * Layout values derived from the screen size, computed once when the class is first used. myRatio
 * scales a 768-high layout to the screen; for example, 1536 pixels gives 2.0.
 */
using UnityEngine;

public class ScreenUtils 
{
	public static int halfScreenWidth = (Screen.width >> 1);
	public static int halfScreenHeight = (Screen.height >> 1);

	public static float myRatio = (Screen.height) / 768f;
	
	/// <summary>
	/// Maps a layout centered on (0,0) in 768-high units to screen pixels.
	/// </summary>
	public static Matrix4x4 mtxMiddleCenterScaled = Matrix4x4.TRS(
		new Vector3(halfScreenWidth, halfScreenHeight, 0), 
		Quaternion.identity, 
		new Vector3(myRatio, myRatio, 1.0f));
	public static Matrix4x4 mtxIdentity = Matrix4x4.identity;

	public static int iPadHalfWidth = 512;
	public static int iPadHalfHeight = 384;
}
