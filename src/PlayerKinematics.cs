/*
 * Moves the player character each physics step and keeps its ground, jump and movement-mode state.
 * Unity message handlers (OnGrab, OnBalance, OnVault, OnSlideTrigger and the others) set mode
 * flags, time windows and gravity. FixedUpdate reads that state to build one displacement for
 * CharacterController.Move. It then works out the ground again from the move's collision flags and
 * a downward RaycastAll, and broadcasts ground-change events that come back into OnPlayerOnGround
 * and OnPlayerOffGround. Update turns the body toward the horizontal velocity, and
 * OnReset/SetReset clear the state and place the player at a child of the RespawnPoints object.
 */
using UnityEngine;
using SBS.Core;

[RequireComponent(typeof(PlayerAnimations)),
 RequireComponent(typeof(CharacterController)),
 RequireComponent(typeof(PlayerSpecialMoves)),
 RequireComponent(typeof(PlayerInputs)),
 AddComponentMenu("Player/Kinematics")]
 
/// <summary>
/// Fisica e movimento della scimmia
/// </summary>
public class PlayerKinematics : MonoBehaviour
{
	#region Properties
	public bool IsOnGround											{ get { return this.isOnGround; } }
	public GroundProperties CurrentGroundProperties						{ get { return this.groundProperties; } }
	public Vector3 GroundNormal										{ get { return this.groundNormal; } }
	public Obstacle GroundObstacle									{ get { return this.groundObstacle; } }

	public bool IsVaulting											{ get { return this.vaulting; } }
	public bool IsGrabbing											{ get { return this.grabbing; } }
	public bool IsSliding											{ get { return this.sliding; } }
	public bool IsSuperRunning										{ get { return this.superRunning; } }
	public bool IsCrawling											{ get { return this.crawling; } }
	public bool IsBalancing											{ get { return this.balancing; } }
	public bool IsLadding											{ get { return this.ladding; } }
	public bool IsLianaing											{ get { return this.lianaing; } }
	public bool IsClimbing											{ get { return this.climbing; } }
	public bool IsZiplining											{ get { return this.zipLining; } }
	public bool IsGrabRoping										{ get { return this.grabRoping; } }
	
	public Vector3 Velocity											{ get { return this.velocity; } }
	public Vector3 GrabVelocity										{ get { return this.grabVelocity; } }
	
	public float GroundHeight										{ get { return this.groundHeight; } }
	public float GroundHeightBeforeJump								{ get { return this.groundHeightBeforeJump; } }
	
	public bool HasGroundBelow										{ get { return this.hasGroundBelow; } }
	/// <summary>
	/// Height above the last detected ground. When FixedUpdate finds nothing below, groundHeight is
	/// the -2000 sentinel, so a player at y = 5 reports 2005.
	/// </summary>
	public float DistanceFromGround									{ get { return this.transform.position.y - this.groundHeight; } }
	
	public float LastRespawnTime									{ get { return this.lastRespawnTime; } }
	public float VaultTime											{ get { return this.vaultTime; } }
	public float LastVaultTime										{ get { return this.lastVaultTime; } }
	public GrabTypes GrabType										{ get { return this.grabType; } }
	public float LastJumpTime										{ get { return this.lastJumpTime; } }

	public float MaxJumpHeight										{ get { return this.maxJumpHeight; } }

	public float SuperRunMult										{ get { return this.superRunMult; } }
	public bool IsSuperJump											{ get { return this.isSuperJump; } }

	public bool IsRespawning										{ get { return this.respawning; } }
	/// <summary>
	/// Reads through the FinalSceneController fetched in Awake; FixedUpdate also reads it on every
	/// step.
	/// </summary>
	public bool IsFinalScene										{ get { return this.controllerFinalScene.FinalSceneActive; } }
	#endregion
	
	// Configurazione
	public float gravity					= -9.81f;
	public float jumpHeight					= 1.0f;
	/// <summary>
	/// Length of the buffered-jump window opened by an action press in the air. OnPlayerOnGround
	/// jumps if landing falls inside it.
	/// </summary>
	public float jumpTimeWindowSize			= 0.1f;
	/// <summary>
	/// Grace period after leaving the ground during which a press still counts as grounded.
	/// extraJumpTimePlatform replaces it when a falling-ready obstacle was stood on within the last
	/// 0.5 s.
	/// </summary>
	public float extraJumpTime				= 0.1f;
	public float extraJumpTimePlatform		= 0.3f;
	
	/// <summary>
	/// Rebuilt from inputs.wantedVelocity at the start of every FixedUpdate, so outside writes last
	/// only until the next physics step. Update uses it for facing.
	/// </summary>
	public Vector3 velocity					= Vector3.zero;
	/// <summary>
	/// Offset in the zipline handle's local space; the player is pinned to
	/// handle.TransformPoint(offset) every physics step.
	/// </summary>
	public Vector3 zipLineOffset			= Vector3.zero;
	
	protected const float crawling_speed	= 3.0f;
	/// <summary>
	/// Also the 20% speed factor applied while the landing animation plays.
	/// </summary>
	protected const float crawling_min_speed = 0.2f;
	protected const float climbing_speed	= 1.7f;
	protected const float ladder_speed		= 3.0f;
	
	public bool cheatStartPosition		    = true;
	
	protected AC2_Interface interfaces;
	protected AC2_GameManager gameManager;
	protected FiniteStateMachine cameraFsm;
	protected CharacterController controller;
	protected PlayerContactsHandler contactsHandler;
	protected AC2_CameraManager cameraManager;
	protected PlayerInputs inputs;
	protected PlayerAnimations	anims;
	protected PlayerSpecialMoves specialMoves;
	protected BalanceController balanceController;
	protected ArmEnergyController armEnergyController;
	
	/// <summary>
	/// Vertical speed kept apart from the horizontal input. Gravity adds to it while airborne, Jump
	/// sets it, and OnPlayerOnGround zeroes it.
	/// </summary>
	protected float heightSpeed;
	protected bool isOnGround				= false;
	protected bool prevCollidedBelow;
	protected GroundProperties groundProperties		= null;
	protected Platform activePlatform;
	/// <summary>
	/// Jump and OnGrab reset both windows to an upper bound of zero, which serves as the closed
	/// state. IsInRange is then tested against the master game time.
	/// </summary>
	protected SBS.Core.Interval<float> jumpTimeWindow			= SBS.Core.Interval<float>.CreateUpperBound(0.0f);
	protected SBS.Core.Interval<float> extraJumpTimeWindow	= SBS.Core.Interval<float>.CreateUpperBound(0.0f);
	protected bool hasGroundBelow			= true;
	/// <summary>
	/// Highest ground point found under the player. FixedUpdate lowers it to -2000 before each
	/// detection so any real hit wins the Mathf.Max; grab and climb set it to the ledge top
	/// instead.
	/// </summary>
	protected float groundHeight		= 0.0f;
	/// <summary>
	/// Ground height from the last step that had touching or close ground. It keeps the takeoff
	/// height while airborne because FixedUpdate only changes it on such steps.
	/// </summary>
	protected float groundHeightBeforeJump	= 0.0f;
	protected Vector3 groundNormal			= Vector3.up;
	protected Obstacle groundObstacle;
	/// <summary>
	/// Game time after which FixedUpdate forces OnEndVault. OnVault sets it 0.8 s ahead, and
	/// OnEndVault pushes it 0.2 s further while the player is still inside the vault collider.
	/// </summary>
	protected float vaultExitForceTime      = -1.0f;
	
