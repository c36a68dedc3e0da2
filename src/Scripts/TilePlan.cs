using UnityEngine;

public class TilePlan : MonoBehaviour {
	public GameObject adsLeft;
	public GameObject adsRight;
	
	// Objects that will be disabled / enabled at the same time
	public GameObject[] hiddenObjects;
	
	// objects that will be showed randomly
	// to be more precise, only 20% of objects will be hidden
	public GameObject[] randomHiddenObjects;
	
	public GameObject[] rocks;
	public GameObject[] bushes;
	
	void OnEnable() {
		// Showing an ad resets the timer, so later tiles skip ads until the interval passes again.
		if (adsLeft != null && adsRight != null && AdsHandler.timeToShowAds) {
			AdsHandler.ResetTimer();
			
			// Range(0, 10) gives 0 to 9, so each side has a 50% chance.
			bool showLeft = Random.Range(0, 10) < 5;
			adsLeft.SetActiveRecursively(showLeft);
			adsRight.SetActiveRecursively(!showLeft);
			
			// This method never re-enables these objects.
			foreach(GameObject hiddenObject in hiddenObjects) {
				hiddenObject.SetActiveRecursively(false);
			}
		} else {
			if (adsLeft != null) {
				adsLeft.SetActiveRecursively(false);
			}
		
			if (adsRight != null) {
				adsRight.SetActiveRecursively(false);
			}
			
			foreach(GameObject randomHiddenObject in randomHiddenObjects) {
				// Only 0 and 1 of 0 to 9 pass, so about 20% are hidden.
				if (Random.Range(0, 10) < 2) {
					randomHiddenObject.SetActiveRecursively(false);
				} else {
					randomHiddenObject.SetActiveRecursively(true);
				}
			}
		}
		
		// performance
		if((1.0f/Time.deltaTime)<20f){
			// A 0.06 s last frame gives about 16.7 FPS, below 20, so scenery is hidden.
			HideAllRocks();
			HideAllBushes();
		}
		
	}
	
	void HideAllRocks(){
		for(int i=0; i<rocks.Length; i++){
			rocks[i].active = false;
		}
	}
	
	void HideAllBushes(){
		for(int i=0; i<bushes.Length; i++){
			bushes[i].active = false;
		}
	}
}
