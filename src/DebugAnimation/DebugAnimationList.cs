/*
 * Prints one 30-pixel row per animation state, with its name, time over length, normalized time
 * and speeds, in green once the state's time is above zero.
 */
using UnityEngine;

public class DebugAnimationList : MonoBehaviour {
	
	public GUISkin skin;
	
	private Rect rect;
	
	private Vector2 maxAnimNameSize;

	private Color white = Color.white;
	private Color green = Color.green;
	private Color black = Color.black;
	
   // Use this for initialization
   void Start () {
		rect = new Rect(0,0,500,30);
   }
 
 	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI(){
		GUI.skin = skin;
		
		rect.y = 0;
		
		Color textColor;
		
		foreach(AnimationState state in animation){
			textColor = state.time > 0.0f ? green : white;
			rect.x = 0;
			
			// draw animation name and length
			DrawStringWithShadow(state.name, textColor);
			// Columns start at x = 0, 120, 240 and 300, and the one shared rect is moved for each
			// cell.
			rect.x += 120;
			
			DrawStringWithShadow(state.time.ToString("F2") + " / " + state.length.ToString("F2"), textColor);
			rect.x += 120;
			
			DrawStringWithShadow(state.normalizedTime.ToString("F2"), textColor);
			rect.x += 60;
			
			DrawStringWithShadow("speed " + state.speed.ToString("F1") + " | norm speed " + state.normalizedSpeed.ToString("F1"), textColor);
			
			rect.y += rect.height;
		}
		
	}
	
	/// <summary>
	/// Draws at whatever rect position the caller has set: first a black copy offset by one pixel,
	/// then the text in c on top.
	/// </summary>
	private void DrawStringWithShadow(string s, Color c){
		GUI.color = black;
		GUI.Label(new Rect(rect.x+1,rect.y+1,rect.width,rect.height),s);
		GUI.color = c;
		GUI.Label(rect,s);
	}
}
