/*
 * Spawns the track hazards, pickups and NPCs each frame while a game is playing. Awake must first
 * fetch the sibling spawn managers from the same object, and Start then calls ResetGame. Per-kind
 * timers advance together. The oil timer sets the beat: only on frames where it reaches its
 * interval does any other spawning happen, and after a successful oil spawn each beat spawns
 * either cars plus a lane of coins or wheel-on-fire pickups, or a coin pattern when the coin timer
 * is due or the bike is boosting.
 */
using UnityEngine;

public class SpawnManager : MonoBehaviour {
	const float SPAWN_OIL_INTERVAL				= 5.0f;
	const float SPAWN_COIN_INTERVAL				= 20.0f;
	const float SPAWN_RAMP_INTERVAL				= 0.75f;
	const float SPAWN_WHEEL_ON_FIRE_INTERVAL		= 25.0f;
	const float SPAWN_WHEEL_ON_FIRE_RANDINTERVAL	= 2.0f;
	const float SPAWN_NPC_INTERVAL				= 20.0f;
	const int COIN_STRAIGHT_MIDDLE				= 0;
	const int COIN_STRAIGHT_LEFT				= 1;
	const int COIN_STRAIGHT_RIGHT				= 2;
	const int COIN_4DRIFT_MIDDLE				= 7;
	const int COIN_4DRIFT_LEFT					= 8;
	const int COIN_4DRIFT_RIGHT					= 9;
	
	CarManager carManager;
	OilManager oilManager;
	CoinManager coinManager;
	WheelOnFireManager wheelOnFireManager;
	RampManager rampManager;
	CoinOnRampManager coinOnRampManager;
	
	public NPCController npcController;
	public MotorcycleController mc;
	
	float timeAcc;
	float timeAccCoin;
	float timeAccRamp;
	float timeAccWheelOnFire;
	float timeAccNPC;
			
	void Awake(){
		carManager = GetComponent<CarManager>();
		oilManager = GetComponent<OilManager>();
		coinManager = GetComponent<CoinManager>();
		wheelOnFireManager = GetComponent<WheelOnFireManager>();
		rampManager = GetComponent<RampManager>();
		coinOnRampManager = GetComponent<CoinOnRampManager>();
	}
	
	// Use this for initialization
	void Start () {
		ResetGame();
	}

	public void ResetGame(){
		oilManager.ResetGame();
		coinManager.ResetGame();
		carManager.ResetGame();
		wheelOnFireManager.ResetGame();
		rampManager.ResetGame();
		
		timeAcc = 0.0f;
		timeAccCoin = 0.0f;
		timeAccRamp = 0.0f;
		// Starting this timer at 23 s lets the first wheel-on-fire become eligible after about 2 s
		// of play; the NPC timer below starts at 16 s, so the first NPC is eligible after about 4
		// s.
		timeAccWheelOnFire = SPAWN_WHEEL_ON_FIRE_INTERVAL -2.0f;
		timeAccNPC =  SPAWN_NPC_INTERVAL - 4.0f;
	}
	
