// The prefabs mbGlobal.prefabs points at (pickups, bombs, missile, minigun bullet, explosions) and the
// replay hint (uiElements.showGUIInstruct). Registered under "Prefabs/<name>" and loaded into mbGlobal by GameScene.
using UnityEngine;
using UnityEngine.UI;

public static class Pickups
{
	public static void Register()
	{
		foreach (string name in new[] { "MissilePickup", "ShieldPickup", "GhostPickup", "MinigunPickup", "RandomPickup" })
			EngineHost.RegisterPrefab("Prefabs/" + name, root => Pickup(root));
		EngineHost.RegisterPrefab("Prefabs/PlayerBomb", root => Bomb(root));
		EngineHost.RegisterPrefab("Prefabs/PacerBomb1", root => Bomb(root));
		EngineHost.RegisterPrefab("Prefabs/PacerBomb2", root => Bomb(root));
		EngineHost.RegisterPrefab("Prefabs/Projectile", Projectile);
		EngineHost.RegisterPrefab("Prefabs/MinigunBullet", root =>
		{
			root.layer = Main.gMinigunLayer;
			Prefabs.Mesh(root);
			root.AddComponent<SphereCollider>().isTrigger = true;
		});
		EngineHost.RegisterPrefab("Prefabs/Explosion", root => Explosion(root, 3f));
		EngineHost.RegisterPrefab("Prefabs/ExplosionQuick", root => Explosion(root, 1f));
		EngineHost.RegisterPrefab("Prefabs/ShowGUIInstruct", root =>
		{
			Prefabs.Ui(root);
			root.AddComponent<Text>().text = Language.Get("REPLAY_SCREEN_TEXT");
			TextFadeOut fade = root.AddComponent<TextFadeOut>();
			fade.waitForFade = 2f;
			fade.fadeLength = 1f;
		});
	}

	public static GameObject Load(string name) => Resources.Load<GameObject>("Prefabs/" + name);

	// The prefab references of mbGlobal.prefabs, as the editor would have set them.
	public static void Wire(mbGlobal global)
	{
		mbGlobal.Pickups p = global.prefabs.pickups;
		p.missilePickup = Load("MissilePickup");
		p.shieldPickup = Load("ShieldPickup");
		p.ghostPickup = Load("GhostPickup");
		p.minigunPickup = Load("MinigunPickup");
		p.randomPickup = Load("RandomPickup");
		p.playerBomb = Load("PlayerBomb");
		p.pacerBomb1 = Load("PacerBomb1");
		p.pacerBomb2 = Load("PacerBomb2");
		p.minPacerBombScale = 1f;
		p.maxPacerBombScale = 3f;
		p.projectile = Load("Projectile");
		p.minigunBullet = Load("MinigunBullet");
		global.prefabs.explosionGo = Load("Explosion");
		global.prefabs.explosionGoQuick = Load("ExplosionQuick");
		global.sceneReferences.uiElements.showGUIInstruct = Load("ShowGUIInstruct");
	}

	// A road pickup: a trigger on the pickups layer that times out (mbPickup); mbRoadGen names the instance.
	static void Pickup(GameObject root)
	{
		root.layer = Main.gPickupLayer;
		Prefabs.Mesh(root);
		SphereCollider s = root.AddComponent<SphereCollider>();
		s.isTrigger = true;
		s.radius = 2f;
		root.AddComponent<mbPickup>();
	}

	// A bomb on the road: a pickup whose hit crumbles it (mbCrumble: static model off, fractured model on).
	static void Bomb(GameObject root)
	{
		root.layer = Main.gPickupLayer;
		BoxCollider box = root.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(3f, 3f, 3f);
		root.AddComponent<mbPickup>();
		mbCrumble crumble = root.AddComponent<mbCrumble>();
		GameObject whole = B.Go("Static", root.transform);
		Prefabs.Mesh(whole);
		B.Set(crumble, "staticModel", whole);
		Animator fractured = B.Go("Fractured", root.transform, false).AddComponent<Animator>();
		fractured.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Crumble", length = 1f } } };
		B.Set(crumble, "fracturedModel", fractured);
		B.Set(crumble, "crumbleAnimName", "Crumble");
	}

	static void Projectile(GameObject root)
	{
		Prefabs.Mesh(root);
		SphereCollider s = root.AddComponent<SphereCollider>();
		s.isTrigger = true;
		s.radius = 1.5f;
		s.enabled = false;
		Rigidbody rb = root.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		mbProjectile p = root.AddComponent<mbProjectile>();
		// It turns at up to 10 radians a second: a circle of 30 units at its speed, inside the 50 units within which
		// mbProjectile aims at the next road segment, so it can follow the road's segments.
		p.moveSpeed = 300f;
		p.rotationSpeed = 10f;
		p.maxLifeTime = 10f;
		B.Add<ParticleSystem>("Trail", root.transform);
	}

	static void Explosion(GameObject root, float life)
	{
		root.AddComponent<ParticleSystem>();
		root.AddComponent<AudioSource>();
		root.AddComponent<DestroyAfterTimer>().timer = life;
	}
}
