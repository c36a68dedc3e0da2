/*
 * Shows one button per animation clip that crossfades to it. The buttons are stacked from y = 100
 * and wrap into a new 200-pixel column before they reach the screen bottom.
 */
using UnityEngine;

public class AnimationTest : MonoBehaviour {
	
	private string[] animationNames;
	
	private Rect rect;
	
	void Start () {
		int numAnims = animation.GetClipCount();
		animationNames = new string[numAnims];
		
		int i = 0;
		foreach(AnimationState a in animation){
			animationNames[i++] = a.name;
		}
		
		rect = new Rect(0, 100, 200, 30);
	}
	
	void Update () {
	}

	void OnGUI()
	{
		GUI.Box(new Rect(0,0,300,50), "TEST");
		
		// Reset on every OnGUI call, since layout starts over each pass.
		rect.x=0;
		rect.y=100;
		
		
		foreach(string s in animationNames)
		{
			if(GUI.Button(rect, s))
			{
				animation.CrossFade(s);
			}
			
			rect.y+=rect.height;
			
			if(rect.y + rect.height >= Screen.height)
			{
				rect.x+=rect.width;
				rect.y = 100;
			}
		}
	}
}
