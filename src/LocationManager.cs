using UnityEngine;
using UnityEngine.SceneManagement;


public class LocationManager : MonoBehaviour
{
	public string id;

	// Use this for initialization
	void Start()
	{
		id = string.Empty;
	}

	// Sets the users current loaded scene (location)
	public void SetLocation(string locName)
	{
		// id holds the full path, so the check compares against the prefixed name.
		if (id == "Locations/" + locName) return;

		if (id != string.Empty)
		{
			ClearLocation();
		}

		id = locName;
		string locPath = "Locations/" + locName;
		SceneManager.LoadScene(locPath, LoadSceneMode.Additive);
		id = locPath;
	}

	// Clears all unneeded assets and sets the location id to empty
	public void ClearLocation()
	{
		if (id == string.Empty) return;

		// A new location is loaded only after the current one is unloaded, so at most one stays
		// loaded.
		SceneManager.UnloadScene(id);
		Resources.UnloadUnusedAssets();
		id = string.Empty;
	}
}