	protected bool vaulting					= false;
	protected bool grabbing					= false;
	protected bool crawling					= false;
	protected bool balancing                = false;
	protected bool ladding					= false;
	protected bool climbing					= false;
	/// <summary>
	/// Cleared by OnStopClimbing; while false the climb branch stops vertical motion and fires the
	/// finish messages.
	/// </summary>
	protected bool climbingActive			= true;

	protected Obstacle grabbedObstacle;
	protected bool sliding					= false;
	protected bool tricking                 = false;
	protected bool superRunning				= false;
	protected float lastJumpTime			= -1.0f; 
	
	protected BoxCollider vaultCollider;
	protected float vaultTime				= 0.0f;
	
	/// <summary>
	/// Latest contact reported by PlayerContactsHandler; OnInstantHit passes it to the grab check.
	/// </summary>
	protected PlayerContactsHandler.Hit instantHit	= null;
	protected PlayerContactsHandler.Hit futureHit	= null;
	
	protected Vector3 grabStartPosition;
	protected Quaternion grabStartRotation;
	
	/// <summary>
	/// Result of the last CheckGrabAttachment. OnGrab, OnFlagPole and OnEndGrab choose the 2.04
	/// offsets when it is perfect and the 2.72 offsets for every other value.
	/// </summary>
	protected GrabTypes grabType			= GrabTypes.bad;
	public enum GrabTypes
	{
		perfect = 0x0,
		bad,
		climb,
		none,
	};
	
	protected Vector3 grabVelocity			= Vector3.zero;
	protected float lastVaultTime			= -1.0f;
	protected float maxJumpHeight			= 0.0f;
	protected ControllerColliderHit controllerColliderHit	= null;
	protected FinalSceneController controllerFinalScene;
	
	/// <summary>
	/// Snapshot taken on every non-trick step; OnEndTrickCamera restores it.
	/// </summary>
	protected Vector3 prevTrickVelocity;
	protected float prevTrickHeightSpeed;
	
	protected float superRunMult			= 1.0f;
	protected float lastFallingPlatformTime	= -1.0f;
	
	/// <summary>
	/// Gravity before a slide started. OnEndTrickCamera and SetReset restore it; baseGravity is the
	/// inspector value captured in Awake.
	/// </summary>
	protected float prevGravity				= 0.0f;
	protected float baseGravity				= 0.0f;
	
	/// <summary>
	/// Set by OnSuperJumpTrigger and read by Jump. A jump is boosted only while super running with
	/// this flag set.
	/// </summary>
	protected bool superJumpReady;
	public bool isSuperJump;
	
	protected GameObject respawnPoints;
	protected bool firstTimePositionCheat	= true;
	protected Vector3 startPlayerPositionCheat;
	
	/// <summary>
	/// Game time at which a slide first found no ground at all under the ray; set only once while
	/// it is still non-positive.
	/// </summary>
	protected float slidingEdgeTime			= -1.0f;
	protected float lastRespawnTime			= -1.0f;
	protected bool respawning				= false;
	protected bool isTimeout				= false;
	protected bool isDead					= false;
	protected bool isFinished				= false;
	
	public bool noPlayerInputs;
	public float ladderPlayerSpeed;
	public bool playerLadderStop			= true;
	
	/// <summary>
	/// Zone sizes passed to the interface balance bar for both balance beams and ziplines.
	/// </summary>
	protected int balancing_green_zone		= 35;
	protected int balancing_yellow_zone		= 80;
	protected bool shakeCameraActivated		= false;
	protected bool jumpedOnBalance			= false;
	
	protected bool zipLining				= false;
	private Transform ziplineHandleTr;

	protected bool lianaing					= false;
	private Transform lianaAttachTr;
	protected float lianaStartTime			= -1.0f;

	protected bool grabRoping				= false;
	protected Transform grabRopeHandleTr;
	
	//
	// Actions
	//
	protected void Jump()
	{
		// Closing both windows stops a buffered press or the coyote window from firing a second
		// jump after this one.
		this.jumpTimeWindow			= SBS.Core.Interval<float>.CreateUpperBound(0.0f);
		this.extraJumpTimeWindow	= SBS.Core.Interval<float>.CreateUpperBound(0.0f);
		
		// v = sqrt(2 g h): with -9.81 and 1.0 the speed is about 4.43. A slide scales it to about
		// 3.32, and a ready super jump multiplies by 1.3 (about 5.76 from standing).
		this.heightSpeed	= Mathf.Sqrt(-this.gravity * this.jumpHeight * 2.0f);
		if (this.IsSliding) this.heightSpeed *= 0.75f;

		if (this.superRunning && this.superJumpReady)
		{
			this.heightSpeed *= 1.3f;
			isSuperJump = true;
			
			LevelRoot.Instance.BroadcastMessage("OnSuperJump");
		}
			
		// OnActionButtonDown ignores presses for 0.3 s after this time, and FixedUpdate uses the
		// same 0.3 s for its forward push in the air.
		this.lastJumpTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	private void Awake()
	{
		// The tagged GameManagers, Interface, MainCamera and RespawnPoints objects must exist when
		// Awake runs, because each result is dereferenced here or on first use.
		this.gameManager		= GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
		this.interfaces		= GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_Interface>();
		this.cameraFsm		= GameObject.FindGameObjectWithTag("MainCamera").GetComponent<FiniteStateMachine>();
		this.cameraManager    = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_CameraManager>();
		this.controller	    = this.gameObject.GetComponent<CharacterController>();
		this.contactsHandler	= this.gameObject.GetComponent<PlayerContactsHandler>();
		this.inputs			= this.gameObject.GetComponent<PlayerInputs>();
		this.anims			= this.gameObject.GetComponent<PlayerAnimations>();
		this.specialMoves	    = this.gameObject.GetComponent<PlayerSpecialMoves>();
		this.balanceController= this.gameObject.GetComponent<BalanceController>();
		this.armEnergyController= this.gameObject.GetComponent<ArmEnergyController>();
		this.respawnPoints    = GameObject.FindGameObjectWithTag("RespawnPoints");
		this.startPlayerPositionCheat = this.gameObject.transform.position;
		this.firstTimePositionCheat = true;
		// Captures the inspector gravity so OnSlideTrigger, OnReset and SetReset can restore it
		// after a slide changes it.
		this.baseGravity = this.gravity;
		
		
		this.controllerFinalScene = this.gameObject.GetComponent<FinalSceneController>();
	}
	
	//
	// Handle Unity events
	//
	
	// Called by Unity for every collision between the player and an object.
	// We use this to detect being on the ground, which is otherwise quite complicated.
	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// Unity calls this during CharacterController.Move, so after Move returns in FixedUpdate
		// this holds a contact from that move. Its collider and point are read when Move reports
		// CollidedBelow.
		this.controllerColliderHit	= hit;
	}
	

