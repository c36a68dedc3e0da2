using System.Collections;
using UnityEngine;

/// <summary>
/// Single scene instance kept in me; the static methods all go through me, so they need Awake to
/// have run first.
/// </summary>
public class Game : MonoBehaviour
{
	// : macro defined parameters
	private const int		INIT_SCORE_MULTIPLIER	= 2;
	private const float		FIX_UPDATE_INTERVAL		= 1.0f;

	// : for dealing with static variables..
	public	static Game		me;		// there should be one single instance of this game class..

	// : game member variables..
	protected static bool	bPlaying	= false;
	protected static bool	bPause		= false;
	protected static bool	bDuringGameSession	= false;		// true if user is during a game session..

	public	static float	timeLeft;				// seconds..
	public static	int		coinsPicked;				// this will be added upon game over..
	public static	int		lifeTimeCoins	= 0;
	public static	int		tempLifeTimeCoins	= 0;	// This will be display on game over screen..

	public static	int		bonusToAdd		= 0;	// This will be added up upon a game over screen
	public static	bool	isStuntModeUnlocked	= true;

	public static	int		oilsPicked;

	public static	bool	facebookSignedInOnce	= false;

	protected static float	distance	= 0;

	public static	int		scoreMultiplier	= INIT_SCORE_MULTIPLIER;

	public static	int		lifeTimeDistance	= 0;
	public static	float	tempLifetimeDistance;

	public static	int		lifeTimeJump	= 0;
	public static	int		lifeTimeWheelie	= 0;
	public static	int		lifeTimeChair	= 0;
	public static	int		lifeTimeDrift	= 0;

	public static	int		tempLifeTimeJump	= 0;	// This will be display on game over screen..
	public static	int		tempLifeTimeWheelie	= 0;	// This will be display on game over screen..
	public static	int		tempLifeTimeChair	= 0;	// This will be display on game over screen..
	public static	int		tempLifeTimeDrift	= 0;	// This will be display on game over screen..

	public struct BestScore
	{
		public uint score;
		public int distance;
		public string achievement;
		public int oils;
		public int coins;
	};

	public static	BestScore bestScore;

	public static	uint	scores;
	
	public static	float	maxTimeAccNoHit;
	private static	float	timeAccNoHit;
	
	public static	int		stunt_jump		= 0;
	public static	int		stunt_wheelie	= 0;
	public static	int		stunt_chair		= 0;
	public static	int		stunt_drift		= 0;
	
	public static	bool	stuntMode		= false;
	
	public static	bool	bSharedToFacebookOnce	= false;
		
	/// <summary>
	/// Use the setter during play: it adds the change to tempLifetimeDistance, e.g. 10 to 12.5 adds
	/// 2.5. ResetGame writes the field directly so a reset adds nothing.
	/// </summary>
	public static float Distance
	{
		get { return distance; }
		set {
			tempLifetimeDistance	+= value - distance;
			distance			= value;
		}
	}
	
	#region NEW_METHODS

	private Menu			menu;
	private AchievementManager	am;

	public SpawnManager	spawnManager;		// bullet object that defines obstacle behaviors in each wave..
	
	public	MotorcycleController	mc;
	public	FreeMovementMotor		fmm;		// refactored in new implementation..

	public	GameObject				player;
	
	public	AnimationController		animationController;
	public	NPCController			npcController;

	// time accumulator for update number of coins, oils, etc...
	// in a constant period of time..
	private	float	fixUpdateTimeAcc;
	
	public	IngameMessage	ingameMessage;		// in-game screen message; now used in multiple-usage
	
	private int		numDuringGameAchievements	= 0;
	
	public static	void StartGame()
	{
		bPlaying						= true;
		bPause							= false;
		bDuringGameSession				= true;

		me.ShowPlayerModel( true );
		
		ResetGame();
	}

	public static	void ContinueGame()
	{
		bPlaying						= true;
		bPause							= false;
		
		me.fmm.OnUnpaused();

		foreach( AnimationController anim in AnimationController.allOfMe )
			anim.OnGameContinued();
		
		me.mc.OnGameContinued();		
	}

	public static	void PauseGame()
	{
		bPlaying						= false;
		bPause							= true;

		me.fmm.OnPaused();
	
		foreach( AnimationController anim in AnimationController.allOfMe )
			anim.OnGamePaused();
		
		me.mc.OnGamePaused();
	}

	public static	void EndGame()
	{
		bPlaying						= false;
		bDuringGameSession				= false;

		me.spawnManager.ResetGame();
		me.mc.OnExitGameSession();
		me.mc.MoveModelToInitialPosition();

		me.fmm.ResetVelocity();

		me.ShowPlayerModel( false );
		
		me.npcController.OnTimeOver();

		ResetTimeAccNoHit();
		
		SFX.StopAll();
	}

	public static	bool	IsPlaying()
	{
		return bPlaying;
	}

	public static	bool	IsPaused()
	{
		return bPause;
	}

	public static	bool	IsDuringGameSession()
	{
		return bDuringGameSession;
	}

	public static	void	ResetGame()
	{
		timeLeft						= 20.0f;
		coinsPicked						= 0;
		// The temp totals start at the lifetime totals and grow during play for the game over
		// screen; lifetime totals change only at time over.
		tempLifeTimeCoins				= lifeTimeCoins;
		
		oilsPicked						= 0;
		
		distance						= 0;
		tempLifetimeDistance			= lifeTimeDistance;
		
		scores							= 0;
		
		scoreMultiplier					= INIT_SCORE_MULTIPLIER;
		
		maxTimeAccNoHit					= 0;
		
		// jump-wheelie-chair-drift
		stunt_jump						= 0;
		stunt_wheelie					= 0;
		stunt_chair						= 0;
		stunt_drift						= 0;
		
		tempLifeTimeJump				= lifeTimeJump;
		tempLifeTimeChair				= lifeTimeChair;
		tempLifeTimeWheelie				= lifeTimeWheelie;
		tempLifeTimeDrift				= lifeTimeDrift;
		
		me.mc.ResetGame();
		me.animationController.ResetGame();
		
		me.fixUpdateTimeAcc				= 0.0f;
		
		me.numDuringGameAchievements	= 0;
		me.am.ResetAchievementTempUnlocked();
	}

