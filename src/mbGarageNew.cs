/*
 * Runs a garage screen where the player browses parts for a car shown as a rotating 3D preview.
 * The upgrade catalog is read from a JSON resource and filtered to parts owned at the current cc
 * level that fit the selected car. The parts are then grouped by type, and the current type is
 * laid out on a grid of 15 cells in three rows of five. Arrow keys or a cell pick move a
 * row/column cursor. Landing on a filled cell retargets the stat bars, moves the name label, fits
 * the part on the preview and writes it to the save. OnEnable picks the starting car and calls
 * Init, which has to build the cell arrays before any tab is opened, because the tab setter writes
 * into them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class mbGarageNew : MonoBehaviour {
  /// <summary>
  /// Used as the Lerp fraction per second. At 60 fps each frame closes about 5% of the remaining
  /// gap, so the bars ease out rather than moving at a fixed speed.
  /// </summary>
  private const float sliderSpeed = 3f;
  /// <summary>
  /// Degrees per second added to the preview's y angle in Update.
  /// </summary>
  [SerializeField] float carRotSpeed;
  [SerializeField] Transform carPos;

  /// <summary>
  /// Holds three bars per stat, each with a target that UpdateSlidersLoop eases toward every frame.
  /// </summary>
  [SerializeField] Sliders sliders;

  /// <summary>
  /// The plain bar targets the part's value. The _Base bar targets the lower of the part's value
  /// and the base value. The _Minus bar targets the base value. Only the targets are hidden from
  /// the Inspector because code sets them.
  /// </summary>
  [Serializable]
  private class Sliders {
    public Slider accelerationSlider;
    [HideInInspector]public float accelerationTarget;
    public Slider accelerationSlider_Base;
    [HideInInspector]public float accelerationTarget_Base;
    public Slider accelerationSlider_Minus;
    [HideInInspector]public float accelerationTarget_Minus;
    public Slider brakeSlider;
    [HideInInspector]public float brakeTarget;
    public Slider brakeSlider_Base;
    [HideInInspector]public float brakeTarget_Base;
    public Slider brakeSlider_Minus;
    [HideInInspector]public float brakeTarget_Minus;
    public Slider slipstreamSlider;
    [HideInInspector]public float slipstreamTarget;
    public Slider slipstreamSlider_Base;
    [HideInInspector]public float slipstreamTarget_Base;
    public Slider slipstreamSlider_Minus;
    [HideInInspector]public float slipstreamTarget_Minus;
    public Slider weightSlider;
    [HideInInspector]public float weightTarget;
    public Slider weightSlider_Base;
    [HideInInspector]public float weightTarget_Base;
    public Slider weightSlider_Minus;
    [HideInInspector]public float weightTarget_Minus;
  }

  [SerializeField] RawImage[] upgradeImages;
  /// <summary>
  /// Number of parts on the open tab. GoRight and GoDown compare grid indexes against it so the
  /// cursor stays on filled cells.
  /// </summary>
  int numUpgrades;

  [SerializeField] UIElements uiElements;

  [Serializable]
  private class UIElements {
    public Text titleText;
    public Transform content;
    /// <summary>
    /// Tab objects are matched by GameObject name, and SetupUpgrades looks them up by the
    /// UpgradeScreen names.
    /// </summary>
    [SerializeField] GameObject[] tabs;
    public Transform infoText;
    public Text carName;
    public Text itemDesc;
    public GameObject lockImg;
    public Text doneBtnText;
    public GameObject doneBtn;
    public GameObject backBtn;
    /// <summary>
    /// Shown only when the garage is opened as its own screen, not during per-player car setup.
    /// </summary>
    public GameObject[] carNavBtns;

    /// <summary>
    /// Does a linear search by name and logs and returns null when nothing matches. SetupUpgrades
    /// calls SetActive straight on the result, so every name it asks for must exist among the tabs.
    /// </summary>
    public GameObject GetTab(string tabName) {
      for (int i = 0; i < tabs.Length; i++) {
        if (tabs[i].name == tabName) {
          return tabs[i];
        }
      }
      Debug.LogError("Trying to Find Unavailable Tab: " + tabName);
      return null;
    }
  }

  //--------------------------------------------------------
  // HOW GARAGE WORKS
  //--------------------------------------------------------
  //Each Screen has 15 Spaces to place upgrades in 
  //Need to keep track of what upgrades are in each space
  private enum Row { Top, Middle, Bottom }
  /// <summary>
  /// One grid cell. allRefs and the row arrays hold separate ItemSpace objects for the same
  /// transform, so the tab setter has to write the upgrade into both. arrayPos is set only on the
  /// allRefs entries.
  /// </summary>
  public class ItemSpace {
    public Transform transform;
    public int arrayPos;
    public Upgrade upgrade;
  }

  /// <summary>
  /// Each row array has five entries, rebuilt by UpdateUpgrades. The thisColumn setter reads its
  /// cell from whichever array thisRow names.
  /// </summary>
  ItemSpace[] top;
  ItemSpace[] middle;
  ItemSpace[] bottom;
  //15 Boxes
  // 0  1  2  3  4
  // 5  6  7  8  9
  //10 11 12 13 14

  int selectedIdx;
  /// <summary>
  /// Must be set before thisColumn, because the column setter uses it to choose the row array.
  /// </summary>
  Row thisRow;
  int thisColumn_;
  /// <summary>
  /// An out-of-range value is ignored and leaves the column as it was, which is how GoLeft stops at
  /// column 0. On a filled cell it also moves the label, retargets the bars and fits the part,
  /// which saves it. For example, row Middle with value 2 reads middle[2], grid cell 7.
  /// </summary>
  int thisColumn {
    get{ return thisColumn_; }
    set{
      switch(thisRow){
        case Row.Top:
          if(value < top.Length && value >= 0){
            thisColumn_ = value;
            // An empty cell still takes the cursor but leaves the label, bars and preview
            // unchanged.
            if(top[value].upgrade == null){ return; }
            SetSelectedImage(top[value]);
            UpdateSliders(top[value].upgrade);
            SpawnPrefab(top[value].upgrade.id);
          }
        break;
        case Row.Middle:
          if(value < middle.Length && value >= 0){
            thisColumn_ = value;
            if(middle[value].upgrade == null){ return; }
            SetSelectedImage(middle[value]);
            UpdateSliders(middle[value].upgrade);
            SpawnPrefab(middle[value].upgrade.id);
          }
        break;
        case Row.Bottom:
          if(value < bottom.Length && value >= 0){
            thisColumn_ = value;
            if(bottom[value].upgrade == null){ return; }
            SetSelectedImage(bottom[value]);
            UpdateSliders(bottom[value].upgrade);
            SpawnPrefab(bottom[value].upgrade.id);
          }
        break;
      }
    }
  }

  /// <summary>
  /// One entry per content child, in child order. SetSelectedImage(Transform) indexes it with the
  /// number parsed from a child's name, so each cell's name must equal its child position.
  /// </summary>
  private List<ItemSpace> allRefs = new List<ItemSpace>();

  List<Upgrade> chassisUpgrades = new List<Upgrade>();
  List<Upgrade> engineUpgrades = new List<Upgrade>();
  List<Upgrade> wheelUpgrades = new List<Upgrade>();
  List<Upgrade> gearboxUpgrades = new List<Upgrade>();
  List<Upgrade> offensiveUpgrades = new List<Upgrade>();
  List<Upgrade> defensiveUpgrades = new List<Upgrade>();
  List<Upgrade> decalUpgrades = new List<Upgrade>();
  List<Upgrade> antennaUpgrades = new List<Upgrade>();
  List<Upgrade> hatUpgrades = new List<Upgrade>();
  List<Upgrade> slipstreamUpgrades = new List<Upgrade>();

  /// <summary>
  /// Root object for the catalog JSON, since JsonUtility needs an object rather than a bare array
  /// at the top level.
  /// </summary>
  [Serializable]
  public class UpgradeList {
    public Upgrade[] upgrades;
  }

  [Serializable]
  public class Upgrade {
    public string id;
    public string prettyName;
    public string thumbnail;
    public float acceleration = 1f;
    public float brakeForce = 1f;
    public float slipstreamModifier = 1f;
    public List<string> cars = new List<string>();

    public float weight;

    public UpgradeScreen upgradeType;
    public string description;
  }

  /// <summary>
  /// The member order matters. (int)value indexes the saved-upgrade string array, and FindDefaults
  /// passes indexes 0 to 10 to match these 11 members. The names are also used for tab objects,
  /// SetScreen parsing and resource folder paths.
  /// </summary>
  public enum UpgradeScreen { Chassis, Engines, Wheels, Gearbox, OffensiveWeapons, DefensiveWeapons, Decals, Antenna,  Hats,  Colour, Slipstream };

  private UpgradeScreen upgradeScreen_;
  /// <summary>
  /// The setter rebuilds the grid for the chosen type. It copies that type's list, shows one
  /// thumbnail per part and hides the rest, then places the cursor on the saved part.
  /// </summary>
  UpgradeScreen upgradeScreen {
    get{ return upgradeScreen_; }
    set{
      string tabName = string.Empty;
      List<Upgrade> newList = new List<Upgrade>();
      switch(value){
        case UpgradeScreen.Chassis:
          tabName = Language.Get("CHASSIS");
          newList.AddRange(chassisUpgrades);
        break;
        case UpgradeScreen.Engines:
          tabName = Language.Get("ENGINES");
          newList.AddRange(engineUpgrades);
        break;
        case UpgradeScreen.Wheels:
          tabName = Language.Get("WHEELS");
          newList.AddRange(wheelUpgrades);
        break;

        case UpgradeScreen.Gearbox:
          tabName = Language.Get("GEARBOX");
          newList.AddRange(gearboxUpgrades);
        break;

        case UpgradeScreen.OffensiveWeapons:
          tabName = Language.Get("OFFENSIVE");
          newList.AddRange(offensiveUpgrades);
        break;
        case UpgradeScreen.DefensiveWeapons:
          tabName = Language.Get("DEFENSIVE");
          newList.AddRange(defensiveUpgrades);
        break;
        case UpgradeScreen.Decals:
          tabName = Language.Get("DECALS");
          newList.AddRange(decalUpgrades);
        break;
        case UpgradeScreen.Antenna:
          tabName = Language.Get("ANTENNA");
          newList.AddRange(antennaUpgrades);
        break;
        case UpgradeScreen.Hats:
          tabName = Language.Get("HATS");
          newList.AddRange(hatUpgrades);
        break;
        case UpgradeScreen.Colour:
          tabName = Language.Get("COLOUR");
          // Colour has no parts, so its grid is empty and no cursor move fits anything.
          newList.Clear();
        break;
        case UpgradeScreen.Slipstream:
          tabName = Language.Get("SLIPSTREAM");
          newList.AddRange(slipstreamUpgrades);
        break;
      }

      uiElements.titleText.text = tabName;
      numUpgrades = newList.Count;
      // Image index i maps to row i/5 and column i%5; index 7, for example, lands in middle[2].
      // allRefs and the row arrays need a slot for every image that receives a part. Cells past
      // the list keep whatever part they last held, and numUpgrades keeps the cursor off them.
      for (int i = 0; i < upgradeImages.Length; i++) {
        if(i < newList.Count){
          allRefs[i].upgrade = newList[i];
          if(i <= 4){
            top[i].upgrade = newList[i];
          } else if(i <= 9){
            middle[i-5].upgrade = newList[i];
          } else{
            bottom[i-10].upgrade = newList[i];
          }
          // Every item retargets the bars here, but the cursor set below retargets them again to
          // the fitted item.
          UpdateSliders(newList[i]);
          upgradeImages[i].gameObject.SetActive(true);
          upgradeImages[i].texture = 
            Resources.Load<Texture>("UpgradeThumbs/" + allRefs[i].upgrade.thumbnail);
        }
        else {
          upgradeImages[i].gameObject.SetActive(false);
        }
      }
      // Stored before the cursor moves, because SpawnPrefab reads upgradeScreen to build the
      // resource path and pick the save slot.
      upgradeScreen_ = value;
      // The cursor starts on the fitted part, so opening a tab keeps the pick it saves again.
      int fitted = Mathf.Max(0, newList.FindIndex(u => u.id == SaveManager.gameSave.GetSelectedUpgrade(Main.ccLevel, Main.gCarList[selectedCar].mCarID, Main.playerEditingCar)[(int)value]));
      thisRow = (Row)(fitted / 5);
      thisColumn = fitted % 5;
    }
  }

  private void Start() {
  }

  /// <summary>
  /// Always restarts at the first human player. The screen mode decides whether car browsing is
  /// allowed or whether each player's already chosen car is used.
  /// </summary>
  private void OnEnable() {
    Main.playerEditingCar = 0;
    selectedCar_ = 0;

    if (Main.mGlobal.uiMainMenu.GetCurrentScreen() == Main.eScreens.GarageScreen) {
      foreach (var item in uiElements.carNavBtns) {
        item.SetActive(true);
      }
      uiElements.doneBtn.SetActive(false);

      SaveManager.CCSave ccLevelSave = null;
      // Only cc levels 50, 100 and 150 give a save, so any other level leaves ccLevelSave null and
      // HasCar then fails.
      switch(Main.ccLevel){
        case 50: ccLevelSave = SaveManager.gameSave.cc50; break;
        case 100: ccLevelSave = SaveManager.gameSave.cc100; break;
        case 150: ccLevelSave = SaveManager.gameSave.cc150; break;
      }

      // Starts on the first listed car owned at this cc level, or stays on car 0 if none is owned.
      for (int i = 0; i < Main.gCarList.Count; i++) {
        if(ccLevelSave.HasCar(Main.gCarList[i].mCarID)){
          selectedCar_ = i;
          break;
        }
      }
    } else{
      foreach (var item in uiElements.carNavBtns) {
        item.SetActive(false);
      }
      // With more than one human the button reads NEXT so each player gets a turn. DoneBtn does
      // the advancing.
      if(Main.currentHumanPlayerCount > 1){
        uiElements.doneBtnText.text = Language.Get("NEXT");
        uiElements.doneBtn.SetActive(true);
      }else{
        uiElements.doneBtnText.text = Language.Get("DONE");
        uiElements.doneBtn.SetActive(true);
      }
      // This loop has no upper bound, so player 0's selected car id must appear in gCarList.
      while (Main.gCarList[selectedCar_].mCarID != Main.gPlayerInfo[Main.playerEditingCar].selectedCar) {
        selectedCar_++;
      }
    }

    Init(selectedCar_);
  }

  private void OnDisable() {
  }

  /// <summary>
  /// Runs keyboard cursor moves, eases the stat bars and spins the preview every frame.
  /// </summary>
  void Update() {
    if (Input.GetKeyDown(KeyCode.RightArrow)) {
      GoRight();
    }
    if (Input.GetKeyDown(KeyCode.LeftArrow)) {
      GoLeft();
    }
    if (Input.GetKeyDown(KeyCode.UpArrow)) {
      GoUp();
    }
    if (Input.GetKeyDown(KeyCode.DownArrow)) {
      GoDown();
    }
    UpdateSlidersLoop();

    if (previewGo != null) {
      // The angle is read back from the transform each frame. previewRot therefore holds the
      // current angle, and the selectedCar setter gives the next car that same angle.
      previewRot = previewGo.transform.localEulerAngles;
      previewRot.y += Time.deltaTime * carRotSpeed;
      previewGo.transform.localEulerAngles = previewRot;
    }
  }

  /// <summary>
  /// In the garage it returns to the main menu. Otherwise it advances players until the last one;
  /// with two humans, player 0 goes to NextPlayer and player 1 opens the events screen.
  /// </summary>
  public void DoneBtn() {
    UIMainMenu _mainMenu = Main.mGlobal.uiMainMenu;
    if (_mainMenu.GetCurrentScreen() == Main.eScreens.GarageScreen) {
      _mainMenu.SetCurrentScreen("MainMenuScreen");
    } else {
      if (Main.playerEditingCar < Main.currentHumanPlayerCount - 1) {
        NextPlayer();
      } else {
        _mainMenu.SetCurrentScreen("EventsScreen");
      }
    }
  }

  /// <summary>
  /// Outside the garage it steps back one screen rather than jumping to the main menu.
  /// </summary>
  public void BackBtn() {
    UIMainMenu _mainMenu = Main.mGlobal.uiMainMenu;
    if (_mainMenu.GetCurrentScreen() == Main.eScreens.GarageScreen) {
      _mainMenu.SetCurrentScreen("MainMenuScreen");
    } else{
      _mainMenu.GoBackAScreen();
    }
  }

  /// <summary>
  /// Moves to the next human, finds that player's chosen car and rebuilds the screen through Init.
  /// The car search is unbounded like the one in OnEnable.
  /// </summary>
  void NextPlayer() {
    Main.playerEditingCar += 1;
    if(Main.playerEditingCar >= Main.currentHumanPlayerCount){
      uiElements.doneBtn.SetActive(true);
    }else{
      selectedCar_ = 0;
      while (Main.gCarList[selectedCar_].mCarID != Main.gPlayerInfo[Main.playerEditingCar].selectedCar) {
        selectedCar_++;
      }
      Init(selectedCar_);
    }
  }

  //=========================================================================

  mbCarUpgrade previewGo;
  /// <summary>
  /// Starts at 220 degrees of yaw and is shared by Update and the selectedCar setter.
  /// </summary>
  Vector3 previewRot = new Vector3(0,220,0);
  
  /// <summary>
  /// These four reference values feed every bar's _Base and _Minus targets. Init also snaps the
  /// _Base bars to them at once.
  /// </summary>
  float baseAcceleration = 4f;
  float baseBrakeForce = 7f;
  float baseSlipstream = 0.5f;
  float baseWeight = 1f;

  int selectedCar_;
  /// <summary>
  /// Setting the car replaces the preview and rebuilds everything that depends on the car.
  /// </summary>
  int selectedCar {
    get{ return selectedCar_; }
    set{
      // The old preview is destroyed first so only one car sits under carPos.
      if(previewGo != null){ Destroy(previewGo.gameObject); }
      previewGo = Instantiate(Resources.Load<GameObject>("NewCars/" + Main.gCarList[value].mCarID)).GetComponent<mbCarUpgrade>();
      previewGo.GetComponent<mbRacer>().enabled = false; // a preview, not a racer in the race
      previewGo.transform.SetParent(carPos);
      previewGo.transform.localEulerAngles = previewRot;
      previewGo.transform.localPosition = Vector3.zero;
      uiElements.carName.text = Main.gCarList[value].mPrettyName;
      // Stored before SetupUpgrades, because that method filters parts by selectedCar.
      selectedCar_ = value;

      // Rebuilds the part lists and cells for the new car, then reopens the current tab by name.
      // That reopening moves the cursor and fits and saves that tab's saved part before the
      // SetUpgrades call below.
      SetupUpgrades();
      UpdateUpgrades();
      SetScreen(upgradeScreen.ToString());
      previewGo.SetID(Main.gCarList[value].mCarID);
      if (chassisUpgrades.Count > 0 && engineUpgrades.Count > 0) {
        if(wheelUpgrades.Count > 0){
          previewGo.SetUpgrades(chassisUpgrades[0].id, 
                                engineUpgrades[0].id,
                                wheelUpgrades[0].id, null, null, null, null, null, null, null, null);
        } else{
          previewGo.SetUpgrades(chassisUpgrades[0].id, 
                                engineUpgrades[0].id, null, null, null, null, null, null, null, null, null);
        }

      }
      // The lock image shows when this car is not owned at the current cc level.
      uiElements.lockImg.SetActive(!SaveManager.gameSave.HasCar(Main.ccLevel, Main.gCarList[value].mCarID));
    }
  }

  /// <summary>
  /// Order matters: the cells must exist before upgradeScreen is set, because the setter writes
  /// into allRefs and the row arrays. FindDefaults runs last so the preview shows every saved part
  /// for this car and player.
  /// </summary>
  private void Init(int startingCar) {
    sliders.accelerationSlider_Base.value = baseAcceleration;
    sliders.brakeSlider_Base.value = baseBrakeForce;
    sliders.slipstreamSlider_Base.value = baseSlipstream;
    sliders.weightSlider_Base.value = baseWeight;

    SetupUpgrades();
    UpdateUpgrades();
    upgradeScreen = UpgradeScreen.Chassis;

    selectedCar = startingCar;
    FindDefaults();
  }

  /// <summary>
  /// Enum.Parse is case-sensitive and throws on a name that is not an UpgradeScreen member.
  /// </summary>
  public void SetScreen(string input) {
    upgradeScreen = (UpgradeScreen)Enum.Parse(typeof(UpgradeScreen), input);
  }

  /// <summary>
  /// Works only in garage mode and stops at the last car without wrapping.
  /// </summary>
  public void NextCar() {
    if(Main.mGlobal.uiMainMenu.GetCurrentScreen() != Main.eScreens.GarageScreen){ return; }
    if (selectedCar < Main.gCarList.Count - 1) {
      selectedCar++;
    }
  }

  /// <summary>
  /// Works only in garage mode and stops at car 0.
  /// </summary>
  public void PrevCar() {
    if(Main.mGlobal.uiMainMenu.GetCurrentScreen() != Main.eScreens.GarageScreen){ return; }
    if (selectedCar > 0) {
      selectedCar--;
    }
  }

  /// <summary>
  /// Chassis and Slipstream have no case, so this does nothing there. Slipstream is reachable only
  /// through SetScreen. A tab hidden for having no parts can still be opened this way and shows an
  /// empty grid.
  /// </summary>
  public void LeftScreen() {
    switch (upgradeScreen) {
      case UpgradeScreen.Engines: upgradeScreen = UpgradeScreen.Chassis; break;
      case UpgradeScreen.Wheels: upgradeScreen = UpgradeScreen.Engines; break;
      case UpgradeScreen.Gearbox: upgradeScreen = UpgradeScreen.Wheels; break;
      case UpgradeScreen.OffensiveWeapons: upgradeScreen = UpgradeScreen.Gearbox; break;
      case UpgradeScreen.DefensiveWeapons: upgradeScreen = UpgradeScreen.OffensiveWeapons; break;
      case UpgradeScreen.Decals: upgradeScreen = UpgradeScreen.DefensiveWeapons; break;
      case UpgradeScreen.Antenna: upgradeScreen = UpgradeScreen.Decals; break;
      case UpgradeScreen.Hats: upgradeScreen = UpgradeScreen.Antenna; break;
      case UpgradeScreen.Colour: upgradeScreen = UpgradeScreen.Hats; break;
    }
  }

  /// <summary>
  /// Colour and Slipstream have no case, so stepping right stops at Colour.
  /// </summary>
  public void RightScreen() {
    switch (upgradeScreen) {
      case UpgradeScreen.Chassis: upgradeScreen = UpgradeScreen.Engines; break;
      case UpgradeScreen.Engines: upgradeScreen = UpgradeScreen.Wheels; break;
      case UpgradeScreen.Wheels: upgradeScreen = UpgradeScreen.Gearbox; break;
      case UpgradeScreen.Gearbox: upgradeScreen = UpgradeScreen.OffensiveWeapons; break;
      case UpgradeScreen.OffensiveWeapons: upgradeScreen = UpgradeScreen.DefensiveWeapons; break;
      case UpgradeScreen.DefensiveWeapons: upgradeScreen = UpgradeScreen.Decals; break;
      case UpgradeScreen.Decals: upgradeScreen = UpgradeScreen.Antenna; break;
      case UpgradeScreen.Antenna: upgradeScreen = UpgradeScreen.Hats; break;
      case UpgradeScreen.Hats: upgradeScreen = UpgradeScreen.Colour; break;
    }
  }



  /// <summary>
  /// Column 0 minus 1 is -1, which the thisColumn setter rejects, so the cursor stays put.
  /// </summary>
  private void GoLeft() {
    thisColumn--;
  }
  private void GoRight() {
    // Grid index of the cell to the right. For row Middle at column 1 it is 7, which needs at
    // least 8 parts. At column 4 the setter rejects column 5, so the cursor never wraps to the
    // next row.
    int index = (int)thisRow*5 + thisColumn + 1;
    if(index < numUpgrades){
      thisColumn++;
    } 
  }
  private void GoUp() {
    switch(thisRow){
      case Row.Middle: thisRow = Row.Top; break;
      case Row.Bottom: thisRow = Row.Middle; break;
    }
    // Reassigning the column runs the setter again, so the new row's cell refreshes the label,
    // bars and preview.
    thisColumn = thisColumn_;
  }
  private void GoDown() {
    switch(thisRow){
      case Row.Top: 
        // Moving down needs cell 5+column to be filled. At column 2 that is cell 7, so it needs at
        // least 8 parts; from Middle the same check uses cell 10+column.
        if(numUpgrades >= 6 + thisColumn){
          thisRow = Row.Middle;
        } break;
      case Row.Middle:
        if(numUpgrades >= 11 + thisColumn){
          thisRow = Row.Bottom; 
        } break;
    }
    thisColumn = thisColumn_;
  }

  private void SetSelectedImage(ItemSpace thisItem) {
    if(thisItem.upgrade == null){ return; }
    // int.Parse throws unless the cell's name is a plain integer.
    int index = int.Parse(thisItem.transform.name);
    Vector3 aLocation = thisItem.transform.position;
    // Places the name label 100 units below the cell.
    aLocation.y -= 100;
    uiElements.infoText.position = aLocation;
    uiElements.infoText.GetChild(0).GetComponent<Text>().text = thisItem.upgrade.prettyName;
  }
  /// <summary>
  /// Maps a cell's numeric name to row and column, setting the row first so the column setter reads
  /// the right array. For example, name "12" gives Bottom, column 2 and allRefs[12].
  /// </summary>
  public void SetSelectedImage(Transform t) {
    int index = int.Parse(t.name);
    if(index <= 4){
      thisRow = Row.Top;
    }else if(index <= 9){
      thisRow = Row.Middle;
    }else{
      thisRow = Row.Bottom;
    }

    if(index <= 4){
      thisColumn = index;
      thisRow = Row.Top;
    }else if(index <= 9){
      thisColumn = index-5;
      thisRow = Row.Middle;
    }else{
      thisColumn = index-10;
      thisRow = Row.Bottom;
    }
    ItemSpace thisItem = allRefs[index];
    SetSelectedImage(thisItem);
  }

  /// <summary>
  /// Each bar moves a fraction of its gap every frame while it differs from its target, so the
  /// easing depends on frame time.
  /// </summary>
  void UpdateSlidersLoop() {
    //Current Upgrades
    if(sliders.accelerationSlider.value != sliders.accelerationTarget){
      sliders.accelerationSlider.value = Mathf.Lerp(sliders.accelerationSlider.value, sliders.accelerationTarget, sliderSpeed * Time.deltaTime);
    }
    if(sliders.accelerationSlider_Base.value != sliders.accelerationTarget_Base){
      sliders.accelerationSlider_Base.value = Mathf.Lerp(sliders.accelerationSlider_Base.value, sliders.accelerationTarget_Base, sliderSpeed * Time.deltaTime);
    }
    if (sliders.accelerationSlider_Minus.value != sliders.accelerationTarget_Minus) {
      sliders.accelerationSlider_Minus.value = Mathf.Lerp(sliders.accelerationSlider_Minus.value, sliders.accelerationTarget_Minus, sliderSpeed * Time.deltaTime);
    }
    if(sliders.brakeSlider.value != sliders.brakeTarget){
      sliders.brakeSlider.value = Mathf.Lerp(sliders.brakeSlider.value, sliders.brakeTarget, sliderSpeed * Time.deltaTime);
    }
    if (sliders.brakeSlider_Base.value != sliders.brakeTarget_Base) {
      sliders.brakeSlider_Base.value = Mathf.Lerp(sliders.brakeSlider_Base.value, sliders.brakeTarget_Base, sliderSpeed * Time.deltaTime);
    }
    if (sliders.brakeSlider_Minus.value != sliders.brakeTarget_Minus) {
      sliders.brakeSlider_Minus.value = Mathf.Lerp(sliders.brakeSlider_Minus.value, sliders.brakeTarget_Minus, sliderSpeed * Time.deltaTime);
    }
    if(sliders.slipstreamSlider.value != sliders.slipstreamTarget){
      sliders.slipstreamSlider.value = Mathf.Lerp(sliders.slipstreamSlider.value, sliders.slipstreamTarget, sliderSpeed * Time.deltaTime);
    }
    if (sliders.slipstreamSlider_Base.value != sliders.slipstreamTarget_Base) {
      sliders.slipstreamSlider_Base.value = Mathf.Lerp(sliders.slipstreamSlider_Base.value, sliders.slipstreamTarget_Base, sliderSpeed * Time.deltaTime);
    }
    if (sliders.slipstreamSlider_Minus.value != sliders.slipstreamTarget_Minus) {
      sliders.slipstreamSlider_Minus.value = Mathf.Lerp(sliders.slipstreamSlider_Minus.value, sliders.slipstreamTarget_Minus, sliderSpeed * Time.deltaTime);
    }
    //Weight
    if(sliders.weightSlider.value != sliders.weightTarget){
      sliders.weightSlider.value = Mathf.Lerp(sliders.weightSlider.value, sliders.weightTarget, sliderSpeed * Time.deltaTime);
    }
    if (sliders.weightSlider_Base.value != sliders.weightTarget_Base) {
      sliders.weightSlider_Base.value = Mathf.Lerp(sliders.weightSlider_Base.value, sliders.weightTarget_Base, sliderSpeed * Time.deltaTime);
    }
    if (sliders.weightSlider_Minus.value != sliders.weightTarget_Minus) {
      sliders.weightSlider_Minus.value = Mathf.Lerp(sliders.weightSlider_Minus.value, sliders.weightTarget_Minus, sliderSpeed * Time.deltaTime);
    }
  }

  /// <summary>
  /// For acceleration 5 against base 4, the targets become main 5, _Base 4 and _Minus 4. For
  /// acceleration 3, they become main 3, _Base 3 and _Minus 4. A null part leaves the targets and
  /// the description unchanged.
  /// </summary>
  private void UpdateSliders(Upgrade thisUpgrade) {
    if(thisUpgrade == null) {
      return;
    }

    if(thisUpgrade.acceleration < baseAcceleration){
      sliders.accelerationTarget_Base = thisUpgrade.acceleration;
    } else{
      sliders.accelerationTarget_Base = baseAcceleration;
    }
    sliders.accelerationTarget = thisUpgrade.acceleration;
    sliders.accelerationTarget_Minus = baseAcceleration;

    if(thisUpgrade.brakeForce < baseBrakeForce){
      sliders.brakeTarget_Base = thisUpgrade.brakeForce;
    }else{
      sliders.brakeTarget_Base = baseBrakeForce;
    }
    sliders.brakeTarget = thisUpgrade.brakeForce;
    sliders.brakeTarget_Minus = baseBrakeForce;

    if(thisUpgrade.slipstreamModifier < baseSlipstream){
      sliders.slipstreamTarget_Base = thisUpgrade.slipstreamModifier;
    }else{
      sliders.slipstreamTarget_Base = baseSlipstream;
    }
    sliders.slipstreamTarget = thisUpgrade.slipstreamModifier;
    sliders.slipstreamTarget_Minus = baseSlipstream;

    if(thisUpgrade.weight < baseWeight){
      sliders.weightTarget_Base = thisUpgrade.weight;
    } else{
      sliders.weightTarget_Base = baseWeight;
    }
    sliders.weightTarget = thisUpgrade.weight;
    sliders.weightTarget_Minus = baseWeight;

    uiElements.itemDesc.text = thisUpgrade.description;
  }

  /// <summary>
  /// Fits the part on the preview and records it for the current player, car and tab. This happens
  /// only when a preview exists.
  /// </summary>
  void SpawnPrefab(string upgradeID) {
    //Spawn Prefab from List
    if(previewGo != null){
      uiElements.infoText.gameObject.SetActive(true);
      //Upgrades/911GT3/Chassis/Chassis_GTO
      string path = "Upgrades/" + Main.gCarList[selectedCar].mCarID + "/" + upgradeScreen.ToString() + "/" + upgradeID;

      // The save slot is chosen by cc level, and ccLevelSave is null for any level other than 50,
      // 100 or 150.
      SaveManager.CCSave ccLevelSave = null;
      switch (Main.ccLevel) {
        case 50: ccLevelSave = SaveManager.gameSave.cc50; break;
        case 100: ccLevelSave = SaveManager.gameSave.cc100; break;
        case 150: ccLevelSave = SaveManager.gameSave.cc150; break;
      }

      // Offensive, Defensive, Decals, Hats and Colour have no case here, so they leave the preview
      // and save data unchanged. The label is still shown and Save still runs for them.
      switch (upgradeScreen) {
        case UpgradeScreen.Chassis:
          if(chassisUpgrades.Count > 0) {
            previewGo.SetChassis(path);
            ccLevelSave.SetCarUpgrade(Main.playerEditingCar, Main.gCarList[selectedCar].mCarID, upgradeID, "Chassis");
          } else{
            uiElements.infoText.gameObject.SetActive(false);
          }
          break;
        case UpgradeScreen.Engines:
          if(engineUpgrades.Count > 0) {
            previewGo.SetEngine(path);
            ccLevelSave.SetCarUpgrade(Main.playerEditingCar, Main.gCarList[selectedCar].mCarID, upgradeID, "Engines");
          } else{
            uiElements.infoText.gameObject.SetActive(false);
          }
          break;
        case UpgradeScreen.Wheels:
          if(wheelUpgrades.Count > 0) {
            previewGo.SetWheels(path);
            ccLevelSave.SetCarUpgrade(Main.playerEditingCar, Main.gCarList[selectedCar].mCarID, upgradeID, "Wheels");
          }else{
            uiElements.infoText.gameObject.SetActive(false);
          }
          break;
        case UpgradeScreen.Gearbox:
          if(gearboxUpgrades.Count > 0) {
            previewGo.SetGearbox(path);
            ccLevelSave.SetCarUpgrade(Main.playerEditingCar, Main.gCarList[selectedCar].mCarID, upgradeID, "Gearbox");
          } else{
            uiElements.infoText.gameObject.SetActive(false);
          }
          break;
        case UpgradeScreen.Antenna:
          if(antennaUpgrades.Count > 0) {
            previewGo.SetAntenna(path);
            ccLevelSave.SetCarUpgrade(Main.playerEditingCar, Main.gCarList[selectedCar].mCarID, upgradeID, "Antenna");
          } else{
            uiElements.infoText.gameObject.SetActive(false);
          }
          break;
        case UpgradeScreen.Slipstream:
          if(slipstreamUpgrades.Count > 0) {
            previewGo.SetSlipstream(path);
            ccLevelSave.SetCarUpgrade(Main.playerEditingCar, Main.gCarList[selectedCar].mCarID, upgradeID, "Slipstream");
          } else{
            uiElements.infoText.gameObject.SetActive(false);
          }
          break;
      }
      // Writes the save on every cursor landing that reaches here, so browsing parts stores the
      // last one viewed.
      SaveManager.gameSave.Save();
    }

  }

  /// <summary>
  /// The saved array is indexed by UpgradeScreen order and must hold at least 11 entries.
  /// </summary>
  private void FindDefaults() {
    string[] newDefaults = SaveManager.gameSave.GetSelectedUpgrade(Main.ccLevel, Main.gCarList[selectedCar].mCarID, Main.playerEditingCar);
    previewGo.SetID(Main.gCarList[selectedCar].mCarID);
    previewGo.SetUpgrades(newDefaults[0],
                          newDefaults[1],
                          newDefaults[2],
                          newDefaults[3],
                          newDefaults[4],
                          newDefaults[5],
                          newDefaults[6],
                          newDefaults[7],
                          newDefaults[8],
                          newDefaults[9],
                          newDefaults[10]
                        );
  }

  /// <summary>
  /// Rebuilds every per-type list for the selected car and shows only the tabs that have parts.
  /// Colour's tab is always hidden.
  /// </summary>
  private void SetupUpgrades() {
    chassisUpgrades.Clear();
    engineUpgrades.Clear();
    wheelUpgrades.Clear();
    gearboxUpgrades.Clear();
    offensiveUpgrades.Clear();
    defensiveUpgrades.Clear();
    decalUpgrades.Clear();
    antennaUpgrades.Clear();
    hatUpgrades.Clear();
    slipstreamUpgrades.Clear();

    // Loads and parses the whole catalog on every call.
    UpgradeList allUpgrades = JsonUtility.FromJson<UpgradeList>(Resources.Load<TextAsset>("Upgrades/UpgradeList").ToString());
    foreach (Upgrade u in allUpgrades.upgrades) {
      // A part is listed only if it is owned at this cc level and names the current car.
      if (SaveManager.gameSave.HasUpgrade(Main.ccLevel, u.id) && u.cars.Contains(Main.gCarList[selectedCar].mCarID)) { //Could be faster
        if (u.upgradeType == UpgradeScreen.Chassis) { chassisUpgrades.Add(u); }
        if (u.upgradeType == UpgradeScreen.Engines) { engineUpgrades.Add(u); }
        if (u.upgradeType == UpgradeScreen.Wheels) { wheelUpgrades.Add(u); }
        if (u.upgradeType == UpgradeScreen.Gearbox) { gearboxUpgrades.Add(u); }
        if (u.upgradeType == UpgradeScreen.OffensiveWeapons) { offensiveUpgrades.Add(u); }
        if (u.upgradeType == UpgradeScreen.DefensiveWeapons) { defensiveUpgrades.Add(u); }
        if (u.upgradeType == UpgradeScreen.Decals) { decalUpgrades.Add(u); }
        if (u.upgradeType == UpgradeScreen.Antenna) { antennaUpgrades.Add(u); }
        if (u.upgradeType == UpgradeScreen.Hats) { hatUpgrades.Add(u); }
        if (u.upgradeType == UpgradeScreen.Slipstream) { slipstreamUpgrades.Add(u); }
      }

      //Ensure car has basic upgrades if they were manually installed on the car.
      foreach (var thisUpgrade in Main.gCarList[selectedCar].baseUpgrades) {
        if(u.id == thisUpgrade){
          if(u.upgradeType == UpgradeScreen.Chassis && chassisUpgrades.Count == 0) {
            chassisUpgrades.Add(u);
          } else if(u.upgradeType == UpgradeScreen.Engines && engineUpgrades.Count == 0) {
            engineUpgrades.Add(u);
          }else if(u.upgradeType == UpgradeScreen.Wheels && wheelUpgrades.Count == 0) {
            wheelUpgrades.Add(u);
          }else if(u.upgradeType == UpgradeScreen.Gearbox && gearboxUpgrades.Count == 0) {
            gearboxUpgrades.Add(u);
          }else if(u.upgradeType == UpgradeScreen.OffensiveWeapons && offensiveUpgrades.Count == 0) {
            offensiveUpgrades.Add(u);
          }else if(u.upgradeType == UpgradeScreen.DefensiveWeapons && defensiveUpgrades.Count == 0) {
            defensiveUpgrades.Add(u);
          }else if(u.upgradeType == UpgradeScreen.Decals && decalUpgrades.Count == 0) {
            decalUpgrades.Add(u);
          }else if(u.upgradeType == UpgradeScreen.Antenna && antennaUpgrades.Count == 0) {
            antennaUpgrades.Add(u);
          }else if(u.upgradeType == UpgradeScreen.Hats && hatUpgrades.Count == 0) {
            hatUpgrades.Add(u);
          }else if(u.upgradeType == UpgradeScreen.Slipstream && slipstreamUpgrades.Count == 0) {
            slipstreamUpgrades.Add(u);
          }
        }
      }
    }
    uiElements.GetTab("Chassis").SetActive(chassisUpgrades.Count > 0);
    uiElements.GetTab("Engines").SetActive(engineUpgrades.Count > 0);
    uiElements.GetTab("Wheels").SetActive(wheelUpgrades.Count > 0);
    uiElements.GetTab("Gearbox").SetActive(gearboxUpgrades.Count > 0);
    uiElements.GetTab("OffensiveWeapons").SetActive(offensiveUpgrades.Count > 0);
    uiElements.GetTab("DefensiveWeapons").SetActive(defensiveUpgrades.Count > 0);
    uiElements.GetTab("Decals").SetActive(decalUpgrades.Count > 0);
    uiElements.GetTab("Antenna").SetActive(antennaUpgrades.Count > 0);
    uiElements.GetTab("Hats").SetActive(hatUpgrades.Count > 0);
    uiElements.GetTab("Colour").SetActive(false);
    uiElements.GetTab("Slipstream").SetActive(slipstreamUpgrades.Count > 0);
  }

  /// <summary>
  /// Creates fresh cells from the content children, which clears every part assignment until the
  /// tab setter refills them. Child indexes 0 to 14 fill the three rows, so the content must have
  /// no more than 15 children.
  /// </summary>
  private void UpdateUpgrades() {
    //Fill List
    allRefs.Clear();
    top = new ItemSpace[5];
    middle = new ItemSpace[5];
    bottom = new ItemSpace[5];
    for (int i = 0; i < uiElements.content.childCount; i++) {
      ItemSpace newSpace = new ItemSpace();
      newSpace.transform = uiElements.content.GetChild(i);
      newSpace.arrayPos = i;
      allRefs.Add(newSpace);

      if(i <= 4){
        top[i] = new ItemSpace();
        top[i].transform = uiElements.content.GetChild(i);
      } else if(i <= 9){
        middle[i-5] = new ItemSpace();
        middle[i-5].transform = uiElements.content.GetChild(i);
      } else{
        bottom[i-10] = new ItemSpace();
        bottom[i-10].transform = uiElements.content.GetChild(i);
      }
    }
  }
}
