/*
 * Measures frame rate two ways: fps is the rate of the last frame alone, and lastFrameCount is the
 * number of frames counted over the last full second. MyOnGUI draws both, and the static getters
 * read the instance set in Awake.
 */
using UnityEngine;

public class GuiFPS : MonoBehaviour {
	const float interval = 1.0f;
	public static GuiFPS me;
	public GUISkin skin;
	int frameCount;
	float timeAcc;
	int lastFrameCount;
	float fps;
	
	void Awake () {
		me = this;
	}

	public static int IntFPS {
		get { return me.lastFrameCount; }
	}

	public static float FloatFPS {
		get { return me.fps; }
	}
	
	// Update is called once per frame
	void Update () {
		
		fps = 1.0f / Time.deltaTime;
		
		timeAcc += Time.deltaTime;
		frameCount++;
		if (timeAcc >= interval) {
			// interval is 1, so the division leaves the count unchanged.
			lastFrameCount = (int) (frameCount / interval);
			timeAcc = 0.0f;
			frameCount = 0;
		}
	}
	
	public void MyOnGUI () {
		GUI.skin = skin;
		GUI.matrix = ScreenUtils.mtxIdentity;
		
		GUI.Label (new Rect (0, 100, 200, 50), "FPS: " + fps.ToString ("F2"));
		
		GUI.Label (new Rect (0, 150, 200, 50), "FPS: " + lastFrameCount);
	}
}
