/*
 * Simulates the bike. Its forward motion is never applied to the transform; instead, speed climbs
 * by accel up to maxSpeed (easing down after a boost) and becomes Game.Distance and score each
 * frame. Device tilt steers sideways through the FreeMovementMotor and leans the model. Ramp
 * triggers start a timed parabolic jump, while car triggers on the ground cut the speed to 30%.
 * Start needs FreeMovementMotor, CarManager and RampManager on the same GameObject, and outside
 * booster, pause and session calls change maxSpeed and speed.
 */
using UnityEngine;

public class MotorcycleController : MonoBehaviour
{
	// : macro defined parameters
	private const float		BASE_MAX_SPEED		= 14.0f;	// m/s, before the engine mod of the settings..
	private const float		BASE_ACCEL			= 3.0f;		// m/s^2, before the engine mod of the settings..
	private const float		BOOST_EXTRA_SPEED	= 6.0f;
	/// <summary>
	/// For example, 14 m/s drops to 4.2 m/s, and Update then accelerates it back.
	/// </summary>
	private const float		CRASH_SPEED_FACTOR	= 0.3f;		// what is left of the speed after hitting a car..
	/// <summary>
	/// A tilt of 0.5 g on x already gives full steer, because steer is clamped to ±1.
	/// </summary>
	private const float		TILT_SENSITIVITY	= 2.0f;
	private const float		MAX_LEAN_ANGLE		= 25.0f;
	private const float		JUMP_DURATION		= 1.2f;
	/// <summary>
	/// Peak height above the start y, reached halfway through the jump.
	/// </summary>
	private const float		JUMP_HEIGHT			= 2.5f;

	public	static MotorcycleController	me;

	public	float	currentSpeed;
	public	float	maxSpeed;
	public	float	accel;

	public	CameraController		cameraController;
	public	AnimationController		animationController;
	public	Transform				model;

	private	FreeMovementMotor		fmm;
	private	CarManager				carManager;
	private	RampManager				rampManager;

	private	bool		bBoosting;
	private	float		jumpTimer;
	private	float		pausedSpeed;
	private	float		scoreAcc;

	private	Vector3		initialPosition;
	private	Quaternion	initialModelRotation;

	private void Awake()
	{
		if( me != null )
			Debug.LogError( "There must be only one instance of MotorcycleController. This instance is found in game object named " + gameObject.name );

		me						= this;
		initialPosition			= transform.position;
		if( model != null )
			initialModelRotation	= model.localRotation;

		// Run in Awake so maxSpeed and accel are set before any Update. bBoosting is still false
		// at this point.
		ResetMaxSpeedAndAccel();
	}

	private void Start()
	{
		fmm				= GetComponent< FreeMovementMotor >();
		carManager		= GetComponent< CarManager >();
		rampManager		= GetComponent< RampManager >();
	}

	// Top speed with the engine mod of the settings..
	public float CalculateMaxSpeed()
	{
		return BASE_MAX_SPEED + EngineMod.ExtraMaxSpeed;
	}

	public void ResetMaxSpeedAndAccel()
	{
		// maxSpeed is cached, so a changed EngineMod shows only after the next call here. With a
		// boost and no mod, 14 + 6 gives 20 m/s.
		maxSpeed		= CalculateMaxSpeed() + ( bBoosting ? BOOST_EXTRA_SPEED : 0.0f );
		accel			= BASE_ACCEL + EngineMod.ExtraAccel;
	}

	public bool IsBoosting()
	{
		return bBoosting;
	}

	public bool IsJumping()
	{
		return jumpTimer > 0.0f;
	}

	public void ResetGame()
	{
		currentSpeed	= 0.0f;
		bBoosting		= false;
		jumpTimer		= 0.0f;
		scoreAcc		= 0.0f;

		ResetMaxSpeedAndAccel();
		MoveModelToInitialPosition();
	}

