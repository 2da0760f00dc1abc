using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Builds the road as a ring buffer of kNumSegs pooled segment objects; a segment index grows
/// without bound and maps to a slot by modulo, so only the last kNumSegs indices can be live at
/// once.
/// </summary>
public class mbRoadGen : MonoBehaviour 
{
	private const float kSafetyBlockDepth = 1.9f; // actually 1.9

	private const float kMaxCamber = 22.5f;
	private const float kUOffsBack = 0.2f;

	// using hard coded non-adaptive values since we generate only a single unit blip:
	private const float kmogulLen = 6.0f; // length of a 'mogul' in road-segments
	private const float kmogulWidth = 4.7f;

	public Texture wallTexture;
	public Texture wallEmission;

	mbRoadSeg[] mSegs;
	int mNextSegBuffIdx;
	public int mNewestSegIdx;
	public int mOldestSegIdx;

	static public float kRoadLength;
	static public float kRoadSegLen = 3.5f;

	private int kNumSegs = 700;
	private int kSegsPerGate = 10;
	private int kNumVtx = 20; // 16: curve is a bit angular, until camber and mogul are funky enough looking to hide imperfection.

	public Material RoadSegMaterial;
	public Material VR_RoadSegMaterial;

	// private vars ---------------------------------------------------------
	// the road section throws out/generates live until told not to generate more:
	private float mRoadPos;
	public float mRoadWidth = 30.0f; // total width
	private float mCamber; // scale x
	private float mMogul; // scale y

	private float kVScale = 25.0f;
	private float kUScale;

	private bool mStartCalled = false;
	private bool mFirstBlock;
	private bool mFirstUpdate;
	private Vector3 mLastPos;
	private int mLastRoadFrame;
	private Vector3[] mLastRoadEdge; //tmp
	private Vector3[] mLastNormal; //tmp
	private int mEdgeBlockInsetNumVtx = 1;

	// working stuff:
	Vector3 [] roadEdge; //[kNumVtx] road targets, yet to be smoothed
	Vector3 [] vtx;  // kNumVtx * 2
	Vector3 [] nrml; // kNumVtx * 2
	Vector2 [] uv; // kNumVtx * 2
	int[] tris;  // (kNumVtx-1) * 12

	private float pickupRate;
	MiniMap miniMap;

    [SerializeField] mbOverheadWires mOverheads;

	#region Road Record/Playback
	struct tRoadFrame
	{
		public int mSegIdx;
		public float mStartTime; // seconds so far for slider
		public Vector3 mPos; // world position
		public Quaternion mRot; // world rotation
		public float mCamber;
		public float mMogul;
	}
	const int kMaxFrames = 8192;  // 4096 = 5 laps
	tRoadFrame[] gRecTrack = new tRoadFrame[kMaxFrames];
	int gNumFrames = 0;           // aka last index i.e. 0 = no frames but 0 is a valid index.
	int gPlaybackFrame = 0;  // most recent frame played back
	#endregion

	private bool isServer = true;

	/// <summary>
	/// Returns null for any index outside [mOldestSegIdx, mNewestSegIdx]; callers must handle null,
	/// since the slot for an evicted index now holds a newer segment.
	/// </summary>
	public mbRoadSeg GetSeg( int inSegIdx ) {
		if( inSegIdx < 0 ) {
			return null; //< old index.
		}
		if( inSegIdx < mOldestSegIdx ) {
			return null; //< old index.
		}
		if( inSegIdx > mNewestSegIdx ) {
			return null; //< future index.
		}
		// Example: with 700 slots, index 1403 lands in slot 3.
		return mSegs[ inSegIdx % kNumSegs ];

	}

