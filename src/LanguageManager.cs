/*
 * Fills the labels of the menu and race-flow screens with localized strings, and lets the player
 * switch the game language from a dropdown. Unity calls Start once. It builds a table from
 * language codes to display names, asks Language for the available codes, lists in the dropdown
 * each code that has a display name, selects the current language and then calls Setup. Setup
 * looks up one fixed key per wired label through Language.Get and writes the result into that
 * label's text. ChangeLanguage switches the active language by code and calls Setup again to
 * rewrite the labels. The langs array that Start fills is shared with ChangeLanguage, so Start
 * must run before any call to ChangeLanguage.
 */
using UnityEngine;
using System.Collections.Generic;


// Script for changing language of main menus.
public class LanguageManager : MonoBehaviour {

    #region Start Screen Text
    /// <summary>
    /// Start fills this dropdown with one display name per language code that has an entry in
    /// prettyNameLangs, then sets its selected position to the current language.
    /// </summary>
    public UnityEngine.UI.Dropdown languageDrop;
    /// <summary>
    /// Setup writes the single-label fields of this class without any null check, so every one it
    /// touches must be assigned in the Inspector. If one is unassigned, the write throws, and the
    /// labels after it in Setup keep their previous text.
    /// </summary>
    public UnityEngine.UI.Text StartButtonText;
    public UnityEngine.UI.Text StartToSelectText;
    public UnityEngine.UI.Text RaceButtonText;
    public UnityEngine.UI.Text OptionsButtonText;
    public UnityEngine.UI.Text ExitButtonText;
    #endregion

    #region Main Screen Text
    /// <summary>
    /// MainToSelectText is filled from the TO_SELECT key, the same key used for StartToSelectText,
    /// so after each Setup both show the same string.
    /// </summary>
    public UnityEngine.UI.Text MainToSelectText;
    public UnityEngine.UI.Text MainDemoText;
    public UnityEngine.UI.Text MainBuyDemoText;
    #endregion

    #region Event Screen Text
    /// <summary>
    /// RUCongratsText is filled from the EVENT_INFO key in Setup, and EventScreenTitleText from
    /// CHOOSE_EVENT.
    /// </summary>
    public UnityEngine.UI.Text EventScreenBackButtonText;
    public UnityEngine.UI.Text EventScreenTitleText;
    public UnityEngine.UI.Text RUCongratsText;
    #endregion

    #region Pre Preview Screen Text
    public UnityEngine.UI.Text PreviewStartButtonText;
    public UnityEngine.UI.Text PreviewBackButtonText;
    public UnityEngine.UI.Text PreviewInfoText;

    /// <summary>
    /// Setup gives the four player slots identical text. Each P1 to P4 row of a kind is filled from
    /// the same key: TO_JOIN, Y_OR_SPACE or READY.
    /// </summary>
    public UnityEngine.UI.Text P1PressInstructionText;
    public UnityEngine.UI.Text P2PressInstructionText;
    public UnityEngine.UI.Text P3PressInstructionText;
    public UnityEngine.UI.Text P4PressInstructionText;

    public UnityEngine.UI.Text P1InstructionText;
    public UnityEngine.UI.Text P2InstructionText;
    public UnityEngine.UI.Text P3InstructionText;
    public UnityEngine.UI.Text P4InstructionText;

    public UnityEngine.UI.Text P1ReadyText;
    public UnityEngine.UI.Text P2ReadyText;
    public UnityEngine.UI.Text P3ReadyText;
    public UnityEngine.UI.Text P4ReadyText;

    /// <summary>
    /// Filled from the READY_WARNING key.
    /// </summary>
    public UnityEngine.UI.Text WarningText;
    #endregion

    #region Options Screen Text
    /// <summary>
    /// The options-screen labels are arrays so that one key can fill several copies of the same
    /// label. Setup skips null elements, so empty slots left in the Inspector are allowed, and an
    /// array of length zero writes nothing.
    /// </summary>
    public UnityEngine.UI.Text[] GraphicsTitleText;
    public UnityEngine.UI.Text[] AudioTitleText;
    public UnityEngine.UI.Text[] ControlsTitleText;
    public UnityEngine.UI.Text[] QualityTitleText;
    public UnityEngine.UI.Text[] LanguageTitleText;
    public UnityEngine.UI.Text[] ResolutionTitleText;
    public UnityEngine.UI.Text[] FullScreenTitleText;
    /// <summary>
    /// MasterVolumeButtonText, MusicVolumeButtonText and SoundFXVolButtonText are filled from
    /// MASTER_VOL, MUSIC_VOL and SNDFX_VOL respectively.
    /// </summary>
    public UnityEngine.UI.Text[] MasterVolumeButtonText;
    public UnityEngine.UI.Text[] MusicVolumeButtonText;
    public UnityEngine.UI.Text[] SoundFXVolButtonText;
    public UnityEngine.UI.Text[] ApplyButtonText;
    /// <summary>
    /// BackOneButtonText elements get the BACK string, the same text as every single back-button
    /// label in this class.
    /// </summary>
    public UnityEngine.UI.Text[] BackOneButtonText;
    public UnityEngine.UI.Text[] AccelTitleText;
    public UnityEngine.UI.Text[] SteerTitleText;
    /// <summary>
    /// By the code in Setup, RightScreenText elements get the AUDIO string and LeftScreenText
    /// elements get the GRAPHICS string, the same text as AudioTitleText and GraphicsTitleText.
    /// </summary>
    public UnityEngine.UI.Text[] RightScreenText;
    public UnityEngine.UI.Text[] LeftScreenText;
    public UnityEngine.UI.Text[] LanguageDropTitleText;
    /// <summary>
    /// Each key* array has a pad* counterpart that is filled from the same key, for example both
    /// keyHandbrakeText and padHandbrakeText get HANDBRAKE.
    /// </summary>
    public UnityEngine.UI.Text[] KeyReverseText;
    public UnityEngine.UI.Text[] keyHandbrakeText;
    public UnityEngine.UI.Text[] keyFireWepText;
    public UnityEngine.UI.Text[] keyUseDefText;
    public UnityEngine.UI.Text[] keyPauseText;
    public UnityEngine.UI.Text[] keyRealignVRText;
    public UnityEngine.UI.Text[] keyChangeViewText;
    public UnityEngine.UI.Text[] padReverseText;
    public UnityEngine.UI.Text[] padHandbrakeText;
    public UnityEngine.UI.Text[] padFireWepText;
    public UnityEngine.UI.Text[] padUseDefText;
    public UnityEngine.UI.Text[] padPauseText;
    public UnityEngine.UI.Text[] padRealignVRText;
    public UnityEngine.UI.Text[] padChangeViewText;
    /// <summary>
    /// Filled from the SHOW_RACER_NAMES key, with the same null-skipping loop as the other option
    /// arrays.
    /// </summary>
    public UnityEngine.UI.Text[] showRacerNames;
    #endregion

