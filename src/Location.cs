using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class Location : MonoBehaviour
{
	//Sky box to be used
	public Material skybox;
	//Sky colors to be used
	public Color[] skyColors;
	//Intensity of Ambient light
	public float ambientIntensity;
	//Cubemap for reflections
	public Cubemap cubemap;

	// Use this for initialization
	void Start()
	{
		// Only runs when another scene is loaded beside this one, so the main scene's own lighting
		// is left alone.
		if (SceneManager.sceneCount > 1)
		{
			//Sets ambient settings for lighting based on sub-scene
			RenderSettings.skybox = skybox;
			if (cubemap != null)
				RenderSettings.customReflection = cubemap;
			// skyColors needs at least three entries: sky, equator, ground, in that order.
			RenderSettings.ambientSkyColor = skyColors[0];
			RenderSettings.ambientEquatorColor = skyColors[1];
			RenderSettings.ambientGroundColor = skyColors[2];
			RenderSettings.ambientMode = AmbientMode.Trilight;
			RenderSettings.ambientIntensity = ambientIntensity;
		}
	}

	//Gathers the current light settings for a sub scene
	public void GatherSettings()
	{
		//Error Message if wrong ambient mode is used
		if (RenderSettings.ambientMode != AmbientMode.Trilight)
		{
			// Logs the error but still copies the colors, so the stored values may not match what
			// is shown.
			Debug.LogError("Lighting>AmbientSource must be set to 'Gradient' for this script to work!!!");
		}
		skybox = RenderSettings.skybox;
		// Always stores exactly three colors, in the order Start reads them.
		skyColors = new Color[3];
		skyColors[0] = RenderSettings.ambientSkyColor;
		skyColors[1] = RenderSettings.ambientEquatorColor;
		skyColors[2] = RenderSettings.ambientGroundColor;
		ambientIntensity = RenderSettings.ambientIntensity;
	}
}
