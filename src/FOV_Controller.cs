/*
 * Each time the component is enabled, it moves the camera's field of view by AmountToIncrease over
 * 0.5 seconds. The view widens when IsForward is set and narrows otherwise. The value is copied to
 * a child camera named "NormalCam", and then the component disables itself.
 */
using UnityEngine;

public class FOV_Controller : MonoBehaviour {

	private float StartFOV;
	private float TargetFOV;
	
	public bool IsForward = true;
	
	private float StartTime;
	private float TimeToLerp = 0.5f;
	private float FinishTime;
	
	public float AmountToIncrease = 20;
	private Camera CameraComponent;
	private Camera normalCamera;

	// Use this for initialization
	void OnEnable () {
		CameraComponent = gameObject.GetComponent<Camera>();
		
		// Only direct children are searched, and if several share the name, the last one wins.
		for (int i= 0; i < CameraComponent.transform.childCount; ++i)
		{
			if (CameraComponent.transform.GetChild(i).name == "NormalCam") {
				normalCamera = CameraComponent.transform.GetChild(i).GetComponent<Camera>();
			}
		}
		
		StartTime = Time.time;
		FinishTime = Time.time + TimeToLerp;
		StartFOV = CameraComponent.fieldOfView;
		
		if (IsForward)
		{
			TargetFOV = CameraComponent.fieldOfView + AmountToIncrease;
		}
		else
		{
			TargetFOV = CameraComponent.fieldOfView - AmountToIncrease;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if (Time.time < FinishTime)
		{
			float timeNow = Time.time - StartTime;
			// This is normalised progress: 0.25 s into the 0.5 s lerp gives 0.5, halfway between
			// StartFOV and TargetFOV.
			timeNow /= TimeToLerp;
			CameraComponent.fieldOfView = Mathf.Lerp(StartFOV, TargetFOV, timeNow);
			normalCamera.fieldOfView = CameraComponent.fieldOfView;
		}
		else
		{
			// Disabling stops Update. Re-enabling reruns OnEnable, which starts a new change from
			// the current field of view.
			this.enabled = false;
		}
	}
}
