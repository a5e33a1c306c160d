/*
 * Drives the player's legacy Animation component from gameplay events through a state machine
 * keyed by AnimState. Other components send Unity messages (OnRun, OnGrab, OnVault,
 * OnPlayerOnGround and so on) that the outer MonoBehaviour turns into assignments of the nested
 * AnimationsFSM's State. Each registered state has enter, exec and exit handlers; these cross-fade
 * or blend clips, move clip time by hand from pump input, trigger sounds and interface hints, and
 * often send a message back to this same component to move to the next state. Start must build the
 * FSM before Update runs it each frame. The FSM keeps shared pump-progress fields that the grab,
 * crawl, pole and ladder states reuse in turn.
 */
using UnityEngine;
using DALTETEC.Core;
using FSM = DALTETEC.Core.FSM;

/// <summary>
/// Player are Animations
/// in this script we handle Player animations
/// </summary>
/// <remarks>this script require a <see cref="PlayerInputs"/> component.</remarks>
[RequireComponent(typeof(PlayerInputs))]
[AddComponentMenu("Player/Animations")]
public class PlayerAnimations : MonoBehaviour
{
    #region Editor Fields

    /// <summary>
    /// Legacy Animation component whose clips are driven here; Start hands it to the FSM, and the
    /// IsLanding, IsRolling and IsStartLadding queries and the Update flags read it directly. Every
    /// clip name the FSM constructor indexes must exist on it, because those lookups are
    /// dereferenced at once to set layer and speed.
    /// </summary>
    public Animation playerAnimation;
	/// <summary>
	/// Inspector flags that Update rewrites from IsPlaying queries after each FSM step; nothing in
	/// this class reads them back.
	/// </summary>
	public bool isPlayingRun; 
	public bool isPlayingRun2;
	public bool isPlayingSuperRun;
	public bool isPlayingIdle;
	public bool isPlayingGrab;
	public bool isPlayingSlideHit;
	public bool isPlayingCrawl;
	/// <summary>
	/// Written by the crawl handlers rather than Update: set true in the frame the pump input falls
	/// below the current stroke progress, and set back to false when a stroke reaches the end and
	/// the other arm starts.
	/// </summary>
	public bool isFinishedArmCrawling;
    public bool isPlayingHappy;
    public bool isPlayingSad;
	public bool isPlayingNormalRun;
    /// <summary>
    /// Step multiplier used by the crawl states once a stroke is committed to finishing and the
    /// pump input is under 0.3. With the default 2 and no input, the rising speed of 0.45 per
    /// second becomes 0.9, so the remaining stroke completes twice as fast.
    /// </summary>
    public float crawlingGoToSafePositionSpeedMult = 2.0f;

    #endregion


    #region Internal API

    // states 
    public enum AnimState
    {
        /// <summary>
        /// Void is registered with one empty delegate for enter, exec and exit, so selecting it
        /// halts per-frame animation work without touching any clip.
        /// </summary>
        Void = -1,
        Idle = 0,
        Run = 1,
        Jump = 2,
        Land = 3,
        GrabStart = 4,
        GrabStay = 5,
        GrabMove = 6,
        GrabPump = 7,
        GrabEnd = 8,
        CrawlStart = 9,
        CrawlStay = 10,
        CrawlSx = 11,
        CrawlDx = 12,
        CrawlEnd = 13,
        BalanceStart = 14,
        BalanceStay = 15,
        BalancePump = 16,
        BalanceEnd = 17,
        StayToFlagPole = 18,
	    FlagPoleLoop = 19,
	    LadderStairStart = 20,
        LadderStairLoop = 21,
	    LadderStairEnd = 22,
	    LianaLoop = 23,
	    Vault = 24,
        Slide = 25,
        SlideHit = 26,
        SuperRun = 27,
        Trick = 28,
        ZiplineLoop = 29,
        GrabRope = 30,
        AngelBackFlip = 31,
        /// <summary>
        /// HappySad picks the Sad or the Happy clip on entry, depending on the outer IsTimeout and
        /// IsDead flags.
        /// </summary>
        HappySad = 32,
        FinalScene = 33,
    }


    #region Anim State Machine
    //SCRIPT COMPONENT FSM OBJECT -------------------------------------
	protected class AnimationsFSM : FSM.Object< AnimationsFSM, AnimState >
	{
		/// <summary>
		/// Caches the collaborators, configures clip layers and speeds, registers the state
		/// handlers and finally selects Idle. PlayerKinematics, BalanceController and PlayerSounds
		/// are taken from the same GameObject as the inputs component. The scene must contain
		/// objects tagged Interface, MainCamera and GameManagers; FindGameObjectWithTag returns
		/// null when no tagged object exists, and the chained GetComponent calls would then throw.
		/// </summary>
		public AnimationsFSM( 	PlayerAnimations _playerAnimComp, 
								Animation _playerAnim,
								PlayerInputs _inputs)
		{
			playerAnimComp = _playerAnimComp;
			playerAnim = _playerAnim;
			inputs = _inputs;
			kinematics = _inputs.gameObject.GetComponent<PlayerKinematics>();
			balanceController = _inputs.gameObject.GetComponent<BalanceController>();
			playerSounds = _inputs.gameObject.GetComponent<PlayerSounds>();
			// The Interface-tagged object supplies both the off-game sounds manager and the
			// interface component that shows and hides the pump hint text.
			offgameSoundsManager = GameObject.FindGameObjectWithTag ("Interface").GetComponent<AC2_OffgameSoundsManager>();
			interfaces = GameObject.FindGameObjectWithTag ("Interface").GetComponent<AC2_Interface>();
			soundsManager = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<AC2_SoundsManager>();

			//Set Animations Layer 
			//IDLE
			playerAnim["Idle"].layer = 0;
			//RUN
			playerAnim["Run1"].layer = 0;
			// Layer 0 holds full-body ground clips such as idle, run, grab, crawl and slide; the
			// airborne and special clips go on layer 1. In the legacy system a weighted higher
			// layer takes its share of the pose first, so layer-1 clips can be blended over base
			// locomotion without stopping it. Run1 is slowed to 0.85 and Run2 sped to 1.1.
			playerAnim["Run1"].speed = 0.85f;
			playerAnim["Run2"].layer = 0;
			playerAnim["Run2"].speed = 1.1f;
			playerAnim["SuperRun"].layer = 0;
			playerAnim["SuperRun"].speed = 1.0f;
			//GRAB
			playerAnim["GrabToRun"].layer = 0;
			playerAnim["GrabToRun"].speed = 1.23f;
			playerAnim["GrabToIdle"].layer = 0;
			playerAnim["GrabToIdle"].speed = 1.23f;
			playerAnim["GrabStart"].layer = 0;
			playerAnim["GrabStart"].speed = 1.23f;
			playerAnim["GrabEnd"].layer = 0;
			playerAnim["GrabEnd"].speed = 1.23f;
			playerAnim["GrabPump"].layer = 0;
			// GrabPump is frozen at speed 0 because OnGrabPumpExec sets its normalizedTime
			// directly from pump progress every frame; a running clip would drift away from the
			// player's input.
			playerAnim["GrabPump"].speed = 0;
			//CRAWL
			playerAnim["StayToBarbed"].layer = 0;
			// StayToBarbed is sped to 2; the crawl start state waits on its fade-in weight, not
			// its time, before moving on.
			playerAnim["StayToBarbed"].speed = 2.0f;
			playerAnim["LoopBarbedSx"].layer = 0;
			playerAnim["LoopBarbedSx"].speed = 1.0f;
			playerAnim["LoopBarbedDx"].layer = 0;
			playerAnim["LoopBarbedDx"].speed = 1.0f;
			playerAnim["BarbedStay"].layer = 0;
			// BarbedStay is the crawl exit clip; OnCrawlEndExec waits for it to reach the end.
			playerAnim["BarbedStay"].speed = 1.4f;
			//CLIMB
			playerAnim["StayToPoleClimb"].layer = 0;
			playerAnim["StayToPoleClimb"].speed = 2.0f;
			playerAnim["LoopPoleClimb"].layer = 0;
			playerAnim["LoopPoleClimb"].speed = 1f;
            //BALANCE
			playerAnim["LoopBalance"].layer = 0;
			playerAnim["LoopBalance"].speed = 1f;
			// The two balance noise clips sit on separate layers above LoopBalance, additively
			// blended and looping, each starting at weight 0. OnBalanceStartExec raises at most
			// one of them at a time from the balance value, so each needs its own layer to be
			// weighted independently.
			playerAnim["BalanceNoiseDx"].layer = 1;
			playerAnim["BalanceNoiseDx"].blendMode = AnimationBlendMode.Blend;
			playerAnim["BalanceNoiseDx"].wrapMode = WrapMode.Loop;
			playerAnim["BalanceNoiseDx"].weight = 0.0f;
			playerAnim["BalanceNoiseDx"].speed = 1.0f;
			playerAnim["BalanceNoiseSx"].layer = 2;
			playerAnim["BalanceNoiseSx"].blendMode = AnimationBlendMode.Blend;
			playerAnim["BalanceNoiseSx"].wrapMode = WrapMode.Loop;
			playerAnim["BalanceNoiseSx"].weight = 0.0f;
			playerAnim["BalanceNoiseSx"].speed = 1.0f;
			//LADDER
			playerAnim["HangedToHangedLoop"].layer = 0;
			// The hang clips are listed at speed 1, but the ladder states freeze or restart them
			// and mostly move their normalizedTime by hand.
			playerAnim["HangedToHangedLoop"].speed = 1f;
			playerAnim["HangedLoopSx"].layer = 0;
			playerAnim["HangedLoopSx"].speed = 1f;
			playerAnim["HangedLoopDx"].layer = 0;
			playerAnim["HangedLoopDx"].speed = 1f;
			//AIR and LAND
			playerAnim["LandToRun"].layer = 0;
			// LandToRun and RollToRun are the two hard-landing clips chosen in OnLandEnter; their
			// normalized times also drive the outer IsLanding and IsRolling checks.
			playerAnim["LandToRun"].speed = 1.2f;
			playerAnim["RollToRun"].layer = 0;
			playerAnim["RollToRun"].speed = 1.1f;
			playerAnim["JumpToClimbLoop"].layer = 0;
			playerAnim["ClimbToRun"].layer = 0;
			playerAnim["ClimbToRun"].speed = 1.19f;
			playerAnim["ClimbToIdle"].layer = 0;
			playerAnim["ClimbToIdle"].speed = 1.19f;
			// Jump and its loop clips are on layer 1 so they can be faded in and out with Blend
			// over the base-layer run clips, which keep their own state underneath.
			playerAnim["Jump"].layer = 1;
			playerAnim["Jump"].speed = 0.6f;
			playerAnim["JumpLoop"].layer = 1;
			playerAnim["JumpLoopTurnArms"].layer = 1;
			playerAnim["JumpLoopTurnArms"].speed = 1.5f;
            playerAnim["SuperJumpAirWalk"].layer = 1;
            // SuperJumpAirWalk is set to 3.5 and SuperJumpStretch to 1.9; the stretch clip is the
            // launch pose used when kinematics reports a super jump.
            playerAnim["SuperJumpAirWalk"].speed = 3.5f;
            playerAnim["SuperJumpStretch"].layer = 1;
            playerAnim["SuperJumpStretch"].speed = 1.9f;
            //OBSTACLE SPECIAL ANIMS
            playerAnim["ZiplineLoop"].layer = 1;
            playerAnim["ZiplineLoop"].speed = 1.0f;
            playerAnim["LianaLoop"].layer = 1;
            // LianaLoop is set to speed 0 here; OnLianaLoopEnter restarts it from time 0 and
            // blends it in but does not change its speed.
            playerAnim["LianaLoop"].speed = 0.0f;
            playerAnim["GrabRopeStart"].layer = 1;
            playerAnim["GrabRopeStart"].speed = 1.0f;
            playerAnim["GrabRopeLeftArm"].layer = 1;
            // Both rope arm clips start at speed 0; OnGrabRopeExec sets both to the current rope
            // speed every frame before chaining them.
            playerAnim["GrabRopeLeftArm"].speed = 0.0f;
            playerAnim["GrabRopeRightArm"].layer = 1;
            playerAnim["GrabRopeRightArm"].speed = 0.0f;
            //SLIDE
            playerAnim["JumpLoopToSlide"].layer = 0;
            playerAnim["JumpLoopToSlide"].speed = 1.3f;
            playerAnim["SlideLoop"].layer = 0;
            playerAnim["SlideLoop"].speed = 2f;
            // SlideLoopToJump is placed on layer 1 with the other jump launch clips, while the
            // slide clips themselves stay on the base layer.
            playerAnim["SlideLoopToJump"].layer = 1;
            playerAnim["SlideCrash"].layer = 0;
            playerAnim["SlideCrash"].speed = 1.15f;
            //HAPPYSAD
            playerAnim["Happy"].layer = 0;
            playerAnim["Happy"].speed = 1.5f;
            playerAnim["Sad"].layer = 0;
            //TRICKS
            playerAnim["Trick1"].speed = 1.7f;
            playerAnim["Trick2"].speed = 2.2f;
            playerAnim["Trick3"].speed = 2.0f;
            playerAnim["Trick4"].speed = 3.2f;
            //FINALSCENE
            playerAnim["StayToFinalScene"].speed = 0.5f;
			
			//Initialize Vault Animations
			InitVaultAnimations();
	
			//Sync Animations on Base Layer
			playerAnim.SyncLayer(0);

			//Manage States:
			FSM.Object< AnimationsFSM, AnimState >.Function voidFunction = new FSM.Object< AnimationsFSM, AnimState >.Function( delegate( AnimationsFSM a, float b ) {} );

			// Each AddState call ties a state value to its enter, exec and exit handlers. Only
			// states registered here can be driven by the handlers below.
			AddState( AnimState.Void, voidFunction, voidFunction, voidFunction );

			// IDLE ---------------------------------------------------
			AddState(	AnimState.Idle, 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnIdleEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnIdleExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnIdleExit ) );

