/*
 * Drives one rival rider that moves along the road relative to the player's bike, weaves between
 * lanes to dodge ramps, cars or a boosting player, leans into its turns and shows a name label
 * above itself. Update ramps the speed toward a target, advances the rider, runs a four-state
 * speed machine and calls TryToAvoidCarsAndRampsAndPlayer each frame. That method re-marks
 * waypoints as good or not, then picks a new lane x from a weighted list. Spawn and Remove switch
 * the object on and off and reset the shared state. OnGUI draws the name at the screen position
 * that Update stored.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One lane the rider can steer to; only the x of its transform is read.
/// </summary>
[System.Serializable]
public class WaypointProp
{
  public Transform transform;
  /// <summary>
  /// Scratch flag that ResetWaypoints sets and WhichWaypointsAreNotGood clears on each avoidance
  /// pass.
  /// </summary>
  [HideInInspector]
  public bool good;
  /// <summary>
  /// Number of copies added to the pick list, so a lane with weight 3 is three times as likely as
  /// one with weight 1; a weight of 0 is never picked by GetGoodWaypoints.
  /// </summary>
  public int weight = 1;
}

public class NPCController : MonoBehaviour
{
  private const float INITIAL_SPEED = 5f;
  private const float INTERVAL_DRIVE_INFRONT_STATE = 5f;
  private const float RANINT_DRIVE_INFRONT_STATE = 8f;
  /// <summary>
  /// Obstacles are considered only when their z minus the rider's z lies strictly between these two
  /// bounds.
  /// </summary>
  private const float MIN_CALC_Z = -2f;
  private const float MAX_CALC_Z = 15f;
  /// <summary>
  /// Half-width, in world x, within which an obstacle blocks a lane or the rider's path.
  /// </summary>
  private const float TOLERANCE = 0.48f;
  private const float MAX_LEAN_ANGLE = 20f;
  /// <summary>
  /// Dead zone around targetX inside which the rider straightens up instead of leaning.
  /// </summary>
  private const float DIST_X_TOL = 0.25f;

  private const int BOX_WIDTH = 800;
  private const int BOX_HEIGHT = 160;
  private const float EXTRA_RATIO = 0.5f;

  private enum ENPCState {INITIAL = 0, DRIVE_INFRONT_WITH_PLAYER, DRIVE_VERY_FAST, DRIVE_VERY_SLOW};

  public  GUISkin          mySkin;
  public  AchievementManager am;
  public  MotorcycleController mc;
  public  AnimationController myAnimController;
  public  RampManager      rampManager;
  public  CarManager       carManager;
  public  Transform[]      spawnPoints;
  public  WaypointProp[]     wayPoints;
  private Transform        myTransform;
  public  Transform        leaningTransform;
  public  Transform        nameBoxTransform;
  private float            speed;
  private float            targetX;
  private float            currVelo;
  private float            targetSpeed;
  private float            timeAccDriveInfrontState;
  private float            maxTimeDriveInfrontState;
  private ENPCState        state;

  private string           npcName = string.Empty;

  private string           debug_text = string.Empty;

  void Awake()
  {
    myTransform = transform;

    // Checks every weight once at startup and logs each one that could never be chosen.
    for(int i = 0; i < wayPoints.Length; ++i)
    {
      if(wayPoints[i].weight <= 0)
      {
        Debug.LogError("ERROR: wayPoints["+i+"].weight is " + wayPoints[i].weight + ".\n" +
                          "Weight needs to be at least 1, so that it has some chances of being chosen when 'GetGoodWaypoints' is called.");
      }
    }
  }

  void Update()
  {
    if(Game.IsPlaying() && !Game.IsPaused())
    {
      // Speed moves toward targetSpeed by one unit per second, each second, and is clamped so it
      // never overshoots.
      if(speed != targetSpeed)
      {
        if(speed < targetSpeed)
        {
          speed += Time.deltaTime;
          if(speed >= targetSpeed)
          {
            speed = targetSpeed;
          }
        }
        else
        {
          speed -= Time.deltaTime;
          if(speed <= targetSpeed)
          {
            speed = targetSpeed;
          }
        }
      }

      // Moves the rider by its speed relative to the player's current speed, so it falls back when
      // slower; at speed 12 against 10 it gains 2 units per second.
      myTransform.position += Vector3.forward * (speed - mc.currentSpeed) * Time.deltaTime;

      screenPos = Camera.main.WorldToScreenPoint(nameBoxTransform.position);
      // Screen space has y growing upward and GUI space downward, so y is flipped for OnGUI.
      screenPos.y = Screen.height - screenPos.y;

      switch(state)
      {
        case ENPCState.INITIAL:
          // Once the rider is within 8 units in z it starts riding alongside at the player's max
          // speed for 5 to just under 13 seconds.
          if(myTransform.position.z < RANINT_DRIVE_INFRONT_STATE)
          {
            state = ENPCState.DRIVE_INFRONT_WITH_PLAYER;
            targetSpeed = mc.maxSpeed;
            maxTimeDriveInfrontState = INTERVAL_DRIVE_INFRONT_STATE + Random.Range(0f, RANINT_DRIVE_INFRONT_STATE);
            timeAccDriveInfrontState = 0f;
          }
          else
          if(targetSpeed >= mc.maxSpeed)
          {
            // While still far ahead, the target is held 2 below the player's max so the player can
            // catch up.
            targetSpeed = Mathf.Max(mc.maxSpeed - 2f, 0f);
          }

          TryToAvoidCarsAndRampsAndPlayer();
          break;
        case ENPCState.DRIVE_INFRONT_WITH_PLAYER:
          TryToAvoidCarsAndRampsAndPlayer();
          timeAccDriveInfrontState += Time.deltaTime;
          if(timeAccDriveInfrontState > maxTimeDriveInfrontState)
          {
            // Random.Range with ints excludes the upper bound, so this is a 2-in-4 chance of the
            // fast branch. The fast and slow states have no way out and last until the rider is
            // removed.
            if(Random.Range(0, 4) < 2)
            {
              state = ENPCState.DRIVE_VERY_FAST;
              targetSpeed = mc.CalculateMaxSpeed() + 2f;
              myAnimController.DoStuntAction(STUNT.BOOST);
            }
            else
            {
              state = ENPCState.DRIVE_VERY_SLOW;
              targetSpeed = Mathf.Max(mc.CalculateMaxSpeed() - 3f, 0f);
              if(Random.Range(0, 4) < 2)
              {
                myAnimController.DoStuntAction(STUNT.HIGHCHAIR);
              }
              else
              {
                // The slow branch picks highchair half the time, and wheelie or ramp a quarter of
                // the time each.
                myAnimController.DoStuntAction((Random.Range(0, 2) < 1) ? STUNT.WHEELIE : STUNT.RAMP);
              }
            }
          }
          break;
        case ENPCState.DRIVE_VERY_FAST:
          TryToAvoidCarsAndRampsAndPlayer();
          break;
        case ENPCState.DRIVE_VERY_SLOW:
          TryToAvoidCarsAndRampsAndPlayer();
          break;
      }

      // The rider is removed once it is behind the camera or more than 3 units past the far clip
      // plane.
      if(myTransform.position.z < Camera.main.transform.position.z)
      {
        Remove();
      }
      else
      if(myTransform.position.z > Camera.main.transform.position.z + Camera.main.far + 3f)
      {
        Remove();
      }
    }
  }

  void TryToAvoidCarsAndRampsAndPlayer()
  {
    if(targetX != myTransform.position.x)
    {
      Vector3 vPosition = myTransform.position;
      // Smooth-damps x toward the chosen lane over about one second; currVelo carries the damping
      // velocity between frames.
      vPosition.x = Mathf.SmoothDamp(vPosition.x, targetX, ref currVelo, 1f);
      myTransform.position = vPosition;
    }

    //Leaning adjustment
    float LEANING_SPEED = Mathf.Min(Mathf.Max((myTransform.position.x - targetX) * 200f, 25f), 90f);
    // eulerAngles gives z in 0 to 360, so values above 180 are mapped to negatives to make the ±20
    // clamps work; 350 becomes -10.
    Vector3 leaningEuler = leaningTransform.rotation.eulerAngles;
    if(leaningEuler.z > 180)
    {
      leaningEuler.z = -(360 - leaningEuler.z);
    }

    // Left of the target the lean goes negative, right of it positive, capped at 20 degrees. The
    // rate is the x offset times 200, clamped to 25 to 90 degrees a second: an offset of 0.3 gives
    // 60, and any negative offset gives 25.
    if(myTransform.position.x < targetX - DIST_X_TOL)
    {
      debug_text = "my.x ("+myTransform.position.x.ToString("F1")+") < targetX ("+targetX.ToString("F1")+")";
      leaningEuler.z -= LEANING_SPEED * Time.deltaTime;

      if(leaningEuler.z < -MAX_LEAN_ANGLE)
      {
        leaningEuler.z = -MAX_LEAN_ANGLE;
      }
    }
    else
    if(myTransform.position.x > targetX + DIST_X_TOL)
    {
      debug_text = "my.x ("+myTransform.position.x.ToString("F1")+") > targetX ("+targetX.ToString("F1")+")";
      leaningEuler.z += LEANING_SPEED * Time.deltaTime;

      if(leaningEuler.z > MAX_LEAN_ANGLE)
      {
        leaningEuler.z = MAX_LEAN_ANGLE;
      }
    }
    else
    {
      // Inside the dead zone the lean returns to zero at 90 degrees a second without overshooting.
      debug_text = "|my.x| > |target.x| - DIST_X_TOL";
      if(leaningEuler.z < 0f)
      {
        leaningEuler.z += 90f * Time.deltaTime;
        if(leaningEuler.z >= 0f)
        {
          leaningEuler.z = 0f;
        }
      }
      else
      if(leaningEuler.z > 0f)
      {
        leaningEuler.z -= 90f * Time.deltaTime;
        if(leaningEuler.z <= 0f)
        {
          leaningEuler.z = 0f;
        }
      }
    }
    leaningTransform.rotation = Quaternion.Euler(leaningEuler);

    ResetWaypoints();

    bool bNeither = false, bSomethingInFront = false;
    // While still moving toward a lane, the checks are made against that lane rather than the
    // current x.
    float myX = (Mathf.Abs(myTransform.position.x - targetX) > 0.01f) ? targetX : myTransform.position.x;

    ArrayList listOfThingsToAvoid = new ArrayList();

    float minZ, maxZ;
    // While the player boosts, only the player's bike counts, and only while it is up to 8 units
    // behind the rider. Otherwise every ramp and car counts from 2 behind to 15 ahead.
    if(mc.IsBoosting())
    {
      minZ = -8;
      maxZ = 0;
      listOfThingsToAvoid.Add(mc.transform);
    }
    else
    {
      minZ = MIN_CALC_Z; maxZ = MAX_CALC_Z;

      foreach(Transform me in rampManager.instances)
      {
        if(me == null) continue;
        listOfThingsToAvoid.Add(me);
      }

      foreach(CarProp c in carManager.carSeries)
      {
        if(c == null) continue;
        if(c.transform == null) continue;

        listOfThingsToAvoid.Add(c.transform);
      }
    }

    foreach(Transform tr in listOfThingsToAvoid)
    {
      if(tr == null) continue;

      float relZ = tr.position.z - myTransform.position.z;
      if(relZ > minZ && relZ < maxZ)
      {
        bSomethingInFront = true;

        // An obstacle in the window on the rider's path blocks every lane within TOLERANCE of it.
        // Obstacles in the window but off the path only keep the rider from wandering.
        if(Mathf.Abs(tr.position.x - myX) < TOLERANCE)
        {
          WhichWaypointsAreNotGood(tr.position.x);

          bNeither = true;
        }
      }
    }

    listOfThingsToAvoid.Clear();
    listOfThingsToAvoid = null;

    if(bNeither)
    {
      ArrayList goodWpList;
      GetGoodWaypoints(out goodWpList);

      // If every lane is blocked, targetX keeps its current value.
      if(goodWpList.Count == 0)
      {
        Debug.LogError("No waypoint is good!!!!!!!!");
        return;
      }

      // goodWpList repeats each lane by its weight, so a uniform index gives a weighted choice.
      int rand = Random.Range(0, goodWpList.Count);
      targetX = (goodWpList[rand] as WaypointProp).transform.position.x;
    }
    else
    {
      if(!bSomethingInFront && !mc.IsBoosting())
      {
        // With nothing nearby and the last lane reached, the rider drifts to a random lane,
        // ignoring weights.
        if(Mathf.Abs(targetX - myTransform.position.x) <= 0.01f)
        {
          targetX = wayPoints[Random.Range(0, wayPoints.Length)].transform.position.x;
        }
      }
    }
  }

  void ResetWaypoints()
  {
    for(int i = 0; i < wayPoints.Length; ++i)
    {
      wayPoints[i].good = true;
    }
  }

  void WhichWaypointsAreNotGood(float my_x)
  {
    for(int i = 0; i < wayPoints.Length; ++i)
    {
      if(wayPoints[i].good)
      {
        if(Mathf.Abs(my_x - wayPoints[i].transform.position.x) < TOLERANCE)
        {
          wayPoints[i].good = false;
        }
      }
    }
  }

  void GetGoodWaypoints(out ArrayList list)
  {
    list = new ArrayList();

    for(int i = 0; i < wayPoints.Length; ++i)
    {
      if(wayPoints[i].good)
      {
        for(int j = 0; j < wayPoints[i].weight; ++j)
        {
          list.Add(wayPoints[i]);
        }
      }
    }
  }

  /// <summary>
  /// Returns false if the rider is already active, so callers can try to spawn again. Otherwise it
  /// places the rider at a random spawn point and resets speed, state and animation.
  /// </summary>
  public bool Spawn()
  {
    if(gameObject.active)
    { return false; }
    gameObject.SetActiveRecursively(true);
    this.enabled = true;

    int rand = Random.Range(0, spawnPoints.Length);
    myTransform.position = spawnPoints[rand].position;

    // Setting targetX to the spawn x stops any sideways drift until the avoidance logic picks a
    // lane.
    targetX             = myTransform.position.x;

    speed               = targetSpeed = Mathf.Max(mc.CalculateMaxSpeed() - 3f, 0f);
    timeAccDriveInfrontState = 0f;
    state = ENPCState.INITIAL;
    myAnimController.ResetGame();

    if(am.someFriends != null && am.someFriends.Length > 0)
    {
      // Outside the editor, with no friends listed, npcName keeps the name it already had.
      npcName = am.someFriends[Random.Range(0, am.someFriends.Length)].name;
    }
    else
    {
      if(Application.isEditor)
      {
        npcName = "npc npc";
      }
    }

    if(npcName.Length > 20)
    {
      // Longer names are cut to 17 characters plus "...", 20 in total.
      npcName = npcName.Substring(0, 20-3)+"...";
    }

    return true;
  }

  /// <summary>
  /// Does nothing if already inactive, so Update, OnTimeOver and other callers may call it more
  /// than once.
  /// </summary>
  public void Remove()
  {
    if(!gameObject.active)
    { return; }
    gameObject.SetActiveRecursively(false);
    this.enabled = false;
  }

  void OnTriggerEnter(Collider other)
  {
  }

  public void OnTimeOver()
  {
    Remove();
  }


  Vector2 screenPos;

  void OnGUI()
  {
  // The label is skipped when z is above 20 or behind the camera.
  if(myTransform.position.z > MAX_LEAN_ANGLE
    || myTransform.position.z < Camera.main.transform.position.z) //hide points label when not seeing the object
    {
      return;
    }

  float extra_ratio = ScreenUtils.myRatio * EXTRA_RATIO;

    GUI.skin = mySkin;
    // The GUI is scaled by half of ScreenUtils.myRatio. Dividing screenPos by the same factor
    // keeps the label at the rider: at a ratio of 1, a point (400, 300) becomes (800, 600) in the
    // scaled space.
    GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(extra_ratio, extra_ratio, 1f));

  Vector2 screenPosRelativeToCenter = screenPos / extra_ratio;

    // The 800-wide box is centered horizontally on the anchor, with its top at the anchor.
    GUILayout.BeginArea(new Rect((screenPosRelativeToCenter.x - BOX_WIDTH/2), screenPosRelativeToCenter.y, BOX_WIDTH, BOX_HEIGHT));
      GUILayout.Label(npcName, "TextMiddleCenterOrange");
    GUILayout.EndArea();
  }
}
