/*
 * Shows a loading screen while the scene at build index 1 loads in the background. Start sizes a
 * centered background and a GUI scaling matrix from the screen height, then starts the
 * asynchronous load. Update cycles a dots string every 0.3 seconds, and OnGUI draws the
 * background, the word "Loading" and the dots on both sides of it.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour
{
	public GUISkin mySkin;
	public Texture2D bg;
	
	Rect rect, textRect;
	float myRatio;
	Matrix4x4 guiMatrix;
	
	AsyncOperation async;
	
	float timeAcc;
	int numDots;
	string sDot;

	float lastTimeSinceLevelLoad;

	// Use this for initialization
	IEnumerator Start() {
		// Scale factor relative to a 768-pixel-high reference layout; for example, a
		// 1080-pixel-high screen gives 1.40625.
		myRatio = Screen.height / 768.0f;
		// Centers the scaled background on screen; the >> 1 halves the screen size to find its
		// center.
		rect = new Rect((Screen.width >> 1) - bg.width * myRatio * 0.5f, (Screen.height >> 1) - bg.height * myRatio * 0.5f, bg.width * myRatio, bg.height * myRatio);
		// Moves the GUI origin to the horizontal screen center and scales uniformly, so the text
		// rects in OnGUI are laid out in reference units relative to that center.
		guiMatrix = Matrix4x4.TRS(new Vector3(Screen.width >> 1, 0.0f, 0.0f), Quaternion.identity, new Vector3(myRatio, myRatio, 1f));
		async = Application.LoadLevelAsync(1);
        yield return async;
    }

	void Update()
	{
		// Time since the previous frame, taken as the change in timeSinceLevelLoad.
		timeAcc += Time.timeSinceLevelLoad - lastTimeSinceLevelLoad;
		lastTimeSinceLevelLoad = Time.timeSinceLevelLoad;

		if (timeAcc >= 0.3f)
		{
			timeAcc = 0.0f;
			// numDots cycles 0, 1, 2, 3, 0, so sDot becomes empty, then one, two and three dots.
			numDots++;
			if (numDots > 3)
			{
				numDots = 0;
			}
			
			switch (numDots)
			{
				case 0:
					sDot = string.Empty;
					break;
				case 1:
					sDot = ".";
					break;
				case 2:
					sDot = ". .";
					break;
				case 3:
					sDot = ". . .";
					break;
			}
		}
	}
	
	void OnGUI()
	{
	    GUI.skin = mySkin;
	    // The background is drawn before the matrix is set, so its rect stays in raw screen
	    // pixels.
	    GUI.DrawTexture(rect, bg);
		GUI.matrix = guiMatrix;
		textRect = new Rect(135f, 384f, 300f, 100f);
		GUILayout.BeginArea(textRect);
		GUILayout.Label("Loading", "MiddleCenter");
		GUILayout.EndArea();
		// Shifts the area one width to the left, so the right-aligned dots sit just left of the
		// word; two widths to the right then places the left-aligned dots on the other side.
		textRect.x -= textRect.width;
		GUILayout.BeginArea(textRect);
		GUILayout.Label(sDot, "MiddleRight");
		GUILayout.EndArea();
		
		textRect.x += textRect.width * 2.0f;
		GUILayout.BeginArea(textRect);
		GUILayout.Label(sDot, "MiddleLeft");
		GUILayout.EndArea();

		// Resets the matrix so that later GUI drawing in the frame is not scaled.
		GUI.matrix = Matrix4x4.identity; 
	}
}
