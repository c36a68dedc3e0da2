using UnityEngine;

public class CarIntersectTester : MonoBehaviour {
	public Collider otherCollider;

	// Use this for initialization
	void Start () {
	
		//.Bounds.Intersects: Does another bounding box intersect with this bounding box?
		
		if (otherCollider != null) {
			Debug.Log ("This is " + gameObject.name);
			Debug.Log ("\tcollider.bounds " + collider.bounds);
			Debug.Log ("\totherCollider.bounds " + otherCollider.bounds);
			// A hit is logged as an error and a miss as a warning, so the two results show at
			// different levels.
			if (collider.bounds.Intersects (otherCollider.bounds)) {
				Debug.LogError ("\tINTERSECT");
			} else {
				Debug.LogWarning ("\tNOT INTERSECT");
			}
		}
		
		// Repeats the test with this object's x scale divided out of both boxes. Extents of 2 at
		// scale 2 become 1.
		if (otherCollider != null) {
			//incorrect intersection problems fixed with this scale
			Bounds myBounds = new Bounds (collider.bounds.center, collider.bounds.extents / transform.localScale.x);
			Bounds otherBounds = new Bounds (otherCollider.bounds.center, otherCollider.bounds.extents / transform.localScale.x);
			
			Debug.Log ("\t---- myBounds " + myBounds);
			Debug.Log ("\t---- otherBounds " + otherBounds);
			if (myBounds.Intersects (otherBounds)) {
				Debug.LogError ("\t---- intersect");
			} else {
				Debug.LogWarning ("\t---- not intersect");
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
