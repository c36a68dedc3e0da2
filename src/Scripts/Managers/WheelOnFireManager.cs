using UnityEngine;

/// <summary>
/// Adds no behaviour; both overrides only forward to PickupManager.
/// </summary>
public class WheelOnFireManager : PickupManager {
	
	// Use this for initialization
	public override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
	}
}
