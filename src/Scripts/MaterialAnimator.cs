using UnityEngine;

public class MaterialAnimator : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		// sharedMaterial scrolls every renderer using this material, one unit per second.
		Vector2 texOffset = renderer.sharedMaterial.mainTextureOffset;
		texOffset.y += 1 * Time.deltaTime;
		renderer.sharedMaterial.mainTextureOffset = texOffset;
	}
}