	void Start () 
	{
		int isOverridden = PlayerPrefs.GetInt("roadsegoverride");
		// Low quality uses fewer, longer, coarser segments unless the "roadsegoverride" pref is 1;
		// this must run before any buffer below is sized from these values.
		if(isOverridden != 1 && UnityEngine.QualitySettings.GetQualityLevel() == 0) {
			kNumSegs = 256;
			kSegsPerGate = 30;
			kNumVtx = 10;
			kRoadSegLen = 10f;

			mEdgeBlockInsetNumVtx = 0;
		}
		// Example: 3.5 * 700 = 2450 units of road held in the buffer at the default settings.
		kRoadLength = kRoadSegLen * kNumSegs;
		// U runs 0..1 across the width, so with 20 vertices each step is 1/19.
		kUScale = 1.0f / (kNumVtx-1.0f);
		miniMap = FindObjectOfType<MiniMap>();

		// Setup an array of generated GameObjects with mbRoadSeg components 
		// that correspond to components of the road.  This needs to be 
		// persistent through all resets.
		GameObject roadSegPrefab = Resources.Load("RoadSeg") as GameObject;
		GameObject gatedRoadSegPrefab = Resources.Load("GatedRoadSeg") as GameObject;
		Main.mRoad = this;
		mFirstBlock = true;
		mFirstUpdate = true;
		mNewestSegIdx = -1;
		mOldestSegIdx = 0;
		mNextSegBuffIdx = 0;		

		// V advances per segment in proportion to segment length over road width, keeping the
		// texture roughly square: 3.5 * 1.3 / 30 is about 0.152.
		kVScale = kRoadSegLen * 1.3f / mRoadWidth;

		mSegs = new mbRoadSeg[kNumSegs];
		GameObject segObject;
		for( int i = 0; i < kNumSegs; ++i ) {
			// Every kSegsPerGate-th slot gets the gated prefab, so gates sit at a fixed slot
			// spacing (every 10 segments by default).
			if( i % kSegsPerGate == 0 ) {
				segObject = Instantiate( gatedRoadSegPrefab, Vector3.zero, Quaternion.identity );
				mSegs[ i ] = segObject.GetComponent<mbRoadSeg>();
			} else {
				segObject = Instantiate( roadSegPrefab, Vector3.zero, Quaternion.identity );
				mSegs[ i ] = segObject.GetComponent<mbRoadSeg>();
			}

			mSegs[ i ].gameObject.transform.SetParent( transform );
			mSegs[ i ].mRoad = this;

			if( mSegs[ i ].mEdgeBlockR != null ) {
				var bc = mSegs[ i ].mEdgeBlockR.GetComponent<BoxCollider>();
				// The collider is stretched to 1.3 segment lengths and centred half a segment
				// back, so neighbouring barrier blocks overlap and leave no gap.
				bc.size = new Vector3(7f, 10f, kRoadSegLen*1.3f);
				bc.center = new Vector3(0f, 4f, kRoadSegLen*-0.5f);
			}
			if( mSegs[ i ].mEdgeBlockL != null ) {
				var bc = mSegs[ i ].mEdgeBlockL.GetComponent<BoxCollider>();
				bc.size = new Vector3(7f, 10f, kRoadSegLen*1.3f);
				bc.center = new Vector3(0f, 4f, kRoadSegLen*-0.5f);
			}

			// All slots start inactive; GenSeg activates them as road is laid.
			mSegs[ i ].gameObject.SetActive( false );
			mSegs[ i ].gameObject.isStatic = true; // Allow static batching of roads!
		}

		// alloc one working buffer to get frames of road positions:
		roadEdge = new Vector3[ kNumVtx ];
		// alloc one working buffer per segment:
		vtx = new Vector3[ kNumVtx * 2 ];
		nrml = new Vector3[ kNumVtx * 2 ];
		uv = new Vector2[ kNumVtx * 2 ];
		tris = new int[ (kNumVtx-1) * 12 ];

		mStartCalled = true;
	}

	public int GetTotalSegNum() {
		return kNumSegs;
	}

	/// <summary>
	/// Does nothing before Start, since the segment array does not exist yet.
	/// </summary>
	public void Reset() {
		if( !mStartCalled ) {
			return;
		}

		mCamber = 0;
		mMogul = 0;

		mFirstBlock = true;
		mFirstUpdate = true;
		mNewestSegIdx = -1;
		mOldestSegIdx = 0;
		mNextSegBuffIdx = 0;		

		// -100 cannot equal any new index minus one, so the first segment after a reset is never
		// treated as continuous and gets no mesh.
		mLastRoadFrame = -100;

		// Prepare physics surfaces for reuse for this race:
		bool hasBarriers = RaceEvent.GetCurrentEventDef().GetRules().hasBarriers;
		pickupRate = RaceEvent.GetCurrentEventDef().GetCurrentRace().pickupRate;
		for( int i = 0; i < kNumSegs; ++i ) {
			mSegs[ i ].gameObject.SetActive( false );
			mSegs[ i ].mSegIdx = -1;
			// Reset dereferences both barrier blocks directly, so every prefab must have them,
			// unlike Start, which checks for null.
			mSegs[ i ].mEdgeBlockL.gameObject.SetActive( hasBarriers );
			mSegs[ i ].mEdgeBlockR.gameObject.SetActive( hasBarriers );
		}

        if(mOverheads != null) {
            mOverheads.Setup();
        }
	}

	void ClearRoadBuffer() {
		for( int i = 0; i < kNumSegs; ++i ) {
			mSegs[ i ].gameObject.SetActive( false );
			mSegs[ i ].mSegIdx = -1;
		}
		mOldestSegIdx = 0;
		mNewestSegIdx = -1;
	}