			// RUN ----------------------------------------------------
			AddState( 	AnimState.Run, 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnRunEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnRunExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnRunExit ) );

			// JUMP ---------------------------------------------------
			AddState( 	AnimState.Jump, 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnJumpEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnJumpExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnJumpExit ) );

			// VAULT --------------------------------------------------
			AddState( 	AnimState.Vault, 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnVaultEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnVaultExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnVaultExit ) );

			// LAND ---------------------------------------------------
			AddState( 	AnimState.Land, 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLandEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLandExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLandExit ) );

			// Grab -----------------------------------------------------
			AddState(	AnimState.GrabStart,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabStartEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabStartExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabStartExit ) );

			// The grab chain advances by messages: GrabStart finishes into GrabStay, any pump
			// moves to GrabPump, full pump progress leads to GrabEnd, and GrabEnd finishes into a
			// run.
			AddState(	AnimState.GrabStay,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabStayEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabStayExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabStayExit ) );

			AddState(	AnimState.GrabPump,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabPumpEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabPumpExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabPumpExit ) );

			AddState(	AnimState.GrabEnd,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabEndEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabEndExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnGrabEndExit ) );

			// Crawl ---------------------------------------------------
			AddState(	AnimState.CrawlStart,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlStartEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlStartExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlStartExit ) );

			// The crawl states alternate: CrawlStay hands over to CrawlSx on the first pump, and
			// each completed stroke switches between CrawlSx and CrawlDx until an external
			// OnCrawlEnd message arrives.
			AddState(	AnimState.CrawlStay,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlStayEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlStayExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlStayExit ) );

			AddState(	AnimState.CrawlDx,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlDxEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlDxExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlDxExit ) );

			AddState(	AnimState.CrawlSx,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlSxEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlSxExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlSxExit ) );

			AddState(	AnimState.CrawlEnd,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlEndEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlEndExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnCrawlEndExit ) );

			// Balance ---------------------------------------------------
			AddState(	AnimState.BalanceStart,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnBalanceStartEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnBalanceStartExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnBalanceStartExit ) );

			// BalanceStart carries the whole balancing phase; BalanceEnd only stops balancing and
			// returns to running.
			AddState(	AnimState.BalanceEnd,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnBalanceEndEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnBalanceEndExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnBalanceEndExit ) );

			// Climbing Elements  ---------------------------------------------------
			AddState(	AnimState.StayToFlagPole,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnStayToFlagPoleEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnStayToFlagPoleExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnStayToFlagPoleExit ) );

			// The flag pole runs StayToFlagPole into FlagPoleLoop, and the ladder runs
			// LadderStairStart, LadderStairLoop and LadderStairEnd, each step triggered by clip
			// completion or external messages.
			AddState(	AnimState.FlagPoleLoop,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnFlagPoleLoopEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnFlagPoleLoopExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnFlagPoleLoopExit ) );

			AddState(	AnimState.LadderStairStart,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLadderStartEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLadderStartExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLadderStartExit ) );

			AddState(	AnimState.LadderStairLoop,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLadderLoopEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLadderLoopExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLadderLoopExit ) );
			
			AddState(	AnimState.LadderStairEnd,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLadderEndEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLadderEndExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnLadderEndExit ) );

            // Slide -----------------------------------------------------
            AddState(	AnimState.Slide,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnSlideEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnSlideExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnSlideExit ) );
			
			// SlideHit has an empty exec handler, so it stays until an outside message selects
			// another state; the ground messages in the outer class deliberately leave it alone.
			AddState(	AnimState.SlideHit,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnSlideHitEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnSlideHitExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnSlideHitExit ) );

            // SuperRun -----------------------------------------------
            AddState(	AnimState.SuperRun,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnSuperRunEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnSuperRunExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnSuperRunExit ) );

            // Tricks ----------------------------------------------
            AddState(   AnimState.AngelBackFlip,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnAngelBackFlipEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnAngelBackFlipExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnAngelBackFlipExit ) );

            // Trick and AngelBackFlip also have empty exec handlers; their clips play out while
            // something else decides the next state.
            AddState(   AnimState.Trick,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnTrickEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnTrickExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnTrickExit ) );

            // HAPPYSAD -----------------------------------------------
            AddState(   AnimState.HappySad,
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnHappySadEnter ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnHappySadExec ), 
						new FSM.Object< AnimationsFSM, AnimState >.Function( OnHappySadExit ) );

            // ZIPLINE -----------------------------------------------
            AddState(AnimState.ZiplineLoop,
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnZiplineLoopEnter),
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnZiplineLoopExec),
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnZiplineLoopExit));

            // LIANA -------------------------------------------------
            AddState(AnimState.LianaLoop,
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnLianaLoopEnter),
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnLianaLoopExec),
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnLianaLoopExit));

            // ROPE --------------------------------------------------
            AddState(AnimState.GrabRope,
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnGrabRopeEnter),
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnGrabRopeExec),
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnGrabRopeExit));

            // FINALSCENE -------------------------------------------------
            AddState(AnimState.FinalScene,
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnFinalSceneEnter),
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnFinalSceneExec),
                        new FSM.Object<AnimationsFSM, AnimState>.Function(OnFinalSceneExit));

            //-------------------------------------------------
            gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponentInChildren<AC2_GameManager> (); 
			// Both managers are looked up before State is set, because the Idle entry handler
			// reads gameManager.GameState.
			cameraManager = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<AC2_CameraManager> ();
            // Idle is the starting state; in the game's WaitStart phase its entry handler snaps to
            // the clip instead of cross-fading.
            State = AnimState.Idle;
		}

		#region Vault Animation for the demo implementation
		/// <summary>
		/// Puts every vault clip on layer 1 at speed 1 so a vault overrides the base locomotion
		/// when blended in; OnVaultEnter later changes the speed of the selected clip.
		/// </summary>
		protected void InitVaultAnimations()
		{
			foreach( string vaultAnimName in vaultAnimations )
			{
				playerAnim[ vaultAnimName ].layer = 1;
				playerAnim[ vaultAnimName ].speed = 1.0f;
			}
		}

		/// <summary>
		/// Fades every vault clip to weight 0 over 0.15 seconds, whichever one was used; landing
		/// calls this so no vault pose lingers over the ground clips.
		/// </summary>
		protected void BlendOutVaults()
		{
			foreach( string vaultAnimName in vaultAnimations )
			{
				playerAnim.Blend( vaultAnimName, 0.0f, 0.15f);
			}
		}
		#endregion

		#region Properties

		public Animation PlayerAnim
		{
			get{ return playerAnim; }
		}
		#endregion

		#region States

		/// <summary>
		/// Stops the airborne and liana clips outright, then shows Idle.
		/// </summary>
		void OnIdleEnter( AnimationsFSM self, float time )
		{
			playerAnim.Stop( "JumpLoop" );
			playerAnim.Stop( "Jump" );

			playerAnim.Stop( "LianaLoop" );
            

			// While the game waits to start, Play snaps Idle in at once, stopping the other
			// base-layer clips; at other times a 0.3 second cross-fade smooths the change from
			// whatever was playing.
			if( gameManager.GameState == AC2_GameManager.GameStates.WaitStart )
			{
				playerAnim.Play( "Idle" );
			}
			else
			{
				playerAnim.CrossFade( "Idle", 0.3f );
			}
		}

		/// <summary>
		/// Reads the outer isOnGround flag through playerAnimComp; any non-zero wanted velocity on
		/// the ground sends OnRun, which the outer component turns into the Run state unless a
		/// vault is in progress.
		/// </summary>
		void OnIdleExec( AnimationsFSM self, float time )
		{
			// transition to run?
			if( playerAnimComp.isOnGround )
			{
				if( inputs.wantedVelocity.sqrMagnitude > float.Epsilon )
					playerAnimComp.SendMessage("OnRun");
			}
		}

		void OnIdleExit( AnimationsFSM self, float time )
		{

		}

		/// <summary>
		/// Bounces straight back to Idle when there is no wanted velocity at entry. Otherwise it
		/// picks the run clip by speed: with maxVelocity 10, a wanted speed of 9.5 is at least 9
		/// and cross-fades to Run2, while 8 falls back to Run1.
		/// </summary>
		void OnRunEnter( AnimationsFSM self, float time )
		{
			if( inputs.wantedVelocity.magnitude <= 0 )
			{
				playerAnimComp.SendMessage("OnIdle");
			}
			else
			{
				if( inputs.wantedVelocity.magnitude >= inputs.maxVelocity*0.9f )
					playerAnim.CrossFade("Run2",0.2f);
				else
					playerAnim.CrossFade("Run1",0.2f);
			}
				
		}

		/// <summary>
		/// Returns to Idle once input stops; upgrades to Run2 only at full max velocity and when
		/// Run1 is at or past 98 percent of its cycle, so the change lands near a loop boundary.
		/// </summary>
		void OnRunExec( AnimationsFSM self, float time )
		{
			if( inputs.wantedVelocity.sqrMagnitude <= float.Epsilon)
			{
				playerAnimComp.SendMessage("OnIdle");
			}

			if( inputs.wantedVelocity.magnitude >= inputs.maxVelocity && playerAnim["Run1"].normalizedTime>=0.98f )
			{
				playerAnim.CrossFade("Run2",0.25f );
			}

			//Play Sounds
			float inRunTime = playerAnim.IsPlaying("Run2")==true ? playerAnim["Run2"].normalizedTime : playerAnim["Run1"].normalizedTime;
			PlayRunFootsteps(inRunTime);
		}

		void OnRunExit( AnimationsFSM self, float time )
		{
		}

		/// <summary>
		/// Fires two footsteps per clip cycle, one in each window of the fractional time, 0.20 to
		/// 0.30 and 0.70 to 0.80. The fraction is used because a looping clip's normalized time
		/// keeps counting cycles. footstepMessage alternates so each window fires once: at 3.25 the
		/// first window sends a step and sets the flag, 3.27 stays silent, and 3.74 sends the
		/// second step and clears it. If no frame lands in a window, its step is skipped and the
		/// flag waits for the matching window.
		/// </summary>
		void PlayRunFootsteps(float time)
		{
			if( ((time-(int)time)>=0.20f) && ((time-(int)time)<=0.30f) && footstepMessage==false )
			{
				playerSounds.SendMessage("PlayPlayerFootstep");
				footstepMessage = true;
			}
			if( ((time-(int)time)>=0.70f) && ((time-(int)time)<=0.80f) && footstepMessage==true )
			{
				playerSounds.SendMessage("PlayPlayerFootstep");
				footstepMessage = false;
			}
		}

		void OnJumpEnter( AnimationsFSM self, float time )
		{
            // The launch clips are rewound before being stopped so that a later Blend starts them
            // from their first frame instead of the pose where they were left.
            playerAnim["Jump"].normalizedTime = 0;
            playerAnim["SlideLoopToJump"].normalizedTime = 0;
            playerAnim["SuperJumpStretch"].normalizedTime = 0;

            playerAnim.Stop("SuperJumpStretch");
            playerAnim.Stop("JumpLoopTurnArms");
            playerAnim.Stop("SuperJumpAirWalk");
            playerAnim.Stop("JumpLoop");
			playerAnim.Stop("Jump");
			playerAnim.Stop("LianaLoop" );
            // The launch clip depends on how the jump began: from a slide, from a super jump, or a
            // normal jump. The plain Jump is held back while RollToRun is in its first half, and
            // OnJumpExec blends it in once the roll passes 75 percent.
            if (kinematics.IsSliding)
            {
                playerAnim.Blend("SlideLoopToJump", 1, 0.15f);
            }
            else if (kinematics.IsSuperJump)
            {
                playerAnim.Blend("SuperJumpStretch", 1, 0.15f);
            }
            else
            {
                bool isRolling = playerAnim.IsPlaying("RollToRun") && playerAnim["RollToRun"].normalizedTime<0.5f;
                if(!isRolling)
                    playerAnim.Blend("Jump", 1, 0.15f);
            }
            // Base-layer locomotion and slide clips fade to zero over the same 0.15 seconds as the
            // launch clip fades in.
            playerAnim.Blend("Run1", 0, 0.15f);
            playerAnim.Blend("Run2", 0, 0.15f);
            playerAnim.Blend("SlideLoop", 0, 0.15f);
            playerAnim.Blend("JumpLoopToSlide", 0, 0.15f);
            playerAnim.Blend("Idle", 0, 0.15f);

			// The entry time and the cleared actionTaken flag let OnJumpExec add the arm-turn loop
			// once, after 0.75 seconds in the air.
			this.stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
			actionTaken = false;

			playerSounds.SendMessage ("PlayPlayerSound", PlayerSounds.PlayerSoundType.jump);
		}

		/// <summary>
		/// Whichever launch clip is playing cross-fades into JumpLoop once it reaches its end.
		/// After more than 0.75 seconds in this state with JumpLoop playing, the arms-turning
		/// variant replaces it once, guarded by actionTaken.
		/// </summary>
		void OnJumpExec( AnimationsFSM self, float time )
		{
			float totalTime = TimeManager.Instance.MasterSource.TotalTime;

			if(	((totalTime-this.stateEnterTime)>0.75f) && 
				playerAnim.IsPlaying("JumpLoop")==true && 
				this.actionTaken == false)
			{
				this.actionTaken = true;
				playerAnim.CrossFade("JumpLoopTurnArms", 0.25f);
			}

            if(playerAnim.IsPlaying("SuperJumpStretch") && playerAnim["SuperJumpStretch"].normalizedTime >= 1)
            {
                playerAnim.CrossFade("JumpLoop", 0.25f);
            }
            if (playerAnim.IsPlaying("Jump") && playerAnim["Jump"].normalizedTime >= 1)
            {
                playerAnim.CrossFade("JumpLoop", 0.25f);
            }
            if (playerAnim.IsPlaying("SlideLoopToJump") && playerAnim["SlideLoopToJump"].normalizedTime >= 1)
            {
                playerAnim.CrossFade("JumpLoop", 0.25f);
            }

            // Covers a jump that started during an early roll: the Jump clip is blended in once
            // the roll is past three quarters.
            if(playerAnim.IsPlaying("RollToRun") && playerAnim["RollToRun"].normalizedTime > 0.75f)
            {
                playerAnim.Blend("Jump", 1, 0.15f);
            }

        }

		void OnJumpExit( AnimationsFSM self, float time )
		{
			
		}

		void OnLandEnter( AnimationsFSM self, float time )
		{
			// Every airborne clip and every vault clip fades out at once, whichever landing path
			// follows.
			playerAnim.Blend("Jump", 0, 0.1f);
			playerAnim.Blend("JumpLoop", 0, 0.1f);
			playerAnim.Blend("JumpLoopTurnArms", 0, 0.1f);
            playerAnim.Blend("SuperJumpAirWalk", 0, 0.1f);
            playerAnim.Blend("SuperJumpStretch", 0, 0.1f);
			
			BlendOutVaults();
			// A vertical speed above -2.5 counts as a soft landing and goes straight to running.
			// Harder landings stop the run clips and rewind the landing clips so the one chosen
			// below plays from its start.
			if( kinematics.velocity.y > -2.5f )
			{
				playerAnimComp.SendMessage( "OnRun" );
			}
			else
			{
				playerAnim.Stop( "Run1" );
				playerAnim.Stop( "Run2" );

				playerAnim["RollToRun"].normalizedTime = 0;
				playerAnim["LandToRun"].normalizedTime = 0;
                playerAnim["JumpLoopToSlide"].normalizedTime = 0;


                float totalTime = TimeManager.Instance.MasterSource.TotalTime;

                // Checks run in priority order: landing out of a vault resumes running, landing
                // while sliding resumes the slide, a small drop goes to Idle, and only then is a
                // roll or a plain landing chosen.
                if (this.PrevState == AnimState.Vault)
				{
					playerAnimComp.SendMessage( "OnRun" );
                    return;
				}

                if (kinematics.IsSliding)
                {
                    playerAnimComp.SendMessage("OnSlide");
                    return;
                }

                // The span is the peak height of the jump above the ground landed on. With
                // MaxJumpHeight 3.0 and GroundHeight 1.2 the span is 1.8: not under 0.6, so not
                // idle, and over 1.38, so high enough to roll.
                float jumpHeightSpan = kinematics.MaxJumpHeight - kinematics.GroundHeight;
                if (jumpHeightSpan < 0.6f)
                {
                    playerAnimComp.SendMessage("OnIdle");
                    return;
                }

                bool highEnoughToRoll = jumpHeightSpan > 1.38f;

                GroundProperties groundProperties = kinematics.CurrentGroundProperties;
					
                // A roll needs directional input, enough height, and ground that allows rolling; a
                // landing with no ground properties counts as allowed.
                bool wantsToRoll = inputs.IsPressingDirections() && highEnoughToRoll && (null == groundProperties || groundProperties.playerCanRoll);
				forcedRoll = false;
				bool recentRespawn = totalTime - kinematics.LastRespawnTime < 2.0f;

				// A drop of more than 10 units forces a roll even without input, and forcedRoll
				// stops OnLandExec from cancelling it. A respawn less than 2 seconds ago overrides
				// both, so a respawn landing always uses LandToRun.
				if( jumpHeightSpan > 10.0f)
				{
					wantsToRoll = true;
					forcedRoll = true;
				}

				if( recentRespawn == true )
				{
					wantsToRoll = false;
					forcedRoll = false;
				}
                
                if (wantsToRoll) 
				{	
					playerAnim.Play( "RollToRun" );
				}
				else
				{
					playerAnim.Play( "LandToRun" );
				}
				playerSounds.SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.landing);
			}
		}

		/// <summary>
		/// LandToRun goes to Idle when it ends, but hands over to Run early once past 34 percent if
		/// the wanted speed is above a tenth of max velocity: with maxVelocity 8 that threshold is
		/// 0.8. The 34 percent point matches the outer IsLanding check.
		/// </summary>
		void OnLandExec( AnimationsFSM self, float time )
		{
			if( playerAnim.IsPlaying("LandToRun") )
			{
				float targetTime = 1.0f;
				if( playerAnim["LandToRun"].normalizedTime >= targetTime )
				{
					playerAnimComp.SendMessage( "OnIdle" );
				}

				if( playerAnim["LandToRun"].normalizedTime > 0.34f && inputs.wantedVelocity.magnitude > inputs.maxVelocity*0.1f)
				{
					playerAnimComp.SendMessage( "OnRun" );
				}
			}

			if( playerAnim.IsPlaying( "RollToRun" ) )
			{
				// A roll that was not forced is cancelled in its first 15 percent if the
				// directions are released, cross-fading to LandToRun from 20 percent so the
				// landing does not replay from its start.
				if( !inputs.IsPressingDirections() && playerAnim["RollToRun"].normalizedTime < 0.15f && !forcedRoll)
				{
					playerAnim.CrossFade( "LandToRun", 0.1f );
					playerAnim[ "LandToRun" ].normalizedTime = 0.2f;
                }
				else
				{
					// Otherwise the roll ends early, at 75 percent, when the player is below max
					// velocity, and at 100 percent at full speed. Both possible targets are at
					// least 0.5, so the roll ends by sending OnRun.
					float targetTime = 1.0f;
                    if(inputs.wantedVelocity.magnitude < inputs.maxVelocity)
                    {
                        targetTime = 0.75f;
                    }
					if( playerAnim[ "RollToRun" ].normalizedTime >= targetTime )
					{
						if(targetTime >= 0.5f)
						{
							playerAnimComp.SendMessage( "OnRun" );
						}
						else
						{
							playerAnimComp.SendMessage( "OnIdle" );
						}
					}
				}
			}
		}

		void OnLandExit( AnimationsFSM self, float time )
		{
		}

		// --GRAB START-------------------

		void OnGrabStartEnter( AnimationsFSM self, float time )
		{
			Debug.Log( "ON GRAB ENTER" );
			// Airborne clips sit on layer 1, so they are faded out explicitly while GrabStart is
			// played at once on the base layer, with the grab sound and the effort voice.
			playerAnim.Blend("Jump", 0, 0.2f);
			playerAnim.Blend("JumpLoop", 0, 0.2f);
			playerAnim.Blend("JumpLoopTurnArms", 0, 0.2f);
            playerAnim.Blend("SuperJumpAirWalk", 0, 0.2f);
            playerAnim.Blend("SuperJumpStretch", 0, 0.2f);

			playerAnim.Play( "GrabStart" );

			playerSounds.SendMessage ("PlayPlayerSound", PlayerSounds.PlayerSoundType.grab);
			playerSounds.SendMessage ("PlayPlayerVoice", PlayerSounds.PlayerVoicesType.effort);
		}

		/// <summary>
		/// Moves on to the waiting pose only when the grab-start clip has fully played.
		/// </summary>
		void OnGrabStartExec( AnimationsFSM self, float time )
		{
			if( playerAnim[ "GrabStart" ].normalizedTime >= 1 )
			{
				playerAnimComp.SendMessage( "OnGrabStay" );
			}
		}

		void OnGrabStartExit( AnimationsFSM self, float time )
		{
		}

		// --GRAB STAY--------------------

		void OnGrabStayEnter( AnimationsFSM self, float time )
		{
			Debug.Log ("ON grabStay ENTER");
			// BroadcastMessage reaches the player object and its children, letting other
			// components begin handling the grab pump.
			playerAnimComp.gameObject.BroadcastMessage ("OnStartGrabPump");
		}

		/// <summary>
		/// Any positive pump value starts moving the frozen GrabPump clip.
		/// </summary>
		void OnGrabStayExec( AnimationsFSM self, float time )
		{
			if( inputs.PumpValue > 0.0f )
			{
				playerAnimComp.SendMessage("OnGrabPump");
			}
		}

		void OnGrabStayExit( AnimationsFSM self, float time )
		{
		}

		// --GRAB PUMP--------------------
		void OnGrabPumpEnter( AnimationsFSM self, float time )
		{
			Debug.Log ("grabPump enter" + inputs.PumpValue);
			// GrabPump has speed 0, so playing it only selects it; progress and the finish latch
			// start from zero for each pump phase.
			playerAnim.Play( "GrabPump" );
			this.finishedPumping = false;
			this.currentPumpAnim = 0.0f;
		}

		/// <summary>
		/// Eases clip progress toward the pump value with MoveTowards. Rising speed grows with pump
		/// frequency: at frequency 5 it is 0.4 plus 25 times 0.032, which gives 1.2 per second,
		/// raised by a fifth to 1.44 once the target reaches 0.9 or the pump has peaked. Falling
		/// back is fast at 10 per second. With dt 0.02 and speed 1.2, progress moves from 0.5
		/// toward a target of 0.7 to 0.524. Once the pump value reaches 1, finishedPumping latches
		/// the target at 1 so the move completes even if input drops.
		/// </summary>
		void OnGrabPumpExec( AnimationsFSM self, float time )
		{
			pumpAnimTo = inputs.PumpValue;
			if(this.finishedPumping==true)
				pumpAnimTo = 1.0f;

			float dt = TimeManager.Instance.MasterSource.DeltaTime;
			float pumpVel = 0.0f;
			if( pumpAnimTo >= currentPumpAnim )
			{
				pumpVel = 0.4f + (inputs.PumpFrequency * inputs.PumpFrequency * 0.032f);
				if(pumpAnimTo >= 0.9f || this.finishedPumping==true)
					pumpVel *= 1.2f;
			}
			else
			{
				pumpVel = 10.0f;
			}
				
			currentPumpAnim = Mathf.MoveTowards( currentPumpAnim, pumpAnimTo, pumpVel * dt );
			playerAnim[ "GrabPump" ].normalizedTime = currentPumpAnim;

			if( pumpAnimTo >= 1.0f )
				this.finishedPumping = true;

			// Full progress ends the pump phase; the exit handler then broadcasts OnStopPump.
			if( currentPumpAnim >= 1.0f )
			{
				playerAnimComp.SendMessage( "OnGrabEnd" );
			}
		}

		void OnGrabPumpExit( AnimationsFSM self, float time )
		{
			playerAnimComp.gameObject.BroadcastMessage ("OnStopPump");
		}

		// --GRAB END---------------------
		void OnGrabEndEnter( AnimationsFSM self, float time )
		{
			Debug.Log( "ON grabEnd ENTER" );
			// GrabEnd plays from the start on the base layer, replacing the frozen pump pose.
			playerAnim.Play( "GrabEnd" );
		}

		/// <summary>
		/// When the end clip finishes, all grab clips are stopped, Run2 is started directly, and
		/// OnEndGrab with true is sent to the player object before OnRun switches the state.
		/// </summary>
		void OnGrabEndExec( AnimationsFSM self, float time )
		{
			if( playerAnim[ "GrabEnd" ].normalizedTime >= 1 )
			{
				playerAnim.Stop( "GrabEnd" );
				playerAnim.Stop( "GrabPump" );
				playerAnim.Stop( "GrabStart" );
				playerAnim.Play( "Run2" );

				playerAnimComp.transform.SendMessage( "OnEndGrab", true);
                playerAnimComp.SendMessage("OnRun");
			}
		}

		void OnGrabEndExit( AnimationsFSM self, float time )
		{
		}

		// --CRAWL START------------------
		void OnCrawlStartEnter( AnimationsFSM self, float time )
		{
			// Airborne clips fade out while the crawl-entry clip cross-fades in over 0.4 seconds;
			// actionTaken is cleared so the camera shake fires once, and the interface shows the
			// arrows pump hint.
			playerAnim.Blend("Jump", 0, 0.2f);
			playerAnim.Blend("JumpLoop", 0, 0.2f);
			playerAnim.Blend("JumpLoopTurnArms", 0, 0.2f);
            playerAnim.Blend("SuperJumpAirWalk", 0, 0.2f);
            playerAnim.Blend("SuperJumpStretch", 0, 0.2f);

			playerAnim.CrossFade( "StayToBarbed", 0.4f );
			this.actionTaken = false;

			playerSounds.SendMessage ("PlayPlayerVoice", PlayerSounds.PlayerVoicesType.effort);

			interfaces.SendMessage("ShowPumpInfoText", "arrows");
		}	

		void OnCrawlStartExec( AnimationsFSM self, float time )
		{
			// The check uses the cross-fade weight rather than clip time: the camera shake fires
			// once when the weight passes 0.8, and CrawlStay follows when the fade reaches full
			// weight.
			if( playerAnim[ "StayToBarbed" ].weight > 0.8f && this.actionTaken == false )
			{
				FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData( 0.080f, 0.2f, 0.0f );
				GameObject.FindGameObjectWithTag("MainCamera").SendMessage( "StartShakeCamera", shakeData);
				this.actionTaken = true;
			}

			if( playerAnim[ "StayToBarbed" ].weight >= 1 )
			{
				playerAnimComp.SendMessage( "OnCrawlStay" );
			}
		}

		void OnCrawlStartExit( AnimationsFSM self, float time )
		{
			
		}

		// --CRAWL STAY-------------------
		void OnCrawlStayEnter( AnimationsFSM self, float time )
		{
			Debug.Log ( "ON grabStay ENTER" );
			// Tells the player object and its children that the crawl pump has begun.
			playerAnimComp.gameObject.BroadcastMessage("OnStartCrawlPump");
		}	

		void OnCrawlStayExec( AnimationsFSM self, float time )
		{
			// The first pump always starts with the Sx stroke.
			if( inputs.PumpValue > 0.0f )
			{
				playerAnimComp.SendMessage( "OnCrawlSx" );
			}
		}

		void OnCrawlStayExit( AnimationsFSM self, float time )
		{
		}

		// --CRAWL DX---------------------
		void OnCrawlDxEnter( AnimationsFSM self, float time )
		{
			// Each stroke starts from progress zero with no finish latch and plays the crawl
			// obstacle sound.
			playerAnim.Play( "LoopBarbedDx" );
			this.finishedPumping = false;
			this.currentPumpAnim = 0.0f;
			soundsManager.SendMessage("PlayObstacleSound",AC2_SoundsManager.ObstacleSoundsType.Crawl);
		}

		/// <summary>
		/// Works like the grab pump but with a linear rising speed: a pump of 0.5 gives 0.45 plus
		/// 1.55, which is 2.0 per second, a step of 0.04 at dt 0.02. A single frame where the input
		/// sits below the progress takes the falling branch at 5 per second and sets
		/// finishedPumping. Every later frame then aims at 1, and the check against a target of 1
		/// sets the flag again each time, so the stroke finishes on its own, sped up by
		/// crawlingGoToSafePositionSpeedMult while input stays under 0.3.
		/// </summary>
		void OnCrawlDxExec( AnimationsFSM self, float time )
		{
			pumpAnimTo = inputs.PumpValue;
			float acceMultiplierWhenReachingTarget = 1.0f;
			if(this.finishedPumping==true)
			{
				pumpAnimTo = 1.0f;
                if (inputs.PumpValue < 0.3f)
                {
                    acceMultiplierWhenReachingTarget = playerAnimComp.crawlingGoToSafePositionSpeedMult;
                }
			}

			float dt = TimeManager.Instance.MasterSource.DeltaTime;
			float pumpVel = 0.0f;
			if( pumpAnimTo >= currentPumpAnim )
			{
				this.finishedPumping = false;
				pumpVel = 0.45f + inputs.PumpValue*3.10f;
			}
			else
			{	
				playerAnimComp.isFinishedArmCrawling = true;

				this.finishedPumping = true;
				pumpVel = 5.0f;
			}
			currentPumpAnim = Mathf.MoveTowards( currentPumpAnim, pumpAnimTo, acceMultiplierWhenReachingTarget * pumpVel * dt );
			playerAnim[ "LoopBarbedDx" ].normalizedTime = currentPumpAnim;

			if( pumpAnimTo >= 1.0f )
				this.finishedPumping = true;
			
			// A completed stroke switches to the other arm and broadcasts the dust effect; the Sx
			// entry handler resets progress for the new stroke.
			if( currentPumpAnim >= 1.0f )
			{
				playerAnimComp.isFinishedArmCrawling = false;
				playerAnimComp.SendMessage( "OnCrawlSx" );
				playerAnimComp.gameObject.BroadcastMessage("PlayDustFx");
			}

		}

		void OnCrawlDxExit( AnimationsFSM self, float time )
		{
		}

		// --CRAWL SX---------------------
		void OnCrawlSxEnter( AnimationsFSM self, float time )
		{
			playerAnim.Play( "LoopBarbedSx" );
			this.finishedPumping = false;
			this.currentPumpAnim = 0.0f;
			soundsManager.SendMessage("PlayObstacleSound",AC2_SoundsManager.ObstacleSoundsType.Crawl);
		}

		/// <summary>
		/// Same logic as the Dx stroke except the rising speed uses the pump value squared: a pump
		/// of 0.5 gives 0.45 plus 0.775, which is 1.225 per second, so weak pumps advance this arm
		/// more slowly than the other.
		/// </summary>
		void OnCrawlSxExec( AnimationsFSM self, float time )
		{
			pumpAnimTo = inputs.PumpValue;
			float acceMultiplierWhenReachingTarget = 1.0f;
			if(this.finishedPumping==true)
			{
				pumpAnimTo = 1.0f;
				if (inputs.PumpValue < 0.3f)
				{
					acceMultiplierWhenReachingTarget = playerAnimComp.crawlingGoToSafePositionSpeedMult;
				}
			}

			float dt = TimeManager.Instance.MasterSource.DeltaTime;
			float pumpVel = 0.0f;
			if( pumpAnimTo >= currentPumpAnim )
			{
				this.finishedPumping = false;
				pumpVel = 0.45f + inputs.PumpValue*inputs.PumpValue*3.10f;
			}
			else
			{
				playerAnimComp.isFinishedArmCrawling = true;
				this.finishedPumping = true;
				pumpVel = 5.0f;
			}
			currentPumpAnim = Mathf.MoveTowards( currentPumpAnim, pumpAnimTo, acceMultiplierWhenReachingTarget * pumpVel * dt );
			playerAnim[ "LoopBarbedSx" ].normalizedTime = currentPumpAnim;

			if( pumpAnimTo >= 1.0f )
				this.finishedPumping = true;
			
			// Completing this stroke hands back to Dx, so the two arms alternate until the crawl
			// is ended from outside.
			if( currentPumpAnim >= 1.0f )
			{
				playerAnimComp.isFinishedArmCrawling = false;
				playerAnimComp.SendMessage( "OnCrawlDx" );
				playerAnimComp.gameObject.BroadcastMessage("PlayDustFx");
			}
		}

		void OnCrawlSxExit( AnimationsFSM self, float time )
		{
		}

		// --CRAWL END--------------------
		void OnCrawlEndEnter( AnimationsFSM self, float time )
		{
			Debug.Log ( "ON CrawlEnd ENTER" );
			// Stops the crawl pump for the player hierarchy, then plays the exit clip, BarbedStay,
			// at speed 1.4.
			playerAnimComp.gameObject.BroadcastMessage("OnStopCrawlPump");
			playerAnim.Play( "BarbedStay" );
		}	

		void OnCrawlEndExec( AnimationsFSM self, float time )
		{
			// When the exit clip finishes, the crawl clips are stopped, Idle is played, OnEndCrawl
			// with true goes to the player object, and OnIdle switches state; the exit handler
			// then hides the pump hint.
			if( playerAnim[ "BarbedStay" ].normalizedTime >= 1)
			{
				playerAnim.Stop( "BarbedStay" );
				playerAnim.Stop( "LoopBarbed" );
				playerAnim.Stop( "StayToBarbed" );
                playerAnim.Play("Idle");

				playerAnimComp.transform.SendMessage( "OnEndCrawl", true);
				playerAnimComp.SendMessage( "OnIdle" );
			}
		}

		void OnCrawlEndExit( AnimationsFSM self, float time )
		{
			interfaces.SendMessage("HidePumpInfoText");
		}

		// --BALANCE START------------------
		void OnBalanceStartEnter( AnimationsFSM self, float time )
		{
			Debug.Log ( "ON Balance ENTER" );
			// All three balance clips are rewound and given the same time so the noise layers
			// start in phase with the main loop; the noise clips keep weight 0 until the exec
			// handler sets them.
			playerAnim.Rewind("LoopBalance");
			playerAnim["LoopBalance"].normalizedTime = 0;
			playerAnim.CrossFade("LoopBalance", 0.2f );

			playerAnim.Rewind("BalanceNoiseDx");
			playerAnim["BalanceNoiseDx"].normalizedTime = playerAnim["LoopBalance"].normalizedTime;
			playerAnim.Play("BalanceNoiseDx");

			playerAnim.Rewind("BalanceNoiseSx");
			playerAnim["BalanceNoiseSx"].normalizedTime = playerAnim["LoopBalance"].normalizedTime;
			playerAnim.Play("BalanceNoiseSx");

			playerSounds.SendMessage ("PlayPlayerVoice", PlayerSounds.PlayerVoicesType.effort);
			playerAnimComp.gameObject.BroadcastMessage("OnStartBalancing");
		}	

		void OnBalanceStartExec( AnimationsFSM self, float time )
		{
			// The player's speed times 1.2 sets the speed of the loop and of both noise clips. The
			// sign of the balance picks the side: positive weights Dx by the balance, otherwise Sx
			// gets its absolute value, so a balance of -0.4 gives Sx weight 0.4 and Dx 0. The
			// active noise clip is realigned to the loop's time every frame.
			float balance = balanceController.BalanceValue;
			float playerSpeed = balanceController.PlayerSpeed;
			
			AnimationState loop = playerAnim["LoopBalance"];
			
			float speedCoeff = playerSpeed*1.2f;
			
			
			playerAnim["BalanceNoiseDx"].speed = speedCoeff*1.0f;
			playerAnim["BalanceNoiseSx"].speed = speedCoeff*1.0f;
			
                        loop.speed = speedCoeff;
			
			if( balance > 0 )
			{
				playerAnim["BalanceNoiseSx"].weight = 0;
				playerAnim["BalanceNoiseDx"].weight = balance;
				playerAnim["BalanceNoiseDx"].normalizedTime = playerAnim["LoopBalance"].normalizedTime;
			}
			else
			{
				playerAnim["BalanceNoiseSx"].weight = Mathf.Abs(balance);
				playerAnim["BalanceNoiseDx"].weight = 0;
				playerAnim["BalanceNoiseSx"].normalizedTime = playerAnim["LoopBalance"].normalizedTime;
			}
		}

		void OnBalanceStartExit( AnimationsFSM self, float time )
		{
			// The noise clips are stopped here, leaving LoopBalance to be replaced by whatever
			// plays next.
			playerAnim.Stop("BalanceNoiseDx");
			playerAnim.Stop("BalanceNoiseSx");
		}
		// --BALANCE END-----------------------
		void OnBalanceEndEnter( AnimationsFSM self, float time )
		{
			Debug.Log ( "ON BalanceEnd ENTER" );
			// Tells the player hierarchy that balancing stopped.
			playerAnimComp.gameObject.BroadcastMessage ("OnStopBalancing");
		}	

		/// <summary>
		/// Runs the hand-off from the first exec frame: Run2 is played directly, OnRun switches to
		/// the Run state, and OnEndBalance is sent to the player object.
		/// </summary>
		void OnBalanceEndExec( AnimationsFSM self, float time )
		{
			playerAnim.Play( "Run2" );
			playerAnimComp.SendMessage("OnRun");
			playerAnimComp.transform.SendMessage( "OnEndBalance" );
		}

		void OnBalanceEndExit( AnimationsFSM self, float time )
		{

		}

		/// <summary>
		/// Fades out airborne clips, plays the pole-mount clip, plays the grab sound and effort
		/// voice, and broadcasts OnStartClimbing; the exec handler moves to the loop once the mount
		/// clip ends.
		/// </summary>
		void OnStayToFlagPoleEnter( AnimationsFSM self, float time )
		{
			Debug.Log ( "ON StayToFlagPole ENTER" );
			playerAnim.Blend("Jump", 0, 0.2f);
			playerAnim.Blend("JumpLoop", 0, 0.2f);
			playerAnim.Blend("JumpLoopTurnArms", 0, 0.2f);
            playerAnim.Blend("SuperJumpAirWalk", 0, 0.2f);
            playerAnim.Blend("SuperJumpStretch", 0, 0.2f);

			playerAnim.Play( "StayToPoleClimb" );
			
			playerSounds.SendMessage ("PlayPlayerSound", PlayerSounds.PlayerSoundType.grab);
			playerSounds.SendMessage ("PlayPlayerVoice", PlayerSounds.PlayerVoicesType.effort);	
			playerAnimComp.gameObject.BroadcastMessage("OnStartClimbing");
		}	

		void OnStayToFlagPoleExec( AnimationsFSM self, float time )
		{
			if( playerAnim[ "StayToPoleClimb" ].normalizedTime >= 1)
			{
				playerAnimComp.SendMessage( "OnPoleclimbLoop" );	
			}
		}

		void OnStayToFlagPoleExit( AnimationsFSM self, float time )
		{

		}

		/// <summary>
		/// Broadcasts OnStartClimbing again for the loop phase, restarts progress and shows the x
		/// pump hint.
		/// </summary>
		void OnFlagPoleLoopEnter( AnimationsFSM self, float time )
		{
			Debug.Log ( "ON FlagPoleLoop ENTER" );
			playerAnim.Play( "LoopPoleClimb" );	
			playerAnimComp.gameObject.BroadcastMessage("OnStartClimbing");
			currentPumpAnim = 0;
			interfaces.SendMessage("ShowPumpInfoText", "x");
		}	

		/// <summary>
		/// Unlike the grab, climbing progress wraps: with pump input the target is current progress
		/// plus the pump value, so each frame advances by pumpVel times dt, capped by the pump
		/// value. At frequency 5 the speed is 0.4 plus 0.5, which is 0.9 per second, or 0.018 per
		/// frame at dt 0.02. Passing 1 plays a rope sound and restarts at 0. With no pump the pose
		/// slides back toward 0 at 5 per second.
		/// </summary>
		void OnFlagPoleLoopExec( AnimationsFSM self, float time )
		{
			pumpAnimTo = inputs.PumpValue;
                
			float dt = TimeManager.Instance.MasterSource.DeltaTime;
			float pumpVel = 0.4f + inputs.PumpFrequency*inputs.PumpFrequency * 0.02f;
			if(inputs.PumpValue == 0)
			{
				pumpAnimTo = 0;
				currentPumpAnim = Mathf.MoveTowards( currentPumpAnim, pumpAnimTo, 5.0f * dt );
			}
			else
			{
				currentPumpAnim = Mathf.MoveTowards( currentPumpAnim, currentPumpAnim+pumpAnimTo, pumpVel * dt );
				if(currentPumpAnim > 1.0f)
				{
					soundsManager.SendMessage("PlayObstacleSound",AC2_SoundsManager.ObstacleSoundsType.Rope);
					currentPumpAnim = 0.0f;
				}
			}
			playerAnim[ "LoopPoleClimb" ].normalizedTime = currentPumpAnim;
		}

		void OnFlagPoleLoopExit( AnimationsFSM self, float time )
		{
			interfaces.SendMessage("HidePumpInfoText");
		}

		void OnLadderStartEnter( AnimationsFSM self, float time )
		{
			Debug.Log ( "ON LadderStart ENTER" );
			// The hang clip is played frozen at its first frame; the exec handler unfreezes it on
			// the first pump. The zero speed is also what the outer IsStartLadding check reads.
			playerAnim.Play( "HangedToHangedLoop" );
			playerAnim["HangedToHangedLoop"].normalizedTime = 0;
			playerAnim["HangedToHangedLoop"].speed = 0;
			playerAnimComp.gameObject.BroadcastMessage("OnStartLadderPump");	
			this.actionTaken = false;
			
			playerSounds.SendMessage ("PlayPlayerSound", PlayerSounds.PlayerSoundType.grab);
			playerSounds.SendMessage ("PlayPlayerVoice", PlayerSounds.PlayerVoicesType.effort);	

			interfaces.SendMessage("ShowPumpInfoText", "arrows");
		}	

		void OnLadderStartExec( AnimationsFSM self, float time )
		{
			// The ladder stop flag is held on every frame of this state, and a non-zero pump sets
			// the clip to speed 2; when the clip ends, the climbing loop begins.
			kinematics.playerLadderStop = true;
			if( inputs.PumpValue != 0.0f )
			{
				playerAnim[ "HangedToHangedLoop" ].speed = 2.0f;
			}

			if( playerAnim[ "HangedToHangedLoop" ].normalizedTime >= 1.0f)
			{
				playerAnimComp.SendMessage( "OnOnLadderStairLoop" );
			}
		}

		void OnLadderStartExit( AnimationsFSM self, float time )
		{
		}

		void OnLadderLoopEnter( AnimationsFSM self, float time )
		{
			// The loop always starts with the Sx clip, progress at zero, and the ladder stop
			// released.
			currAnim = "HangedLoopSx";
			playerAnim.Play( currAnim );
			finishedPumping = false;
			currentPumpAnim = 0;
			kinematics.playerLadderStop = false;
		}

		/// <summary>
		/// Progress always aims at 1, at the ladder speed from kinematics clamped to 0.1 to 40 and
		/// scaled by 1.72, or at 1.2 when there is no player input. With a ladder speed of 2 and dt
		/// 0.02 the step is 0.0688. At the end of a clip, live input swaps to the other side and
		/// restarts from 0, while no input holds the pose at 1 and sets the ladder stop; progress
		/// stays at 1 until input returns.
		/// </summary>
		void OnLadderLoopExec( AnimationsFSM self, float time )
		{
			pumpAnimTo = 1;
			float dt = TimeManager.Instance.MasterSource.DeltaTime;
			float pumpVel = kinematics.ladderPlayerSpeed;

			finishedPumping = kinematics.noPlayerInputs;

			if(finishedPumping)
				pumpVel = 1.2f;

			pumpVel = Mathf.Clamp(pumpVel, 0.1f, 40);

			currentPumpAnim = Mathf.MoveTowards( currentPumpAnim, pumpAnimTo, pumpVel * dt*1.72f );
			playerAnim[ currAnim ].normalizedTime = currentPumpAnim;
			
			if( currentPumpAnim >= 1)
			{
				if(finishedPumping == false)
				{
					if(currAnim == "HangedLoopSx")
						currAnim = "HangedLoopDx";
					else
						currAnim = "HangedLoopSx";

					currentPumpAnim = 0.0f;
					playerAnim.Play( currAnim );
				}
				else
				{
					kinematics.playerLadderStop = true;
				}
			}	
		}

		void OnLadderLoopExit( AnimationsFSM self, float time )
		{
		}

		void OnLadderEndEnter( AnimationsFSM self, float time )
		{
			Debug.Log ( "ON LadderEnd ENTER" );
			// Broadcasts the same stop message as the crawl end, then cross-fades Jump in over a
			// full second.
			playerAnimComp.gameObject.BroadcastMessage("OnStopCrawlPump");
			playerAnim.CrossFade( "Jump", 1f );
		}	

		void OnLadderEndExec( AnimationsFSM self, float time )
		{
			// Once the Jump clip has played through, OnEndLadderStair with true goes to the player
			// object; the exit handler hides the pump hint.
			if( playerAnim[ "Jump" ].normalizedTime >= 1)
			{
				playerAnimComp.transform.SendMessage( "OnEndLadderStair", true);
			}
		}

		void OnLadderEndExit( AnimationsFSM self, float time )
		{
			interfaces.SendMessage("HidePumpInfoText");
		}

		/// <summary>
		/// Fits the chosen share of the vault clip into the time left before kinematics.VaultTime.
		/// Example with a 1.0 second clip and a share of 0.6, so desiredTime 0.6: with 1.0 left,
		/// the clip waits 0.4 and then plays at speed 1; with 0.4 left, it starts now at speed 1.5.
		/// With 0.2 left the ratio 3 is over 2.5, so the first quarter is skipped, desiredTime
		/// drops to 0.45, and the speed becomes 2.25 from time 0.25. With no time left it plays at
		/// 2.5 from 0.25.
		/// </summary>
		void OnVaultEnter( AnimationsFSM self, float time )
		{
			float vaultRemainingTime = Mathf.Max( 0.0f, kinematics.VaultTime - time );
			float desiredTime = playerAnim[ vaultAnimName ].length * vaultAnimPerc;
			if( vaultRemainingTime >= desiredTime )
			{
				vaultAnimTime = time + ( vaultRemainingTime - desiredTime );
				playerAnim[ vaultAnimName ].speed = 1.0f;
				playerAnim[ vaultAnimName ].normalizedTime = 0.0f;
			}
			else
			{
				vaultAnimTime = time;
			
				if( vaultRemainingTime > 0.0f )
				{
					float ratio = desiredTime / vaultRemainingTime;
					if( ratio <= 2.5f )
					{
						playerAnim[ vaultAnimName ].speed = ratio;
						playerAnim[ vaultAnimName ].normalizedTime = 0.0f;
					}
					else
					{
						desiredTime *= 0.75f;
						ratio = desiredTime / vaultRemainingTime;
						playerAnim[ vaultAnimName ].speed = Mathf.Min( 2.5f, ratio );
						playerAnim[ vaultAnimName ].normalizedTime = 0.25f;
					}
				}
				else
				{
					playerAnim[ vaultAnimName ].speed = 2.5f;
					playerAnim[ vaultAnimName ].normalizedTime = 0.25f;
				}
			}

			playerSounds.SendMessage ("PlayPlayerSound", PlayerSounds.PlayerSoundType.swish);
		}

		/// <summary>
		/// The selected clip is blended in only while it still has no weight and the scheduled
		/// start set in OnVaultEnter has come; the run and idle clips fade out with it.
		/// </summary>
		void OnVaultExec( AnimationsFSM self, float time )
		{
			if( playerAnim[ vaultAnimName ].weight < float.Epsilon )
			{
				if( time >= vaultAnimTime )
				{
					playerAnim.Blend( vaultAnimName, 1.0f, 0.15f);
					playerAnim.Blend( "Run1", 0.0f, 0.15f);
					playerAnim.Blend( "Run2", 0.0f, 0.15f);
					playerAnim.Blend( "Idle", 0.0f, 0.15f);
				}
			}
			// A clip sped up to fit a short vault drops back to speed 1 at its halfway point, so
			// only the first half is rushed.
			if( playerAnim[ vaultAnimName ].speed > 1.0f && playerAnim[ vaultAnimName ].normalizedTime >= 0.5f )
			{
				playerAnim[ vaultAnimName ].normalizedTime = 0.5f;
				playerAnim[ vaultAnimName ].speed = 1.0f;
			}
			// At full weight and 90 percent through, the vault clip fades out over 0.15 seconds;
			// the Land state entered through OnEndVault fades out every vault clip as well.
			if( playerAnim[ vaultAnimName ].weight == 1.0f && playerAnim[ vaultAnimName ].normalizedTime >= 0.9f )
			{
				playerAnim.Blend( vaultAnimName, 0.0f, 0.15f);
			}

		}

		void OnVaultExit( AnimationsFSM self, float time )
		{
			
			Debug.Log ("vault exit");
		}

		/// <summary>
		/// The airborne launch clips fade out while the jump-to-slide clip plays from the base
		/// layer, and the looping slide sound starts; the exit handler stops that sound.
		/// </summary>
		void OnSlideEnter(AnimationsFSM self, float time)
		{
            Debug.Log("ON SLIDE ENTER");
            playerAnim.Blend("Jump", 0, 0.1f);
            playerAnim.Blend("SlideLoopToJump", 0, 0.1f);
            playerAnim.Blend("JumpLoop", 0, 0.1f);

            playerAnim.Play("JumpLoopToSlide");

            playerSounds.SendMessage("PlayPlayerLoopSource");
        }

		void OnSlideExec(AnimationsFSM self, float time)
		{
            // Once the transition clip ends, SlideLoop takes over; Play stops the transition clip
            // because both are on the base layer.
            if (playerAnim.IsPlaying("JumpLoopToSlide") && playerAnim["JumpLoopToSlide"].normalizedTime >= 1)
            {
                playerAnim.Play("SlideLoop");
            }
        }

		void OnSlideExit(AnimationsFSM self, float time)
		{
            playerSounds.SendMessage("StopPlayerLoopSource");
        }

        /// <summary>
        /// Stop with no arguments halts every clip on every layer, so the crash clip plays cleanly
        /// from any pose. The ouch voice plays with it, and the exit handler stops the crash clip.
        /// </summary>
        void OnSlideHitEnter(AnimationsFSM self, float time)
        {
            Debug.Log("ON SLIDEHIT");
            playerAnim.Stop();
            playerAnim.Play("SlideCrash");

            playerSounds.SendMessage("PlayPlayerVoice", PlayerSounds.PlayerVoicesType.ouch);
        }

        void OnSlideHitExec(AnimationsFSM self, float time)
        {
        }

        void OnSlideHitExit(AnimationsFSM self, float time)
        {
            playerAnim.Stop("SlideCrash");
        }

        /// <summary>
        /// A timeout or an empty energy bar picks the Sad clip; any other reason for reaching this
        /// state cross-fades to Happy.
        /// </summary>
        void OnHappySadEnter(AnimationsFSM self, float time)
        {
            Debug.Log("ON HappySad ENTER");
            bool isTimeOutOrDied = (playerAnimComp.IsTimeout || playerAnimComp.IsDead);
            playerAnim.CrossFade(isTimeOutOrDied ? "Sad" : "Happy", 0.25f);
        }

        void OnHappySadExec(AnimationsFSM self, float time)
        {
        }

        void OnHappySadExit(AnimationsFSM self, float time)
        {
        }

        /// <summary>
        /// Stops the airborne clips and plays the trick named from the current entry of the outer
        /// trickIdxs sequence, then advances the index and wraps it to 0 after the last entry. With
        /// a sequence starting 2, 4, 1, the first call plays Trick2 and moves the index to 1. Music
        /// is faded out with an argument of 0.3.
        /// </summary>
        void OnTrickEnter(AnimationsFSM self, float time)
        {
            Debug.Log("OnTRICK ENTER");
            playerAnim.Stop("JumpLoop");
            playerAnim.Stop("SlideLoopToJump");
            playerAnim.Stop("JumpLoopTurnArms");
            playerAnim.Stop("Jump");
            playerAnim.Stop("SuperJumpStretch");

            playerAnim.Play("Trick" + playerAnimComp.trickIdxs[playerAnimComp.currentTrickIdx]);
            playerAnimComp.currentTrickIdx++;
            if(playerAnimComp.currentTrickIdx >= playerAnimComp.trickIdxs.Length)
            {
                playerAnimComp.currentTrickIdx = 0;
            }
            soundsManager.SendMessage("FadeOutMusic", 0.3f);
        }

        void OnTrickExec(AnimationsFSM self, float time)
        {
        }

        void OnTrickExit(AnimationsFSM self, float time)
        {
        }

        /// <summary>
        /// Stops the airborne clips and plays AngelBackFlip at speed 1; this clip gets no layer or
        /// speed setup in the constructor. Music fades out on entry and is faded back in with an
        /// argument of 2 on exit.
        /// </summary>
        void OnAngelBackFlipEnter(AnimationsFSM self, float time)
        {
            Debug.Log("OnANGEL BACK FLIP ENTER");
            playerAnim.Stop("JumpLoop");
            playerAnim.Stop("SlideLoopToJump");
            playerAnim.Stop("JumpLoopTurnArms");
            playerAnim.Stop("Jump");
            playerAnim.Stop("SuperJumpStretch");

            playerAnim.Play("AngelBackFlip");
            playerAnim["AngelBackFlip"].speed = 1f;
            soundsManager.SendMessage("FadeOutMusic", 0.1f);
        }

        void OnAngelBackFlipExec(AnimationsFSM self, float time)
        {
        }

        void OnAngelBackFlipExit(AnimationsFSM self, float time)
        {
            soundsManager.SendMessage("FadeInMusic", 2f);
        }

        /// <summary>
        /// Cross-fades to the super-run clip at base speed and starts its sound; the exit handler
        /// fades that sound out.
        /// </summary>
        void OnSuperRunEnter(AnimationsFSM self, float time)
        {
            playerAnim.CrossFade("SuperRun", 0.2f);
            playerAnim["SuperRun"].speed = 1f;
            soundsManager.SendMessage("PlaySuperRunAnimationSound");
        }

        /// <summary>
        /// Speed rises with kinematics.SuperRunMult: a multiplier of 5 gives 1 plus 0.5, which is
        /// 1.5. Footsteps reuse the run windows on this clip's own cycle.
        /// </summary>
        void OnSuperRunExec(AnimationsFSM self, float time)
        {
            playerAnim["SuperRun"].speed = 1f + kinematics.SuperRunMult * .1f;
            PlayRunFootsteps(playerAnim["SuperRun"].normalizedTime);
        }

        void OnSuperRunExit(AnimationsFSM self, float time)
        {
            soundsManager.SendMessage("FadeOutAnimationSounds");
        }

        /// <summary>
        /// Airborne clips fade out while ZiplineLoop fades in over 0.15 seconds on layer 1; the
        /// liana loop is faded out too in case it was active. The exit handler fades the zipline
        /// clip out.
        /// </summary>
        void OnZiplineLoopEnter(AnimationsFSM self, float time)
        {
            playerAnim.Blend("Jump", 0, 0.1f);
            playerAnim.Blend("JumpLoop", 0, 0.1f);
            playerAnim.Blend("JumpLoopTurnArms", 0, 0.1f);
            playerAnim.Blend("ZiplineLoop", 1, 0.15f);
            playerAnim.Blend("LianaLoop", 0, 0.15f);
        }

        void OnZiplineLoopExec(AnimationsFSM self, float time)
        {
        }

        void OnZiplineLoopExit(AnimationsFSM self, float time)
        {
            playerAnim.Blend("ZiplineLoop", 0, 0.1f);
        }

        /// <summary>
        /// Plays the liana and rope sounds; LianaLoop is stopped and reset to time 0 before being
        /// blended in, so each liana starts from the clip's first frame.
        /// </summary>
        void OnLianaLoopEnter(AnimationsFSM self, float time)
        {
            soundsManager.SendMessage("PlayObstacleSound", AC2_SoundsManager.ObstacleSoundsType.Liana);
            soundsManager.SendMessage("PlayObstacleSound", AC2_SoundsManager.ObstacleSoundsType.Rope);

            playerAnim.Blend("Jump", 0, 0.1f);
            playerAnim.Blend("JumpLoop", 0, 0.1f);
            playerAnim.Blend("JumpLoopTurnArms", 0, 0.1f);
            playerAnim.Blend("ZiplineLoop", 0, 0.15f);
            playerAnim.Stop("LianaLoop");
            playerAnim["LianaLoop"].normalizedTime = 0f;
            playerAnim.Blend("LianaLoop", 1, 0.15f);
        }

        void OnLianaLoopExec(AnimationsFSM self, float time)
        {
        }

        void OnLianaLoopExit(AnimationsFSM self, float time)
        {
            // Stops the liana clip outright and silences the obstacle sounds.
            playerAnim.Stop("LianaLoop");
            soundsManager.SendMessage("StopObstacleSounds");
        }

        /// <summary>
        /// The rope-start clip is stopped before being blended in so it replays from its beginning,
        /// and the arrows pump hint appears.
        /// </summary>
        void OnGrabRopeEnter(AnimationsFSM self, float time)
        {
            soundsManager.SendMessage("PlayObstacleSound", AC2_SoundsManager.ObstacleSoundsType.Rope);

            playerAnim.Blend("Jump", 0, 0.1f);
            playerAnim.Blend("JumpLoop", 0, 0.1f);
            playerAnim.Blend("JumpLoopTurnArms", 0, 0.1f);
            playerAnim.Stop("GrabRopeStart");
            playerAnim.Blend("GrabRopeStart", 1, 0.15f);

            interfaces.SendMessage("ShowPumpInfoText", "arrows");
        }

        /// <summary>
        /// Rope arm speed follows the pump: the pump value times 3.75, clamped to 1.33 to 3.75, so
        /// a pump of 0.2 gives 1.33 and 0.8 gives 3.0. A pump below 0.2 with more than 0.2 seconds
        /// since the last pump holds the current clip at its end instead of chaining. Otherwise
        /// clips chain start, left, right, left and so on, each swap playing a rope sound.
        /// </summary>
        void OnGrabRopeExec(AnimationsFSM self, float time)
        {
            float totalTime = TimeManager.Instance.MasterSource.TotalTime;
            float pumpValue = inputs.PumpValue;
            float ropeSpeed = (pumpValue * 3.75f);
            ropeSpeed = Mathf.Clamp(ropeSpeed, 1.33f, 3.75f);
            bool noPumpForTooLong = pumpValue < 0.2f && totalTime - inputs.LastPumpTime > 0.2f;

            playerAnim["GrabRopeLeftArm"].speed = ropeSpeed;
            playerAnim["GrabRopeRightArm"].speed = ropeSpeed;

            if (playerAnim["GrabRopeStart"].normalizedTime >= 1 && !noPumpForTooLong)
            {
                soundsManager.SendMessage("PlayObstacleSound", AC2_SoundsManager.ObstacleSoundsType.Rope);
                playerAnim.Play("GrabRopeLeftArm");
                playerAnim.Stop("GrabRopeStart");
            }
            if (playerAnim["GrabRopeLeftArm"].normalizedTime >= 1 && !noPumpForTooLong)
            {
                soundsManager.SendMessage("PlayObstacleSound", AC2_SoundsManager.ObstacleSoundsType.Rope);
                playerAnim.Play("GrabRopeRightArm");
                playerAnim.Stop("GrabRopeLeftArm");
            }
            if (playerAnim["GrabRopeRightArm"].normalizedTime >= 1 && !noPumpForTooLong)
            {
                soundsManager.SendMessage("PlayObstacleSound", AC2_SoundsManager.ObstacleSoundsType.Rope);
                playerAnim.Play("GrabRopeLeftArm");
                playerAnim.Stop("GrabRopeRightArm");
            }
        }

        void OnGrabRopeExit(AnimationsFSM self, float time)
        {
            // All three rope clips fade out over 0.4 seconds, obstacle sounds stop, and the pump
            // hint is hidden.
            playerAnim.Blend("GrabRopeStart", 0, 0.4f);
            playerAnim.Blend("GrabRopeLeftArm", 0, 0.4f);
            playerAnim.Blend("GrabRopeRightArm", 0, 0.4f);
            soundsManager.SendMessage("StopObstacleSounds");
            interfaces.SendMessage("HidePumpInfoText");
        }

        void OnFinalSceneEnter(AnimationsFSM self, float time)
        {
            // onceFlag is re-armed on every entry so the flight trigger can fire again after
            // re-entering the state.
            onceFlag = true;
            playerAnim.CrossFade("StayToFinalScene", 0.2f);
        }

        void OnFinalSceneExec(AnimationsFSM self, float time)
        {
            // At the clip's halfway point StartHelicopterFlight is broadcast once, through the
            // kinematics component to its GameObject and children.
            if (playerAnim["StayToFinalScene"].normalizedTime >= 0.5f && onceFlag)
            {
                onceFlag = false;
                kinematics.BroadcastMessage("StartHelicopterFlight");
            }
        }

        void OnFinalSceneExit(AnimationsFSM self, float time)
        {
        }

        #endregion

		#region Private AnimationStates
        /// <summary>
        /// Vault clip names shared by InitVaultAnimations and BlendOutVaults; OnVault can select
        /// Vault1 or VaultLong1.
        /// </summary>
        protected string[] vaultAnimations = new string[]
        {
            "Vault1", "Vault2", "VaultLong1"
        };
		#endregion
		#region Private FSM Fields
        /// <summary>
        /// Guards the single helicopter trigger in the final scene.
        /// </summary>
        protected bool onceFlag = true;
		protected PlayerAnimations playerAnimComp;
		protected Animation playerAnim;
		protected PlayerSounds playerSounds;
		protected AC2_OffgameSoundsManager offgameSoundsManager;
		protected AC2_SoundsManager soundsManager;
		protected AC2_Interface interfaces;
		/// <summary>
		/// Entry time of the Jump state, compared with the master clock to time the arm-turn loop.
		/// </summary>
		protected float stateEnterTime = 0.0f;
		/// <summary>
		/// One-shot guard shared by Jump, CrawlStart and LadderStairStart; each of those states
		/// clears it on entry.
		/// </summary>
		protected bool actionTaken = false;
		protected AC2_GameManager gameManager = null;
		protected AC2_CameraManager cameraManager = null;
		#endregion

		#region Private Fields
		protected PlayerInputs inputs = null;
		protected PlayerKinematics kinematics = null;
		#endregion
		protected BalanceController balanceController = null;
		
		#region Private Properties and Methods

		#region Vault Animations
		/// <summary>
		/// Internal so the outer OnVault can choose the clip and its share of the vault before
		/// switching to the Vault state.
		/// </summary>
		internal string vaultAnimName = "Vault1";
		internal float vaultAnimPerc = 0.8f;
		/// <summary>
		/// Start time chosen by OnVaultEnter; OnVaultExec waits for it before blending the clip in.
		/// </summary>
		protected float vaultAnimTime = 0.0f;
		#endregion

		/// <summary>
		/// Set when a landing forces a roll from a drop over 10 units; stops OnLandExec from
		/// cancelling that roll.
		/// </summary>
		protected bool forcedRoll = false;
		/// <summary>
		/// Tracks which of the two per-cycle footstep windows fires next.
		/// </summary>
		protected bool footstepMessage = false;

		/// <summary>
		/// Pump progress shared by the grab, crawl, pole and ladder states: pumpAnimTo is the
		/// target, currentPumpAnim the normalized time written to the active clip, and
		/// finishedPumping the latch. Each of those states' entry handlers resets currentPumpAnim.
		/// </summary>
		protected float pumpAnimTo = 0.0f;
		protected float currentPumpAnim = 0.0f;
		protected float heightVelocity = 0;
		protected bool finishedPumping = false;

		/// <summary>
		/// Name of the ladder loop clip currently being moved by hand.
		/// </summary>
		protected string currAnim;

		protected float ladderAnimSpeedCoeff = 0.0f;
		#endregion
	}

    #endregion

    //ENDOF ANIM STATE MACHINE -------------------------------------



	#region Internal or Private Fields

	protected bool isTimeout = false;
	/// <summary>
	/// End-of-run flags set by the timeout, energy and finish messages. HappySad entry reads the
	/// first two through IsTimeout and IsDead; OnReset and OnInitSession clear them.
	/// </summary>
	protected bool isDead = false;
	protected bool isFinished = false;

	/// <summary>
	/// Trick sequence filled by RandomizeTricks; OnTrickEnter reads the entry at currentTrickIdx
	/// and advances the index.
	/// </summary>
	protected int[] trickIdxs;
	protected int currentTrickIdx;

	protected PlayerInputs inputs;
	protected AnimationsFSM fsm;
	protected PlayerKinematics kinematics;

	/// <summary>
	/// Updated by the ground messages and read by the Idle exec handler before it allows a run.
	/// </summary>
	protected bool isOnGround = true;
	protected int lastVaultId = -1;

	#endregion
	#endregion

	#region Monobehaviours Overrides

	/// <summary>
	/// Gets the current animation state of the player
	/// </summary>		
	public AnimState FSMState
	{
		// Reads the state the FSM is currently in.
		get{ return fsm.State; }
	}

	public bool IsTimeout
	{
		get{ return this.isTimeout; }
	}

	public bool IsDead
	{
		get{ return this.isDead; }
	}

	public bool IsFinished
	{
		get{ return this.isFinished; }
	}

	public float VaultVelocityMultiplier
	{
		get{ return 1.0f; }
	}

    /// <summary>
    /// True in the first 34 percent of LandToRun while in Land, the same point where OnLandExec
    /// allows an early run.
    /// </summary>
    public bool IsLanding()
    {
        return fsm.State == AnimState.Land && playerAnimation.IsPlaying("LandToRun") && playerAnimation["LandToRun"].normalizedTime < 0.34f;
    }

    /// <summary>
    /// True in the first 52 percent of RollToRun while in Land.
    /// </summary>
    public bool IsRolling()
    {
        return fsm.State == AnimState.Land && playerAnimation.IsPlaying("RollToRun") && playerAnimation["RollToRun"].normalizedTime < 0.52f;
    }

	public bool IsStartCrawling()
	{
        return fsm.State == AnimState.CrawlStart;
	}

	public bool IsEndCrawling()
	{
        return fsm.State == AnimState.CrawlEnd;
	}

	/// <summary>
	/// True only once a pump has unfrozen the hang clip in LadderStairStart, raising its speed from
	/// 0 to 2.
	/// </summary>
	public bool IsStartLadding()
	{
        return fsm.State == AnimState.LadderStairStart && playerAnimation["HangedToHangedLoop"].speed > 0;
	}

	/// <summary>
	/// Inputs and kinematics are cached before the FSM is built, since its constructor reads
	/// components from the inputs' GameObject. fsm is only assigned here, so Update and every
	/// message handler depend on Start having run.
	/// </summary>
	void Start()
	{
		//Caching Input componet to access player acceleration
		inputs = gameObject.GetComponent<PlayerInputs> ();
		kinematics = gameObject.GetComponent<PlayerKinematics>();

		//Initialize FSM
		fsm = new AnimationsFSM( this, playerAnimation, inputs );
		RandomizeTricks();

		//Init Flags
		isTimeout = false;
		isDead = false;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the choice is 0 to 3 and picks one
    /// of four fixed nine-entry sequences; each entry is 1 to 4, matching the Trick clip names.
    /// </summary>
    void RandomizeTricks()
    {
        int trickChoice = UnityEngine.Random.Range(0, 4);
        switch (trickChoice)
        {
            case 0:
                trickIdxs = new int[] { 1, 2, 3, 4, 2, 1, 4, 3, 1 };
                break;
            case 1:
                trickIdxs = new int[] { 2, 4, 1, 3, 2, 1, 3, 4, 1 };
                break;
            case 2:
                trickIdxs = new int[] { 3, 1, 2, 4, 1, 2, 3, 4, 1 };
                break;
            case 3:
                trickIdxs = new int[] { 4, 1, 3, 2, 1, 4, 3, 2, 1 };
                break;
        }
    }


	/// <summary>
	/// The FSM step runs the current state's exec handler first; the debug flags then report the
	/// clips left playing afterward.
	/// </summary>
	void Update()
	{
		//FSM Execution
		fsm.Update();
		
		//Debugging ------------------------------
		isPlayingRun = playerAnimation.IsPlaying("SuperJumpStretch");
		isPlayingRun2 = playerAnimation.IsPlaying("Run2");

		isPlayingIdle = playerAnimation.IsPlaying("Idle");
		isPlayingGrab = playerAnimation.IsPlaying("GrabToRun");
		isPlayingSuperRun = playerAnimation.IsPlaying("SuperRun");
		isPlayingSlideHit = playerAnimation.IsPlaying("SlideHit");
		isPlayingCrawl = ( playerAnimation.IsPlaying ( "OnCrawlSx" ) || playerAnimation.IsPlaying ( "OnCrawlDx" ) );
        isPlayingHappy = playerAnimation.IsPlaying("Happy");
        isPlayingSad = playerAnimation.IsPlaying("Sad");
        isPlayingNormalRun = playerAnimation.IsPlaying("Run");
	}

	#region Animations events messages
	/// <summary>
	/// A slide crash is not interrupted by leaving the ground; any other state switches to Jump.
	/// </summary>
	void OnPlayerOffGround()
	{
		if( fsm.State!=AnimState.SlideHit)
		{
			fsm.State = AnimState.Jump;
		}
		isOnGround = false;
	}

	/// <summary>
	/// Landing does not interrupt a grab start or a slide crash; any other state goes to Land.
	/// </summary>
	void OnPlayerOnGround()
	{
		isOnGround = true;

		if( fsm.State!=AnimState.GrabStart && fsm.State!=AnimState.SlideHit)
		{
			fsm.State = AnimState.Land;
		}
	}

	/// <summary>
	/// Run and Idle requests are ignored during a vault, so a vault ends only through OnEndVault.
	/// </summary>
	void OnRun()
	{
		if(fsm.State!=AnimState.Vault)
		{
			fsm.State = AnimState.Run;
		}
	}

	void OnIdle()
	{
		if(fsm.State!=AnimState.Vault)
		{
			fsm.State = AnimState.Idle;
		}
	}

	void OnGrab()
	{
		// These handlers switch the FSM state directly, with no checks on the current state.
		fsm.State = AnimState.GrabStart;
	}

	void OnGrabStay()
	{
		fsm.State = AnimState.GrabStay;
	}

	void OnGrabPump()
	{
		fsm.State = AnimState.GrabPump;
	}

	void OnGrabEnd()
	{
		fsm.State = AnimState.GrabEnd;
	}

	void OnCrawl()
	{
		fsm.State = AnimState.CrawlStart;
	}

	void OnCrawlStay()
	{
		fsm.State = AnimState.CrawlStay;
	}

	void OnCrawlDx()
	{
		fsm.State = AnimState.CrawlDx;
	}

	void OnCrawlSx()
	{
		fsm.State = AnimState.CrawlSx;
	}

	void OnCrawlEnd()
	{
		fsm.State = AnimState.CrawlEnd;
	}

	void OnBalance()
	{
		fsm.State = AnimState.BalanceStart;
	}

	void OnBalanceStay()
	{
		fsm.State = AnimState.BalanceStay;
	}

	void OnBalancePump()
	{
		fsm.State = AnimState.BalancePump;
	}

	void OnBalanceEnd()
	{
		fsm.State = AnimState.BalanceEnd;
	}

	void OnFlagPole()
	{
		fsm.State = AnimState.StayToFlagPole;
	}

	void OnPoleclimbLoop()
	{
		fsm.State = AnimState.FlagPoleLoop;
	}

	void OnLadderStair()
	{
		fsm.State = AnimState.LadderStairStart;
	}

	void OnOnLadderStairLoop()
	{
		// The handler name matches the message OnLadderStartExec sends when the hang clip ends.
		fsm.State = AnimState.LadderStairLoop;
	}

	void OnLadderStairEnd()
	{
		fsm.State = AnimState.LadderStairEnd;
	}

    void OnStartZipline()
    {
        fsm.State = AnimState.ZiplineLoop;
    }

    void OnStartGrabRope()
    {
        fsm.State = AnimState.GrabRope;
    }

    void OnStartLiana()
	{
		fsm.State = AnimState.LianaLoop;
	}

	void OnFinishLiana()
	{
		// Leaving a liana, zipline or rope goes to Jump, so the airborne clips take over.
		fsm.State = AnimState.Jump;
	}

    void OnFinishZipline()
    {
        fsm.State = AnimState.Jump;
    }

    void OnFinishGrabRope()
    {
        fsm.State = AnimState.Jump;
    }

    void OnHappySad()
    {
        fsm.State = AnimState.HappySad;
    }

    void OnFinalScene()
    {
        fsm.State = AnimState.FinalScene;
    }

	/// <summary>
	/// Vault1 uses 60 percent of its clip and VaultLong1 80 percent; any other vault type keeps the
	/// last chosen name and share. The state switches to Vault in every case.
	/// </summary>
	void OnVault( PlayerSpecialMoves.VaultType vaultType )
	{
		switch( vaultType )
		{
			case PlayerSpecialMoves.VaultType.Vault1:
				{
					int vaultId = 1;
					fsm.vaultAnimName = "Vault" + vaultId;
					this.lastVaultId = vaultId;

					fsm.vaultAnimPerc = 0.6f;
				}
				break;
			case PlayerSpecialMoves.VaultType.VaultLong1:
				{
					fsm.vaultAnimName = "VaultLong1";		
					fsm.vaultAnimPerc = 0.8f;
				}
				break;
		}
		fsm.State = AnimState.Vault;
	}

	void OnEndVault()
	{
		// Ending a vault goes to Land; OnLandEnter sees Vault as the previous state on a hard
		// landing and resumes running.
		fsm.State = AnimState.Land;
	}

    void OnSlide()
    {
        fsm.State = AnimState.Slide;
    }

    void OnSlideObstacleHit()
    {
        fsm.State = AnimState.SlideHit;
    }

    void OnSuperRunTrigger()
    {
        fsm.State = AnimState.SuperRun;
    }

	void OnRespawn()
	{
        // A respawn starts in Jump so the airborne clips play until the next ground message.
        fsm.State = AnimState.Jump;
	}

	void OnFinished()
	{
		// The finished flag is kept either way, but the happy or sad scene starts only when on the
		// ground.
		isFinished = true;
		if( kinematics.IsOnGround )
        {
            fsm.State = AnimState.HappySad;
        }
	}

	void OnTimeout()
	{
		// The timeout scene waits for the ground and for the end of any crawl, grab, rope, climb
		// or liana; otherwise only the flag is set.
		isTimeout = true;
		if( this.kinematics.IsOnGround && 
		    this.kinematics.IsCrawling == false &&
		    this.kinematics.IsGrabbing == false &&
		    this.kinematics.IsGrabRoping == false &&
		    this.kinematics.IsClimbing == false && 
		    this.kinematics.IsLianaing == false)
		{
			fsm.State = AnimState.HappySad;
		}
	}



	void OnEnergyFinished()
	{
        // The HappySad entry reads this flag to choose the Sad clip.
        isDead = true;
		if( kinematics.IsOnGround )
		{
			fsm.State = AnimState.HappySad;
		}
	}

	void OnReset()
	{
		// A reset also treats the player as grounded and draws a new trick sequence.
		isTimeout = false;
		isOnGround = true;
		isDead = false;
		fsm.State = AnimState.Idle;
        RandomizeTricks();
    }

    void OnInitSession()
    {
        // Unlike OnReset, this leaves isOnGround and the trick sequence unchanged.
        isTimeout = false;
        isDead = false;
        fsm.State = AnimState.Idle;
    }


	#endregion

	#endregion
}
