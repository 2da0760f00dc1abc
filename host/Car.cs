// The racer prefab NewCars/<car>: mbRacer with its Rigidbody, collider, mbObservable, mbCarUpgrade and
// mbReplayable; child 0 the body (mounts, skid particles, afterburner), child 1 the reflection holder
// (DirtyReflection), then the four WheelColliders (FL, FR, RL, RR), the default wheel meshes, the
// pickup icons over the car and the sounds.
using UnityEngine;

public static class Car
{
	static readonly Vector3[] wheelPos = { new Vector3(-1.1f, 0.9f, 1.5f), new Vector3(1.1f, 0.9f, 1.5f), new Vector3(-1.1f, 0.9f, -1.5f), new Vector3(1.1f, 0.9f, -1.5f) };

	public static void Build(GameObject root)
	{
		root.layer = Main.gCarsGroundedLayer;
		Rigidbody rb = root.AddComponent<Rigidbody>();
		rb.mass = 1000f;
		rb.drag = 1f;
		rb.angularDrag = 1f;
		rb.useGravity = false; // mbRacer pulls the car towards the road itself
		BoxCollider box = root.AddComponent<BoxCollider>();
		// From the root, where the car's minigun bullets start, to the top of the body.
		box.size = new Vector3(2.2f, 1.5f, 4.2f);
		box.center = new Vector3(0f, 0.75f, 0f);
		mbObservable obs = root.AddComponent<mbObservable>();
		obs.mHasFirstPerson = true;
		obs.mFirstPersonLocalPos = new Vector3(0f, 1.4f, 0.2f);

		Transform body = B.Go("Body", root.transform).transform;
		Prefabs.Mesh(body.gameObject);
		B.Go("Particle_Skiding_Left", body, false).AddComponent<ParticleSystem>();
		B.Go("Particle_Skiding_Right", body, false).AddComponent<ParticleSystem>();
		mbCarUpgrade upgrade = root.AddComponent<mbCarUpgrade>();
		foreach (string mount in new[] { "chassisPosition", "enginePosition", "wheelPosition", "gearboxPosition", "antennaPosition", "hatPosition", "slipstreamPosition" })
			B.Set(upgrade, mount, B.Go(mount, body).transform);
		GameObject afterburner = B.Go("Afterburner", body);
		Prefabs.Mesh(afterburner);

		Transform reflection = B.Go("Reflection", root.transform).transform;
		GameObject dirty = B.Go("DirtyReflection", reflection);
		Prefabs.Mesh(dirty);
		dirty.AddComponent<DirtyReflection>();

		WheelCollider[] cols = new WheelCollider[4];
		Transform colliders = B.Go("WheelColliders", root.transform).transform;
		Transform wheels = B.Go("Wheels", root.transform).transform;
		Prefabs.Wheels(wheels.gameObject);
		Transform[] geom = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			WheelCollider w = B.Add<WheelCollider>("WheelCollider" + i, colliders);
			w.transform.localPosition = wheelPos[i];
			w.radius = 1f;
			w.suspensionDistance = 1.5f;
			w.sprungMass = rb.mass * 6f / 4f;
			WheelFrictionCurve side = w.sidewaysFriction;
			side.stiffness = 20000f;
			w.sidewaysFriction = side;
			cols[i] = w;
			geom[i] = wheels.GetChild(i);
			geom[i].localPosition = wheelPos[i];
		}

		mbRacer racer = root.AddComponent<mbRacer>();
		B.Set(racer, "references.mWheelCol", cols);
		B.Set(racer, "references.mWheelGeom", geom);
		B.Set(racer, "references.nameTextFont", Resources.Load<Font>("Fonts/NameTag"));
		B.Set(racer, "particles.mAfterburner", afterburner);
		B.Set(racer, "particles.chassisParticles", new[] { B.Add<ParticleSystem>("ChassisSparks", body) });
		B.Set(racer, "particles.slipStreamParticles", new[] { B.Add<ParticleSystem>("SlipstreamL", body), B.Add<ParticleSystem>("SlipstreamR", body) });
		B.Set(racer, "particles.mAfterburnerPtcl", new[] { B.Add<ParticleSystem>("AfterburnerFlame", afterburner.transform) });
		B.Set(racer, "particles.mBurning", B.Add<ParticleSystem>("Burning", body));
		B.Set(racer, "particles.startBoostParticles", B.Go("StartBoost", body, false));
		racer.cam.FP_CameraHeight = 1.4f;
		racer.cam.FP_CameraForward = 0.2f;
		Transform icons = B.Go("Icons", root.transform).transform;
		Icons(racer, "front", icons);
		Icons(racer, "back", icons);
		Transform audio = B.Go("Audio", root.transform).transform;
		foreach (string s in new[] { "mEngineSound", "mSlipStreamSound", "mThudSound", "mCrashSound", "mJumpSound", "mBoostSound", "mSlowStartSound", "mCarExplosion" })
			B.Set(racer, "audio." + s, B.Add<AudioSource>(s, audio));

		root.AddComponent<mbReplayable>().racer = racer;
		B.Placeholders(root);
	}

	// The pickup icons shown over the car, one set seen from the front and one from behind.
	static void Icons(mbRacer racer, string side, Transform parent)
	{
		GameObject holder = B.Go(side + "Icons", parent);
		B.Set(racer, "references.iconRefs." + side + "IconsParent", holder);
		foreach (string icon in new[] { "shieldIcon", "ghostIcon", "missileIcon", "minigunIcon", "bombIcon" })
		{
			GameObject go = B.Go(icon, holder.transform, false);
			Prefabs.Mesh(go);
			B.Set(racer, "references.iconRefs." + side + "Icons." + icon, go);
		}
	}
}
