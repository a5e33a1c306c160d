/*
 * Turns keyboard and axis input into a desired facing (newDirection) and a desired velocity
 * (wantedVelocity) every frame, for other components to read. Update picks one mode per frame in
 * priority order: stopped, short timed override windows after a bag hit, a zip line, a rope, a
 * ladder, a crawl or a diagonal push, then sliding, super running, and finally normal steering
 * that turns and speeds the velocity toward the input. Message handlers reached through
 * SendMessage set the timestamps and flags that choose these modes, and they configure, start and
 * stop the InputsPumpManager. Awake leaves inputs stopped until OnInitSession or OnStartGameplay
 * clears stopInputs.
 */
using UnityEngine;

[AddComponentMenu("Player/Inputs")]
public class PlayerInputs : MonoBehaviour
{
	/// <summary>
	/// Degrees per second, converted with Deg2Rad in Update and scaled by the angularVelocity
	/// curve.
	/// </summary>
	public float maxAngularVelocity = 90.0f;
	public float maxAngularVelocityOnAir = 90.0f;
	public float acceleration = 10.0f;
	public float accelerationOnAir = 10.0f;
	/// <summary>
	/// Evaluated at current speed divided by maxVelocity, so the turn rate depends on how fast the
	/// player already moves.
	/// </summary>
	public AnimationCurve angularVelocity;
	public float maxVelocity = 10.0f;
	public float maxVelocitySlide = 20.0f;

	public Vector3 wantedVelocity = Vector3.zero;
	public Vector3 NewDirection
	{
		get { return newDirection; }
	}
	
	/// <summary>
	/// Airborne direction reused when no direction is pressed in the air, so the player keeps
	/// drifting the same way.
	/// </summary>
	protected Vector3 lastDirectionOnAir = Vector3.zero;
	protected bool isOnGround;
	protected Vector3 newDirection = Vector3.zero;
	
	protected PlayerKinematics playerKinematics;
	protected InputsPumpManager pumpManager;

	/// <summary>
	/// The timestamps below hold -1 while inactive and are tested with &gt; 0; each one opens a
	/// short window measured against the master clock's TotalTime.
	/// </summary>
	protected float slideBorderHitHor;
	protected float slideBorderHitTime = -1.0f;
	protected float slideLateralSpeed;
	protected float slideSpeed;
	protected float slideHitTime = -1.0f;
	protected float hitByBagTime = -1.0f;
	protected float pushDiagonalTime = -1.0f;
	protected float finishZipLineTime = -1.0f;
	protected float finishGrabRopeTime = -1.0f;
	protected float finishLadderTime = -1.0f;
	protected float finishBalanceTime = -1.0f;
	protected float finishCrawlTime = -1.0f;
	/// <summary>
	/// Update treats input as zero while this is set, and UpdateSliding brakes to a stop.
	/// </summary>
	protected bool inputsLocked;
	/// <summary>
	/// Update returns at once while this is set, so wantedVelocity keeps whatever the last handler
	/// wrote.
	/// </summary>
	protected bool stopInputs;
	protected bool isTimeout;
	protected bool isDead;
	protected bool isFinished;
	
	protected bool pushRight;
	protected bool pushBack;
		
	#region publics
	public float PumpValue
	{
		get { return pumpManager.PumpValue; }
		set { pumpManager.PumpValue = value; }
	}
	
	public float PumpFrequency
	{
		get { return pumpManager.Frequency; }
	}
	
	public float LastPumpTime
	{
		get { return pumpManager.LastInputTime; }
	}
	
	#endregion
	
	#region publics
	/// <summary>
	/// Both vectors are unit length in normal use, so a dot above 0.7 means within about 45
	/// degrees.
	/// </summary>
	public bool IsPressingForward(Vector3 direction)
	{
		return Vector3.Dot(direction, newDirection) > 0.7f;
	}
	
	/// <summary>
	/// Reads raw axes directly, ignoring inputsLocked and stopInputs.
	/// </summary>
	public bool IsPressingDirections()
	{
		return Input.GetAxisRaw("Horizontal") != 0 || Input.GetAxisRaw("Vertical") != 0;
	}
	#endregion
		