	// I use world space in this func, so the algorithm is clear except
	// for the gRecTrack* record save/playback where I store the world orientation:
	public void RpcNewRoadPos( Vector3 pos, Quaternion orient ) {
		if( mSegs == null ) {
			return;
		}
		// The first call only seeds the previous edge and position; a segment needs two edges, so
		// no mesh is made yet.
		if( mFirstUpdate == true ) {
			mFirstUpdate = false;
			mLastPos = pos;
			CalcRoadVerts( pos, orient, mCamber, mMogul );
			mLastRoadEdge = roadEdge;
			mLastNormal = nrml;
			mLastRoadFrame = -100;
			mNewestSegIdx = -1;
			return;
		}

		Vector3 dir = pos - mLastPos;

		// compute camber to transition to.
		float fn = Ont.RndFloat( (uint)((Main.gGameTime/5.0f)) );
		if( Main.underStartersOrders ) {
			fn = 0.0f;
		}
		// About 20% of seeds bank negative; the clamp below cuts negative camber to zero anyway.
		if( (fn%0.01f) > 0.008f ) {
			fn = fn * fn;
			fn = -1.0f * fn; // hard bank
		}
		else {
			fn = fn * fn;
			fn = 2.0f * fn; // hard bank
		}
		fn *= kMaxCamber;
		// gradually slew to desired camber:
		mCamber = (mCamber * 0.95f) + (fn * 0.05f);

		// compute mogul to transition to.
		fn = Ont.RndFloat( 2987423u ^ (uint)(Main.gGameTime/8.0f) );
		if( Main.underStartersOrders ) {
			fn = 0.0f;
		}
		// Example: fn 0.9 gives 0.81, minus 0.6 is 0.21, times 3.8 is about 0.8.
		fn *= fn;
		if( fn > 0.6f ) {
			fn -= 0.6f;
		}
		else {
			fn = 0.0f;
		}
		// transform:
		fn = 3.8f * fn;
		// gradually slew to desired mogul:
		mMogul = (mMogul * 0.9f) + (fn * 0.1f);

		// Camber and mogul are random functions, so should replay fine.
		// Only the orient is actual.
		tRoadFrame nuFrame;
        ++mNewestSegIdx;
		nuFrame.mSegIdx = mNewestSegIdx;
		nuFrame.mStartTime = Main.gGameTime;
		nuFrame.mPos = pos;
		nuFrame.mRot = orient;
		nuFrame.mCamber = mCamber;
		nuFrame.mMogul = mMogul;
		// Only the stored frame is clamped to 0..kMaxCamber; mCamber keeps its unclamped value for
		// the next slew.
		nuFrame.mCamber = Mathf.Clamp( nuFrame.mCamber, 0.0f, kMaxCamber );
		GenSeg( nuFrame ); // expects world orient data.
	}

