using UnityEngine;
using UnityEngine.Networking;

public class NetPlayer : MonoBehaviour 
{
	int carId = -1;

	void Awake()
	{
		// Only the first instance initialises Main and becomes the local player.
		if (Main.initialised)
			return;

		Main.initialised	= true;
		Main.mLocalPlayer 	= this;

		Main.ServerInit();
	}
	
	void Update () 
	{
		// Only the local player runs the game, once a frame.
		if (Main.mLocalPlayer != this)
			return;

        // Update input for each player.
		Main.UpdateInput();

		// Main game control.
        Main.Update();
    }

	public void carIdChange(int carId)
	{
		// A negative id means no car is assigned, so nothing is changed.
		if(carId>=0)
		{
			Main.gPlayerInfo[carId].locallyControlled 	= true;
			Main.gPlayerInfo[carId].remotelyControlled 	= false;
			
			Main.gPlayerInfo[carId].controller = null;
		}
	}
}
