using UnityEngine;

public class mbReplayable : MonoBehaviour
{
    // time to start playback at, from the beginning of the race
    private const float kReplayBeginTime = 2.0f;
    public const float kStdMaxReplayLen = 180.0f;
    private const int kFrameSize = 7; // size of each frame in floats. 3 displ, 4 rot

    enum eState { gatherReplayables, playback, record, inactive};

    static bool gModuleInitialised = false;
    static float gRecFrameLen = 0.0333f; // length of each recorded frame
    public static float gPlaybackSpeed = 0.92f;

    static eState gState = eState.inactive;

    static float gCurrentTime;
    static float gEndTime;
    static int gReplayFrameIdx;
    static float gReplaySubFrame;
    static int gMaxFrames;


    static float gCurrentRecordTimeStamp;
    static float gLastRecordTimeStamp;
    static float gRecFrameTimingError;

    static int gRecordFrameIdx;
    static int gMaxChannels = -1;
    static int gNumChannels = -1;


    static int gDatSize;
    static int gChannelSize;
    static float[] gReplayDat;
    static mbReplayable[] gChannelOwner;
    static bool gRecordThisFrame; // did we record the current frame yet 

    // frame drops over network games make interpolation look gorgeous as they catch up via super-timesteps,
    // so cache the timestamp of a per-frame execution so we can synchronise "new frame" events
    // note the 'newFrame' term here simply refers to MonoBehaviour's update not FixedUpdate
    static float gCurrentPlaybackTimeStamp; //  timestamp cache

    // the mbRacer component that this mbReplayable "replays"
    public mbRacer racer;

    // cache the car's rigid body so that we can compute vel/angVel for 
    // physics-based interpolation between replay frames
    Rigidbody mRigidbody;

    bool mStartedReplay;
    int mChannel = -1;

