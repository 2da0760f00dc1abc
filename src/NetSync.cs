/*
 * Passes the camera reset, race start and race finish calls on to Main, and runs Main's fixed-step
 * update from FixedUpdate.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetSync : MonoBehaviour 
{
	public int nextFreePlayer = 5;

	// Use this for initialization
	void Start () 
	{
	}

	public void RpcResetCamera()
	{
		Main.SetSingleCam();
	}

	public void RpcFinishRace()
	{
		Main.FinishRace();
	}

	public void RpcStartRace()
	{
		Main.StartRace();
	}

	public void RpcShowResults()
	{
	}

	void FixedUpdate()
	{
		Main.FixedUpdate();
	}
}
