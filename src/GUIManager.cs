/*
 * Switches the on-screen button prompts between input platforms. Each Setup method walks the same
 * five Image lists (left, right, select, back, Y), and it either gives every entry that platform's
 * sprite or, for Android, deactivates the entries' objects. Each one also sets whether the helper
 * and keyboard-button objects are shown. Awake always takes the mobile path: it turns on the
 * mobile controls, runs SetupAndroid, shows the mobile options screen and destroys the PC and
 * console ones. Null entries in every array are skipped, so gaps in the inspector lists are
 * tolerated.
 */
using UnityEngine;
using UnityEngine.UI;


public class GUIManager : MonoBehaviour {



	/// <summary>
	/// Five sprites per platform; each Setup method copies one group of five into the matching
	/// Image lists.
	/// </summary>
	public Sprite pcSelectImage;
	public Sprite pcBackImage;
	public Sprite pcYImage;
	public Sprite pcLeftImage;
	public Sprite pcRightImage;

	public Sprite keySelectImage;
	public Sprite keyBackImage;
	public Sprite keyYImage;
	public Sprite keyLeftImage;
	public Sprite keyRightImage;
	
	public Sprite ps4SelectImage;
	public Sprite ps4BackImage;
	public Sprite ps4YImage;
	public Sprite ps4LeftImage;
	public Sprite ps4RightImage;
	
	public Sprite xboneSelectImage;
	public Sprite xboneBackImage;
	public Sprite xboneYImage;
	public Sprite xboneLeftImage;
	public Sprite xboneRightImage;
	
	public Sprite wiiuSelectImage;
	public Sprite wiiuBackImage;
	public Sprite wiiuYImage;
	public Sprite wiiuLeftImage;
	public Sprite wiiuRightImage;
	
	
	/// <summary>
	/// Helpers are shown by SetupPS4, SetupXBOX and SetupPC and hidden by SetupAndroid and
	/// SetupWIIU, while keyboard buttons are shown only by SetupPC.
	/// </summary>
	public GameObject[] buttonHelpers;
	public GameObject[] keyboardButtons;
	/// <summary>
	/// Each list holds the Images that draw one button glyph; a Setup method gives the same sprite
	/// to every Image in a list.
	/// </summary>
	public Image[] replaceLeftImagesList;
	public Image[] replaceRightImagesList;
	public Image[] replaceSelectImagesList;
	public Image[] replaceBackImagesList;
	public Image[] replaceYImagesList;
	
	
	/// <summary>
	/// Hidden only by SetupWIIU; none of the Setup methods turns it back on.
	/// </summary>
	public GameObject ExitButton;
	
	public GameObject pcControls;
	public GameObject ps4Controls;
	public GameObject xboneControls;
	public GameObject wiiControls;
	public GameObject mobileControls;
	
	
	public GameObject pcOptionsScreen;
	public GameObject mobileOptionsScreen;
	public GameObject consoleOptionsScreen;
	