    public static void InitModule(int maxChannels, float maxDuration)
    {
        // A second call would reallocate the buffer and lose channels already registered.
        if (gModuleInitialised)
        {
            Debug.LogError("Duplicate call to mbReplayable.InitModule.");
            return;
        }

        gMaxChannels = maxChannels;
        gModuleInitialised = true;

        // With the standard 180 s and 0.0333 s frames this gives 5405 frames, or 37835 floats per
        // channel.
        gMaxFrames = (int)(maxDuration / gRecFrameLen);
        gChannelSize = gMaxFrames * kFrameSize;
        // All channels share one flat array, with each channel taking a contiguous block of
        // gChannelSize floats.
        gDatSize = maxChannels * gMaxFrames * kFrameSize;
        gReplayDat = new float[gDatSize];

        gChannelOwner = new mbReplayable[gMaxChannels];

        Clear();
    }
    /// <summary>
    /// Clearing detaches every owner, so their mChannel goes back to -1 and they must Register
    /// again before recording.
    /// </summary>
    public static void Clear()
    {
        gState = eState.inactive;

        // de-reference the channel owners...
        for (int i = 0; i < gMaxChannels; ++i)
        {
            if (gChannelOwner[i] != null)
            {
                gChannelOwner[i].mChannel = -1;
                gChannelOwner[i] = null;
            }

        }
        gNumChannels = 0;

        gRecordFrameIdx = 0;
        gEndTime = 0.0f;
    }
    public static void GatherReplayables()
    {
        Clear();
        gState = eState.gatherReplayables;
    }
    public static void BeginRecording()
    {
        // Recording needs at least one registered channel. If the checks fail, the state drops to
        // inactive instead of staying in gathering.
        if (gNumChannels <= 0)
        {
            Debug.Log("Nothing to record in mbReplayable.BeginRecording!");
            gState = eState.inactive;
            return;
        }
        if (gState != eState.gatherReplayables)
        {
            Debug.Log("begin recording called when not gathering replayables...!");
            gState = eState.inactive;
            return;
        }

        gState = eState.record;

        gCurrentRecordTimeStamp = Time.time;
        // Backdate the last stamp by one frame so the first fixed step after recording begins
        // already passes the interval test and records.
        gLastRecordTimeStamp = Time.time - gRecFrameLen;
        gRecFrameTimingError = 0.0f;

        gRecordThisFrame = false;
    }
    public static void EndRecording()
    {
        if (gState == eState.record)
        {
            // The duration is taken from frames actually recorded. It stays 0 if recording never
            // started, which makes BeginPlayback refuse.
            gEndTime = gRecordFrameIdx * gRecFrameLen;
            gCurrentTime = 0.0f;
        }
        gState = eState.inactive;
    }
    public static void BeginPlayback()
    {
        // don't try to replay if we have nothing
        if (gEndTime <= 0.0f)
        {
            gState = eState.inactive;
            return;
        }

        gState = eState.playback;
        // Playback starts kReplayBeginTime into the race and also loops back to that point,
        // skipping the opening seconds.
        gCurrentTime = kReplayBeginTime;

        // extra reset for when we actually start replaying
        Main.mPacer.mFinishLine.SetActive(false);


        // set start/item counter to be a replay thing 
        // and re-init to 3,2,1..
        Main.mGlobal.SetStartItemCounter(true);
    }
    public static void EndPlayback()
    {
        gState = eState.inactive;
    }
    public static bool IsRecording() { return gState == eState.record; }
    public static bool IsReplay() { return gState == eState.playback; }
    static void RecorderNewFixedFrame()
    {
        // have we overfilled our buffer?
        gCurrentRecordTimeStamp = Time.time;

        // Stop one frame short of the end, because playback reads frame idx + 1 and that must stay
        // inside the channel.
        if (gRecordFrameIdx >= (gMaxFrames - 1))
        {
            gRecordThisFrame = false;
            return;
        }

            // this ensures consistent recordings, even with variable framerate
        if ((gCurrentRecordTimeStamp - gLastRecordTimeStamp) > gRecFrameLen)
        {
            // The index advances before the write, so frame 0 of each channel is never written by
            // recording.
            gRecordFrameIdx++;
            gRecordThisFrame = true;

            //  Constrain the timing error to be roughly constant so that:
            //      1. When apparent object x no longer equals where the object actually was when recorded,
            //          there is minimal error there.
            //      2. Toggle points have a constant error i.e. descync between open and close stages are minimal.

            gRecFrameTimingError = (gCurrentRecordTimeStamp - gLastRecordTimeStamp) - gRecFrameLen;
            // Move the last stamp back by the overshoot so recorded frames average gRecFrameLen
            // apart and don't drift. E.g. a 0.05 interval gives an error of about 0.0167, so the
            // next frame is due 0.0333 after now - 0.0167, not after now.
            gLastRecordTimeStamp = gCurrentRecordTimeStamp - gRecFrameTimingError;
        }
        else
        {
            gRecordThisFrame = false;
        }
    }
    static int GetRecordingFrameIdx(int inChannel)
    {
        // Offset = channel block + frame * 7. Position x, y, z are followed by the rotation
        // quaternion x, y, z, w.
        return (inChannel * gChannelSize) + (gRecordFrameIdx * kFrameSize);
    }
    static void PlaybackNewFrame()
    {
        gCurrentTime += (Time.deltaTime * gPlaybackSpeed);
        gCurrentPlaybackTimeStamp = Time.time;

        // wrap the thing 	
        // (a recording no longer than kReplayBeginTime loops from its first frame)
        if (gCurrentTime >= gEndTime)
        {
            gCurrentTime = gEndTime > kReplayBeginTime ? kReplayBeginTime : gRecFrameLen;
        }
        else if (gCurrentTime < 0.0f)
        {
            // Running backwards wraps to two frames before the end, which leaves room for the B
            // frame read at idx + 1.
            gCurrentTime = gEndTime - (gRecFrameLen * 2.0f);
        }

        // For example, a time of 2.0 gives 2.0 / 0.0333 ≈ 60.06, so frame 60 is used with a
        // sub-frame blend of about 0.06.
        gReplayFrameIdx = (int)(gCurrentTime / gRecFrameLen);

        gReplaySubFrame = (gCurrentTime / gRecFrameLen) - gReplayFrameIdx;
    }
    public static float GetPlaybackTime() { return gCurrentTime; }
    static int GetPlaybackAFrameIdx(int inChannel)
    {
        return (inChannel * gChannelSize) + (gReplayFrameIdx * kFrameSize);
    }
    static int GetPlaybackBFrameIdx(int inChannel)
    {
        return (inChannel * gChannelSize) + ((gReplayFrameIdx + 1) * kFrameSize);
    }


