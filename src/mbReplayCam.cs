/*
 * Runs a replay camera that cuts between randomly chosen shots of the race cars. BuildSubjectList
 * collects every racer's car as a subject, and cars whose player has a controller also go into a
 * priority list. NewShot picks subject A, where the camera sits, and subject B, the point it looks
 * at. It then keeps rolling one of four shot setups until one succeeds. LateUpdate advances the
 * shot timer and slides A's local offset from its start to its end value. It updates both subjects
 * and turns the camera toward B under a rate limit, with added inertia and a bias toward
 * Main.mPacer. Shot setup is put off while Main.gGameTime is not positive, and LateUpdate retries
 * it every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class mbReplayCam : MonoBehaviour {
	[Tooltip("Toggle new/old replay system - should work at runtime, too.")]
	[SerializeField] private bool mUseOldReplaySystem;
	
	
	Camera	mCam;
	mbChaseCam mChaseCam;
    float mShotLength;
    float mShotTime;
    float mChaseCamFov;
    Vector3 mTrackingVelocity;
    Quaternion mPanVelocity;
    bool mBoltedToSubjA;
    float mFollowSubjATrackPos;
    /// <summary>
    /// Rotation cap in degrees per second for Quaternion.RotateTowards. NewShot sets 160, and most
    /// shot setups raise it to 1000.
    /// </summary>
    float mMaxOrientChange;
    /// <summary>
    /// Set by NewShot so the next LateUpdate jumps straight to the new view and clears inertia.
    /// LateUpdate clears it at the end of that frame.
    /// </summary>
    bool mViewDiscontinuity;
    
    /// <summary>
    /// End value of subject A's local offset for the current shot. An x of -1000 marks that no
    /// setup gave one, and NewShot then copies the start offset so A does not move.
    /// </summary>
    Vector3 mLocalOffsEnd;
    Vector3 mLocalOffsStart;
    /// <summary>
    /// Orientation before the pacer bias is added. The next frame's rate limit and inertia start
    /// from it, so the bias never builds up across frames.
    /// </summary>
    Quaternion mUnCheatedOrient;
    bool mCanCheatToPacer;
    /// <summary>
    /// Eased angular speed of the camera in degrees per second, which sets how strongly
    /// CheatToPacer pulls.
    /// </summary>
    float mMaxPanSpeed;
    bool mKeepSameSubject;
    /// <summary>
    /// True while a shot setup is still pending. NewShot sets it first and clears it only once it
    /// gets past its early returns.
    /// </summary>
    bool mDeferredShotSetup;
    Vector3 mCameraInertiaAngAx;
    float mCameraInertiaStrength;
    float mCameraShake;
    float mLocalMoveSmoothing;
    /// <summary>
    /// Side of the subject the camera uses. Shot setups flip the sign of their x offsets with it.
    /// </summary>
    bool mRightOfTheLine;
	
    
    static tCamSubj kNullSubj = new tCamSubj(null);
    
    /// <summary>
    /// tCamSubj is a struct, so assigning a list entry to mSubjA or mSubjB copies it. Changes to
    /// the camera subjects never reach the lists.
    /// </summary>
    List<tCamSubj> mSubjects;
	List<tCamSubj> mPrioritySubjects;
    
    /// <summary>
    /// Subject A gives the camera position and the up direction, and subject B gives the look-at
    /// point.
    /// </summary>
    tCamSubj mSubjA;
    tCamSubj mSubjB;

	//==========================================================
	public void Reset() 
	{	
		BuildSubjectList();
		// Picks either side of the line with even odds.
		mRightOfTheLine = Random.value>0.5f;
	}
	
	//==========================================================
	public void Awake()
	{	
		mMaxOrientChange = 1000f;
		mCameraInertiaStrength = 2.2f;
		mChaseCam = GetComponent<mbChaseCam>();
		mCam = GetComponent<Camera>();
		// Stores the starting field of view, since shot setups change it, so that OnDisable can
		// put it back.
		mChaseCamFov = mCam.fieldOfView;
		mKeepSameSubject = false;
	}
	
	//==========================================================
	public void OnEnable()
	{	
		// The list must exist before NewShot, which reads mSubjects.Count.
		BuildSubjectList();
		NewShot(false);	
	}
	
	//==========================================================
	public void OnDisable()
	{		
		if( mCam!=null ) {						
			mCam.fieldOfView = mChaseCamFov;
		} 
	}
	
	//------------------------------------------------------------------------------
	void ViewDiscontinuity() 
	{
	}
	
	//------------------------------------------------------------------------------
	void LateUpdate()
	{
		// While the old system is chosen, this component switches itself off on the first frame it
		// runs.
		if( mUseOldReplaySystem ) { enabled = false; return; }
				
		// Until any racer has a car, the list is rebuilt every frame. The first shot starts as
		// soon as one appears.
		if( mSubjects.Count==0 ) {
			BuildSubjectList();
			if( mSubjects.Count==0 ) return;
			
			NewShot(false);
		}
		// NewShot defers itself while game time is not yet positive, so a pending setup is retried
		// every frame until it completes; until then the camera is left untouched.
		if( mDeferredShotSetup ) { NewShot(mKeepSameSubject); if( mDeferredShotSetup ) return; }
		
		float deltaTime = Time.deltaTime;
		// During replay at any speed other than 1, the shot timer and A's offset slide are frozen,
		// and the next shot is told to keep its subjects.
		if( mbReplayable.IsReplay() && mbReplayable.gPlaybackSpeed!=1f ) {
			mKeepSameSubject = true;
		} else {
			mShotTime += deltaTime;
			if( mShotTime >= mShotLength ) NewShot(mKeepSameSubject);
			
			// Shot phase runs from 0 to 1. For example, 3 seconds into a 6-second shot gives 0.5,
			// and A is at the Ont.SmoothedLerp of 0.5 between its start and end offsets.
			float nShotPhase = mShotTime / mShotLength;
			float nSldFctr = Ont.SmoothedLerp(nShotPhase,mLocalMoveSmoothing);
			
			mSubjA.localOffset = Vector3.Lerp(mLocalOffsStart,mLocalOffsEnd,nSldFctr);
		}
		
		mSubjA.Update();
		mSubjB.Update();
		
				
		transform.position = mSubjA.globalPos;
		// Looks from A toward B, using A's orientation to set which way is up.
		Quaternion camOrient = Quaternion.LookRotation(mSubjB.globalPos-transform.position,mSubjA.orient*Vector3.up);		

		float nAngularVelocity = 0f;
		
		if( !mViewDiscontinuity ) {
			// Limits the turn per frame. At 160 degrees per second and 60 frames per second, the
			// camera turns at most about 2.67 degrees per frame.
			camOrient = Quaternion.RotateTowards(mUnCheatedOrient,camOrient,mMaxOrientChange*deltaTime);	

			nAngularVelocity = Quaternion.Angle(mUnCheatedOrient,camOrient)/deltaTime;
			
			// Inertia runs only when a shot setup has given it a nonzero strength, because NewShot
			// resets it to 0.
			if( mCameraInertiaStrength != 0f ) {	//----------------------------------------------
				Vector3 newCamAngAx = Ont.AngleAxisFromQuat(camOrient);
				Vector3 oldCamAngAx = Ont.AngleAxisFromQuat(mUnCheatedOrient);
			
				// Rate of change of the angle-axis vector, used as the angular velocity for shake
				// and inertia.
				Vector3 camAngAxVel = (newCamAngAx - oldCamAngAx)/deltaTime;
				
				mCameraShake = Ont.EaseTo(mCameraShake,camAngAxVel.magnitude,3f,deltaTime);
				 
				// Adds 12% of that velocity each frame. The decay rate back to zero is 0.005 plus
				// 0.13 times the current shake, so strong shake dies out faster.
				mCameraInertiaAngAx += camAngAxVel*.12f;
				mCameraInertiaAngAx = Ont.EaseVec3(mCameraInertiaAngAx,Vector3.zero,.005f+mCameraShake*.13f,deltaTime );					 
				camOrient = Ont.QuatFromAngleAxis(mCameraInertiaAngAx*deltaTime*mCameraInertiaStrength)*camOrient;
			} 	//--------------------------------------------------------------------------------
		} else {
			// A cut starts from rest, so motion from the previous shot does not carry over.
			mCameraInertiaAngAx = Vector3.zero;
			mCameraShake = 0f;
		}
                        
        // On a cut the angular velocity is 0, so the eased pan speed drops after a jump.
        mMaxPanSpeed = Ont.EaseTo(mMaxPanSpeed,nAngularVelocity,1.4f,deltaTime);
        mUnCheatedOrient = camOrient;		

		if( mCanCheatToPacer ) {
			// Bias weight is 1 minus Ont.CurveToOne of the eased pan speed with 120 as its
			// parameter, so the pull depends on how fast the camera has recently been turning.
			float nCheat = 1f - Ont.CurveToOne(mMaxPanSpeed,120f);			
			camOrient = CheatToPacer(camOrient,nCheat);					
		}
		
		transform.rotation = camOrient;
		
		// Only the first frame after a cut skips the rate limit.
		mViewDiscontinuity = false;
	}
		
	Quaternion CheatToPacer(Quaternion inOrient, float inCheatStrength )
	{

		Vector3 camVec = inOrient * Vector3.forward;
		Vector3 toPacer = Main.mPacer.transform.position - transform.position;
		// Angle in degrees between the view direction and the direction to the pacer. 57.29578 is
		// 180 divided by pi.
		float nAngleFromTarget = 57.29578f * Mathf.Acos(Vector3.Dot(toPacer.normalized,camVec));
		float halfFov = mCam.fieldOfView*.5f;
		float nFovScalar = nAngleFromTarget / halfFov;
		// Measures the angle in half-fields of view and maps it so 0 becomes 1 and 2.8 becomes 0.
		// With a field of view of 70 and the pacer 35 degrees off, the ratio is 1 and this gives
		// (2.8-1)/2.8, about 0.64. Beyond 2.8 half-fields there is no bias.
		nFovScalar = (2.8f-nFovScalar)/2.8f;
		if( nFovScalar<=0f ) return( inOrient );
		nFovScalar = Ont.QuadUnitFloat(nFovScalar, .5f );
		// The sine is zero when its input is 0 or 1 and largest at 0.5.
		nFovScalar = Mathf.Sin( nFovScalar * Mathf.PI );	
		nFovScalar = Ont.QuadUnitFloat(nFovScalar, 1f );
		nFovScalar *= inCheatStrength;
		// The full bias target looks straight at the pacer with the current up. The Slerp moves
		// only the computed fraction of the way there.
		Quaternion cheatOrient = Quaternion.LookRotation(toPacer,inOrient*Vector3.up);
		
		Quaternion outOrient = Quaternion.Slerp(inOrient,cheatOrient,nFovScalar);
		return( outOrient );
	}

	
	//------------------------------------------------------------------------------
	static Quaternion RacerTrackOrient(mbRacer inCar)
	{
		mbRoadSeg nSeg = inCar.GetRoadSeg();
		// Without a road segment the car's own rotation is used.
		if( nSeg==null ) return( inCar.transform.rotation );
		
		Vector3 gpos = inCar.transform.position;
		mbRoadSeg nextSeg = nSeg.mRoad.GetSeg(nSeg.mSegIdx+1);
		float posA = nSeg.SubSegPosition(gpos);
		float posB = 0f;
		float nPos = 0f;
		if( nextSeg!=null ) {
			posB = nextSeg.SubSegPosition(gpos);
			// Fraction where the sub-segment position changes sign between this segment and the
			// next. If posA is 2 and posB is -6, nPos is 2/8 = 0.25, and the result turns 25%
			// toward the next segment. With no next segment nPos stays 0 and the current segment's
			// orientation is returned.
			nPos = posA / (posA-posB);
		}
				
		if( nPos<=0f ) {
			return( nSeg.mOrient );
		}
		
		Quaternion nResult = Quaternion.Slerp(nSeg.mOrient,nextSeg.mOrient,nPos);
		return( nResult );
	}
		
	//==========================================================
	public void NewSession()
	{	
		BuildSubjectList();
		NewShot(false);
	}
	
	//------------------------------------------------------
	public void NewShot(Transform newTarget)
	{ 
		// Both subjects follow the given transform, and NewShot(true) keeps them. If the transform
		// is null, both xForms are null, so NewShot drops the keep request and picks new subjects.
		mSubjA = new tCamSubj(newTarget);
		mSubjB = new tCamSubj(newTarget);
		
		NewShot(true);
	}
	
	//==========================================================
	public void NewShot(bool keepSameSubject)
	{
		// Set before the empty-list return so LateUpdate keeps retrying.
		mDeferredShotSetup = true;
		if( mSubjects.Count==0 ) return;
		
		if( Main.gGameTime<=0f ) {
			// The keep request is stored so the retry from LateUpdate uses it.
			mKeepSameSubject = keepSameSubject;
			mDeferredShotSetup = true;
			return;
		}
		mDeferredShotSetup = false;
		
		if( mSubjA.roadSeg!=null ) {	//--------------------------------------
			if( mSubjA.xForm != null ) {
				Vector3 subjToMe = transform.position - mSubjA.xForm.position;
				// Chooses the side from where the camera now stands relative to the old A's road
				// segment, so a cut keeps the camera on the same side of the line.
				mRightOfTheLine = Vector3.Dot(subjToMe,mSubjA.roadSeg.mLeft)<0f;
			}
		}	//-------------------------------------------------------
		
		mKeepSameSubject = false;
		
		// Defaults for every shot, which setup methods may override. A shot lasts 4 to 8 seconds
		// before any scaling.
		mViewDiscontinuity = true;
		
		mMaxOrientChange = 160f;
		mCameraInertiaStrength = 0f;
		mLocalOffsEnd = new Vector3(-1000f,0f,0f);
		mShotTime = 0f;
		mShotLength = 4f+Random.value*4f;
		
		mCanCheatToPacer = true;
		if( keepSameSubject ) {
			// When one subject's transform is missing, it is rebuilt from the other, so the shot
			// frames a single car.
			if( mSubjA.xForm != null || mSubjB.xForm != null ) {
				if( mSubjA.xForm==null ) mSubjA = new tCamSubj(mSubjB.xForm);
				else if( mSubjB.xForm==null ) mSubjB = new tCamSubj(mSubjA.xForm);
				// else nothing - still got both subjects
			} else {
				keepSameSubject = false; // abandon hope - both subjects lost
			}
		}
		
		if( !keepSameSubject ) {
			// With priority subjects present, half the time A is a random priority car and B is a
			// different random subject.
			if( Random.value<.5f && mPrioritySubjects.Count>0) {
				mSubjA = mPrioritySubjects[ Random.Range(0,mPrioritySubjects.Count) ];
				mSubjB = RandomCamSubject(mSubjA.xForm);			
			} else {
				// Otherwise the old B becomes the new A if it is a different racer, and B is a
				// priority car when any exist, which can be the same car as A.
				if( mSubjB.racer!=null && mSubjA.racer!=mSubjB.racer ) mSubjA = mSubjB;
				else mSubjA = RandomCamSubject(null);
				
				if( mPrioritySubjects.Count>0 ) {
					mSubjB = mPrioritySubjects[ Random.Range(0,mPrioritySubjects.Count) ];
				} else {
					mSubjB = RandomCamSubject(mSubjA.xForm);
				}
			}
		}
		
		// Reset clears offsets and flags and refreshes positions, orientation and road segment
		// before the setups read them.
		mSubjA.Reset();
		mSubjB.Reset();
		
		bool bShotSuccessful = false;
		// Rolls below 0.2 give bolt-on, 0.2 to 0.4 tracking, 0.4 to 0.8 two-shot, and the rest
		// trackside. NewBoltOnShot always returns true, so each pass has at least a 20% chance to
		// end the loop.
		while( !bShotSuccessful ) {
			float shotRoll = Random.value;
			if( shotRoll<.2f ) bShotSuccessful = NewBoltOnShot();
			else if( shotRoll<.4 ) bShotSuccessful = NewTrackingShot();
			else if( shotRoll<.8f ) bShotSuccessful = NewCarTrackingTwoShot();
			else bShotSuccessful = NewTracksideShot();
		}
		
		if( mSubjA.roadSeg!=null ) {
			// Subjects tied to the road measure localOffset.z from this segment index in
			// tCamSubj.Update.
			mSubjA.roadStartIdx = mSubjA.roadSeg.mSegIdx;
		} 
		
		mLocalOffsStart = mSubjA.localOffset;		
		if( mLocalOffsEnd.x==-1000f ) mLocalOffsEnd = mLocalOffsStart;
		
		// Refreshes positions so the first frame of the shot already uses the new offsets.
		mSubjA.Update();
		mSubjB.Update();
	}

	
	//------------------------------------------------------------------------------
	bool NewBoltOnShot()
	{
		mMaxOrientChange = 1000f;
		mCam.fieldOfView = 70f;
		Vector3 dirFromTarget = Vector3.zero;
		
		mBoltedToSubjA = true;
		float sideMul = 1f;
		if( !mRightOfTheLine ) sideMul = -1f;
		
		// If B is ahead along A's forward direction, the camera sits 5.5 units behind the car,
		// otherwise 6 units in front. It is also 2.5 units to the side and 1.9 up.
		if( Vector3.Dot(mSubjB.globalPos-mSubjA.globalPos,mSubjA.orient*Vector3.forward)>0f ) {
			mSubjA.localOffset = new Vector3( 2.5f * sideMul, 1.9f, -5.5f );
		} else {
			mSubjA.localOffset = new Vector3( 2.5f * sideMul, 1.9f, 6f );
		}
		
		// Each branch uses a fresh roll, so the drift is sideways 30% of the time, vertical 35%,
		// and forward or back 35%. A vertical dive lowers the start so the end rises back by the
		// dive amount.
		if( Random.value<.3f ) {
			dirFromTarget = new Vector3( 3f * mSubjA.localOffset.x * (.3f-Random.value),0f,0f );
		} else if( Random.value<.5f ) {
			float camDiveAmount = (.5f-Random.value)*4.5f;
			dirFromTarget = new Vector3(0f,camDiveAmount,0f );
			mSubjA.localOffset.y -= camDiveAmount;
		} else {
			dirFromTarget = new Vector3(0f,0f,4f*mSubjA.localOffset.z*(.2f-Random.value));
		}
		
		mCameraInertiaStrength = 1.6f;
		// B becomes the same car at the mirrored offset, lowered to -0.5, so the camera looks
		// across or along its own car.
		mSubjB = new tCamSubj(mSubjA.xForm);
		mSubjB.localOffset = new Vector3(-mSubjA.localOffset.x,-0.5f,-mSubjA.localOffset.z );
		// 30% of the time the shot keeps 30% of the drift and moves out 10%. Otherwise it has no
		// drift and moves in 10%.
		if( Random.value<.3f ) {
			dirFromTarget *= .3f;
			mSubjA.localOffset *= 1.1f;
		} else {
			dirFromTarget = Vector3.zero;
			mSubjA.localOffset *= .9f;
		}
		mSubjA.clampedToCar = true;
		mSubjB.clampedToCar = true;
		
		if( Random.value<.3f ) {
			mSubjA.localOffset.z *= 1.3f;
			mSubjA.localOffset.x *= .1f;
			mSubjB.localOffset.x *= .2f;
		}
		
		mLocalOffsEnd = mSubjA.localOffset + dirFromTarget;		
		return( true );
	}

	//------------------------------------------------------------------------------
	bool NewTrackingShot()
	{
		// Needs B on the road, because smoothed following reads the road from its segment.
		if( mSubjB.roadSeg==null ) return( false );
		
		mLocalMoveSmoothing = .8f;
		mSubjA.smootherFollow = false;
		mSubjB.smootherFollow = false;
		
		mMaxOrientChange = 1000f;
		mCam.fieldOfView = 70f;
		Vector3 dirFromTarget = Vector3.zero;
		
		mBoltedToSubjA = true;
		float sideMul = 1f;
		if( !mRightOfTheLine ) sideMul = -1f;
		
		if( Vector3.Dot(mSubjB.globalPos-mSubjA.globalPos,mSubjA.orient*Vector3.forward)>0f ) {
			mSubjA.localOffset = new Vector3( 2.5f * sideMul, 1.9f, -5.5f );
		} else {
			mSubjA.localOffset = new Vector3( 2.5f * sideMul, 1.9f, 6f );
		}
		
		if( Random.value<.3f ) {
			dirFromTarget = new Vector3( 3f * mSubjA.localOffset.x * (.3f-Random.value),0f,0f );
		} else if( Random.value<.5f ) {
			float camDiveAmount = (.5f-Random.value)*4.5f;
			dirFromTarget = new Vector3(0f,camDiveAmount,0f );
			mSubjA.localOffset.y -= camDiveAmount;
		} else {
			dirFromTarget = new Vector3(0f,0f,4f*mSubjA.localOffset.z*(.2f-Random.value));
		}
		
		mCameraInertiaStrength = 1.6f;
		mSubjB = new tCamSubj(mSubjA.xForm);
		mSubjB.localOffset = new Vector3(-mSubjA.localOffset.x,-0.5f,-mSubjA.localOffset.z );
		if( Random.value<.3f ) {
			dirFromTarget *= .3f;
			mSubjA.localOffset *= 1.1f;
		} else {
			dirFromTarget = Vector3.zero;
			mSubjA.localOffset *= .9f;
		}
		mSubjA.clampedToCar = true;
		mSubjB.clampedToCar = true;
		
		mSubjA.smootherFollow = true;
		mSubjA.clampedToCar = false;
		// Switches A to smoothed road following and raises and stretches the offset. For example,
		// a y of 1.71 becomes 1.71*0.75+2, about 3.28.
		mSubjA.localOffset = new Vector3(mSubjA.localOffset.x*1f,mSubjA.localOffset.y*.75f+2f,mSubjA.localOffset.z*1.5f );
		dirFromTarget *= 4f;

		mSubjB.smootherFollow = true;
		mSubjB.clampedToCar = false;
		// B sits 20 units on the far side of the car from the camera, so the view looks past the
		// car.
		mSubjB.localOffset.z = Mathf.Sign(mSubjA.localOffset.z)*-20f;
		
		if( Random.value<.3f ) {
			mSubjA.localOffset.z *= 1.3f;
			mSubjA.localOffset.x *= .1f;
			mSubjB.localOffset.x *= .2f;
		} else if( Random.value<.4f ) {		
			mShotLength *= .7f;
			mSubjA.clampedToCar = false;
			mSubjA.smootherFollow = false;
			mSubjA.localOffset.z = .8f+.1f*Random.value;
			mSubjA.localOffset.y = mSubjA.localOffset.y*.5f+.5f;
			mSubjA.localOffset.x *= 1.5f;
			
			mSubjB.clampedToCar = false;
			mSubjB.smootherFollow = false;
			mSubjB.localOffset.z = .5f+.2f*Random.value;
			dirFromTarget *= .25f;
		}
		
		mLocalOffsEnd = mSubjA.localOffset + dirFromTarget;		
		return( true );
	}
		
	//------------------------------------------------------------------------------
	bool NewCarTrackingTwoShot()
	{
		// Compares squared distance against 100 squared to fail when the subjects are more than
		// 100 units apart. B stays on its own car, and after Reset both subjects use Update's
		// RacerTrackOrient branch.
		if( (mSubjA.globalPos-mSubjB.globalPos).sqrMagnitude > 100f*100f ) return( false );
		if( mSubjB.roadSeg==null ) return( false );
		
		mLocalMoveSmoothing = .8f;
		mSubjA.smootherFollow = false;
		mSubjB.smootherFollow = false;
		
		mMaxOrientChange = 1000f;
		mCam.fieldOfView = 70f;
		Vector3 dirFromTarget = Vector3.zero;
		
		mBoltedToSubjA = true;
		float sideMul = 1f;
		if( !mRightOfTheLine ) sideMul = -1f;
		
		if( Vector3.Dot(mSubjB.globalPos-mSubjA.globalPos,mSubjA.orient*Vector3.forward)>0f ) {
			mSubjA.localOffset = new Vector3( 2.5f * sideMul, 1.9f, -5.5f );
		} else {
			mSubjA.localOffset = new Vector3( 2.5f * sideMul, 1.9f, 6f );
		}
		
		if( Random.value<.3f ) {
			dirFromTarget = new Vector3( 3f * mSubjA.localOffset.x * (.3f-Random.value),0f,0f );
		} else if( Random.value<.5f ) {
			float camDiveAmount = (.5f-Random.value)*4.5f;
			dirFromTarget = new Vector3(0f,camDiveAmount,0f );
			mSubjA.localOffset.y -= camDiveAmount;
		} else {
			dirFromTarget = new Vector3(0f,0f,4f*mSubjA.localOffset.z*(.2f-Random.value));
		}
		
		
		if( Random.value<.3f ) {
			mSubjA.localOffset.z *= 1.3f;
			mSubjA.localOffset.x *= .1f;
			mSubjB.localOffset.x *= .2f;
		}
		
		mLocalOffsEnd = mSubjA.localOffset + dirFromTarget;		
		return( true );
	}
	
	//------------------------------------------------------------------------------
	bool NewStaticSpaceShot()
	{
		float myFov = 50f;
		mShotLength *= .5f;
		mCam.fieldOfView = myFov;
		mCameraInertiaStrength = 0f;
		mMaxOrientChange = 100f;
		// A has no transform, racer or road segment, so Update places it at basePos plus its
		// offset. That point lies 10 units to B's side, up to 5 up, and 1 to 2 seconds of B's
		// velocity ahead.
		mSubjA = new tCamSubj(mSubjB.xForm);
		mSubjA.racer = null;
		mSubjA.xForm = null;
		// With racer cleared, B is followed as a plain transform at (0, 0.5, 2) in its local
		// space.
		mSubjB.racer = null;
		
		mSubjB.localOffset = new Vector3(0f,.5f,2f);
		mSubjA.localOffset = mSubjB.xForm.right*-10f;
		if( !mRightOfTheLine ) mSubjA.localOffset *= -1f;
		mSubjA.localOffset += mSubjB.xForm.up * (Random.value*5f);
		mSubjA.localOffset += mSubjB.rb.velocity*(1f+Random.value*1f);
		mSubjA.basePos = mSubjB.xForm.position;
		
		mLocalOffsEnd = mSubjA.localOffset + mSubjB.rb.velocity*(Random.value*3f);
		mSubjA.orient = mSubjB.xForm.rotation;
		mLocalMoveSmoothing = .8f;
		
		return( true );
	}
	
	//------------------------------------------------------------------------------
	bool NewTrackingSpaceShot()
	{
		float myFov = Random.value;
		float kLoZoom = 1f - myFov;
		kLoZoom *= kLoZoom;
		// Higher random values give a wider field of view and a closer camera. A value of 0.5
		// gives a distance of 7+25*0.25 = 13.25 and a field of view of 45.
		kLoZoom = 7f + 25f*kLoZoom;
		myFov = myFov*50f+20f;
		mCam.fieldOfView = myFov;
		mCameraInertiaStrength = .6f*myFov/70f;
		mMaxOrientChange = 1000f;
		// A keeps B's transform but not its racer, so its offset orbits in B's local space, and
		// the orbit angle moves by wangleVel*1.2 radians over the shot.
		mSubjA = new tCamSubj(mSubjB.xForm);
		mSubjA.racer = null;
		mSubjB.racer = null;
		
		float wangle = Random.value * Mathf.PI*2f;
		mSubjB.localOffset = new Vector3(0f,.5f,2f);
		mSubjA.localOffset = new Vector3(kLoZoom*Mathf.Sin(wangle),(.7f-Random.value)*.5f*kLoZoom,kLoZoom*Mathf.Cos(wangle));
		if( !mRightOfTheLine ) mSubjA.localOffset.x *= -1f;
		
		float wangleVel = 1f-2f*Random.value;
		wangleVel = Ont.QuadUnitFloat(wangleVel,.4f);
		if( Random.value>.5f ) wangleVel *= -1f;
		wangle += wangleVel*1.2f;
		mLocalOffsEnd = new Vector3(kLoZoom*Mathf.Sin(wangle),(.7f-Random.value)*.5f*kLoZoom,kLoZoom*Mathf.Cos(wangle));
		if( !mRightOfTheLine ) mLocalOffsEnd.x *= -1f;
		mLocalMoveSmoothing = .8f;
		
		return( true );
	}
	
	

	//------------------------------------------------------------------------------
	bool NewTracksideShot()
	{		
		if( mSubjB.roadSeg==null ) return(false);
		
		Vector3 dirFromTarget = Vector3.zero;		
		float kLoZoom = Random.value;
		float kLoAngle = 1f - kLoZoom;
		kLoAngle *= kLoAngle;
		// A random value of 0.2 gives a field of view of 30 and kLoAngle of 64, which adds height
		// and side distance below.
		kLoAngle = 100f * kLoAngle;
		kLoZoom = kLoZoom*50f+20f;
		mCam.fieldOfView = kLoZoom;
		mCameraInertiaStrength = 1.6f*kLoZoom/70f;
		
		float offsetMul = Random.value;
		offsetMul *= .4f;
		
		mShotLength *= .5f;
		
		
		if( mSubjB.roadSeg==null ) return(false);
		mbRoadGen kRoad = mSubjB.roadSeg.mRoad;
		// B's racer is not null here, because Update clears roadSeg for subjects without a racer.
		float carSpeed = mSubjB.racer.GetSpeed();
		float wDist = carSpeed * mShotLength * .3f;
		
		mSubjA = new tCamSubj(mSubjB.xForm);
		mSubjA.xForm = null;		
		// Places A on the segment the car reaches after covering 30% of the shot at its current
		// speed. At speed 40 over a 3-second shot that is 36 units ahead. Past the road's end, A
		// falls back to B's segment.
		mSubjA.roadSeg = kRoad.GetSeg( (int)(mSubjB.roadSeg.mSegIdx+wDist/mbRoadGen.kRoadSegLen) );
		if( mSubjA.roadSeg ==null ) mSubjA.roadSeg = mSubjB.roadSeg;
		// Puts the camera near the road edge, raised above the camber. During the shot it slides
		// along the road by up to 40 plus the car's speed units.
		mSubjA.localOffset = new Vector3( (1f-offsetMul)*kRoad.mRoadWidth*.5f + kLoAngle*.01f, mSubjA.roadSeg.mCamber+2f+.5f*offsetMul*kLoAngle,0f);
		if( !mRightOfTheLine ) mSubjA.localOffset.x *= -1f;
		
		mSubjB.clampedToCar = false;
		mSubjB.smootherFollow = true;
		
		float camPangle = kLoAngle*(.0f+1.3f*Random.value);
		float camPnewangle = kLoAngle*(.0f+1.3f*Random.value);
		mSubjA.localOffset.y += camPangle;
		dirFromTarget = new Vector3(0f,camPnewangle-camPangle,Random.value*(40f+carSpeed));
		
		mLocalMoveSmoothing = .2f;
		// The look-at point is 11 units ahead along B's smoothed road position.
		mSubjB.localOffset.z = 11f;
		mLocalOffsEnd = mSubjA.localOffset + dirFromTarget;		
		return( true );
	}
	
	
	//------------------------------------------------------
	tCamSubj RandomCamSubject(Transform notThis)
	{
		// With fewer than two subjects the first is returned without checking notThis.
		if( mSubjects.Count<2 ) return( mSubjects[0] );
		bool bFound = false;
		tCamSubj nSubj = kNullSubj;
		while( !bFound ) {
			nSubj = mSubjects[ Random.Range(0,mSubjects.Count) ];
			// Draws again until the subject's transform differs from notThis.
			if( notThis==null || notThis!=nSubj.xForm ) bFound = true;
		}
		return( nSubj );		
	}
	
	
	//------------------------------------------------------
	void BuildSubjectList()
	{
		if( mSubjects == null ) {
			mSubjects = new List<tCamSubj>();
			mPrioritySubjects = new List<tCamSubj>();
		} else {
			mSubjects.Clear();
			mPrioritySubjects.Clear();
		}
		
		// Players without a car are skipped. Those with a controller are added to both lists as
		// separate struct copies.
		foreach( PlayerInfo pinf in Main.AllRacerPlayers() ) {
			if( pinf.raceCar == null ) continue;
			
			tCamSubj sj = new tCamSubj(pinf.raceCar.transform);
			mSubjects.Add(sj);
			
			if( pinf.controller!=null ) {
				mPrioritySubjects.Add(sj);
			}
			
		}
	}
	
	//==============================================
	struct tCamSubj
	{
		public Transform	xForm;
		public Rigidbody rb;
		public mbRacer		racer;
		public int			roadStartIdx;
		public Vector3		localOffset;
		public bool			clampedToCar;
		public bool			smootherFollow;
		public Vector3		basePos;
		public Vector3		globalPos;
		public Vector3		globalVelocity;
		public Quaternion	orient;
		public mbRoadSeg		roadSeg;
		
		public tCamSubj(Transform inObj)
		{
			clampedToCar = false;
			smootherFollow = false;
			localOffset = Vector3.zero;
			globalPos = Vector3.zero;
			globalVelocity = Vector3.zero;
			orient = Quaternion.identity;
			basePos = Vector3.zero;
			
			roadStartIdx = 0;
			xForm = inObj;
			racer = null;
			rb = null;	
			roadSeg = null;		
			
			if( inObj==null ) return;
			 
			// Only a non-null transform has its racer and rigidbody looked up.
			racer = inObj.GetComponent<mbRacer>();
			rb = inObj.GetComponent<Rigidbody>();
		}
		
		//--------------------------------------------------------------------
		public void Reset()
		{
			// Keeps xForm, racer, rb and roadStartIdx and clears the rest, then refreshes the
			// position at once.
			clampedToCar = false;
			smootherFollow = false;
			roadSeg = null;
			localOffset = Vector3.zero;
			globalPos = Vector3.zero;
			globalVelocity = Vector3.zero;
			orient = Quaternion.identity;
			basePos = Vector3.zero;
			
			Update();
		}
		
		//--------------------------------------------------------------------
		public void Update()
		{			
			if( xForm!=null ) {
				if( racer!=null ) {
					// The road segment is refreshed from the racer every update.
					roadSeg = racer.GetRoadSeg();
					if( clampedToCar ) {
						globalPos = xForm.TransformPoint(localOffset);
						orient = xForm.rotation;
					} else if( smootherFollow && roadSeg!=null) {
						mbRoadGen kRoad = roadSeg.mRoad;
						// The offset is applied in the smoothed road frame at the racer's track
						// position rather than in the car's own frame.
						if( kRoad.CalcSmoothOrient(racer.mTrackPosition,out globalPos,out orient)) {
							Vector3 myLocalOffs = localOffset;
							myLocalOffs = orient * myLocalOffs;
							globalPos += myLocalOffs;
						}
					} else {
						Vector3 lookUp;
						racer.GetCamPos(out globalPos,out lookUp);
						globalPos = xForm.TransformPoint(localOffset);
						if( roadSeg!=null ) {
							orient = RacerTrackOrient(racer);
						} else {
							// Off the road, the orientation turns slowly toward the car's rotation
							// at 10% of deltaTime per update.
							orient = Quaternion.Slerp(orient,xForm.rotation,Time.deltaTime*.1f);	
						}
					
						globalPos += orient * localOffset;
					}
				} else {
					roadSeg = null;
					globalPos = xForm.TransformPoint(localOffset);				
					orient = xForm.rotation;
				}
				
				// Velocity of the offset point on the rigidbody.
				if( rb!=null ) globalVelocity = rb.GetRelativePointVelocity(localOffset);
			} else if( roadSeg!=null ) {
				mbRoadGen kRoad = roadSeg.mRoad;
				// Road-tied anchor: z moves along the track from roadStartIdx in segment lengths.
				// The anchor is placed only when the track position is between 0 and 1, and is
				// left in place otherwise.
				float nPos2 = kRoad.TrackPosition(roadStartIdx,localOffset.z/mbRoadGen.kRoadSegLen);
				if( nPos2>=0f && nPos2<=1f ) {
					Vector3 nPos;
					Quaternion nOrient;					
					if( kRoad.CalcSmoothOrient(nPos2,out nPos,out nOrient)) {
						// z is already used up as track distance, so only x and y offset the
						// anchor in the road's frame.
						Vector3 nOffset = new Vector3(localOffset.x,localOffset.y,0f);

						globalPos = nPos + nOrient*nOffset;
						orient = nOrient;
					}
					roadSeg = kRoad.GetSeg(kRoad.SegIdxFromTrackPos(nPos2));
				}
			} else if( basePos!= Vector3.zero ) {
				// Free point, used when basePos is nonzero.
				globalPos = basePos + localOffset;
			}
		}
	}
}