	/// <summary>
	/// True in any of the eight attached modes. In them FixedUpdate applies no gravity and zeroes
	/// vertical velocity. Sliding and vaulting are not included.
	/// </summary>
	private bool isInSpecialGameplay()
	{
		return this.grabbing || this.crawling || this.balancing || this.climbing || this.zipLining || this.lianaing || this.grabRoping || this.ladding;
	}
	
	private void FixedUpdate()
	{

		// While a respawn is pending, facing is pinned to the level root's forward.
		if (this.respawning)
			this.gameObject.transform.forward = LevelRoot.Instance.gameObject.transform.forward;
		
		float deltaTime     = Time.fixedDeltaTime;
		// Every time window in this class uses the master game time rather than Unity's clock.
		float currentTime	= TimeManager.Instance.MasterSource.TotalTime;
		
		// For event dispatch.
		bool prevIsOnGround					= this.isOnGround;
		GroundProperties prevGroundProperties		= this.groundProperties;
		Obstacle prevGroundObstacle = this.groundObstacle;
		
		// Apply gravity.
		if (this.isOnGround == false && this.vaulting == false && !this.isInSpecialGameplay())
			this.heightSpeed += this.gravity * deltaTime;
		
		// Force exiting vaulting state.
		if (this.vaulting)
		{
			// Once the deadline passes, OnEndVault either ends the vault or extends it by 0.2 s.
			// Capping upward speed at 1 keeps a vault from launching the player.
			if (currentTime > this.vaultExitForceTime)
				this.gameObject.SendMessage("OnEndVault");
			if (this.heightSpeed > 1.0f)
				this.heightSpeed = 1.0f;
		}

		// Horizontal motion comes from this step's input only. Earlier velocity carries over only
		// through heightSpeed.
		this.velocity = this.inputs.wantedVelocity;
		
		// The double cross product projects the input onto the plane of groundNormal. On flat
		// ground with normal up, input (3,0,4) keeps its direction. A zero input gives a zero
		// vector, so the grounded velocity below becomes zero.
		Vector3 groundDir = Vector3.Cross(Vector3.Cross(this.groundNormal, this.velocity), this.groundNormal).normalized;
		
		if (this.isOnGround)
			this.velocity = groundDir * this.velocity.magnitude;
		
		// When dt is 0.02 the half-step term adds -0.098 to heightSpeed. Grounded steps usually
		// have heightSpeed at zero, so only the slope-following y and this term remain.
		if (!this.isInSpecialGameplay())
			this.velocity.y += this.heightSpeed + 0.5f * this.gravity * deltaTime; // integrazione verlet semplice
		else this.velocity.y = 0.0f;
		
		if (this.vaulting)
			this.velocity *= this.anims.VaultVelocityMultiplier;
		// Landing slows movement to crawling_min_speed (20%), except during a super run.
		if (anims.IsLanding() && !this.superRunning) this.velocity *= crawling_min_speed;
		
		// During a trick the velocity and vertical speed before it are kept so OnEndTrickCamera can
		// restore them.
		if (this.tricking) this.velocity *= 0.0f;
		else
		{
			this.prevTrickVelocity = this.velocity;
			this.prevTrickHeightSpeed = this.heightSpeed;
		}
		
		// The multiplier grows by 1.4 per second and is clamped to [1, 2.4], so it reaches its
		// maximum one second after OnSuperRunTrigger resets it to 1.
		if (this.superRunning)
		{
			this.superRunMult += deltaTime * 1.4f;
			this.superRunMult = Mathf.Clamp(this.superRunMult, 1.0f, 1.0f + 1.4f);
			this.velocity *= this.superRunMult;
		}
		
		if (!isOnGround)
		{
			// Tracks the peak height of the current airborne phase; it is reset to -10000 on every
			// grounded step at the end of this method.
			if (this.gameObject.transform.position.y > this.maxJumpHeight)
				this.maxJumpHeight = this.gameObject.transform.position.y;
			Vector3 velFlat = this.velocity;
			velFlat.y = 0.0f;
			// Within 0.3 s of a jump, a slow takeoff (flat speed under 2) becomes a forward drift
			// of 11% of maxVelocity while vertical speed is kept. With a maxVelocity of 10 that
			// drift is 1.1 units per second.
			if (currentTime - lastJumpTime < 0.3f && velFlat.magnitude < 2.0f)
			{
				float velY = this.velocity.y;
				this.velocity = this.transform.forward * inputs.maxVelocity * 0.11f;
				this.velocity.y = velY;
			}
		}
		
		// A roll follows the input if it is at least 10% of maxVelocity; otherwise it pushes
		// forward at half of maxVelocity.
		if (this.anims.IsRolling() && !this.superRunning)
		{
			if (this.inputs.wantedVelocity.magnitude >= this.inputs.maxVelocity * 0.1f)
				this.velocity = this.inputs.wantedVelocity;
			else this.velocity = this.transform.forward * this.inputs.maxVelocity * 0.5f;
		}
		
		// Position and rotation are copied from the handle, so Move below receives only a platform
		// delta, if any.
		if (this.zipLining)
		{
			this.velocity = Vector3.zero;
			this.transform.position = ziplineHandleTr.TransformPoint(zipLineOffset);
			this.transform.rotation = ziplineHandleTr.rotation;
			
		}
		
		if (this.grabRoping)
		{
			this.velocity = Vector3.zero;
			this.transform.position = grabRopeHandleTr.position;
			this.transform.rotation = grabRopeHandleTr.rotation;
			
		}
		
		// LIANA: deve ruotare con una certa velocità fino all'asse
		if (this.lianaing)
		{
			this.velocity = Vector3.zero;
			float speed0 = 5.0f;
			// The first 0.3 s pull toward the attach point at 10 units per second, then 5. The
			// forward vector moves linearly toward the attach forward rather than rotating.
			if (currentTime - this.lianaStartTime < 0.3f) speed0 = 10.0f;
			this.transform.position = Vector3.MoveTowards(this.transform.position, this.lianaAttachTr.position, deltaTime * speed0);
			this.transform.forward = Vector3.MoveTowards(this.transform.forward, this.lianaAttachTr.forward, deltaTime * speed0);
		}
		
		Debug.DrawRay(this.transform.position, this.velocity, Color.red);
		Debug.DrawRay(this.transform.position, this.groundNormal * 10.0f, Color.green);
		
		
		// The platform's per-step movement is added so the player rides it. grabStartPosition is
		// shifted by the same amount so the placement in OnEndGrab stays relative to the moving
		// platform.
		Vector3 velDelta = this.velocity * deltaTime;
		if (this.activePlatform != null)
		{
			velDelta += this.activePlatform.deltaMovement;
			if (this.grabbing)
				this.grabStartPosition += this.activePlatform.deltaMovement;
			
		}
		
		// velDelta is already fixed for this step. The velocity set here only affects facing in
		// Update, and the wantedVelocity written here becomes next step's velocity.
		if (this.controllerFinalScene.FinalSceneActive)
		{
			if (this.controllerFinalScene.MovePlayer)
			{
				Vector3 directionToGoal	= (this.controllerFinalScene.GoalPosition - this.transform.position);
				directionToGoal.Normalize();
				this.velocity			 = directionToGoal * 5.0f;
				this.inputs.wantedVelocity = directionToGoal * this.inputs.maxVelocity;
			}
			else
			{
				this.velocity			  = Vector3.zero;
				this.inputs.wantedVelocity  = Vector3.zero;
				
				// override position of monkey 
				this.transform.position					  = Vector3.MoveTowards(this.transform.position,  this.controllerFinalScene.OffsetAnimation, deltaTime * 50.0f);
				this.transform.rotation					  = Quaternion.RotateTowards(this.transform.rotation, this.controllerFinalScene.OffsetRotAnimation, deltaTime * 50.0f);
				
				this.cameraFsm.ForceUpdate();
				return;
			}
		}
		
		
		// The attached modes below replace velDelta outright, dropping the platform delta.
		// velocity is set to +z or zero only so Update gives the wanted facing.
		if (this.IsCrawling)
		{
			// Crawl speed is PumpValue * 3. A pump above 0.2 gives at least 0.75, and the start
			// animation forces 2.5. Pump 0.5 gives 1.5; pump 0.1 after the arm-crawl animation
			// finishes gives 0.2. A timeout stops it.
			float vel = this.inputs.PumpValue * crawling_speed;
			
			
			if (this.anims.IsStartCrawling())
				vel = 2.5f;
			
			if (this.inputs.PumpValue > crawling_min_speed)
				vel = Mathf.Max(vel, 0.75f);
			
			if (this.anims.isFinishedArmCrawling && vel < crawling_min_speed)
				vel = crawling_min_speed;
			
			this.velocity = new Vector3(0, 0, 1);
			
			if (gameManager.GameOverType == AC2_GameManager.GameOverTypes.Timeout)
				vel = 0.0f;
			velDelta = new Vector3(0, 0, vel * deltaTime);
		}
		else if (this.IsBalancing)
		{
		
			this.velocity = new Vector3(0, 0, 1);

			float curvel = 1;
			// Outside the GOOD zone the beam speed is halved.
			if (balanceController.CurrentZone != BalanceController.BalanceZone.GOOD)
				curvel = 0.5f;
				
			
			velDelta = new Vector3(0, 0, curvel * balanceController.PlayerSpeed * deltaTime);
			
		}
		else if (this.IsClimbing)
		{
			// Climbing rises at 1.7 * PumpValue. With no pump the player slips down at 2 units per
			// second.
			float vel = climbing_speed * inputs.PumpValue;
			if (inputs.PumpValue <= 0.0f)
				vel = -2.0f; // slip down forced
			
			if (!climbingActive)
			{
				vel = 0.0f;
				// This check runs on every step while climbingActive is false, so the messages
				// repeat until the happy animation plays and no timeout is set.
				if (!anims.isPlayingHappy || gameManager.GameOverType == AC2_GameManager.GameOverTypes.Timeout)
				{
					anims.SendMessage("OnHappySad");
					LevelRoot.Instance.BroadcastMessage("OnFinished");
				}
			}
			
			
			this.velocity = Vector3.zero;
			velDelta = new Vector3(0, vel * deltaTime , 0);
			this.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		}
		else if (this.IsLadding)
		{
			// Ladder speed is PumpValue * 3. Below 0.1 pump the player is idle: speed 0 until the
			// first real pump clears playerLadderStop, then a 1.2 drift. The start animation
			// always uses 1.2.
			ladderPlayerSpeed = inputs.PumpValue * ladder_speed;
			this.noPlayerInputs = false;
			if (inputs.PumpValue < 0.1f && !this.anims.IsStartLadding())
			{
				ladderPlayerSpeed = 1.2f;
				if (playerLadderStop) ladderPlayerSpeed = 0.0f;
				this.noPlayerInputs = true;
			}
			else
			{
				playerLadderStop = false;
			}
            if (this.anims.IsStartLadding())
				ladderPlayerSpeed = 1.2f;
	
			this.velocity = new Vector3(0, 0, 1);
			velDelta = new Vector3(0, 0, ladderPlayerSpeed * deltaTime);
			
			// On timeout this broadcast is sent on every ladder step.
			if (gameManager.GameOverType == AC2_GameManager.GameOverTypes.Timeout)
				LevelRoot.Instance.Root.BroadcastMessage("ArmEnergyEnded", SendMessageOptions.DontRequireReceiver);
		}
		if (gameManager.GameOverType == AC2_GameManager.GameOverTypes.Timeout && this.anims.isPlayingIdle)
			inputs.wantedVelocity = Vector3.zero;
		
		// The returned flags, not isGrounded, drive the ground detection below.
		CollisionFlags collisionFlags	= this.controller.Move(velDelta);
		
		// Ground data is cleared before detection except in modes whose groundHeight comes from
		// OnGrab or OnFlagPole.
		if (!grabbing && !crawling && !climbing && !ladding)
		{
			this.hasGroundBelow	= false;
			this.groundHeight		= - 2000.0f;
		}
		
		// Stays unchanged unless a touching or close hit updates it, which keeps the takeoff
		// height while airborne.
		float newGroundHeightBeforeJump = this.groundHeightBeforeJump;
		
		bool collidedBelow		= (CollisionFlags.CollidedBelow == (collisionFlags & CollisionFlags.CollidedBelow));
		
		if (collidedBelow)
		{
			if (!grabbing && !climbing && !balancing)
			{
				this.groundHeight			= Mathf.Max(this.groundHeight, this.gameObject.transform.position.y);
				hasGroundBelow	= true;
				newGroundHeightBeforeJump = this.groundHeight;
			}
			
			// Depends on controllerColliderHit having been set during the Move call above.
			this.groundProperties		= this.controllerColliderHit.collider.gameObject.GetComponent<GroundProperties>();
		}
		
		// In attached modes isOnGround is left as the handlers set it, so no ground events fire
		// from detection here.
		if (!grabbing && !crawling && !climbing && !balancing && !ladding)
		{
			// Determine whether on ground.
			this.isOnGround				= collidedBelow;
			
			float minRayDist			= 10000.0f;
			bool isClosest				= false;
			
			// Every hit within 100 units below raises groundHeight. Only hits closer than 0.38
			// (0.8 while sliding) count as standing. RaycastAll returns hits in no set order, so
			// the normal and takeoff height come from hits closer than all earlier ones in the
			// array.
			var hitsBelow				= Physics.RaycastAll(transform.position + Vector3.up * 0.25f, Vector3.down, 100.0f);
			foreach (var rayhit in hitsBelow)
			{
				if (rayhit.transform.name.Contains("mud_plane1")) continue;
				this.groundHeight		= Mathf.Max(this.groundHeight, rayhit.point.y);
				hasGroundBelow			= true;
				
				float minFallingDist	= 0.38f;
				if (this.sliding) minFallingDist = 0.8f;
				
				isClosest				= rayhit.distance < minRayDist;
				if (isClosest) minRayDist = rayhit.distance;
				
				if (rayhit.distance < minFallingDist)
				{
					
					
					this.isOnGround		= true;
					if (isClosest)
						this.groundNormal	= rayhit.normal;
					
					this.groundObstacle	= rayhit.collider.gameObject.GetComponent<Obstacle>();
					// A falling-ready obstacle starts one camera shake and stamps the time that
					// OnPlayerOffGround uses for the longer coyote window.
					if (this.groundObstacle != null && this.groundObstacle.CurrentState == Obstacle.State.ReadyToFall)
					{
						
						if (!shakeCameraActivated)
						{
							FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData(3.0f, 0.3f, 0.01f);
							GameObject.FindGameObjectWithTag("MainCamera").SendMessage("StartShakeCamera", shakeData);
							shakeCameraActivated = true;
						}
						
						this.lastFallingPlatformTime = TimeManager.Instance.MasterSource.TotalTime;
					}
					
					this.groundProperties		= rayhit.collider.gameObject.GetComponent<GroundProperties>();
					
					if (isClosest)
					{
						newGroundHeightBeforeJump = this.groundHeight;
						
					}
				}
			}
		
			// The controller touches something below while standing still, yet no ray hit lies
			// within 0.55 (or none was found). The player then sits on an edge the ray misses and
			// is snapped 0.01 past the contact point and 0.03 up.
			if (collidedBelow && this.isOnGround && this.inputs.wantedVelocity.magnitude < 0.1f && minRayDist > 0.55f)
			{
				Vector3 hitToCenter = this.controllerColliderHit.point - this.transform.position;
				Vector3 velF = this.velocity;
				velF.y = 0.0f;
				velF.Normalize();
				hitToCenter.Normalize();
				// The contact must lie behind the flat movement direction, or the player must be
				// still. A zero velF gives a zero dot product, which passes the second test.
				bool isInFront = Vector3.Dot(hitToCenter, velF) < -float.Epsilon || Vector3.Dot(velF, velF) < float.Epsilon;
				hitToCenter *= 0.01f;
				
				if (this.activePlatform != null)
					hitToCenter += this.activePlatform.deltaMovement;
				
				if (isInFront)
					this.transform.position = this.controllerColliderHit.point + hitToCenter + Vector3.up*0.03f;
				

			
			}
		
			// Only when no ray hit was found at all; it records the first such time during a
			// slide.
			if (this.IsSliding)
				if (minRayDist >= 10000.0f && this.slidingEdgeTime <= 0.0f)
			{
				this.slidingEdgeTime = currentTime;
				Debug.Log("hit the edge of sliding" + minRayDist + "vel" + velocity);
			}
		}
		
		// Dispatch events.
		if (prevIsOnGround != this.isOnGround)
			LevelRoot.Instance.BroadcastMessage(this.isOnGround ? "OnPlayerOnGround" : "OnPlayerOffGround");
		
		// Passes the new ground's camera settings to the camera through OnGroundPropertiesChanged.
		if (prevGroundProperties != this.groundProperties)
			this.gameObject.SendMessage("OnGroundPropertiesChanged", SendMessageOptions.DontRequireReceiver);
		
		if (prevGroundObstacle != this.groundObstacle)
			this.gameObject.SendMessage("OnGroundObstacleChanged", SendMessageOptions.DontRequireReceiver);
		
		// Any active shake ends as soon as the player is airborne.
		if (this.shakeCameraActivated == true &&
		    this.isOnGround == false)
		{
			this.shakeCameraActivated = false;
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("StopShakeCamera");
		}
		
		// Committed after event dispatch, so handlers called from the broadcasts above still read
		// the previous value.
		this.groundHeightBeforeJump = newGroundHeightBeforeJump;
		this.prevCollidedBelow		= collidedBelow;
		
		// Resetting to -10000 lets the first airborne step record its height as the new peak.
		if (this.isOnGround)
			this.maxJumpHeight = -10000.0f;

		this.cameraFsm.ForceUpdate();

	}
	
