/*
 * Runs a demo scene. Start gathers objects named Slide0, Slide1, … and shows them one at a time on
 * the arrow keys. Space spawns pandas, Down toggles the floor, and T grows or shrinks the
 * tentacles of the latest freak panda. Start also sets gravity and initialises mbEyeManager. Init
 * runs on the first Update, after Start, and registers the camera, cursor and three pandas as
 * points of interest.
 */
using UnityEngine;
using System.Collections.Generic;

public class mbEyeballTalk : MonoBehaviour {
	public mbChaseCam mCam;
	public mbObservable mPanda;
	public mbObservable mPandaFreak;

	public GameObject mCursor;
	public GameObject mFloor;

	public ParticleSystem mSmoke;
	public ParticleSystem mSparks;

	List<Transform> mEyeStalk;
	List<float> mEyeStalkScale;
	float mTentacleTransition;

	private List<GameObject> mSlides;
	private int mSlideNum;

	private int mPandaCount;

	private bool mFirstFrame = true;
	private void Start () {
		bool cont = true;
		int cur = 0;
		mSlides = new List<GameObject>();
		// The search stops at the first missing number, so Slide0, Slide1 and Slide3 yield two
		// slides.
		while(cont) {
			GameObject slide = GameObject.Find("Slide"+cur);
			if(slide == null) {
				// No more slides
				break;
			}

			mSlides.Add(slide);
			cur++;
		}
		foreach(var slide in mSlides) {
			slide.SetActive(false);
		}
		// Slide0 must exist; with no slides the list is empty and this index throws.
		mSlides[0].SetActive(true);
		mSlideNum = 0;

		mEyeStalk = new List<Transform>();
		mEyeStalkScale = new List<float>();

		Physics.gravity = new Vector3(0, -1000, 0);

		mbEyeManager.InitEyeManagers();
	}

	private void Init () {
		mbEyeManager.AddPoi_All(mCam.transform);
		mbEyeManager.AddPoi_All(mCursor.transform);

		SpawnPanda();
		SpawnPanda();
		SpawnPanda();
	}

	// Update is called once per frame
	private void Update () {

		if(mFirstFrame) {
			Init();
			mFirstFrame = false;
		}

		if(Input.GetKeyDown(KeyCode.Space)) {
			SpawnPanda();
		}

		if(Input.GetKeyDown(KeyCode.DownArrow)) {
			mFloor.SetActive(!mFloor.activeInHierarchy);

			// Resetting the count makes the next three spawns reuse the fixed front row, with the
			// first again being the freak panda.
			mPandaCount = 0;
		}

		// Update slides
		int targSlide = -1;
		if(Input.GetKeyDown(KeyCode.LeftArrow)) {
			if(mSlideNum > 0) {
				targSlide = mSlideNum - 1;
			} else {
				// Left from slide 0 wraps to the last slide, and Right from the last wraps to 0.
				targSlide = mSlides.Count - 1;
			}
		} else if(Input.GetKeyDown(KeyCode.RightArrow)) {
			targSlide = (mSlideNum + 1) % mSlides.Count;
		}

		if(targSlide != -1) {
			mSlides[mSlideNum].SetActive(false);
			mSlideNum = targSlide;
			mSlides[mSlideNum].SetActive(true);
		}

		// Check for tentacles
		UpdateTentacles();
	}