	public static	void AddBonusCoins()
	{
		if( bonusToAdd > 0 ) {
			MessageBox.me.Show( MessageBox.MSGTYPE.OK, "Congratulation", "You've got\n" + bonusToAdd + " bonus coins.", null, null );
			lifeTimeCoins		+= bonusToAdd;
			bonusToAdd			= 0;
		}
	}

	/// <summary>
	/// o counts oil cans picked; Oil passes 1, and a time bonus alone passes nothing.
	/// </summary>
	public static	void AddTime( float t, int o = 0 )
	{
		timeLeft				+= t;
		oilsPicked				+= o;
	}

	public static	void AddCoin( int c )
	{
		coinsPicked				+= c;
	}
	
	/// <summary>
	/// Keeps the longest hit-free stretch of this game; only ResetGame sets maxTimeAccNoHit back to
	/// 0.
	/// </summary>
	public static	void ResetTimeAccNoHit()
	{
		if( maxTimeAccNoHit < timeAccNoHit )
			maxTimeAccNoHit	= timeAccNoHit;
		
		
		// this will be reset only when the massive crash is happened..
		timeAccNoHit	= 0;
	}

	// : Internal methods..
	private void Awake()
	{	
		// Applies whether or not this instance is kept below.
		Application.targetFrameRate	= 100;
		
		// A second Game keeps me pointing at the first and never sets menu or am.
		if( me != null )
		{
			Debug.LogError( "ERROR: We should attach only one instance of Game class in a scene" );
			return;
		}
		
		me							= this;

		menu						= GetComponent< Menu >();
		am							= GetComponent< AchievementManager >();
	}

	void Update()
	{
		if( !IsPlaying() )
			return;
		
		timeLeft					-= Time.deltaTime;
		timeAccNoHit				+= Time.deltaTime;
		

		MyFixUpdate();

		// EndGame clears bPlaying, so this block runs once per game. Achievements are checked
		// before this game's counts go into the lifetime totals below.
		if( timeLeft <= 0.0f )
		{
			timeLeft				= 0;
			EndGame();

			am.Achieve( true, true, true );

			menu.ShowTimeOver();
			
			GetComponent< IngameMessage >().ClearAllMessages();
			
			lifeTimeCoins			+= coinsPicked;
			// Only whole units count, e.g. 123.9 adds 123.
			lifeTimeDistance		+= (int)Mathf.Floor( distance );

			lifeTimeJump			+= stunt_jump;
			lifeTimeChair			+= stunt_chair;
			lifeTimeWheelie			+= stunt_wheelie;
			lifeTimeDrift			+= stunt_drift;
			
			// anyway it's better if WE maintain the local database in a client..
			// in fact, we may need some server authentication methods via GUID..
			if( bestScore.score < Game.scores )
			{
				bestScore.score				= Game.scores;
				bestScore.distance			= Mathf.FloorToInt( Game.distance );
				bestScore.achievement		= string.Empty;

				if( am.justAchievedList != null && am.justAchievedList.Count > 0 )
				{
					for( int i = 0; i < am.justAchievedList.Count; i++ )
					{
					
						// Ids joined by commas, e.g. "a,b,c"; empty when nothing was achieved this
						// game.
						if( i > 0 )
							bestScore.achievement	+= ",";

						bestScore.achievement		+= ( ( AchievementProp )am.justAchievedList[i] ).uniqueId;	
					}
				}

				bestScore.oils				= Game.oilsPicked;
				bestScore.coins				= Game.coinsPicked;
			
				GetComponent< ServerManager >().SendBestScore();
			}
			
			am.SaveUserAchievement( false );
		}
	}

	private void MyFixUpdate()
	{
		fixUpdateTimeAcc				+= Time.deltaTime;
		if( fixUpdateTimeAcc >= FIX_UPDATE_INTERVAL )
		{
			// Subtracting 1 keeps the remainder, so messages come once per second on average; this
			// step must stay equal to FIX_UPDATE_INTERVAL.
			fixUpdateTimeAcc--;

			// Show messages when lifetime achievement unlocked..
			ArrayList messageList		= new ArrayList();
			am.AchieveGameMessage( ref messageList );
			
			foreach( string msg in messageList )
			{
				ingameMessage.ShowInfo( EIngameMessageType.SYSTEM, msg, SIGN.TRIANGLE, 3.0f );
			}
			
			messageList					= null;
			
			// Show messages while duing game WHENEVER the achievement is unlocked..
			am.Achieve( false, false, false );
			
			if( am.duringGameAchievedList != null && am.duringGameAchievedList.Count > 0 )
			{
				for( int i = 0; i < am.duringGameAchievedList.Count; i++ )
				{
					ingameMessage.ShowInfo( EIngameMessageType.SYSTEM, ( (AchievementProp) am.duringGameAchievedList[i] ).title + " unlocked!", SIGN.CIRCLE, 3.0f );
				}
			}
		}
		
	}

	private void ShowPlayerModel( bool bShow )
	{
		Transform transform				= player.transform;
		
		// Only the children are toggled; the player root stays active.
		int numChildren					= transform.GetChildCount();
		for( int i = 0; i < numChildren; i++ )
			transform.GetChild( i ).gameObject.SetActiveRecursively( bShow );
	}
	#endregion

}
