/*
 * Spawns by activating an object and destroys through Unity's GameObject.Destroy.
 */
using UnityEngine;

public static class NetworkServer
{
	public static void Spawn(GameObject go)
	{
		go.SetActive(true);
	}

	public static void Destroy(GameObject go)
	{
		GameObject.Destroy(go);
	}
}