    // Use this for initialization
    public void Start()
    {

    }
    public void Register()
    {
        // Registration is accepted only between GatherReplayables and BeginRecording. At other
        // times the call is ignored silently.
        if (gState != eState.gatherReplayables) return;
        if (mChannel >= 0)
        {
            Debug.LogError("Double registration for mbReplayable.... ");
            return;
        }
        if (gNumChannels >= gMaxChannels)
        {
            Debug.LogError("Too many mbReplayable objects -  need more replay channels!");
            mChannel = -1;
            return;
        }

        // prevents re-acquiring to a visible "zero frame"
        mStartedReplay = false;


        // Channels are handed out in registration order and are never reused until Clear.
        mChannel = gNumChannels++;
        gChannelOwner[mChannel] = this;

        mRigidbody = gameObject.GetComponent<Rigidbody>();
    }


    public void FixedUpdate()
    {
        // Objects without a channel, whether unregistered or rejected for lack of space, neither
        // record nor replay.
        if (mChannel < 0) return;
        if (gState == eState.record)
        {
            RecordingUpdate();
        }
        else if (gState == eState.playback)
        {
            ReplayUpdate();
        }

    }
    
    public void Update()
    {
        if (gState == eState.playback && racer != null)
        {
            // Only the first human player's replayable handles the toggle, so one press doesn't
            // flip the panel once per car.
            if (Main.IsHumanPlayer(racer.playerIdx, false) &&
                racer.playerIdx == 0)
            {
                if (Main.gPlayerInfo[0].controller.Action3.WasPressed ||
                    (!Main.mGlobal.uiMainMenu.resultsPanel.activeSelf && Input.GetKeyDown(KeyCode.Escape)))
                {
                    // replay restart
                    GameObject rstPanel = null;
                    if (Main.raceResults)
                    {
                        rstPanel = Main.mGlobal.uiMainMenu.resultsPanel;
                    }
                    else
                    {
                        rstPanel = Main.mGlobal.uiMainMenu.postResultsPanel;
                    }

                    // The same input both opens and closes the panel. raceResults chooses which
                    // panel is toggled.
                    rstPanel.SetActive(!rstPanel.activeSelf);

                    if (!rstPanel.activeSelf)
                    {
                        // if we've over-ridden the display, take away the button instructions
                        GameObject button_instruct = Instantiate(Main.mGlobal.sceneReferences.uiElements.showGUIInstruct);
                        button_instruct.transform.SetParent(GameObject.Find("UI").transform);
                        RectTransform rt = button_instruct.GetComponent<RectTransform>();

                        // Set its position and anchors (Unity editor does this in a -very- complicated way)
						rt.anchorMin = new Vector2(0.5f, 1);
						rt.anchorMax = new Vector2(0.5f, 1);
						rt.pivot = new Vector2(0.5f, 0.5f);
                        rt.anchoredPosition = new Vector2(0.0f, -100.0f);
                    }
                }
            }
        }
    }