	/// <summary>
	/// Lays one recorded or live frame into its ring slot. Replay and rewind call this too, so the
	/// frame alone must fully define the segment.
	/// </summary>
	void GenSeg( tRoadFrame nuFrame ) {
		int newSegIdx;

		newSegIdx = nuFrame.mSegIdx%kNumSegs;
		// The slot already holds this exact index, as during rewind, so it is just shown again
		// with no mesh rebuild.
		if( mSegs[ newSegIdx ].mSegIdx == nuFrame.mSegIdx ) {
			// segment is already filled:
			mSegs[ newSegIdx ].gameObject.SetActive( true );
			Renderer r = mSegs[newSegIdx].GetComponent<Renderer>();
			if (Main.isVR) {
				r.material = this.VR_RoadSegMaterial;
			}
			else {
				r.material = this.RoadSegMaterial;
			}
			return;
		}
		//
		bool isContinuous = (mLastRoadFrame == nuFrame.mSegIdx-1);
		int oldestFrame;
		// Advancing the newest index pushes the oldest forward so the live window never exceeds
		// kNumSegs.
		oldestFrame = nuFrame.mSegIdx-kNumSegs+1;
		if( oldestFrame > mOldestSegIdx ) {
			mOldestSegIdx = oldestFrame;
		}

		if( mbReplayable.IsRecording() ) {
			ReplayAddFrame( nuFrame );
		}

		float i = nuFrame.mSegIdx;
		Vector3 thisDrawSegUp = nuFrame.mRot * Vector3.up;

		CalcRoadVerts( nuFrame.mPos, nuFrame.mRot, nuFrame.mCamber, nuFrame.mMogul );

		var mesh = mSegs[ newSegIdx ].GetComponent<MeshFilter>().mesh;
		var col = mSegs[ newSegIdx ].GetComponent<MeshCollider>();
		// The physics mesh is detached before the render mesh is rewritten and is only reattached
		// when new geometry was made.
		col.sharedMesh = null; // clear physics mesh while new vertices are computed.

		if( isContinuous == true ) {

			// mSegs[] are random order, mesh.Clear required to reduce
			// bandwidth on gpu.
			mesh.Clear();

			// The V offset keeps only the fractional part of index times kVScale so the texture
			// runs on across segments without large UV values.
			float partialPass = (i * kVScale)%1.0f;

			for( int j = 0; j < kNumVtx; ++j ) 
			{
				vtx[ j ] = roadEdge[ j ];
				uv[ j ] = new Vector2( j * kUScale, partialPass + (1.0f * kVScale)  );
				// The second row of vertices is the previous segment's edge, which makes the seams
				// meet exactly.
				vtx[ j + kNumVtx ] = mLastRoadEdge[ j ];
				nrml[ j + kNumVtx ] = mLastNormal[ j ];
				uv[ j + kNumVtx ] = new Vector2( j * kUScale, partialPass );
			} 
			mesh.vertices = vtx;
			mesh.normals = nrml;
			mesh.uv = uv;

			int trisOffs = (kNumVtx-1) * 6;
			// Each vertex-column quad is written twice with opposite winding, so the road is
			// double-sided; the second set starts at trisOffs.
			for( int k = 0; k < kNumVtx-1; ++k ) {
				int q = k * 6; // edge among gen quads
				tris[ q ] = k;
				tris[ q + 2 ] = tris[ q + 3 ] = k+1;
				tris[ q + 1 ] = tris[ q + 4 ] = k+kNumVtx;
				tris[ q + 5 ] = k+1+kNumVtx;
				//
				int q2 = k * 6 + trisOffs;
				tris[ q2 ] = k;
				tris[ q2 + 1 ] = tris[ q2 + 4 ] = k+1;
				tris[ q2 + 2 ] = tris[ q2 + 3 ] = k+kNumVtx;
				tris[ q2 + 5 ] = k+1+kNumVtx;
			}
			mesh.triangles = tris;	
			mSegs[ newSegIdx ].gameObject.SetActive( true );

			col.sharedMesh = mesh; // only set if new geometry
		}
		else {
			// not continuous is to prevent a bad doink:
			mSegs[ newSegIdx ].gameObject.SetActive( false );
			mSegs[ newSegIdx ].mSegIdx = -1;
		}
		mSegs[ newSegIdx ].mPos = nuFrame.mPos;
		mSegs[ newSegIdx ].mUp = thisDrawSegUp;
		mSegs[ newSegIdx ].mLeft = nuFrame.mRot * Vector3.left;
		mSegs[ newSegIdx ].mForward = nuFrame.mRot * Vector3.forward;
		mSegs[ newSegIdx ].mOrient = nuFrame.mRot;
		mSegs[ newSegIdx ].mSegIdx = nuFrame.mSegIdx;
		mSegs[ newSegIdx ].mCamber = nuFrame.mCamber;

		// fix up the gate end
		Transform gate = mSegs[ newSegIdx ].mGate;
		if( gate != null ) {
			Vector3 gpos = nuFrame.mPos;
			gpos += nuFrame.mRot * Vector3.up * 12.0f;
			gate.position = gpos;
			gate.rotation = nuFrame.mRot;
		}

		// fix up the safety block:
		#region SAFTEY BLOCKS
		Transform segBlocker = mSegs[ newSegIdx ].mEdgeBlockR;
		if( segBlocker ) {
			// Barriers sit at the outer vertex inset by mEdgeBlockInsetNumVtx; at low quality the
			// inset is 0, so they sit on the road edge itself.
			segBlocker.position = vtx[ mEdgeBlockInsetNumVtx ];
			segBlocker.rotation = nuFrame.mRot;
		}
		segBlocker = mSegs[ newSegIdx ].mEdgeBlockL;
		if( segBlocker ) {
			segBlocker.position = vtx[ kNumVtx-mEdgeBlockInsetNumVtx-1 ];
			segBlocker.rotation = nuFrame.mRot;
		}
		#endregion

		mLastRoadFrame = nuFrame.mSegIdx;
		// Copies, not references, because roadEdge and nrml are reused by the next CalcRoadVerts.
		mLastRoadEdge = (Vector3[])roadEdge.Clone();
		mLastNormal = (Vector3[])nrml.Clone();
		mLastPos = nuFrame.mPos;

		// save pos for next inter-frame sum
		mNextSegBuffIdx = newSegIdx + 1;
		if( mNextSegBuffIdx >= kNumSegs ) { 
			mNextSegBuffIdx = 0;
		}
		// The slot after the newest is hidden; it holds the oldest segment, which is about to be
		// overwritten.
		mSegs[ mNextSegBuffIdx ].gameObject.SetActive( false );  

		Renderer segRenderer = mSegs[newSegIdx].gameObject.GetComponent<Renderer>();
		if (Main.isVR) {
			segRenderer.material = this.VR_RoadSegMaterial;
		}
		else {
			segRenderer.material = Main.roadMat;
		}

		//re-roulette all the pickup here... no skipping parts (every ends up at the same spot)
		if(!Main.underStartersOrders && RaceEvent.GetCurrentRace().allowedPickups.Count > 0 && UnityEngine.Random.Range(0,100) < pickupRate/100.0f) {
			float sideRoll = UnityEngine.Random.Range(0,100);
			Vector3 location = mSegs[newSegIdx].mPos; //random roulette placement
			// 30% go halfway toward the left barrier, 30% halfway toward the right, and the rest
			// on the centre line, all lifted 1.5 above the surface.
			if(sideRoll < 30)
				location = (mSegs[newSegIdx].mEdgeBlockL.position-mSegs[newSegIdx].mPos)*0.5f + mSegs[newSegIdx].mPos;
			else if(sideRoll < 60)
				location = (mSegs[newSegIdx].mEdgeBlockR.position-mSegs[newSegIdx].mPos)*0.5f + mSegs[newSegIdx].mPos;
			location += mSegs[newSegIdx].mUp*1.5f;
			int pickupIdx = UnityEngine.Random.Range(0, RaceEvent.GetCurrentRace().allowedPickups.Count);
			string pickupName = RaceEvent.GetCurrentRace().allowedPickups[pickupIdx];
			if(pickupName == "Missile") {
				GameObject pickupInstance = Instantiate(Main.mGlobal.prefabs.pickups.missilePickup, location, mSegs[newSegIdx].mOrient);
				pickupInstance.name = pickupName;
				Main.mGlobal.pickupsInPlay.Add(pickupInstance);
			}
			else if(pickupName == "Shield") {
				GameObject pickupInstance = Instantiate(Main.mGlobal.prefabs.pickups.shieldPickup, location, mSegs[newSegIdx].mOrient);
				pickupInstance.name = pickupName;
				Main.mGlobal.pickupsInPlay.Add(pickupInstance);
			}
			else if(pickupName == "Ghost") {
				GameObject pickupInstance = Instantiate(Main.mGlobal.prefabs.pickups.ghostPickup, location, mSegs[newSegIdx].mOrient);
				pickupInstance.name = pickupName;
				Main.mGlobal.pickupsInPlay.Add(pickupInstance);
			}
			else if(pickupName == "Bomb") {
				GameObject bombInstance = Instantiate(Main.mGlobal.prefabs.pickups.playerBomb, location, mSegs[newSegIdx].mOrient);
				bombInstance.name = pickupName;
				Main.mGlobal.pickupsInPlay.Add(bombInstance);
			}
			else if(pickupName == "PacerBomb1") {
				GameObject bombInstance = Instantiate(Main.mGlobal.prefabs.pickups.pacerBomb1, location, mSegs[newSegIdx].mOrient);
				// Both pacer bomb kinds share the name "PacerBomb" and get a random uniform scale.
				bombInstance.name = "PacerBomb";
				Main.mGlobal.pickupsInPlay.Add(bombInstance);
				bombInstance.transform.localScale = Vector3.one*UnityEngine.Random.Range(Main.mGlobal.prefabs.pickups.minPacerBombScale, Main.mGlobal.prefabs.pickups.maxPacerBombScale);
			}
			else if(pickupName == "PacerBomb2") {
				GameObject bombInstance = Instantiate(Main.mGlobal.prefabs.pickups.pacerBomb2, location, mSegs[newSegIdx].mOrient);
				bombInstance.name = "PacerBomb";
				Main.mGlobal.pickupsInPlay.Add(bombInstance);
				bombInstance.transform.localScale = Vector3.one*UnityEngine.Random.Range(Main.mGlobal.prefabs.pickups.minPacerBombScale, Main.mGlobal.prefabs.pickups.maxPacerBombScale);
			}
			else if(pickupName == "Minigun") {
				GameObject pickupInstance = Instantiate(Main.mGlobal.prefabs.pickups.minigunPickup, location, mSegs[newSegIdx].mOrient);
				pickupInstance.name = pickupName;
				Main.mGlobal.pickupsInPlay.Add(pickupInstance);
			}
			else if(pickupName == "Random") {
				GameObject pickupInstance = Instantiate(Main.mGlobal.prefabs.pickups.randomPickup, location, mSegs[newSegIdx].mOrient);
				pickupInstance.name = pickupName;
				Main.mGlobal.pickupsInPlay.Add(pickupInstance);
			}
		}
		if( Main.showMinimap ) {
			miniMap.AddTrackPiece( nuFrame.mPos );
		}

        if (mOverheads != null) {
            mOverheads.AddTrackPiece(nuFrame.mPos + nuFrame.mRot * Vector3.up * 40.0f);
        }
	}
		
