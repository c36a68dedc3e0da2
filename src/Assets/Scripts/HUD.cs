/*
 * Draws the in-game readout each frame: time left and score top-left, then distance (with
 * five-digit padded metres) and coins top-right, in a 1024-wide layout scaled by
 * ScreenUtils.myRatio. In stunt mode, the StuntHUD made in Awake draws afterwards.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
	public GUISkin		mySkin;
	public Texture2D	imgStuntHUD;
	public Texture2D	imgCooldownCircle;

	private StuntHUD	stuntHUD;
	private string		strMeters = string.Empty, strFraction = string.Empty;

	void Awake()
	{
		stuntHUD = new StuntHUD(this);
	}

	// Splits a distance into its metres and its hundredths; the odometer shows five digits of metres
	public static void GetDistanceElements(float distance, ref string meters, ref string fraction, bool bOdometer)
	{
		// Hundredths are floored, never rounded. For example, 42.789 with the odometer gives
		// "00042" and "78".
		int m = Mathf.FloorToInt(distance);
		meters = bOdometer ? m.ToString("00000") : m.ToString();
		fraction = Mathf.FloorToInt((distance - m) * 100.0f).ToString("00");
	}

	void OnGUI()
	{
		GUI.skin = mySkin;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(ScreenUtils.myRatio, ScreenUtils.myRatio, 1f));

		Rect r = new Rect(20, 10, 300, 50);
		GUI.Label(r, "Time " + Game.timeLeft.ToString("F1"));
		r.y += r.height;
		GUI.Label(r, "Score " + Game.scores);

		GetDistanceElements(Game.Distance, ref strMeters, ref strFraction, true);
		// 1024 minus the 20 margin minus the 300 width puts these labels at x 704, 20 units in
		// from the right edge of the layout.
		r.x = 1024 - 20 - r.width;
		r.y = 10;
		GUI.Label(r, "Distance " + strMeters + "." + strFraction + "m");
		r.y += r.height;
		GUI.Label(r, "Coins " + Game.coinsPicked);

		GUI.matrix = Matrix4x4.identity;

		if (Game.stuntMode)
		{
			stuntHUD.MyOnGUI();
			// Reset after StuntHUD as well, so whatever matrix it set does not carry over.
			GUI.matrix = Matrix4x4.identity;
		}
	}
}