	private void Update()
	{
		// Facing ignores vertical speed. Sliding halves the sideways part, so (4,0,4) gives a look
		// direction of (2,0,4). A zero vector is skipped so LookAt gets a real direction.
		Vector3 lookDir = new Vector3(this.velocity.x, 0.0f, this.velocity.z);
		if (sliding)
			lookDir.x *= 0.5f;

		if (Vector3.Dot(lookDir, lookDir) > float.Epsilon)
			this.transform.LookAt(this.transform.position + lookDir, Vector3.up);
	}
	
 	private void OnActionButtonDown()
	{
		
		
        // Presses are dropped within 0.3 s of the last jump and during a vault. On a liana the
        // press releases it before the ground test.
        SBS.Core.TimeSource timeSource = TimeManager.Instance.MasterSource;
        if (timeSource.TotalTime - this.lastJumpTime < 0.3f)
		{
			return;
		}
		if (this.IsVaulting)
		{
			return;
		}
		if (this.lianaing)
		{
			LevelRoot.Instance.BroadcastMessage("OnFinishLiana");
		}
		
		// Counts as grounded during the coyote window. Otherwise the press is buffered for
		// jumpTimeWindowSize seconds and consumed by OnPlayerOnGround.
		if (this.isOnGround || this.extraJumpTimeWindow.IsInRange(timeSource.TotalTime))
		{
			// Can we vault, or do we just jump?
			PlayerSpecialMoves.VaultType vaultType;
			// CanVaultObstacle fills vaultCollider and vaultTime, which OnVault and OnEndVault
			// then use.
			if (this.grabbing == false && this.vaulting == false && this.specialMoves.CanVaultObstacle(out this.vaultCollider, out this.vaultTime, out vaultType))
			{

					this.gameObject.SendMessage("OnVault", vaultType);

			}
			else if (!isInSpecialGameplay() && !controllerFinalScene.FinalSceneActive)
				this.Jump();
		}
		else
		{
			this.jumpTimeWindow = SBS.Core.Interval<float>.Create(timeSource.TotalTime, timeSource.TotalTime + this.jumpTimeWindowSize);
		}
		
	}
	