	/// <summary>
	/// Maps a segment index to 0..1 across the live window; returns 0 when the window holds one
	/// segment or none, which also prevents dividing by zero.
	/// </summary>
	public float TrackPosition( int inSegIdx ) {
		if( mNewestSegIdx <= mOldestSegIdx ) {
			return 0.0f; // no track!
		}
		float position = (float)(inSegIdx - mOldestSegIdx) / (float)(mNewestSegIdx - mOldestSegIdx);
		return position;
	}
	public float TrackPosition( int inSegIdx, float subSeg ) {
		if( mNewestSegIdx <= mOldestSegIdx ) {
			return 0.0f; // no track!
		}
		float position = ((inSegIdx-mOldestSegIdx)+subSeg) / (mNewestSegIdx - mOldestSegIdx);
		return position;
	}
	public float GetLength() {
		return kRoadSegLen * (mNewestSegIdx-mOldestSegIdx);
	}
	public float GetFarthestRoadPos() {
		return mRoadPos;
	}

	/// <summary>
	/// Fills roadEdge and nrml for one cross-section. Height rises with the square of the offset
	/// from centre, so camber lifts both edges equally.
	/// </summary>
	private void CalcRoadVerts( Vector3 pos, Quaternion orient, float camber, float mogul ) 
	{
		camber *= 4.0f; 
		float xStep = mRoadWidth / kNumVtx;
		// Mogul height is reduced by the camber so a bump only shows where the camber is small.
		mogul = mogul - camber; // mogul peaks should at least not be before the camber starts.
		if( mogul < 0.0f ) {
			mogul = 0.0f;
		}

		// compute one working buffer of vertices:
		float half = (kNumVtx-1)*0.5f;
		for( int j = 0; j < kNumVtx; ++j ) {
			float tj = (j-half) * xStep;

			// Example: 20 vertices, edge j=0 gives (-9.5/20)^2 of about 0.226 of the camber times
			// 4.
			float camberFactor = (j-(half))/kNumVtx;
			camberFactor *= camberFactor;
			camberFactor = camber * camberFactor;
			camberFactor += (20.0f * 0.25f) * mogul * Mogul( j );

			if( roadEdge != null ) {
				nrml[ j ] = new Vector3(camberFactor,0,0 );
				// rotate the segment to the new orientation
				roadEdge[ j ] = pos + orient * (Vector3.left * tj + Vector3.up * (camberFactor) );
			}
		} 
		// generate normals from the vertex height samples;
		// smoothing the normals also helps hide the piecewise segs.
		float a = nrml[0].x;
		float b = a;
		float c = a;
		for( int j = 0; j < kNumVtx; ++j ) {
			b = c;
			c = a;
			if( j < kNumVtx - 1 ) {
				a = nrml[ j+1 ].x;
			}
			float tx = (b-c) + (c-a);
			tx /= xStep * 1.0f;
			Vector3 v =  Vector3.up;
			v.x -= tx;
			nrml[ j ] = orient * v.normalized;
		}
	}

