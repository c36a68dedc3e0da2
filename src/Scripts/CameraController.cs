/*
 * Follow camera that keeps itself behind and above a target transform. Awake registers the single
 * instance in the static me, which the static CameraCloser setter uses to reset distance and
 * angles. The boost and jump event methods only change the target distance and angles, and
 * LateUpdate eases the current values toward them with SmoothDamp each frame, then rebuilds
 * rotation and position. ResetGame snaps everything to the initial pose and applies it at once.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	// : macro defined parameters
	private const float		DISTANCE_INITIAL	= 3.04f;
	private const float		DISTANCE_BOOST		= 4.0f;
	private const float		DISTANCE_JUMP		= 6.0f;

	private const float		DISTANCE_CLOSER_INITIAL	= 2.2f;

	private const float		INITIAL_ANGLE_X		= 20.0f;
	private const float		INITIAL_ANGLE_Y		= 0.0f;

	private const float		INITIAL_CLOSER_ANGLE_X	= 20.0f;
	private const float		INITIAL_CLOSER_ANGLE_Y	= 0.0f;
	
	private const float		BOOST_ANGLE_X		= 5.0f;
	private const float		BOOST_ANGLE_Y		= 25.0f;
	
	private const float		JUMP_ANGLE_X		= -5.0f;
	private const float		JUMP_ANGLE_Y		= 10.0f;
	
	/// <summary>
	/// Bits passed to ResetDistance and ResetAngles; combining them with | chooses whether the
	/// current value, the target value or both are reset.
	/// </summary>
	private const int		FLAG_DISTANCE		= 0x01;
	private const int		FLAG_TARGET_DISTANCE	= 0x02;
	private const int		FLAG_ANGLE			= 0x04;
	private const int		FLAG_TARGET_ANGLE	= 0x08;

	// : tweakables
	public	Transform		target;				// The target to follow..
	
		
	// : class internal members
	protected	static	bool	cameraCloser		= false;	// with (DISTANCE_CLOSER_INITIAL, INITIAL_CLOSER_ANGLE_X, INITIAL_CLOSER_ANGLE_Y) set
	

	/// <summary>
	/// Set in Awake; the CameraCloser setter calls through it, so the property must only change
	/// after this component has woken.
	/// </summary>
	protected	static CameraController	me	= null;

	public static bool CameraCloser
	{
		get { return cameraCloser; }
		set {
			// Both current and target values are reset, so switching modes snaps the camera
			// without easing.
			if( cameraCloser != value )
			{
				cameraCloser	= value;
				me.ResetDistance( FLAG_DISTANCE | FLAG_TARGET_DISTANCE );
				me.ResetAngles( FLAG_ANGLE | FLAG_TARGET_ANGLE );
			}
		}
	}

	private void Awake()
	{
		if( me != null )
			Debug.LogError( "There must be only one instance of CameraController class. This instance is found in game object named, " + gameObject.name + "." );
		
		me				= this;
	}

	public		float	distance;			// The current distance from a camera to its target..
	private		float	timeAccDistance;
	private		float	veloDistance;
	
	private		float	targetDistance;
	
	private		Vector3	currentAngles;
	private		Vector3	targetAngles;		// The angles of the rotation we are aiming at..
	
	private		Vector3	veloAngles;
	private		Vector3	timeAccAngles;
	private		float	speedDistance		= 0.1f;

	public		float	targetHeight		= 0.78f;
	
	private		float	smoothTime			= 0.5f;
	
	private		Transform	myTransform;
	
	private void Start()
	{
		myTransform	= transform;
		
		ResetGame();
	}

	/// <summary>
	/// Chooses 2.2 units when cameraCloser is set and 3.04 otherwise, for each selected flag.
	/// </summary>
	private void ResetDistance( int flags )
	{
		FlagInt flag			= new FlagInt();
		flag.Enable( flags );
		
		if( cameraCloser )
		{
			if( flag.IsSomeEnabled( FLAG_DISTANCE ) )
				distance	= DISTANCE_CLOSER_INITIAL;
			
			if( flag.IsSomeEnabled( FLAG_TARGET_DISTANCE ) )
				targetDistance	= DISTANCE_CLOSER_INITIAL;
		}
		else
		{
			if( flag.IsSomeEnabled( FLAG_DISTANCE ) )
				distance	= DISTANCE_INITIAL;
			
			if( flag.IsSomeEnabled( FLAG_TARGET_DISTANCE ) )
				targetDistance	= DISTANCE_INITIAL;
		}	
		
		flag		= null;
	}

	private void ResetAngles( int flags )
	{
		FlagInt flag			= new FlagInt();
		flag.Enable( flags );
		
		if( cameraCloser )
		{
			if( flag.IsSomeEnabled( FLAG_ANGLE ) )
			{
				currentAngles.x		= INITIAL_ANGLE_X;
				currentAngles.y		= INITIAL_ANGLE_Y;
			}
			
			if( flag.IsSomeEnabled( FLAG_TARGET_ANGLE ) )
			{
				targetAngles.x		= INITIAL_ANGLE_X;
				targetAngles.y		= INITIAL_ANGLE_Y;
			}
		}
		else
		{
			if( flag.IsSomeEnabled( FLAG_ANGLE ) )
			{
				currentAngles.x		= INITIAL_ANGLE_X;
				currentAngles.y		= INITIAL_ANGLE_Y;
			}
			
			if( flag.IsSomeEnabled( FLAG_TARGET_ANGLE ) )
			{
				targetAngles.x		= INITIAL_ANGLE_X;
				targetAngles.y		= INITIAL_ANGLE_Y;
			}
		}
		
		flag		= null;
	}

	public void ResetGame()
	{
		ResetAngles( FLAG_ANGLE | FLAG_TARGET_ANGLE );
		timeAccAngles	= Vector3.zero;
		veloAngles		= Vector3.zero;
		
		ResetDistance( FLAG_DISTANCE | FLAG_TARGET_DISTANCE );
		timeAccDistance	= 0.0f;
		veloDistance	= 0.0f;

		// Called directly so the reset pose is applied at once; it still returns early without a
		// target or while paused.
		LateUpdate();
	}

	private void ResetInterpolationVariables()
	{
		timeAccDistance		= 0;
		veloDistance		= 0;
		
		timeAccAngles		= Vector3.zero;
		veloAngles			= Vector3.zero;		
	}

	public void OnBoosterStart()
	{
		ResetInterpolationVariables();
		
		targetDistance		= DISTANCE_BOOST;
		targetAngles.x		= BOOST_ANGLE_X;
		targetAngles.y		= BOOST_ANGLE_Y;
		
		smoothTime			= 0.5f;
	}

	public void OnBoosterStop()
	{
		ResetInterpolationVariables();
		
		// Only the target is reset, so from a boost distance of 4.0 the camera eases back to 3.04
		// (or 2.2) instead of jumping.
		ResetDistance( FLAG_TARGET_DISTANCE );
		
		targetAngles.x		= INITIAL_ANGLE_X;
		targetAngles.y		= INITIAL_ANGLE_Y;	
	}
	
	public void OnJumpStart()
	{
		ResetInterpolationVariables();
		
		targetDistance		= DISTANCE_JUMP;
		targetAngles.x		= JUMP_ANGLE_X;
		targetAngles.y		= JUMP_ANGLE_Y;
		
		smoothTime			= 0.5f;
	}
	
	public void OnJumpStop() {
		OnBoosterStop();
		
		smoothTime			= 0.5f;	
	}

	private void LateUpdate()
	{
		if( !target )
			return;
		
		if( Game.IsPaused() )
			return;

		// Apply distance
		if( distance != targetDistance ) {
			timeAccDistance		+= Time.deltaTime * speedDistance;
			
			// veloDistance carries SmoothDamp's velocity between frames; each event zeroes it
			// first so a new move starts from rest, and a smoothTime of 0.5 is roughly how long
			// the approach takes.
			distance			= Mathf.SmoothDamp( distance, targetDistance, ref veloDistance, smoothTime );
		}
	
		// Apply angles
		if( currentAngles != targetAngles ) {
			timeAccAngles.x		+= Time.deltaTime * 0.01f;
			timeAccAngles.y		+= Time.deltaTime * 0.01f;
			
			currentAngles.x		= Mathf.SmoothDamp( currentAngles.x, targetAngles.x, ref veloAngles.x, smoothTime );
			currentAngles.y		= Mathf.SmoothDamp( currentAngles.y, targetAngles.y, ref veloAngles.y, smoothTime );
		}

		// Example: at angles (20, 0), distance 3.04 and height 0.78, rotation*forward*distance is
		// about (0, -1.04, 2.86), so the camera ends near target + (0, 1.82, -2.86), looking down
		// at it.
		var angleY	= currentAngles.y;
		var angleX	= currentAngles.x;
	
		// Calculate the current rotation
		var rotation		= Quaternion.Euler( angleX, angleY, 0 );

		// Calculate the position
		var position		= target.position - ( rotation * Vector3.forward * distance + new Vector3( 0, -targetHeight, 0 ) );

		// Set my transform's members..
		myTransform.rotation	= rotation;
		myTransform.position	= position;
	}
}
