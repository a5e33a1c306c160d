/*
 * Runs the level clock and end-of-run rules. Update counts gameplayTime down while no game-over
 * type is set and the camera is not in the slideshow. It turns a zero timer or empty health into a
 * game-over type only once the player is grounded. A game-over seen while Running is broadcast
 * once, as OnTimeout or OnEnergyFinished, and moves the state to HappySad. Bonuses, respawns and
 * finish messages adjust score, time and the game-over type.
 */
using UnityEngine;

public class AC2_GameManager : MonoBehaviour
{
	public enum GameStates
	{
		WaitStart,
		Slideshow,
		Running,
		HappySad
	}
	
	public enum GameOverTypes
	{
		None,
		Timeout,
		EnergyOut,
		Finished
	}
	
	public GameStates GameState { get { return this.gameState; } }
	
	public float GameplayTime { get { return this.gameplayTime; } }
	
	public GameOverTypes GameOverType { get { return this.gameOverType; } }
	
	public int Score { get { return this.score; } set { this.score = value; } }
	
	public float StartGameplayTime { get { return this.startGameplayTime; } }
	
	protected int score;
	
	protected bool hurryUpPlayed;
	
	protected AC2_CameraManager cameraManager;
	protected AC2_Interface interfaces;
	protected AC2_CameraStates cameraStates;
	protected AC2_SoundsManager soundsManager;
	
	protected PlayerKinematics kinematics;
	
	protected GameObject playerRef;
	
	protected GameStates gameState;
	
	protected float gameplayTime;
	
	protected GameOverTypes gameOverType;
	
	protected bool healthFinished;
	
	protected bool timeOutWarned;
	protected bool firstFrame = true;
	
	protected float startGameplayTime = -1;

    /// <summary>
    /// Gates Update: Start clears it when the platform check returns true. Until it is true,
    /// nothing in Update runs, not even the first-frame setup.
    /// </summary>
    public bool canProcede;
	
	private void OnBonusHit(Bonus.BonusTypes bonusType)
	{
		switch (bonusType)
		{
		case Bonus.BonusTypes.money:
			this.AddToScore(200);
			this.interfaces.SendMessage("CreateFlyier", new AC2_Interface.FlyiersOptions(AC2_Interface.FlyiersOptions.FlyierType.Points, "200", (int)(UnityEngine.Screen.width * 0.5f), (int)(UnityEngine.Screen.height * 0.5f)));
			break;
		case Bonus.BonusTypes.detonate:
			this.AddToScore(500);
			this.interfaces.SendMessage("CreateFlyier", new AC2_Interface.FlyiersOptions(AC2_Interface.FlyiersOptions.FlyierType.Points, "500", (int)(UnityEngine.Screen.width * 0.5f), (int)(UnityEngine.Screen.height * 0.5f)));
			break;
		case Bonus.BonusTypes.time:
			// Adds 15 s and resets the game-over type to None, so the countdown in Update runs
			// again even after a timeout was set.
			this.gameplayTime += 15f;
			this.gameOverType = GameOverTypes.None;
			this.interfaces.SendMessage("CreateFlyier", new AC2_Interface.FlyiersOptions(AC2_Interface.FlyiersOptions.FlyierType.MoreTime, "+15''", (int)(UnityEngine.Screen.width * 0.5f), (int)(UnityEngine.Screen.height * 0.5f)));
			break;
		}
	}
	
	private void AddToScore(int scoreToAdd)
	{
		this.score += scoreToAdd;
		this.interfaces.SendMessage("UpdateScore", this.score);
	}
	
	private void CheatGamplayLittleTime()
	{
		this.gameplayTime = 5f;
	}
	
	private void CheatGamplayBigTime()
	{
		this.gameplayTime = 600f;
	}
	
	private void OnEmptyHealth()
	{
		this.healthFinished = true;
	}
	
	private void StartGameplay()
	{
		this.startGameplayTime = TimeManager.Instance.MasterSource.TotalTime;
		this.interfaces.SendMessage("HideShowIngame", true);
		LevelRoot.Instance.BroadcastMessage("OnStartGameplay", SendMessageOptions.DontRequireReceiver);
	}
	
	private void InitializeSession()
	{
		// Sets the time limit from the loaded scene name, with 200 s for any scene not listed.
		switch (Application.loadedLevelName)
		{
			
			case "level_1":
				
				gameplayTime = 120f;
				break;
				 
			case  "level_2":
				
				gameplayTime = 120f;
				break;
				
			case  "level_3":
				
				gameplayTime = 110f;
				break;
				
			case "level_4":
				
				gameplayTime = 110f;
				break;
				
			case "level_5":
				
				gameplayTime = 90f;
				break;
				
			case "level_6":
				
				gameplayTime = 120f;
				break;
				
			case "level_7":
				
				gameplayTime = 120f;
				break;
				
			default:
				gameplayTime = 200f;
				break;
		}
		
		// Resets the start time and the hurry-up flag, so the hurry-up warning can play again this
		// session.
		startGameplayTime = -1f;
		hurryUpPlayed = false;
		LevelRoot.Instance.BroadcastMessage("OnInitSession", SendMessageOptions.DontRequireReceiver);
	}
	
	private void NewSession()
	{
		InitializeSession();
		LevelRoot.Instance.BroadcastMessage("OnSlideShow");
		// The state becomes Running while the camera sits in the slideshow. The countdown skips
		// the slideshow camera state, so the clock starts only once the camera leaves it.
		gameState = GameStates.Running;
		gameOverType = GameOverTypes.None;
		healthFinished = false;
		cameraManager.SendMessage("OnStartSlideShow");
	}
	