	private float Mogul( float x ) {	
		return 0.0f;
	}

	/// <summary>
	/// Inverse of TrackPosition; out-of-range input returns 0, not the oldest index.
	/// </summary>
	public int SegIdxFromTrackPos( float trackPos ) {
		if( trackPos > 1.0f || trackPos < 0f ) {
			return 0;
		}
		else if( trackPos == 0 ) {
			return mOldestSegIdx;
		}
		else if( trackPos == 1.0f ) {
			return mNewestSegIdx;
		}
		trackPos *= (mNewestSegIdx - mOldestSegIdx);
		return (int)(trackPos + mOldestSegIdx);
	}

	/// <summary>
	/// Like GetTrackOrientAtPos but blends toward the next segment by the fractional part; at the
	/// newest segment it extrapolates forward along its own orientation.
	/// </summary>
	public bool CalcSmoothOrient( float position, out Vector3 outPos, out Quaternion outOrient ) {
		int outSegIdx = 0;
		float subSeg = 0.0f;
		if( position > 1.0f || position < 0f ) {
			outPos = Vector3.zero;
			outOrient = Quaternion.identity;
			return false;
		}
		else if( position == 0 ) {
			outSegIdx = mOldestSegIdx;
		}
		else if( position == 1.0f ) {
			outSegIdx = mNewestSegIdx;
		}
		else {
			position *= (mNewestSegIdx - mOldestSegIdx);
			outSegIdx = (int)(position);
			subSeg = position - outSegIdx;
			outSegIdx += mOldestSegIdx;
		}
		if( outSegIdx > mNewestSegIdx ) {
			outSegIdx = mNewestSegIdx;
		}
		mbRoadSeg curRoadSeg = GetSeg( outSegIdx );
		if( curRoadSeg == null ) {
			outPos = Vector3.zero;
			outOrient = Quaternion.identity;
			return false;
		}

		if( outSegIdx >= mNewestSegIdx ) {
			outOrient = curRoadSeg.mOrient;
			outPos = curRoadSeg.mPos + outOrient * (Vector3.forward * (subSeg * kRoadSegLen));
		}
		else {
			mbRoadSeg nextRoadSeg = GetSeg( outSegIdx+1 );
			// The next segment is assumed to exist because outSegIdx is below mNewestSegIdx.
			outOrient = Quaternion.Slerp( curRoadSeg.mOrient, nextRoadSeg.mOrient, subSeg );
			outPos = Vector3.Lerp( curRoadSeg.mPos, nextRoadSeg.mPos, subSeg );
		}
		return true;
	}

