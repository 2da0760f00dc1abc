/*
 * Start calls SendingStartLineData, which fetches the Animator component on this GameObject into a
 * local variable.
 */
using UnityEngine;

public class StartLineRef_To_Main : MonoBehaviour {
	
	void Start () 
	{
		SendingStartLineData();
	}
	
	
	void OnEnabled(){
		SendingStartLineData();
	}
	
	private void SendingStartLineData(){
		Animator carAnim = transform.GetComponent<Animator>();
	}

}
