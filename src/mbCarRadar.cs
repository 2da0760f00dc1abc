/*
 * Draws a UI radar of the racers around one bound car. BindToCar must be called before Update: it
 * resolves the player index, creates the marker images once under the first child transform and
 * hides them. Update places each racer's marker from the lane and track position differences,
 * squashed by NormaliseX and NormaliseY, and sizes it by distance. It then reorders siblings so
 * that the nearest other car's marker is drawn on top.
 */
using UnityEngine;

public class mbCarRadar : MonoBehaviour
{
	const float kWarningLightBlinkRate = 0.15f;

	//=======================================================================================
	private class tCarMarker
	{
		public bool active;
		public float xRelPos;
		public float yRelPos;
		public float renderPriority;
		public GameObject gfx;
		public UnityEngine.UI.RawImage img;
	}
	//--
	public Texture carTex;

	[SerializeField] GameObject warningLight;
	float warningLightBlinkCtr;
	tCarMarker[] mMarker;
	mbRacer mCar;
	int mPlayerIdx;

	//--

	public void BindToCar(mbRacer inCar)
	{
		mCar = inCar;
		mPlayerIdx = Main.RacerToPlayerIdx(inCar);

		if(mPlayerIdx == -1)
		{
			Debug.LogError("failed to find player index for radar.");
			gameObject.SetActive(false);
			return;
		}

		if(mMarker == null)
		{
			// Nine markers; Update indexes them by player index, so every player index it uses
			// must be below 9.
			mMarker = new tCarMarker[9];
			for(int i=0; i<mMarker.Length; i++)
			{
				mMarker[i] = new tCarMarker();
			}
		}

		for(int i=mMarker.Length-1; i>=0; i--)
		{
			mMarker[i].active = false;
			GameObject pip = mMarker[i].gfx;
			if(pip!=null)
			{
				pip.SetActive(false);
			}
			else
			{
				//create marker graphic. 
				pip = new GameObject();
				pip.SetActive(false);
				// Requires the radar object to have at least one child to hold the markers.
				pip.transform.SetParent(this.transform.GetChild(0));
				pip.transform.localPosition = Vector3.zero;
				pip.transform.localRotation = Quaternion.identity;
				pip.transform.localScale = Vector2.one*0.2f;
				mMarker[i].gfx = pip;
				mMarker[i].img = pip.AddComponent<UnityEngine.UI.RawImage>();
				mMarker[i].img.texture = carTex;
				UnityEngine.UI.RawImage img = mMarker[i].gfx.GetComponent<UnityEngine.UI.RawImage>();
				// The colour is set only when a marker is created, so rebinding keeps the colours
				// from the first bind.
				img.color = Main.gPlayerInfo[i].worldColour;
			}
		}

		gameObject.SetActive(true);
	}

	public void Update()
	{
		if(!mCar.IsAlive())
		{
			return;
		}

		if(mMarker!=null)
		{
			for(int i=0; i<Main.gNumPlayers; i++)
			{
				tCarMarker pipData = mMarker[i];
				mbRacer markedCar = Main.gPlayerInfo[i].raceCar;

				if(markedCar!=null)
				{
					pipData.active = true;

					float xFac = markedCar.mLanePosition - mCar.mLanePosition;
					float yFac = markedCar.mTrackPosition - mCar.mTrackPosition;

					pipData.xRelPos = NormaliseX(xFac);
					pipData.yRelPos = NormaliseY(yFac);
					// A distance measure with lane offset at half weight; for example, x 0.4 and y
					// 0.2 give 0.08 + 0.04 = 0.12.
					pipData.renderPriority = 0.5f*pipData.xRelPos*pipData.xRelPos + pipData.yRelPos*pipData.yRelPos;

					// Player icon always rendered center
					if(i != mPlayerIdx)
					{
						pipData.gfx.SetActive(true);
					}

					// Nearer cars draw larger; for example, a priority of 0.12 gives (0.88 * 0.5 +
					// 0.2) / 2 = 0.32 as the final scale.
					float shadowSize = (1.0f - pipData.renderPriority);
					shadowSize = Mathf.Clamp01(shadowSize);
					shadowSize *= 0.5f;
					shadowSize += 0.2f;
					
					Vector3 pos = pipData.gfx.transform.position;
					// x comes out opposite in sign to the lane difference; because NormaliseY
					// already flips its sign, y ends up with the same sign as the track position
					// difference.
					pos.x = -pipData.xRelPos;
					pos.y = -pipData.yRelPos;
					pos.z = 0.0f + pipData.renderPriority*0.05f;
					
					mMarker[i].gfx.transform.localPosition = pos * 30;
					mMarker[i].gfx.transform.localScale = Vector2.one*shadowSize/2f;
				}

				// bring the marker of the closest car to the front
				float minDist = 9999999f;
				// Stays 0 when no other car is found, and marker 0 is then moved to the front.
				int closestRaceCar = 0;
				for(int j = 0; j <  Main.gPlayerInfo.Length; j++)
				{
					if(j!=mPlayerIdx)
					{
						if(Main.gPlayerInfo[j].raceCar != null)
						{
							float dist = Vector3.Distance(Main.gPlayerInfo[j].raceCar.transform.position, mCar.transform.position);
							if(dist < minDist)
							{
								minDist = dist;
								closestRaceCar = j;
								// Each new nearest car is moved to the last sibling, so after the
								// loop the closest marker is last and Unity UI draws it over the
								// others.
								mMarker[j].gfx.transform.SetSiblingIndex(mMarker.Length - 1); /// because it must be closer to us than all the ones behind it recently
							}
						}
					}
				}

				//set front depending on closest yet
				mMarker[closestRaceCar].gfx.transform.SetSiblingIndex(mMarker.Length - 1);
			}
		}
	}

	float NormaliseX(float inX)
	{
		float absVal = Mathf.Abs (inX);
		absVal = Ont.CurveToOne (absVal, 7);

		if (inX < 0.0f)
			return -absVal;
		return absVal;

	}

	float NormaliseY(float inY)
	{
		float absVal = Mathf.Abs (inY);

		// The curve scale is 16 divided by the road length, so track differences are measured
		// relative to one road length.
		absVal = Ont.CurveToOne (absVal, (16.0f / mbRoadGen.kRoadLength));

		if (inY < 0.0f)
			return absVal;
		return -absVal;
	}

	public void Render()
	{
	}


	
}
