// The scenes the game loads, registered by name as the build settings would list them.
using UnityEngine;

public static class Scenes
{
	public static readonly string[] Locations = { "Day", "Night", "Space" };

	public static void Register()
	{
		Scene("Loader", () => B.Go("Loader").AddComponent<Loader>());
		Scene("GameScene", GameScene.Build);
		foreach (string name in Locations)
			Scene("Locations/" + name, () => Location(name));
		Scene("EyeballTalk", EyeballScene.Build);
		// The workshop test's scene: WorkshopTest publishes the remote storage's message.dat at its start, and the
		// platform's callbacks (SteamManager) bring the result back.
		Scene("Workshop", () =>
		{
			B.Go("WorkshopTest").AddComponent<WorkshopTest>();
			B.Go("SteamManager").AddComponent(typeof(Main).Assembly.GetType("SteamManager"));
		});
	}

	// A scene's builder, which says in the log when the scene loads.
	static void Scene(string name, System.Action build) => EngineHost.RegisterScene(name, () =>
	{
		System.Console.WriteLine("[scene " + name + " loaded at frame " + Time.frameCount + "]");
		build();
	});

	// A location sub-scene: its lighting (Location, three sky colours) and a light.
	static void Location(string name)
	{
		GameObject root = B.Go(name);
		Location loc = root.AddComponent<Location>();
		bool space = name == "Space";
		Color sky = space ? Color.black : name == "Night" ? new Color(0.05f, 0.05f, 0.2f) : new Color(0.5f, 0.7f, 1f);
		loc.skyColors = new[] { sky, space ? new Color(0.1f, 0f, 0.2f) : Color.grey, Color.black };
		loc.ambientIntensity = name == "Day" ? 1f : 0.5f;
		B.Add<Light>("Sun", root.transform);
		B.Placeholders(root);
	}
}