	private void SpawnPanda () {
		mPandaCount++;

		Vector3 pos = new Vector3(0, 500, 0);
		Quaternion rot;

		GameObject prefab = mPanda.gameObject;
		// Counts 1, 2 and 3 place pandas at x -140, 30 and 200 with z 0, 50 and 0. Yaw is x ×
		// 0.34, so -47.6, 10.2 and 68 degrees.
		if(mPandaCount < 4) {
			pos.x = (mPandaCount * 170) - 310;
			pos.z = 50 - Mathf.Abs(((2 - mPandaCount) * 50));

			rot = Quaternion.Euler(0, pos.x * 0.34f, 0);

			if(mPandaCount == 1) {
				prefab = mPandaFreak.gameObject;
			}
		} else {
			// Later pandas start from (0, 500, 0) with Vec3AddNoise applied at 200. Yaw is
			// Ont.RndFloat() scaled by 120 and shifted by -60.
			pos.Vec3AddNoise(out pos, 200);
			rot = Quaternion.Euler(0, Ont.RndFloat() * 120 - 60, 0);
		}

		GameObject pandaObj = Instantiate(prefab, pos, rot);
		pandaObj.SetActive(true);

		mbEyeManager.AddPoi_All(pandaObj.transform);


		// Tentacles are found by name in the new panda, and their current x scale is stored as the full size.
		if(prefab == mPandaFreak.gameObject) {
			// Only the newest freak panda's tentacles are tracked, so earlier entries are dropped.
			// mEyeStalk and mEyeStalkScale stay parallel by index.
			mEyeStalk.Clear();
			mEyeStalkScale.Clear();

			Transform[] parts = pandaObj.GetComponentsInChildren<Transform>();
			mEyeStalk.Add(System.Array.Find(parts, x => x.name == "TentacleA"));
			mEyeStalk.Add(System.Array.Find(parts, x => x.name == "TentacleB"));
			mEyeStalk.Add(System.Array.Find(parts, x => x.name == "TentacleC"));
			foreach(var stalk in mEyeStalk) {
				mEyeStalkScale.Add(stalk.localScale.x);
			}

			// Slightly larger to avoid a minor visual glitch
			mTentaclesOut = false;
			mTentacleTransition = 0.01f;
		}
	}

	bool mTentaclesOut;
	private void UpdateTentacles () {
		if(Input.GetKeyDown(KeyCode.T)) {
			mTentaclesOut = !mTentaclesOut;
		}

		// 3 units per second
		float spd = 3.0f;
		float prevTrans = mTentacleTransition;
		if(mTentaclesOut) {
			// At 3 per second a full grow or shrink takes about a third of a second.
			mTentacleTransition += Time.deltaTime * spd;
		} else {
			mTentacleTransition -= Time.deltaTime * spd;
		}
		// Clamp between 0 and 1
		mTentacleTransition = Mathf.Clamp01(mTentacleTransition);

		// Scales are rewritten only when the transition value changed, so once it rests at 0 or 1
		// the stalks are left alone.
		if(mTentacleTransition != prevTrans) {
			// The seed restarts at 10 each frame, so each stalk gets the same start and range
			// every time. It then advances by 0x202C per stalk.
			uint rndSeed = 10;
			int curStalk = 0;
			foreach(var stalk in mEyeStalk) {
				// Makes the animation go between 0.2 and 0.6
				float tRange = 0.2f + 0.4f * Ont.RndFloat(rndSeed ^ 0x45474);

				// Makes the starting t between 0.0 and 0.4
				float tStart = Ont.RndFloat(rndSeed ^ 0x7040) * 0.4f;

				// For example, with tStart 0.2, tRange 0.4 and transition 0.4, t is 0.5. Easing
				// with sin(π/4) gives about 0.707, so s is about 0.736 and width is about 0.542 of
				// full size.
				float t = (mTentacleTransition - tStart) / tRange;
				t = Mathf.Clamp01(t);
				t = Mathf.Sin(t * Mathf.PI * 0.5f);

				// At t = 0 a stalk is 0.1 long and 0.01 thick relative to its stored size, and at
				// t = 1 it is full size.
				float s = 0.9f * t + 0.1f;
				stalk.localScale = new Vector3(s * s, s, s*s) * mEyeStalkScale[curStalk];

				rndSeed += 0x202C;
				curStalk++;
			}
		}
	}
	
	void FixedUpdate() {
		
	}
	
}
