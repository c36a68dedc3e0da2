using UnityEngine;

public class AdsHandler : MonoBehaviour {
	private const float ADS_INTERVAL = 8.0f;
	
	// is it time to switch to next ad banner?
	// updated by tile plan as it loops the map
	public static bool timeToShowAds = true;
	
	// for updating ads banner status
	private static AdsHandler me;
	
	float timeAcc;
	
	void Awake(){
		// Only the first instance is kept; ResetTimer does nothing while no instance exists.
		if(me==null){
			me = this;
		}
	}
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		timeAcc += Time.deltaTime;
		// timeAcc keeps growing until ResetTimer, so once the interval passes the flag stays true.
		if(timeAcc>=ADS_INTERVAL){
			timeToShowAds = true;
		}
	}
	
	// reset timer, and set status of time to show ad as false
	public static void ResetTimer(){
		if(me!=null){
			me.timeAcc = 0.0f;
			timeToShowAds=false;
		}
	}
}