	private void Update()
	{
		if( !Game.IsPlaying() )
			return;

		// Accelerate up to the top speed, or slow down to it after a boost..
		if( currentSpeed < maxSpeed )
			currentSpeed	= Mathf.Min( currentSpeed + accel * Time.deltaTime, maxSpeed );
		else if( currentSpeed > maxSpeed )
			currentSpeed	= Mathf.Max( currentSpeed - accel * 2.0f * Time.deltaTime, maxSpeed );

		// Steer by tilting the device..
		float steer				= Mathf.Clamp( Input.acceleration.x * TILT_SENSITIVITY, -1.0f, 1.0f );
		// The motor scales this direction by its walking speed and clamps x to the road's edges.
		fmm.movementDirection	= new Vector3( steer, 0.0f, 0.0f );
		if( model != null )
			model.localRotation	= initialModelRotation * Quaternion.Euler( 0.0f, 0.0f, -steer * MAX_LEAN_ANGLE );

		// The road runs under the bike: what it rides is distance and score..
		float ridden			= currentSpeed * Time.deltaTime;
		// Score is summed in a float so fractions carry over between frames. At 14 m/s, multiplier
		// 2 and 0.02 s frames, the sum goes 0.56, 1.12, 1.68 while scores reads 0, 1, 1.
		Game.Distance			+= ridden;
		scoreAcc				+= ridden * Game.scoreMultiplier;
		Game.scores				= (uint)scoreAcc;

		if( jumpTimer > 0.0f )
			UpdateJump();
	}

	private void UpdateJump()
	{
		jumpTimer				-= Time.deltaTime;

		// t runs from 0 to 1 as the timer runs out, and 4·h·t(1−t) is 0 at both ends. For example,
		// 0.3 s left of 1.2 gives t 0.75 and 1.875 above the start. Max keeps t at 1 on the last
		// frame, so the bike lands exactly at its start height.
		float t					= 1.0f - Mathf.Max( jumpTimer, 0.0f ) / JUMP_DURATION;
		Vector3 position		= transform.position;
		position.y				= initialPosition.y + 4.0f * JUMP_HEIGHT * t * ( 1.0f - t );
		transform.position		= position;

		if( jumpTimer <= 0.0f )
		{
			jumpTimer			= 0.0f;
			cameraController.OnJumpStop();
			// Only a JUMP stunt is reset. Any other stunt running at landing is left alone.
			if( animationController.Stunt == STUNT.JUMP )
				animationController.DoStuntAction( STUNT.NONE );	// back to idle after the jump..
		}
	}

	private void OnTriggerEnter( Collider other )
	{
		if( !Game.IsPlaying() )
			return;

		// A ramp is recognised by being one of RampManager's pooled instances. It is checked
		// before cars, so a ramp never counts as a crash.
		if( rampManager != null && System.Array.IndexOf( rampManager.instances, other.transform ) >= 0 )
		{
			// Hitting a ramp in mid-air does not restart the jump.
			if( !IsJumping() )
				Jump();
		}
		else if( other.GetComponent< Car >() != null && !IsJumping() )
		{
			// Cars are hit only on the ground. In the air, the bike passes over them.
			Crash( other );
		}
	}

	private void Jump()
	{
		jumpTimer				= JUMP_DURATION;
		animationController.DoStuntAction( STUNT.JUMP );
		cameraController.OnJumpStart();
	}

	private void Crash( Collider car )
	{
		// Game's no-hit timer restarts, the car is taken off the road, and the speed drops to 30%.
		Game.ResetTimeAccNoHit();
		carManager.RemoveCarByCollider( car );
		currentSpeed			*= CRASH_SPEED_FACTOR;
		SFX.PlayOneShot( SFX.SFXType.CarCrash );
		Debug.Log( "Crashed into " + car.name + ", speed down to " + currentSpeed.ToString( "F1" ) );
	}

	public void OnBoosterStart()
	{
		bBoosting				= true;
		ResetMaxSpeedAndAccel();
		cameraController.OnBoosterStart();
		carManager.OnBoosterStart();
	}

	public void OnBoosterStop()
	{
		bBoosting				= false;
		// maxSpeed falls back, and Update slows the bike at twice accel. With accel 3, going from
		// 20 to 14 m/s takes 1 s.
		ResetMaxSpeedAndAccel();
		cameraController.OnBoosterStop();
	}

	// The bike stands still while the game is paused, and rides on at the same speed after..
	public void OnGamePaused()
	{
		// Code reading currentSpeed, such as PickupManager moving its pickups, sees a stopped
		// bike.
		pausedSpeed				= currentSpeed;
		currentSpeed			= 0.0f;
	}

	public void OnGameContinued()
	{
		currentSpeed			= pausedSpeed;
	}

	public void OnExitGameSession()
	{
		currentSpeed			= 0.0f;
		bBoosting				= false;
		ResetMaxSpeedAndAccel();

		// A jump cut short ends the camera's jump view. The height itself is restored by
		// MoveModelToInitialPosition.
		if( jumpTimer > 0.0f )
		{
			jumpTimer			= 0.0f;
			cameraController.OnJumpStop();
		}
	}

	public void MoveModelToInitialPosition()
	{
		transform.position		= initialPosition;
		if( model != null )
			model.localRotation	= initialModelRotation;
	}
}