	/// <summary>
	/// Forward speed is fixed along +Z; lateral speed gains 20 per second per unit of input, keeps
	/// only 10% of itself per second (0.1^deltaTime) and is clamped to ±8. At deltaTime 0.02 with
	/// full input from 0: 0.4, then about 0.382 after the decay.
	/// </summary>
	void UpdateSliding()
	{
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		
		float hor = Input.GetAxisRaw("Horizontal");
		
		// For 0.3 s after a border hit, the player's horizontal input is replaced by the push-away
		// value.
		if(slideBorderHitTime > 0)
		{
			hor = slideBorderHitHor;
			
			if(totalTime - slideBorderHitTime > 0.3f)
			{
				slideBorderHitHor = 0;
				slideBorderHitTime = -1;
			}
		}
		
		Vector3 right = Vector3.right;
		
		newDirection = new Vector3(0, 0, 1);
		
		slideLateralSpeed += hor * deltaTime * 20.0f;
	    float brake = 0.9f;
		slideLateralSpeed *= Mathf.Pow(1.0f - brake, deltaTime);
		slideLateralSpeed = Mathf.Clamp(slideLateralSpeed, -8, 8);
		
		wantedVelocity =  newDirection * maxVelocitySlide + right * slideLateralSpeed;

		// After an obstacle hit, speed becomes maxVelocitySlide - 15·elapsed, capped at 15% of
		// maxVelocitySlide. With 20: it holds 3 until about 1.13 s, reaches 0 at about 1.33 s,
		// then unlocks. Lateral motion is dropped meanwhile.
		if(inputsLocked)
		{
			float targetVelocity = maxVelocitySlide - (totalTime - slideHitTime) * 15;
			targetVelocity = Mathf.Clamp(targetVelocity, 0, maxVelocitySlide * 0.15f);
			
			wantedVelocity = newDirection * targetVelocity;
			
			if(targetVelocity <= 0)
			{				
				inputsLocked = false;				
			}
		}
	}
	
	/// <summary>
	/// Same lateral scheme as sliding, but with gain 7, clamp ±4, a forward speed of maxVelocity
	/// and no obstacle lock.
	/// </summary>
	void UpdateSuperRunning()
	{
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		
		float hor = Input.GetAxisRaw("Horizontal");
		
		if(slideBorderHitTime > 0)
		{
			hor = slideBorderHitHor;
			
			if(totalTime - slideBorderHitTime > 0.3f)
			{
				slideBorderHitHor = 0;
				slideBorderHitTime = -1;
			}
		}
		
		Vector3 right = Vector3.right;
		
		newDirection = new Vector3(0, 0, 1);
		
		slideLateralSpeed += hor * deltaTime * 7.0f;
	    float brake = 0.9f;
		slideLateralSpeed *= Mathf.Pow(1.0f - brake, deltaTime);
		slideLateralSpeed = Mathf.Clamp(slideLateralSpeed, -4, 4);
		
		wantedVelocity =  newDirection * maxVelocity + right * slideLateralSpeed;
	}
	
	/// <summary>
	/// Pushes along ±X at 80% of maxVelocity until 0.25 s have passed, then clears the timestamp so
	/// Update resumes normal handling.
	/// </summary>
	void UpdateHitByBag()
	{
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		
		if(pushRight)
		{
			newDirection = new Vector3(1, 0, 0);
		}
		else
		{
			newDirection = new Vector3(-1, 0, 0);
		}

		wantedVelocity = newDirection * maxVelocity * 0.8f;
		
		if(totalTime - hitByBagTime > 0.25f)
			hitByBagTime = -1.0f;
	}
	
