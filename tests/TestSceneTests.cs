// The components made for the project's test scenes, each in its scene of the example.
using Xunit;

public class TestSceneTests
{
	[Fact]
	public void AnimationTestPlaysTheClipItsButtonNamesAndTheListShowsItsTime()
	{
		// The second argument names the test scene the example runs in.
		Run r = Run.Example("click Wheelie\nwait 0.5\nshow\n", "AnimationTest");
		Assert.Contains("button: Wheelie_begin", r.Last);
		// The clip list shows each clip's name twice and then its time as current / length.
		Assert.Contains("label: Wheelie\nlabel: Wheelie\nlabel: 0.52 / 1.00", r.Last);
		Assert.Contains("label: Idle\nlabel: Idle\nlabel: 0.00 / 1.00", r.Last);
	}

	[Fact]
	public void AnimationLayerControllerPlaysTheBoostThenItsIdleLayer()
	{
		Run r = Run.Example("key 1\nwait 0.5\nshow\nwait 0.7\nshow\n", "AnimationLayerController");
		// One screen shows both the boost layer and its idle layer, each with time, length and the
		// value after the bar.
		Assert.Contains("label: Boost: 0.54/1.20 | 1", r.Screens[0]);
		Assert.Contains("label: Boost_Idle: 0.00/1.00 | 1", r.Screens[0]);
		Assert.Contains("label: Boost_Idle: 0.34/1.00 | 1", r.Screens[1]);
	}

	[Fact]
	public void MaterialAnimatorsMoveTheTextureOffset()
	{
		Run sheet = Run.Example("wait 0.32\n", "MaterialOffsetAnimator");
		// The sheet reports each frame's offset in the log as it moves through the frames.
		Assert.Contains("Frame 4: (0.00, 0.50)", sheet.Err);
		Assert.Equal(0.5f, (float)sheet.Component("Explosion", "Renderer").sharedMaterial.mainTextureOffset.x);
		Assert.Equal("(0.25, 0.50)", sheet.Component("Explosion", "Renderer").sharedMaterial.mainTextureScale.ToString("F2"));	// one frame of the 4 x 2 sheet
		// After a single frame the offset is already (0.75, 0.50).
		Assert.Equal("(0.75, 0.50)", Run.Example("frames 1\n", "MaterialOffsetAnimator").Component("Explosion", "Renderer").sharedMaterial.mainTextureOffset.ToString("F2"));
		Run clouds = Run.Example("frames 25\n", "MaterialAnimator");
		// The last argument makes Assert.Equal compare the floats rounded to 3 decimal places.
		Assert.Equal(0.5f, (float)clouds.Component("Clouds", "Renderer").sharedMaterial.mainTextureOffset.y, 3);
	}

	[Fact]
	public void CollidersReportTheirBoundsAndIntersections()
	{
		Run size = Run.Example("frames 1\n", "DebugBoxColliderSize");
		// Replace removes carriage returns so the expected text matches on any line ending; the
		// extents (1, 1, 2) are half of max minus min, (2, 2, 4).
		Assert.Contains("Extents: (1.00, 1.00, 2.00)\nmin: (0.00, 0.00, 0.00)\nmax: (2.00, 2.00, 4.00)", size.Err.Replace("\r", ""));
		Run cars = Run.Example("frames 1\n", "CarIntersectTester");
		Assert.Contains("This is CarA", cars.Err);
		// The intersecting result is logged at error level and the other at warning level, as
		// their prefixes in Err show.
		Assert.Contains("Error: \tINTERSECT", cars.Err);
		Assert.Contains("Warning: \tNOT INTERSECT", cars.Err);
	}

	[Fact]
	public void FpsShowsTheFrameRateAndTheCameraModifierFollowsItsTarget()
	{
		Assert.Contains("guitext: FPS: 50.00", Run.Example("frames 2\nshow\n", "FPS").Last);
		// The example returns dynamic objects, so position is bound at run time and formatted with
		// two decimals by ToString("F2").
		dynamic position = Run.Example("frames 2\n", "CameraTransformModifier").Find("Camera").transform.position;
		Assert.Equal("(-3.04, 0.78, 10.00)", position.ToString("F2"));
	}
}