    #region Garage Screen Text
    /// <summary>
    /// Garage labels are filled from CAR_NAME, COLOUR, ENGINE and WHEELS. COLOUR and WHEELS also
    /// fill the garage tab labels further down.
    /// </summary>
    public UnityEngine.UI.Text garageCarNameText;
    public UnityEngine.UI.Text garageColourText;
    public UnityEngine.UI.Text garageEngineText;
    public UnityEngine.UI.Text garageWheelsText;

    public UnityEngine.UI.Text AccelText1;
    public UnityEngine.UI.Text AccelText2;
    public UnityEngine.UI.Text ChangeViewText;
    public UnityEngine.UI.Text LookBackText;
    public UnityEngine.UI.Text SteerText;
    public UnityEngine.UI.Text ReplayControls;
    public UnityEngine.UI.Text SlideText;
    public UnityEngine.UI.Text Rockets;

    /// <summary>
    /// Setup fills garageApplyButtonText from the RACE key rather than an APPLY key, so it reads
    /// the same as RaceButtonText.
    /// </summary>
    public UnityEngine.UI.Text garageApplyButtonText;
    public UnityEngine.UI.Text garageBackButtonText;
    #endregion

    #region Replay Screen Text
    /// <summary>
    /// The confirmation title and its two buttons are filled from ARE_YOU_SURE, YES and NO.
    /// </summary>
    public UnityEngine.UI.Text AreYouSureTitleText;
    public UnityEngine.UI.Text YesButtonText;
    public UnityEngine.UI.Text NoButtonText;
    #endregion

    #region End Screen Text
    /// <summary>
    /// ReplayInstructionsText and ChampReplayInstructionsText below are both filled from
    /// REPLAY_SCREEN_TEXT.
    /// </summary>
    public UnityEngine.UI.Text InstantReplayTitleText;
    public UnityEngine.UI.Text StandingsTitleText;
    public UnityEngine.UI.Text ReplayInstructionsText;

    /// <summary>
    /// CupStatndingsButtonText and CupStandingsTitleText both receive the CUP_STANDINGS string.
    /// </summary>
    public UnityEngine.UI.Text CupStatndingsButtonText;
    public UnityEngine.UI.Text CupStandingsTitleText;
    public UnityEngine.UI.Text ChampReplayInstructionsText;
    public UnityEngine.UI.Text NextRaceButtonText;

    /// <summary>
    /// CongratsTitleText shares the CONGRATS key with RaceUnlockCongratsText. YouHaveTitleText is
    /// filled from UNLOCKED.
    /// </summary>
    public UnityEngine.UI.Text CongratsTitleText;
    public UnityEngine.UI.Text YouHaveTitleText;
    #endregion

    #region Vehicle Upgrade Screens
    public UnityEngine.UI.Text UpgradeTitleText;
    public UnityEngine.UI.Text UpgradeOKButtonText;
    #endregion

    #region Escape Screen Text
    /// <summary>
    /// Pause-screen labels are filled from PAUSED, BACK and QUIT.
    /// </summary>
    public UnityEngine.UI.Text EscPausedTitleText;
    public UnityEngine.UI.Text EscBackButtonText;
    public UnityEngine.UI.Text EscQuitButtonText;
    #endregion

    #region Race Unlock Screen Text
    /// <summary>
    /// Filled from CONGRATS and CONTINUE.
    /// </summary>
    public UnityEngine.UI.Text RaceUnlockCongratsText;
    public UnityEngine.UI.Text RaceUnlockContinueText;
    #endregion

    //Buy Game Text and Banners
    #region Buy Game Section
    public UnityEngine.UI.Text buyBannerDescText;
    /// <summary>
    /// buyOpenStoreText gets BUY_NOW and buyCancelStoreText gets LATER. buyBannerDescText is
    /// assembled in Setup from five keys joined with line breaks and bullet markers.
    /// </summary>
    public UnityEngine.UI.Text buyOpenStoreText;
    public UnityEngine.UI.Text buyCancelStoreText;
    #endregion

    //Demo Watermark Text
    #region Demo Section Text
    public UnityEngine.UI.Text demoLabelText;
    #endregion