	// Use this for initialization
	void Awake () {

		// Done in Awake so the mobile layout is in place before the first frame, whatever platform
		// prompts the scene was saved with.
		mobileControls.SetActive ( true );	
		SetupAndroid();
		mobileOptionsScreen.SetActive ( true );
		// These two screens are destroyed, not hidden, so afterwards these fields compare equal to
		// null and no later call can show them again.
		Destroy (pcOptionsScreen);
		Destroy (consoleOptionsScreen);
	}
	
	
	/// <summary>
	/// Unlike the other Setup methods, this one deactivates the glyph Images' objects instead of
	/// swapping sprites. A later SetupPS4, SetupXBOX, SetupWIIU or SetupPC changes their sprites
	/// but does not reactivate them.
	/// </summary>
	public void SetupAndroid(){

		foreach (GameObject buttonHelper in buttonHelpers) {
			if(buttonHelper != null){
				buttonHelper.SetActive(false);
			}
		}
		
		foreach (GameObject button in keyboardButtons) {
			if(button != null){
				button.SetActive(false);
			}
		}
		
		
		foreach (Image img in replaceLeftImagesList) {
			if(img != null){
				img.gameObject.SetActive(false);
			}
		}
		foreach (Image img in replaceRightImagesList) {
			if(img != null){
				img.gameObject.SetActive(false);
			}
		}
		foreach (Image img in replaceSelectImagesList) {
			if(img != null){	
				img.gameObject.SetActive(false);
			}
		}
		foreach (Image img in replaceBackImagesList) {
			if(img != null){
				img.gameObject.SetActive(false);
			}
		}
		foreach (Image img in replaceYImagesList) {
			if(img != null){
				img.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Shows the button helpers, hides the keyboard buttons and swaps every glyph to its PS4
	/// sprite.
	/// </summary>
	public void SetupPS4(){

		foreach (GameObject buttonHelper in buttonHelpers) {
			if(buttonHelper != null){
				buttonHelper.SetActive(true);
			}
		}
		
		foreach (GameObject button in keyboardButtons) {
			if(button != null){
				button.SetActive(false);
			}
		}
		
		
		foreach (Image img in replaceLeftImagesList) {
			if(img != null){	
				img.sprite = ps4LeftImage;
			}
		}
		foreach (Image img in replaceRightImagesList) {
			if(img != null){	
				img.sprite = ps4RightImage;
			}
		}
		foreach (Image img in replaceSelectImagesList) {
			if(img != null){
				img.sprite = ps4SelectImage;
			}
		}
		foreach (Image img in replaceBackImagesList) {
			if(img != null){
				img.sprite = ps4BackImage;
			}
		}
		foreach (Image img in replaceYImagesList) {
			if(img != null){
				img.sprite = ps4YImage;
			}
		}
	}
	
	/// <summary>
	/// Same steps as SetupPS4, using the Xbox sprite group.
	/// </summary>
	public void SetupXBOX(){

		foreach (GameObject buttonHelper in buttonHelpers) {
			if(buttonHelper != null){
				buttonHelper.SetActive(true);
			}
		}
		
		foreach (GameObject button in keyboardButtons) {
			if(button != null){
				button.SetActive(false);
			}
		}
		
		
		foreach (Image img in replaceLeftImagesList) {
			if(img != null){
				img.sprite = xboneLeftImage;
			}
		}
		foreach (Image img in replaceRightImagesList) {
			if(img != null){	
				img.sprite = xboneRightImage;
			}
		}
		foreach (Image img in replaceSelectImagesList) {
			if(img != null){
				img.sprite = xboneSelectImage;
			}
		}
		foreach (Image img in replaceBackImagesList) {
			if(img != null){
				img.sprite = xboneBackImage;
			}
		}
		foreach (Image img in replaceYImagesList) {
			if(img != null){
				img.sprite = xboneYImage;
			}
		}
	}
	
	
	/// <summary>
	/// Hides the exit button and the button helpers as well as the keyboard buttons, then swaps the
	/// glyphs to the Wii U group.
	/// </summary>
	public void SetupWIIU(){

		ExitButton.SetActive ( false );
		
		foreach (GameObject buttonHelper in buttonHelpers) {
			if(buttonHelper != null){
				buttonHelper.SetActive(false);
			}
		}
		
		foreach (GameObject button in keyboardButtons) {
			if(button != null){
				button.SetActive(false);
			}
		}
		
		
		foreach (Image img in replaceLeftImagesList) {
			if(img != null){
				img.sprite = wiiuLeftImage;
			}
		}
		foreach (Image img in replaceRightImagesList) {
			if(img != null){	
				img.sprite = wiiuRightImage;
			}
		}
		foreach (Image img in replaceSelectImagesList) {
			if(img != null){
				img.sprite = wiiuSelectImage;
			}
		}
		foreach (Image img in replaceBackImagesList) {
			if(img != null){
				img.sprite = wiiuBackImage;
			}
		}
		foreach (Image img in replaceYImagesList) {
			if(img != null){
				img.sprite = wiiuYImage;
			}
		}
	}




	/// <summary>
	/// The only setup that activates keyboardButtons; it also shows the helpers and swaps the
	/// glyphs to the PC group.
	/// </summary>
	public void SetupPC(){

		foreach (GameObject buttonHelper in buttonHelpers) {
			if(buttonHelper != null){
				buttonHelper.SetActive(true);
			}
		}
		
		foreach (GameObject button in keyboardButtons) {
			if(button != null){
				button.SetActive(true);
			}
		}
		
		
		foreach (Image img in replaceLeftImagesList) {
			if(img != null){
				img.sprite = pcLeftImage;
			}
		}
		foreach (Image img in replaceRightImagesList) {
			if(img != null){	
				img.sprite = pcRightImage;
			}
		}
		foreach (Image img in replaceSelectImagesList) {
			if(img != null){
				img.sprite = pcSelectImage;
			}
		}
		foreach (Image img in replaceBackImagesList) {
			if(img != null){
				img.sprite = pcBackImage;
			}
		}
		foreach (Image img in replaceYImagesList) {
			if(img != null){
				img.sprite = pcYImage;
			}
		}

	}



	
	
	// Update is called once per frame
	void Update () {
	
	}




}