	private void OnActionButtonUp()
	{
	}
	
	private void OnPlayerOnGround()
	{
		// A buffered press turns landing into an immediate jump. Otherwise a super jump ends here,
		// and a finish deferred by OnFinished runs now that the player is grounded.
		this.heightSpeed = 0.0f;
		this.lastJumpTime = -1.0f; // permette di saltare appena toccato il chunk di erba dopo aver saltato
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		if (this.jumpTimeWindow.IsInRange(totalTime) && !this.IsVaulting && !isInSpecialGameplay())
		{
			this.Jump();
		}
		else
		{		
			if (isSuperJump)
				LevelRoot.Instance.BroadcastMessage("OnEndSuperRun");
			
			if (this.isTimeout || this.isDead || this.isFinished)
				this.OnFinished();
		}
		
	}
				
	private void OnPlayerOffGround()
	{
		// The coyote window opens only when leaving the ground on foot. It lasts 0.1 s, or 0.3 s
		// if a falling-ready obstacle was stood on in the last 0.5 s.
		if (this.grabbing == false)
		{
            SBS.Core.TimeSource timeSource = TimeManager.Instance.MasterSource;
            this.extraJumpTimeWindow = SBS.Core.Interval<float>.Create(timeSource.TotalTime, timeSource.TotalTime + this.extraJumpTime);
			
			if (timeSource.TotalTime - this.lastFallingPlatformTime < 0.5f)
				this.extraJumpTimeWindow = SBS.Core.Interval<float>.Create(timeSource.TotalTime, timeSource.TotalTime + this.extraJumpTimePlatform);
		}
	}
	
