/*
 * Drives the main camera's state machine from gameplay messages. Each handler picks a CamStates
 * value and either sets the FiniteStateMachine directly or goes through InterpolateToState, which
 * stores the target in InterpolateState and enters the interpolate state. The isFinished and
 * isOnGround flags hold an end-of-run event that arrives while the player is airborne;
 * OnPlayerOnGround later replays it through OnFinished. The gameManager reference is set only by
 * the OnLevelStarted message, so the handlers that read GameOverType need that message to have
 * arrived first.
 */
using System;
using UnityEngine;

public class AC2_CameraManager : MonoBehaviour
{
	public enum CamStates
	{
		follow,
		trick,
		happy,
		slideshow,
		slide,
		superRun,
		interpolate,
		respawn,
		obstacleCamera,
		finalCamera
	}
	
	public enum SubCamStates
	{
		barbedWire,
		balanceBar,
		ladderStair,
		flagPole
	}
	
	/// <summary>
	/// The FSM stores plain ints and every handler casts enum values to int, so the position of
	/// each CamStates member is its state id; reordering the members would remap the states.
	/// </summary>
	public CamStates CamState { get { return (CamStates)this.camFsm.State; } }
	
	protected FiniteStateMachine camFsm;
	protected CameraInterpolator cameraInterpolator;
	protected AC2_CameraStates cameraStates;
	protected AC2_GameManager gameManager;
	protected PlayerKinematics kinematics;
	protected InterpolateState interpolateState;
	protected PlayerSounds playerSounds;
	protected PlayerInputs playerInputs;
	
	protected bool isFinished;
	protected bool isOnGround;
	
	private InterpolatedTimeEffects interpTimeEffects;
	
	[System.NonSerialized]
	public SubCamStates currentObstacleCam;
	
	private void Awake()
	{
		this.camFsm = base.gameObject.GetComponent<FiniteStateMachine>();
		this.interpTimeEffects = base.gameObject.GetComponent<InterpolatedTimeEffects>();
		this.cameraInterpolator = base.gameObject.GetComponent<CameraInterpolator>();
		this.interpolateState = base.gameObject.GetComponent<InterpolateState>();
		this.cameraStates = base.gameObject.GetComponent<AC2_CameraStates>();
		this.kinematics = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerKinematics>();
		this.playerInputs = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInputs>();
		this.playerSounds = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerSounds>();
	}
	
	private void Start()
	{
	}
	
	private void OnLevelStarted()
	{
		this.gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
	}
	
	private void Update()
	{
	}
	
	private void OnSlideShow()
	{
		this.camFsm.State = (int)CamStates.slideshow;
	}
	
	/// <summary>
	/// Marks the run as finished. It switches to the happy camera at once if the player is on
	/// ground, grabbing, hanging on a rope, crawling or climbing. Otherwise isFinished stays set
	/// and the switch waits for the next OnPlayerOnGround.
	/// </summary>
	private void OnTimeout()
	{
		this.isFinished = true;
		if (this.isOnGround || this.kinematics.IsGrabbing || this.kinematics.IsGrabRoping || this.kinematics.IsCrawling || this.kinematics.IsClimbing)
		{
			this.isOnGround = false;
			this.isFinished = false;
			this.camFsm.State = (int)CamStates.happy;
		}
	}
	
	/// <summary>
	/// Works like OnTimeout, but only standing on ground lets the switch happen immediately.
	/// </summary>
	private void OnEnergyFinished()
	{
		this.isFinished = true;
		if (this.isOnGround)
		{
			this.isOnGround = false;
			this.isFinished = false;
			this.camFsm.State = (int)CamStates.happy;
		}
	}
	
	/// <summary>
	/// Used by the finish message and by the retry in OnPlayerOnGround. Crawling blocks the switch
	/// and leaves isFinished set, so a later landing tries again. Both flags are cleared on
	/// success, so the happy switch happens once.
	/// </summary>
	private void OnFinished()
	{
		this.isFinished = true;
		if (this.isOnGround && !this.kinematics.IsCrawling)
		{
			this.isOnGround = false;
			this.isFinished = false;
			this.camFsm.State = (int)CamStates.happy;
		}
	}
	
	private void OnFinishedGame()
	{
		this.isFinished = true;
	}
	
	private void OnStartSlideShow()
	{
		this.cameraStates.SendMessage("StartSlideShow");
	}
	
	private void OnSlideTrigger()
	{
		if (this.gameManager.GameOverType == AC2_GameManager.GameOverTypes.None)
		{
			this.InterpolateToState(CamStates.slide, 0.5f);
		}
	}
	
	private void OnSlideTriggerFast()
	{
		if (this.gameManager.GameOverType == AC2_GameManager.GameOverTypes.None)
		{
			this.InterpolateToState(CamStates.slide, 0.2f);
		}
	}
	
	private void OnFollowCamera()
	{
		this.camFsm.State = (int)CamStates.follow;
	}
	
	private void OnGrabDuringSlide()
	{
		this.gameObject.SendMessage("OnResetPivot");
		this.InterpolateToState(CamStates.follow, 0.2f);
	}
	
