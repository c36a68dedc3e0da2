using UnityEngine;

// handles the billboard ads on the left and right
// We need this because the orders of ads on both sides
// are random, so we use a static field to store the state

// ads logic: it only (randomly) shows one ad at one time, instead of 2

public class AdsBillboardHandler: MonoBehaviour {
	private const float SHOW_ADS_INTERVAL = 5.0f;

	public GameObject adsLeft;
	public GameObject adsRight;

	/// <summary>
	/// Static so that every handler, in every level, shares one interval.
	/// </summary>
	public static float lastShown = 0;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	void OnEnable() {
		adsLeft.SetActiveRecursively(false);
		adsRight.SetActiveRecursively(false);

		Show();
	}

	public void Show() {
		// timeSinceLevelLoad restarts at each level load, so the first ad of a level waits
		// SHOW_ADS_INTERVAL from its start.
		if (Time.timeSinceLevelLoad < lastShown) {	// shown in a level before this one
			lastShown = 0;
		}
		// At most one ad per 5 seconds across all handlers; otherwise both stay hidden, as
		// OnEnable left them.
		if (Time.timeSinceLevelLoad - lastShown >= SHOW_ADS_INTERVAL) {
			lastShown = Time.timeSinceLevelLoad;

			if (Random.Range(0, 2) == 0) {
				adsLeft.SetActiveRecursively(true);
				adsRight.SetActiveRecursively(false);
			} else {
				adsLeft.SetActiveRecursively(false);
				adsRight.SetActiveRecursively(true);
			}
		}
	}
}
