// The Resources prefabs the scripts load, built in code with the components and children their users
// look up. Art is a blank placeholder: meshes and materials are empty, particle systems and sounds keep state only.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
	public static void Register()
	{
		EngineHost.RegisterPrefab("RoadSeg", root => RoadSeg(root, false));
		EngineHost.RegisterPrefab("GatedRoadSeg", root => RoadSeg(root, true));
		EngineHost.RegisterPrefab("FinishLine", FinishLine);
		EngineHost.RegisterPrefab("Shield", root => { Mesh(root); root.transform.localScale = Vector3.zero; });
		EngineHost.RegisterPrefab("CarMarker", root => Mesh(root));
		EngineHost.RegisterPrefab("PacerMarker", root => Mesh(root));
		EngineHost.RegisterPrefab("Tickets/Ticket", Ticket);
		EngineHost.RegisterPrefab("Tickets/Locked", root => { Ui(root); root.AddComponent<Image>(); B.Text("Text", root.transform, "LOCKED"); });
		EngineHost.RegisterPrefab("Upgrades/JetcarWheels", root => Wheels(root));
		EngineHost.RegisterPrefab("Prefabs/Lock", root => { Ui(root); root.AddComponent<Image>(); B.Text("LockText", root.transform, "LOCKED"); });
		EngineHost.RegisterPrefab("Prefabs/ChoiceButton", root =>
		{
			Ui(root);
			root.AddComponent<Image>();
			root.AddComponent<Button>();
			root.AddComponent<HorizontalLayoutGroup>();
			B.Text("ChoiceLabel", root.transform);
		});
		foreach (mbGarageNew.Upgrade u in UpgradeList().upgrades)
			foreach (string car in u.cars)
				EngineHost.RegisterPrefab("Upgrades/" + car + "/" + u.upgradeType + "/" + u.id, root => Part(root, u.upgradeType));
		foreach (string car in Cars())
		{
			EngineHost.RegisterPrefab("NewCars/" + car, root => Car.Build(root));
			EngineHost.RegisterPrefab("CarPreviewPrefabs/" + car, CarPreview);
		}
		Pickups.Register();
	}

	public static mbGarageNew.UpgradeList UpgradeList() =>
		JsonUtility.FromJson<mbGarageNew.UpgradeList>(Resources.Load<TextAsset>("Upgrades/UpgradeList").text);

	// The car ids the upgrade list names, in order of first mention.
	public static List<string> Cars()
	{
		List<string> cars = new List<string>();
		foreach (mbGarageNew.Upgrade u in UpgradeList().upgrades)
			foreach (string car in u.cars)
				if (!cars.Contains(car)) cars.Add(car);
		return cars;
	}

	public static MeshRenderer Mesh(GameObject go)
	{
		go.AddComponent<MeshFilter>();
		return go.AddComponent<MeshRenderer>();
	}

	public static void Ui(GameObject root) => root.AddComponent<RectTransform>();

	// A road segment: mesh, mesh collider on the roads layer, and two wall blocks (triggers on the walls layer).
	static void RoadSeg(GameObject root, bool gated)
	{
		root.layer = Main.gRoadsLayer;
		Mesh(root);
		root.AddComponent<MeshCollider>();
		mbRoadSeg seg = root.AddComponent<mbRoadSeg>();
		seg.mEdgeBlockL = Wall("EdgeBlockL", root.transform);
		seg.mEdgeBlockR = Wall("EdgeBlockR", root.transform);
		if (gated)
		{
			GameObject gate = B.Go("Gate", root.transform);
			Mesh(gate);
			seg.mGate = gate.transform;
		}
	}

	static Transform Wall(string name, Transform parent)
	{
		GameObject wall = B.Go(name, parent);
		wall.layer = Main.gWallsLayer;
		Mesh(wall);
		wall.AddComponent<BoxCollider>().isTrigger = true;
		return wall.transform;
	}

	static void FinishLine(GameObject root)
	{
		BoxCollider box = root.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(40f, 30f, 4f);
		root.AddComponent<mbFinishLine>();
		Mesh(B.Go("Banner", root.transform));
		B.Add<ParticleSystem>("FireworksL", root.transform);
		B.Add<ParticleSystem>("FireworksR", root.transform);
	}

	// An event ticket: Image on the root (the thumbnail), a TicketEventTrigger, and the name Text below.
	static void Ticket(GameObject root)
	{
		Ui(root);
		root.AddComponent<Image>();
		root.AddComponent<TicketEventTrigger>();
		B.Text("Name", root.transform);
	}

	// A part: a mesh; wheel parts hold the four wheels (mbRacer.SetupWheelGeom takes the children in FL, FR, RL, RR order).
	static void Part(GameObject root, mbGarageNew.UpgradeScreen type)
	{
		if (type == mbGarageNew.UpgradeScreen.Wheels) Wheels(root);
		else Mesh(root);
	}

	public static void Wheels(GameObject root)
	{
		foreach (string w in new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" })
			Mesh(B.Go(w, root.transform));
	}

	// The garage preview: child 0 holds "Engines" (one tier a child, each with a mesh child),
	// "Wheels" (one tier a child, each with four wheels) and "Chassis" (the painted meshes).
	static void CarPreview(GameObject root)
	{
		Transform body = B.Go("Body", root.transform).transform;
		Transform engines = B.Go("Engines", body).transform;
		Transform wheels = B.Go("Wheels", body).transform;
		Transform chassis = B.Go("Chassis", body).transform;
		for (int tier = 0; tier < 3; tier++)
		{
			Mesh(B.Go("Mesh", B.Go("Engine " + (tier + 1), engines).transform));
			Wheels(B.Go("Wheels " + (tier + 1), wheels));
		}
		Mesh(B.Go("Body", chassis));
		Mesh(B.Go("Bonnet", chassis));
	}
}