	private void OnPlayerOnGround()
	{
		// isOnGround is set before the retry so that the replayed OnFinished sees it.
		this.isOnGround = true;
		if (this.isFinished)
		{
			this.OnFinished();
		}
		else if (this.camFsm.State == (int)CamStates.slide || (this.camFsm.State == (int)CamStates.interpolate && this.interpolateState.NextStateId == (int)CamStates.slide))
		{
			// The camera is in slide, or interpolating toward slide, but the player has stopped
			// sliding, so the pivot is reset and the camera blends back to follow in 0.5 s.
			if (!this.kinematics.IsSliding)
			{
				this.gameObject.SendMessage("OnResetPivot");
				this.InterpolateToState(CamStates.follow, 0.5f);
			}
		}
	}
	
	private void OnSuperRunTrigger()
	{
		this.InterpolateToState(CamStates.superRun, 0.5f);
	}
	
	private void OnEndSuperRun()
	{
		// The camera leaves superRun only if it is still there, so a state entered since then is
		// not overridden.
		if (this.camFsm.State == (int)CamStates.superRun)
		{
			this.camFsm.State = (int)CamStates.follow;
		}
	}
	
	private void OnStartCamera()
	{
		if (this.camFsm.State != this.camFsm.startState)
		{
			this.camFsm.State = this.camFsm.startState;
		}
	}
	
	private void OnBonusHit(Bonus.BonusTypes bonusType)
	{
		// A detonate bonus starts a camera shake and queues three timed effects; other bonus types
		// do nothing here.
		if (bonusType == Bonus.BonusTypes.detonate)
		{
			FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData(0.12f, 1.8f, 0f);
			base.gameObject.transform.SendMessage("StartShakeCamera", shakeData);
			this.interpTimeEffects.AddInterpEffect(0.1f, 0.8f, 0.2f);
			this.interpTimeEffects.AddInterpEffect(1.55f, 0.2f, 0.2f);
			this.interpTimeEffects.AddInterpEffect(2.2f, 0.2f, 1f);
		}
	}
	
	private void OnSuperJump()
	{
	}
	
	private void OnEndTrickCamera()
	{
		if (this.kinematics.IsSliding)
		{
			this.InterpolateToState(CamStates.slide, 0.25f);
		}
		else
		{
			this.gameObject.SendMessage("OnResetPivot");
			this.InterpolateToState(CamStates.follow, 0.3f);
		}
	}
	
	private void OnStartZipline()
	{
		this.gameObject.SendMessage("OnZipLineCamera");
	}
	
	private void OnStartLiana()
	{
		this.gameObject.SendMessage("OnLianaCamera");
	}
	
	private void OnStartGrabRope()
	{
		this.gameObject.SendMessage("OnGrabRopeCamera");
	}
	
	private void OnFinishLiana()
	{
		this.gameObject.SendMessage("RestoreDefaultCamera");
	}
	
	private void OnFinishZipline()
	{
		this.gameObject.SendMessage("RestoreDefaultCamera");
	}
	
	private void OnFinishGrabRope()
	{
		this.gameObject.SendMessage("RestoreDefaultCameraFast", 0.8f);
	}
	
	public void OnStartSpecialCamera(SubCamStates _state)
	{
		// Records the obstacle kind, then blends to the obstacle camera: 0.55 s for barbed wire
		// and 0.25 s for every other kind.
		currentObstacleCam = _state;
		
		float time = 0.25f;
		switch(_state)
		{
		case SubCamStates.barbedWire:
			time = 0.55f;
			break;

		default:
			break;
		}
		
		InterpolateToState(CamStates.obstacleCamera, time);
	}
	
	public void OnFinalCamera()
	{
		camFsm.State = (int)CamStates.finalCamera;
	}
	
	private void OnRespawnTrigger()
	{
		// Plays the fall voice and fades the interface out over 0.7 s. The camera move happens in
		// the fade callback, so the respawn camera is entered only once the fade-out completes.
		playerSounds.SendMessage("PlayPlayerVoice", PlayerSounds.PlayerVoicesType.fall);
		
		GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeOut, 0.7f, delegate() {
			onFadeOutCompleted();
			}
		));
	}
	
	private void onFadeOutCompleted()
	{
		// Skipped when the game is already over, but the 0.5 s fade-in runs either way.
		if (this.gameManager.GameOverType == AC2_GameManager.GameOverTypes.None)
		{
			this.InterpolateToState(CamStates.respawn, 0.3f);
		}
		
		GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeIn, 0.5f));
	}
	
	protected void InterpolateToState(CamStates camState, float interpolateInTime)
	{
		UnityEngine.Debug.Log("INTERPOLATE TO STATE" + camState);
		
		// A running interpolation is first landed on its pending target, then retargeted. Example:
		// while blending toward slide, OnEndTrickCamera asks for follow in 0.3 s. State becomes
		// slide, follow and 0.3 are stored, and interpolate is entered again from there.
		if (this.camFsm.State == (int)CamStates.interpolate)
		{
			this.camFsm.State = this.interpolateState.NextStateId;
		}
		
		this.interpolateState.NextStateId = (int)camState;
		this.interpolateState.InterpolateInTime = interpolateInTime;
		this.camFsm.State = (int)CamStates.interpolate;
	}
	
	public void StartInterpolation(CamStates camState, float interpSpeed)
	{
		// The pose is captured before the state switch and handed to CameraInterpolator, so the
		// blend starts from where the camera was.
		Vector3 startPos = base.gameObject.transform.position;
		Quaternion startRot = base.gameObject.transform.rotation;
		this.camFsm.State = (int)camState;
		this.cameraInterpolator.StartInterpolation(startPos, startRot, interpSpeed);
	}
}