	private void OnGroundPropertiesChanged()
	{
		// Ground with no properties, or properties that do not change the camera, restores the
		// default camera. Otherwise the camera interpolates to the source and target offsets
		// given.
		if (null == this.groundProperties || !this.groundProperties.changeCameraProperties)
		{
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("RestoreDefaultCamera");
		}
		else
		{			
			Tuple<Vector3, Vector3> sourceTargetOffsets = new Tuple<Vector3, Vector3>(this.groundProperties.cameraSource, this.groundProperties.cameraTarget);
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("InterpolateTo", sourceTargetOffsets);
		}
	}
	
	private void OnInstantHit(PlayerContactsHandler.Hit hit)
	{
		this.instantHit		= hit;
		
		// Grabs are checked only in the air, and not while grabbing or vaulting.
		if (this.grabbing == false && this.vaulting == false && this.isOnGround == false)
		{
			this.grabType = this.specialMoves.CheckGrabAttachment(instantHit);

			if (this.grabType != GrabTypes.none)
			{
				// Raises the player so the hands meet the top of the hit. With heights.End of 3.0
				// a normal grab moves up by 0.985, and a climb grab moves up by 0.3.
				float raiseHeight = hit.heights.End - 2.015f;
				if (this.grabType == GrabTypes.climb)
					raiseHeight = hit.heights.End - 2.7f;
				// Facing into the wall; Update turns the body to this and grabVelocity keeps it.
				this.velocity	= -hit.normal;
				this.transform.position += Vector3.up * raiseHeight;
				
				this.grabVelocity = this.velocity;
				this.gameObject.SendMessage("OnGrab", this.instantHit.collider.gameObject.GetComponent<Obstacle>());
			}
		}
	}
	
	void OnFutureHit(PlayerContactsHandler.Hit hit)
	{
		// Contacts without a collider are ignored, so futureHit keeps the last real one.
		if (hit.collider == null)
			return;
		this.futureHit = hit;
	}
	
	void OnStartZipline(Transform _ziplineHandleTr)
	{
		this.zipLining = true;
		this.ziplineHandleTr = _ziplineHandleTr;
		this.interfaces.SetupBalanceBar(true, balancing_green_zone, balancing_yellow_zone);
		LevelRoot.Instance.BroadcastMessage("StartBalance", this.interfaces.mcBalanceArrow);
		
		// Levels below 3 use the slower bar and player speeds.
		if (this.interfaces.CurrentLevel < 3)
		{
			balanceController.balancing_bar_speed = 7.0f;
			balanceController.balancing_player_speed = 65.0f;
		}
		else
		{
			balanceController.balancing_bar_speed = 10.0f;
			balanceController.balancing_player_speed = 79.0f;
		}
	}
	
	void OnStartGrabRope(Transform _grabRopeHandleTr)
	{
		this.grabRoping = true;
		this.grabRopeHandleTr = _grabRopeHandleTr;
		// Levels below 3 drain arm energy more slowly (0.08 versus 0.13).
		if (this.interfaces.CurrentLevel < 3)
		{
			this.armEnergyController.speed = 0.08f;
		}
		else
		{
			this.armEnergyController.speed = 0.13f;
		}
		
		LevelRoot.Instance.BroadcastMessage("StartEnergyController", this.interfaces.mcArmEnergyBar);
	}
	
	void OnStartLiana(Transform _lianaAttachTr)
	{
		this.lianaing = true;
		this.lianaAttachTr = _lianaAttachTr;
		this.lianaStartTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// Refreshes facing from the current velocity at once instead of waiting for the next
		// frame.
		this.Update();
	}
	
	
	void OnFinishZipline()
	{
		this.zipLining = false;
		this.interfaces.SetupBalanceBar(false, 1, 1);
		LevelRoot.Instance.BroadcastMessage("StopBalance");
	}
	
	void OnFinishLiana()
	{
		this.lianaing = false;
		// Letting go of a liana always launches a normal jump.
		this.Jump();
	}
	
	void OnFinishGrabRope()
	{
		this.grabRoping = false;
		LevelRoot.Instance.BroadcastMessage("StopEnergyController");
	}
	
	private void OnGrab(Obstacle onObstacle)
	{
		this.grabbing				= true;
		this.grabbedObstacle		= onObstacle;
		this.grabbedObstacle.isGrabbed	= true;
		
		// Marking the player grounded and closing the coyote window means an action press goes to
		// the vault or jump check right away. isInSpecialGameplay blocks the plain jump.
		this.isOnGround							= true;
		this.extraJumpTimeWindow = SBS.Core.Interval<float>.CreateUpperBound(0.0f);
		this.Update();
		
		this.grabStartPosition		= this.transform.position;
		this.grabStartRotation		= this.transform.rotation;

		// groundHeight becomes the ledge top, using the same y offsets (2.04 or 2.72) that
		// OnEndGrab uses for the final placement.
		if (this.grabType == GrabTypes.perfect)
			this.groundHeight			= this.grabStartPosition.y + 2.04f;
		else this.groundHeight			= this.grabStartPosition.y + 2.72f;

		Platform platform = onObstacle.GetComponent<Platform>();
		
		if (this.IsSliding)
		{
			cameraManager.SendMessage("OnGrabDuringSlide");
		}
		
		// A grabbed platform registers as the active platform, so FixedUpdate moves the hanging
		// player and grabStartPosition with it.
		if (platform != null)
		{
			this.gameObject.SendMessage("OnPlayerOnPlatform", platform);
		}

	}
	
	private void OnEndGrab(bool moveForward)
	{
		this.grabbedObstacle.isGrabbed	= false;
		this.grabbedObstacle			= null;
		this.grabbing					= false;
		
		Vector3 finalPositions;
		// The final offset is given in the grab-start frame. For a perfect grab moving forward,
		// (0, 2.04, 1.28) is rotated by the start rotation and added to the start position. Moving
		// forward also sets full forward input.
		if (this.grabType == GrabTypes.perfect)
		{
			if (moveForward)
			{
				this.inputs.wantedVelocity = this.transform.forward * this.inputs.maxVelocity;
				finalPositions = new Vector3(0, 2.04f, 1.28f);
			}
			else
			{
				finalPositions = new Vector3(0, 2.04f, 0.79f);
			}
			
		}
		else
		{
			if (moveForward)
			{
				this.inputs.wantedVelocity = this.transform.forward * this.inputs.maxVelocity;
				finalPositions = new Vector3(0, 2.72f, 1.25f); // otherwise vaulting doesn't trigger
			}
			else
			{
				finalPositions = new Vector3(0, 2.72f, 0.79f);
			}
		}
		
		// Adds the start-frame offset to the (possibly platform-shifted) grab start position.
		Vector3 postEndGrabPositionCorr = this.grabStartPosition + this.grabStartRotation * finalPositions;
		
		Debug.Log("prev pos" + this.transform.position + "new" + postEndGrabPositionCorr + "grab" + finalPositions);
		this.transform.position = postEndGrabPositionCorr;
	}
	
