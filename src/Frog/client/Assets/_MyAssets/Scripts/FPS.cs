using UnityEngine;

public class FPS : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// Rate from this frame alone. A deltaTime of 0.02 shows 50.00.
		guiText.text = "FPS: " + (1.0f / Time.deltaTime).ToString ("F2");
	}
}