	/// <summary>
	/// The direction is not normalized, so the speed is about 1.13·maxVelocity (√2·0.8).
	/// OnPushDiagonal always sets pushBack, so the push goes toward -Z.
	/// </summary>
	void UpdatePushDiagonal()
	{
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		
		float vX = 1;
		float vZ = 1;
		
		if(!pushRight)
		{
			vX = -1;
		}
		
		if(pushBack)
		{
			vZ = -1;
		}
		
		
		newDirection = new Vector3(vX, 0, vZ);

		wantedVelocity = newDirection * maxVelocity * 0.8f;
		
		if(totalTime - pushDiagonalTime > 0.25f)
			pushDiagonalTime = -1.0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Time comes from TimeManager's master source, so pausing or scaling that clock also
		// affects steering.
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		
		if(stopInputs)
		{			
			return;
		}
		
		// Each override below returns early, so during these windows the X button is not forwarded
		// and sliding is not handled.
		if(hitByBagTime > 0)
		{
			UpdateHitByBag();
			return;
		}
		
			// The end of a zip line or a liana drives the player forward at full speed for 0.2 s.
			if(finishZipLineTime > 0)
		{
			newDirection = new Vector3(0, 0, 1);
			wantedVelocity = new Vector3(0, 0, 1) * maxVelocity;
			
			if(totalTime - finishZipLineTime > 0.2f)
				finishZipLineTime = -1.0f;
			
			return;
		}
		
		if(finishGrabRopeTime > 0)
		{
			newDirection = new Vector3(0, 0, 1);
			wantedVelocity = new Vector3(0, 0, 1) * maxVelocity * 0.4f;
			
			if(totalTime - finishGrabRopeTime > 0.25f)
				finishGrabRopeTime = -1.0f;
			
			return;
		}
		
		if(finishLadderTime > 0)
		{
			newDirection = new Vector3(0, 0, 1);
			wantedVelocity = new Vector3(0, 0, 1) * maxVelocity * 0.4f;
			
			if(totalTime - finishLadderTime > 0.25f)
				finishLadderTime = -1.0f;
			
			return;
		}

		if(finishCrawlTime > 0)
		{
			newDirection = new Vector3(0, 0, 1);
			wantedVelocity = new Vector3(0, 0, 1) * maxVelocity * 1.0f;
			
			if(totalTime - finishCrawlTime > 0.2f)
				finishCrawlTime = -1.0f;

			return;
		}
		
		if(pushDiagonalTime > 0)
		{
			UpdatePushDiagonal();
			return;
		}
		
		// The X key is forwarded as messages to every component on this object.
		if(Input.GetKeyDown(KeyCode.X))
		{
			gameObject.SendMessage("OnActionButtonDown");
		}
		
		if(Input.GetKeyUp(KeyCode.X))
		{
			gameObject.SendMessage("OnActionButtonUp");
		}
		
		if(playerKinematics.IsSliding)
		{
			UpdateSliding();
			return;
		}
		
		if(playerKinematics.IsSuperRunning)
		{
			UpdateSuperRunning();
			return;
		}
		
		// Raw axes give components from -1 to 1; the Normalize further down makes diagonals unit
		// length too.
		newDirection = new Vector3(Input.GetAxisRaw("Horizontal"), 0, Input.GetAxisRaw("Vertical"));
		
		// For 0.25 s after balancing, sideways input is dropped.
		if(finishBalanceTime > 0)
		{
			newDirection = new Vector3(0, 0, Input.GetAxisRaw("Vertical"));
			
			if(totalTime - finishBalanceTime > 0.25f)
				finishBalanceTime = -1.0f;
		}

		//if pilgrim is respawning, the inputs are ignored
		if(playerKinematics.IsRespawning)
		{
			newDirection = Vector3.zero;
		}
		
		// A zero vector stays zero after this.
		newDirection.Normalize();
		
		// In the final scene only newDirection is refreshed; wantedVelocity is left as it was.
		if(playerKinematics.IsFinalScene)
			return;
		
		// No direction pressed, or inputs locked, counts as no input.
		bool iszero = (Vector3.Dot(newDirection, newDirection) < float.Epsilon || inputsLocked);
		// On the ground, no input stops the player at once, with no deceleration. Grabbing,
		// crawling, balancing and climbing always zero the velocity.
		if((isOnGround && !playerKinematics.IsVaulting && iszero)
		|| (playerKinematics.IsGrabbing || playerKinematics.IsCrawling || playerKinematics.IsBalancing || playerKinematics.IsClimbing))
		{
			wantedVelocity = Vector3.zero;
			return;
		}
		
		// In the air or while vaulting, no input falls back to lastDirectionOnAir, and iszero is
		// recomputed from it, so the player keeps accelerating toward the remembered direction.
		if(!isOnGround || playerKinematics.IsVaulting)
		{
			if(iszero)
			{
				newDirection = lastDirectionOnAir;
				iszero = (Vector3.Dot(newDirection, newDirection) < float.Epsilon);
			}
			else
			{
				lastDirectionOnAir = newDirection;
			}
		}
		
		// Splits the current velocity into its speed and unit direction; from rest,
		// transform.forward (unit length) serves as the starting direction with a scale of 1.
		float len = wantedVelocity.magnitude;
		float wVelInv = 1;
		
		if(len < float.Epsilon)
		{
			wantedVelocity = transform.forward;
		}
		else
		{
			wVelInv = 1 / len;
		}
		
		// The air uses its own acceleration and turn rate; vaulting turns at 30% of the air rate.
		float maxAngVel = maxAngularVelocity;
		float acc = acceleration;
		
		if(!isOnGround || playerKinematics.IsVaulting)
		{
			acc = accelerationOnAir;
			
			if(playerKinematics.IsVaulting)
			{
				maxAngVel = maxAngularVelocityOnAir * 0.3f;
			}
			else
			{
				maxAngVel = maxAngularVelocityOnAir;
			}
		}
		
		// Turns the direction by at most maxAngVel·curve(len/maxVelocity)·deltaTime degrees
		// without changing length, then moves the speed toward maxVelocity (or 0) by
		// acc·deltaTime. With len 5, maxVelocity 10, acc 10 and dt 0.02, the speed becomes 5.2 and
		// the curve is read at 0.5.
		wantedVelocity =
		Vector3.RotateTowards(wantedVelocity * wVelInv, newDirection,
		maxAngVel * angularVelocity.Evaluate(len/maxVelocity)
		* Mathf.Deg2Rad * deltaTime, 0) *
		Mathf.MoveTowards(len,  iszero ? 0 : maxVelocity, acc * deltaTime);

		return;
	}
	
