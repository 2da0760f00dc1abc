// "EyeballTalk": the eyeball talk scene. mbEyeballTalk shows the slides Slide0.. (left/right), drops pandas
// (space; the first is the freak with tentacles TentacleA..C, T grows them), toggles the floor (down);
// the pandas' mbEyeManager eyes follow the points of interest (camera, mouse cursor, pandas, swirlers);
// the floor's reflection probe follows the camera (RealtimeReflection).
using UnityEngine;

public static class EyeballScene
{
	public static void Build()
	{
		InControl.InControlManager input = B.Go("InControl").AddComponent<InControl.InControlManager>();
		input.customProfiles.Add("KeyboardAndMouseRib.RibKeyboardAndMouseProfile");

		GameObject camGo = B.Go("Main Camera");
		camGo.tag = "MainCamera";
		camGo.transform.position = new Vector3(0f, 150f, -600f);
		Camera cam = camGo.AddComponent<Camera>();
		Transform starfield = B.Go("Starfield", camGo.transform).transform;
		starfield.gameObject.AddComponent<ParticleSystem>();
		mbChaseCam chase = camGo.AddComponent<mbChaseCam>();
		chase.mStarfield = starfield;
		chase.enabled = false;

		GameObject cursor = B.Go("Cursor");
		mbMouseObject mouse = cursor.AddComponent<mbMouseObject>();
		mouse.mParent = cam;
		mouse.mSpinner = B.Go("Spinner", cursor.transform).transform;
		Prefabs.Mesh(mouse.mSpinner.gameObject);
		mouse.mSpinAxis = Vector3.up;
		GameObject marker = B.Go("ClickMarker");
		marker.transform.position = new Vector3(0f, 50f, 0f);
		Prefabs.Mesh(marker);
		marker.AddComponent<ClickToMove>();

		GameObject floor = B.Go("Floor");
		Prefabs.Mesh(floor);
		BoxCollider box = floor.AddComponent<BoxCollider>();
		box.size = new Vector3(2000f, 10f, 2000f);
		box.center = new Vector3(0f, -5f, 0f);
		GameObject probe = B.Go("FloorReflection");
		probe.AddComponent<ReflectionProbe>();
		probe.AddComponent<RealtimeReflection>().target = floor.transform;

		for (int i = 0; i < 3; i++)
		{
			GameObject swirl = B.Go("Swirler" + i);
			swirl.transform.position = new Vector3(i * 100f - 100f, 200f, 200f);
			Prefabs.Mesh(swirl);
			mbSwirler s = swirl.AddComponent<mbSwirler>();
			s.mRadius = 400f;
		}

		GameObject ui = B.Go("Slides");
		ui.AddComponent<RectTransform>();
		ui.AddComponent<UnityEngine.UI.Canvas>();
		ui.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		string[] slides = { "Eyeballs", "Points of interest", "Blinking", "Tentacles" };
		for (int i = 0; i < slides.Length; i++)
			B.Text("Slide" + i + "Text", B.Ui("Slide" + i, ui.transform).transform, slides[i]);

		mbEyeballTalk talk = B.Go("EyeballTalk").AddComponent<mbEyeballTalk>();
		talk.mCam = chase;
		talk.mCursor = cursor;
		talk.mFloor = floor;
		talk.mPanda = Panda("Panda", false);
		talk.mPandaFreak = Panda("PandaFreak", true);
		talk.mSmoke = B.Add<ParticleSystem>("Smoke", talk.transform);
		talk.mSparks = B.Add<ParticleSystem>("Sparks", talk.transform);
	}

	// A panda (kept off as the template mbEyeballTalk clones): a falling body with two eyes and their lids, gone
	// once it has fallen off (mbDestroyOnFall).
	static mbObservable Panda(string name, bool freak)
	{
		GameObject go = B.Go(name, null, false);
		Prefabs.Mesh(go);
		go.AddComponent<Rigidbody>().mass = 10f;
		go.AddComponent<SphereCollider>().radius = 20f;
		mbObservable obs = go.AddComponent<mbObservable>();
		go.AddComponent<mbDestroyOnFall>();
		// The face is on the head's -z side: mbEyeManager rates what lies there (its forward points into the
		// head), and the eyes rest looking out of the face.
		Transform head = B.Go("Head", go.transform).transform;
		head.localPosition = new Vector3(0f, 20f, 0f);
		Transform[] eyes = new Transform[2], upper = new Transform[2], lower = new Transform[2];
		for (int i = 0; i < 2; i++)
		{
			string side = i == 0 ? "L" : "R";
			eyes[i] = B.Go("Eye" + side, head).transform;
			eyes[i].localPosition = new Vector3(i == 0 ? -6f : 6f, 0f, -8f);
			eyes[i].localRotation = Quaternion.Euler(0f, 180f, 0f);
			Prefabs.Mesh(eyes[i].gameObject);
			upper[i] = B.Go("UpperLid" + side, head).transform;
			lower[i] = B.Go("LowerLid" + side, head).transform;
		}
		mbEyeManager manager = head.gameObject.AddComponent<mbEyeManager>();
		manager.mEye = eyes;
		manager.mUpperLid = upper;
		manager.mLowerLid = lower;
		if (freak)
			foreach (string t in new[] { "TentacleA", "TentacleB", "TentacleC" })
			{
				GameObject tentacle = B.Go(t, go.transform);
				Prefabs.Mesh(tentacle);
				tentacle.transform.localScale = new Vector3(3f, 3f, 3f);
			}
		return obs;
	}
}
