/*
 * Steps through an array of option strings by index, and every index change also writes the chosen
 * string to displayText. While isActive is set, D-pad left and right on any InputManager device
 * move the index. At either end it wraps only when loops is set.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class LRSelection : MonoBehaviour {
	[SerializeField] private bool loops;
	public bool isActive;
	private int index_;	
	[SerializeField] private string[] options;
	[SerializeField] private Text displayText;



	/// <summary>
	/// Assigning here reads options[value] to update the label, so value must be in range.
	/// </summary>
	private int index{
		get{
			return index_;
		}
		set{
			index_ = value;
			displayText.text = options[index_];
		}
	}

	public string display{
		get{return options[index];}
	}

	public int numOptions{
		get{return options.Length;}
	}

	void Update(){
		if(isActive){
			// Every device is checked, so presses on two devices in the same frame move the index
			// twice.
			foreach (InputDevice inputDevice in InputManager.Devices) {
				if(inputDevice.DPadRight.WasPressed){
					Next();
				}
				if(inputDevice.DPadLeft.WasPressed){
					Prev();
				}
			}
		}
	}
	public void Next(){
		// With three options, Next from index 2 goes to 0 when loops is set and stays at 2
		// otherwise.
		if(index<options.Length-1){
			index++;
		}else if(loops){
			index = 0;
		}
	}

	public void Prev(){
		if(index>0){
			index--;
		}else if(loops){
			index = options.Length-1;
		}
	}

	public string GetCurrentValueAsString(){
		return options[index];
	}

	public int GetCurrentValueAsInt(){
		return index;
	}

	public void SetValue(int input){
		if(input >= 0 && input < options.Length){
			index = input;
		}else{
			Debug.LogError("Tried to reference out of range value for " +name + ": " + input);
		}
	}
	public void SetValue(string input){
		int strIndex = -1;
		// The loop does not stop at the first match, so with duplicate entries the last one wins.
		for (int i = 0; i < options.Length; i++) {
			if(options[i] == input){
				strIndex = i;
			}
		}
		if(strIndex == -1){
			Debug.LogError("Tried to reference non existent extry for " +name + ": " + input);
			return;
		}
		index = strIndex;
	}

	/// <summary>
	/// After logging, returns -1 when no entry matches.
	/// </summary>
	public int GetValue(string input){
		int strIndex = -1;
		for (int i = 0; i < options.Length; i++) {
			if(options[i] == input){
				strIndex = i;
			}
		}
		if(strIndex == -1){
			Debug.LogError("Tried to reference out of range value for " +name + ": " + input);
		}
		return strIndex;
	}
	
	public string GetValue(int input){
		
		if(input >= 0 && input < options.Length){
			return options[input];
		}else{
			Debug.LogError("Tried to reference out of range value for " +name + ": " + input);
			return "NULL";
		}
	}

	public void SetOptions(string[] input){
		options = new string[input.Length];
		for (int i = 0; i < input.Length; i++) {
			options[i] = input[i];
		}
		// Resetting to 0 reads options[0], so the new array needs at least one entry.
		index = 0;
	}
}