    #region Garage Screen Tab Text
    /// <summary>
    /// Setup fills each tab label from its own key. The wheels and colour tabs reuse the WHEELS and
    /// COLOUR strings that also fill garageWheelsText and garageColourText.
    /// </summary>
    public UnityEngine.UI.Text garageTabChassisText;
    public UnityEngine.UI.Text garageTabEnginesText;
    public UnityEngine.UI.Text garageTabWheelsText;
    public UnityEngine.UI.Text garageTabGearboxText;
    public UnityEngine.UI.Text garageTabOffenceText;
    public UnityEngine.UI.Text garageTabDefenceText;
    public UnityEngine.UI.Text garageTabDecalsText;
    public UnityEngine.UI.Text garageTabAntennaText;
    public UnityEngine.UI.Text garageTabHatsText;
    public UnityEngine.UI.Text garageTabColourText;
    public UnityEngine.UI.Text garageTabSlipstreamText;
    #endregion

    #region Garage Bar Text
    /// <summary>
    /// garageAccelBarText reuses ACCELERATION, the key of the AccelTitleText array.
    /// garageSplistreamBarText reuses SLIPSTREAM, the key of the slipstream tab.
    /// </summary>
    public UnityEngine.UI.Text garageAccelBarText;
    public UnityEngine.UI.Text garageBrakeBarText;
    public UnityEngine.UI.Text garageSplistreamBarText;
    public UnityEngine.UI.Text garageWeightBarText;
    #endregion

    /// <summary>
    /// These two are the last labels Setup writes, from BACK and DONE.
    /// </summary>
    public UnityEngine.UI.Text garageBackButtText;
    public UnityEngine.UI.Text garageDoneButtText;


    // For language switching
    string[] langs;
    int platformNum;
    /// <summary>
    /// Holds the display names in the order their codes appear in langs, leaving out codes with no
    /// entry in prettyNameLangs. Only Start fills it, and it hands the whole list to the dropdown
    /// in one AddOptions call.
    /// </summary>
    List<string> langList = new List<string>();
    /// <summary>
    /// Maps code strings to the text shown in the dropdown. The codes are uppercase, with an
    /// underscore before a region suffix, such as EN_GB. Lookups use the dictionary's default
    /// comparer, which is ordinal and case-sensitive, so a key must match a string from
    /// Language.GetLanguages exactly, or that language never appears in the dropdown.
    /// </summary>
    Dictionary<string, string> prettyNameLangs = new Dictionary<string, string>();