	/// <summary>
	/// Caches sibling components; input stays off until a session or gameplay starts.
	/// </summary>
	void Awake()
	{
		playerKinematics = gameObject.GetComponent<PlayerKinematics>();
		pumpManager = gameObject.GetComponent<InputsPumpManager>();
		stopInputs = true;
	}
	
	void OnPlayerOffGround()
	{
		isOnGround = false;			
		lastDirectionOnAir = Vector3.zero;
	}
	
	/// <summary>
	/// A timeout, death or finish that arrived while airborne is completed on landing.
	/// </summary>
	void OnPlayerOnGround()
	{
		isOnGround = true;
		
		if(isTimeout || isDead || isFinished)
			OnFinished();
	}
	
	/// <summary>
	/// Seeds the airborne direction with the current facing, so a vault keeps moving forward
	/// without input.
	/// </summary>
	void OnVault(PlayerSpecialMoves.VaultType vaultType)
	{
		lastDirectionOnAir = transform.forward;			
	}

	/// <summary>
	/// Only the first hit counts until the 0.3 s window ends. The push goes against the sign of
	/// lateral velocity; Mathf.Sign(0) is 1, so zero x pushes toward -X.
	/// </summary>
	void OnSlidingBorderHit()
	{
		if(slideBorderHitTime < 0)
		{
			slideBorderHitHor = -1.0f * Mathf.Sign(wantedVelocity.x);
			slideBorderHitTime = TimeManager.Instance.MasterSource.TotalTime;
			slideLateralSpeed = 0;
			Debug.Log("HIT BORD" + slideBorderHitHor);
		}
	}
	
	void OnGrab()
	{
		wantedVelocity = Vector3.zero;
		lastDirectionOnAir = transform.forward;			
	}
	
	/// <summary>
	/// Returns to a grounded, stopped state; input resumes on OnInitSession or OnStartGameplay.
	/// </summary>
	void OnReset()
	{
		slideBorderHitTime = -1;
		stopInputs = true;
		isTimeout = false;
		isDead = false;
		isFinished = false;
		finishZipLineTime = -1.0f;
		finishLadderTime = -1.0f;
		finishBalanceTime = -1.0f;
		finishCrawlTime = -1.0f;
		isOnGround = true;
		wantedVelocity = Vector3.zero;
	}
	
	void OnInitSession()
	{
		stopInputs = false;
	}
	
	void OnStartGameplay()
	{
		stopInputs = false;
		inputsLocked = false;
	}
	
	void OnSlideShow()
	{
		Debug.Log("stop inputs slide");
		stopInputs = true;
	}
	