	private void OnReset()
	{
		// WaitStart makes Update return before the countdown. gameOverType and the timer are left
		// for NewSession to reset.
		this.gameState = GameStates.WaitStart;
		SoundsManager.Instance.SendMessage("StopMusicSource");
		LevelRoot.Instance.BroadcastMessage("OnSlideShow");
		transform.gameObject.GetComponent<ObstaclesManager>().ResetObstacles();
		this.healthFinished = false;
		this.timeOutWarned = false;
	}
	
	private void OnRespawn()
	{
		// Each respawn costs 5 s: 12 becomes 7 with a -5'' flyer. Exactly 5 or less drops to 0 and
		// sets Timeout, which the next Update in Running broadcasts.
		if (this.gameplayTime > 5f)
		{
			this.gameplayTime -= 5f;
			this.interfaces.SendMessage("CreateFlyier", new AC2_Interface.FlyiersOptions(AC2_Interface.FlyiersOptions.FlyierType.Malus, "-5''", (int)(UnityEngine.Screen.width * 0.5f), (int)(UnityEngine.Screen.height * 0.5f)));
		}
		else
		{
			this.gameplayTime = 0f;
			this.gameOverType = GameOverTypes.Timeout;
		}
	}
	
	private void Freeze()
	{
		this.gameState = GameStates.WaitStart;
	}
	
	private void OnFinished()
	{
		this.gameOverType = GameOverTypes.Finished;
	}
	
	private void OnFinishedGame()
	{
		this.gameOverType = GameOverTypes.Finished;
	}
	
	private void OnLevelStarted_Managers(AC2_Interface.StartLevelMessage message)
	{
		LevelRoot.Instance.Initialize();
		
        UnityEngine.Debug.Log("GAME MAnAGER ONLEVEL STARTED" + message.goToStartPage + "interfaces");
		
        // OnLevelStarted is broadcast before the references are cached; the camera components
        // fetch this manager in that message. The cached camera, player and sound references are
        // needed by Update and NewSession.
        LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");
		
		this.cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_CameraManager>();
		this.cameraStates = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_CameraStates>();
		this.playerRef = GameObject.FindGameObjectWithTag("Player");
		this.kinematics = this.playerRef.GetComponent<PlayerKinematics>();
		this.soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_SoundsManager>();
		
	}
	
	private void Awake()
	{
		this.interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_Interface>();
	}
	
	private void Start()
	{
        if (NorronorAPIManager.IsOnNorronor() == true)
        {
            canProcede = false;
        }
        else
        {
            canProcede = true;
        }
	}
	
	private void Update()
	{
        if (!canProcede)
        {
            return;
        }
		// First-frame setup runs here rather than in Start, so it waits until canProcede allows
		// it. It passes true as the start-page flag.
		if (firstFrame == true)
		{
			this.OnLevelStarted_Managers(new AC2_Interface.StartLevelMessage(this.interfaces.CurrentLevel, true));
			GameObject.FindGameObjectWithTag("Interface").SendMessage("StartInterface");	
			firstFrame = false;
		}
		
		if (this.gameState == GameStates.WaitStart)
		{
			return;
		}
		
		if (this.gameOverType == GameOverTypes.None && this.cameraManager.CamState != AC2_CameraManager.CamStates.slideshow)
		{
			this.gameplayTime -= TimeManager.Instance.MasterSource.DeltaTime;
			// Clamped at 0. onGround excludes vaulting and counts hanging on a liana as ground.
			this.gameplayTime = UnityEngine.Mathf.Max(0f, this.gameplayTime);
			bool onGround = (!this.kinematics.IsVaulting && (this.kinematics.IsOnGround || this.kinematics.IsLianaing));
			
			if (this.gameplayTime <= 0f)
			{
				// At zero, the timeout is set only on ground. In the air, OnTimeOutWarning is
				// broadcast once until OnReset clears timeOutWarned, and the check repeats each
				// frame until the player lands.
				if (onGround == true)
				{
					UnityEngine.Debug.Log("TIME OUT!!");
					this.gameOverType = GameOverTypes.Timeout;
				}
				else if (this.timeOutWarned == false)
				{
					LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeOutWarning");
					this.timeOutWarned = true;
				}
			}
			
			// Plays once per session at 16 s or less, and only while no game-over type is set.
			if (this.gameplayTime <= 16f && this.hurryUpPlayed == false)
			{
				UnityEngine.Debug.Log("HURRY UP!");
				this.interfaces.CreateFlyier(new AC2_Interface.FlyiersOptions(AC2_Interface.FlyiersOptions.FlyierType.HurryUp, "{ingame_hurryup}", (int)(UnityEngine.Screen.width * 0.5f), (int)(UnityEngine.Screen.height * 0.25f)));
				this.soundsManager.SendMessage("PlayGeneralGameSound", AC2_SoundsManager.GeneralGameSounds.hurry_up);
				
				this.hurryUpPlayed = true;
			}
			
			if (this.healthFinished && onGround == true)
			{
				this.gameOverType = GameOverTypes.EnergyOut;
			}
		}
		
		// Requiring Running makes each broadcast happen once, since the state moves to HappySad
		// right after.
		if (this.gameOverType == GameOverTypes.Timeout && this.gameState == GameStates.Running)
		{
			LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
			this.gameState = GameStates.HappySad;
		}
		
		if (this.gameOverType == GameOverTypes.EnergyOut && this.gameState == GameStates.Running)
		{
			LevelRoot.Instance.gameObject.BroadcastMessage("OnEnergyFinished");
			this.gameState = GameStates.HappySad;
		}
	}
}
