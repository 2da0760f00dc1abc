/*
 * Switches cameras between a high and a low graphics setting by flipping the enabled state of
 * their bloom, sun shaft, reflection probe and ShaftsColourCycle components, and shows the current
 * setting on a Text.
 */
using UnityEngine;
using UnityStandardAssets.Effects;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;

public class GfxToggle : MonoBehaviour {

	public GameObject[] cameras;
	public Text text;
	private BloomOptimized[] blooms;
	private SunShafts[] shafts;
	private ReflectionProbe[] probes;
	private ShaftsColourCycle[] cycles;

	// Use this for initialization
	void Start () {
		// Each array has four slots, so cameras may hold at most four objects. Each camera needs
		// all four components, because Toggle reads every slot.
		blooms = new BloomOptimized[4];
		shafts = new SunShafts[4];
		probes = new ReflectionProbe[4];
		cycles = new ShaftsColourCycle[4];

		for (int i = 0; i < cameras.Length; i++) {
			blooms[i] = cameras[i].GetComponent<BloomOptimized>();
			shafts[i] = cameras[i].GetComponent<SunShafts>();
			probes[i] = cameras[i].GetComponent<ReflectionProbe>();
			cycles[i] = cameras[i].GetComponent<ShaftsColourCycle>();
		}
		// The label follows the first camera's bloom alone, so cameras[0] must carry a
		// BloomOptimized.
		if(blooms[0].enabled){
			text.text = "HI GFX";
		}else{
			text.text = "LOW GFX";
		}
	}
	
	// Update is called once per frame
	void Update () {
	}



	public void Toggle(){
		for (int i = 0; i < cameras.Length; i++) {
			blooms [i].enabled = !blooms [i].enabled;
			shafts [i].enabled = !shafts [i].enabled;
			probes [i].enabled = !probes [i].enabled;
			cycles [i].enabled = !cycles [i].enabled;
		}
		if(blooms[0].enabled){
			text.text = "HI GFX";
		}else{
			text.text = "LOW GFX";
		}
	}



}
