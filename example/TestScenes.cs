// The scenes where the components made for testing run, each reachable by the component's name.
using UnityEngine;

static class TestScenes
{
	/// <summary>
	/// Each clip name pairs with the length at the same index, as Art.Anim reads them.
	/// </summary>
	static readonly string[] bikeClips = { "Idle", "Wheelie_begin", "Wheelie", "Wheelie_end", "HighChair", "Drift_L" };
	static readonly float[] bikeLengths = { 1f, 0.5f, 1f, 0.5f, 1f, 0.8f };
	static readonly string[] layerClips = { "idle", "Boost", "Boost_Idle", "Boost_To_Sit", "Stand", "Stand_Idle", "Stand_To_Sit", "Sweep", "Sweep_Idle", "Sweep_To_Sit" };
	static readonly float[] layerLengths = { 1f, 1.2f, 1f, 0.8f, 1f, 1f, 0.8f, 1f, 1f, 0.8f };

	public static void Register()
	{
		// AnimationTest's buttons play the clips, DebugAnimationList shows their time
		System.Action animations = () =>
		{
			GameObject model = Model(bikeClips, bikeLengths);
			model.AddComponent<AnimationTest>();
			model.AddComponent<DebugAnimationList>().skin = Art.Skin("debugSkin");
		};
		Host.AddLevel("AnimationTest", animations);
		Host.AddLevel("DebugAnimationList", animations);
		Host.AddLevel("AnimationLayerController", () => Model(layerClips, layerLengths).AddComponent<AnimationLayerController>());
		Host.AddLevel("MaterialOffsetAnimator", () =>
		{
			MaterialOffsetAnimator explosion = Quad("Explosion").AddComponent<MaterialOffsetAnimator>();
			// 4 columns by 2 rows give 8 cells, shown at 10 per second.
			explosion.numColumns = 4;
			explosion.numRows = 2;
			explosion.fps = 10;
		});
		Host.AddLevel("MaterialAnimator", () => Quad("Clouds").AddComponent<MaterialAnimator>());
		Host.AddLevel("DebugBoxColliderSize", () =>
		{
			// The box sits at (1, 0, 2) with a 2 by 1 by 4 collider, and its scale doubles the
			// height.
			GameObject box = Art.Box("Crate", null, new Vector3(1, 0, 2), new Vector3(2, 1, 4));
			box.transform.localScale = new Vector3(1, 2, 1);
			box.AddComponent<DebugBoxColliderSize>();
		});
		Host.AddLevel("CarIntersectTester", () =>
		{
			// A spans x -0.5 to 0.5 and B spans 0.3 to 1.3, so they overlap by 0.2. C spans 4.5 to
			// 5.5 and misses A.
			GameObject a = Art.Box("CarA", null, Vector3.zero, new Vector3(1, 1.5f, 2.5f));
			GameObject b = Art.Box("CarB", null, new Vector3(0.8f, 0, 0), new Vector3(1, 1.5f, 2.5f));
			GameObject c = Art.Box("CarC", null, new Vector3(5, 0, 0), new Vector3(1, 1.5f, 2.5f));
			a.AddComponent<CarIntersectTester>().otherCollider = b.collider;
			c.AddComponent<CarIntersectTester>().otherCollider = a.collider;
		});
		Host.AddLevel("FPS", () =>
		{
			GameObject fps = new GameObject("FPS");
			fps.AddComponent<GUIText>();
			fps.AddComponent<FPS>();
		});
		Host.AddLevel("CameraTransformModifier", () =>
		{
			GameObject target = Art.Go("Target", null, new Vector3(0, 0, 10));
			// The target stands 10 along z, turned 90 degrees about y.
			target.transform.rotation = Quaternion.Euler(0, 90, 0);
			GameObject camera = Art.Go("Camera", null, Vector3.zero);
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraTransformModifier>().target = target.transform;
		});
		Host.AddLevel("MyFacebook", () => new GameObject("Facebook").AddComponent<MyFacebook>());
		Host.AddLevel("ServerPosterTest", () => new GameObject("ServerPoster").AddComponent<ServerPosterTest>());
		Host.AddLevel("MyFacebookTester", () => new GameObject("FacebookTester").AddComponent<MyFacebookTester>());
	}

	static GameObject Model(string[] clips, float[] lengths)
	{
		GameObject model = Art.Go("Model", null, Vector3.zero);
		// No clip is marked to loop here.
		Art.Anim(model, clips, lengths);
		return model;
	}

	static GameObject Quad(string name)
	{
		GameObject quad = Art.Go(name, null, Vector3.zero);
		quad.AddComponent<MeshRenderer>().sharedMaterial = Art.Mat(name);
		return quad;
	}
}
