/*
 * Scrolls the content panel to a target by setting its anchored position to the panel-to-target
 * gap in the scroll rect's local space.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LanguageSnapTo : MonoBehaviour {
	public ScrollRect scrollRect;
	public RectTransform contentPanel;

	public void SnapTo(RectTransform target) {

		// Refreshes layout so positions read below are current.
		Canvas.ForceUpdateCanvases();

		if (target != null) {
			Vector2 panelPosition = new Vector2(0, contentPanel.position.y);
			Vector2 targetPosition = new Vector2(0, target.position.y + 15f);
			contentPanel.anchoredPosition = (Vector2)scrollRect.transform.InverseTransformPoint(panelPosition) - (Vector2)scrollRect.transform.InverseTransformPoint(targetPosition);
		}
	}

	void Start () {
	
	}
	

}