	public bool GetTrackOrientAtPos( float position, out Vector3 pos, out Quaternion orient ) {
		int outSegIdx = 0;
		if( position > 1.0f || position < 0f ) {
			pos = Vector3.zero;
			orient = Quaternion.identity;
			return false;
		}
		else if( position == 0 ) {
			outSegIdx = mOldestSegIdx;
		}
		else if( position == 1.0f ) {
			outSegIdx = mNewestSegIdx;
		}
		else {
			position *= (mNewestSegIdx - mOldestSegIdx);
			outSegIdx = (int)(position + mOldestSegIdx);
		}
		if( outSegIdx > mNewestSegIdx ) {
			outSegIdx = mNewestSegIdx;
		}
		mbRoadSeg curRoadSeg = GetSeg( outSegIdx );
		if( curRoadSeg == null ) {
			pos = Vector3.zero;
			orient = Quaternion.identity;
			return false;
		}
		// no smoothing due to segment inconsistency bias
		pos = curRoadSeg.mPos;
		orient = curRoadSeg.mOrient;
		return true;
	}

	// does a linear random uniform sweep:
	private mbRoadSeg RandomSeg() {
		// The newest index is never picked, so the last segment is skipped.
		int range = mNewestSegIdx - mOldestSegIdx;
		int idx = mOldestSegIdx + Ont.RangedRndInt( range );
		return GetSeg( idx );
	}
	/// <summary>
	/// Takes three random samples rather than a full scan, then walks to the containing segment;
	/// searchRadius is squared but never used.
	/// </summary>
	public mbRoadSeg SearchForNearbyRoadSeg( Vector3 inPos, float searchRadius ) {
		searchRadius *= searchRadius;
		mbRoadSeg closestSeg = null;
		float closestSegDist = 0;
		// search 3 x randomly for a close segment:
		const int nSearches = 3;
		for( int i = 0; i < nSearches; ++i ) {
			mbRoadSeg rseg = RandomSeg();
			if( rseg == null ) {
				continue;
			}
			float curDist = SegClosenessSqd( rseg, inPos );
			if( closestSeg == null || curDist < closestSegDist ) {            
				closestSeg = rseg;
				closestSegDist = curDist;
			}
		}
		if( closestSeg == null ) {
			return null;
		}
		// road seg corr to position was guessed in "closestSeg" above.
		// to get a more accurate fix, need to iteratively seek the containing segment:	
		mbRoadSeg correlate = IterateToContainingSeg( closestSeg, inPos );
		if( correlate != null ) {
			return correlate;
		}

		return closestSeg;
	}

	static float SegClosenessSqd( mbRoadSeg inSeg, Vector3 position ) {
		return ( inSeg.mPos - position ).sqrMagnitude;
	}
	/// <summary>
	/// Walks back while the point lies behind the probe's plane, then forward while it lies ahead
	/// of the next one; returns null if either walk leaves the live window.
	/// </summary>
	public mbRoadSeg IterateToContainingSeg( mbRoadSeg startSeg, Vector3 pos ) {
		bool reset = false; // false = we haven't tried from the beginning yet.

		// !! need to find the correct forward slab and road seg this
		// position is occuring in !!
		// follow it by reducing and bootstrapping when necessary.
		mbRoadSeg probeSeg = startSeg;
		
		// check that we are coming from behind the slab because back->front rejects early
		float curSubSegDist = probeSeg.SubSegPosition( pos );

		float nextSubSegDist = 0.0f;

		// we always go backward a little in case of error in "closest seg" check above.
		while( curSubSegDist < 0.0f ) {
			probeSeg = GetSeg( probeSeg.mSegIdx - 1 );
			if( probeSeg == null ) {
				reset = true;
				return null;
			}
			curSubSegDist = probeSeg.SubSegPosition( pos );
		}
		// go forward a seg at a time
		if( reset == false ) {
			mbRoadSeg nextSeg = probeSeg;
			nextSubSegDist = curSubSegDist;
			while( nextSubSegDist > 0.0f ) {
				probeSeg = nextSeg;
				curSubSegDist = nextSubSegDist; // implied by loop but for clarity
				nextSeg = GetSeg( nextSeg.mSegIdx + 1 );
				if( nextSeg == null ) {
					reset = true;
					return null;
				}
				nextSubSegDist = nextSeg.SubSegPosition( pos );
			}
		}
		return probeSeg;
	}

