/*
 * Holds static acceleration and top-speed offsets chosen with sliders, and asks the current
 * MotorcycleController to recompute after each change.
 */
using UnityEngine;

public class EngineMod {
	
	public GUISkin	skinSettings;
	public GUISkin	skinBlackButton;
	
	public Texture2D	bg;
	
	private const int PANEL_WIDTH  = 800;
	private const int PANEL_HEIGHT = 500;
	
	public const float EXTRA_ACCEL_MIN = -2.0f;
	public const float EXTRA_ACCEL_MAX =  2.0f;
	public const float EXTRA_MAX_SPEED_MIN = -2.0f;
	public const float EXTRA_MAX_SPEED_MAX =  2.0f;
	
	protected static float extraAccel	= 0.0f;
	protected static float extraMaxSpeed = 0.0f;
	
	public static float ExtraAccel {
		get { return extraAccel; }
	}
	
	public static float ExtraMaxSpeed {
		get { return extraMaxSpeed; }
	}
	
	public static bool showing = false;
	
	public static void SetExtraAccelBySliderValue(float sliderValue, int numSteps) {
		// Maps the slider linearly onto the range -2 to 2; for example, sliderValue 3 with
		// numSteps 4 gives -2 + 3 * 4 / 4 = 1. Slider values outside 0 to numSteps fall outside
		// that range.
		extraAccel = EXTRA_ACCEL_MIN + sliderValue*(EXTRA_ACCEL_MAX-EXTRA_ACCEL_MIN)/numSteps;
		
		if(MotorcycleController.me != null) {
			MotorcycleController.me.ResetMaxSpeedAndAccel();
		}
	}

	public static void SetExtraMaxSpeedBySliderValue(float sliderValue, int numSteps) {
		extraMaxSpeed = EXTRA_MAX_SPEED_MIN + sliderValue*(EXTRA_MAX_SPEED_MAX-EXTRA_MAX_SPEED_MIN)/numSteps;
		
		if(MotorcycleController.me != null) {
			MotorcycleController.me.ResetMaxSpeedAndAccel();
		}
	}
}
