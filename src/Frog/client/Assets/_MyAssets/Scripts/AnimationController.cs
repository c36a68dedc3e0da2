/*
 * Runs a clip-by-name animation state machine for the player's rider and for NPC riders, and
 * counts stunts for the player. Stunt requests from swipes, keys or other scripts go through
 * DoStuntAction. It checks cooldowns and the current clip, then calls Play or PlaySequence, which
 * crossfade one clip at once and put the rest in queuedAnimNames. Each Update starts the next
 * queued clip when the current one nears its end. Clips with an interval hand over to their end
 * clip and Idle once that interval runs out. Start calls ResetGame, which builds the prop tables
 * and plays Idle before the first Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimationController : MonoBehaviour {
	/// <summary>
	/// Screen position and level time of one mouse press or release, used to measure a swipe.
	/// </summary>
	private struct STouchProp {
		private Vector2 position;
		private float timeStamp;
		public Vector2 Position { get { return position; } }
		public float TimeStamp { get { return timeStamp; } }
		public void Reset () {
			position = Vector2.zero;
			timeStamp = 0.0f;
		}
		public void SetValues (Vector2 inPosition, float inTimeStamp) {
			position = inPosition;
			timeStamp = inTimeStamp;
		}
	}

	/// <summary>
	/// Timing for one clip: once it has run for interval seconds, Update requests nextAnimName and
	/// then Idle. An interval of EPSILON or less means the clip never hands over on its own.
	/// </summary>
	private struct SAnimProp {
		public float interval;
		public string nextAnimName;
		public static SAnimProp Create (float inInterval, string inNextAnimName) { return new SAnimProp () { interval = inInterval, nextAnimName = inNextAnimName }; }
		public string ToString(string fmt = "F2") { return "interval:" + interval.ToString (fmt) + " nextAnimName:" + nextAnimName; }
	}

	public bool isPlayer = false;

	public const string IDLE = "Idle"; //must be first entry
	public const string BOOST_BEGIN = "Wheelie_begin";
	public const string BOOST = "Wheelie";
	public const string BOOST_END = "Wheelie_end";
	public const string HIGHCHAIR_BEGIN = "HighChair_begin";
	public const string HIGHCHAIR = "HighChair";
	public const string HIGHCHAIR_END = "HighChair_end";
	private const float INITIAL_COLLIDER_SIZE = 0.5f;
	public const string DRIFT_L_BEGIN = "Drift_L_begin";
	public const string DRIFT_L = "Drift_L";
	public const string DRIFT_L_END = "Drift_L_end";
	public const string DRIFT_R_BEGIN = "Drift_R_begin";
	public const string DRIFT_R = "Drift_R";
	public const string DRIFT_R_END = "Drift_R_end";
	public const string RAMP_JUMP = "Ramp_jump2";
	private const float DRIFT_COLLIDER_SIZE = 1.0f;
	/// <summary>
	/// Seconds before a clip's end at which Update starts the next queued clip; together with
	/// EPSILON the margin is 0.301 s.
	/// </summary>
	private const float CFT = 0.30f;
	private const float EPSILON = 0.001f;
	private const int STUNT_COUNT = (int) STUNT.STUNT_COUNT;
	/// <summary>
	/// The single player-controlled instance, set in Awake; NPC instances leave it untouched.
	/// </summary>
	public static AnimationController me;
	private float targetColliderSize = INITIAL_COLLIDER_SIZE;
	private float timeAccColliderSize = 0.0f;
	/// <summary>
	/// Pending clip names, played front first: PlaySequence appends, and Update removes index 0
	/// after playing it.
	/// </summary>
	private System.Collections.ArrayList queuedAnimNames = new System.Collections.ArrayList();
	private string currentAnimName;
	private SAnimProp currentAnimProp;
	/// <summary>
	/// Speed of the current clip as read when it started, restored by OnGameContinued after a
	/// pause.
	/// </summary>
	private float currentAnimSpeed;
	/// <summary>
	/// Seconds the current interval clip has run; Update adds to it only while
	/// currentAnimProp.interval exceeds EPSILON.
	/// </summary>
	private float animTimeAcc;
	bool wasMouseDown;
	STouchProp touchDown;
	STouchProp touchUp;
	public MotorcycleController mc;
	Dictionary<string, SAnimProp> animProps;
	SStuntProp[] stuntProps;

	/// <summary>
	/// Every live instance, player and NPC alike; entries are added in Awake and removed in
	/// OnDestroy.
	/// </summary>
	public static ArrayList allOfMe = new ArrayList ();

	void Awake () {
		// A second player instance logs an error but still takes over me.
		if (isPlayer) {
			if (me != null)
				Debug.LogError ("There must be only one instance of AnimationController that has 'isPlayer' variable set to true at a time.\nNote that this class is used by NPCs as well.");
			me = this;
		}
		
		allOfMe.Add (this);
	}

	void OnDestroy () {
		allOfMe.Remove (this);
	}

	// Use this for initialization
	void Start () {
		ResetGame ();
	}

	/// <summary>
	/// Builds both tables once; the null check lets later ResetGame calls skip to resetting timers.
	/// Every clip name handed to Play or PlaySequence must be a key here, because
	/// SetCurrentAnimName indexes animProps by it.
	/// </summary>
	void InitAnimProps () {
		if (animProps != null)
			return;
		
		animProps = new Dictionary<string, SAnimProp>();
		animProps.Add (IDLE, SAnimProp.Create (0.0f, string.Empty));
		animProps.Add (BOOST_BEGIN, SAnimProp.Create (0.0f, string.Empty));
		// Wheelie loops for 5 s, after which Update requests Wheelie_end and Idle.
		animProps.Add (BOOST, SAnimProp.Create(5.0f, BOOST_END));
		animProps.Add (BOOST_END, SAnimProp.Create (0.0f, string.Empty));
		animProps.Add (HIGHCHAIR_BEGIN, SAnimProp.Create (0.0f, string.Empty));
		animProps.Add (HIGHCHAIR, SAnimProp.Create(3.0f, HIGHCHAIR_END));
		animProps.Add (HIGHCHAIR_END, SAnimProp.Create (0.0f, string.Empty));
		animProps.Add (DRIFT_L_BEGIN, SAnimProp.Create (0.0f, string.Empty));
		animProps.Add (DRIFT_L, SAnimProp.Create (0.8f, DRIFT_L_END));
		animProps.Add (DRIFT_L_END, SAnimProp.Create (0.0f, string.Empty));
		animProps.Add (DRIFT_R_BEGIN, SAnimProp.Create (0.0f, string.Empty));
		animProps.Add (DRIFT_R, SAnimProp.Create (0.8f, DRIFT_R_END));
		animProps.Add (DRIFT_R_END, SAnimProp.Create (0.0f, string.Empty));
		animProps.Add (RAMP_JUMP, SAnimProp.Create (0.0f, string.Empty));

		// Cooldown lengths in seconds: HighChair 15, each drift 3, and 0 for every other stunt, so
		// boost and jump can repeat at once.
		stuntProps = new SStuntProp [STUNT_COUNT];
		for (int i = 0; i < STUNT_COUNT; i++) {
			STUNT stunt = (STUNT) i;
			switch (stunt) {
			case STUNT.BOOST:
				stuntProps[i] = new SStuntProp (0.0f, STUNT.BOOST);
				break;
			case STUNT.HIGHCHAIR:
				stuntProps[i] = new SStuntProp(15.0f, STUNT.HIGHCHAIR);
				break;
			case STUNT.JUMP:
				stuntProps[i] = new SStuntProp(0.0f, STUNT.JUMP);
				break;
			case STUNT.DRIFT_L:
				stuntProps[i] = new SStuntProp(3.0f, STUNT.DRIFT_L);
				break;
			case STUNT.DRIFT_R:
				stuntProps[i] = new SStuntProp(3.0f, STUNT.DRIFT_R);
				break;
			default:
				stuntProps[i] = new SStuntProp(0.0f, (STUNT) i);
				break;
			}
		}
	}
	
	public bool IsDuringCooldown (STUNT stunt) {
		return stuntProps [(int) stunt].cooldownTimer > 0.0f;
	}
	
	public SStuntProp GetStuntProp (STUNT stunt) {
		return stuntProps [(int) stunt];
	}
	
	public void ResetGame () {
		animTimeAcc = 0.0f;
		touchDown.Reset();
		touchUp.Reset();
		
		InitAnimProps ();
		for (int i = 0; i < STUNT_COUNT; i++) {
			if (stuntProps[i] != null)
				stuntProps[i].Reset();
		}

		// Cleared before Play(IDLE) so no leftover clip starts after Idle.
		queuedAnimNames.Clear ();
		
		Play (IDLE);
	}
	
	public void OnGamePaused () {
		// Freezes the current clip by zeroing its speed; OnGameContinued puts back the speed saved
		// when that clip started.
		animation [currentAnimName].speed = 0.0f;
	}

	public void OnGameContinued () {
		animation [currentAnimName].speed = currentAnimSpeed;
	}
	
	/// <summary>
	/// Counts each cooldown down by frame time. A timer may end slightly below zero, which
	/// IsDuringCooldown treats as ready.
	/// </summary>
	void HandleStuntCooldown () {
		for (int i = 0; i < STUNT_COUNT; i++) {
			if (stuntProps [i] == null)
				continue;
			
			if (stuntProps[i].cooldownTimer > 0.0f) {
				stuntProps[i].cooldownTimer -= Time.deltaTime;
			}
		}
	}
	
	/// <summary>
	/// Ends a drift early. In the looping drift clip, the timer is pushed to the interval so the
	/// next Update requests the end clip and Idle. In the begin clip, the queued loop is dropped
	/// and the end clip plays instead.
	/// </summary>
	public void StopDrifting () {
		Debug.Log ("\t\t****StopDrifting is called");
		if (currentAnimName == DRIFT_L || currentAnimName == DRIFT_R) {
			if (animTimeAcc < currentAnimProp.interval) {
				Debug.LogWarning ("StopDrifting is called and animTimeAcc is forced to reach currentAnimProp.interval which is " + currentAnimProp.interval);
				animTimeAcc = currentAnimProp.interval;
			}
		} else if (currentAnimName == DRIFT_L_BEGIN || currentAnimName == DRIFT_R_BEGIN) {
			// Drops the DRIFT_L or DRIFT_R loop queued by DoStuntAction, so the loop never starts.
			queuedAnimNames.Clear();
			if (currentAnimName == DRIFT_L_BEGIN)
				PlaySequence (DRIFT_L_END, IDLE);
			else if (currentAnimName == DRIFT_R_BEGIN)
				PlaySequence (DRIFT_R_END, IDLE);
		}
	}
	
	void Update () {
		if (Game.IsPaused ())
			return;

		// For the player, nothing below runs outside stunt mode, including the queue and interval
		// handling. NPC instances run it whenever the game is not paused.
		if (isPlayer) {
			if (!Game.stuntMode)
				return;

			HandleStuntCooldown ();
			TestAnimation ();
			DetectSwipe ();
			ChangeColliderSizeWhileDrifting ();
		}

		// The head of the queue starts when the current clip is within 0.301 s of its length, when
		// the current clip is Idle, or, for NPCs only, when nothing is playing. Example: a 2 s
		// Wheelie_begin hands over to Wheelie at 1.699 s.
		if (queuedAnimNames.Count > 0) {
			//THE SYSTEM IS WAITING FOR THE CURRENT ANIMATION TO FINISH
			if (animation [currentAnimName].time >= animation [currentAnimName].length - (CFT + EPSILON)
            || currentAnimName == IDLE //if the current anim is the idle then there is no point to wait for it to finish.
			    || (!isPlayer && !animation.isPlaying)
			    ){ 
				
				string animName = (string)queuedAnimNames [0];
				// Drift clips widen the player's box collider to 1.0 and any other clip sets it
				// back to 0.5; ChangeColliderSizeWhileDrifting eases the width toward that target.
				if (animName == DRIFT_L_BEGIN || animName == DRIFT_R_BEGIN || animName == DRIFT_L || animName == DRIFT_R)
					targetColliderSize = DRIFT_COLLIDER_SIZE;
				else
					targetColliderSize = INITIAL_COLLIDER_SIZE;
				Play (animName);
				// The head is removed even when Play ignores it for matching the current clip, so
				// a repeated name is simply dropped.
				queuedAnimNames.RemoveAt (0);
			}
		}
		
		// Example: HighChair has interval 3, so after 3 s in it the timer goes back to zero and
		// HighChair_end then Idle are requested.
		if (currentAnimProp.interval > EPSILON) {
			animTimeAcc += Time.deltaTime;
			if (animTimeAcc >= currentAnimProp.interval) {
				animTimeAcc = 0.0f;
				
				// If clips are still pending, PlaySequence appends these behind them rather than
				// cutting in.
				PlaySequence (currentAnimProp.nextAnimName, IDLE);
			}
		}
	}

	/// <summary>
	/// Eases the player's collider width along x toward targetColliderSize. timeAccColliderSize
	/// grows by deltaTime/0.4, so after about 0.4 s the width snaps to the target and the counter
	/// restarts. Each step lerps from the current width, so most of the change comes early.
	/// </summary>
	private void ChangeColliderSizeWhileDrifting() {
		if (!isPlayer)
			return;
		BoxCollider boxCollider = mc.collider as BoxCollider;
		if (boxCollider.size.x != targetColliderSize) {
			timeAccColliderSize += Time.deltaTime / 0.4f;
			Vector3 newSize = boxCollider.size;
			newSize.x = Mathf.Lerp (boxCollider.size.x, targetColliderSize, timeAccColliderSize);
			if (timeAccColliderSize >= 1.0f) {
				newSize.x = targetColliderSize;
				timeAccColliderSize = 0.0f;
			}
			boxCollider.size = newSize;
		}
	}

	/// <summary>
	/// Turns a press and release of mouse button 0 into a stunt. The release counts only if its
	/// press was also seen here (wasMouseDown) and the two are under 1 s apart.
	/// </summary>
	private void DetectSwipe() {
		if (!isPlayer)
			return;
		
		if (!Game.IsPlaying () || Game.IsPaused ())
			return;
		
		if (Input.GetMouseButtonDown (0)) {
			touchDown.SetValues (Input.mousePosition, Time.timeSinceLevelLoad);
			wasMouseDown = true;
		} else if (Input.GetMouseButtonUp (0)) {
			if (wasMouseDown) {
				touchUp.SetValues (Input.mousePosition, Time.timeSinceLevelLoad);
				Vector2 distance = touchUp.Position - touchDown.Position;
				float duration = touchUp.TimeStamp - touchDown.TimeStamp;
				// Vertical movement over 20% of screen height takes priority over horizontal. Only
				// an upward swipe (positive y in screen pixels) gives HighChair; a long downward
				// swipe does nothing. Example: on a 1080-pixel-high screen, a 300-pixel upward
				// swipe gives 0.28, above 0.2.
				if (duration < 1.0f) {
					// If the right amounct of time has passed..
					if ((Mathf.Abs (distance.y) / Screen.height) > 0.2f) {
						if (GlobalSettings.stuntsUnlocked.IsEnabled(GlobalSettings.STUNT_HIGHCHAIR) && distance.y > 0.0f) {
							DoStuntAction (STUNT.HIGHCHAIR);
						}
					} else if ((Mathf.Abs (distance.x) / Screen.width) > 0.2f && GlobalSettings.stuntsUnlocked.IsEnabled(GlobalSettings.STUNT_DRIFT)) {
						// If the right distance has been moved..
						if (distance.x < 0.0f) {
							// A swipe toward negative x drifts left; any other horizontal swipe
							// past 20% of the width drifts right.
							DoStuntAction (STUNT.DRIFT_L);
						} else {
							DoStuntAction (STUNT.DRIFT_R);
						}
					}
				}
			}
			// Cleared on every release, so a release without a matching press is ignored.
			wasMouseDown = false;
		}
	}
	
	/// <summary>
	/// Keyboard shortcuts for the player. Keys 1 to 6 start boost, high chair and right-drift
	/// sequences directly, skipping DoStuntAction's cooldown and counter logic. T adds 10 s to
	/// Game's time and Y takes 1 s away.
	/// </summary>
	void TestAnimation () {
		if (!isPlayer)
			return;

		if (Input.GetKeyUp ("1")) {
			PlaySequence (BOOST_BEGIN, BOOST);
		}
		else if (Input.GetKeyUp ("2")) {
			PlaySequence (BOOST_END, IDLE);
		}
		else if (Input.GetKeyUp ("3")) {
			PlaySequence (HIGHCHAIR_BEGIN, HIGHCHAIR);
		}
		else if (Input.GetKeyUp ("4")) {
			PlaySequence (HIGHCHAIR_END, IDLE);
		}
		else if (Input.GetKeyUp ("5")) {
			PlaySequence (DRIFT_R_BEGIN, DRIFT_R);
		}
		else if (Input.GetKeyUp ("6")) {
			PlaySequence (DRIFT_R_END, IDLE);
		}
		if (Input.GetKeyUp (KeyCode.T)) {
			Game.AddTime (10.0f);
		}
		if (Input.GetKeyUp (KeyCode.Y)) {
			Game.timeLeft -= 1.0f;
		}
	}
	
	/// <summary>
	/// Requests a stunt. For the player it first refuses a stunt still cooling down, a drift while
	/// the opposite drift cools down, and HighChair or a drift unless Idle is current; it then adds
	/// to the stunt counters. From Idle, the stunt's begin clip plays and its cooldown starts. From
	/// other clips, only boost, jump and none have transitions, and these end a high chair or drift
	/// first.
	/// </summary>
	public void DoStuntAction (STUNT stuntAction) {
		if (isPlayer) {
			if (stuntProps [(int) stuntAction].cooldownTimer > 0.0f)
				return;
			// Disable simultaneous counter-drifts
			if (stuntAction == STUNT.DRIFT_L && stuntProps[(int) STUNT.DRIFT_R].cooldownTimer > 0.0f) {
				return;
			}
			if (stuntAction == STUNT.DRIFT_R && stuntProps[(int) STUNT.DRIFT_L].cooldownTimer > 0.0f) {
				return;
			}
			// the high chair and the drifts play only from idle
			if (currentAnimName != IDLE && (stuntAction == STUNT.HIGHCHAIR || stuntAction == STUNT.DRIFT_L || stuntAction == STUNT.DRIFT_R)) {
				return;
			}

			switch (stuntAction) {
			case STUNT.JUMP:
				Game.stunt_jump++;
				Game.tempLifeTimeJump++;
				break;
			case STUNT.BOOST:
				Game.stunt_wheelie++;
				Game.tempLifeTimeWheelie++;
				break;
			case STUNT.HIGHCHAIR:
				Game.stunt_chair++;
				Game.tempLifeTimeChair++;
				break;
			case STUNT.DRIFT_L:
			case STUNT.DRIFT_R:
				Game.stunt_drift++;
			Game.tempLifeTimeDrift++;
				break;
			}
		
			if (stuntAction == STUNT.JUMP)
				animTimeAcc = 0.0f;
		}

		if (currentAnimName != IDLE) {
			if (stuntAction == STUNT.BOOST) {
				if (currentAnimName == HIGHCHAIR) {
					// Example: boosting out of HighChair plays HighChair_end now if nothing is
					// queued, then queues Wheelie_begin and Wheelie.
					PlaySequence3 (HIGHCHAIR_END, BOOST_BEGIN, BOOST);
				} else if (currentAnimName == HIGHCHAIR_END) {
					PlaySequence (BOOST_BEGIN, BOOST);
				} else if (currentAnimName == DRIFT_L) {
					PlaySequence3 (DRIFT_L_END, BOOST_BEGIN, BOOST);
				} else if (currentAnimName == DRIFT_L_END) {
					PlaySequence (BOOST_BEGIN, BOOST);
				} else if (currentAnimName == DRIFT_R) {
					PlaySequence3 (DRIFT_R_END, BOOST_BEGIN, BOOST);
				} else if (currentAnimName == DRIFT_R_END) {
					PlaySequence (BOOST_BEGIN, BOOST);
				}
			}
			else if (stuntAction == STUNT.JUMP) {
				if (currentAnimName == HIGHCHAIR) {
					PlaySequence (HIGHCHAIR_END, RAMP_JUMP);
				} else if (currentAnimName == HIGHCHAIR_END) {
					Play (RAMP_JUMP);
				} else if (currentAnimName == DRIFT_L) {
					PlaySequence (DRIFT_L_END, RAMP_JUMP);
				} else if (currentAnimName == DRIFT_L_END) {
					Play (RAMP_JUMP);
				} else if (currentAnimName == DRIFT_R) {
					PlaySequence (DRIFT_R_END, RAMP_JUMP);
				} else if (currentAnimName == DRIFT_R_END) {
					Play (RAMP_JUMP);
				}
			}
			else if (stuntAction == STUNT.NONE) {
				Play (IDLE);
			}
		} else {
			switch (stuntAction) {
			case STUNT.BOOST:
				PlaySequence (BOOST_BEGIN, BOOST);
				break;
			case STUNT.HIGHCHAIR:
				PlaySequence (HIGHCHAIR_BEGIN, HIGHCHAIR);
				break;
			case STUNT.JUMP:
				Play (RAMP_JUMP);
				break;
			case STUNT.DRIFT_L:
				PlaySequence (DRIFT_L_BEGIN, DRIFT_L);
				break;
			case STUNT.DRIFT_R:
				PlaySequence (DRIFT_R_BEGIN, DRIFT_R);
				break;
			case STUNT.NONE:
				Play (IDLE);
				break;
			}
			// The cooldown starts only for stunts begun from Idle; a boost or jump that interrupts
			// another clip starts none.
			stuntProps[(int)stuntAction].StartCooldownTimer ();
		}
	}

	/// <summary>
	/// Maps the current clip to its stunt family, so begin, loop and end clips all report the same
	/// stunt. Idle and any unlisted name give NONE.
	/// </summary>
	public STUNT Stunt { get { 
			switch (currentAnimName) {
			case BOOST_BEGIN:
			case BOOST:
			case BOOST_END:
				return STUNT.BOOST;
			case HIGHCHAIR_BEGIN:
			case HIGHCHAIR:
			case HIGHCHAIR_END:
				return STUNT.HIGHCHAIR;
			case DRIFT_L_BEGIN:
			case DRIFT_L:
			case DRIFT_L_END:
				return STUNT.DRIFT_L;
			case DRIFT_R_BEGIN:
			case DRIFT_R:
			case DRIFT_R_END:
				return STUNT.DRIFT_R;
			case RAMP_JUMP:
				return STUNT.JUMP;
			default:
				return STUNT.NONE;
			}
		} }
	
	/// <summary>
	/// Crossfades to a clip at once, leaving the queue alone. Asking for the clip that is already
	/// current does nothing, so that clip is not restarted.
	/// </summary>
	private void Play (string inAnimName) {
		if (inAnimName == currentAnimName)
			return;
		animation.CrossFade (inAnimName);
		SetCurrentAnimName (inAnimName);
	}
	
	/// <summary>
	/// With an empty queue, the first clip crossfades in now and the second waits. Otherwise both
	/// are appended and play only after the pending clips. PlaySequence3 follows the same rule for
	/// three clips.
	/// </summary>
	private void PlaySequence (string inAnimName1, string inAnimName2) {
		if (queuedAnimNames.Count == 0) {
			animation.CrossFade (inAnimName1);
			SetCurrentAnimName (inAnimName1);
			queuedAnimNames.Add (inAnimName2);
		} else {
			queuedAnimNames.Add (inAnimName1);
			queuedAnimNames.Add (inAnimName2);
		}
	}

	private void PlaySequence3 (string inAnimName1, string inAnimName2, string inAnimName3) {
		if (queuedAnimNames.Count == 0) {
			animation.CrossFade (inAnimName1);
			SetCurrentAnimName (inAnimName1);
			queuedAnimNames.Add (inAnimName2);
			queuedAnimNames.Add (inAnimName3);
		} else {
			queuedAnimNames.Add (inAnimName1);
			queuedAnimNames.Add (inAnimName2);
			queuedAnimNames.Add (inAnimName3);
		}
	}
	
	public string CurrentAnimName { get { return currentAnimName; } }

	/// <summary>
	/// Every clip change passes through here. For the player, it tells the motorcycle when the
	/// boost begin or end clip starts. It then loads the clip's interval data and speed; animProps
	/// must already hold the name.
	/// </summary>
	private void SetCurrentAnimName (string inAnimName) {
		currentAnimName = inAnimName;
		if (isPlayer) {
			if (inAnimName == BOOST_BEGIN)
				mc.OnBoosterStart ();
			else if (inAnimName == BOOST_END)
				mc.OnBoosterStop ();
		}
		
		if (animProps == null) {
			Debug.LogError ("animProps is NULL");
			Debug.LogWarning (StackTraceUtility.ExtractStackTrace ());
		}
		currentAnimProp = animProps[currentAnimName];
		// Saved so OnGameContinued can restore it after OnGamePaused sets the speed to zero.
		currentAnimSpeed = animation [inAnimName].speed;
	}

	/// <summary>
	/// Begin and end clips count as drifting, not only the loops.
	/// </summary>
	public bool IsDrifting () {
		return currentAnimName == DRIFT_L_BEGIN || currentAnimName == DRIFT_L || currentAnimName == DRIFT_L_END || currentAnimName == DRIFT_R_BEGIN || currentAnimName == DRIFT_R || currentAnimName == DRIFT_R_END;
	}

	/// <summary>
	/// Draws a box behind the label so the text has a background.
	/// </summary>
	private void GUI_Label (Rect r, string s) {
		GUI.Box (r, string.Empty);
		GUI.Label (r, s);
	}
}