	#region Replay Record
	/// <summary>
	/// Frames are stored by segment index; index 0 means a restart and rewinds the record, and any
	/// other gap jumps the write position to the frame index.
	/// </summary>
	void ReplayAddFrame( tRoadFrame nuFrame ) {
		if( mbReplayable.IsRecording() == false ) {
			return;
		}
		// Recording stops silently at kMaxFrames except for a log line.
		if( nuFrame.mSegIdx >= kMaxFrames ) {
			Debug.Log( "kMaxFrames limit hit in mbRoadGen replay recording" );
			return;
		}
		if( nuFrame.mSegIdx != gNumFrames ) {
			if( nuFrame.mSegIdx == 0 ) { // someone hit restart
				gNumFrames = 0;
			}
			else {
				Debug.Log( "improperly indexed frame in mbRoadGen.ReplayAddFrame() " );
				gNumFrames = nuFrame.mSegIdx;
			}
		}
		gRecTrack[ gNumFrames ] = nuFrame;
		gPlaybackFrame = gNumFrames;
		++gNumFrames;
	}
	// real time playback from start by setting active next segment:
	// args: nuTime = seconds since start of race
	public void NuReplayTime( float nuTime ) {
		// case: overtake/forward
		if( gPlaybackFrame == -1 || nuTime >= gRecTrack[ gPlaybackFrame ].mStartTime ) {
			// have we reached the end of the frames yet?
			if( gPlaybackFrame+1 >= gNumFrames ) {
				// setup display for real time now.
				return;
			}
			// have we reached the next time interval yet?
			float nextStartTime = gRecTrack[ gPlaybackFrame+1 ].mStartTime;
			if( nuTime < nextStartTime ) {
				return;
			}
			// load until caught up:
			while( nuTime >= nextStartTime ) {
				++gPlaybackFrame;
				GenSeg( gRecTrack[ gPlaybackFrame ] );
				if( gPlaybackFrame >= gNumFrames-1 ) {
					// end of frames, or end of the recorded race:
					gPlaybackFrame = gNumFrames-1;
					break;
				}
				nextStartTime = gRecTrack[ gPlaybackFrame+1 ].mStartTime;
			}	
			mNewestSegIdx = gPlaybackFrame;
		}
		// case: rewind
		else  {
			// if playback hasn't started set to first index
			if( gPlaybackFrame < 0 ) {
				return;
			}
			int nuPlaybackFrame = gPlaybackFrame;
			// Steps back to the last frame that started at or before nuTime; may end at -1 if none
			// did.
			while( gRecTrack[ nuPlaybackFrame ].mStartTime > nuTime ) {
				--nuPlaybackFrame;
				if( nuPlaybackFrame < 0 ) {
					break;
				}
			}
			// Rebuilds up to kNumSegs+1 frames ending at the target; the window is trimmed to
			// kNumSegs below.
			int nuOldestSeg = nuPlaybackFrame-kNumSegs;
			if( nuOldestSeg < 0 ) {
				nuOldestSeg = 0; // race shorter than kNumSegs
			}
			// loop normally but then clip frames between the end
			for( int i = nuOldestSeg; i <= nuPlaybackFrame; ++i ) {
				GenSeg( gRecTrack[ i ] );
			}
			mOldestSegIdx = nuOldestSeg;
			mNewestSegIdx = nuPlaybackFrame;
			gPlaybackFrame = nuPlaybackFrame; // last frame in
			// modify buffer limits until next segment is in view
			if( mOldestSegIdx <= mNewestSegIdx - kNumSegs ) {
				mOldestSegIdx = mNewestSegIdx - kNumSegs + 1;
			}
			#region Clear the Rest of the Segs
			// if any remaining exist after the new head 
			// (overwritten by wrap motion of buffer) disable them:
			for( int i = nuPlaybackFrame+1; i < kNumSegs; ++i ) {
				if( mSegs[ i ].gameObject.activeInHierarchy == true ) {
					mSegs[i].gameObject.SetActive( false );
					mSegs[ i ].mSegIdx = -1;
				}
			}
			#endregion
		}
	}
	#endregion
}
