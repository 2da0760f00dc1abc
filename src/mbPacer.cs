/*
 * Drives the pacer that leads the race and lays down the road behind it. Each physics step it
 * advances along a ribbon provider, steers sideways away from a road segment it finds ahead, and
 * records the new pose as a road spawn that is broadcast through Main.mRoad. Start caches
 * components, builds the hidden finish line and calls Reset, which sets up the style, the ribbon
 * providers and the start pose that FixedUpdate relies on. The pacer dies when a car enters its
 * trigger or when it strikes road before the track front, and then it drops the finish line. Its
 * target speed combines the leader's eased speed, the pacing adjustment set by AdjustSpeed and a
 * decaying boost that cookie pickups raise.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;

public class mbPacer : MonoBehaviour {
    /// <summary>
    /// Never reassigned in this class, so the server-only early returns in Start, Update and
    /// CheckRoadCollision let execution through.
    /// </summary>
    bool isServer = true;

    /// <summary>
    /// Shared ribbon providers: gStartingStrip drives the pacer right after Reset, and gLooper
    /// takes over in FixedUpdate once the race is under way and the cars are unfrozen.
    /// </summary>
    static Straightway gStartingStrip = new Straightway();
    static Wanderer gLooper = new Wanderer();
    static Collider[] sphereHits = new Collider[1];
    
    // pacer types
    public const int kPandaIdx = 0;
    public const int kTigerIdx = 1;
    /// <summary>
    /// Set by SetPacerType and forced to panda in Start. Reset builds cPanda for 0 and cTiger for
    /// any other value, while SetupPacer shows the part set for 0, 1 or 2.
    /// </summary>
    public int pacerType;
    /// <summary>
    /// Three looks in all: panda, tiger and the halloween parts, which SetupPacer selects with the
    /// literal 2.
    /// </summary>
    public const int kNumPacerTypes = 3;
    public const int kNullPacerType = -1;

    // pre-race rollout duration
    public const float kPreStartRoadRolloutDuration = 2f;

    /// <summary>
    /// Part sets that SetupPacer switches on and off so only the current pacer type is visible.
    /// </summary>
    public List<GameObject> pandaParts = new List<GameObject>();
    public List<GameObject> tigerParts = new List<GameObject>();
    public List<GameObject> halloweenParts = new List<GameObject>();

    /// <summary>
    /// Drag applied by Die so the lifeless body coasts instead of stopping.
    /// </summary>
    const float kDeadDrag = 0.2f;

    // particles. it's just like being there
    public ParticleSystem mDeathExplosion;
    public ParticleSystem mLoveExplosion;
    /// <summary>
    /// The love explosion's full particle budget, captured on the first Reset only. Each Reset
    /// divides this stored value, not the already reduced maxParticles, so repeated resets don't
    /// keep shrinking it.
    /// </summary>
    int mNumParticles;

    // - this determines the route that all the players will drive, theoretically for eternity
    public GameObject mRoadSpout;

    // - this is a big line that goes across the highway when the pacer has died, to indicate that the race has been won
    [HideInInspector]
    public GameObject mFinishLine;
    // - this is how fast the pacer goes, which then determines how fast the players have to go.
    public float mThrust;
    /// <summary>
    /// Measured every FixedUpdate, from the position change when kinematic or from the rigidbody
    /// otherwise, and measured again from the planned step in UpdateRoadGen.
    /// </summary>
    public float mSpeed;
    Vector3 mVelocity;
    // - this is how fast the pacer can centrifuge itself around a curve
    public float mManoeuverSpeed;
    
    // hyperturbo stuff:
    public float mBaseManoeuverSpeed = 3.0f;
    /// <summary>
    /// Scaled by ApplyRaceClass into mThrust, and Start copies it into mThrust directly.
    /// </summary>
    public float mBaseSpeed = 1.0f;
    public float mRoadRotSpd = 1.0f;
    /// <summary>
    /// Set by AdjustSpeed and floored at 0.001. It multiplies the leader speed in GetTargetSpeed
    /// and is curved in GetManoeverSpeed. Reset puts it back to 1.
    /// </summary>
    public float mPacingAdjustment = 1.0f;

    // - the fastest player's speed
    public float mLeaderSpeed;
    // - this is a temporary increase in the target speed
    public float mBoost;
    /// <summary>
    /// Seconds left in the cookie effect; Update counts it down and stops the love explosion when
    /// it reaches zero.
    /// </summary>
    public float mCookieGetCtr;

    /// <summary>
    /// Last physics-step position, used to derive velocity while the body is kinematic.
    /// </summary>
    Vector3 mPrevPos;
    
    /// <summary>
    /// -1 means "not yet recorded"; Start stores the rigidbody's drag here, and Reset restores it
    /// only when it is non-negative.
    /// </summary>
    public float mOriginalDrag = -1.0f;

    /// <summary>
    /// Eased sideways offset from obstacle avoidance; its size also slows GetTargetSpeed.
    /// </summary>
    Vector3                 mObstacleAvoidVec;

    mbObservable            mObservInfo;
    Rigidbody               mRigidbody;

    Vector3                 mAiObstacle;
    /// <summary>
    /// -20 means no tracked segment; Reset and CollisionAvoidanceCheck write it back when the
    /// tracking is dropped.
    /// </summary>
    int                     mAiObstacleSegIdx;

    iRibbonProvider         mRibbonProvider;

    bool                    mHasObstacle;

    bool mEndGame;

    /// <summary>
    /// Avoidance shape: segments within 500 units push the pacer sideways, and the push reaches
    /// full strength (10) at 100 units or closer.
    /// </summary>
    float mObstacleBounceDist    = 500.0f;
    float mObstacleBounceMinSafe = 100.0f;
    float mObstacleBounceIntensity  = 10.0f;

    iPacerStyle     mStyle;

    public InputDevice              mInputDevice;

    /// <summary>
    /// Makes the first FixedUpdate after Reset skip UpdateRoadGen.
    /// </summary>
    bool        mJustReset;

    bool mIsAlive;

    int mCookiesAccepted;

    public AudioSource boostAudio;

    // - objects created by road spouts need to know they are
    public class RoadPosElement {
        public Vector3 pos;
        public Quaternion orient;
    }
    /// <summary>
    /// Cleared by Reset so the first pose after a reset is always accepted.
    /// </summary>
    RoadPosElement mLastRoadSpawn;
    List<RoadPosElement>    roadSpawns = new List<RoadPosElement>();

    /// <summary>
    /// Accepts a pose only if it lies at least mbRoadGen.kRoadSegLen from the previously accepted
    /// one, so per-frame calls thin out to about one spawn per segment length. Each accepted pose
    /// is stored in roadSpawns and broadcast through Main.mRoad.RpcNewRoadPos.
    /// </summary>
    public void AddRoadSpawn ( Vector3 pos, Quaternion orient ) {
        if ( mLastRoadSpawn != null ) {
            Vector3 diff = pos - mLastRoadSpawn.pos;
            if ( diff.magnitude < mbRoadGen.kRoadSegLen ) {
                return;
            }
        }

        RoadPosElement thisOne = new RoadPosElement();
        thisOne.pos = pos;
        thisOne.orient = orient;

        mLastRoadSpawn = thisOne;

        roadSpawns.Add ( thisOne );

        Main.mRoad.RpcNewRoadPos ( pos, orient );
    }

    /// <summary>
    /// Rebroadcasts every stored pose in the order it was recorded.
    /// </summary>
    public void SendRoadSpawns () {
        // some new clients would like to know where this and that is.

        // this is how new clients can create roads that other clients already made
        foreach ( RoadPosElement el in roadSpawns ) {
            Main.mRoad.RpcNewRoadPos ( el.pos, el.orient );
        }
    }

    void Start () {
        // Registers as Main.mPacer before the server check, so this happens on every instance.
        Main.mPacer = this;       

        if (!isServer) {
            return;
        }

        pacerType = kPandaIdx;

        mObservInfo = GetComponent<mbObservable> ();
		mRigidbody  = GetComponent<Rigidbody> ();

        // Saved so Reset can undo the kDeadDrag that Die applies.
        mOriginalDrag = mRigidbody.drag;

		mThrust = mBaseSpeed;
		
		mManoeuverSpeed = mBaseManoeuverSpeed;

        // The finish line is loaded from Resources, its particle counts are capped, and it stays
        // hidden until DropFinishLine.
        GameObject finishlineTemplate = Resources.Load ( "FinishLine" ) as GameObject;
        mFinishLine = Instantiate ( finishlineTemplate );

        ParticleSystem[] parts = mFinishLine.GetComponentsInChildren<ParticleSystem> ();
        foreach ( ParticleSystem pc in parts ) {
            pc.maxParticles = Main.MaxStartLineParticles;
        }

        mFinishLine.SetActive ( false );

        // A null device leaves the pacer AI-driven, because IsHumanControlled checks for a
        // non-null device.
        Reset ( null, false );
    }

    #region Script Hook outs
    public int CookiesAccepted () {
        return mCookiesAccepted;
    }

    /// <summary>
    /// Places the finish line at track position 1.0 as reported by GetTrackOrientAtPos, then shows
    /// it.
    /// </summary>
    void DropFinishLine () {
        Vector3 pos;
        Quaternion rot;
        Main.mRoad.GetTrackOrientAtPos ( 1.0f, out pos, out rot );

        mFinishLine.transform.position = pos;
        mFinishLine.transform.rotation = rot;

        mFinishLine.SetActive ( true );
    }

    public bool IsAlive () {
        return mIsAlive;
    }

    /// <summary>
    /// The race class affects thrust only. For example, base speed 1, class car speed 1.2 and race
    /// pacer speed 1.5 give mThrust 1.8, while the manoeuvre speed takes only the race factor.
    /// </summary>
    public void ApplyRaceClass ( mbRaceClass inClass, RaceEvent.tRaces race ) {
        
		mThrust              = mBaseSpeed * inClass.mCarSpeed * race.pacerSpeed;
        
		mManoeuverSpeed      = mBaseManoeuverSpeed * race.pacerManoeverSpeed;
    }

    /// <summary>
    /// With this flag set, FixedUpdate refills mBoost to 10000 each time it decays below 0.001.
    /// </summary>
    public void EnterEndGame ()
    {
        mEndGame = true;
        // probably don't need to do anything here
    }

    /// <summary>
    /// Floors racerSpeed at 25 × mThrust (thrust 1.8 gives a floor of 45). It eases mLeaderSpeed
    /// toward that value using rate 1 and Time.deltaTime, and stores adjust as mPacingAdjustment.
    /// </summary>
    public void AdjustSpeed(float adjust, float racerSpeed) { // adjust should center around 1 [e.g.: if we're at 0.8 seconds behind, we'll enter a 1.2 power mode for a time]
        if(racerSpeed < mThrust * 25){
            racerSpeed = mThrust * 25;
        }
        
        float deviation = (adjust - 1);
        adjust = deviation + 1;
        
        // Stop the pacer from stopping, so we don't get a divide-by-zero
        if(adjust < 0.001f) {
            adjust = 0.001f;
        }
        
        mLeaderSpeed = Ont.EaseTo(mLeaderSpeed, racerSpeed, 1.0f, Time.deltaTime);
        mPacingAdjustment = adjust;
    }
    

    /// <summary>
    /// Returns the pacer to its start pose at (0, 0, -850) with identity rotation. It restarts both
    /// ribbon providers with fresh random seeds, clears the road and stored spawns, rebuilds the
    /// style from pacerType and shows the matching parts.
    /// </summary>
    public void Reset ( InputDevice inDev, bool notFromStart ) {
        mInputDevice = inDev; // null is okay!

        mIsAlive = true;
        mPacingAdjustment = 1.0f;
        mCookiesAccepted = 0;

        // Drops any tracked obstacle segment.
        mAiObstacleSegIdx = -20;

        mDeathExplosion.Stop ();
        mLoveExplosion.Stop ();

        mSpeed = 0.0f;
        mVelocity = Vector3.zero;
        
        mObstacleAvoidVec = Vector3.zero;
        mLastRoadSpawn = null;

        // Set up your hyper-customizable SLOOPS
        if ( pacerType == kPandaIdx ) {
            // Every type other than panda, including the halloween type 2, uses the tiger style.
            mStyle = new cPanda();
        } else {
            mStyle = new cTiger();
        }

        mStyle.SetPacer ( this );
        mStyle.Reset ();
        
        mEndGame = false;
        
        mFinishLine.SetActive ( false );

        // For example, a 300-particle budget with 2 active cameras gives each explosion 150.
        if ( mNumParticles == 0 ) {
            mNumParticles = mLoveExplosion.maxParticles;
        }
        int useThisMany = mNumParticles / Main.gNumActiveCameras;
        mLoveExplosion.maxParticles = mDeathExplosion.maxParticles = useThisMany;

        mHasObstacle = false;

        // The body is dynamic while its pose and velocities are zeroed, then kinematic again,
        // because while alive the pacer moves by its transform.
        mRigidbody.isKinematic = false;

        Quaternion orient = Quaternion.identity;
        Vector3 startPos = new Vector3 ( 0f, 0f, -850f );
        transform.position = startPos;
        mPrevPos = startPos;
        transform.rotation = orient;
        mRigidbody.velocity = Vector3.zero;
        mRigidbody.angularVelocity = Vector3.zero;
        mRigidbody.isKinematic = true;
        // The road spout starts at the pacer's pose; during replay FixedUpdate moves it behind the
        // pacer.
        mRoadSpout.transform.position = startPos;
        mRoadSpout.transform.rotation = orient;

        // The straight starting strip drives movement until FixedUpdate switches to gLooper.
        mRibbonProvider = gStartingStrip; 

        mRibbonProvider.Reset ( transform.position, transform.rotation, Ont.Rnd (), this );

        // and prepare the looper
        gLooper.Reset ( transform.position, transform.rotation, Ont.Rnd (), this );

        // Skipped if Start has not yet recorded the drag.
        if ( mOriginalDrag >= 0.0f ) {
            mRigidbody.drag = mOriginalDrag;
        }

        // clean up the road
        Main.mRoad.Reset();

        roadSpawns.Clear ();
        
        // A boost of 5000 adds 250 to the target speed (× 0.05), decaying by 1% per physics step
        // once starters' orders end.
        mBoost = 5000.0f;

        mJustReset = true;
        
        SetupPacer();
        
        Main.mGlobal.SetStartItemCounter(true);
    }

    /// <summary>
    /// Runs only on the server and only while the pacer is alive. For a human pacer, an Action3
    /// press toggles zoom and holding Action3 shows the rear view; the cookie countdown and
    /// obstacle scan run for any pacer.
    /// </summary>
    void Update () {
        if (!isServer) {
            return; 
        }

        if ( !mIsAlive ) {
            return;
        }

        if ( IsHumanControlled () ) {
            // human controlled pacer? maybe rear view?
            if ( mInputDevice.Action3.WasPressed ) {
                mObservInfo.mZoomedOut = !mObservInfo.mZoomedOut;
            }
            mObservInfo.mRearView = mInputDevice.Action3.IsPressed;
        } 

        if ( mCookieGetCtr > 0.0f ) {
            mCookieGetCtr -= Time.deltaTime;
            if ( mCookieGetCtr <= 0.0f ) {
                mLoveExplosion.Stop ();
            }
        }

        CollisionAvoidanceCheck ();
    }
    #endregion

    /// <summary>
    /// An out-of-range type is replaced by a random one of the three, seeded from the time since
    /// startup.
    /// </summary>
    public void SetPacerType(int inType) {
        if ( inType < 0 || inType >= kNumPacerTypes ) {
            inType = Ont.RangedRndInt((uint)(Time.realtimeSinceStartup * 10000)^238746, kNumPacerTypes);
        }

        pacerType = inType;
    }
 
    
    /// <summary>
    /// Shows exactly one part set. Start-line banners show their first child for panda and their
    /// second child for tiger and halloween. Values other than 0, 1 or 2 change nothing.
    /// </summary>
    void SetupPacer () {
        if (pacerType == kPandaIdx) {  // kPandaIdx
            foreach (GameObject tiger in tigerParts) {
                tiger.SetActive(false);
            };
            foreach (GameObject panda in pandaParts) {
                panda.SetActive(true);
            };
            
            foreach (GameObject halloween in halloweenParts) {
                halloween.SetActive(false);
            };
            
            foreach (Transform t in Main.mGlobal.sceneReferences.startLineBanners) {
                t.GetChild(0).gameObject.SetActive(true);
                t.GetChild(1).gameObject.SetActive(false);
                // Called once per banner with the same value.
                Main.mGlobal.uiMainMenu.SetTopBarPacer(kPandaIdx);
            }

        } else if (pacerType == kTigerIdx) { // kTigerIdx
            
            foreach (GameObject panda in pandaParts) {
                panda.SetActive(false);
            };
            
            foreach (GameObject tiger in tigerParts) {
                tiger.SetActive(true);
            };
            
            foreach (GameObject halloween in halloweenParts) {
                halloween.SetActive(false);
            };
            
            foreach (Transform t in Main.mGlobal.sceneReferences.startLineBanners) {
                t.GetChild(0).gameObject.SetActive(false);
                t.GetChild(1).gameObject.SetActive(true);
                Main.mGlobal.uiMainMenu.SetTopBarPacer(kTigerIdx);
            }

        } else if (pacerType == 2) {
            foreach (GameObject panda in pandaParts) {
                panda.SetActive(false);
            };
            
            foreach (GameObject tiger in tigerParts) {
                tiger.SetActive(false);
            };
            
            foreach (GameObject halloween in halloweenParts) {
                halloween.SetActive(true);
            };
            
            foreach (Transform t in Main.mGlobal.sceneReferences.startLineBanners) {
                t.GetChild(0).gameObject.SetActive(false);
                t.GetChild(1).gameObject.SetActive(true);
                Main.mGlobal.uiMainMenu.SetTopBarPacer(2);
            }
        }
    }
    
    #region Collision handling
    /// <summary>
    /// Passes cars to Main.FinishLineHit only after the pacer has died and while the game isn't
    /// resetting.
    /// </summary>
    void OnFinishlineHit ( Collider hitObj ) {
        int layer = hitObj.gameObject.layer;
        // Converts the layer to its bit for testing against the car mask; layer 9, for example,
        // becomes 512.
        int layerMask = 1 << layer;
        bool isCar = (layerMask & Main.gAllCarsLayerMask) != 0;
        
        if ( isCar ) {
            if ( Main.IsGameResetting () ) { return; }

            mbRacer car = hitObj.gameObject.GetComponent<mbRacer> ();

            if ( !mIsAlive ) {
                Main.FinishLineHit ( car );
            }
        }
    }

    /// <summary>
    /// Handles three trigger cases in order: pacer pickups (cookies), cars, which kill the pacer,
    /// and road triggers, which currently end with no effect.
    /// </summary>
    void OnTriggerEnter ( Collider hitObj ) {
        int layer = hitObj.gameObject.layer;
        int layerMask = 1 << layer;
        bool isCar = (layerMask & Main.gAllCarsLayerMask) != 0;

        if ( layer == Main.gPacerPickupsLayer ) {
            if ( mIsAlive ) {
                mCookiesAccepted++;
                // A boost of 15000 adds 750 to the target speed before it decays.
                mBoost = 15000.0f;
                
                // destroy this in the network!
                mbCookie theCookie = hitObj.gameObject.GetComponent<mbCookie> ();
                theCookie.Accept ();
                
                mLoveExplosion.Play ();
                mCookieGetCtr = 0.1f;

                // Each human car within 200 units restarts the boost sound, so the check runs per
                // human.
                for (int i = 0; i < Main.gNumHumans; i++) {
                    if (Vector3.Distance(Main.gPlayerInfo[i].raceCar.transform.position, transform.position) < 200.0f) {
                        boostAudio.Play ();
                    }
                }
            }
            return;
        }

        if ( isCar ) {
            if ( Main.IsGameResetting () ) { return; }

            mbRacer car = hitObj.gameObject.GetComponent<mbRacer>();
            if ( car == null ) {
                return;
            }

            // Only the first car to touch a live pacer kills it. Die makes the body dynamic with
            // low drag, so PingOff and the velocity-scaled force can fling it.
            if ( mIsAlive ) {
                Rigidbody pacerBod = mRigidbody;
                mLoveExplosion.Play ();
                Die ();
             
                Main.PacerDeath ( car );
               
                DropFinishLine ();
                
                // send ragdolly flying
                Ont.PingOff ( gameObject, hitObj.gameObject, 200f * pacerBod.mass );
                pacerBod.AddForce ( pacerBod.velocity * 10, ForceMode.Acceleration );
            }

            // Runs even when the pacer was already dead, reporting the touching human in
            // split-screen games of 2 or more.
            if ( Main.IsHumanPlayer ( car.playerIdx ) && Main.gNumHumans > 1 ) {
                if ( Main.gNumHumans == 2 ) {
                    Main.mGlobal.uiMainMenu.Set2WayResult ( car.playerIdx );
                } else {
                    Main.mGlobal.uiMainMenu.Set4WayResult ( car.playerIdx );
                }
            }

            return;
        }

        if ( layer == Main.gRoadsLayer ) {
            // coming from a road trigger
            if ( Main.IsGameResetting () ) { return; }

            // is it just a road hit?
            if ( !mIsAlive ) {
                return;
            }

            return;
        }
    }

    /// <summary>
    /// Cars are ignored here because the trigger handles them. Solid road collisions while alive go
    /// to CheckRoadCollision.
    /// </summary>
    void OnCollisionEnter ( Collision collision ) {
        if ( !mIsAlive ) {
            return;
        }

        int layer = collision.gameObject.layer;
        int layerMask = 1 << layer;
        bool isCar = (layerMask & Main.gAllCarsLayerMask) != 0;
        
        if ( isCar ) {
            return;
        }

        if ( layer == Main.gRoadsLayer ) {
            if ( Main.IsGameResetting () ) { return; }

            if ( !collision.collider.isTrigger ) {
                mbRoadSeg seg = collision.gameObject.GetComponentInParent<mbRoadSeg> ();
                CheckRoadCollision ( seg );    
            }

            return;
        }
    }
    #endregion

    /// <summary>
    /// Repeat calls return early. Death turns off kinematic control and applies kDeadDrag.
    /// </summary>
    void Die () {
        if ( !mIsAlive ) { 
            return;
        }

        mIsAlive = false;

        mRigidbody.drag = kDeadDrag;
        mRigidbody.isKinematic = false;
    }

    /// <summary>
    /// Hits whose track position is above 0.95 are ignored. Any other road strike plays the death
    /// explosion, kills the pacer, reports the death with no car credited, and drops the finish
    /// line.
    /// </summary>
    void CheckRoadCollision ( mbRoadSeg hitSeg ) {
        

        if ( hitSeg == null ) {
            return;
        }

        if ( !isServer ) {
            return;
        }

        // the racer crashed on the road surface somewhere .
        // where?
        float pos = Main.mRoad.TrackPosition ( hitSeg.mSegIdx );

        if ( hitSeg == null ) {
            Debug.Log ( "well that didnt' work.." );
            return;
        }

        if ( pos > 0.95f ) {
            return;
        }

        mDeathExplosion.Play ();
        Die ();
        
        Main.PacerDeath ( null );
        

        mbRoadSeg lastSeg = Main.mRoad.GetSeg ( Main.mRoad.mNewestSegIdx );

         DropFinishLine ();
    }
    #region Updates

    /// <summary>
    /// Speed is measured first. For example, 3 units of kinematic movement in a 0.02 s step gives
    /// speed 150.
    /// </summary>
    void FixedUpdate () {
        bool isKin = mRigidbody.isKinematic == true;

        if ( isKin ) {
            mVelocity = transform.position - mPrevPos;
            mVelocity /= Time.deltaTime;
            mSpeed = mVelocity.magnitude;
        } else {
            mVelocity = mRigidbody.velocity;
            mSpeed = mRigidbody.velocity.magnitude;
        }


        mPrevPos = transform.position;

        // During replay the road follows playback time and the spout is placed 28 units behind and
        // 2 below the pacer, facing its forward; the live logic below is skipped.
        if ( mbReplayable.IsReplay () ) {
            
            if ( Main.mRoad != null ) {
                Main.mRoad.NuReplayTime ( mbReplayable.GetPlaybackTime () );

                Vector3 fromPos = transform.position - 28f * transform.forward - 2f * transform.up;
                Vector3 worldPtVel = mRigidbody.GetPointVelocity ( fromPos );
                worldPtVel *= mbReplayable.gPlaybackSpeed;
                worldPtVel = worldPtVel.normalized;
                worldPtVel = transform.forward;
                
                Quaternion outOrient = Quaternion.LookRotation ( worldPtVel, transform.up );

                // also hacky, make mRoadSpout do it:
                Quaternion nextOrient = outOrient;

                mRoadSpout.transform.position = fromPos;
                mRoadSpout.transform.rotation = nextOrient;
            }
            return;
        }

        if ( !mIsAlive ) {
            return;
        }

        if ( mJustReset ) {
            mJustReset = false;
        } else {
            UpdateRoadGen ();
        }

        // Kept kinematic while alive so UpdateRoadGen's transform moves drive it.
        mRigidbody.isKinematic = true;
        
        if ( !Main.underStartersOrders ) {
            // Decays 1% per step: 5000 becomes 4950, then 4900.5.
            mBoost *= 0.99f;
            if ( mBoost < 0.001f && mEndGame ) {
                mBoost = 10000.0f;
                for (int i = 0; i < Main.gNumHumans; i++) {
                    if (Vector3.Distance(Main.gPlayerInfo[i].raceCar.transform.position, transform.position) < 200.0f) {
                        boostAudio.Play ();
                    }
                }
                
            }

            // Unfreezes every car and switches to the wandering looper; carsFrozen itself is not
            // cleared here.
            if ( Main.carsFrozen ) {
                foreach ( PlayerInfo info in Main.gPlayerInfo ) {
                    if ( info.raceCar != null ) {
                        info.raceCar.UnfreezeRig ();
                    }
                }

                // return to normal
                mRibbonProvider = gLooper;
            }
        }
    }

    /// <summary>
    /// Probes a point two test radii ahead, along the velocity once speed exceeds 0.5 and along
    /// forward otherwise. A found segment nearer than the tracked one replaces it, and a tracked
    /// segment behind the pacer is dropped.
    /// </summary>
    void CollisionAvoidanceCheck () {
        Vector3 myPos  = transform.position;
        Vector3 myDir  = transform.forward;

        if ( mSpeed > 0.5f ) {
            myDir = mVelocity.normalized;
        }

        // toward the front of the bounding sphere
        Vector3 chkPos = myPos + myDir * ( Main.mGlobal.variables.pacerSphereTestRadius * 2f );
        
        mbRoadSeg nearestFoundSeg = Main.mRoad.SearchForNearbyRoadSeg ( chkPos, Main.mGlobal.variables.pacerSphereTestRadius );
        mbRoadSeg lastAiObsSeg    = Main.mRoad.GetSeg ( mAiObstacleSegIdx );

        // compare with currently agreed on object
        
        if ( nearestFoundSeg != null ) {
            // there is an object.
            if ( lastAiObsSeg != null ) {
                
                // replace this as most important
                if ( (myPos - nearestFoundSeg.mPos).sqrMagnitude < 
                     (myPos - lastAiObsSeg.mPos).sqrMagnitude ) {
                    lastAiObsSeg = nearestFoundSeg;
                    mAiObstacleSegIdx = nearestFoundSeg.mSegIdx;

                }
            } else {
                // make this the most important
                mHasObstacle = true;
                lastAiObsSeg      = nearestFoundSeg;
                mAiObstacleSegIdx = nearestFoundSeg.mSegIdx;
            }
        } else {
            // there is no seg, just reset
            if ( lastAiObsSeg == null ) { 
                mHasObstacle      = false;
                mAiObstacleSegIdx = -20;
                lastAiObsSeg      = null;
            }
        }
        
        if ( lastAiObsSeg != null ) {
            // is the obstacle in front of us?
            if ( Vector3.Dot ( transform.forward, lastAiObsSeg.mPos - myPos ) < 0f ) {
                mHasObstacle      = false;
                mAiObstacleSegIdx = -20;
                lastAiObsSeg      = null;
            } else {
                mAiObstacle       = lastAiObsSeg.mPos;
            }
        }
    }

    /// <summary>
    /// Steps the ribbon provider by target speed × deltaTime and adds the eased avoidance offset.
    /// It then measures speed from that planned step, records a road spawn and moves the pacer.
    /// </summary>
    void UpdateRoadGen () {
        Quaternion newOrient;
        Vector3 newPos;
        
        mRibbonProvider.IncrementPos ( GetTargetSpeed () * Time.deltaTime, transform.position, transform.rotation, out newPos, out newOrient );

        // check for obstacles
        Vector3 obstacleAvoidVec = Vector3.zero;
        if ( mHasObstacle ) {
            Vector3 obsDir = transform.InverseTransformPoint ( mAiObstacle );
            float obsDist = obsDir.magnitude;
            obsDir = obsDir.normalized;
            // A negative local z means the obstacle is behind, which stops avoidance.
            if ( obsDir.z < 0.0f ) {
                mHasObstacle = false;
            } else {
                if ( obsDist < mObstacleBounceDist ) {
                    Vector3 adjVec = ( newPos - mAiObstacle ).normalized;
                    // Removes the forward component so the push is purely sideways.
                    adjVec -= transform.forward * Vector3.Dot ( adjVec, transform.forward );
                    adjVec = adjVec.normalized;
                    // Maps distance to strength: 300 gives 1 - 200/400 = 0.5, 100 or less clamps
                    // to 1, and 500 gives 0.
                    float dist01 = 1.0f - ( obsDist - mObstacleBounceMinSafe ) / ( mObstacleBounceDist - mObstacleBounceMinSafe );


                    dist01 = Mathf.Clamp01 ( dist01 );
                    dist01 = Ont.QuadUnitFloat ( dist01, 0.6f );
                    adjVec *= mObstacleBounceIntensity * dist01;

                    obstacleAvoidVec = adjVec;
                }
            }
        }

        // Eased so the sideways push builds up and fades smoothly rather than jumping.
        mObstacleAvoidVec = Ont.EaseVec3 ( mObstacleAvoidVec, obstacleAvoidVec, 2.5f, Time.deltaTime );

        newPos += mObstacleAvoidVec * Time.deltaTime;

        if ( Main.mRoad != null && isServer) {
            // let's measure the instant speed:
            mVelocity = (newPos - transform.position) / Time.deltaTime;
            mSpeed = mVelocity.magnitude;

            Quaternion orient = newOrient;
            
            // let's try orienting with velocity, not the other way round, since
            // we may be loosing the velocity -> position link in the AI patterns..
            if ( mSpeed > 0.1f ) {
                Vector3 normV = mVelocity.normalized;
                Vector3 crossV = Vector3.Cross ( newOrient * Vector3.left, normV );
                orient = Quaternion.LookRotation ( normV, crossV );
            }

            AddRoadSpawn ( newPos, orient );
        }

        transform.position = newPos;
        transform.rotation = newOrient;
    }

    public bool IsHumanControlled () {
        return mInputDevice != null;
    }

    /// <summary>
    /// Offsets the point from the spout, flattens it onto the spout's plane, rotates it 45° about
    /// up, sets its length to radius and lifts it 45 units along up.
    /// </summary>
    public Vector3 GetHeadOrbit ( Vector3 satellitePos, float radius ) {
        satellitePos -= mRoadSpout.transform.position;
        satellitePos = Ont.FlattenToNormal ( satellitePos, mRoadSpout.transform.up );

        Quaternion sat45 = Quaternion.AngleAxis ( 45f, mRoadSpout.transform.up );
        satellitePos = sat45 * satellitePos;

        satellitePos = satellitePos.normalized * radius;

        satellitePos += mRoadSpout.transform.up * 45f;

        return mRoadSpout.transform.position + satellitePos;
    }

    public float GetManoeverSpeed () {
        float adjSpeed = mManoeuverSpeed * 1f * Ont.CurveToOne( mPacingAdjustment, 0.75f);
        // Below speed 40 the manoeuvre speed fades linearly; at speed 20 it is halved.
        if(mSpeed < 40f) {
            adjSpeed *= mSpeed / 40f;
        }
        
        return adjSpeed;
        
    }

    public float GetTargetSpeed () {
        // Returns zero once game time passes 2 s while still under starters' orders.
        if(Main.underStartersOrders && Main.gGameTime > 2.0f) {return 0;} // holdup...
        // For example, leader 100, adjustment 1.2 and boost 5000 give 120 + 250 = 370, reduced
        // afterward by the avoidance curve.
        float res = mLeaderSpeed * mPacingAdjustment + mBoost * 0.05f;

        // speed back up smoothly
        res *=  1f - Ont.CurveToOne ( mObstacleAvoidVec.magnitude, 50f );

        return res;
    }
    #endregion

    public Rigidbody GetRigidbody () { return mRigidbody; }     
}
