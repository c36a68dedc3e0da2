/*
 * Keeps the menu settings in static structs, draws the settings panel with immediate-mode GUI, and
 * passes each value on to audio, camera, theme and engine. One instance registers itself in me.
 * Init must run after Menu.me exists, and MyOnGUI is called on each GUI pass. ApplySettings pushes
 * the stored values without drawing anything. CacheSettings takes a snapshot so that WasModified
 * can tell whether the panel changed anything.
 */
using UnityEngine;

public class ScreenSettings
{
	/// <summary>
	/// Set by the constructor. The static ApplySettings reaches the instance through this field, so
	/// a ScreenSettings must be created before that call.
	/// </summary>
	public static ScreenSettings me;
	
	/// <summary>
	/// CLOSER is 0, so a rounded camera slider value of 0 selects the closer view and 1 selects the
	/// far view.
	/// </summary>
	enum SETTING_CAMVIEW { CLOSER, FAR };
	/// <summary>
	/// bgm and sfx are volumes from 0 to 1. The other fields hold slider positions that are rounded
	/// to whole steps once the slider is released.
	/// </summary>
	public struct SSliderSettings
	{
		public float bgm; 
		public float sfx; 
		public float cameraView;
		public float theme;

		public float accel;
		public float maxSpeed;
	}
	public const int NUM_ACCEL_SLIDER_STEPS = 5;
	public const int NUM_MAX_SPEED_SLIDER_STEPS = 5;

	const string TEXT_SIGN_IN = "Sign in";
	const string TEXT_SIGN_OUT = "Sign out";
	Matrix4x4 guiMatrix;
	FacebookTaskWrapper fb;
	
	// Use this for initialization
	public ScreenSettings()
	{
		// A second instance only logs an error; it still replaces me below.
		if (me != null)
		{
			Debug.LogError("There must be only one instance of ScreenSettings class.");
		}
		
		me = this;
	}

	public static SSliderSettings settings = new SSliderSettings();
	public static SSliderSettings previousSettings= new SSliderSettings();

	public void CacheSettings()
	{
		// Struct assignment copies every field, so later slider edits don't change the snapshot.
		previousSettings = settings;
	}

	public bool WasModified()
	{
		// Struct Equals compares the values field by field, so moving any slider even by a
		// fraction counts as a change.
		if (previousSettings.Equals(settings))
		{
			Debug.Log("Settings was NOT MODIFIED.");
			return false;
		}
		Debug.LogWarning("Settings was MODIFIED");
		return true;
	}
	
	public void Init()
	{
		ApplySoundVolumeLevel();
        fb = Menu.me.GetComponent<FacebookTaskWrapper>();
	}
	
