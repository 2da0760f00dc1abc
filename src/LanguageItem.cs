/*
 * When this item is selected, it raycasts the UI at the mouse position and asks the snapper to
 * scroll to it. It does not when any hit object is named Dropdown List, Item Label or Item
 * Background, so the view doesn't move while the pointer is over those parts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class LanguageItem : MonoBehaviour, ISelectHandler {
	private RectTransform thisRect;
	public LanguageSnapTo snapper;
	bool isDropItemHit;
	void Start () {
		thisRect = this.GetComponent<RectTransform> ();
	}

	public void OnSelect(BaseEventData eventData){
		isDropItemHit = false;
		PointerEventData pointerData= new PointerEventData(EventSystem.current);
		pointerData.position = Input.mousePosition;
		List<RaycastResult> res = new List<RaycastResult>();
		EventSystem.current.RaycastAll (pointerData,res);
		foreach (RaycastResult r in res) {
			if(r.gameObject.name == "Dropdown List" || r.gameObject.name == "Item Label" || r.gameObject.name == "Item Background"){
				isDropItemHit = true;
			}
		}
		if (!isDropItemHit){
			snapper.SnapTo(thisRect);
		}
	}
}