	// Update is called once per frame
	void Update () {
		// Returning early also freezes every timer, so time spent outside play never counts
		// towards a spawn.
		if(!Game.IsPlaying()) {
			return;	
		}
		
		timeAcc += Time.deltaTime;
		timeAccCoin += Time.deltaTime;
		timeAccRamp += Time.deltaTime;
		timeAccWheelOnFire += Time.deltaTime;
		timeAccNPC += Time.deltaTime;
		
		if(timeAcc >= SPAWN_OIL_INTERVAL) {
			// Places the oil back by the distance travelled since the beat was due; for example,
			// timeAcc 5.1 at speed 20 gives z = -2.
			Vector3 offset = new Vector3(0.0f, 0.0f, -(timeAcc - SPAWN_OIL_INTERVAL) * MotorcycleController.me.currentSpeed);
			GameObject oilSpawnPoint = oilManager.Spawn(offset);  // Use negative offset cus' there are gonna be offset' from delta Time
			
			if(oilSpawnPoint != null) {
				// Keeps only the overshoot, so 5.1 becomes 0.1 and 11 becomes 1.
				while(timeAcc > SPAWN_OIL_INTERVAL) {
					timeAcc -= SPAWN_OIL_INTERVAL;
				}
				
				// When the coin timer is due, this beat spawns a coin pattern in the else branch
				// instead of cars.
				bool noRamp = true;
				if(timeAccCoin >= SPAWN_COIN_INTERVAL) {
					timeAccCoin = 0.0f;
					noRamp = false;
				}
				
				
				if(noRamp && !MotorcycleController.me.IsBoosting()) {
					carManager.Spawn();
					//Spawn mid-way cars randomly after 500 meters
					if(Random.Range(0, 10) < 7 || Game.Distance > 500.0f) {
						if(Game.stuntMode) {
							if(GlobalSettings.stuntsUnlocked.IsEnabled(GlobalSettings.STUNT_JUMPER) && timeAccRamp >= SPAWN_RAMP_INTERVAL) {
								timeAccRamp = 0.0f;
								Vector3 offsetRamp = Vector3.forward * 5;
								rampManager.Spawn(offsetRamp, -1, oilManager.LastSpawnedSpawnPoint);
								coinOnRampManager.Spawn(offsetRamp, -1, oilManager.LastSpawnedSpawnPoint);
							} else {
								carManager.Spawn();
							}
						} else {
							carManager.Spawn();
						}
					}
					
					// -1 means no lane is free, so no coins are placed.
					int unusedSpawnPointId = carManager.GetUnusedSpawnPointId();
					if(unusedSpawnPointId != -1) {
						int coinStraightPosId = -1;
						// Lanes 0, 1 and 2 map to the left, middle and right patterns; with drift
						// unlocked, 1 in 3 gets the straight line and 2 in 3 the drift line.
						if(GlobalSettings.stuntsUnlocked.IsEnabled(GlobalSettings.STUNT_DRIFT)) {
							switch (unusedSpawnPointId) {
							case 0:
								coinStraightPosId = Random.Range(0, 3) < 1 ? COIN_STRAIGHT_LEFT : COIN_4DRIFT_LEFT;
								break;
							case 1:
								coinStraightPosId = Random.Range(0, 3) < 1 ? COIN_STRAIGHT_MIDDLE : COIN_4DRIFT_MIDDLE;
								break;
							case 2:
								coinStraightPosId = Random.Range(0, 3) < 1 ? COIN_STRAIGHT_RIGHT : COIN_4DRIFT_RIGHT;
								break;
							default:
								break;
							}
						} else {
							switch (unusedSpawnPointId) {
							case 0:
								coinStraightPosId = COIN_STRAIGHT_LEFT;
								break;
							case 1:
								coinStraightPosId = COIN_STRAIGHT_MIDDLE;
								break;
							case 2:
								coinStraightPosId = COIN_STRAIGHT_RIGHT;
								break;
							default:
								break;
							}
						}
						
						if(coinStraightPosId != -1) {
							// Speed 20 gives z = 25 + 20 × 0.75 = 40.
							Vector3 coinWOFHorizOffset = new Vector3(0.0f, 0.0f, SPAWN_WHEEL_ON_FIRE_INTERVAL + (mc.currentSpeed * SPAWN_RAMP_INTERVAL));
							if(!Game.stuntMode) {
								coinManager.Spawn(coinWOFHorizOffset, coinStraightPosId);
							} else {
								if(GlobalSettings.stuntsUnlocked.IsEnabled(GlobalSettings.STUNT_WHEELIE) && timeAccWheelOnFire >= SPAWN_WHEEL_ON_FIRE_INTERVAL) {
									// A random start in [-2, 2) makes the next wheel-on-fire come
									// 23 to 27 s later.
									timeAccWheelOnFire = Random.Range(-SPAWN_WHEEL_ON_FIRE_RANDINTERVAL, SPAWN_WHEEL_ON_FIRE_RANDINTERVAL);
									wheelOnFireManager.Spawn(coinWOFHorizOffset, coinStraightPosId);
								} else {
									coinManager.Spawn(coinWOFHorizOffset, coinStraightPosId);
								}
							}
						}
					} 
					
				}else{
					int coinRampPosId = -1;
					if(GlobalSettings.stuntsUnlocked.IsEnabled(GlobalSettings.STUNT_DRIFT)) {
						if(Random.Range(0, 3) < 1) {	
							coinRampPosId = -1;	//draw no coins
						} else {
							// Gives 7, 8 or 9.
							coinRampPosId = COIN_4DRIFT_MIDDLE + Random.Range(0, COIN_4DRIFT_RIGHT - COIN_4DRIFT_MIDDLE + 1);	//coins in the middle, left or right
						}
					} else {
						// The int Range excludes its max, so this gives ids 0 to 5.
						coinRampPosId = Random.Range(0, COIN_4DRIFT_MIDDLE - 1);
					}
					
					coinManager.Spawn(new Vector3(0.0f, 0.0f, SPAWN_COIN_INTERVAL * 0.75f), coinRampPosId);
				}
			}
			
			// Spawn NPC
			if(timeAccNPC >= SPAWN_NPC_INTERVAL && npcController.Spawn()){
				timeAccNPC = 0.0f;
			}
		}
	}
}
