using UnityEngine;

public class DirtyReflection : MonoBehaviour
{
	public Transform carXForm;

	MeshRenderer render;
	mbRacer racer;
	Quaternion offsetOrient;
	Vector3 offsetPos;

	void Start() {
		render = GetComponent<MeshRenderer>();

		// normally the parent of mesh holder object (parent, not "parent.parent")
		carXForm = transform.parent.transform;

		// Offset from the parent, captured once.
		offsetOrient = transform.localRotation;
		offsetPos = transform.localPosition;

		// e.g. of parent of Reflection in heirarchy
		racer = GetComponent<Transform>().parent.parent.GetComponent<mbRacer>();
		if (racer == null) Debug.LogError("couldn't find car to refect!");

		// Deactivating the object also stops Update from running while the setting is off.
		if (!Main.showDirtyReflection) {
			render.enabled = false;
			gameObject.SetActive (false); 
		}
	}

	void Update() {
	}

}
