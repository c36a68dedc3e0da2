/*
 * Draws the high-chair and drift stunt icons in the bottom-right corner of the screen, dimming
 * stunts that are locked or cooling down and overlaying a countdown and a fading circle. MyOnGUI
 * must run inside an OnGUI pass; it reads each stunt's SStuntProp from AnimationController and
 * gives it to DrawIcon, which takes its textures from the HUD passed to the constructor.
 */
using UnityEngine;

public class StuntHUD
{	
	const int ICON_GAP = 10;
	const float COOLDOWN_ALPHA = 0.4f;
	private const int ICON_WIDTH = 160;
	private const int ICON_HEIGHT = 160;
	/// <summary>
	/// These offsets are relative to the bottom-right origin set by MyOnGUI's matrix. Icon 0 spans
	/// x from -330 to -170, and icon 1 starts at -330 + 170 = -160 and ends at 0.
	/// </summary>
	private const int BASE_X = -330;
	private const int BASE_Y = -160;
	private HUD hud;
	
	public StuntHUD(HUD h) {
		hud = h;
	}

	public void MyOnGUI() {
		Color oldColor = Color.white;

		// unlike MyOnGUI(), OnGUI() is called with no transform/scale transformation,
		// so push one here
		GUI.matrix = Matrix4x4.TRS (new Vector3 (Screen.width, Screen.height, 0), Quaternion.identity, new Vector3 (ScreenUtils.myRatio, ScreenUtils.myRatio, 1));

		// draw spinning
		SStuntProp stuntProp = AnimationController.me.GetStuntProp(STUNT.HIGHCHAIR);
		DrawIcon(0, ref stuntProp);
		
		stuntProp = AnimationController.me.GetStuntProp(STUNT.DRIFT_L);
		// The left drift's props are shown while it is cooling down; otherwise the right drift's
		// props are used.
		if (stuntProp.cooldownTimer <= 0)
		{
			stuntProp = AnimationController.me.GetStuntProp(STUNT.DRIFT_R);
		}
		DrawIcon(1, ref stuntProp);

		GUI.color = oldColor;

	}
	
	private void DrawIcon(int index, ref SStuntProp stuntProp)
	{
		if (stuntProp.stunt == STUNT.HIGHCHAIR && !GlobalSettings.stuntsUnlocked.IsEnabled(GlobalSettings.STUNT_HIGHCHAIR))
		{
			stuntProp.iconColor.a = COOLDOWN_ALPHA;
			stuntProp.targetAlpha = COOLDOWN_ALPHA;
		}
		else if ((stuntProp.stunt == STUNT.DRIFT_L || stuntProp.stunt == STUNT.DRIFT_R) && !GlobalSettings.stuntsUnlocked.IsEnabled(GlobalSettings.STUNT_DRIFT))
		{
			stuntProp.iconColor.a = COOLDOWN_ALPHA;
			stuntProp.targetAlpha = COOLDOWN_ALPHA;
		}
		else
		{
			stuntProp.targetAlpha = stuntProp.cooldownTimer > 0 ? COOLDOWN_ALPHA : 1;
		}
		
		// Eases the alpha toward targetAlpha over about one second, carrying the velocity in
		// alphaVelo between frames.
		stuntProp.iconColor.a = Mathf.SmoothDamp(
			stuntProp.iconColor.a, 
			stuntProp.targetAlpha, 
			ref stuntProp.alphaVelo, 
			1);
		GUI.color = stuntProp.iconColor;
		
		Rect iconRect = new Rect(BASE_X + index * (ICON_WIDTH + ICON_GAP), BASE_Y, ICON_WIDTH, ICON_HEIGHT);
		// The stunt texture holds two icons side by side, and index selects the left or right
		// half.
		Rect iconUV   = new Rect(0.5f * index, 0, 0.5f, 1);
		GUI.DrawTextureWithTexCoords(iconRect, hud.imgStuntHUD, iconUV);

		// draw cooldown timer if time left
		if (stuntProp.cooldownTimer > 0)
		{
			GUI.color = Color.white;
			GUILayout.BeginArea(iconRect);
			// Rounds up to whole seconds: 2.3 shows "3s", and 0.2 shows "1s".
			GUILayout.Label(Mathf.Floor(stuntProp.cooldownTimer) + 1 + "s", "TextMiddleCenter");
			GUILayout.EndArea();

			//draw a white circle to indicate cooldown.
			//timer hits zero when fade in is completed.
			//after delay, fade out.

			Color c = Color.white;
			// The timer counts down from cooldown. With a cooldown of 5, a timer of 4.8 gives
			// alpha 0.4 as the circle fades in, and a timer of 0.25 gives 0.5 as it fades out.
			if (stuntProp.cooldownTimer >= 0.5f && stuntProp.cooldownTimer <= stuntProp.cooldown - 0.5f) {
				//fully visible
				c.a = 1;

			} else if (stuntProp.cooldown - stuntProp.cooldownTimer < 0.5f) {
				//fading in
				c.a = (stuntProp.cooldown - stuntProp.cooldownTimer) / 0.5f;
			} else if (stuntProp.cooldownTimer < 0.5f) {
				//fading out
				c.a = stuntProp.cooldownTimer / 0.5f;
			}

			GUI.color = c;
			
			GUI.DrawTexture(iconRect, hud.imgCooldownCircle);
		}
	}
}