	/// <summary>
	/// When grounded or attached, stops now and clears the pending flags. Otherwise isFinished
	/// stays set and OnPlayerOnGround calls this again on landing.
	/// </summary>
	void OnFinished()
	{
		isFinished = true;
		if(isOnGround
			|| playerKinematics.IsCrawling
			|| playerKinematics.IsGrabbing
			|| playerKinematics.IsGrabRoping
			|| playerKinematics.IsClimbing)
		{
			Debug.Log("stop inputssss");
			wantedVelocity = new Vector3(0, 0, 0);
			stopInputs = true;
			
			isFinished = false;
			isTimeout = false;
			isDead = false;
		}
	}
	
	/// <summary>
	/// Stops input regardless of ground state.
	/// </summary>
	void OnFinishedGame()
	{
		isFinished = true;
			wantedVelocity = new Vector3(0, 0, 0);
			stopInputs = true;
			
			isFinished = false;
			isTimeout = false;
			isDead = false;
	}
	
	/// <summary>
	/// Records the reason, then follows the same deferred stop as OnFinished.
	/// </summary>
	void OnTimeout()
	{
		isTimeout = true;
		OnFinished();
	}
	
	void OnEnergyFinished()
	{
		isDead = true;
		OnFinished();
	}
	
	/// <summary>
	/// Starts the braking branch in UpdateSliding, timed from slideHitTime.
	/// </summary>
	void OnSlideObstacleHit()
	{
		inputsLocked = true;
		slideHitTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	/// <summary>
	/// Gives a unit forward velocity, so steering starts from a nonzero direction.
	/// </summary>
	void OnRespawn()
	{
		wantedVelocity = new Vector3(0, 0, 1);
		inputsLocked = false;
	}
	
	/// <summary>
	/// pushRight is shared with the diagonal push.
	/// </summary>
	void OnHitByBag(bool _pushRight)
	{
		hitByBagTime = TimeManager.Instance.MasterSource.TotalTime;
		pushRight = _pushRight;
	}
	
	void OnPushDiagonal(bool _pushRight)
	{
		pushDiagonalTime = TimeManager.Instance.MasterSource.TotalTime;
		pushRight = _pushRight;
		pushBack = true;
	}	

	void OnFinishZipline()
	{
		finishZipLineTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	/// <summary>
	/// A liana ends with the same forward window as a zip line.
	/// </summary>
	void OnFinishLiana()
	{
		finishZipLineTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	/// <summary>
	/// Opens a 0.25 s forward window at 40% speed and ends the rope pump.
	/// </summary>
	void OnFinishGrabRope()
	{
		finishGrabRopeTime = TimeManager.Instance.MasterSource.TotalTime;
		inputsLocked = false;		
		pumpManager.SendMessage("StopPump");
	}
	
	/// <summary>
	/// Unlocks input and opens the forward-only window used in Update.
	/// </summary>
	void OnEndBalance()
	{
		Debug.Log("QUIQU");
		finishBalanceTime = TimeManager.Instance.MasterSource.TotalTime;
		inputsLocked = false;
	}
	
	void OnEndCrawl()
	{
		finishCrawlTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	void OnEndLadderStair()
	{
		finishLadderTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	/// <summary>
	/// Single-key X mashing; the same settings as OnStartClimbing.
	/// </summary>
	void OnStartGrabPump()
	{
		Debug.Log("**** OnStartGrabPump");
		pumpManager.checkKeys = new KeyCode[]{KeyCode.X};
		pumpManager.pumpIncrement = 0.15f;
		pumpManager.pumpNaturalDecrement = 0.12f;
		pumpManager.timeBeforeNaturalDecrement = 0.2f;
		pumpManager.constantNaturalDecrement = false;
		pumpManager.naturalDecrementAcc = 1.55f;
		pumpManager.maxPumpNaturalDecrement = 2.0f;
		pumpManager.mustAlternateKeys = false;
		pumpManager.frequencyBufferTimer = 1.0f;
		pumpManager.harderPumpAt = -1.0f;
		pumpManager.harderPumpFactor = 0.7f;
		pumpManager.SendMessage("StartPump");
	}
	
	void OnStopPump()
	{
		pumpManager.SendMessage("StopPump");
	}
	
	/// <summary>
	/// Alternating left and right keys (arrows or A/D); inputsLocked makes normal steering treat
	/// input as zero.
	/// </summary>
	void OnStartCrawlPump()
	{
		Debug.Log("**** OnStartCrawlPump");
		inputsLocked = true;
		
		pumpManager.checkKeys = new KeyCode[]{KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D};
		pumpManager.pumpIncrement = 0.086f;
		pumpManager.pumpNaturalDecrement = 0.5f;
		pumpManager.timeBeforeNaturalDecrement = 0.0f;
		pumpManager.constantNaturalDecrement = true;
		pumpManager.maxPumpNaturalDecrement = 2.0f;
		pumpManager.mustAlternateKeys = true;
		pumpManager.alternateKeysMalusFactor = 0.2f;
		pumpManager.frequencyBufferTimer = 1.7f;
		pumpManager.harderPumpAt = 0.5f;
		pumpManager.harderPumpFactor = 0.7f;
		pumpManager.SendMessage("StartPump");		
	}
	
	void OnStopCrawlPump()
	{
		inputsLocked = false;
		pumpManager.SendMessage("StopPump");
	}
	
	void OnStartBalancing()
	{
		Debug.Log("**** OnStartBalancing");
		inputsLocked = true;
	}
	
	void OnStopBalancing()
	{
		Debug.Log("**** OnStopBalancing");
		inputsLocked = false;		
	}
	
	void OnStartClimbing()
	{
		Debug.Log("**** OnStartClimbing");
		
		inputsLocked = true;
		pumpManager.checkKeys = new KeyCode[]{KeyCode.X};
		pumpManager.pumpIncrement = 0.15f;
		pumpManager.pumpNaturalDecrement = 0.12f;
		pumpManager.timeBeforeNaturalDecrement = 0.2f;
		pumpManager.constantNaturalDecrement = false;
		pumpManager.naturalDecrementAcc = 1.55f;
		pumpManager.maxPumpNaturalDecrement = 2.0f;
		pumpManager.mustAlternateKeys = false;
		pumpManager.frequencyBufferTimer = 1.0f;
		pumpManager.harderPumpAt = -1.0f;
		pumpManager.harderPumpFactor = 0.7f;
		pumpManager.SendMessage("StartPump");
	}
	
	void OnStopClimbing()
	{
		Debug.Log("**** OnStopClimbing");
		inputsLocked = false;
		pumpManager.SendMessage("StopPump");		
	}
	
	/// <summary>
	/// Same pump settings as the crawl, except harderPumpFactor 0.68.
	/// </summary>
	void OnStartGrabRope()
	{
		Debug.Log("**** OnStartGrabRopePump");
		inputsLocked = true;

		pumpManager.checkKeys = new KeyCode[]{KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D};
		pumpManager.pumpIncrement = 0.086f;
		pumpManager.pumpNaturalDecrement = 0.5f;
		pumpManager.timeBeforeNaturalDecrement = 0.0f;
		pumpManager.constantNaturalDecrement = true;
		pumpManager.maxPumpNaturalDecrement = 2.0f;
		pumpManager.mustAlternateKeys = true;
		pumpManager.alternateKeysMalusFactor = 0.2f;
		pumpManager.frequencyBufferTimer = 1.7f;
		pumpManager.harderPumpAt = 0.5f;
		pumpManager.harderPumpFactor = 0.68f;
		pumpManager.SendMessage("StartPump");
	}
	
	/// <summary>
	/// Same pump settings as the crawl, except pumpIncrement 0.15.
	/// </summary>
	void OnStartLadderPump()
	{
		Debug.Log("**** OnStartCrawlPump");
		inputsLocked = true;
		
		pumpManager.checkKeys = new KeyCode[]{KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D};
		pumpManager.pumpIncrement = 0.15f;
		pumpManager.pumpNaturalDecrement = 0.5f;
		pumpManager.timeBeforeNaturalDecrement = 0.0f;
		pumpManager.constantNaturalDecrement = true;
		pumpManager.maxPumpNaturalDecrement = 2.0f;
		pumpManager.mustAlternateKeys = true;
		pumpManager.alternateKeysMalusFactor = 0.2f;
		pumpManager.frequencyBufferTimer = 1.7f;
		pumpManager.harderPumpAt = 0.5f;
		pumpManager.harderPumpFactor = 0.7f;
		pumpManager.SendMessage("StartPump");		
	}
	
	void OnStopLadderPump()
	{
		inputsLocked = false;
		pumpManager.SendMessage("StopPump");
	}
}