	private void OnCrawl(Obstacle onObstacle)
	{
		this.crawling					= true;
		this.grabbedObstacle			= onObstacle;
		this.grabbedObstacle.isGrabbed	= true;
		
		this.isOnGround							= true;
		this.extraJumpTimeWindow				= SBS.Core.Interval<float>.CreateUpperBound(0.0f);
		this.Update();
	}
	
	private void OnEndCrawl(bool moveForward)
	{
		// Clears the grabbed obstacle only if one is set.
		if (this.grabbedObstacle != null)
		{
			this.grabbedObstacle.isGrabbed	= false;
			this.grabbedObstacle			= null;
		}
		this.crawling					= false;
	}
	
	private void JumpedOnBalance(bool _jumpedOnBalance)
	{
 		// Read and cleared by the next OnBalance.
 		this.jumpedOnBalance = _jumpedOnBalance;
	}
	
	private void OnBalance(Obstacle onObstacle)
	{
		this.balancing                  = true;
		this.interfaces.SetupBalanceBar(true, balancing_green_zone, balancing_yellow_zone);
		
		this.grabbedObstacle			= onObstacle;
		this.grabbedObstacle.isGrabbed	= true;
		
		this.isOnGround					= true;
		
		LevelRoot.Instance.BroadcastMessage("StartBalance", this.interfaces.mcBalanceArrow);
		
		if (this.jumpedOnBalance)
		{
			FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData(0.2f, 0.4f, 0.0f);
			GameObject.FindGameObjectWithTag("MainCamera").SendMessage("StartShakeCamera", shakeData);
			
			int dir = 1;
			// Random.Range with int bounds excludes the upper one, so dir is -1 or 1 with equal
			// chance and the beam starts tipped by ±2.
			if (UnityEngine.Random.Range(0, 2) == 0)
				dir = -1;
			
			this.balanceController.BalanceValue = 2.0f*dir;
			
		}
		
		if (this.interfaces.CurrentLevel < 3)
		{
			balanceController.balancing_bar_speed = 7.0f;
			balanceController.balancing_player_speed = 65.0f;
		}
		else
		{
			balanceController.balancing_bar_speed = 10.0f;
			balanceController.balancing_player_speed = 79.0f;
		}

		this.jumpedOnBalance = false;
		
	}
	
	private void FallFromBalanceBar(int fallDirection)
	{
		// Ziplines share the balance bar, so balance falls are ignored while on one.
		if (this.zipLining)
			return;
		
		this.balancing = false;
		if (gameManager.GameOverType != AC2_GameManager.GameOverTypes.Timeout) cameraManager.SendMessage("OnEndTrickCamera");
		anims.SendMessage("OnBalanceEnd");
		anims.SendMessage("OnPlayerOffGround");
		this.OnEndBalance();
		
		// Throws the player sideways and forward. fallDirection -1 gives (-8, 0, 8) as next step's
		// input velocity.
		this.inputs.wantedVelocity = fallDirection*Vector3.right*8.0f + Vector3.forward*8;
	}
	
	private void OnEndBalance()
	{
		Debug.Log("**** OnEndBalance");
		// Returns early during a zipline so OnFinishZipline owns the bar teardown.
		if (this.zipLining)
			return;
		
		this.grabbedObstacle.isGrabbed	= false;
		this.grabbedObstacle			= null;
		this.balancing                  = false;
	
		this.interfaces.SetupBalanceBar(false, 1, 1);
		LevelRoot.Instance.BroadcastMessage("StopBalance");
	}
	

	private void OnFlagPole(Obstacle onObstacle)
	{
		this.climbing					= true;
		this.grabbedObstacle			= onObstacle;
		this.grabbedObstacle.isGrabbed	= true;

		this.isOnGround							= true;
		this.extraJumpTimeWindow				= SBS.Core.Interval<float>.CreateUpperBound(0.0f);
		this.Update();
		
		this.grabStartPosition		= this.transform.position;
		this.grabStartRotation		= this.transform.rotation;

		// Uses grabType from the last grab check, since flag poles do not run their own.
		if (this.grabType == GrabTypes.perfect)
			this.groundHeight			= this.grabStartPosition.y + 2.04f;
		else this.groundHeight			= this.grabStartPosition.y + 2.72f;

	}
	
	private void OnFlagPoleEnd()
	{
		this.grabbedObstacle.isGrabbed	= false;
		this.grabbedObstacle			= null;
		this.climbing					= false;
	}
	
	private void OnLadderStair(Obstacle onObstacle)
	{
		// Starts the arm energy controller for the ladder; OnEndLadderStair stops it.
		this.ladding					= true;
		LevelRoot.Instance.BroadcastMessage("StartEnergyController", this.interfaces.mcArmEnergyBar);
	}
	
	private void OnEndLadderStair()
	{
		this.ladding					= false;
		LevelRoot.Instance.BroadcastMessage("StopEnergyController");
	}
	
	private void OnPlayerOnPlatform(Platform platform)
	{
		this.activePlatform = platform;
		
		// Landing on a platform from the air counts as touching ground: the ground handler is sent
		// directly, before FixedUpdate's own detection.
		if (this.isOnGround == false)
		{
			this.isOnGround		= true;
			this.gameObject.SendMessage("OnPlayerOnGround");
			this.maxJumpHeight = 0.0f;
		}
	}
	
	private void OnPlayerOffPlatform(Platform platform)
	{
		print("OnPlayerOffPlatform");
		this.activePlatform = null;
	}

	private void OnVault(PlayerSpecialMoves.VaultType vaultType)
	{
		
		this.vaulting									= true;
		// Making the obstacle a trigger lets the controller pass through it; OnEndVault restores
		// it.
		this.vaultCollider.isTrigger					= true;
		this.vaultExitForceTime							= TimeManager.Instance.MasterSource.TotalTime + 0.8f;	
	}
	
	private void OnEndVault()
	{
		// If the player is still inside the collider, solid mode would trap them, so the vault is
		// extended by 0.2 s and checked again. Otherwise all vault state is cleared and the end
		// time is recorded.
		this.vaultCollider.isTrigger			= false;
		if (this.vaultCollider.bounds.Contains(this.gameObject.transform.position))
		{
			this.vaultCollider.isTrigger		= true;
			this.vaultExitForceTime				= TimeManager.Instance.MasterSource.TotalTime + 0.2f;
			
		}
		else
		{
			this.vaultCollider					= null;
			this.vaultTime						= 0.0f;
			this.vaulting						= false;
			this.lastVaultTime					= TimeManager.Instance.MasterSource.TotalTime;
		}
	}
	
	private void OnFinished()
	{
		this.isFinished				= true;
		// Stops at once only when grounded or attached. Otherwise isFinished stays set and
		// OnPlayerOnGround calls this again on landing.
		if (this.isOnGround || this.IsGrabbing || this.IsGrabRoping || this.IsClimbing)
		{
			this.velocity = Vector3.zero;
			this.transform.LookAt(this.transform.position + new Vector3(0, 0, 1));
			this.isFinished				= false;
			this.isTimeout				= false;
			this.isDead					= false;
		}
		
	}
	