	public void MyOnGUI()
	{
		Menu.me.DrawBlackBG();

		// Puts the origin at the screen center, raised by 10/1024 of the screen height, and scales
		// by height/768. The layout below is therefore in a 768-high reference space centered on
		// (0,0).
		guiMatrix = Matrix4x4.TRS(
			new Vector3(ScreenUtils.halfScreenWidth, 
			            ScreenUtils.halfScreenHeight - Screen.height * 10f / 1024f,
			            0 
			            ), 
		   Quaternion.identity, 
		   new Vector3(ScreenUtils.myRatio, ScreenUtils.myRatio, 1.0f));
		GUI.matrix = guiMatrix;
		
		// In that space the panel spans x from -400 to 400 and y from -290 to 290.
		GUI.Box(new Rect(-400, -290, 800, 580), string.Empty);

		GUI.skin = Menu.me.skinSettings;

		int sliderW = Menu.me.skinSettings.horizontalSlider.normal.background.width;
		int sliderH = Menu.me.skinSettings.horizontalSlider.normal.background.height;

		int halfSpace = 10;

		// There are seven rows with a pitch of sliderH+10. Starting three and a half rows up
		// centers the fourth row on y=0. For example, sliderH 30 gives a start of -135, and row
		// four begins at -15 and ends at 15.
		Rect rcSlider = new Rect(
			0, 
			-(sliderH+halfSpace)*3f - sliderH * 0.5f, 
			sliderW, sliderH);

		// Labels sit in a column to the left of the sliders, which start at x=0.
		Rect rcLabel = new Rect( -420, rcSlider.y, 380, sliderH );
		
		GUI.Label(rcLabel, "Background Music");
		settings.bgm = GUI.HorizontalSlider(rcSlider, settings.bgm, 0, 1);
		rcLabel.y += rcLabel.height + halfSpace;
		GUI.Label(rcLabel, "Sound Effect");
		rcSlider.y += rcSlider.height+halfSpace;
		settings.sfx = GUI.HorizontalSlider(rcSlider, settings.sfx, 0, 1);
		rcLabel.y += rcLabel.height + halfSpace;
		GUI.Label(rcLabel, "Camera View");
		rcSlider.y += rcSlider.height+halfSpace;
		settings.cameraView = GUI.HorizontalSlider(rcSlider, settings.cameraView, 0, 1);
		// While the slider is dragged its value can be fractional, so the closer view applies only
		// when the value is exactly 0.
		WrapUpValue(ref settings.cameraView);
		CameraController.CameraCloser = (settings.cameraView == (int)SETTING_CAMVIEW.CLOSER);
		rcLabel.y += rcLabel.height + halfSpace;
		GUI.Label(rcLabel, "Invite Friend");
		rcSlider.y += rcSlider.height+halfSpace;
		// This row holds a button instead of a slider, sized from the skin's button background.
		Texture2D texBttnBG = Menu.me.skinSettings.FindStyle("button").normal.background;
		if ( GUI.Button(new Rect(rcSlider.x, rcSlider.y, texBttnBG.width, texBttnBG.height), "Invite") )
		{
			Menu.me.ShowInviteFriend();
		}

		rcLabel.y += rcLabel.height + halfSpace;
		GUI.Label(rcLabel, "Theme");
		rcSlider.y += rcSlider.height+halfSpace;
		// The range is 0 to 3 and the int cast truncates. While dragging, 2.7 still applies theme
		// 2 until release rounds it to 3.
		settings.theme = GUI.HorizontalSlider(rcSlider, settings.theme, 0, 3);
		WrapUpValue(ref settings.theme);
		TileManager.ApplyTheme((THEME)(int)settings.theme, false);

		rcLabel.y += rcLabel.height+halfSpace;
		GUI.Label(rcLabel, "Acceleration");
		rcSlider.y += rcSlider.height+halfSpace;
		// The range is 0 to 4 for five steps. EngineMod receives both the position and the number
		// of steps.
		settings.accel = GUI.HorizontalSlider(rcSlider, settings.accel, 0, NUM_ACCEL_SLIDER_STEPS-1);
		WrapUpValue(ref settings.accel);
		EngineMod.SetExtraAccelBySliderValue(settings.accel, NUM_ACCEL_SLIDER_STEPS);
		rcLabel.y += rcLabel.height+halfSpace;
		GUI.Label(rcLabel, "Speed");
		rcSlider.y += rcSlider.height+halfSpace;
		settings.maxSpeed = GUI.HorizontalSlider(rcSlider, settings.maxSpeed, 0, NUM_MAX_SPEED_SLIDER_STEPS-1);
		WrapUpValue(ref settings.maxSpeed);
		EngineMod.SetExtraMaxSpeedBySliderValue(settings.maxSpeed, NUM_MAX_SPEED_SLIDER_STEPS);


		// Applied on every GUI pass so the volumes follow the sliders live.
		ApplySoundVolumeLevel();
	}

	/// <summary>
	/// Leaves the value free while the mouse button (in the editor) or any touch (on a device) is
	/// held. Once released, it rounds to the nearest whole number: 1.6 becomes 2, 1.4 becomes 1 and
	/// 0.5 becomes 1.
	/// </summary>
	void WrapUpValue(ref float val)
	{
		if (Application.isEditor)
		{
			if ( !Input.GetMouseButton(0) )
			{
				val = Mathf.Floor(val + 0.5f);
			}
		}
		else
		{
			if (Input.touchCount == 0)
			{
				val = Mathf.Floor(val + 0.5f);
			}
		}
	}
	void ApplySoundVolumeLevel()
	{
		Menu.me.soundBGMSource.volume = settings.bgm;
		Menu.me.soundFXSource.volume = settings.sfx;
	}

	/// <summary>
	/// Applies every stored value without drawing and copies them into previousSettings, so
	/// WasModified then returns false. bForceApplyTheme is passed straight to
	/// TileManager.ApplyTheme.
	/// </summary>
	public static void ApplySettings(bool bForceApplyTheme)
	{
		me.ApplySoundVolumeLevel();
		CameraController.CameraCloser = (settings.cameraView == (int)SETTING_CAMVIEW.CLOSER);
		TileManager.ApplyTheme((THEME)(int)settings.theme, bForceApplyTheme);
		previousSettings = settings;

		EngineMod.SetExtraAccelBySliderValue(settings.accel, NUM_ACCEL_SLIDER_STEPS);
		EngineMod.SetExtraMaxSpeedBySliderValue(settings.maxSpeed, NUM_MAX_SPEED_SLIDER_STEPS);
	}
}