    void ReplayUpdate()
    {
        // Every replayable runs FixedUpdate and shares one clock, so only the first call in each
        // rendered frame advances it. Several fixed steps in one frame reuse the same time.
        if (gCurrentPlaybackTimeStamp != Time.time)
        {
            // new frame, let's upgrade our pos in time...
            PlaybackNewFrame();
        }

        // let's bomb out if the frame idx is negative 
        // (or we could handle it in GetPlaybackFrameIdx using another flag)
        if (gReplayFrameIdx < 0) return;

        ApplyReplay();
    }
    void ApplyReplay()
    {
        int a = GetPlaybackAFrameIdx(mChannel);
        int b = GetPlaybackBFrameIdx(mChannel);

        Vector3 posA, posB;
        Quaternion rotA, rotB;

        posA.x = gReplayDat[a];
        posA.y = gReplayDat[a + 1];
        posA.z = gReplayDat[a + 2];
        rotA.x = gReplayDat[a + 3];
        rotA.y = gReplayDat[a + 4];
        rotA.z = gReplayDat[a + 5];
        rotA.w = gReplayDat[a + 6];

        posB.x = gReplayDat[b];
        posB.y = gReplayDat[b + 1];
        posB.z = gReplayDat[b + 2];
        rotB.x = gReplayDat[b + 3];
        rotB.y = gReplayDat[b + 4];
        rotB.z = gReplayDat[b + 5];
        rotB.w = gReplayDat[b + 6];

        Vector3 posTarget;
        Quaternion rotTarget;

        posTarget = Vector3.LerpUnclamped(posA, posB, gReplaySubFrame);
        rotTarget = Quaternion.Slerp(rotA, rotB, gReplaySubFrame);

        // set the rigidbody for velocity-based interpolation
        if (mRigidbody != null)
        {
            if (!mStartedReplay)
            {
                BoxCollider bcoll = gameObject.GetComponent<BoxCollider>();
                if (bcoll != null)
                {
                    // This runs only on the first applied frame, since mStartedReplay is cleared
                    // only in Register. Running it every frame would shrink the collider again
                    // each time.
                    bcoll.size *= 0.1f;
                }
            }

            mRigidbody.position = posTarget;
            mRigidbody.rotation = rotTarget;

            // The velocity is scaled by gPlaybackSpeed so physics-based interpolation matches the
            // slowed replay rather than the recorded speed.
            Vector3 vtarg = gPlaybackSpeed * (posB - posA) / gRecFrameLen;
            mRigidbody.velocity = vtarg;

            Vector3 angpos = Ont.AngleAxisFromQuat(rotA);
            Vector3 angtarg = Ont.AngleAxisFromQuat(rotB);
            angtarg -= angpos;

            // The angle difference is in degrees and the rigidbody expects radians per second,
            // scaled like the linear velocity.
            angtarg *= gPlaybackSpeed * Mathf.Deg2Rad / gRecFrameLen;
            mRigidbody.angularVelocity = angtarg;
        }

        mStartedReplay = true;
    }
    void RecordingUpdate()
    {
        // As in playback, only the first replayable to run in a new frame updates the shared
        // record timing.
        if (Time.time != gCurrentRecordTimeStamp)
        {
            // new frame, let's upgrade our pos in time...
            RecorderNewFixedFrame();
        }

        if (gRecordThisFrame)
        {
            RecordFrame();
        }
    }
    void RecordFrame()
    {
        int myFrame = GetRecordingFrameIdx(mChannel);

        // A channel of -1 gives a negative offset, so unregistered objects write nothing.
        if (myFrame < 0) return;

        // compensate for our timing error using velocities...
        Vector3 pos = transform.position;
        if (mRigidbody != null)
        {
            // The sample is taken gRecFrameTimingError late, so step the position back along the
            // velocity to where the car was on the ideal frame boundary.
            pos -= (mRigidbody.velocity * gRecFrameTimingError);
        }

        gReplayDat[myFrame] = pos.x;
        gReplayDat[myFrame + 1] = pos.y;
        gReplayDat[myFrame + 2] = pos.z;
        gReplayDat[myFrame + 3] = transform.rotation.x;
        gReplayDat[myFrame + 4] = transform.rotation.y;
        gReplayDat[myFrame + 5] = transform.rotation.z;
        gReplayDat[myFrame + 6] = transform.rotation.w;
   }
}