    // Use this for initialization
    void Start () {
        // Display names for all Unity languages
        prettyNameLangs.Add("N", "NULL");
        // Dictionary.Add throws ArgumentException on a repeated key, so each code in this list may
        // appear only once. Otherwise Start stops before the dropdown is built. Names follow the
        // pattern of native name plus English name or region in parentheses, for example DE_AT is
        // shown as Deutsch (Austria).
        prettyNameLangs.Add("AA", "Qafaraf (Afar)");
        prettyNameLangs.Add("AB", "Аҧсны (Abkhazian)");
        prettyNameLangs.Add("AF", "Afrikaans");
        prettyNameLangs.Add("AM", "Amarəñña (Amharic)");
        prettyNameLangs.Add("AR", "اللغة العربية\t(Arabic)");
        prettyNameLangs.Add("AR_SA", "اللغة العربية (Saudi Arabia)");
        prettyNameLangs.Add("AR_EG", "اللغة العربية (Egypt)");
        prettyNameLangs.Add("AR_DZ", "اللغة العربية (Algeria)");
        prettyNameLangs.Add("AR_YE", "اللغة العربية (Yemen)");
        prettyNameLangs.Add("AR_JO", "اللغة العربية (Jordan)");
        prettyNameLangs.Add("AR_KW", "اللغة العربية (Kuwait)");
        prettyNameLangs.Add("AR_BH", "اللغة العربية (Bahrain)");
        prettyNameLangs.Add("AR_IQ", "اللغة العربية (Iraq)");
        prettyNameLangs.Add("AR_MA", "اللغة العربية (Morocco)");
        prettyNameLangs.Add("AR_LY", "اللغة العربية (Libya)");
        prettyNameLangs.Add("AR_OM", "اللغة العربية (Oman)");
        prettyNameLangs.Add("AR_SY", "اللغة العربية (Syria)");
        prettyNameLangs.Add("AR_LB", "اللغة العربية (Lebanon)");
        prettyNameLangs.Add("AR_AE", "اللغة العربية (U.A.E.)");
        prettyNameLangs.Add("AR_QA", "اللغة العربية (Qatar)");
        prettyNameLangs.Add("AS", "অসমীয়া (Assamese)");
        prettyNameLangs.Add("AY", "Aymara (Aimara)");
        prettyNameLangs.Add("AZ", "Azərbaycan (Azerbaijani)");
        prettyNameLangs.Add("BA", "Bashkir (башҡорттар, başqorttar باشقۇرتتار, башкиры, baškiry)");
        prettyNameLangs.Add("BE", "Белару́сь (Byelorussian)");
        prettyNameLangs.Add("BG", "български, tr. bǎlgarski (Bulgarian)");
        prettyNameLangs.Add("BH", "बिहारी समुदाय, Bihāri Samudāy (Bihari)");
        prettyNameLangs.Add("BI", "Bislama (Vanuatu)");
        prettyNameLangs.Add("BN", "বাংলা (Bengali, Bangla)");
        prettyNameLangs.Add("BO", " བོད་པ་ (Tibetan)");
        prettyNameLangs.Add("BR", "Breizh (Breton)");
        prettyNameLangs.Add("CA", "Català (Catalan)");
        prettyNameLangs.Add("CO", "Corsu (Corsican)");
        prettyNameLangs.Add("CS", "čeština (Czech)");
        prettyNameLangs.Add("CY", "Welch (Welsh)");
        prettyNameLangs.Add("DA", "Dansk (Danish)");
        prettyNameLangs.Add("DE", "Deutsch (German)");
        prettyNameLangs.Add("DE_AT", "Deutsch (Austria)");
        prettyNameLangs.Add("DE_LI", "Deutsch (Liechtenstein)");
        prettyNameLangs.Add("DE_CH", "Deutsch (Switzerland)");
        prettyNameLangs.Add("DE_LU", "Deutsch (Luxembourg)");
        prettyNameLangs.Add("DZ", "(Bhutani)");
        prettyNameLangs.Add("EL", "ελληνικά (Greek)");
        prettyNameLangs.Add("EN", "English");
        prettyNameLangs.Add("EN_US", "English (United States)");
        prettyNameLangs.Add("EN_AU", "English (Australia)");
        prettyNameLangs.Add("EN_NZ", "English (New Zealand)");
        prettyNameLangs.Add("EN_ZA", "English (South Africa)");
        prettyNameLangs.Add("EN_CB", "English (Caribbean)");
        prettyNameLangs.Add("EN_TT", "English (Trinidad)");
        prettyNameLangs.Add("EN_GB", "English (United Kingdom)");
        prettyNameLangs.Add("EN_CA", "English (Canada)");
        prettyNameLangs.Add("EN_IE", "English (Ireland)");
        prettyNameLangs.Add("EN_JM", "English (Jamaica)");
        prettyNameLangs.Add("EN_BZ", "English (Belize)");
        prettyNameLangs.Add("EO", "Esperanto");
        prettyNameLangs.Add("ES", "Español (Spanish)");
        prettyNameLangs.Add("ES_MX", "Español (Mexico)");
        prettyNameLangs.Add("ES_CR", "Español (Costa Rica)");
        prettyNameLangs.Add("ES_DO", "Español (Dominican Republic)");
        prettyNameLangs.Add("ES_CO", "Español (Colombia)");
        prettyNameLangs.Add("ES_AR", "Español (Argentina)");
        prettyNameLangs.Add("ES_CL", "Español (Chile)");
        prettyNameLangs.Add("ES_PY", "Español (Paraguay)");
        prettyNameLangs.Add("ES_SV", "Español (El Salvador)");
        prettyNameLangs.Add("ES_NI", "Español (Nicaragua)");
        prettyNameLangs.Add("ES_GT", "Español (Guatemala)");
        prettyNameLangs.Add("ES_PA", "Español (Panama)");
        prettyNameLangs.Add("ES_VE", "Español (Venezuela)");
        prettyNameLangs.Add("ES_PE", "Español (Peru)");
        prettyNameLangs.Add("ES_EC", "Español (Ecuador)");
        prettyNameLangs.Add("ES_UY", "Español (Uruguay)");
        prettyNameLangs.Add("ES_HN", "Español (Honduras)");
        prettyNameLangs.Add("ES_PR", "Español (Puerto Rico)");
        prettyNameLangs.Add("ET", "Eesti (Estonian)");
        prettyNameLangs.Add("EU", "Euskara (Basque)");
        prettyNameLangs.Add("FA", "فارسی Parsi (Persian)");
        prettyNameLangs.Add("FI", "Suomi (Finnish)");
        prettyNameLangs.Add("FJ", "Na Vosa Vakaviti (Fiji)");
        prettyNameLangs.Add("FO", "Føroyskt (Faeroese)");
        prettyNameLangs.Add("FR", "Français (French)");
        prettyNameLangs.Add("FR_BE", "Français (Belgium)");
        prettyNameLangs.Add("FR_CH", "Français (Switzerland)");
        prettyNameLangs.Add("FR_CA", "Français (Canada)");
        prettyNameLangs.Add("FR_LU", "Français (Luxembourg)");
        prettyNameLangs.Add("FY", "Frisian");
        prettyNameLangs.Add("GA", "Gaeilge (Irish)");
        prettyNameLangs.Add("GD", "Gaelic (Gaelic)");
        prettyNameLangs.Add("GL", "Galego (Galician)");
        prettyNameLangs.Add("GN", "Avañe'ẽ (Guarani)");
        prettyNameLangs.Add("GU", "ગુજરાતી (Gujarati)");
        prettyNameLangs.Add("HA", "Hausa");
        prettyNameLangs.Add("HI", "हिन्दी  (Hindi)");
        prettyNameLangs.Add("HE", "עברית (Hebrew)");
        prettyNameLangs.Add("HR", "Hrvatski (Croatian)");
        prettyNameLangs.Add("HU", "Magyar (Hungarian)");
        prettyNameLangs.Add("HY", "հայերեն (Armenian)");
        prettyNameLangs.Add("IA", "Interlingua");
        prettyNameLangs.Add("ID", "Bahasa Indonesia (Indonesian)");
        prettyNameLangs.Add("IE", "Interlingue");
        prettyNameLangs.Add("IK", "Inupiak");
        prettyNameLangs.Add("IN", "former Indonesian");
        prettyNameLangs.Add("IS", "íslenska (Icelandic)");
        prettyNameLangs.Add("IT", "Italiano (Italian)");
        prettyNameLangs.Add("IT_CH", "Italiano (Switzerland)");
        prettyNameLangs.Add("IU", "Inuktitut (Eskimo)");
        prettyNameLangs.Add("IW", "Former Hebrew");
        prettyNameLangs.Add("JA", "日本語 (Japanese)");
        prettyNameLangs.Add("JI", "Former Yiddish");
        prettyNameLangs.Add("JW", "Basa Jawa (Javanese)");
        prettyNameLangs.Add("KA", "ქართული ენა (Georgian)");
        prettyNameLangs.Add("KK", "Қазақ тілі, qazaq tili (Kazakh)");
        prettyNameLangs.Add("KL", "Kalaallisut (Greenlandic)");
        prettyNameLangs.Add("KM", "ភាសាខ្មែរ (Khmer/Cambodian)");
        prettyNameLangs.Add("KN", "ಕನ್ನಡ (Kannada)");
        prettyNameLangs.Add("KO", "한국어/조선말 (Korean)");
        prettyNameLangs.Add("KS", "कॉशुर / Koshur (Kashmiri)");
        prettyNameLangs.Add("KU", "Kurdî (Kurdish)");
        prettyNameLangs.Add("KY", "кыргызча (Kirghiz)");
        prettyNameLangs.Add("LA", "lingua latīna (Latin)");
        prettyNameLangs.Add("LN", "Ngala/Lingála (Lingala)");
        prettyNameLangs.Add("LO", "ລາວ (Laothian)");
        prettyNameLangs.Add("LT", "Lietuvių kalba (Lithuanian)");
        prettyNameLangs.Add("LV", "Latviešu valoda (Latvian, Lettish)");
        prettyNameLangs.Add("MG", "Malagasy");
        prettyNameLangs.Add("MI", "Māori (Maori)");
        prettyNameLangs.Add("MK", "македонски (Macedonian)");
        prettyNameLangs.Add("ML", "മലയാളം (Malayalam)");
        prettyNameLangs.Add("MN", "Монгол хэл (Mongolian)");
        prettyNameLangs.Add("MO", "Limba moldovenească (Moldavian)");
        prettyNameLangs.Add("MR", "मराठी (Marāṭhī)");
        prettyNameLangs.Add("MS", "Bahasa Melayu (Malay)");
        prettyNameLangs.Add("MT", "Malti (Maltese)");
        prettyNameLangs.Add("MY", "မြန်မာဘာသာ (Burmese)");
        prettyNameLangs.Add("NA", "Dorerin Naoero (Nauru)");
        prettyNameLangs.Add("NE", "Gorkhali (Nepali)");
        prettyNameLangs.Add("NL", "Nederlands (Dutch)");
        prettyNameLangs.Add("NL_BE", "Nederlands (Belgium)");
        prettyNameLangs.Add("NO", "Norsk (Norwegian)");
        prettyNameLangs.Add("OC", "Occitan");
        prettyNameLangs.Add("OM", "Afaan Oromoo (Afan) Oromo");
        prettyNameLangs.Add("OR", "ଓଡ଼ିଆ (Oriya)");
        prettyNameLangs.Add("PA", "ਪੰਜਾਬੀ (Punjabi)");
        prettyNameLangs.Add("PL", "Język polski (Polish)");
        prettyNameLangs.Add("PS", "Pashto, Pushto");
        prettyNameLangs.Add("PT", "Português (Portuguese)");
        prettyNameLangs.Add("PT_BR", "português (Brazilian)");
        prettyNameLangs.Add("QU", "Kechua (Quechua)");
        prettyNameLangs.Add("RM", "Rhaetian (Rhaeto-Romance)");
        prettyNameLangs.Add("RN", "Rundi (Kirundi)");
        prettyNameLangs.Add("RO", "Imba română (Romanian)");
        prettyNameLangs.Add("RO_MO", "imba română  (Republic of Moldova)");
        prettyNameLangs.Add("RU", "русский язык (Russian)");
        prettyNameLangs.Add("RW", "Kinyarwanda (Rwanda)");
        prettyNameLangs.Add("SA", "Saṃskṛtam (Sanskrit)");
        prettyNameLangs.Add("SD", "सिन्धी ਸਿੰਧੀ (Sindhi)");
        prettyNameLangs.Add("SG", "Yângâ tî sängö (Sangro)");
        prettyNameLangs.Add("SH", "српскохрватски / хрватскосрпски (Serbo-Croatian)");
        prettyNameLangs.Add("SI", "සිංහල (Singhalese)");
        prettyNameLangs.Add("SK", "Slovenčina (Slovak)");
        prettyNameLangs.Add("SL", "Slovenski jezik (Slovenian)");
        prettyNameLangs.Add("SM", "Gagana fa'a Sāmoa (Samoan)");
        prettyNameLangs.Add("SN", "Shona");
        prettyNameLangs.Add("SO", "Af-Soomaali (Somali)");
        prettyNameLangs.Add("SQ", "Shqip (Albanian)");
        prettyNameLangs.Add("SR", "српски (Serbian)");
        prettyNameLangs.Add("SS", "Siswati (Swazi)");
        prettyNameLangs.Add("ST", "Sesotho (Sotho)");
        prettyNameLangs.Add("SU", "Sudanese (Sudan)");
        prettyNameLangs.Add("SV", "svenska (Swedish)");
        prettyNameLangs.Add("SV_FI", "Svenska (finland)");
        prettyNameLangs.Add("SW", "Kiswahili (Swahili)");
        prettyNameLangs.Add("TA", "தமிழ் (Tamil)");
        prettyNameLangs.Add("TE", "తెలుగు (Tegulu)");
        prettyNameLangs.Add("TG", "тоҷикӣ (Tajik)");
        prettyNameLangs.Add("TH", "ภาษาไทย (Thai)");
        prettyNameLangs.Add("TI", "Tigriññā (Tigrinya)");
        prettyNameLangs.Add("TK", "Türkmençe (Turkmen)");
        prettyNameLangs.Add("TL", "Wikang Tagalog (Tagalog)");
        prettyNameLangs.Add("TN", "Setswana (Tswana)");
        prettyNameLangs.Add("TO", "Lea fakatonga (Tonga)");
        prettyNameLangs.Add("TR", "Türkçe (Turkish)");
        prettyNameLangs.Add("TS", "Xitsonga (Tsonga)");
        prettyNameLangs.Add("TT", "татар теле (Tatar)");
        prettyNameLangs.Add("TW", "Asante Twi (Twi)");
        prettyNameLangs.Add("UG", "Uigur or Uyghur"); ;
        prettyNameLangs.Add("UK", "українська мова (Ukrainian)");
        prettyNameLangs.Add("UR", "Urdu");
        prettyNameLangs.Add("UZ", "Oʻzbekcha (Uzbek)");
        prettyNameLangs.Add("VI", "Tiếng Việt (Vietnamese)");
        prettyNameLangs.Add("VO", "Volapük");
        prettyNameLangs.Add("WO", "Wolof");
        prettyNameLangs.Add("XH", "isiXhosa (Xhosa)");
        prettyNameLangs.Add("YI", "יידיש (Yiddish)");
        prettyNameLangs.Add("YO", "Èdè Yorùbá (Yoruba)");
        prettyNameLangs.Add("ZA", "Vahcuengh (Zhuang)");
        // The ZH entries share the same native text and differ only in the part in parentheses, so
        // the region or script is what tells them apart in the dropdown.
        prettyNameLangs.Add("ZH", "汉语; 漢語 or 中文 (Chinese Simplified)");
        prettyNameLangs.Add("ZH_TW", "汉语; 漢語 or 中文 (Chinese Traditional / Chinese (Taiwan))");
        prettyNameLangs.Add("ZH_HK", "汉语; 漢語 or 中文 (Hong Kong SAR)");
        prettyNameLangs.Add("ZH_CN", "汉语; 漢語 or 中文 (PRC)");
        prettyNameLangs.Add("ZH_SG", "汉语; 漢語 or 中文 (Singapore)");
        prettyNameLangs.Add("ZU", "isiZulu (Zulu)");

        // The order of these code strings sets the order of langList and of the dropdown entries.
        // ChangeLanguage later reads this same array by position.
        langs = Language.GetLanguages();

        // Kept as the enum value so that its ToString name can be compared with each code string
        // in the loop below.
        LanguageCode currentLang = Language.CurrentLanguage();
        // Stays 0, the first position, when no listed code matches the current language.
        int languageIndex = 0;

        // Example trace: langs is {"EN","FR","DE"} and the current language is FR. At i=0,
        // "English" is added. At i=1, "Français (French)" is added, FR matches, and languageIndex
        // becomes 1. At i=2, "Deutsch (German)" is added. The dropdown then gets three entries and
        // selects position 1.
        for (int i = 0; i < langs.Length; i++) {

            string pretty = string.Empty;
            // A code with no display name is skipped in both places: it is not added to langList
            // and it cannot become the selected language.
            if (prettyNameLangs.TryGetValue(langs[i], out pretty)) {
                langList.Add(pretty);

                // Compares the enum member's name with the code string exactly and
                // case-sensitively, so a code matches only if it is spelled like the LanguageCode
                // member, such as EN_GB. languageIndex records i, a position in langs.
                if (currentLang.ToString() == langs[i]) {
                    languageIndex = i;
                }
            }
        }
        // AddOptions appends plain text entries after any options the dropdown already holds from
        // the Inspector.
        languageDrop.AddOptions(langList);
        // Sets the selected position. Unity's Dropdown raises onValueChanged only when the new
        // value differs from the current one.
        languageDrop.value = languageIndex;
        // Labels are written here once, so the screens show the current language before any change
        // in the dropdown.
        Setup();
    }

