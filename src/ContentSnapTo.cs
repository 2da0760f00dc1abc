/*
 * Slides this object's local x toward targetX each frame while snapping is on, stepping 5 ×
 * remaining distance × deltaTime so the motion slows as it closes in. SnapToTarget or ForceSnap
 * start it and CancelSnap stops it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ContentSnapTo : MonoBehaviour, IBeginDragHandler, IPointerClickHandler {
	private bool snapToPos = false;
	public float targetX = 0f;
	private bool _isEndEvent = false;
	
	public void HideCursor (){
	}
	
	public void ShowCursor () {
	}
	
	public void ForceSnap () {
		snapToPos = true;
    }

    void Start () {
		snapToPos = false;
	}

	void Update () {
		if(snapToPos){

			float dist = Mathf.Abs( transform.localPosition.x - targetX );

			// Snapping ends once within 10 units, and x is left where it is rather than set to
			// targetX.
			if(dist < 10){

				snapToPos = false;
				return;
			}

			if(transform.localPosition.x < targetX){
				//if it hasn't reached the target position, move towards that target.

				transform.localPosition = new Vector3(transform.localPosition.x + 5*dist*Time.deltaTime, 
					transform.localPosition.y, transform.localPosition.z);

			}else if(transform.localPosition.x > targetX){

				transform.localPosition = new Vector3(transform.localPosition.x - 5*dist*Time.deltaTime, 
					transform.localPosition.y, transform.localPosition.z);

			}
			

		}
	}

	public void OnPointerClick(PointerEventData eventData) {
		ShowCursor();
	}

	public void OnBeginDrag(PointerEventData evd) {
	}
	
	public void SnapToTarget(Vector3 targetVector) {
		snapToPos = true;
		// The target x is negated and offset, so a target at x = 100 gives targetX = 372.
		targetX = (-targetVector.x) + 472;
	}
	
	public void CancelSnap () {
		snapToPos = false;
	}
}