	private void OnFinishedGame()
	{
		// Unlike OnFinished, this stops and faces +z regardless of ground state.
		this.isFinished				= true;
		this.velocity = Vector3.zero;
		this.transform.LookAt(this.transform.position + new Vector3(0, 0, 1));
		this.isFinished				= false;
		this.isTimeout				= false;
		this.isDead					= false;
	}
	
	private void OnTimeout()
	{
		// The flag lets OnPlayerOnGround retry the stop if the timeout comes mid-air.
		this.isTimeout						= true;
		this.OnFinished();
	}
	
	private void OnEnergyFinished()
	{
		this.isDead							= true;
		this.OnFinished();
	}
	
	private void OnInitSession()
	{
		this.SetReset("init");
	}
	
	/// <summary>
	/// The type string selects the placement. "respawn" picks the point with the largest z behind
	/// the player. "init" picks the lowest z among child 0 and the points behind the player. With
	/// points at z 0, 50 and 100 and the player at 70, respawn goes to 50 and init goes to 0.
	/// </summary>
	private void SetReset(string type)
	{
		float minZ					= -10000.0f;
		Vector3 respawnPosition		= Vector3.zero;
		
		Vector3 respawnPositionInit	= this.respawnPoints.transform.GetChild(0).transform.position;
		Transform respawnTr;
		float respawnZ		= 0.0f;
		
		// cancella finestre temporali, altezze di salto, ultima altezza vista, oggetto su cui stai appena saltando ...
		this.groundHeight						= 0.0f;
		this.groundHeightBeforeJump			= 0.0f;
		this.lastRespawnTime					= TimeManager.Instance.MasterSource.TotalTime;
		this.groundProperties					= null;
		this.hasGroundBelow						= true;
		
		bool pontTrovatoDopo					= false;
		
		this.OnGroundPropertiesChanged();
		
        cheatStartPosition = false;
        
		for (int i = 0; i < this.respawnPoints.transform.childCount; ++i)
		{
			respawnTr	= this.respawnPoints.transform.GetChild(i).transform;
			respawnZ	= respawnTr.position.z;
			if (respawnZ < this.transform.position.z)
			{
				if (respawnZ > minZ && type == "respawn")
				{
					minZ			= respawnZ;
					respawnPosition	= respawnTr.position;
					pontTrovatoDopo = true;
				}
				
				if (respawnTr.position.z < respawnPositionInit.z)
				{
					respawnPositionInit	= respawnTr.position;
				}
				
			}
		}
		
		// A respawn with no point behind the player falls back to the init position.
		if (!pontTrovatoDopo) respawnPosition = respawnPositionInit;
		if (type == "init")
		{
			respawnPosition = respawnPositionInit;
		}
		
		// The developer start position in the scene would be used on the first reset only; the flag
		// is cleared at the top of this method, which keeps it off.
		if (this.cheatStartPosition && this.firstTimePositionCheat)
        {
            respawnPosition = this.startPlayerPositionCheat;
			this.firstTimePositionCheat = false;
			Debug.Log("CHEATING");
		}
		
		
		Debug.Log("GOING TO" + respawnPosition);
		this.transform.position  = respawnPosition;
		
		this.velocity = new Vector3(0, 0, 1);
			
		// Leaving a slide here restores the gravity saved when it started.
		if (this.sliding)
		{
			this.sliding			 = false;
			this.gravity			 = this.prevGravity;
		}
		
		this.grabbing                     = false;
		this.superRunning                 = false;
		this.superJumpReady               = false;
		this.respawning                   = false;

		// Every RopePhysics under the player is reset to its start state.
		RopePhysics[] ropes = gameObject.GetComponentsInChildren<RopePhysics>();
		foreach (RopePhysics rope in ropes)
		{
			rope.ResetRope();
		}

		// The follow camera is restored unless the camera is in its happy state.
		if (cameraManager.CamState != AC2_CameraManager.CamStates.happy)
			LevelRoot.Instance.BroadcastMessage("OnFollowCamera");
	}
	
	private void OnReset()
	{
		
		// Clears every mode and flag before repositioning. zipLining is cleared before
		// OnEndBalance runs, so that method's zipline early return cannot skip the balance-bar
		// teardown. grabbedObstacle is nulled only after OnEndBalance has released it.
		this.vaulting						= false;
		this.isOnGround						= true;
		this.superRunning					= false;
		this.sliding						= false;
		this.superJumpReady					= false;
		this.isSuperJump					= false;
		this.respawning						= false;
		this.isTimeout						= false;
		this.isDead							= false;
		this.climbing						= false;
		this.climbingActive					= true;
		this.isFinished						= false;
		this.jumpedOnBalance				= false;
		
		this.activePlatform					= null;
		this.groundProperties				= null;
		
		this.gravity						= this.baseGravity;
		this.prevGravity					= this.baseGravity;
		this.lastRespawnTime				= -1.0f;
		
		this.lianaStartTime					= -1.0f;
		this.lianaAttachTr					= null;
		
		this.grabRoping						= false;
		this.lianaing						= false;
		if (this.zipLining) this.OnFinishZipline();
		this.zipLining						= false;
		this.crawling						= false;
		if (this.balancing) this.OnEndBalance();
		if (this.ladding) this.OnEndLadderStair();
		this.grabbedObstacle				= null;
		
		this.lianaAttachTr					= null;
		
		this.SetReset("init");
		this.vaultExitForceTime				= -1;
	}
	
	private void OnSlideTrigger()
	{
		// Toggles the slide. Entering saves the current gravity and uses 1.4 times the base (-9.81
		// becomes about -13.73); leaving restores the base.
		this.sliding							= !this.sliding;
		if (this.sliding)
		{
			this.prevGravity					= this.gravity;
			this.gravity						= this.baseGravity * 1.4f;
		}
		else
		{
			this.gravity						= this.baseGravity;
		}
	}
	
	private void OnSuperRunTrigger()
	{
		// Only a new super run restarts the multiplier ramp, so repeated triggers do not reset the
		// speed.
		if (!this.superRunning)
		{
			this.superRunning			= true;
			this.superRunMult			= 1.0f;
		}

	}
	
	private void OnSuperJumpTrigger()
	{
		this.superJumpReady		   = true;
	}
	
	private void OnEndSuperRun()
	{
		this.superRunning		   = false;
		this.isSuperJump		   = false;
	}
	
	private void OnRespawnTrigger()
	{
		// Keeps facing pinned in FixedUpdate until SetReset clears the flag.
		this.respawning			   = true;
	}
	
	private void OnRespawn()
	{
		this.SetReset("respawn");
	}
	
	private void OnStopClimbing()
	{
		Debug.Log("**** OnStopClimbing Kinematics");
		// The climb branch in FixedUpdate then stops vertical motion and sends the finish
		// messages.
		this.climbingActive		  = false;
	}
	
	// reset the camera - stop the jump/float
	private void OnEndTrickCamera()
	{
		// Restores the velocity and vertical speed from the last non-trick physics step, and the
		// gravity saved as prevGravity.
		this.tricking = false;
		this.heightSpeed = prevTrickHeightSpeed;
		this.velocity = this.prevTrickVelocity;
		this.gravity = this.prevGravity;
	}
	
	private void OnPumpValueMax()
	{
	}
	
}
