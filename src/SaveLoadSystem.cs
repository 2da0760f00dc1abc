/*
 * Base for a save/load component: the first instance enabled becomes the single static instance,
 * and IsBusy asks it whether work is in progress, returning false if there is none.
 */
using UnityEngine;

public abstract class SaveLoadSystem : MonoBehaviour {

	static SaveLoadSystem instance = null;

	public static bool RegisterInstance(SaveLoadSystem system){
		if(SaveLoadSystem.instance != null){
			return false;
		}

		SaveLoadSystem.instance = system;
		return true;
	}

	public static bool IsBusy(){
		if(SaveLoadSystem.instance == null){
			return false;
		}
		return SaveLoadSystem.instance.IsWorking();
	}

	void OnEnable() {
		SaveLoadSystem.RegisterInstance(this);
	}

	protected abstract bool IsWorking();
}
