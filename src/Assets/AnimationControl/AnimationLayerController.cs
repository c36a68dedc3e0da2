/*
 * Drives a layered boost sequence on the attached Animation component from number-key presses, and
 * draws a live readout of every clip. Start scales clip speeds, plays the default clip and puts
 * the boost clips on layers above it. Key 1 queues BOOST and key 2 queues BOOST_TO_SIT. Each
 * move's flag blocks queuing it again until Update sees the tracked state near its end and
 * crossfades to BOOST_IDLE or IDLE.
 */
using UnityEngine;

public class AnimationLayerController : MonoBehaviour {
	
	private const string IDLE = "idle";
	private const string BOOST = "Boost";
	private const string BOOST_IDLE = "Boost_Idle";
	private const string BOOST_TO_SIT = "Boost_To_Sit";
	private const string STAND = "Stand";
	private const string STAND_IDLE = "Stand_Idle";
   private const string STAND_TO_SIT = "Stand_To_Sit";
   private const string SWEEP = "Sweep";
   private const string SWEEP_IDLE = "Sweep_Idle";
   private const string SWEEP_TO_SIT = "Sweep_To_Sit";
   
   private string[] animNames;
   
   private float animationSpeedMultiplier = 1.0f;
   private bool specialMoveBegan = false;
   private bool specialMoveEnd = false;
   
   private AnimationState stateBoost;
	
	void Start () {
		// initialise animation names, apply the speed multiplier to all animations
		animNames = new string[animation.GetClipCount()];
		int i = 0;
		foreach(AnimationState state in animation){
			animNames[i++] = state.name;
			state.speed *=  animationSpeedMultiplier;
		}
		
		// initially play through animations so that they are blended to correct positions etc.
		animation.Play();
		
		// setup layers and wrap mode
		animation[BOOST_IDLE].layer = 1;
		animation[BOOST_IDLE].wrapMode = WrapMode.Loop;
		
		// Layer 2 outranks BOOST_IDLE on layer 1 and the default clips on layer 0, so a one-shot
		// move overrides the looping idle while it plays.
		animation[BOOST].layer = 2;
		animation[BOOST].wrapMode = WrapMode.Once;
		
		animation[BOOST_TO_SIT].layer = 2;
		animation[BOOST_TO_SIT].wrapMode = WrapMode.Once;
		
	}
	
	void Update () {
		// check whether special moves end and reset animation based on those
		if(specialMoveBegan && stateBoost.time >= animation[BOOST].length-0.301f){ 
         Debug.Log("about to crossfade to BOOST_IDLE @" + Time.timeSinceLevelLoad); 
         animation.CrossFade(BOOST_IDLE); 
			specialMoveBegan = false; 
		} 
		
		// stateBoost holds whichever move was queued last, so after key 2 both checks read the
		// BOOST_TO_SIT time.
		if(specialMoveEnd && stateBoost.time >= animation[BOOST_TO_SIT].length-0.301f){ 
			animation.CrossFade(IDLE); 
			specialMoveEnd = false; 
			// Disabling the looping layer-1 clip stops it from blending over IDLE after the sit.
			animation[BOOST_IDLE].enabled = false;
		} 
		
		if(Input.GetKeyUp("1")){
			// The flag stays set until the end check in Update clears it, so repeated presses
			// queue the move only once.
			if(!specialMoveBegan){
				stateBoost = animation.CrossFadeQueued(BOOST);
            stateBoost.speed *= animationSpeedMultiplier;
				specialMoveBegan = true;	
			}
		}
		else if(Input.GetKeyUp("2")){
			if(!specialMoveEnd){
				stateBoost = animation.CrossFadeQueued(BOOST_TO_SIT);
            stateBoost.speed *= animationSpeedMultiplier;
				specialMoveEnd = true;
			}
		}
		else if(Input.GetKeyUp("3")){
		}
		else if(Input.GetKeyUp("4")){
		}
	}
	
	private void OnGUI() {
		const float height = 15f;
		Rect positionRect = new Rect(0f,0f,400,height*2);
		Color normalColor = Color.white;
		Color activeColor = Color.green;
		AnimationState state;
		string s;
		for(int i=0;i<animNames.Length;i++){
			state = animation[animNames[i]];
			s = state.name + ": " + state.time.ToString("F2") + "/" + state.length.ToString("F2");
			s += " | " + state.speed;
			
			// draw a shadow first, better readability
			GUI.color = Color.black;
			GUI.Label(new Rect(positionRect.x+1,positionRect.y+1,positionRect.width,positionRect.height), s);
			GUI.color = state.time > 0f ? activeColor : normalColor;
			GUI.Label(new Rect(positionRect.x,positionRect.y,positionRect.width,positionRect.height), s);
			
			positionRect.y += positionRect.height;
		}
		
		// Stays null until the first key press queues a move, and is drawn below the clip list.
		if(stateBoost != null){
			s = stateBoost.name + ": " + stateBoost.time.ToString("F2") + "/" + stateBoost.length.ToString("F2")
            + " | speed " + stateBoost.speed;
			GUI.Label(positionRect,s);
		}
	}
}
