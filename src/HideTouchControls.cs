/*
 * Hides and shows touch input elements by their object names. The object named TouchCamera is
 * activated or deactivated, TouchStickControl has its stick component toggled, and every other
 * element has its TouchButtonControl component toggled. Start hides everything, so the controls
 * stay off until ShowControls is called.
 */
using UnityEngine;
using InControl;

public class HideTouchControls : MonoBehaviour {

	private TouchManager manager;
	public GameObject[] touchElements;
	
	void Awake(){
		manager = GetComponent<TouchManager> ();

	}
	// Use this for initialization
	void Start () {
		HideControls ();
	}

	/// <summary>
	/// Leaves TouchCamera as it is and keeps TouchButtonControlA enabled while disabling the stick
	/// and every other button; it enables nothing.
	/// </summary>
	public void HideInitControls(){
		foreach(GameObject go in touchElements){	
			if(go.name == "TouchCamera"){
				continue;
			}
			if(go.name == "TouchStickControl"){
				TouchStickControl stick = go.GetComponent<TouchStickControl>();
				if (stick != null){
					stick.enabled = false;
				}
			}else if(go.name != "TouchButtonControlA" ){
				TouchButtonControl button = go.GetComponent<TouchButtonControl>();
				if (button != null){
					button.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// For everything except TouchCamera, only components are disabled and the objects stay active.
	/// </summary>
	public void HideControls(){
		foreach(GameObject go in touchElements){	
			if(go.name == "TouchCamera"){
				go.SetActive(false);
				continue;
			}
			if(go.name == "TouchStickControl"){
				TouchStickControl stick = go.GetComponent<TouchStickControl>();
				if (stick != null){
					stick.enabled = false;
				}
			}else{
				TouchButtonControl button = go.GetComponent<TouchButtonControl>();
				if (button != null){
					button.enabled = false;
				}
			}
		}
	}

	
	public void ShowControls(){
		foreach(GameObject go in touchElements){
			if(go.name == "TouchCamera"){
				go.SetActive(true);
				continue;
			}
			if(go.name == "TouchStickControl"){
				TouchStickControl stick = go.GetComponent<TouchStickControl>();
				if (stick != null){
					stick.enabled = true;
				}
			}else{
				TouchButtonControl button = go.GetComponent<TouchButtonControl>();
				if (button != null){
					button.enabled = true;
				}
			}
		}
	}
		
	// Update is called once per frame
	void Update () {
	
	}
}
