/*
 * Drives the garage screen where a car and its upgrades are previewed and chosen. Init creates one
 * preview prefab for each entry in Main.gCarList, finds each prefab's engine, wheel and chassis
 * parts, and loads the saved choices from the current profile. The CarRenders setters then call
 * back into this component to swap the visible tiers, paint the car and refresh the class label.
 * Update turns stick and D-pad presses into row moves and left/right changes, while a pointer
 * glides to the focused row. Apply either writes the choices to the profile or, in the race
 * garage, steps through each human player before moving to the events screen. Nearly every method
 * acts on carRenders[selectedCarID], so selectedCarID must point at the car being changed before
 * its values are set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using InControl;


public class mbGarage : MonoBehaviour
{
	/// <summary>
	/// Per-player choices for every player after the first, turned into JSON by JsonUtility; the
	/// Serializable attribute is what lets JsonUtility see these fields.
	/// </summary>
	[Serializable]
	public class MultiplayerSettings
	{
		public int selectedEngine;
		public int selectedWheels;
		public int selectedColour;
	}

	/// <summary>
	/// One instantiated car preview and its chosen part indices. Every setter redraws through
	/// garageRef, and those garage methods act on the garage's currently selected car rather than
	/// on this instance. Assign these values only while selectedCarID indexes this car; Init
	/// advances selectedCarID_ in step with its loop for that reason.
	/// </summary>
	public class CarRenders
	{
		/// <summary>
		/// Car ID from the car list. It is matched against the profile's unlocked cars and used to
		/// build the PlayerPrefs keys for new-upgrade tracking.
		/// </summary>
		public string refID;

		public GameObject baseObject;
		/// <summary>
		/// Children are engine tiers, indexed by selectedEngine; each tier's first child holds the
		/// MeshRenderer that SetColour paints and the layer swaps move.
		/// </summary>
		public Transform engineParent;
		/// <summary>
		/// Children are wheel tiers, indexed by selectedWheels; every child of a tier is a wheel
		/// mesh, and all of them are moved between layers together.
		/// </summary>
		public Transform wheelsParent;
		public Transform slipstreamParent;
		/// <summary>
		/// Renderers found under the prefab's Chassis node; SetColour tints all of them.
		/// </summary>
		public MeshRenderer[] colourMesh;
		/// <summary>
		/// True when the car list category is "jetcar". Such cars hide their wheels, skip the
		/// wheels row in navigation, and use a fixed wheel value when the class is worked out.
		/// </summary>
		public bool isJetcar;

		public mbGarage garageRef;

		int selectedEngine_;
		public int selectedEngine
		{
			get { return selectedEngine_; }
			// Shows only the chosen engine tier and its name on the garage's current car, then
			// recomputes the class.
			set
			{
				selectedEngine_ = value;
				garageRef.SetEngineVisual(value);
				garageRef.UpdateClass();
			}
		}

		int selectedWheels_;
		public int selectedWheels
		{
			get { return selectedWheels_; }
			set
			{
				selectedWheels_ = value;
				garageRef.SetWheelsVisual(value);
				garageRef.UpdateClass();
			}
		}

		int selectedChassis_;
		public int selectedChassis
		{
			get { return selectedChassis_; }
			// Chassis has no model swap; only the slipstream label shows the chosen number.
			set
			{
				selectedChassis_ = value;
				garageRef.slipstreamName.text = value.ToString();
				garageRef.UpdateClass();
			}
		}

		int selectedColour_;
		public int selectedColour
		{
			get { return selectedColour_; }
			// The value must be a valid index into availableColours, or the lookup throws before
			// anything is painted.
			set
			{
				selectedColour_ = value;
				garageRef.SetColour(garageRef.availableColours[value]);
				garageRef.UpdateClass();
			}
		}

		public string carName;
	}

	/// <summary>
	/// Palette indexed by each car's selectedColour; next and previous wrap around at both ends.
	/// </summary>
	public Color[] availableColours;

	/// <summary>
	/// Euler degrees that Update applies once per frame, not scaled by frame time, so the spin
	/// speed follows the frame rate.
	/// </summary>
	[SerializeField] Vector3 carPreviewRotationSpeed;

	/// <summary>
	/// Each icon is shown when browsing reaches a newly unlocked tier that has not been flagged
	/// before; every next or previous press hides its icon first.
	/// </summary>
	[SerializeField] GameObject newEngineUpgradeIcon;
	[SerializeField] GameObject newWheelUpgradeIcon;
	[SerializeField] GameObject newSlipstreamUpgradeIcon;

	// Visual Feedback
	[Header("Text Attributes")]
	[SerializeField] RawImage carImage;
	[SerializeField] RenderTexture carPrevRT;   // Render texture for displaying cars
	[SerializeField] Transform carRenderParent; // Where the car gameobjects go

	[SerializeField] Text carName;
	[SerializeField] Text engineName;
	[SerializeField] Text slipstreamName;
	[SerializeField] Text wheelName;

	[SerializeField] Text classText;
	[SerializeField] Text playerChangingText;
	/// <summary>
	/// Tint for a part row whose chosen tier is above the unlocked level.
	/// </summary>
	[SerializeField] Color unavailableUpgradeColour;
	[SerializeField] Color unavailableCarColour;

	/// <summary>
	/// The following pertain to which player is "Active" in the garage for save purposes
	/// Each player has a car gameobject associated with it
	/// </summary>
	int player = 0;
	/// <summary>
	/// player, above, is the index of the human currently choosing in the race garage, and
	/// SaveCarAndNext advances it. ready gates all navigation in Update; in the race garage it
	/// stays false until SetReady runs.
	/// </summary>
	bool ready = false;

	[SerializeField] GameObject EdgeCam;

	/// <summary>
	/// EdgeCam follows this component's enabled state, so it is only active while the garage is
	/// enabled.
	/// </summary>
	void OnEnable() { EdgeCam.SetActive(true); }
	void OnDisable() { EdgeCam.SetActive(false); }

	GameObject selectedSelector_;
	/// <summary>
	/// The focused row. Setting it moves the current engine mesh and the current wheel meshes onto
	/// GarageEdgeLayer when their row gains focus, and back to CarPreview otherwise, so at most one
	/// part sits on the edge layer. It reads carRenders[selectedCarID], so the array must be filled
	/// before it is set.
	/// </summary>
	GameObject selectedSelector
	{
		get { return selectedSelector_; }
		set
		{
			// Checking engines
			if (value == engineSelector)
			{
				Ont.SetLayer(carRenders[selectedCarID].engineParent.GetChild(carRenders[selectedCarID].selectedEngine).GetChild(0), LayerMask.NameToLayer("GarageEdgeLayer"));
			}
			else
			{
				Ont.SetLayer(carRenders[selectedCarID].engineParent.GetChild(carRenders[selectedCarID].selectedEngine).GetChild(0), LayerMask.NameToLayer("CarPreview"));
			}

			// Checking wheels
			if (value == wheelSelector)
			{
				// Each wheel of a tier is a separate child, so every one of them is moved.
				var wheelTier = carRenders[selectedCarID].wheelsParent.GetChild(carRenders[selectedCarID].selectedWheels);
				for (int j = 0; j < wheelTier.childCount; j++)
				{
					Ont.SetLayer(wheelTier.GetChild(j), LayerMask.NameToLayer("GarageEdgeLayer"));
				}
			}
			else
			{
				var wheelTier = carRenders[selectedCarID].wheelsParent.GetChild(carRenders[selectedCarID].selectedWheels);
				for (int j = 0; j < wheelTier.childCount; j++)
				{
					Ont.SetLayer(wheelTier.GetChild(j), LayerMask.NameToLayer("CarPreview"));
				}
			}

			selectedSelector_ = value;
		}
	}

	/// <summary>
	/// This is the list of cars loaded in. We access them by ID when changing variables
	/// Each index has a transform that relates to the tier of upgrades
	/// </summary>
	CarRenders[] carRenders;

	/// <summary>
	/// Rows and buttons the pointer can land on. Update compares selectedSelector against these by
	/// reference to pick the action.
	/// </summary>
	[SerializeField] GameObject carSelector;
	[SerializeField] GameObject colourSelector;
	[SerializeField] GameObject engineSelector;
	[SerializeField] GameObject wheelSelector;
	[SerializeField] GameObject slipstreamSelector;
	[SerializeField] GameObject applyButton;
	[SerializeField] GameObject backButton;
	[SerializeField] GameObject nextCarButton;
	[SerializeField] GameObject prevCarButton;
	/// <summary>
	/// The pointer glides vertically toward pointerPos at pointerSpeed units per second.
	/// </summary>
	[UnityEngine.SerializeField] Transform selectorPointer;
	Vector3 pointerPos;
	[UnityEngine.SerializeField] float pointerSpeed;

	/// <summary>
	/// Shown while the selected car is locked.
	/// </summary>
	public GameObject padlock = null;
	public mbTextFadeConstant infoText;

	int selectedCarID_ = 0;
	/// <summary>
	/// Index into carRenders, and also into Main.gCarList and the profile's carUpgrades, so all
	/// three must share the same order. Setting it hides the previous car, shows the new one, and
	/// refreshes the name and class. It does not redraw the engine, wheels or colour; NextCar and
	/// PrevCar do that afterwards.
	/// </summary>
	int selectedCarID
	{
		get { return selectedCarID_; }
		set
		{
			carRenders[selectedCarID_].baseObject.SetActive(false);
			selectedCarID_ = value;
			carRenders[selectedCarID_].baseObject.SetActive(true);
			carName.text = carRenders[selectedCarID].carName;
			UpdateClass();

		}
	}

	bool selectedCarUnlocked_ = true;
	/// <summary>
	/// Setting this repaints the rows. When unlocked, the rows go white, except a part row whose
	/// chosen tier is above the unlocked level, which gets unavailableUpgradeColour. When locked,
	/// every row and the preview are greyed, the padlock is shown and the apply button is hidden.
	/// </summary>
	bool selectedCarUnlocked
	{
		get { return selectedCarUnlocked_; }
		set
		{
			if (value)
			{
				engineSelector.GetComponent<Image>().color = Color.white;
				wheelSelector.GetComponent<Image>().color = Color.white;
				slipstreamSelector.GetComponent<Image>().color = Color.white;
				carImage.color = Color.white;

				// The test x < level + 1 is the same as x <= level: with engine level 1, tiers 0
				// and 1 are white and tier 2 is tinted.
				if (carRenders[selectedCarID].selectedEngine < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].engine + 1)
				{ engineSelector.GetComponent<Image>().color = Color.white; }
				else { engineSelector.GetComponent<Image>().color = unavailableUpgradeColour; }
				if (carRenders[selectedCarID].selectedWheels < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].wheels + 1)
				{ wheelSelector.GetComponent<Image>().color = Color.white; }
				else { wheelSelector.GetComponent<Image>().color = unavailableUpgradeColour; }
				if (carRenders[selectedCarID].selectedChassis < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].chassis + 1)
				{ slipstreamSelector.GetComponent<Image>().color = Color.white; }
				else { slipstreamSelector.GetComponent<Image>().color = unavailableUpgradeColour; }
			}
			else
			{
				colourSelector.GetComponent<Image>().color = Color.grey;
				engineSelector.GetComponent<Image>().color = Color.grey;
				wheelSelector.GetComponent<Image>().color = Color.grey;
				slipstreamSelector.GetComponent<Image>().color = Color.grey;
				carImage.color = unavailableCarColour;
			}

			padlock.SetActive(!value);
			applyButton.SetActive(value);

			selectedCarUnlocked_ = value;
		}
	}

	/// <summary>
	/// Stick value from the previous frame, used by FindInput to detect a fresh push away from the
	/// centre.
	/// </summary>
	Vector2 oldInput;
	/// <summary>
	/// One-frame flags that FindInput sets and that are cleared at the end of every Update.
	/// </summary>
	bool inputUp, inputDown, inputLeft, inputRight;

	MultiplayerSettings multiplayerSettings;

	/// <summary>
	/// Builds all previews, restores the saved choices, then shows the first player's car; Init
	/// must run before Update touches carRenders. In the race garage, car switching is hidden and
	/// input is delayed; in the plain garage, input is accepted at once.
	/// </summary>
	public void Init()
	{
		// Player Changing
		if (Main.currentHumanPlayerCount > 1)
		{
			// The player label is only shown when more than one human is configuring cars.
			playerChangingText.text = "P1";
			playerChangingText.gameObject.SetActive(true);
		}
		else
		{ playerChangingText.gameObject.SetActive(false); }

		ready = false;
		var numCars = Main.gCarList.Count;

		// Loaded Cars Array
		carRenders = new CarRenders[numCars];

		// For each car: load its preview prefab by preview name from Resources/CarPreviewPrefabs,
		// place it under carRenderParent at that transform's pose, then find its parts.
		for (int i = 0; i < carRenders.Length; i++)
		{
			// Prefab
			var carType = Main.gCarList[i].mCarPreviewName;             // Car Prefab
			var carPrefab = (GameObject)Resources.Load("CarPreviewPrefabs/" + carType);

			// Instantiaion
			carRenders[i] = new CarRenders();
			carRenders[i].baseObject = Instantiate(carPrefab,
				carRenderParent.position,
				carRenderParent.rotation,
				carRenderParent);

			// Upgrade parents
			var baseTransform = carRenders[i].baseObject.transform.GetChild(0);
			// Parts are found by name among the direct children of the prefab's first child. A
			// prefab with no "Wheels", "Engines" or "Chassis" node leaves that field null.
			for (int j = 0; j < baseTransform.childCount; j++)
			{
				switch (baseTransform.GetChild(j).name)
				{
					case "Wheels":
						carRenders[i].wheelsParent = baseTransform.GetChild(j);
						break;
					case "Engines":
						carRenders[i].engineParent = baseTransform.GetChild(j);
						break;
					case "Chassis":
						// Each Chassis child contributes its MeshRenderer for tinting.
						carRenders[i].colourMesh = new MeshRenderer[baseTransform.GetChild(j).childCount];
						for (int k = 0; k < baseTransform.GetChild(j).childCount; k++)
						{
							carRenders[i].colourMesh[k] = baseTransform.GetChild(j).GetChild(k).GetComponent<MeshRenderer>();
						}
						break;
				}
			}


			carRenders[i].garageRef = this;
			carRenders[i].isJetcar = Main.gCarList[i].mCategory == "jetcar";
			carRenders[i].carName = Main.gCarList[i].mPrettyName;
			carRenders[i].refID = Main.gCarList[i].mCarID;

			// Setting Layer
			SetLayerRecursive(carRenders[i].baseObject, LayerMask.NameToLayer("CarPreview"));


			// Populating Upgrades
			carRenders[i].selectedEngine = cPlayerProfile.gCurrent.carUpgrades[i].selectedEngine;
			// These setters redraw through the garage's current car, which is car i because
			// selectedCarID_ equals i during this iteration. They run after SetLayerRecursive,
			// which activates every tier, so that SetEngineVisual and SetWheelsVisual can then
			// hide all tiers but the chosen one.
			carRenders[i].selectedWheels = cPlayerProfile.gCurrent.carUpgrades[i].selectedWheels;
			carRenders[i].selectedChassis = cPlayerProfile.gCurrent.carUpgrades[i].selectedChassis;
			carRenders[i].selectedColour = cPlayerProfile.gCurrent.carUpgrades[i].selectedColour;

			SetColour(availableColours[cPlayerProfile.gCurrent.carUpgrades[i].selectedColour]);

			// Keeps selectedCarID_ equal to the next i, so the next iteration's setters act on
			// that car.
			selectedCarID_++;

			// Because we don't want to display those wheels on the jetcar
			if (carRenders[i].isJetcar)
			{
				// Hidden after the wheel setter has run, so a jetcar shows no wheels at all.
				carRenders[i].wheelsParent.gameObject.SetActive(false);
			}

			// Disable gameobject so it doesn't appear in garage
			carRenders[i].baseObject.SetActive(false);
		}

		// The backing field is reset directly because selectedCarID_ now equals the car count. The
		// property setter would first deactivate carRenders at that index, which is past the end
		// of the array.
		selectedCarID_ = 0;
		// Starts on the car template stored for the first player.
		var playerCarID = Main.gPlayerInfo[0].raceCarTemplate;
		selectedCarID = selectedCarID = playerCarID;
		// The unlock state is set here because the part setters in the loop do not repaint the
		// rows.
		selectedCarUnlocked = cPlayerProfile.gCurrent.mCarsUnlocked.Contains(carRenders[selectedCarID].refID);

		// The loop left the engine, wheel and slipstream labels showing the last car in the list,
		// so they are set again for the shown car.
		SetEngineVisual(carRenders[selectedCarID].selectedEngine);
		SetWheelsVisual(carRenders[selectedCarID].selectedWheels);
		slipstreamName.text = carRenders[selectedCarID].selectedChassis.ToString();

		SetColour(availableColours[carRenders[selectedCarID].selectedColour]);

		SetSelectedSelector(carSelector);
		// In the race garage the car cannot be switched. Apply reads NEXT when several humans are
		// playing and RACE otherwise.
		if (Main.mGlobal.uiMainMenu.GetCurrentScreen() == Main.eScreens.RaceGarageScreen)
		{
			nextCarButton.SetActive(false);
			prevCarButton.SetActive(false);

			if (Main.currentHumanPlayerCount > 1)
			{
				applyButton.transform.GetChild(0).GetComponent<Text>().text = Language.Get("NEXT");
			}
			else
			{
				applyButton.transform.GetChild(0).GetComponent<Text>().text = Language.Get("RACE");
			}

			// The short delay keeps a press held from the previous screen from being acted on.
			Invoke("SetReady", 0.1f);
		}
		else
		{
			applyButton.transform.GetChild(0).GetComponent<Text>().text = Language.Get("APPLY");
			ready = true;

			nextCarButton.SetActive(true);
			prevCarButton.SetActive(true);

			// Outside the race flow, the pointer snaps to the car row straight away instead of
			// gliding from wherever it was.
			SetSelectedSelector(carSelector);
			var pointerTarget = selectorPointer.position;
			pointerTarget.y = selectedSelector.transform.position.y;
			pointerPos = pointerTarget;
			selectorPointer.position = pointerTarget;
		}
	}

	/// <summary>
	/// Called through Invoke from Init. It enables input and puts both focus and the pointer
	/// straight onto the apply button; because both pointerPos and the position are set, the
	/// pointer does not glide.
	/// </summary>
	void SetReady()
	{
		ready = true;

		SetSelectedSelector(applyButton);
		var pointerTarget = selectorPointer.position;
		pointerTarget.y = selectedSelector.transform.position.y;
		pointerPos = pointerTarget;
		selectorPointer.position = pointerTarget;
	}

	/// <summary>
	/// Tears the garage down. It returns to player 0 and car 0, clears the part highlight through
	/// the row setter, destroys every preview instance and nulls the array entries, so Init must
	/// run again before reuse. Destroy is deferred until the end of the frame, so the child count
	/// stays stable while the loop runs.
	/// </summary>
	void Reset()
	{
		player = 0;
		selectedCarID = 0;
		selectedSelector = carSelector;

		// Destroying caeesh
		for (int i = 0; i < carRenderParent.childCount; i++)
		{
			Destroy(carRenderParent.GetChild(i).gameObject);
		}

		// The null entries make Update skip the preview spin after teardown.
		Array.Clear(carRenders, 0, carRenders.Length);
	}

	/// <summary>
	/// Navigation runs only when ready, and stick flags and D-pad presses share the same handling.
	/// The preview spin and pointer glide run every frame.
	/// </summary>
	void Update()
	{
		FindInput();
		// Normal Stuff
		if (ready)
		{
			// Handling side to side input
			if (inputRight || InputManager.ActiveDevice.DPadLeft.WasPressed)
			{
				// The stick flag inputRight is paired with DPadLeft as the "previous" direction,
				// and inputLeft with DPadRight as "next".
				switch (selectedSelector)
				{
					case var value when value == carSelector:
						PrevCar();
						break;
					case var value when value == colourSelector:
						PrevColour();
						break;
					case var value when value == engineSelector:
						PrevEngine();
						break;
					case var value when value == wheelSelector:
						PrevWheels();
						break;
					case var value when value == slipstreamSelector:
						PrevSlipstream();
						break;
				}
			}
			if (inputLeft || InputManager.ActiveDevice.DPadRight.WasPressed)
			{
				switch (selectedSelector)
				{
					case var value when value == carSelector:
						NextCar();
						break;
					case var value when value == colourSelector:
						NextColour();
						break;
					case var value when value == engineSelector:
						NextEngine();
						break;
					case var value when value == wheelSelector:
						NextWheels();
						break;
					case var value when value == slipstreamSelector:
						NextSlipstream();
						break;
				}
			}

			// Moving the selector down
			if (inputDown || InputManager.ActiveDevice.DPadDown.WasPressed)
			{
				// Downward order: car, then colour (or back when the car is locked), engine,
				// slipstream, wheels (skipped for jetcars), apply, back. From back it goes to car
				// in the garage, or to colour in the race garage, where the car row is not used.
				switch (selectedSelector)
				{
					case var value when value == carSelector:
						{
							if (selectedCarUnlocked) { SetSelectedSelector(colourSelector); }
							else { SetSelectedSelector(backButton); }
							break;
						}
					case var value when value == colourSelector:
						SetSelectedSelector(engineSelector);
						break;
					case var value when value == engineSelector:
						SetSelectedSelector(slipstreamSelector);
						break;
					case var value when value == slipstreamSelector:
						{
							if (carRenders[selectedCarID].isJetcar)
							{ SetSelectedSelector(applyButton); }
							else { SetSelectedSelector(wheelSelector); }
							break;
						}
					case var value when value == wheelSelector:
						SetSelectedSelector(applyButton);
						break;
					case var value when value == applyButton:
						SetSelectedSelector(backButton);
						break;
					case var value when value == backButton:
						if (Main.mGlobal.uiMainMenu.GetCurrentScreen() == Main.eScreens.GarageScreen)
						{ SetSelectedSelector(carSelector); }
						else { SetSelectedSelector(colourSelector); }
						break;
				}
			}

			// Moving the selector up
			if (inputUp || InputManager.ActiveDevice.DPadUp.WasPressed)
			{
				// Upward moves retrace the same order in reverse, with the same jetcar, locked-car
				// and screen exceptions.
				switch (selectedSelector)
				{
					case var value when value == carSelector:
						SetSelectedSelector(backButton);
						break;
					case var value when value == colourSelector:
						{
							if (Main.mGlobal.uiMainMenu.GetCurrentScreen() == Main.eScreens.GarageScreen)
							{ SetSelectedSelector(carSelector); }
							else { SetSelectedSelector(backButton); }
							break;
						}
					case var value when value == engineSelector:
						SetSelectedSelector(colourSelector);
						break;
					case var value when value == slipstreamSelector:
						SetSelectedSelector(engineSelector);
						break;
					case var value when value == wheelSelector:
						SetSelectedSelector(slipstreamSelector);
						break;
					case var value when value == applyButton:
						{
							if (carRenders[selectedCarID].isJetcar)
							{ SetSelectedSelector(slipstreamSelector); }
							else { SetSelectedSelector(wheelSelector); }
							break;
						}
					case var value when value == backButton:
						{
							if (selectedCarUnlocked) { SetSelectedSelector(applyButton); }
							else { SetSelectedSelector(carSelector); }
							break;
						}
				}
			}
		}

		// Rotate Car Preview
		if (carRenders[selectedCarID] != null)
		{
			// The null check matters after Reset, when the entries have been cleared.
			carRenders[selectedCarID].baseObject.transform.Rotate(carPreviewRotationSpeed);
		}

		// MoveTowards never overshoots, so the pointer stops exactly on pointerPos.
		if (selectorPointer.position != pointerPos)
		{
			selectorPointer.position = Vector3.MoveTowards(selectorPointer.position, pointerPos, pointerSpeed * Time.deltaTime);
		}

		// Clearing the flags here makes each stick step act for one frame only.
		inputUp = false;
		inputDown = false;
		inputLeft = false;
		inputRight = false;
	}

	/// <summary>
	/// Turns the analogue left stick into single steps. An axis is only read when the previous
	/// frame's value was within 0.05 of centre, and a step needs more than 0.1, so holding the
	/// stick gives one step until it returns to centre. Example: y reads 0, then 0.8, then 0.9; the
	/// second frame sets inputUp, and the third is skipped because oldInput.y is 0.8.
	/// </summary>
	void FindInput()
	{
		var inputDevice = InputManager.ActiveDevice;
		var input = inputDevice.LeftStick.Value;

		// Vertical
		if (oldInput.y < 0.05f && oldInput.y > -0.05f)
		{
			if (input.y > 0.1f)
			{
				// Left and right were cleared at the end of the last Update, so this check always
				// passes. When both axes leave centre in the same frame, vertical wins, because
				// the horizontal block then sees inputUp or inputDown and sets nothing.
				if (!inputLeft && !inputRight)
				{
					inputUp = true;
					inputDown = false;
				}
			}
			else if (input.y < -0.1f)
			{
				if (!inputLeft && !inputRight)
				{
					inputDown = true;
					inputUp = false;
				}
			}
			else
			{
				inputDown = false;
				inputUp = false;
			}
		}

		// Horizontal
		if (oldInput.x < 0.05f && oldInput.x > -0.05f)
		{
			if (input.x > 0.1f)
			{
				if (!inputUp && !inputDown)
				{
					inputRight = false;
					inputLeft = true;
				}
			}
			else if (input.x < -0.1f)
			{
				if (!inputUp && !inputDown)
				{
					inputLeft = false;
					inputRight = true;
				}
			}
			else
			{
				inputLeft = false;
				inputRight = false;
			}
		}

		// Stored after both axes are read, so the next frame compares against this frame's
		// reading.
		oldInput = input;
	}

	/// <summary>
	/// Gets the class string for the selected car from Main.GetCarClass, using its engine, wheel
	/// and chassis indices. Jetcars always pass 3 for wheels, whatever their wheel selection.
	/// </summary>
	string ThisClass()
	{
		var engine = carRenders[selectedCarID].selectedEngine;
		var wheels = 3; // Default for jetcar
		if (Main.gCarList[selectedCarID].mCategory != "jetcar")
		{
			wheels = carRenders[selectedCarID].selectedWheels;
		}
		var chassis = carRenders[selectedCarID].selectedChassis;

		return Main.GetCarClass(engine, wheels, chassis);
	}

	/// <summary>
	/// Label colour: A is green, B cyan, C blue, and any other result red.
	/// </summary>
	void UpdateClass()
	{
		var carClass = ThisClass();

		var col = Color.red;
		if (carClass == "A")
		{ col = Color.green; }
		else if (carClass == "B")
		{ col = Color.cyan; }
		else if (carClass == "C")
		{ col = Color.blue; }

		classText.text = "Class: " + carClass;
		classText.color = col;
	}

	/// <summary>
	/// In the race garage this confirms the current player's car. Elsewhere it saves the profile,
	/// then recomputes the class and the AI upgrades from the shown car.
	/// </summary>
	public void ApplyButtonPress()
	{
		if (Main.mGlobal.uiMainMenu.GetCurrentScreen() == Main.eScreens.RaceGarageScreen)
		{
			SaveCarAndNext();
		}
		else
		{
			SaveSettings();

			Main.thisClass = ThisClass();
			Main.GetAIUpgrades(Main.thisClass, 9);
		}
	}

	/// <summary>
	/// Reset runs first, so every exit destroys the previews. In the results state it returns to
	/// the results screen; in the race garage it clears player choices and returns to car select;
	/// otherwise it goes back one screen.
	/// </summary>
	public void BackButtonPress()
	{
		Reset();

		if (Main.mState == Main.eGameState.Results)
		{
			Main.mGlobal.uiMainMenu.SetCurrentScreen("ResultsScreen");
		}
		else if (Main.mGlobal.uiMainMenu.GetCurrentScreen() == Main.eScreens.RaceGarageScreen)
		{
			Main.mGlobal.uiMainMenu.DeselectPlayers();
			Main.mGlobal.uiMainMenu.SetCurrentScreen("CarSelectScreen");
		}
		else
		{ Main.mGlobal.uiMainMenu.GoBackAScreen(); }
	}

	/// <summary>
	/// Confirms one human's car in the race garage. If any chosen part is above its unlocked level,
	/// it shows a message naming the locked parts and returns, leaving player unchanged. Wheels are
	/// not checked for jetcars.
	/// </summary>
	void SaveCarAndNext()
	{
		// Locked means strictly above the unlocked level: level 1 allows indices 0 and 1.
		var engineLocked = carRenders[selectedCarID].selectedEngine > cPlayerProfile.gCurrent.carUpgrades[selectedCarID].engine;
		var wheelsLocked = carRenders[selectedCarID].selectedWheels > cPlayerProfile.gCurrent.carUpgrades[selectedCarID].wheels;
		var chassisLocked = carRenders[selectedCarID].selectedChassis > cPlayerProfile.gCurrent.carUpgrades[selectedCarID].chassis;
		if (engineLocked)
		{
			if (wheelsLocked && Main.gCarList[selectedCarID].mCategory != "jetcar")
			{
				if (chassisLocked)
				{
					SaveFeedback("Engine, Slipstream and Wheels not unlocked!\nPlay more Races!", false);
				}
				else
				{
					SaveFeedback("Engine and Wheels not unlocked!\nPlay more Races!", false);
				}
				return;
			}
			else
			{
				if (chassisLocked)
				{
					SaveFeedback("Engine and Slipstream not unlocked!\nPlay more Races!", false);
				}
				else
				{
					SaveFeedback("Engine not unlocked!\nPlay more Races!", false);
				}
				return;
			}
		}
		else if (wheelsLocked && Main.gCarList[selectedCarID].mCategory != "jetcar")
		{
			if (chassisLocked)
			{
				SaveFeedback("Slipstream and Wheels not unlocked!\nPlay more Races!", false);
			}
			else
			{
				SaveFeedback("Wheels not unlocked!\nPlay more Races!", false);
			}
			return;
		}
		else
		{
			if (chassisLocked)
			{
				SaveFeedback("Slipstream not unlocked!\nPlay more Races!", false);
				return;
			}
		}

		// First player
		if (player == 0)
		{
			// Saving Car Settings for the player
			SaveSettings();

			// The first player's choices are written to the profile through SaveSettings and also
			// copied into the race player info.
			Main.gPlayerInfo[player].selectedEngine = carRenders[selectedCarID].selectedEngine;
			Main.gPlayerInfo[player].selectedWheels = carRenders[selectedCarID].selectedWheels;

			// Saving colour nonetheless
			Main.gPlayerInfo[player].SetColour(tHSV.FromColor(availableColours[carRenders[selectedCarID].selectedColour]));

			// Generating AI upgrades for their car
			Main.thisClass = ThisClass();
			Main.GetAIUpgrades(Main.thisClass, 9);
		}
		else
		{
			// Later players never touch the profile. Their choices go into PlayerPrefs as JSON
			// under "P" plus the player index (for example P1_CarSettings for the second human)
			// and straight into their race player info.
			int selectedEngine = carRenders[selectedCarID].selectedEngine;
			int selectedWheels = carRenders[selectedCarID].selectedWheels;
			int colour = carRenders[selectedCarID].selectedColour;

			// Going against protocol and just modifying the variables directly for each car
			MultiplayerSettings settings = new MultiplayerSettings();
			settings.selectedEngine = selectedEngine;
			settings.selectedWheels = selectedWheels;
			settings.selectedColour = colour;
			var json = JsonUtility.ToJson(settings);
			PlayerPrefs.SetString("P" + (player) + "_CarSettings", json);

			Main.gPlayerInfo[player].selectedEngine = selectedEngine;
			Main.gPlayerInfo[player].selectedWheels = selectedWheels;
			Main.gPlayerInfo[player].SetColour(tHSV.FromColor(availableColours[colour]));
		}

		// Updating UI Text
		player++;
		// player now points at the next human, and the label is one-based: after the first human
		// confirms, player is 1 and the label reads P2.
		var playerDisplay = "P" + (player + 1);
		playerChangingText.text = playerDisplay;
		// While humans remain, the view jumps to that player's template car.
		if (Main.currentHumanPlayerCount > player)
		{
			// Player ID to start with
			selectedCarID = Main.gPlayerInfo[player].raceCarTemplate;
		}
		else
		{
			// We have to be finished by now
			Main.thisClass = ThisClass();
			// After the last human, the AI upgrades use the class of the car shown at that moment,
			// and the garage is torn down before moving to the events screen.
			Main.GetAIUpgrades(Main.thisClass, 9);
			Reset();
			Main.mGlobal.uiMainMenu.SetCurrentScreen("EventsScreen");
		}
	}

	/// <summary>
	/// Saves the shown car's four choices into the profile and writes the profile to storage. Any
	/// locked part stops it with the same localized failure message in every branch, and the
	/// profile is left unchanged.
	/// </summary>
	void SaveSettings()
	{
		var engineLocked = carRenders[selectedCarID].selectedEngine > cPlayerProfile.gCurrent.carUpgrades[selectedCarID].engine;
		var wheelsLocked = carRenders[selectedCarID].selectedWheels > cPlayerProfile.gCurrent.carUpgrades[selectedCarID].wheels;
		var chassisLocked = carRenders[selectedCarID].selectedChassis > cPlayerProfile.gCurrent.carUpgrades[selectedCarID].chassis;
		if (engineLocked)
		{
			if (wheelsLocked && Main.gCarList[selectedCarID].mCategory != "jetcar")
			{
				if (chassisLocked)
				{
					SaveFeedback(Language.Get("NOT_UNLOCKED") +"\n"+ Language.Get("PLAY_MORE"), false);
				}
				else
				{
					SaveFeedback(Language.Get("NOT_UNLOCKED") +"\n"+ Language.Get("PLAY_MORE"), false);
				}
				return;
			}
			else
			{
				if (chassisLocked)
				{
					SaveFeedback(Language.Get("NOT_UNLOCKED") +"\n"+ Language.Get("PLAY_MORE"), false);
				}
				else
				{
					SaveFeedback(Language.Get("NOT_UNLOCKED") +"\n"+ Language.Get("PLAY_MORE"), false);
				}
				return;
			}
		}
		else if (wheelsLocked)
		{
			if (chassisLocked)
			{
				SaveFeedback(Language.Get("NOT_UNLOCKED") +"\n"+ Language.Get("PLAY_MORE"), false);
			}
			else
			{
				SaveFeedback(Language.Get("NOT_UNLOCKED") +"\n"+ Language.Get("PLAY_MORE"), false);
			}
			return;
		}
		else
		{
			if (chassisLocked)
			{
				SaveFeedback(Language.Get("NOT_UNLOCKED") +"\n"+ Language.Get("PLAY_MORE"), false);
				return;
			}
		}

		cPlayerProfile.gCurrent.carUpgrades[selectedCarID].selectedColour = carRenders[selectedCarID].selectedColour;
		cPlayerProfile.gCurrent.carUpgrades[selectedCarID].selectedEngine = carRenders[selectedCarID].selectedEngine;
		cPlayerProfile.gCurrent.carUpgrades[selectedCarID].selectedWheels = carRenders[selectedCarID].selectedWheels;
		cPlayerProfile.gCurrent.carUpgrades[selectedCarID].selectedChassis = carRenders[selectedCarID].selectedChassis;

		cPlayerProfile.SaveProfile();

		SaveFeedback(Language.Get("SAVED_PROFILE"), true);
	}

	/// <summary>
	/// Success text is shown in blue and failure text in red.
	/// </summary>
	void SaveFeedback(string input, bool success)
	{
		var col = Color.blue;
		if (!success) { col = Color.red; }
		infoText.WakeUp(input, col);
	}

	/// <summary>
	/// Focuses a row. The selectedSelector setter moves the part layers, and pointerPos takes the
	/// row's height for Update to glide to. UI selection goes to the apply or back button when one
	/// of those is focused; for any other row it goes to the main menu's gStartButton.
	/// </summary>
	public void SetSelectedSelector(GameObject inSelector)
	{
		selectedSelector = inSelector;
		pointerPos = selectorPointer.position;
		pointerPos.y = inSelector.transform.position.y;

		if (inSelector == applyButton)
		{
			Main.mGlobal.uiMainMenu.events.SetSelectedGameObject(applyButton);
		}
		else if (inSelector == backButton)
		{
			Main.mGlobal.uiMainMenu.events.SetSelectedGameObject(backButton);
		}
		else
		{
			Main.mGlobal.uiMainMenu.events.SetSelectedGameObject(Main.mGlobal.uiMainMenu.gStartButton);
		}
	}

	// Cars
	public void NextCar()
	{
		// Wraps from the last car to the first: with 5 cars at index 4, the next index is 0.
		// Changing selectedCarID only swaps the shown object, so the parts and labels are redrawn,
		// and the colour setter is given its own value just to repaint.
		if (selectedCarID < carRenders.Length - 1) { selectedCarID++; }
		else { selectedCarID = 0; }

		SetEngineVisual(carRenders[selectedCarID].selectedEngine);
		SetWheelsVisual(carRenders[selectedCarID].selectedWheels);

		carRenders[selectedCarID].selectedColour = carRenders[selectedCarID].selectedColour;

		// The unlock state decides the row colours, the padlock and the apply button.
		if (cPlayerProfile.gCurrent.mCarsUnlocked.Contains(carRenders[selectedCarID].refID))
		{ selectedCarUnlocked = true; }
		else { selectedCarUnlocked = false; }
	}

	/// <summary>
	/// Wraps from the first car to the last, then redraws the same way as NextCar.
	/// </summary>
	public void PrevCar()
	{
		if (selectedCarID > 0) { selectedCarID--; }
		else { selectedCarID = carRenders.Length - 1; }

		SetEngineVisual(carRenders[selectedCarID].selectedEngine);
		SetWheelsVisual(carRenders[selectedCarID].selectedWheels);

		carRenders[selectedCarID].selectedColour = carRenders[selectedCarID].selectedColour;

		if (cPlayerProfile.gCurrent.mCarsUnlocked.Contains(carRenders[selectedCarID].refID))
		{ selectedCarUnlocked = true; }
		else { selectedCarUnlocked = false; }
	}

	// Colours
	public void NextColour()
	{
		// Wraps past the last palette entry back to 0. Each change goes through the colour setter,
		// which repaints the car and refreshes the class.
		if (carRenders[selectedCarID].selectedColour < availableColours.Length - 1) { carRenders[selectedCarID].selectedColour++; }
		else { carRenders[selectedCarID].selectedColour = 0; }
	}

	public void PrevColour()
	{
		// Wraps from 0 to the last palette entry.
		if (carRenders[selectedCarID].selectedColour > 0) { carRenders[selectedCarID].selectedColour--; }
		else { carRenders[selectedCarID].selectedColour = availableColours.Length - 1; }
	}

	/// <summary>
	/// Paints the selected car. Every chassis renderer gets the colour, and each engine tier's
	/// first child gets the colour on one material and white on the other. Reading .material or
	/// .materials gives each renderer its own material instance, so other cars keep their tint. The
	/// colour row's image is tinted too.
	/// </summary>
	void SetColour(Color colour)
	{
		foreach (var item in carRenders[selectedCarID].colourMesh)
		{
			item.material.color = colour;
		}

		for (int i = 0; i < carRenders[selectedCarID].engineParent.childCount; i++)
		{
			// Colour engine middle on the renault
			var engineRenderer = carRenders[selectedCarID].engineParent.GetChild(i).GetChild(0).GetComponent<MeshRenderer>();

			try
			{
				// For this one car ID, the tier named "Base" has its colour and white material
				// slots the other way round.
				if (Main.gCarList[selectedCarID].mCarID == "Jaguar"
							&& engineRenderer.transform.parent.name == "Base")
				{
					engineRenderer.materials[0].color = Color.white;
					engineRenderer.materials[1].color = colour;
				}
				else
				{
					engineRenderer.materials[1].color = Color.white;
					engineRenderer.materials[0].color = colour;
				}
			}
			catch
			{
				// Reached when indexing the materials throws, as with a renderer that has a single
				// material; that material then takes the colour.
				engineRenderer.materials[0].color = colour;
			}
		}

		colourSelector.GetComponent<Image>().color = colour;
	}

	// Engine
	public void NextEngine()
	{
		// Moves up one engine tier, stopping at the last child. The old tier goes back to
		// CarPreview and the new one onto GarageEdgeLayer, since the engine row is focused when
		// this runs. The row turns unavailableUpgradeColour when the tier is above the unlocked
		// level.
		newEngineUpgradeIcon.SetActive(false);

		// Setting Engine Layer (CarPreview)
		Ont.SetLayer(carRenders[selectedCarID].engineParent.GetChild(carRenders[selectedCarID].selectedEngine).GetChild(0), LayerMask.NameToLayer("CarPreview"));

		if (carRenders[selectedCarID].selectedEngine < carRenders[selectedCarID].engineParent.childCount - 1)
		{
			carRenders[selectedCarID].selectedEngine++;
			if (carRenders[selectedCarID].selectedEngine < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].engine + 1)
			{ engineSelector.GetComponent<Image>().color = Color.white; }
			else { engineSelector.GetComponent<Image>().color = unavailableUpgradeColour; }
		}

		Ont.SetLayer(carRenders[selectedCarID].engineParent.GetChild(carRenders[selectedCarID].selectedEngine).GetChild(0), LayerMask.NameToLayer("GarageEdgeLayer"));

		// If execution gets this far, we've found a new editable item, update the value
		if (carRenders[selectedCarID].selectedEngine < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].engine + 1)
		{
			// For each car ID, PlayerPrefs keeps the highest engine tier already flagged as new.
			// Reaching an unlocked tier above it shows the icon and raises the stored value by
			// one. Example: stored 0 and unlocked level 2; moving to tier 1 shows the icon and
			// stores 1, then moving to tier 2 shows it again and stores 2.
			var tier = 0;   // Will return zero if key doesn't exist yet

			// Does the key exist yet?
			if (PlayerPrefs.HasKey("NewestEngine" + carRenders[selectedCarID].refID))
			{ tier = PlayerPrefs.GetInt("NewestEngine" + carRenders[selectedCarID].refID); }

			// The tier is literally the number of upgrades available in the option, but index starts at 0
			// Thus if it's equal we break and don't select it
			if (carRenders[selectedCarID].selectedEngine > tier)
			{
				newEngineUpgradeIcon.SetActive(true);

				tier++;
				PlayerPrefs.SetInt("NewestEngine" + carRenders[selectedCarID].refID, tier);
			}
		}
	}

	/// <summary>
	/// Moves down one engine tier, stopping at 0, with the same layer swap and row colouring as
	/// NextEngine.
	/// </summary>
	public void PrevEngine()
	{
		newEngineUpgradeIcon.SetActive(false);

		// Setting Engine Layer (CarPreview)
		Ont.SetLayer(carRenders[selectedCarID].engineParent.GetChild(carRenders[selectedCarID].selectedEngine).GetChild(0), LayerMask.NameToLayer("CarPreview"));

		if (carRenders[selectedCarID].selectedEngine > 0) { carRenders[selectedCarID].selectedEngine--; }

		if (carRenders[selectedCarID].selectedEngine < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].engine + 1)
		{ engineSelector.GetComponent<Image>().color = Color.white; }
		else { engineSelector.GetComponent<Image>().color = unavailableUpgradeColour; }

		Ont.SetLayer(carRenders[selectedCarID].engineParent.GetChild(carRenders[selectedCarID].selectedEngine).GetChild(0), LayerMask.NameToLayer("GarageEdgeLayer"));

		// If execution gets this far, we've found a new editable item, update the value
		if (carRenders[selectedCarID].selectedEngine < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].engine + 1)
		{
			var tier = 0;   // Will return zero if key doesn't exist yet

			// Does the key exist yet?
			if (PlayerPrefs.HasKey("NewestEngine" + carRenders[selectedCarID].refID))
			{ tier = PlayerPrefs.GetInt("NewestEngine" + carRenders[selectedCarID].refID); }

			// The tier is literally the number of upgrades available in the option, but index starts at 0
			// Thus if it's equal we break and don't select it
			if (carRenders[selectedCarID].selectedEngine > tier)
			{
				newEngineUpgradeIcon.SetActive(true);

				// Here the stored value jumps to the selected tier itself rather than rising by
				// one.
				tier = carRenders[selectedCarID].selectedEngine;
				PlayerPrefs.SetInt("NewestEngine" + carRenders[selectedCarID].refID, tier);
			}
		}
	}

	// Wheels
	public void NextWheels()
	{
		// Works like NextEngine for wheel tiers, moving every wheel mesh of both the old and the
		// new tier. The test <= level here is the same as < level + 1 there.
		newWheelUpgradeIcon.SetActive(false);

		// Setting Wheels Layer (CarPreview)
		var oldWheelTier = carRenders[selectedCarID].wheelsParent.GetChild(carRenders[selectedCarID].selectedWheels);
		for (int j = 0; j < oldWheelTier.childCount; j++)
		{
			Ont.SetLayer(oldWheelTier.GetChild(j), LayerMask.NameToLayer("CarPreview"));
		}

		if (carRenders[selectedCarID].selectedWheels < carRenders[selectedCarID].wheelsParent.childCount - 1)
		{
			carRenders[selectedCarID].selectedWheels++;
			if (carRenders[selectedCarID].selectedWheels <= cPlayerProfile.gCurrent.carUpgrades[selectedCarID].wheels)
			{ wheelSelector.GetComponent<Image>().color = Color.white; }
			else { wheelSelector.GetComponent<Image>().color = unavailableUpgradeColour; }
		}

		var newWheelTier = carRenders[selectedCarID].wheelsParent.GetChild(carRenders[selectedCarID].selectedWheels);
		for (int j = 0; j < newWheelTier.childCount; j++)
		{
			Ont.SetLayer(newWheelTier.GetChild(j), LayerMask.NameToLayer("GarageEdgeLayer"));
		}

		// If execution gets this far, we've found a new editable item, update the value
		if (carRenders[selectedCarID].selectedWheels <= cPlayerProfile.gCurrent.carUpgrades[selectedCarID].wheels)
		{
			// Tracked under the NewestWheels key for each car ID, by the same rule as engines.
			var tier = 0;   // Will return zero if key doesn't exist yet

			// Does the key exist yet?
			if (PlayerPrefs.HasKey("NewestWheels" + carRenders[selectedCarID].refID))
			{ tier = PlayerPrefs.GetInt("NewestWheels" + carRenders[selectedCarID].refID); }

			// The tier is literally the number of upgrades available in the option, but index starts at 0
			// Thus if it's equal we break and don't select it
			if (carRenders[selectedCarID].selectedWheels > tier)
			{
				newWheelUpgradeIcon.SetActive(true);

				tier++;
				PlayerPrefs.SetInt("NewestWheels" + carRenders[selectedCarID].refID, tier);
			}
		}
	}

	/// <summary>
	/// Moves down one wheel tier, stopping at 0. When the selected tier is higher than the stored
	/// one, the stored tier jumps to it.
	/// </summary>
	public void PrevWheels()
	{
		newWheelUpgradeIcon.SetActive(false);

		// Setting Wheels Layer (CarPreview)
		var oldWheelTier = carRenders[selectedCarID].wheelsParent.GetChild(carRenders[selectedCarID].selectedWheels);
		for (int j = 0; j < oldWheelTier.childCount; j++)
		{
			Ont.SetLayer(oldWheelTier.GetChild(j), LayerMask.NameToLayer("CarPreview"));
		}

		if (carRenders[selectedCarID].selectedWheels > 0) { carRenders[selectedCarID].selectedWheels--; }

		if (carRenders[selectedCarID].selectedWheels <= cPlayerProfile.gCurrent.carUpgrades[selectedCarID].wheels)
		{ wheelSelector.GetComponent<Image>().color = Color.white; }
		else { wheelSelector.GetComponent<Image>().color = unavailableUpgradeColour; }

		var newWheelTier = carRenders[selectedCarID].wheelsParent.GetChild(carRenders[selectedCarID].selectedWheels);
		for (int j = 0; j < newWheelTier.childCount; j++)
		{
			Ont.SetLayer(newWheelTier.GetChild(j), LayerMask.NameToLayer("GarageEdgeLayer"));
		}

		// If execution gets this far, we've found a new editable item, update the value
		if (carRenders[selectedCarID].selectedWheels <= cPlayerProfile.gCurrent.carUpgrades[selectedCarID].wheels)
		{
			var tier = 0;   // Will return zero if key doesn't exist yet

			// Does the key exist yet?
			if (PlayerPrefs.HasKey("NewestWheels" + carRenders[selectedCarID].refID))
			{ tier = PlayerPrefs.GetInt("NewestWheels" + carRenders[selectedCarID].refID); }

			// The tier is literally the number of upgrades available in the option, but index starts at 0
			// Thus if it's equal we break and don't select it
			if (carRenders[selectedCarID].selectedWheels > tier)
			{
				newWheelUpgradeIcon.SetActive(true);

				tier = carRenders[selectedCarID].selectedWheels;
				PlayerPrefs.SetInt("NewestWheels" + carRenders[selectedCarID].refID, tier);
			}
		}
	}

	// Chassis
	public void NextSlipstream()
	{
		// Chassis steps have no model, so only the number label and the row colour change. The
		// index is capped at 2, giving tiers 0 to 2, and new-tier tracking uses the
		// NewestSlipstream key by the same rule as engines.
		newSlipstreamUpgradeIcon.SetActive(false);

		if (carRenders[selectedCarID].selectedChassis < 2)
		{
			carRenders[selectedCarID].selectedChassis++;
			if (carRenders[selectedCarID].selectedChassis < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].chassis + 1)
			{ slipstreamSelector.GetComponent<Image>().color = Color.white; }
			else { slipstreamSelector.GetComponent<Image>().color = unavailableUpgradeColour; }
		}

		// If execution gets this far, we've found a new editable item, update the value
		if (carRenders[selectedCarID].selectedChassis < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].chassis + 1)
		{
			var tier = 0;   // Will return zero if key doesn't exist yet

			// Does the key exist yet?
			if (PlayerPrefs.HasKey("NewestSlipstream" + carRenders[selectedCarID].refID))
			{ tier = PlayerPrefs.GetInt("NewestSlipstream" + carRenders[selectedCarID].refID); }

			// The tier is literally the number of upgrades available in the option, but index starts at 0
			// Thus if it's equal we break and don't select it
			if (carRenders[selectedCarID].selectedChassis > tier)
			{
				newSlipstreamUpgradeIcon.SetActive(true);

				tier++;
				PlayerPrefs.SetInt("NewestSlipstream" + carRenders[selectedCarID].refID,
					tier);
			}
		}

		slipstreamName.text = carRenders[selectedCarID].selectedChassis.ToString();
	}

	/// <summary>
	/// Moves down one chassis tier, stopping at 0. When the selected tier is higher than the stored
	/// one, the stored newest tier jumps to it.
	/// </summary>
	public void PrevSlipstream()
	{
		newSlipstreamUpgradeIcon.SetActive(false);

		if (carRenders[selectedCarID].selectedChassis > 0) { carRenders[selectedCarID].selectedChassis--; }

		if (carRenders[selectedCarID].selectedChassis < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].chassis + 1)
		{ slipstreamSelector.GetComponent<Image>().color = Color.white; }
		else { slipstreamSelector.GetComponent<Image>().color = unavailableUpgradeColour; }

		// If execution gets this far, we've found a new editable item, update the value
		if (carRenders[selectedCarID].selectedChassis < cPlayerProfile.gCurrent.carUpgrades[selectedCarID].chassis + 1)
		{
			var tier = 0;   // Will return zero if key doesn't exist yet

			// Does the key exist yet?
			if (PlayerPrefs.HasKey("NewestSlipstream" + carRenders[selectedCarID].refID))
			{ tier = PlayerPrefs.GetInt("NewestSlipstream" + carRenders[selectedCarID].refID); }

			// The tier is literally the number of upgrades available in the option, but index starts at 0
			// Thus if it's equal we break and don't select it
			if (carRenders[selectedCarID].selectedChassis > tier)
			{
				newSlipstreamUpgradeIcon.SetActive(true);

				tier = carRenders[selectedCarID].selectedChassis;
				PlayerPrefs.SetInt("NewestSlipstream" + carRenders[selectedCarID].refID,
					tier);
			}
		}

		slipstreamName.text = carRenders[selectedCarID].selectedChassis.ToString();
	}

	/// <summary>
	/// Activates only the child at index input and labels the engine row with that child's name. An
	/// index with no matching child hides every tier and leaves the label as it was.
	/// </summary>
	void SetEngineVisual(int input)
	{
		for (int i = 0; i < carRenders[selectedCarID].engineParent.childCount; i++)
		{
			if (i == input)
			{
				carRenders[selectedCarID].engineParent.GetChild(i).gameObject.SetActive(true);
				engineName.text = carRenders[selectedCarID].engineParent.GetChild(i).name;
			}
			else
			{
				carRenders[selectedCarID].engineParent.GetChild(i).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Works like SetEngineVisual for wheels, except that for a jetcar the wheel label is emptied
	/// and its parent panel hidden.
	/// </summary>
	void SetWheelsVisual(int input)
	{
		for (int i = 0; i < carRenders[selectedCarID].wheelsParent.childCount; i++)
		{
			if (i == input)
			{
				carRenders[selectedCarID].wheelsParent.GetChild(i).gameObject.SetActive(true);

				if (carRenders[selectedCarID].isJetcar)
				{
					wheelName.text = string.Empty;
					wheelName.transform.parent.gameObject.SetActive(false);
				}
				else
				{
					wheelName.text = carRenders[selectedCarID].wheelsParent.GetChild(i).name;
					wheelName.transform.parent.gameObject.SetActive(true);
				}
			}
			else
			{
				carRenders[selectedCarID].wheelsParent.GetChild(i).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Sets the layer on obj and on every descendant, depth first, and activates each of them.
	/// Tiers that are inactive in the prefab therefore become visible until the part setters hide
	/// them again.
	/// </summary>
	void SetLayerRecursive(GameObject obj, int layer)
	{
		obj.layer = layer;
		obj.SetActive(true);

		for (int i = 0; i < obj.transform.childCount; i++)
		{
			SetLayerRecursive(obj.transform.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>
	/// Returns the colour chosen for the car at index carID. The index must be within carRenders,
	/// and Reset clears those entries.
	/// </summary>
	public Color SelectedColour(int carID)
	{
		return availableColours[carRenders[carID].selectedColour];
	}
}
