using UnityEngine;

public class ClickToMove : MonoBehaviour
{
    void Update()
    {
		// Ignores clicks during save or load, or while a GUI control holds the mouse, so UI clicks
		// don't move the object.
		if (SaveLoadSystem.IsBusy() || GUIUtility.hotControl > 0) return;
        if (Input.GetMouseButtonDown(0))
        {
            //Check if the left mouse button was clicked
            MoveToOnScreenPosition(Input.mousePosition);
        }
    }

    void MoveToOnScreenPosition(Vector3 position)
    {
        //Find where the player should be on the screen
		Vector3 screenPos = Camera.main.WorldToScreenPoint (transform.position);
		// Reuses the object's current screen depth so it keeps its distance from the camera.
		Vector3 dest = Camera.main.ScreenToWorldPoint (new Vector3 (position.x, position.y, screenPos.z));
        //Put the player in its rightfull place in game
        transform.position = dest;
    }
}
