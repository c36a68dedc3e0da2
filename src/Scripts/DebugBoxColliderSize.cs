/*
 * Logs the collider's bounds extents and its minimum and maximum corners to two decimals once at
 * startup; Update does nothing.
 */
using UnityEngine;

public class DebugBoxColliderSize : MonoBehaviour
{
	void Start ()
	{
		Debug.Log( "Extents: " + gameObject.collider.bounds.extents.ToString( "F2" ) );
		Debug.Log( "min: " + gameObject.collider.bounds.min.ToString( "F2" ) );
		Debug.Log( "max: " + gameObject.collider.bounds.max.ToString( "F2" ) );
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