    /// <summary>
    /// Expects index to be a position in langs, the array Start fills, so it can only run after
    /// Start. An index outside langs throws IndexOutOfRangeException. Its single int parameter
    /// matches the signature that Dropdown.onValueChanged passes to a listener.
    /// </summary>
    public void ChangeLanguage(int index) {
        // Enum.Parse turns the code string back into the LanguageCode member with that name, for
        // example the string FR into the member named FR. A string that names no member throws
        // ArgumentException.
        LanguageCode value = (LanguageCode) System.Enum.Parse(typeof(LanguageCode), langs[index]);
        Language.SwitchLanguage(value);
        // Called after the switch so that every label is looked up again through Language.Get and
        // rewritten.
        Setup();
    }

    /// <summary>
    /// Only Start and ChangeLanguage call this private method. It writes one fixed key into each
    /// label it handles, and reuses a key wherever the wording is the same: BACK fills five single
    /// labels plus the BackOneButtonText array. The single-label writes are not guarded, so if one
    /// throws, the labels after it are left unchanged.
    /// </summary>
    void Setup() {
        // Start Screen Text
        StartButtonText.text = Language.Get("START");
        StartToSelectText.text = Language.Get("TO_SELECT");
        RaceButtonText.text = Language.Get("RACE");
        OptionsButtonText.text = Language.Get("OPTIONS");
        ExitButtonText.text = Language.Get("EXIT");

        // Main Screen Text
        MainToSelectText.text = Language.Get("TO_SELECT");
        MainDemoText.text = Language.Get("DEMO");
        MainBuyDemoText.text = Language.Get("BUY_GAME");

        // Event Screen Text
        EventScreenBackButtonText.text = Language.Get("BACK");
        EventScreenTitleText.text = Language.Get("CHOOSE_EVENT");
        RUCongratsText.text = Language.Get("EVENT_INFO");

        //Prepreview Screen text
        PreviewStartButtonText.text = Language.Get("START");
        PreviewBackButtonText.text = Language.Get("BACK");
        PreviewInfoText.text = Language.Get("SELECT_SCREEN_TEXT");

        // Each of the four player slots is filled from its own lookup of the same key, so all four
        // show the same text.
        P1PressInstructionText.text = Language.Get("TO_JOIN");
        P2PressInstructionText.text = Language.Get("TO_JOIN");
        P3PressInstructionText.text = Language.Get("TO_JOIN");
        P4PressInstructionText.text = Language.Get("TO_JOIN");

        P1InstructionText.text = Language.Get("Y_OR_SPACE");
        P2InstructionText.text = Language.Get("Y_OR_SPACE");
        P3InstructionText.text = Language.Get("Y_OR_SPACE");
        P4InstructionText.text = Language.Get("Y_OR_SPACE");

        P1ReadyText.text = Language.Get("READY");
        P2ReadyText.text = Language.Get("READY");
        P3ReadyText.text = Language.Get("READY");
        P4ReadyText.text = Language.Get("READY");

        WarningText.text = Language.Get("READY_WARNING");

        // Options Screen Text;
        foreach (UnityEngine.UI.Text title in GraphicsTitleText) {
            if (title != null) {
                title.text = Language.Get("GRAPHICS");
            }
        }
        foreach (UnityEngine.UI.Text title in AudioTitleText) {
            if (title != null) {
                title.text = Language.Get("AUDIO");
            }
        }
        foreach (UnityEngine.UI.Text title in ControlsTitleText) {
            if (title != null) {
                title.text = Language.Get("CONTROLS");
            }
        }
        foreach (UnityEngine.UI.Text title in QualityTitleText) {
            if (title != null) {
                title.text = Language.Get("QUALITY");
            }
        }
        foreach (UnityEngine.UI.Text title in LanguageTitleText) {
            if (title != null) {
                title.text = Language.Get("LANGUAGE");
            }
        }
        foreach (UnityEngine.UI.Text title in ResolutionTitleText) {
            if (title != null) {
                title.text = Language.Get("RESOLUTION");
            }
        }
        foreach (UnityEngine.UI.Text title in FullScreenTitleText) {
            if (title != null) {
                title.text = Language.Get("FULLSCREEN");
            }
        }
        foreach (UnityEngine.UI.Text title in MasterVolumeButtonText) {
            if (title != null) {
                title.text = Language.Get("MASTER_VOL");
            }
        }
        foreach (UnityEngine.UI.Text title in MusicVolumeButtonText) {
            if (title != null) {
                title.text = Language.Get("MUSIC_VOL");
            }
        }
        foreach (UnityEngine.UI.Text title in SoundFXVolButtonText) {
            if (title != null) {
                title.text = Language.Get("SNDFX_VOL");
            }
        }
        foreach (UnityEngine.UI.Text title in ApplyButtonText) {
            if (title != null) {
                title.text = Language.Get("APPLY");
            }
        }
        foreach (UnityEngine.UI.Text title in BackOneButtonText) {
            if (title != null) {
                title.text = Language.Get("BACK");
            }
        }
        foreach (UnityEngine.UI.Text title in AccelTitleText) {
            if (title != null) {
                title.text = Language.Get("ACCELERATION");
            }
        }
        foreach (UnityEngine.UI.Text title in SteerTitleText) {
            if (title != null) {
                title.text = Language.Get("STEER");
            }
        }
        // RightScreenText gets AUDIO and LeftScreenText gets GRAPHICS, so these arrays show the
        // same strings as the audio and graphics titles.
        foreach (UnityEngine.UI.Text title in RightScreenText) {
            if (title != null) {
                title.text = Language.Get("AUDIO");
            }
        }
        foreach (UnityEngine.UI.Text title in LeftScreenText) {
            if (title != null) {
                title.text = Language.Get("GRAPHICS");
            }
        }
        foreach (UnityEngine.UI.Text title in LanguageDropTitleText) {
            if (title != null) {
                title.text = Language.Get("LANGUAGE");
            }
        }
        foreach (UnityEngine.UI.Text title in KeyReverseText) {
            if (title != null) {
                title.text = Language.Get("REVERSE");
            }
        }
        foreach (UnityEngine.UI.Text title in keyHandbrakeText) {
            if (title != null) {
                title.text = Language.Get("HANDBRAKE");
            }
        }
        foreach (UnityEngine.UI.Text title in keyFireWepText) {
            if (title != null) {
                title.text = Language.Get("FIRE_WEAPON");
            }
        }
        foreach (UnityEngine.UI.Text title in keyUseDefText) {
            if (title != null) {
                title.text = Language.Get("USE_DEFENSE");
            }
        }
        foreach (UnityEngine.UI.Text title in keyPauseText) {
            if (title != null) {
                title.text = Language.Get("PAUSE");
            }
        }
        foreach (UnityEngine.UI.Text title in keyRealignVRText) {
            if (title != null) {
                title.text = Language.Get("REALIGN_VR");
            }
        }
        foreach (UnityEngine.UI.Text title in keyChangeViewText) {
            if (title != null) {
                title.text = Language.Get("CHANGE_VIEW");
            }
        }
        // padChangeViewText is handled before padReverseText. The order does not matter, because
        // each loop writes only to its own array.
        foreach (UnityEngine.UI.Text title in padChangeViewText) {
            if (title != null) {
                title.text = Language.Get("CHANGE_VIEW");
            }
        }
        foreach (UnityEngine.UI.Text title in padReverseText) {
            if (title != null) {
                title.text = Language.Get("REVERSE");
            }
        }
        foreach (UnityEngine.UI.Text title in padHandbrakeText) {
            if (title != null) {
                title.text = Language.Get("HANDBRAKE");
            }
        }
        foreach (UnityEngine.UI.Text title in padFireWepText) {
            if (title != null) {
                title.text = Language.Get("FIRE_WEAPON");
            }
        }
        foreach (UnityEngine.UI.Text title in padUseDefText) {
            if (title != null) {
                title.text = Language.Get("USE_DEFENSE");
            }
        }
        foreach (UnityEngine.UI.Text title in padPauseText) {
            if (title != null) {
                title.text = Language.Get("PAUSE");
            }
        }
        foreach (UnityEngine.UI.Text title in padRealignVRText) {
            if (title != null) {
                title.text = Language.Get("REALIGN_VR");
            }
        }
        // The last options array. After it, Setup goes back to single, unguarded labels.
        foreach (UnityEngine.UI.Text title in showRacerNames) {
            if (title != null) {
                title.text = Language.Get("SHOW_RACER_NAMES");
            }
        }

        // Garage Screen Text
        garageCarNameText.text = Language.Get("CAR_NAME");
        garageColourText.text = Language.Get("COLOUR");
        garageEngineText.text = Language.Get("ENGINE");
        garageWheelsText.text = Language.Get("WHEELS");

        // The garage apply button shares the RACE key with RaceButtonText.
        garageApplyButtonText.text = Language.Get("RACE");
        garageBackButtonText.text = Language.Get("BACK");

        // Replay Screen Text
        AreYouSureTitleText.text = Language.Get("ARE_YOU_SURE");
        YesButtonText.text = Language.Get("YES");
        NoButtonText.text = Language.Get("NO");

        // End Screen Text
        InstantReplayTitleText.text = Language.Get("INSTANT_REPLAY");
        StandingsTitleText.text = Language.Get("STANDINGS");
        ReplayInstructionsText.text = Language.Get("REPLAY_SCREEN_TEXT");

        // The button and the title both show CUP_STANDINGS.
        CupStatndingsButtonText.text = Language.Get("CUP_STANDINGS");
        CupStandingsTitleText.text = Language.Get("CUP_STANDINGS");
        ChampReplayInstructionsText.text = Language.Get("REPLAY_SCREEN_TEXT");
        NextRaceButtonText.text = Language.Get("NEXT_RACE");

        // Same CONGRATS key as RaceUnlockCongratsText below.
        CongratsTitleText.text = Language.Get("CONGRATS");
        YouHaveTitleText.text = Language.Get("UNLOCKED");

        // Filled from the OK key.
        UpgradeOKButtonText.text = Language.Get("OK");

        // Escape Screen Text
        EscPausedTitleText.text = Language.Get("PAUSED");
        EscBackButtonText.text = Language.Get("BACK");
        EscQuitButtonText.text = Language.Get("QUIT");

        // Race Unlock Screen Text
        RaceUnlockCongratsText.text = Language.Get("CONGRATS");
        RaceUnlockContinueText.text = Language.Get("CONTINUE");

        // Buy Now Screen
        buyBannerDescText.text = Language.Get ("BUY_DESC_ONE") + "\n* " +
                                Language.Get ("BUY_DESC_TWO") + "\n* " +
                                Language.Get ("BUY_DESC_THREE") + "\n* " +
                                Language.Get ("BUY_DESC_FOUR") + "\n \n" +
                                Language.Get ("BUY_DESC_FIVE");
        // The banner string built just before this line joins five lookups. If they return A, B,
        // C, D and E, the text is "A\n* B\n* C\n* D\n \nE": A on its own line, three lines
        // starting with "* ", a line holding one space, then E.
        buyOpenStoreText.text = Language.Get ("BUY_NOW");
        buyCancelStoreText.text = Language.Get ("LATER");

        // Demo Watermark Text
        demoLabelText.text = Language.Get ("DEMO");

        // Garage Bar Tab Text
        garageTabChassisText.text = Language.Get ("CHASSIS");
        // Each garage tab is filled from its own key. WHEELS and COLOUR repeat the strings already
        // written to garageWheelsText and garageColourText.
        garageTabEnginesText.text = Language.Get ("ENGINES");
        garageTabWheelsText.text = Language.Get ("WHEELS");
        garageTabGearboxText.text = Language.Get ("GEARBOX");
        garageTabOffenceText.text = Language.Get ("OFFENCE");
        garageTabDefenceText.text = Language.Get ("DEFENCE");
        garageTabDecalsText.text = Language.Get ("DECALS");
        garageTabAntennaText.text = Language.Get ("ANTENNA");
        garageTabHatsText.text = Language.Get ("HATS");
        garageTabColourText.text = Language.Get ("COLOUR");
        garageTabSlipstreamText.text = Language.Get ("SLIPSTREAM");

        // Garage Bar Text
        garageAccelBarText.text = Language.Get ("ACCELERATION");
        // Bar captions are filled from BRAKING, SLIPSTREAM and WEIGHT. ACCELERATION, written just
        // above, also fills the AccelTitleText array.
        garageBrakeBarText.text = Language.Get ("BRAKING");
        garageSplistreamBarText.text = Language.Get ("SLIPSTREAM");
        garageWeightBarText.text = Language.Get ("WEIGHT");

        // These two garage buttons are filled from BACK and DONE. They are the final writes in
        // Setup.
        garageBackButtText.text = Language.Get ("BACK");
        garageDoneButtText.text = Language.Get ("DONE");
    }

    // Update is called once per frame
    void Update () {
    }
}
