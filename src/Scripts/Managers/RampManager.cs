using UnityEngine;

// The ramps of the stunt mode: placed, moved with the road and recycled as the other pickups.
// Riding onto one makes the MotorcycleController jump.
public class RampManager : PickupManager {
}
