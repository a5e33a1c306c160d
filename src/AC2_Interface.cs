/*
 * Runs the game's whole Flash-style user interface as a finite state machine: a start page, a
 * loading page, the in-game HUD and three result pages (reward, failure, final). StartInterface
 * registers enter, exec and exit handlers for each page id and then opens the start page. The play
 * and continue buttons either enter the in-game state directly or go through Loading, whose
 * coroutine streams the scene and then opens the start page or the game, as its StartLevelMessage
 * asks. The HUD methods update bars, icons and flyiers from the player's HealthManager,
 * MudController, InputsPumpManager and ArmEnergyController. The HUD also keeps a stack of popups,
 * and each non-tutorial popup pauses the master time source. Progress and scores persist in
 * PlayerPrefs through PlayerPersistentData, and a language selector on the start page switches the
 * localization and may send one-off web requests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DALTETEC.Core;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.swf;
using pumpkin.utils;
using pumpkin.tween;

/// <summary>
/// Each page is a state id of the base FiniteStateMachine (the int constants Void through
/// FinalRewardPage), and the page logic lives in the enter, exec and exit handlers that
/// StartInterface registers for each id.
/// </summary>
public class AC2_Interface : FiniteStateMachine
{
	/// <summary>
	/// Request passed to StartLevel: which entry of LevelNames to load, and whether the loading
	/// coroutine ends on the start page (true) or goes straight into the game (false).
	/// </summary>
	public class StartLevelMessage
	{    
		/// <summary>
		/// Index into LevelNames; LoadLevel indexes the array with it directly, so it must lie in
		/// 0..LevelsCount-1.
		/// </summary>
		public int levelIndex;
		public bool goToStartPage = true;
	
		public StartLevelMessage(int _levelIndex, bool _goToStartPage)
		{
			levelIndex = _levelIndex;
			goToStartPage = _goToStartPage;
		}
	}

	/// <summary>
	/// Describes one animated HUD message for CreateFlyier: which clip to spawn, the text key to
	/// localize into it and its position on the in-game clip.
	/// </summary>
	public class FlyiersOptions
	{
		/// <summary>
		/// Several types share a clip in CreateFlyier: GoodEnd, BadEnd and Bonus use the big top
		/// clip, and ReadyGo, Malus and Text use the medium one. MudDrops has no case there, so it
		/// keeps the empty MovieClip made before the switch.
		/// </summary>
		public enum FlyierType { GoodEnd = 0, BadEnd = 1, Bonus = 2, Malus = 3, MoreTime = 4, HurryUp = 5, Text = 6, ReadyGo = 7, Points = 8, MudDrops = 9 };

		public FlyierType type;
		public int x;
		public int y;
		/// <summary>
		/// Localization key in braces such as "{reward_level_completed}", or the empty string for
		/// no text; it must not be null, because CreateFlyier calls Equals on it.
		/// </summary>
		public string flyierText;

		public FlyiersOptions(FlyierType _type, string _text, int _x, int _y)
		{
			type = _type;
			flyierText = _text;
			x = _x;
			y = _y;
		}
	}

	/// <summary>
	/// Saved campaign progress: the index of the next level to play, the running total score and
	/// the best total ever reached, mirrored to PlayerPrefs under three short keys.
	/// </summary>
	public class PlayerPersistentData
	{
		//############################################
		//#-----------------VARIABLES------------------#
		//############################################  

		private int currentLevel;
		private int totalScore;
		private int bestScore;

		//############################################
		//# FUNZIONI
		//############################################         

		public PlayerPersistentData()
		{
			// A new instance starts from the saved values; any key not yet stored leaves its field
			// at 0, because Load passes the still-zero fields as defaults.
			Load();
		}

		public int GetTotalScore()
		{
			return totalScore;
		}

		/// <summary>
		/// Raises the best score whenever a new total exceeds it, and nothing here ever lowers it.
		/// Example: with best 3000, a total of 3500 sets best to 3500, and a later total of 200
		/// leaves it at 3500.
		/// </summary>
		public void SetTotalScore(int newTotalScore)
		{
			totalScore = newTotalScore;
			if(bestScore < totalScore)
				bestScore = totalScore;
		}

		public int GetCurrentLevel()
		{
			return currentLevel;
		}

		/// <summary>
		/// Advances to the next level and reports whether the campaign is finished. With
		/// LevelsCount 7, a player on index 6 moves to 7 and gets true; OnRewardEnter stores that
		/// in lastReward, so Continue leads to the final page instead of loading a level.
		/// </summary>
		public bool NextLevel()
		{
			currentLevel++;
			if(currentLevel == LevelsCount)
				return true;
			return false;
		}

		/// <summary>
		/// Clears level and total for a new campaign but keeps bestScore; callers follow it with
		/// Save to persist the cleared values.
		/// </summary>
		public void Reset()
		{
			currentLevel = 0;
			totalScore = 0;
		}

		//*--------LOAD
		public void Load() 
		{
			{
				// Each read uses the field's current value as its default, so a missing key leaves
				// that field unchanged.
				currentLevel = PlayerPrefs.GetInt("cl",currentLevel);
				totalScore = PlayerPrefs.GetInt("ts",totalScore);
                Debug.Log("LOAD TOTAL SCORE" + totalScore);
                bestScore = PlayerPrefs.GetInt("bs", bestScore);
			}
		}

		//*--------SAVE
		public void Save() 
		{
			PlayerPrefs.SetInt("cl",currentLevel);
			PlayerPrefs.SetInt("ts",totalScore);
            Debug.Log("SAVE TOTAL SCORE" + totalScore);
            PlayerPrefs.SetInt("bs", bestScore);
			// PlayerPrefs.Save writes the preferences to disk now instead of waiting for the
			// application to quit.
			PlayerPrefs.Save();
		}
	}




	//############################################
	//#-----------------VARIABLES------------------#
	//############################################     
	const string assaultcourse2_en_version_only               = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/assaultcourse2_en_version_only/000000@x01";

	/// <summary>
	/// Request targets for LaunchLangEvent, one per language-related event of the mono selector;
	/// the guards in InitMultilinguageInterface and OnFlagsClick send each of them at most once per
	/// instance of this component.
	/// </summary>
	const string assaultcourse2_non_en                        = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/assaultcourse2_non_en/000000@x01";
	const string assaultcourse2_click_en_flag                 = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/assaultcourse2_click_en_flag/000000@x01";
	const string assaultcourse2_return_to_original_language  = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/assaultcourse2_return_to_original_language/000000@x01";

	const string assaultcourse2_cs_version_only               = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/assaultcourse2_cs_version_only/000000@x01";
	const string assaultcourse2_jp_version_only               = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/assaultcourse2_jp_version_only/000000@x01";
	const string assaultcourse2_in_version_only               = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/assaultcourse2_in_version_only/000000@x01";


	/// <summary>
	/// Stage of the overlay camera; every page clip is added to it and removed from it, and it is
	/// read again from MovieClipOverlayCameraBehaviour whenever a page is built.
	/// </summary>
	protected Stage stage;
	
	protected PlayerPersistentData playerData;
	protected AC2_GameManager gameManager;
    protected AC2_SoundsManager soundsManager;
	protected AC2_OffgameSoundsManager offgameSoundsManager;
	protected HealthManager healthManager;
	protected LocalizationUtils localizationUtils;
	
	protected GameObject player;
	protected PlayerKinematics playerKinematic;
		
	/// <summary>
	/// Number of campaign levels; NextLevel and the visibility of the start page's Continue button
	/// compare against it, and it equals the length of LevelNames.
	/// </summary>
	public static int LevelsCount = 7;

	/// <summary>
	/// Scene names in campaign order; a level index is an index into this array, and CurrentLevel
	/// maps the loaded scene back to it.
	/// </summary>
	public static string[] LevelNames = {"level_1",
		"level_2", 
		"level_3", 
		"level_4", 
		"level_5",
		"level_6",
		"level_7"};
		
	/// <summary>
	/// FSM state ids. Void has empty handlers; Loading is entered only through StartLevel, which
	/// sets startLevelMsg first.
	/// </summary>
	public static int Void = -2;
	public static int Loading = -1;
	public static int StartPage = 0;
	public static int IngamePage = 1;
	public static int RewardPage = 2;
	public static int NegRewardPage = 3;
	public static int FinalRewardPage = 4;

	/// <summary>
	/// Prefix for every page clip; a class name appended after the colon picks a symbol from the
	/// SWF.
	/// </summary>
	public static string SWFPath = "Flash/assault_course_2.swf:";

	//############################################
	//#-----------------GETTER/SETTER--------------#
	//############################################    
	public bool InputEnabled { get {return inputEnabled; } }
	public PlayerPersistentData PlayerData { get {return playerData; } }
	/// <summary>
	/// Index of the loaded scene in LevelNames, or -1 when the scene is not a campaign level, since
	/// Array.IndexOf returns -1 when nothing matches.
	/// </summary>
	public int CurrentLevel { get {return Array.IndexOf(LevelNames, Application.loadedLevelName); } }
	public MovieClip Ingame { get { return mcIngame; } }
	/// <summary>
	/// Master-time timestamp of the last press handled by OnBtnsClick; -1 until the first such
	/// press.
	/// </summary>
	public float LastClickPressTime { get { return lastClickPressTime; } }


	//############################################
	//#-----------------MMULTILANGUAGE-------------#
	//############################################      
  
  protected MovieClip[] mcLang = new MovieClip[13];

  /// <summary>
  /// Selector modes; the numeric value is also passed to gotoAndStop on the selector module in
  /// InitMultilinguageInterface.
  /// </summary>
  public enum LangSelectorType { eng = 0, mono = 1, menu = 2, popup = 3 };
  public LangSelectorType langSelType = LangSelectorType.mono;
  /// <summary>
  /// True until the first OnStartEnter finishes; it gates the popup selector opening by itself and
  /// the first-visit web request, so both happen once per instance.
  /// </summary>
  public bool firstTimeInStartPage = true;

  protected MovieClip mcLangFlags;
  protected MovieClip mcLanguageSelectorModule;
  protected MovieClip mcFlagMenuAnim;
  protected MovieClip mcFlagMenu;
  protected MovieClip mcFlagPopup;
  
  /// <summary>
  /// Set while the flag popup is open; OnLangEnter then ignores hovering on the main flag, and
  /// OnStartExit clears it.
  /// </summary>
  public bool disableInputForLang;
  /// <summary>
  /// Counts the mono selector's events in order: 1 after the non-English start event, 2 after
  /// switching to English, 3 after switching back. OnFlagsClick sends each later event only at the
  /// matching count.
  /// </summary>
  public int languageEventsCounter;

 
	//############################################
	//#-----------------INTERFACE OFFGAME----------#
	//############################################      
  
  
  protected MovieClip mcOffgame;
  protected MovieClip mcPopupOffgame;
  protected MovieClip mcPopup;

  protected TextField tfCampLabel;
  protected TextField tfTotalScoreLabel;
  protected TextField tfTotalScore;
  protected TextField tfTimeSavedLabel;
  protected TextField tfTimeSavedScore;
  protected TextField tfTimeSavedTime;
  protected TextField tfCurrentScoreLabel;
  protected TextField tfCurrentScore;
  protected MovieClip btMenu;

  protected MovieClip btBack;
  protected MovieClip btTryAgain;
  protected MovieClip btPlayAgain;
  protected MovieClip mcNorronorLogo;
  
  protected string currentStateLabel;

  protected int totalGameScore;
  protected int timeSavedScore;

    protected Color buttonsTextColor = new Color(1.0f, 0.9215f, 0.8314f);
    protected Color rewardTextColor = new Color(1.0f, 0.7059f, 0.0f);
    protected Color helpTextColor = new Color(1.0f, 0.9059f, 0.5608f);
    protected Color ingameTextColor = new Color(0.9765f, 0.5333f, 0.0f);

    protected float lastClickPressTime = -1;
    
    protected int playButtonWidth = 80;
    protected int continueButtonWidth = 130;    
    protected int playAgainButtonWidth = 160;
    protected int buttonsWidth = 160;
    protected int tryAgainButtonWidth = 140;
    /// <summary>
    /// When false, the offgame, translation and language handlers return at once, and the Space key
    /// is ignored on the failure and final pages; LockInput and UnlockInput toggle it.
    /// </summary>
    protected bool inputEnabled = true;

    protected float cheatTimer = -1;
  
  /// <summary>
  /// Held from StartLevel until OnLoadingExit; LoadLevel reads it after the scene has loaded, so it
  /// must not be cleared before then.
  /// </summary>
  StartLevelMessage startLevelMsg;
  protected TextField tfLoadingLabel;
  protected TextField tfLoadingValue;
  protected MovieClip mcStartpage;
  protected MovieClip mcMenuButtons;
  protected MovieClip btPlaySP;
  protected MovieClip btContinueSP;
  
  protected MovieClip btMoreGames;
  protected MovieClip btHighscore;
  protected MovieClip mcBlackFade;
  protected MovieClip btContinue;
  protected MovieClip mcLevel1;
  protected MovieClip mcLevel2;
  protected MovieClip mcLevel3;
  protected MovieClip mcHelicopterAnim;
  protected MovieClip mcReward500;

  protected TextField tfEnergyLabel;
  protected TextField tfEnergyValue;
  protected TextField tfEnergyScore;
  /// <summary>
  /// True when the level just rewarded was the last one; Continue and Space then open the final
  /// page rather than loading a level.
  /// </summary>
  protected bool lastReward;
  /// <summary>
  /// Position shown in the area counter on the reward page, e.g. 2 for a "2/3" jungle label.
  /// </summary>
  protected int rewardCurrentLevel;

  protected TextField tfTryAgainLabel;

  protected MovieClip mcIngame;
  protected MovieClip mcProgressBar;
  protected MovieClip mcScreenDirt;
  protected MovieClip mcScore;
  protected MovieClip mcTopBar;
  protected MovieClip mcGreenBar;
  protected MovieClip mcOrangeBar;
  public MovieClip mcBalanceArrow;
  public MovieClip mcArmEnergyBar;
  protected MovieClip mcArmIcon;
  protected MovieClip mcSideBar;
  protected MovieClip mcEnergyBar;
  protected MovieClip mcSoldierStatus;
  protected MovieClip btAudio;
  protected MovieClip btSoundOff;
  protected MovieClip btSoundOn;
  protected MovieClip btHelp;

  protected MovieClip btPlay;
  protected MovieClip btPause;
  protected MovieClip btQuit;
  /// <summary>
  /// Master time when the pump bar was last driven, or -1 while the bar is idle; OnIngameExec hides
  /// the bar pumpActivePeriod seconds after pumping stops.
  /// </summary>
  protected float pumpActiveTimer = -1;
  protected float pumpActivePeriod = 0.3f;
  /// <summary>
  /// Screen-dirt alpha removed per second of master time once the player is out of mud; at 0.35 a
  /// fully opaque overlay clears in about 2.9 seconds.
  /// </summary>
  protected float hideMudFactor = 0.35f;
  /// <summary>
  /// Health copied from HealthManager on the 0..100 scale; the reward page turns it into points and
  /// checks it for the full-energy bonus.
  /// </summary>
  protected float interfaceHealthValue = 100;
  /// <summary>
  /// Arm-icon blink state: the time of the last colour swap and the wait before the next one, which
  /// OnIngameExec shortens as arm energy falls.
  /// </summary>
  protected float armBlinkTimer = -1;
  protected float armBlinkTime = 0.5f;
  protected int armCurrentFrame = 1;

  protected TextField tfScoreLabel;
  protected TextField tfScore;
  protected TextField tfScoreS;
  protected TextField tfTimeLabel;
  protected TextField tfTime;
  protected TextField tfTimeS;
  protected TextField tfCamp;
  protected TextField tfLevelS;

  protected TextField tfPumpInfo;
  protected TextField tfPumpFor;

  /// <summary>
  /// Tell whether btHelp and btQuit currently have their listeners, so EnableBtnHelp and
  /// EnableBtnQuit add or remove them only on a real change.
  /// </summary>
  protected bool btHelpEnabled = true;
  protected bool btQuitEnabled = true;
  /// <summary>
  /// Every live flyier and mud drop on the in-game clip, so they can be paused, resumed and removed
  /// together; each one leaves the list at its "end" frame.
  /// </summary>
  protected List<MovieClip> flyiersList = new List<MovieClip>();
  protected MovieClip mcPopupIngame;
  protected MovieClip mcPopupTutorial;
  protected MovieClip btYes;
  protected MovieClip btNo;
  protected MovieClip btPlayPopup;
  protected MovieClip btPlayTutorial;
  
  protected MovieClip mcAlternateArrows;
  protected MovieClip mcPumpX;
  protected MovieClip mcSvolaz;
  protected MovieClip mcSvolazCombo;
  /// <summary>
  /// Stack of open in-game popup names, with the top at Last; a name appears at most once, because
  /// ShowPopup moves an existing entry to the top instead of adding it again.
  /// </summary>
  protected LinkedList<string> popups = new LinkedList<string>();
  
  protected bool dropActive = false; 
  protected string comboString;
 		
	/// <summary>
	/// Z of the player at level start and of the LevelEnd object; progress along the course is
	/// measured between these two.
	/// </summary>
	protected float startPlayerPositionZ;
	protected float finalPlayerPositionZ;
	protected float progressZ;

  protected TextFormat orangeText;

  protected InputsPumpManager pumpManager;
  protected float energyBarXScaleMaxValue;

  protected MudController mudController;
  protected ArmEnergyController armEnergyContr;
  /// <summary>
  /// Mud drops currently animating; ShowMud keeps it at 6 or below, and StopDrops lowers it when a
  /// drop finishes.
  /// </summary>
  protected int dropsCounter;
  
  protected MovieClip mcOffgameHelp;
  protected MovieClip mcPopupOffgameHelp;
  protected MovieClip btHelpBack;
  protected MovieClip btHelpSoundOn;
  protected MovieClip btHelpSoundOff;
  protected MovieClip btHelpMenu;
  protected MovieClip btHelpHelp;
  protected TextField tfOffgameHelp1;
  protected TextField tfOffgameHelp2;
  protected TextField tfOffgameHelp3;
  protected TextField tfOffgameHelp4;
  protected TextField tfOffgameHelp5;
  protected TextField tfOffgameHelp6;

  
  public bool firstTimeMultiLangInit = true;
  //############################################
  //#-----------------INTERFACE IMPLEMENTATION---#
  //############################################        
  

  // MULTILANGUAGE ------------------------------------------------------------------------
  // --------------------------------------------------------------------------------------
  private void InitMultilinguageInterface()
  {
    // Flag for selection language ----------------------------------
    mcLanguageSelectorModule = mcStartpage.getChildByName<MovieClip>("mcLanguageSelectorModule");
    // The selector lives inside the start page, so this must run after mcStartpage is built, as
    // OnStartEnter does.
    mcLangFlags = mcLanguageSelectorModule.getChildByName<MovieClip>("mcLangFlags");

    // The selector mode picks the module's frame, and the main flag first shows the current
    // language, using its upper-case code as the frame label.
    mcLanguageSelectorModule.gotoAndStop((int)langSelType);
    mcLangFlags.gotoAndStop(Localizations.Instance.currentLanguage.ToUpper());
    mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
    mcLangFlags.addEventListener(MouseEvent.CLICK, OnFlagsClick);
    mcLangFlags.addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
    mcLangFlags.addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);

    Debug.Log("@@@@ - Localizations.Instance.mcLanguage: "+ Localizations.Instance.mcLanguage);

    string langSelected =  Localizations.Instance.currentLanguage;
    string langMC = Localizations.Instance.mcLanguage;
    // valid is false when CheckValidLanguage maps the page language to "en"; in mono mode the
    // selector is then hidden and the English-only branch below runs.
    bool valid = Localizations.Instance.CheckValidLanguage(Localizations.Instance.mcLanguage).Equals("en")?false:true;

    // Mode selection Language with flags ---------------------------

    switch (langSelType)
    {
      case LangSelectorType.mono:
        mcLanguageSelectorModule.visible = Localizations.Instance.mcLanguage != "en";
        // This second assignment decides visibility, so the selector appears only for a page
        // language that CheckValidLanguage does not map to English.
        mcLanguageSelectorModule.visible = valid;

        // The flag shows the language a click would switch to: the page language while another one
        // is active, otherwise English.
        if (Localizations.Instance.currentLanguage != Localizations.Instance.mcLanguage)
        {
          mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
        }
        else
        {       
          mcLangFlags.gotoAndStop("EN");
        }
        mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;

        // One request per instance, chosen by language: the generic non-English event for a valid
        // non-English page language, otherwise a version-specific event for jp, cs or in,
        // otherwise the English one. Only the non-English branch advances languageEventsCounter,
        // which arms the later flag events.
        if (firstTimeInStartPage)
        {
          if (Localizations.Instance.mcLanguage != "en" && valid)
          {
              StartCoroutine(LaunchLangEvent(assaultcourse2_non_en));
              languageEventsCounter++;
          }
          else
          {
            //Jp
            if (Localizations.Instance.mcLanguage == "jp")
            {
                StartCoroutine(LaunchLangEvent(assaultcourse2_jp_version_only));
            }
            //Cs
            else if (Localizations.Instance.mcLanguage == "cs")
            {
                StartCoroutine(LaunchLangEvent(assaultcourse2_cs_version_only));
            }
            //In
            else if (Localizations.Instance.mcLanguage == "in")
            {
                StartCoroutine(LaunchLangEvent(assaultcourse2_in_version_only));
            }
            //En
            else
            {
                StartCoroutine(LaunchLangEvent(assaultcourse2_en_version_only));
            }
          }

        }
        break;

      case LangSelectorType.menu:
        mcFlagMenuAnim = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagMenuAnim");
        mcFlagMenuAnim.gotoAndStop(1);
        mcFlagMenu = mcFlagMenuAnim.getChildByName<MovieClip>("mcFlagMenu");
        // Binds the 13 flag clips mcLang1..mcLang13 and stops each on its own frame, so that its
        // current label names its language for OnLangClick.
        for (int i = 0; i < mcLang.Length; i++)
        {
          mcLang[i] = mcFlagMenu.getChildByName<MovieClip>("mcLang" + (i + 1).ToString());
          mcLang[i].gotoAndStop(i + 1);
          mcLang[i].addEventListener(MouseEvent.CLICK, OnLangClick);
          mcLang[i].addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
          mcLang[i].addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
          mcLang[i].getChildByName<MovieClip>("mcFlagOver").visible = false;
        }
        // The menu starts hidden; OnFlagsClick opens it.
        mcFlagMenuAnim.visible = false;


        break;
      case LangSelectorType.popup:


        mcFlagPopup = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagPopup");
        for (int i = 0; i < mcLang.Length; i++)
        {
          mcLang[i] = mcFlagPopup.getChildByName<MovieClip>("mcLang" + (i + 1).ToString());
          mcLang[i].gotoAndStop(i + 1);
          mcLang[i].addEventListener(MouseEvent.CLICK, OnLangClick);
          mcLang[i].addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
          mcLang[i].addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
          mcLang[i].getChildByName<MovieClip>("mcFlagOver").visible = false;
        }
        // The popup opens by itself only on the first start-page visit, and hovering on the main
        // flag is ignored while it is open.
        mcFlagPopup.visible = firstTimeInStartPage;
        disableInputForLang = mcFlagPopup.visible;

        mcFlagPopup.getChildByName<MovieClip>("mcClosePopup").addEventListener(MouseEvent.CLICK, n =>
          {
            mcFlagPopup.visible = false;
            disableInputForLang = false;
          });
        break;
      case LangSelectorType.eng:
        // English-only mode: the flag is hidden and stripped of its listeners, so the language
        // cannot be changed here.
        mcLangFlags.gotoAndStop("en");
        mcLangFlags.visible = false;
        Localizations.Instance.currentLanguage = "en";
        mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
        mcLangFlags.removeAllEventListeners(MouseEvent.CLICK);
        mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
        mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
        break;
    }
  }

  //Once the language was selected it will remove the menu
  private void MultilanguageExec()
  {
    // Runs every frame on the start page; in menu mode the closing jumps straight to the menu's
    // "end" frame instead of playing the animation.
    if (Input.GetMouseButtonDown(0))
    {
      if (langSelType == LangSelectorType.menu)
      {
        // The menu closes on a click made while no flag, and not the main flag, is under the mouse.
        if (!IsAnyLangFlagHovered() && !mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible)
        {
          mcFlagMenuAnim.gotoAndStop("end");
          mcFlagMenuAnim.visible = false;
        }
      }
    }
  }

  /// <summary>
  /// Hover state is read from each flag's mcFlagOver child, which OnLangEnter and OnLangLeave
  /// toggle; mcLang is filled only in menu and popup modes.
  /// </summary>
  private bool IsAnyLangFlagHovered()
  {
    bool flagSelected = false;
    for (int i = 0; i < mcLang.Length; i++)
    {
      if (mcLang[i].getChildByName<MovieClip>("mcFlagOver").visible)
      {
        flagSelected = true;
      }
    }
    return flagSelected;
  }


  //EVENT LISTENER
  private void OnLangClick(CEvent evt)
  {
    if (!inputEnabled)
      return;

    // The language comes from the clicked clip's frame label, lowercased for Localizations and
    // uppercased for the main flag's frame: a label "de" sets "de" and shows frame "DE".
    MovieClip btn = evt.currentTarget as MovieClip;
    int indexLang = System.Array.IndexOf(mcLang, btn);

    Localizations.Instance.currentLanguage = mcLang[indexLang].currentLabel.ToLower();
    mcLangFlags.gotoAndStop(mcLang[indexLang].currentLabel.ToUpper());

    //mode selection lang with flags
    if (langSelType == LangSelectorType.menu)
    {
      // In menu mode the menu plays its closing part from "stop" and hides once it reaches "end".
      mcFlagMenuAnim.gotoAndPlay("stop");
      mcFlagMenuAnim.addFrameScript("end", n => 
        {
          mcFlagMenuAnim.gotoAndStop("end");
          mcFlagMenuAnim.visible = false;
        });
          
    }

    if (langSelType == LangSelectorType.popup)
    {
      mcFlagPopup.visible = false;
      disableInputForLang = false;
    }

    // changeLanguage runs after the flag and menu updates, with the same lowercase code.
    Localizations.Instance.changeLanguage(mcLang[indexLang].currentLabel.ToLower());
    mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;

  }

  private void OnLangEnter(CEvent evt)
  {
    if (!inputEnabled)
      return;

    MovieClip btn = evt.currentTarget as MovieClip;
    // The main flag gets no hover highlight while the popup selector is open.
    if ((btn.name.Equals("mcLangFlags"))&&(disableInputForLang))
      return;


    btn.getChildByName<MovieClip>("mcFlagOver").visible = true;
  }
  private void OnLangLeave(CEvent evt)
  {
    if (!inputEnabled)
      return;

    MovieClip btn = evt.currentTarget as MovieClip;
    btn.getChildByName<MovieClip>("mcFlagOver").visible = false;
  }


  /// <summary>
  /// Sends a request to the given URL with a one-byte body, which makes Unity's WWW send a POST,
  /// and logs once it completes; the response is not read.
  /// </summary>
  IEnumerator LaunchLangEvent(string langEvt)
  {
    byte[] data = new byte[1];
    WWW wwwLangEvent = new WWW(langEvt, data);
    Debug.Log("LAUNCH EVENT: " + langEvt);
    yield return wwwLangEvent;
    Debug.Log("@@@ RESPONSE EVENT: " + langEvt);
  }

  private void OnFlagsClick(CEvent evt)
  {
    if (!inputEnabled)
      return;

    switch (langSelType)
    {
      case LangSelectorType.mono:
        // Mono mode toggles between the page language and English and sends each follow-up event
        // once. With page language "de" and counter 1, the first click switches to English and
        // sends the English-click event (counter 2); the next switches back to "de" and sends the
        // return event (counter 3); later clicks send nothing.
        mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
        if (Localizations.Instance.currentLanguage != Localizations.Instance.mcLanguage)
        {
          Localizations.Instance.changeLanguage(Localizations.Instance.mcLanguage);
          // After returning to the page language the flag offers English again.
          mcLangFlags.gotoAndStop("EN");

          if (languageEventsCounter == 2)
          {
              StartCoroutine(LaunchLangEvent(assaultcourse2_return_to_original_language));
              languageEventsCounter++;
          }

        }
        else
        {
          if (Localizations.Instance.currentLanguage != "en")
          {
            Localizations.Instance.changeLanguage("en");
            // After switching to English the flag offers the page language.
            mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());

            if (languageEventsCounter == 1)
            {
                StartCoroutine(LaunchLangEvent(assaultcourse2_click_en_flag));
                languageEventsCounter++;
            }
          }
        }

        break;
      case LangSelectorType.menu:
        // In menu mode the label tells whether the menu is open: at "stop" it plays on to close,
        // otherwise it is shown and played from frame 1 until it opens at "stop".
        if (mcFlagMenuAnim.currentLabel == "stop")
        {
          mcFlagMenuAnim.gotoAndPlay("stop");
          mcFlagMenuAnim.addFrameScript("end", n => 
            {
              mcFlagMenuAnim.gotoAndStop("end");
            });
        }
        else
        {
          mcFlagMenuAnim.visible = true;
          mcFlagMenuAnim.gotoAndPlay(1);
          mcFlagMenuAnim.addFrameScript("stop", n => 
            {
              mcFlagMenuAnim.gotoAndStop("stop");
            });
        }
        break;
      // Popup mode reopens the popup and blocks hovering on the main flag until the popup closes.
      case LangSelectorType.popup:
        mcFlagPopup.visible = true;
        disableInputForLang = true;
        break;
    }
  }

  /// <summary>
  /// Waits until the end of the frame and then closes the top popup only if it is a tutorial, so a
  /// pause or quit popup opened above it is left alone.
  /// </summary>
  IEnumerator DeferTutorialDone()
  {
    yield return new WaitForEndOfFrame();
    if (popups.Count > 0 && IsAPopupTutorial(popups.Last.Value))
    {
      RemovePopup();
    }
  }

  private void TutorialDone()
  {
    StartCoroutine(DeferTutorialDone());
  }

  #region Langauge Selector types
  /// <summary>
  /// Maps a mode name to LangSelectorType, and an unknown name leaves the mode unchanged; the mode
  /// takes effect when InitMultilinguageInterface next reads it.
  /// </summary>
  private void SetLangSelector(string selType)
  {
    switch (selType)
    {
      case "eng":
        langSelType = LangSelectorType.eng;
        break;
      case "menu":
        langSelType = LangSelectorType.menu;
        break;
      case "popup":
        langSelType = LangSelectorType.popup;
        break;
      case "mono":
        langSelType = LangSelectorType.mono;
        break;
    }
  }
  #endregion


  //############################################  
  //#-----------------INTERFACE------------------#
  //############################################       
  private void StartInterface()
  {
    // Building PlayerPersistentData loads the saved level and scores before anything reads them.
    playerData = new PlayerPersistentData();
    gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
    offgameSoundsManager = GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_OffgameSoundsManager>();
    localizationUtils = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<LocalizationUtils>();

    // Both this object and the LocalizationUtils object are registered as listeners of
    // Localizations.
    Localizations.Instance.initialize();
    Localizations.Instance.listeners.Add(this.gameObject);
    Localizations.Instance.listeners.Add(localizationUtils.gameObject);
    // Multilanguages

    Debug.Log("START INTERFACE" + playerData.GetCurrentLevel() + "soundsma" +gameManager);

    // The overlay camera name is set before the stage is read, so every page uses that camera's
    // stage.
    MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
    stage = MovieClipOverlayCameraBehaviour.instance.stage;

    //FSM STATE
    DALTETEC.Core.FSM.Object<FiniteStateMachine.FSMObject, int>.Function voidFunction = (self, time) =>
    {
    };
    // Void gets empty handlers, so the machine can sit in a state that does nothing.
    fsmObject.AddState(Void, voidFunction, voidFunction, voidFunction);

    fsmObject.AddState(Loading, OnLoadingEnter, OnLoadingExec,OnLoadingExit);
    fsmObject.AddState(StartPage, OnStartEnter, OnStartExec, OnStartExit);
    fsmObject.AddState(IngamePage, OnIngameEnter, OnIngameExec, OnIngameExit);
    fsmObject.AddState(RewardPage, OnRewardEnter, OnRewardExec, OnRewardExit);
    fsmObject.AddState(NegRewardPage, OnNegRewardEnter, OnNegRewardExec, OnNegRewardExit);
    fsmObject.AddState(FinalRewardPage, OnFinalRewardEnter, OnFinalRewardExec, OnFinalRewardExit);

    // The first page is the start page, reached without a loading step.
    State = StartPage;  //noload
  }
  /// <summary>
  /// Stores the request and then enters Loading; OnLoadingEnter reads startLevelMsg, so it has to
  /// be set before the state changes.
  /// </summary>
  private void StartLevel(StartLevelMessage msg)
  {
    startLevelMsg = msg;
    State = Loading;
  }
  private void GoToReward()
  {
    // A timeout or running out of energy counts as a loss and opens the failure page, except on
    // the start page, where the normal reward page opens instead.
    bool lost = gameManager.GameOverType == AC2_GameManager.GameOverTypes.Timeout || gameManager.GameOverType == AC2_GameManager.GameOverTypes.EnergyOut; 

    if (lost && State != StartPage)
    {
      State = NegRewardPage;
    }
    else 
    {
      State = RewardPage;
    }
  }
  /// <summary>
  /// Opens a result page by name: "normal", "negative" or "final"; any other string does nothing.
  /// </summary>
  private void GoToRewardCheat(string type)
  {
    if (type.Equals("normal"))
    {
      State = RewardPage;
    }
    if (type.Equals("negative"))
    {
      State = NegRewardPage;
    }
    if (type.Equals("final"))
    {
      State = FinalRewardPage;
    }
  }
  /// <summary>
  /// btPause is null until the in-game page has been built, so the button swap is skipped before
  /// then. The paused popup opens only when no popup is open or the top one is a tutorial, so it is
  /// never put over a quit popup.
  /// </summary>
  private void OnPause()
  {
    if (btPause != null)
    {
      btPause.visible = false;
      btPlay.visible = true;
    }
    PauseFlyiers();
    if (State == IngamePage)
    {
      if (popups.Count == 0 || IsAPopupTutorial(popups.Last.Value))
        ShowPopup("paused");
    }
  }
  /// <summary>
  /// Restores the pause button and restarts the flyier animations; it closes no popup.
  /// </summary>
  private void OnResume()
  {
    if (btPause != null)
    {
      btPause.visible = true;
      btPlay.visible = false;
    }
    UnpauseFlyiers();
  }
  private void UpdateScore(int score)
  {
    if (tfScore != null)
    {
      tfScore.text = score.ToString();
    }
  }
  /// <summary>
  /// Hides both pump hints, each checked for null because the in-game page may not exist yet.
  /// </summary>
  private void OnTimeout()
  {
	if(mcAlternateArrows != null)
	{
		mcAlternateArrows.visible = false;
	}
	if(mcPumpX != null)
	{
		mcPumpX.visible = false;
	}
	}
  /// <summary>
  /// Shows the level-completed flyier at the centre of the screen, e.g. at 640,360 on a 1280×720
  /// screen.
  /// </summary>
  private void OnFinished()
  {
    CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.GoodEnd, "{reward_level_completed}", (int)(Screen.width*0.5f), (int)(Screen.height*0.5f)));
  }
  private void OnFinishedGame()
  {
    CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.GoodEnd, "{reward_level_completed}", (int)(Screen.width*0.5f), (int)(Screen.height*0.5f)));
  }

  //############################################  
  //#-----------------UTILITIES INTERFACE--------#
  //############################################      
  public void SetState(int state)
  {
    State = state;
  }
  /// <summary>
  /// Creates a fresh black clip on each call and scales it from its own size to the screen: a
  /// 640-pixel-wide clip on a 1280-pixel screen gets scaleX 2. It plays from "fadein" and removes
  /// itself on reaching "fadeout".
  /// </summary>
  private void BlackFadeIn()
  {
    Debug.Log("FADE IN");
    MovieClip blackFade = new MovieClip("Flash/Utils.swf:mcBlackFadeClass");
    stage.addChild(blackFade);
    blackFade.scaleX = Screen.width / blackFade.width;
    blackFade.scaleY = Screen.height / blackFade.height;
    blackFade.gotoAndPlay("fadein");
    blackFade.addFrameScript("fadeout", n =>
      {
        blackFade.stop();
        stage.removeChild(blackFade);
      });
  }
  /// <summary>
  /// Works like BlackFadeIn with the labels swapped: it plays from "fadeout" and removes itself at
  /// "fadein".
  /// </summary>
  private void BlackFadeOut()
  {
    Debug.Log("FADE OUT");
    MovieClip blackFade = new MovieClip("Flash/Utils.swf:mcBlackFadeClass");
    stage.addChild(blackFade);
    blackFade.scaleX = Screen.width / blackFade.width;
    blackFade.scaleY = Screen.height / blackFade.height;
    blackFade.gotoAndPlay("fadeout");
    blackFade.addFrameScript("fadein", n =>
      {
        blackFade.stop();
        stage.removeChild(blackFade);
      });
  }
  //############################################  
  //#-----------------OFFGAME INTERFACE----------#
  //############################################   
  public void InitOffgame(string offgameLabel)
  {
    //Init Slide of Offgame page
    mcOffgame = new MovieClip(SWFPath+ "mcOffgameClass");
    // Each call builds a new offgame page and adds it to the stage, and the caller's exit handler
    // removes it. The label picks the popup content: loading, help, reward, negreward or
    // finalreward.
    stage.addChild(mcOffgame);
    mcPopupOffgame = mcOffgame.getChildByName<MovieClip>("mcPopupOffgame");
    mcPopupOffgame.gotoAndStop(offgameLabel);

    // From here the nav bar fields point at this page's buttons, and btMenu gets the offgame
    // listeners.
    InitOffgameNavBarButtons(mcOffgame);
    btMenu = mcOffgame.getChildByName<MovieClip>("btMenu");
    SetupOffgameButton(btMenu);
    mcNorronorLogo = mcOffgame.getChildByName<MovieClip>("mcNorronorLogo");
    // A logo clip gets at most one click listener.
    if (!mcNorronorLogo.hasEventListener(MouseEvent.CLICK))
      mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
  }


  public void InitOffgameNavBarButtons(MovieClip mc)
  {
    //Audio
    btSoundOff = mc.getChildByName<MovieClip>("btSoundOff"); 
    // Rebinds btSoundOff, btSoundOn and btHelp to the given page's clips and shows the sound
    // button that matches the setting: btSoundOn while sounds are active, btSoundOff while muted.
    // A fresh btHelp has its listeners, so btHelpEnabled goes back to true.
    btSoundOn = mc.getChildByName<MovieClip>("btSoundOn");
    btHelp = mc.getChildByName<MovieClip>("btHelp");
    SetupButton(btHelp);
    btHelpEnabled = true;

    SetupButton(btSoundOff);
    SetupButton(btSoundOn);   
    btSoundOn.visible = SoundsManager.Instance.SoundsActive;
    btSoundOff.visible = !SoundsManager.Instance.SoundsActive;
  }

  /// <summary>
  /// Puts a button on its up frame and attaches the offgame press and hover handlers, each only if
  /// that event has no listener yet.
  /// </summary>
  public void SetupOffgameButton(MovieClip mc, string txt="")
  {
    mc.gotoAndStop("up");
    if(!mc.hasEventListener(MouseEvent.MOUSE_DOWN))
      mc.addEventListener(MouseEvent.MOUSE_DOWN, OnOffgameBtnsClick);
    if(!mc.hasEventListener(MouseEvent.MOUSE_ENTER))
      mc.addEventListener(MouseEvent.MOUSE_ENTER, OnOffgameBtnsEnter);
    if(!mc.hasEventListener(MouseEvent.MOUSE_LEAVE))
      mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnOffgameBtnsLeave);
  }
  /// <summary>
  /// Same as the overload above but with a caller-supplied press handler; if the clip already has a
  /// MOUSE_DOWN listener, the new callback is not attached.
  /// </summary>
  public void SetupOffgameButton(MovieClip mc, EventDispatcher.EventCallback ClickCallback, string txt="")
  {
    mc.gotoAndStop("up");
    if(!mc.hasEventListener(MouseEvent.MOUSE_DOWN))
      mc.addEventListener(MouseEvent.MOUSE_DOWN, ClickCallback);
    if(!mc.hasEventListener(MouseEvent.MOUSE_ENTER))
      mc.addEventListener(MouseEvent.MOUSE_ENTER, OnOffgameBtnsEnter);
    if(!mc.hasEventListener(MouseEvent.MOUSE_LEAVE))
      mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnOffgameBtnsLeave);
  }

  public void OnTranslationBtnsEnter(LocalizedButton bt)
  {
  }

  public void OnTranslationBtnsLeave(LocalizedButton bt)
  {
  }

  /// <summary>
  /// Click handler for localized buttons, chosen by the clip's name; it plays the click sound and
  /// does nothing while input is locked.
  /// </summary>
  public void OnTranslationBtnsClick(LocalizedButton bt)
  {
    if (!inputEnabled)
      return;
    offgameSoundsManager.SendMessage("PlayClick");  


    
    switch(bt.mc.name)
    {
      // Continue on the reward page: after the last level it opens the final page, otherwise it
      // loads the level that NextLevel already advanced to.
      case "btContinue":
        if(lastReward)
        {
          State = FinalRewardPage;
        }
        else
        {
          gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
        }
        break;
      case "btContinueSP":
        // Continue on the start page loads the saved level; the button shows only when that index
        // is 1..LevelsCount-1.
        gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
        break;
      case "btPlayAgain":
        // Play again returns to the start page without loading a scene.
        State = StartPage; //NOLOAD
        break;
      case "btTryAgain":
        // Try again tells the level to reset and re-enters the game in the same scene.
        LevelRoot.Instance.BroadcastMessage("OnReset");
        State = IngamePage; //NOLOAD
        break;
      // Back on the start page hides the help page and rebinds the nav buttons to the start page's
      // own; on a result page it hides the help overlay. In both cases the help button shows
      // again.
      case "btBack":
        if(State == StartPage)
        {
          mcOffgame.visible = false;
          InitOffgameNavBarButtons(mcStartpage);
        }   
        else if(State == RewardPage || State == NegRewardPage || State == FinalRewardPage)
        {
          HideOffgameHelp();
        }
        if(btHelp != null)
        {
          btHelp.visible = true;
        }   
        break;
      case "btMoreGames":
        Application.ExternalEval("window.open('http://www.gameportal.example','_blank')");
        break;
      case "btPlaySP":
        // A new campaign clears and saves progress and zeroes the score first.
        playerData.Reset();
        playerData.Save();
        // risetto lo score
        gameManager.Score = 0;
        // se sono al primo livello faccio partire il counter della misurazione,
        // altrimenti carico direttamente il livello
        if(Application.loadedLevelName == LevelNames[0])
        {
          State = IngamePage; //NOLOAD
          //metto lo send message _dopo_ la transizione a IngamePage in modo
          //che il tutorial sia visibile anche in coda (come in mobile)
          gameManager.SendMessage("NewSession");
        }
        else
        {
          // In any other scene, level_1 is loaded, since the reset above set the index to 0.
          gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
        }
        break;
    }
  }

  /// <summary>
  /// Press handler for offgame buttons; it shows the pressed frame and plays the click sound before
  /// acting on the clip's name.
  /// </summary>
  public void OnOffgameBtnsClick(CEvent evt)
  {
    if (!inputEnabled)
      return;

    MovieClip mc = evt.currentTarget as MovieClip;
    mc.gotoAndStop("dn");
    offgameSoundsManager.SendMessage("PlayClick");

    switch(mc.name)
    {
      case "btMenu":
        // Menu returns to the start page without loading and makes the help button visible again.
        State = StartPage; //NOLOAD
        if(btHelp != null)
        {
          btHelp.visible = true;
        }
        break;
      case "mcNorronorLogo":
      case "mcNorronor":
        // The logo opens a page in a new browser window through Application.ExternalEval, but not
        // during play.
        if(State != IngamePage)
        {
          Application.ExternalEval("window.open('http://www.gameportal.example','_blank')");
        }
        break;
      case "btHighscore":
          // Asks the game managers to show the highscores, passing 0 and an empty string.
          GameObject.FindGameObjectWithTag("GameManagers").SendMessage("ShowHighscores", new NorronorAPIManager.HighscoreData(0,string.Empty));
          break;
    }
  }
  /// <summary>
  /// Hover frames for offgame buttons, skipped while input is locked.
  /// </summary>
  public void OnOffgameBtnsEnter(CEvent evt)
  {
    if (!inputEnabled)
      return;
    MovieClip mc = evt.currentTarget as MovieClip;
    mc.gotoAndStop("ov");
  }
  public void OnOffgameBtnsLeave(CEvent evt)
  {
    if (!inputEnabled)
      return;

    MovieClip mc = evt.currentTarget as MovieClip;
    mc.gotoAndStop("up");
  }

  /// <summary>
  /// Puts a small button and its right, left and fill parts on the same frame label, so they change
  /// together.
  /// </summary>
  public void SetSmallButtonChildrenState(MovieClip mc, string stateLabel)
  {
    mc.gotoAndStop(stateLabel);
    mc.getChildByName<MovieClip>("mcButtonSmallRightUp").gotoAndStop(stateLabel);
    mc.getChildByName<MovieClip>("mcButtonSmallLeftUp").gotoAndStop(stateLabel);
    mc.getChildByName<MovieClip>("mcButtonSmallFillUp").gotoAndStop(stateLabel);    
  }


  //############################################  
  //#-----------------LOADING PAGE---------------#
  //############################################ 
  IEnumerator LoadLevel(string name)
  {
    // First waits for the scene to finish streaming and shows that phase as 0–80%: stream progress
    // 0.5 shows "40%".
    while(!Application.CanStreamedLevelBeLoaded(name))
    {
      float streamPerc = Application.GetStreamProgressForLevel(name);
      tfLoadingValue.text = Mathf.RoundToInt(streamPerc*80).ToString()+"%";
      yield return new WaitForEndOfFrame();
    }
    // notifica alle entita' centrali (altri other managers e levelroot) l'inizio del caricamento
    transform.parent.SendMessage("OnLoadNewLevel");
    // Then loads the scene asynchronously and maps that progress onto 80–100%: progress 0.5 shows
    // "90%".
    AsyncOperation asyncOp = Application.LoadLevelAsync(name);
    while (!asyncOp.isDone) {
      tfLoadingValue.text = (80+Mathf.RoundToInt(asyncOp.progress*20)).ToString()+"%";
      yield return new WaitForEndOfFrame();
    }
    // One more frame passes after loading completes before the managers are told the level has
    // started.
    yield return new WaitForEndOfFrame();
    // notifica i manager quando il livello è stato caricato su tutti gli altri manager ed eventualmente anche su levelroot
    GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers",startLevelMsg);
    // The request decides the next page; OnLoadingExit clears startLevelMsg only after this read.
    if(startLevelMsg.goToStartPage)
      State = StartPage;
    else
      State = IngamePage;
  }
  private void OnLoadingEnter(FiniteStateMachine.FSMObject self, float time)
  {
    // The loading page reuses the offgame clip with its nav buttons and menu hidden, then starts
    // the load for the requested level index.
    InitOffgame("loading");
    HideNavBarButtons(mcOffgame);
    btMenu.visible = false;
    tfLoadingLabel = mcPopupOffgame.getChildByName<TextField>("tfLoadingLabel");
    tfLoadingValue = mcPopupOffgame.getChildByName<TextField>("tfLoading");
    localizationUtils.AddTranslationText(tfLoadingLabel, "{loading}");
    StartCoroutine(LoadLevel(LevelNames[startLevelMsg.levelIndex]));
  }
  private void OnLoadingExec(FiniteStateMachine.FSMObject self, float time)
  {
  }
  private void OnLoadingExit(FiniteStateMachine.FSMObject self, float time)
  {
	// Removes the loading page and drops the request, so another StartLevel is needed before the
	// next load.
	stage.removeChild(mcOffgame);
    startLevelMsg = null;
  }
  /// <summary>
  /// Rebuilds the loading page showing 100% when a stage is available.
  /// </summary>
  private void InitFade()
  {
    MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
    stage = MovieClipOverlayCameraBehaviour.instance.stage;
    if(stage != null)
    {
      InitOffgame("loading");
      btBack = mcPopupOffgame.getChildByName<MovieClip>("btBack");
      HideNavBarButtons(mcOffgame);
      btMenu.visible = false;
      tfLoadingValue.text = "100 %";
    }
  }
  /// <summary>
  /// Plays mcBlackFade from one label and, through StopFade, stops it and removes it from the stage
  /// when it reaches the other.
  /// </summary>
  private void PlayFade(string labelToPlay, string labelToStop)
  {
    mcBlackFade.gotoAndStop(labelToPlay);
    mcBlackFade.play();
    mcBlackFade.addFrameScript(labelToStop, StopFade);
  }
  private void StopFade(CEvent evt)
  {
    MovieClip mc = evt.currentTarget as MovieClip;
    mc.stop();
    stage.removeChild(mc);
  }


  //############################################  
  //#-----------------START PAGE-----------------#
  //############################################  
  private void OnStartEnter(FiniteStateMachine.FSMObject self, float time)
  {
    // Builds the start page on every entry: menu buttons, highscore and logo, a hidden help page,
    // the nav buttons and the language selector.
    Debug.Log("STARTPAGE enter");    
    offgameSoundsManager.SendMessage("PlayMusic");
    MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
    stage = MovieClipOverlayCameraBehaviour.instance.stage; 
    mcStartpage = new MovieClip(SWFPath+ "mcStartpageClass");
    mcStartpage.gotoAndStop("start");
    stage.addChild(mcStartpage);

    mcMenuButtons = mcStartpage.getChildByName<MovieClip>("mcMenuButtons");
    btHighscore = mcStartpage.getChildByName<MovieClip>("btHighscore");

    btPlaySP = mcMenuButtons.getChildByName<MovieClip>("btPlaySP");
    btContinueSP = mcMenuButtons.getChildByName<MovieClip>("btContinueSP");
    btMoreGames = mcMenuButtons.getChildByName<MovieClip>("btMoreGames");
    btMoreGames.mouseChildrenEnabled = true;

    localizationUtils.AddTranslationButton(btPlaySP, "{sp_play}", LocalizedButton.Alignment.center, ingameTextColor, true);
    localizationUtils.AddTranslationButton(btContinueSP, "{sp_continue}", LocalizedButton.Alignment.center, buttonsTextColor, true);
    // Continue shows only for a campaign in progress, a saved index of 1..6 with 7 levels; index 0
    // has nothing to continue, and 7 means the campaign is finished.
    btContinueSP.visible = playerData.GetCurrentLevel() >= 1 && playerData.GetCurrentLevel() < LevelsCount;

    mcNorronorLogo = mcStartpage.getChildByName<MovieClip>("mcNorronor");
    if (!mcNorronorLogo.hasEventListener(MouseEvent.CLICK))
      mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);

    SetupOffgameButton(btHighscore);
    localizationUtils.AddTranslationButton(btMoreGames, "{moregames}", LocalizedButton.Alignment.center, buttonsTextColor, true);

    // The help page is the offgame clip at its "help" label, filled with the six help texts and
    // kept hidden until the help button shows it.
    InitOffgame("help");
    localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
    localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
    localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp3"), "{help3}");
    localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp4"), "{help4}");
    localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp5"), "{help5}");
    localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp6"), "{help6}");
    mcOffgame.visible = false;
    btBack = mcPopupOffgame.getChildByName<MovieClip>("btBack");
    localizationUtils.AddTranslationButton(btBack, "{back}", LocalizedButton.Alignment.left, buttonsTextColor);
    // btMenu belongs to the help page and stays hidden here.
    btMenu.visible = false;

    // The nav fields are bound to the start page's buttons last, replacing the ones that
    // InitOffgame bound on the help page.
    InitOffgameNavBarButtons(mcStartpage);

    // Seeds the game score with the saved total, so a continued campaign keeps adding to it.
    gameManager.Score = playerData.GetTotalScore();

    // MULTILANGUAGE ------------------------------------------------------------------------
    // --------------------------------------------------------------------------------------

    InitMultilinguageInterface();

    // Cleared only after the selector has read it, so the first-visit popup and request happen on
    // the first visit only.
    firstTimeInStartPage = false;
  }
  private void OnStartExec(FiniteStateMachine.FSMObject self, float time)
  {

    // Runs each frame on the start page; only the menu selector mode reacts to mouse presses here.
    if (Input.GetMouseButtonDown(0))
    {
      if (langSelType == LangSelectorType.menu)
      {
        if (!IsAnyLangFlagHovered() && !mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible)
        {
          mcFlagMenuAnim.gotoAndStop("end");
          mcFlagMenuAnim.visible = false;
        }
      }
    }

    MultilanguageExec();

  }
  private void OnStartExit(FiniteStateMachine.FSMObject self, float time)
  {
    // Strips the press and hover listeners from the page's buttons before both page clips are
    // removed, and unblocks the main flag.
    RemoveAllEventFromButton(btPlaySP);
    RemoveAllEventFromButton(btContinueSP);
    RemoveAllEventFromButton(btBack);
    RemoveAllEventFromButton(btMoreGames);
	stage.removeChild(mcStartpage);
	stage.removeChild(mcOffgame);
    disableInputForLang = false;
  }

  //############################################  
  //#-----------------REWARD PAGE----------------#
  //############################################ 
  private void OnRewardEnter(FiniteStateMachine.FSMObject self, float time)
  {
    Debug.Log("ON REWARD ENTER");

    // Builds the reward page and a hidden help overlay, shows the area map for the finished level,
    // computes and saves the level total, and then advances progress.
    offgameSoundsManager.SendMessage("PlayMusic");
    InitOffgame("reward"); 
    InitOffgameHelp();    
    tfCampLabel = mcPopupOffgame.getChildByName<TextField>("tfLevelLabel");
    tfCurrentScore = mcPopupOffgame.getChildByName<TextField>("tfCurrentScore");    
    tfCurrentScoreLabel = mcPopupOffgame.getChildByName<TextField>("tfCurrentScoreLabel");
    tfTimeSavedLabel = mcPopupOffgame.getChildByName<TextField>("tfTimeSavedLabel");        
    tfTimeSavedTime = mcPopupOffgame.getChildByName<TextField>("tfTimeSavedTime");
    tfTimeSavedScore = mcPopupOffgame.getChildByName<TextField>("tfTimeSavedScore");    
    tfEnergyLabel = mcPopupOffgame.getChildByName<TextField>("tfEnergyLabel");
    tfEnergyValue = mcPopupOffgame.getChildByName<TextField>("tfEnergyValue");    
    tfEnergyScore = mcPopupOffgame.getChildByName<TextField>("tfEnergyScore");      
    tfTotalScoreLabel = mcPopupOffgame.getChildByName<TextField>("tfTotalScoreLabel");
    tfTotalScore = mcPopupOffgame.getChildByName<TextField>("tfTotalScore");
	      
    tfCampLabel.textFormat.color = rewardTextColor;    
    tfTotalScoreLabel.textFormat.color = rewardTextColor; 
    tfTotalScore.textFormat.color = rewardTextColor;
    
    tfEnergyLabel.textFormat.fitSize = true;

    // The heading key holds the 1-based level number, e.g. "{reward_level3_completed}" after index
    // 2.
    localizationUtils.AddTranslationText(tfCampLabel, "{reward_level"+(playerData.GetCurrentLevel()+1)+"_completed}");
    localizationUtils.AddTranslationText(tfCurrentScoreLabel, "{reward_current_score}");
    localizationUtils.AddTranslationText(tfTimeSavedLabel, "{reward_time_saved}");
    localizationUtils.AddTranslationText(tfEnergyLabel, "{reward_energy_saved}");
    localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");

    btContinue = mcPopupOffgame.getChildByName<MovieClip>("btContinue");
    localizationUtils.AddTranslationButton(btContinue, "{sp_continue}", LocalizedButton.Alignment.left, buttonsTextColor, true);

    mcLevel1 = mcPopupOffgame.getChildByName<MovieClip>("mcLevel1").getChildByName<MovieClip>("mcLevelBubble");
    mcLevel2 = mcPopupOffgame.getChildByName<MovieClip>("mcLevel2").getChildByName<MovieClip>("mcLevelBubble");
    mcLevel3 = mcPopupOffgame.getChildByName<MovieClip>("mcLevel3").getChildByName<MovieClip>("mcLevelBubble");
    mcHelicopterAnim = mcPopupOffgame.getChildByName<MovieClip>("mcHelicopterAnim");
    mcHelicopterAnim.visible = false;
    mcHelicopterAnim.gotoAndStop(1);
    mcReward500 = mcPopupOffgame.getChildByName<MovieClip>("mcReward500");
    mcReward500.gotoAndStop(1);
    mcReward500.visible = false;

    // Indexes 0–2 belong to the first area (jungle, 3 levels), 3–4 to the second (desert, 2) and
    // 5–6 to the third (artic, 2). rewardCurrentLevel becomes the 1-based position inside the
    // area: index 1 shows "2/3", index 4 shows "2/2".
    int finishedLevel = playerData.GetCurrentLevel();
    rewardCurrentLevel = playerData.GetCurrentLevel();
    Debug.Log("CURRENTLEVEL FINISHED: " + finishedLevel);
    switch (finishedLevel)
    {
      case 0:
      case 1:     
        rewardCurrentLevel++;
        mcLevel1.gotoAndStop("unlocked");
        mcLevel2.gotoAndStop("locked");
        mcLevel3.gotoAndStop("locked");
        localizationUtils.AddTranslationText(mcLevel1.getChildByName<TextField>("tfLevelLabel"), "{reward_level_jungle}  "+rewardCurrentLevel+"/3");
        localizationUtils.AddTranslationText(mcLevel2.getChildByName<TextField>("tfLevelLabel"), "{reward_level_locked}");
        localizationUtils.AddTranslationText(mcLevel3.getChildByName<TextField>("tfLevelLabel"), "{reward_level_locked}");
        break;
      case 2:        
        rewardCurrentLevel++;
        mcLevel1.gotoAndStop("completed");
        mcLevel2.gotoAndStop("locked");
        mcLevel3.gotoAndStop("locked");
        localizationUtils.AddTranslationText(mcLevel1.getChildByName<TextField>("tfLevelLabel"), "{reward_level_jungle}  "+rewardCurrentLevel+"/3");
        localizationUtils.AddTranslationText(mcLevel2.getChildByName<TextField>("tfLevelLabel"), "{reward_level_locked}");
        localizationUtils.AddTranslationText(mcLevel3.getChildByName<TextField>("tfLevelLabel"), "{reward_level_locked}");

        // Finishing the first area plays the helicopter up to "stop1", where the second area's
        // bubble turns unlocked with its own label.
        mcHelicopterAnim.gotoAndPlay(1);
        mcHelicopterAnim.visible = true;
        mcHelicopterAnim.addFrameScript("stop1", n => 
          {
            mcHelicopterAnim.gotoAndStop("stop1");
            mcLevel2.gotoAndStop("unlocked");    
            localizationUtils.AddTranslationText(mcLevel2.getChildByName<TextField>("tfLevelLabel"), "{reward_desert_unlocked}");
            mcLevel2.getChildByName<TextField>("tfLevelLabel").y = -mcLevel2.getChildByName<TextField>("tfLevelLabel").height*0.5f -45;
          });
        break;

      case 3:        
        rewardCurrentLevel = 1;
        mcLevel1.gotoAndStop("completed");
        mcLevel2.gotoAndStop("unlocked");
        mcLevel3.gotoAndStop("locked");
        localizationUtils.AddTranslationText(mcLevel1.getChildByName<TextField>("tfLevelLabel"), "{reward_jungle_completed}");
        localizationUtils.AddTranslationText(mcLevel2.getChildByName<TextField>("tfLevelLabel"), "{reward_level_desert}  "+rewardCurrentLevel+"/2");
        localizationUtils.AddTranslationText(mcLevel3.getChildByName<TextField>("tfLevelLabel"), "{reward_level_locked}");
        break;
      case 4:        
        rewardCurrentLevel = 2;
        mcLevel1.gotoAndStop("completed");
        mcLevel2.gotoAndStop("completed");
        mcLevel3.gotoAndStop("locked");
        localizationUtils.AddTranslationText(mcLevel1.getChildByName<TextField>("tfLevelLabel"), "{reward_jungle_completed}");
        localizationUtils.AddTranslationText(mcLevel2.getChildByName<TextField>("tfLevelLabel"), "{reward_level_desert}  "+rewardCurrentLevel+"/2");
        localizationUtils.AddTranslationText(mcLevel3.getChildByName<TextField>("tfLevelLabel"), "{reward_level_locked}");

        // Finishing the second area plays the helicopter from "start2" to "end" and then unlocks
        // the third area's bubble.
        mcHelicopterAnim.gotoAndPlay("start2");
        mcHelicopterAnim.visible = true;
        mcHelicopterAnim.addFrameScript("end", n => 
          {
            mcHelicopterAnim.gotoAndStop("end");
            mcLevel3.gotoAndStop("unlocked");
            localizationUtils.AddTranslationText(mcLevel3.getChildByName<TextField>("tfLevelLabel"), "{reward_artic_unlocked}");
            mcLevel3.getChildByName<TextField>("tfLevelLabel").y = -mcLevel3.getChildByName<TextField>("tfLevelLabel").height*0.5f -45;
          });
        break;
      case 5:        
        rewardCurrentLevel = 1;
        mcLevel1.gotoAndStop("completed");
        mcLevel2.gotoAndStop("completed");
        mcLevel3.gotoAndStop("unlocked");
        localizationUtils.AddTranslationText(mcLevel1.getChildByName<TextField>("tfLevelLabel"), "{reward_jungle_completed}");
        localizationUtils.AddTranslationText(mcLevel2.getChildByName<TextField>("tfLevelLabel"), "{reward_desert_completed}");
        localizationUtils.AddTranslationText(mcLevel3.getChildByName<TextField>("tfLevelLabel"), "{reward_level_artic}  "+rewardCurrentLevel+"/2");
        break;
      // For the last level rewardCurrentLevel stays at 6, and no label in this case uses it.
      case 6:
        mcLevel1.gotoAndStop("completed");
        mcLevel2.gotoAndStop("completed");
        mcLevel3.gotoAndStop("completed");
        localizationUtils.AddTranslationText(mcLevel1.getChildByName<TextField>("tfLevelLabel"), "{reward_jungle_completed}");
        localizationUtils.AddTranslationText(mcLevel2.getChildByName<TextField>("tfLevelLabel"), "{reward_desert_completed}");
        localizationUtils.AddTranslationText(mcLevel3.getChildByName<TextField>("tfLevelLabel"), "{reward_artic_completed}");
        break;
    }
    // Each label is centred on its own height and then raised by 45. The two helicopter frame
    // scripts above repeat this after they swap the text, because the new text can change the height.
    mcLevel1.getChildByName<TextField>("tfLevelLabel").y = -mcLevel1.getChildByName<TextField>("tfLevelLabel").height*0.5f -45;
    mcLevel2.getChildByName<TextField>("tfLevelLabel").y = -mcLevel2.getChildByName<TextField>("tfLevelLabel").height*0.5f -45;
    mcLevel3.getChildByName<TextField>("tfLevelLabel").y = -mcLevel3.getChildByName<TextField>("tfLevelLabel").height*0.5f -45;

    int gameScore = gameManager.Score;
    float gameTime = gameManager.GameplayTime;
    int gameHealth = (int)interfaceHealthValue;
    // Level total = game score + whole units of GameplayTime × 20 + health × 10. Example: score
    // 1200, GameplayTime 45.7 and health 80 give 1200 + 900 + 800 = 2900.
    int totalTimeScore = ((int)gameTime)*20;
    int totalHealthScore = gameHealth*10;
    int totalGameScore = gameScore+totalTimeScore+totalHealthScore;
    
    tfCurrentScore.text = gameScore.ToString();
    tfTimeSavedTime.text = StringUtils.MillisecondsToTime(gameTime).ToString();
    tfTimeSavedScore.text = totalTimeScore.ToString();
    tfEnergyValue.text = gameHealth.ToString()+"%";
    tfEnergyScore.text = (gameHealth*10).ToString();
    tfTotalScore.text = totalGameScore.ToString();

    // The level's total is saved here. Only an exactly full bar earns the extra 500, added and saved
    // again when the animation reaches "end", so leaving the page before that frame misses only those 500.
    playerData.SetTotalScore(totalGameScore);
    playerData.Save();
    gameManager.Score = playerData.GetTotalScore();
    if(gameHealth == 100)
    {
      mcReward500.visible = true;
      mcReward500.gotoAndPlay(1);
      mcReward500.addFrameScript("end", n => 
      {
      mcReward500.gotoAndStop("end");
      totalGameScore = totalGameScore+500;
      tfTotalScore.text = totalGameScore.ToString();
      playerData.SetTotalScore(totalGameScore);
      playerData.Save();
      gameManager.Score = playerData.GetTotalScore();
      });
    }
    // Progress advances only after the score is saved; NextLevel's result decides where Continue
    // leads, and the new index is saved as well.
    lastReward = playerData.NextLevel();
    playerData.Save();
  }
  private void OnRewardExec(FiniteStateMachine.FSMObject self, float time)
  {
    // Space does the same as Continue.
    if(Input.GetKeyDown(KeyCode.Space))
    {
      if(lastReward)
      {
        State = FinalRewardPage;
      }
      else
      {
        gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
      }
    }
  }
  private void OnRewardExit(FiniteStateMachine.FSMObject self, float time)
  {
	// Removes both the page and its help overlay, and nulls mcOffgameHelp so the next result page
	// builds its own.
	mcOffgame.visible = false;
	stage.removeChild(mcOffgame);
	stage.removeChild(mcOffgameHelp);
	mcOffgameHelp = null;
  Debug.Log("ON REWARD EXIT");
  }

  //############################################
  //#-----------------NEGATIVE REWARD PAGE-------#
  //############################################  
  private void OnNegRewardEnter(FiniteStateMachine.FSMObject self, float time)
  {
    Debug.Log("ON NEGATIVE REWARD ENTER");

    offgameSoundsManager.SendMessage("PlayMusic");
    // Failure page: the heading depends on whether time or energy ran out, and the total shown is
    // the score of the failed attempt.
    InitOffgame("negreward");    
    InitOffgameHelp();
    tfCampLabel = mcPopupOffgame.getChildByName<TextField>("tfLevelLabel");    
    tfTryAgainLabel = mcPopupOffgame.getChildByName<TextField>("tfTryAgainLabel");
    tfTotalScoreLabel = mcPopupOffgame.getChildByName<TextField>("tfTotalScoreLabel");
    tfTotalScore = mcPopupOffgame.getChildByName<TextField>("tfTotalScore");
    tfTotalScore.textFormat.color = rewardTextColor;   
    tfTotalScoreLabel.textFormat.color = rewardTextColor;   
    tfCampLabel.textFormat.color = rewardTextColor;  

    btTryAgain = mcPopupOffgame.getChildByName<MovieClip>("btTryAgain");
    localizationUtils.AddTranslationButton(btTryAgain, "{try_again}", LocalizedButton.Alignment.left, buttonsTextColor, true);
    if(gameManager.GameOverType == AC2_GameManager.GameOverTypes.Timeout)
      localizationUtils.AddTranslationText(tfCampLabel, "{time_s_up}");
    if(gameManager.GameOverType == AC2_GameManager.GameOverTypes.EnergyOut)
      localizationUtils.AddTranslationText(tfCampLabel, "{energy_finished}");

    localizationUtils.AddTranslationText(tfTryAgainLabel, "{neg_reward_failed}");

    tfTryAgainLabel.text = tfTryAgainLabel.text+"!";
    localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
    tfTotalScore.text = gameManager.Score.ToString();

    // The attempt's score goes to the highscore, while the game score falls back to the saved
    // total, so a retry starts from there.
    int attemptScore = gameManager.Score;
    gameManager.Score = playerData.GetTotalScore();
    // Try again and menu stay hidden until ShowContinueButtons reveals them.
    btTryAgain.visible = false;
    btMenu.visible = false;

    GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", attemptScore);
  }
  private void OnNegRewardExec(FiniteStateMachine.FSMObject self, float time)
  {
    // Space retries the level in the same scene when input is unlocked.
    if(Input.GetKeyDown(KeyCode.Space) && inputEnabled)
    {
      State = IngamePage; //NOLOAD
    }
  }
  private void OnNegRewardExit(FiniteStateMachine.FSMObject self, float time)
  {
	mcOffgame.visible = false;
	stage.removeChild(mcOffgame);
	stage.removeChild(mcOffgameHelp);
	mcOffgameHelp = null;
  Debug.Log("ON REWARD EXIT");
  }


  //############################################
  //#-----------------FINAL REWARD PAGE----------#
  //############################################  
  private void OnFinalRewardEnter(FiniteStateMachine.FSMObject self, float time)
  {
    Debug.Log("ON FINAL REWARD ENTER");
    // Stops the music and plays the end-game sound before building the final page.
    offgameSoundsManager.SendMessage("StopMusic");
    offgameSoundsManager.SendMessage("PlayEndGame");
    InitOffgame("finalreward");
    InitOffgameHelp();
    tfCampLabel = mcPopupOffgame.getChildByName<TextField>("tfLevelLabel");    
    tfTotalScoreLabel = mcPopupOffgame.getChildByName<TextField>("tfTotalScoreLabel");
    tfTotalScore = mcPopupOffgame.getChildByName<TextField>("tfTotalScore");

    tfCampLabel.textFormat.color = rewardTextColor;    
    tfTotalScoreLabel.textFormat.color = rewardTextColor;  
    tfTotalScore.textFormat.color = rewardTextColor; 
    tfCampLabel.multiline = true;
    localizationUtils.AddTranslationText(tfCampLabel , "{all_levels_completed}");
    localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
    tfTotalScore.text = gameManager.Score.ToString();    

    btPlayAgain = mcPopupOffgame.getChildByName<MovieClip>("btPlayAgain");
    localizationUtils.AddTranslationButton(btPlayAgain, "{play_again}", LocalizedButton.Alignment.left, buttonsTextColor, true);
    int finalScore = gameManager.Score;
    // Progress is cleared before the highscore is sent; finalScore keeps the final score.
    playerData.Reset();
    playerData.Save();
    // Play again and menu wait for ShowContinueButtons.
    btPlayAgain.visible = false;
    btMenu.visible = false;

    GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", finalScore);
  }
  private void OnFinalRewardExec(FiniteStateMachine.FSMObject self, float time)
  {
    if(Input.GetKeyDown(KeyCode.Space) && inputEnabled)
    {
      State = StartPage; //NOLOAD
    }

  }
  private void OnFinalRewardExit(FiniteStateMachine.FSMObject self, float time)
  {
      mcOffgame.visible = false;
      stage.removeChild(mcOffgame);
      stage.removeChild(mcOffgameHelp);
      mcOffgameHelp = null;
  Debug.Log("ON FINAL REWARD EXIT");
  // Leaving the final page also sends StopJingleSource to the offgame sound manager.
  offgameSoundsManager.SendMessage("StopJingleSource");
  }
  //############################################  
  //#-----------------INGAME PAGE----------------#
  //############################################  
  public void InitIngameNavBarButtons(MovieClip mc)
  {
    //Audio
    btSoundOff = mc.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btSoundOff"); 
    // Same binding as InitOffgameNavBarButtons, but the buttons sit inside the in-game clip's
    // mcNavBarIngame child.
    btSoundOn = mc.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btSoundOn");
    btHelp = mc.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btHelp");
    SetupButton(btHelp);
    btHelpEnabled = true;

    SetupButton(btSoundOff);
    SetupButton(btSoundOn);  
    btSoundOn.visible = SoundsManager.Instance.SoundsActive;
    btSoundOff.visible = !SoundsManager.Instance.SoundsActive;
  }
  public void HideNavBarButtons(MovieClip mc)
  {
    // Acts on the sound and help fields, which point at whichever page an Init...NavBarButtons
    // call bound last.
    btSoundOff.visible = btSoundOn.visible = btHelp.visible = false;
  }
  public void InitIngamePopup()
  {
    // The popup's buttons sit on different frames, so each set is looked up while the popup is
    // stopped on its frame: yes and no on frame 1, play on frame 2.
    mcPopupIngame = mcIngame.getChildByName<MovieClip>("mcPopupIngame");
    btYes = mcPopupIngame.getChildByName<MovieClip>("btYes");
    btNo = mcPopupIngame.getChildByName<MovieClip>("btNo");
    mcPopupIngame.gotoAndStop(1);
    SetupButton(btYes);
    SetupButton(btNo);
    mcPopupIngame.gotoAndStop(2);
    btPlayPopup = mcPopupIngame.getChildByName<MovieClip>("btPlayPopup");
    SetupButton(btPlayPopup);
    mcPopupIngame.visible = false;
  }
  protected void ShowPopup(string name, bool firstTime)
  {
    // Only a newly pushed popup pauses the master time, and only if it is not a tutorial; showing
    // an existing one again after a stack change pauses nothing.
    if(firstTime)
    {
      popups.AddLast(name);
      if(!IsAPopupTutorial(name))
        TimeManager.Instance.MasterSource.Pause();
    }
    // "tutorial" uses its own clip, other tutorial names hide both clips, and any other name is a
    // frame label of the shared popup clip.
    if(IsAPopupTutorial(name))
    	if("tutorial" == name)
	    {
	      mcPopupIngame.gotoAndStop("help");
	      mcPopupIngame.visible = false;
	      mcPopupTutorial.visible = true;
	    }
    	else 
    	{
	      mcPopupIngame.gotoAndStop("help");
	      mcPopupIngame.visible = false;
	      mcPopupTutorial.visible = false;
		}
    else
    {
      mcPopupIngame.gotoAndStop(name);
      mcPopupIngame.visible = true;
      mcPopupTutorial.visible = false;
	}

    Debug.Log("ShowPopup "+name);
    // Fills the texts for the chosen popup; the paused popup shows the play button, and the quit
    // popup hides it.
    switch(name)
    {
      case "paused":
        btPlayPopup.visible = true;
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfPopup"), "{ingame_paused}");
        break;
      case "quit":
        btPlayPopup.visible = false;
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfPopup"), "{ingame_quit}");
        break;
      case "help":
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp1"), "{help1}");
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp2"), "{tutorial_movewith}");
        break;
      case "first_tutorial":
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp1"), "{help1}");
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp2"), "{help2}");
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp3"), "{help3}");
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp4"), "{help4}");
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp5"), "{help5}");
        localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp6"), "{help6}");
        break;
      case "tutorial":
        localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp1"), "{help1}");
        localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<TextField>("tfHelp2"), "{tutorial_movewith}");
        break;
    }
    // The help button is disabled while a tutorial shows, and RemovePopup enables it again.
    if(IsAPopupTutorial(name))
      EnableBtnHelp(false);
  }
  public void ShowPopup(string name)
  {
    // An open popup is moved to the top and shown again without a second pause; a new one is
    // pushed and may pause time. Example: with [tutorial, paused], ShowPopup("tutorial") gives
    // [paused, tutorial] and time stays paused once.
    LinkedListNode<string> node = popups.Find(name);
    if(node != null)
    {
      popups.Remove(node);
      popups.AddLast(node);
      ShowPopup(name, false);
    }
    else
    {
      ShowPopup(name, true);
    }
  }
  public string RemovePopup()
  {
    // Pops the top popup and returns its name, or null when none is open.
    if(popups.Count==0)
      return null;
    string popupName = popups.Last.Value;
    popups.RemoveLast();
    mcPopupIngame.visible = false;
    switch(popupName)
    {
      case "paused":
        btPlayPopup.visible = false;
        break;
	    case "tutorial":
        mcPopupTutorial.visible = false;
        break;
      case "popup_tutorial":
        mcPopupTutorial.visible = false;
        break;
    }
    // Undoes what the push did: a non-tutorial popup resumes the master time, and a tutorial
    // re-enables help. Each non-tutorial push pauses once and each pop resumes once, so the two
    // stay balanced.
    if(!IsAPopupTutorial(popupName))
      TimeManager.Instance.MasterSource.Resume();
    if(IsAPopupTutorial(popupName))
      EnableBtnHelp(true);
    // The popup below, if any, is displayed again.
    if(popups.Count > 0)
      ShowPopup(popups.Last.Value, false);
    return popupName;
  }
  protected bool IsAPopupTutorial(string name)
  {
    // Any name containing "tutorial" counts, e.g. "tutorial", "first_tutorial" and
    // "popup_tutorial".
    return name.IndexOf("tutorial") > -1;
  }
  protected bool IsAQuitPopup(string name)
  {
    return name.IndexOf("quit") > -1;
  }
  private void RemoveAllPopupsExceptTutorial()
  {
    // Preferisco il tutorial degli altri
    string tut = null;

    // Pops every popup, resuming time for each non-tutorial one, then shows one tutorial again if
    // any was open. Popping goes from the top, so the last tutorial seen is the lowest one in the
    // stack.
    string popupName = null;
    while( (popupName = RemovePopup()) != null)
    {
      if(IsAPopupTutorial(popupName))
        tut = popupName;
    }
    if(tut != null)
      ShowPopup(tut);

  }


  //###############################
  // OFFGAME HELP
  //###############################

  
 


  public void RemoveAllEventFromButton(MovieClip m)
  {
    // Removes every press and hover listener, whatever handler added it.
    m.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
    m.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
    m.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
  }


  
  /// <summary>
  /// Listeners are added only when missing, so a page's buttons set up again do not stack handlers.
  /// </summary>
  public void SetupButton(MovieClip mc)
  {
    mc.gotoAndStop("up");
    if(!mc.hasEventListener(MouseEvent.MOUSE_DOWN))
      mc.addEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick); 
    if(!mc.hasEventListener(MouseEvent.MOUSE_ENTER))
      mc.addEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter); 
    if(!mc.hasEventListener(MouseEvent.MOUSE_LEAVE))
      mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);    
  }
  /// <summary>
  /// Removes only the OnBtnsClick family of handlers and shows the greyed "gh" frame.
  /// </summary>
  public void DisableButton(MovieClip mc)
  {
    mc.removeEventListener(MouseEvent.MOUSE_DOWN, OnBtnsClick); 
    mc.removeEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter); 
    mc.removeEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);    
    mc.gotoAndStop("gh");
  }

  public void CreateFlyier(FlyiersOptions flyierOptions)
  {
    MovieClip newFlyier = new MovieClip();
    switch(flyierOptions.type)
    {
      case FlyiersOptions.FlyierType.GoodEnd:
        newFlyier = new MovieClip(SWFPath + "mcSvolazTopBigAnimClass");
        break;
      case FlyiersOptions.FlyierType.BadEnd:
        newFlyier = new MovieClip(SWFPath + "mcSvolazTopBigAnimClass");
        break;
      case FlyiersOptions.FlyierType.Bonus:
        newFlyier = new MovieClip(SWFPath + "mcSvolazTopBigAnimClass");
        break;
      case FlyiersOptions.FlyierType.MoreTime:
        newFlyier = new MovieClip(SWFPath + "mcSvolazTimeClass");
        break;
      case FlyiersOptions.FlyierType.HurryUp:
        newFlyier = new MovieClip(SWFPath + "mcSvolazHurryUpClass");
        break;
      case FlyiersOptions.FlyierType.ReadyGo:
        newFlyier = new MovieClip(SWFPath + "mcSvolazTopMedAnimClass");
        break;
      case FlyiersOptions.FlyierType.Malus:
        newFlyier = new MovieClip(SWFPath + "mcSvolazTopMedAnimClass");
        break;      
      case FlyiersOptions.FlyierType.Text:
        newFlyier = new MovieClip(SWFPath + "mcSvolazTopMedAnimClass");
        break;
      case FlyiersOptions.FlyierType.Points:
        newFlyier = new MovieClip(SWFPath + "mcSvolazBottomSmallAnimClass");
        break;
    }
    // Positioned in the in-game clip's coordinates; the text key is then localized into the main
    // label and, when the clip has one, into its effects copy.
    newFlyier.x = flyierOptions.x;
    newFlyier.y = flyierOptions.y;
    if(!flyierOptions.flyierText.Equals(string.Empty))
    {
      localizationUtils.AddTranslationText(newFlyier.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), flyierOptions.flyierText);
      if(newFlyier.getChildByName<MovieClip>("mcTextFX") != null)
        localizationUtils.AddTranslationText(newFlyier.getChildByName<MovieClip>("mcTextFX").getChildByName<TextField>("tfLabel"), flyierOptions.flyierText);
    }    
    // Inserted at child index 8 of the in-game clip, so it sits at that depth among the HUD
    // children rather than on top.
    mcIngame.addChildAt(newFlyier, 8);
    newFlyier.gotoAndPlay(1);
    // Listed so that pause, resume and exit can reach it; StopFlyier removes it at its "end"
    // frame.
    flyiersList.Add(newFlyier);
    newFlyier.addFrameScript("end", StopFlyier);
  }
  /// <summary>
  /// Runs at a flyier's "end" frame: hides it, removes it from the list and detaches it from its
  /// parent.
  /// </summary>
  public void StopFlyier(CEvent evt)
  {
    MovieClip mc = evt.currentTarget as MovieClip;
    mc.gotoAndStop("end");
    mc.visible = false;
    flyiersList.Remove(mc);
    mc.parent.removeChild(mc);
  }
  /// <summary>
  /// Stopping each clip freezes its animation during a pause, and UnpauseFlyiers plays them on.
  /// </summary>
  private void PauseFlyiers()
  {
    if(flyiersList.Count > 0)
    {
      foreach(MovieClip flyier in flyiersList)
      {
        flyier.stop();
      }
    }
  }

  private void UnpauseFlyiers()
  {
    if(flyiersList.Count > 0)
    {
      foreach(MovieClip flyier in flyiersList)
      {
        flyier.play();
      }
    }
  }
  /// <summary>
  /// Shows or hides the score and time texts together with their labels.
  /// </summary>
  public void SetIngameInterfaceVisibility(bool visible = true)
  {
    tfScoreLabel.visible = visible  ;
    tfScore.visible = visible  ;
    tfTimeLabel.visible = visible  ;
    tfTime.visible = visible  ;
  }



  private void EnableBtnHelp(bool _enable)
  {
    // Acts only when the state changes.
    if(btHelpEnabled != _enable)
    {
      if(_enable)
        SetupButton(btHelp);
      else
        DisableButton(btHelp);
      btHelpEnabled = _enable;
    }
  }
  /// <summary>
  /// Same as EnableBtnHelp, for the quit button.
  /// </summary>
  private void EnableBtnQuit(bool _enable)
  {
    if(btQuitEnabled != _enable)
    {
      if(_enable)
        SetupButton(btQuit);
      else
        DisableButton(btQuit);
      btQuitEnabled = _enable;
    }
  }

  /// <summary>
  /// On a zipline the energy bar is hidden and the balance bar moves up 30; OnFinishZipline
  /// reverses both, so the two calls must come in pairs to keep the bar in place.
  /// </summary>
  private void OnStartZipline(Transform _ziplineHandleTr)
  {
    mcEnergyBar.visible = false;  
    mcTopBar.y = mcTopBar.y - 30;
  }
  private void OnFinishZipline() 
  { 
    mcEnergyBar.visible = true;  
    mcTopBar.y = mcTopBar.y + 30;
  }

  private void ArmEnergyEnded()
  {
    mcArmEnergyBar.visible = false;
  }

  /// <summary>
  /// Copies health and scales the orange bar to it: health 45 gives scaleX 0.45. The icon is
  /// "medium" above 30 and below 60, "empty" at 30 or less, and "full" at 60 and above.
  /// </summary>
  private void OnHealthChanged() 
  {
    interfaceHealthValue = healthManager.HealthValue;
    mcEnergyBar.getChildByName<MovieClip>("mcOrangeBar").scaleX = healthManager.HealthValue/100f;

    if(interfaceHealthValue < 60 && interfaceHealthValue > 30)
      mcSoldierStatus.gotoAndStop("medium");
    else if(interfaceHealthValue <= 30 )
    {
      mcSoldierStatus.gotoAndStop("empty");
    }
    else 
      mcSoldierStatus.gotoAndStop("full");
  }

  /// <summary>
  /// Full health always shows the "full" icon, without the threshold checks.
  /// </summary>
  private void OnMaxHealth()
  {
    interfaceHealthValue = healthManager.HealthValue;
    mcEnergyBar.getChildByName<MovieClip>("mcOrangeBar").scaleX = healthManager.HealthValue/100f;
    mcSoldierStatus.gotoAndStop("full");
  }
  /// <summary>
  /// Empty health zeroes the orange bar without reading its value.
  /// </summary>
  private void OnEmptyHealth() 
  {
    interfaceHealthValue = healthManager.HealthValue;
    mcEnergyBar.getChildByName<MovieClip>("mcOrangeBar").scaleX = 0;
    mcSoldierStatus.gotoAndStop("empty");
  }

  /// <summary>
  /// The red bar follows the delayed fake health, scaled from 0..100 to 0..1, while
  /// interfaceHealthValue takes the real value.
  /// </summary>
  private void OnSyncFakeToHealth()
  {
    interfaceHealthValue = healthManager.HealthValue;
    mcEnergyBar.getChildByName<MovieClip>("mcRedBar").scaleX = healthManager.fakeHealthValue/100f;
  }

  /// <summary>
  /// "arrows" shows the alternate-arrows hint and "x" the pump hint; any other text does nothing.
  /// </summary>
  private void ShowPumpInfoText(string _text)
  {
  	switch(_text)
  	{
  		case "arrows":
			mcAlternateArrows.visible = true;
  			break;
  		case "x":
			mcPumpX.visible = true;
  			break;
  	}
  }

  private void HidePumpInfoText()
  {
	mcAlternateArrows.visible = false;
	mcPumpX.visible = false;
  }

  private void ShowMud(float mudFactor)
  {
    // Below 0.5, each call darkens the dirt overlay by mudFactor while it is under full alpha, and
    // adds one drop if fewer than 6 are live.
    mcScreenDirt.visible = true;
    //INTERPOLATE SCREEN DIRT
    if(mudFactor<0.5f)
    {
      if(mcScreenDirt.alpha < 1.0f)
      {
        mcScreenDirt.alpha += mudFactor;
      }

      if(dropsCounter < 6)
        CreateMudDrop(UnityEngine.Random.Range(0, Screen.width), UnityEngine.Random.Range(0,Screen.height));
    }

    //  IF IS IN MUD DISABLE THE BAR
    if(mudFactor == 0.5f)
    {
      // At exactly 0.5, up to three drops are added without passing 6 in total (4 live drops allow
      // 2 more), and the overlay alpha is set to 0.5. Above 0.5 only the overlay is made visible.
      if(dropsCounter < 6)
      {
        for(int i=0; i<3 && dropsCounter < 6;i++)
          CreateMudDrop(UnityEngine.Random.Range(0, Screen.width), UnityEngine.Random.Range(0,Screen.height));
      }
      mcScreenDirt.alpha = mudFactor;
    }
  }

  /// <summary>
  /// Each drop is counted, placed at the given screen point at child index 8 and listed like a
  /// flyier; StopDrops undoes all three.
  /// </summary>
  public void CreateMudDrop(int x, int y)
  {
    dropsCounter ++;
    MovieClip newFlyier = new MovieClip(SWFPath + "mcDirtDropAnimClass");
    newFlyier.x = x;
    newFlyier.y = y;
    mcIngame.addChildAt(newFlyier, 8);
    newFlyier.gotoAndPlay(1);
    flyiersList.Add(newFlyier);
    newFlyier.addFrameScript("end", StopDrops);
  }
  public void StopDrops(CEvent evt)
  {
    MovieClip mc = evt.currentTarget as MovieClip;
    mc.gotoAndStop("end");
    mc.visible = false;
    flyiersList.Remove(mc);
    mc.parent.removeChild(mc);
    dropsCounter --;
  }

  private void OnIngameEnter(FiniteStateMachine.FSMObject self, float time)
  {
    Debug.Log("<<<<<<<<<< INGAME PAGE >>>>>>>>>>"+ offgameSoundsManager);
    // INITIALIZE VARIABLES

    dropsCounter = 0;
    // Every entry, including a retry in the same scene, starts the HUD from scratch: full health,
    // no drops, a new in-game clip and an empty flyier list.
    interfaceHealthValue = 100;
    // Needs an object tagged Player with PlayerKinematics, InputsPumpManager, HealthManager,
    // MudController and ArmEnergyController, which the HUD reads every frame.
    player = GameObject.FindGameObjectWithTag("Player");
    playerKinematic = player.GetComponent<PlayerKinematics>();

    offgameSoundsManager.SendMessage("StopMusic");
    soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_SoundsManager>();

    pumpManager = player.GetComponent<InputsPumpManager>();
    healthManager = player.GetComponent<HealthManager>();
    mudController = player.GetComponent<MudController>();
    armEnergyContr = player.GetComponent<ArmEnergyController>();
    mcIngame = new MovieClip(SWFPath + "mcIngameClass");
    InitIngameNavBarButtons(mcIngame);
    soundsManager.SendMessage("PlayIngameMusic");
    soundsManager.SendMessage("PlayAmbientSounds");
    MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
    stage = MovieClipOverlayCameraBehaviour.instance.stage; 
    flyiersList = new List<MovieClip>();
    mcNorronorLogo = mcIngame.getChildByName<MovieClip>("mcNorronorLogo");
    if (!mcNorronorLogo.hasEventListener(MouseEvent.CLICK))
      mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);

    mcAlternateArrows = mcIngame.getChildByName<MovieClip>("mcAlternateArrows");
    mcPumpX = mcIngame.getChildByName<MovieClip>("mcPumpX");

    localizationUtils.AddTranslationText(mcAlternateArrows.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), "{ingame_tutorialflyier1}");
    localizationUtils.AddTranslationText(mcPumpX.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), "{ingame_tutorialflyier2}");
    mcAlternateArrows.visible = false;
    mcPumpX.visible = false;

    mcPopupTutorial = mcIngame.getChildByName<MovieClip>("mcPopupTutorial");
    mcPopupTutorial.visible = false;
    btPlayTutorial = mcPopupTutorial.getChildByName<MovieClip>("btPlayTutorial");
    SetupButton(btPlayTutorial);

    mcScreenDirt = mcIngame.getChildByName<MovieClip>("mcScreenDirt");
    mcScore = mcIngame.getChildByName<MovieClip>("mcScore");
    mcTopBar = mcIngame.getChildByName<MovieClip>("mcTopBar");
    // Fixed HUD positions; the zipline handlers move the top bar relative to this 50.
    mcTopBar.y = 50;
    mcGreenBar = mcTopBar.getChildByName<MovieClip>("mcGreenBar");
    mcOrangeBar = mcTopBar.getChildByName<MovieClip>("mcOrangeBar");
    mcBalanceArrow = mcTopBar.getChildByName<MovieClip>("mcSlider");

    mcSideBar = mcIngame.getChildByName<MovieClip>("mcSideBar");
    mcSideBar.x = 100;

    mcEnergyBar = mcIngame.getChildByName<MovieClip>("mcEnergyBar");
    localizationUtils.AddTranslationText(mcTopBar.getChildByName<TextField>("tfLabel"),"{keep_balance}");

    mcSoldierStatus = mcEnergyBar.getChildByName<MovieClip>("mcSoldierStatus");
    mcProgressBar = mcIngame.getChildByName<MovieClip>("mcProgressBar");
    mcArmEnergyBar = mcIngame.getChildByName<MovieClip>("mcArmEnergyBar");
    mcArmEnergyBar.x = 110;
    mcArmIcon = mcArmEnergyBar.getChildByName<MovieClip>("mcIcon");
    mcArmIcon.gotoAndStop("white");
    mcArmEnergyBar.visible = false;

    mcScreenDirt.visible = false;
    mcScreenDirt.alpha = 0;    
    mcGreenBar.gotoAndStop(1);
    mcOrangeBar.gotoAndStop(1); 
    // The balance bar starts hidden, with both zones at frame 1.
    SetupBalanceBar(false, 1, 1);
    mcSideBar.gotoAndStop(1);
    mcProgressBar.gotoAndStop(1);
    mcSideBar.visible = pumpManager.PumpActive;
    // Stores the full scale of the orange energy bar.
    energyBarXScaleMaxValue = mcEnergyBar.getChildByName<MovieClip>("mcOrangeBar").scaleX;

    tfPumpInfo = mcSideBar.getChildByName<MovieClip>("mcPumpLabel").getChildByName<TextField>("tfPumpInfo");
    tfTimeLabel = mcIngame.getChildByName<MovieClip>("mcTime").getChildByName<TextField>("tfTimeLabel");
    tfTime = mcIngame.getChildByName<MovieClip>("mcTime").getChildByName<TextField>("tfTime");
    tfScoreLabel = mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScoreLabel");
    tfScore = mcScore.getChildByName<TextField>("tfScore");
    tfCampLabel = mcScore.getChildByName<TextField>("tfCampLabel");
    tfCamp = mcScore.getChildByName<TextField>("tfCamp");

    tfScore.textFormat.color = ingameTextColor;
    tfTime.textFormat.color = ingameTextColor;    
    tfCamp.textFormat.color = ingameTextColor;
    tfPumpInfo.textFormat.color = ingameTextColor;
    localizationUtils.AddTranslationText(tfScoreLabel, "{hud_score}");
    localizationUtils.AddTranslationText(tfTimeLabel, "{hud_time}");
    localizationUtils.AddTranslationText(tfCampLabel, "{hud_level}");
    localizationUtils.AddTranslationText(tfPumpInfo, "{ingame_tutorialflyier2}");
    tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime);
    tfScore.text = gameManager.Score.ToString();
    // The level number shown is 1-based.
    tfCamp.text = (playerData.GetCurrentLevel()+1).ToString();
    // The HUD goes on the stage before the popups are set up and the tutorial is shown.
    stage.addChild(mcIngame);
    //Popup ingame
    InitIngamePopup();

    // BUTTONS
    btPlay = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btPlay");
    btPause = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btPause");
    btQuit = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btQuit");
    SetupButton(btPlay);
    SetupButton(btPause);
    SetupButton(btQuit);
    btQuitEnabled = true;

    btPlay.visible = false;
    // A new session starts on every entry, and then the tutorial popup is pushed; as a tutorial,
    // it does not pause time.
    gameManager.SendMessage("NewSession");
    //show in ingame popup, visto che _anchE_ il tutorial online ha la sua barra di navigazione
    ShowPopup("tutorial");
    startPlayerPositionZ = player.transform.position.z;
    // Without a LevelEnd object the end point is set to z 100000, so progress stays near 0.
    GameObject levelEnd = GameObject.FindGameObjectWithTag("LevelEnd");
    if(levelEnd != null)
    {
      finalPlayerPositionZ = levelEnd.transform.position.z;
    }
    else
      finalPlayerPositionZ = 100000;

    mcSoldierStatus.gotoAndStop("full");

    // Asks the Interface object to fade in over 0.5.
    GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade",new UIFader.FadeMessage(UIFader.FadeType.FadeIn , 0.5f));
  }

  /// <summary>
  /// Sets the widths of the green and yellow zones by frame number on the two bars.
  /// </summary>
  public void SetupBalanceBar(bool _visible, int _greenZoneWidth = 1, int _yellowZoneWidth = 1)
  {
    mcTopBar.visible = _visible;
    mcGreenBar.gotoAndStop(_greenZoneWidth);
    mcOrangeBar.gotoAndStop(_yellowZoneWidth);
  }

  /// <summary>
  /// Places the slider at the given x inside the top bar.
  /// </summary>
  public void UpdateBalanceBar(int _value)
  {
    mcBalanceArrow.x = _value;
  }

  /// <summary>
  /// Shows or hides the arm bar and resets its icon to white.
  /// </summary>
  public void EnergyArmControllerStarted(bool _visible)
  {
    mcArmEnergyBar.visible = _visible;
    mcArmIcon.gotoAndStop("white"); 
  }

  private void HideShowIngame(bool _visible)
  {
    mcIngame.getChildByName<MovieClip>("mcTime").visible = _visible;
    mcIngame.getChildByName<MovieClip>("mcScore").visible = _visible;
  }

  private void OnIngameExec(FiniteStateMachine.FSMObject self, float time)
  {
    // Uses the master source's delta, so the mud fade stops while the game is paused.
    float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;

    if(Input.GetKeyDown(KeyCode.P))
    {  
      // P toggles pause: while paused it closes every popup except a tutorial, otherwise it opens
      // the paused popup.
      if(TimeManager.Instance.MasterSource.IsPaused)
        RemoveAllPopupsExceptTutorial();
      else
        ShowPopup("paused");
    }

    //GESTION OF LEVELPROGRESS
    progressZ = ((player.transform.position.z - startPlayerPositionZ) / (finalPlayerPositionZ - startPlayerPositionZ));
    // Progress 0..1 becomes frame 1..101: start z 0, end z 200 and the player at 50 give 0.25 and
    // frame 26.
    mcProgressBar.gotoAndStop((int)(progressZ*100+1));
    // CountDown

    tfTime.text = StringUtils.MillisecondsToTime(gameManager.GameplayTime);

	float totalTime = TimeManager.Instance.MasterSource.TotalTime;
    // pump INFO
    if(pumpManager.PumpActive && !playerKinematic.IsCrawling && !playerKinematic.IsClimbing && !playerKinematic.IsLadding && !playerKinematic.IsGrabRoping)
    {
      // The pump bar shows the pump value as a frame (0.42 gives frame 42) only while pumping and
      // not crawling, climbing, on a ladder or on a rope, and it records when it last did so.
      mcSideBar.visible = true;
      mcSideBar.gotoAndStop((int)(pumpManager.PumpValue*100));
      pumpActiveTimer = TimeManager.Instance.MasterSource.TotalTime;
    }
    else if(totalTime - pumpActiveTimer > pumpActivePeriod && pumpActiveTimer > 0)
    {
      // Once pumping has stopped for more than 0.3 s of master time, the bar resets and hides; -1
      // marks the timer idle.
      mcSideBar.gotoAndStop(1);
      pumpActiveTimer = -1;
      mcSideBar.visible = false;
    }

    // MANAGE HEALTH INTERFACE
    if(healthManager.IsFakeBarMoving)
    {
      // The red bar is updated only while the fake health is moving.
      mcEnergyBar.getChildByName<MovieClip>("mcRedBar").scaleX = healthManager.FakeHealtValue/100f;
    }

    // MANAGE MUD FACTOR
    if(mcScreenDirt.visible && !mudController.IsInMud)
    {
      // Outside mud, the visible overlay fades by hideMudFactor per second of master time.
      mcScreenDirt.alpha -= deltaTime * hideMudFactor;
    }

    //ARM ENERGY TIMER
    if(mcArmEnergyBar.visible && armEnergyContr.EnergyValue < 0.4f && totalTime - armBlinkTimer > armBlinkTime)
    {
      // Below 0.4 arm energy the icon swaps colour, and the next swap waits energy + 0.05 s: every
      // 0.35 s at 0.3 energy and every 0.15 s at 0.1, so it blinks faster as energy runs out.
      armBlinkTimer = totalTime;
      mcArmIcon.gotoAndStop(mcArmIcon.currentLabel.Equals("white") ? "red" : "white"); 
      armBlinkTime = armEnergyContr.EnergyValue+0.05f ;
  } 
  // HURRY UP TIMER
  if(gameManager.GameplayTime <=16 &&  tfTime.textFormat.color != Color.red)
  {
    // At 16 or less the time text turns red; the colour is checked first, so it is set only once.
    tfTime.textFormat.color = Color.red;
  }
}
  private void OnIngameExit(FiniteStateMachine.FSMObject self, float time)
  {
    Debug.Log("INGAME EXIT");
    // Hides and detaches every flyier and drop, clears the list, removes the HUD, resets the level
    // and stops all game sounds.
    if(flyiersList.Count > 0)
    {
      foreach(MovieClip flyier in flyiersList)
      {
        flyier.visible = false;
        stage.removeChild(flyier);
      }
    }
    flyiersList.Clear();
	stage.removeChild(mcIngame);
    LevelRoot.Instance.BroadcastMessage("OnReset");
    soundsManager.SendMessage("StopAllSources");    
  }

  private void OnBtnsClick(CEvent evt)
  {
    // Press handler for HUD, popup and nav buttons, chosen by clip name; it records the press time
    // but does not check inputEnabled.
    MovieClip mc = evt.currentTarget as MovieClip;
    mc.gotoAndStop("dn");
    lastClickPressTime = TimeManager.Instance.MasterSource.TotalTime;
    switch(mc.name)
    {
      // The visible sound button shows the current state, so pressing btSoundOff turns sounds and
      // music on and swaps to btSoundOn; the help overlay's copies are kept in step when it
      // exists.
      case "btSoundOff":
        btSoundOff.visible = false;
        btSoundOn.visible = true;
        if(btHelpSoundOff != null)
        {
          btHelpSoundOff.visible = false;
          btHelpSoundOn.visible = true;
        }
        SoundsManager.Instance.SoundsActive = true;
        SoundsManager.Instance.MusicActive = true;
        break;
      case "btSoundOn":
        btSoundOff.visible = true;
        btSoundOn.visible = false;
        if(btHelpSoundOff != null)
        {
          btHelpSoundOff.visible = true;
          btHelpSoundOn.visible = false;
        }
        SoundsManager.Instance.SoundsActive = false;
        SoundsManager.Instance.MusicActive = false;
        break;
      case "btHelp":
        offgameSoundsManager.SendMessage("PlayClick"); 
        // Help depends on the page: the start page shows its hidden help page and disables the
        // help button, the game opens the help popup, and the result pages show their help
        // overlay.
        if(State == StartPage)
        {
          mcOffgame.visible = true;
          InitOffgameNavBarButtons(mcOffgame);
          EnableBtnHelp(false);
          if(btHelp != null)
          {
            btHelp.visible = false;
          }
        }
        else if(State == IngamePage)
        {
          mcPopupIngame.gotoAndStop("help");
          ShowPopup("help");
        }
		    else
        {
          ShowOffgameHelp();
        }
        break;
      // Yes on the quit popup closes every popup, resuming time for each non-tutorial one, and
      // then returns to the start page.
      case "btYes":
        while(RemovePopup() != null);
        State = StartPage;  //noload
        break;
      case "btNo":
        RemovePopup();
        break;
      case "btPlayPopup":
      case "btPlayTutorial":
        // Closes the top popup; if it was a tutorial, every object under LevelRoot is told that
        // play was pressed.
        string popName = RemovePopup();
        if(IsAPopupTutorial(popName))
        {
          //poipup_tutorial non è parte del fsm, ciononostante lo notifico quando chiuso
          LevelRoot.Instance.BroadcastMessage("OnInterfacePlayPressed");
          }
        break;
      case "btPlay":
        // Play closes the popup stack but keeps a tutorial.
        RemoveAllPopupsExceptTutorial();        
        break;
      case "btPause":
        ShowPopup("paused");
        break;
      case "btQuit":
        ShowPopup("quit");
        break;
    }
  }
  /// <summary>
  /// Hover frames: "ov" on enter and "up" on leave.
  /// </summary>
  private void OnBtnsEnter(CEvent evt)
  {
    MovieClip mc = evt.currentTarget as MovieClip;
    mc.gotoAndStop("ov");
  }
  private void OnBtnsLeave(CEvent evt)
  {
    MovieClip mc = evt.currentTarget as MovieClip;
    mc.gotoAndStop("up");
  }



private void InitOffgameHelp()
{
  // Builds a second offgame clip as a help overlay for the result pages, with its own sound
  // buttons, a hidden menu and help button, six help texts and a back button. It is added to the
  // stage hidden, and the page's exit handler removes it.
  mcOffgameHelp = new MovieClip(SWFPath+ "mcOffgameClass");
  mcPopupOffgameHelp = mcOffgameHelp.getChildByName<MovieClip>("mcPopupOffgame");
  mcPopupOffgameHelp.gotoAndStop("help");
  //Audio
  btHelpSoundOff = mcOffgameHelp.getChildByName<MovieClip>("btSoundOff"); 
  btHelpSoundOn = mcOffgameHelp.getChildByName<MovieClip>("btSoundOn");
  btHelpMenu = mcOffgameHelp.getChildByName<MovieClip>("btMenu"); 
  btHelpHelp = mcOffgameHelp.getChildByName<MovieClip>("btHelp");  
  btHelpMenu.visible = false;
  SetupOffgameButton(btHelpMenu);
  SetupButton(btHelpSoundOff);
  SetupButton(btHelpSoundOn);  
  btHelpSoundOn.visible = SoundsManager.Instance.SoundsActive;
  btHelpSoundOff.visible = !SoundsManager.Instance.SoundsActive;

  tfOffgameHelp1 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp1");  
  tfOffgameHelp2 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp2");  
  tfOffgameHelp3 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp3");  
  tfOffgameHelp4 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp4");  
  tfOffgameHelp5 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp5");  
  tfOffgameHelp6 = mcPopupOffgameHelp.getChildByName<TextField>("tfHelp6");  
  localizationUtils.AddTranslationText(tfOffgameHelp1, "{help1}");
  localizationUtils.AddTranslationText(tfOffgameHelp2, "{help2}");
  localizationUtils.AddTranslationText(tfOffgameHelp3, "{help3}");
  localizationUtils.AddTranslationText(tfOffgameHelp4, "{help4}");
  localizationUtils.AddTranslationText(tfOffgameHelp5, "{help5}");
  localizationUtils.AddTranslationText(tfOffgameHelp6, "{help6}");


  btHelpBack = mcPopupOffgameHelp.getChildByName<MovieClip>("btBack");
  localizationUtils.AddTranslationButton(btHelpBack, "{back}", LocalizedButton.Alignment.left, buttonsTextColor);    
  btHelpHelp.visible = false;
  stage.addChild(mcOffgameHelp);
  mcOffgameHelp.visible = false;
}
private void ShowOffgameHelp()
{
  mcOffgameHelp.visible = true;
}


  private void HideOffgameHelp()
  {
    mcOffgameHelp.visible = false;
  }

  /// <summary>
  /// Reveals the exit buttons of a result page and does nothing on the start page: menu always,
  /// play again on the final page, try again on the failure page; the reward page already shows
  /// Continue.
  /// </summary>
  public void ShowContinueButtons()
  {
    if(State == StartPage)
    {
      return;
    }
    btMenu.visible = true;
    if(State == FinalRewardPage)
    {
      btPlayAgain.visible = true;
    }
    else if(State == NegRewardPage)
    {
      btTryAgain.visible = true;
    }
  }
  /// <summary>
  /// Blocks the handlers that check inputEnabled until UnlockInput is called.
  /// </summary>
  public void LockInput()
  {
    inputEnabled = false;
  }
  public void UnlockInput()
  {
    inputEnabled = true;
  }
}
