/*
 * Holds the per-state camera behaviour for the slideshow, idle and happy (end-of-run) states, each
 * as an Enter/Exec/Exit set of handlers taking a time value, plus message handlers for noise,
 * locking and reset. The slideshow cycles camera_show_N clips on a tagged reference Animation and
 * copies that object's pose onto the camera each frame. The enter handler freezes the clips and
 * StartSlideShow releases them. The happy state places the camera relative to the player and
 * broadcasts GoToReward once, three seconds in. The game manager reference arrives only with the
 * OnLevelStarted message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AC2_CameraStates : MonoBehaviour
{
	public Vector3 happySourceOffset = Vector3.zero;
	public Vector3 happyTargetOffset = Vector3.zero;
	
	protected AC2_GameManager gameManager;
	protected AC2_Interface interfaces;
	protected PlayerKinematics kinematics;
	
	protected Camera cameraRef;
	
	protected int[] slideShowCameras;
	protected int slideShowIdx;
	
	protected GameObject player;
	
	protected bool canStart;
	protected bool interfacePlayPressed;
	protected float startRotationX;
	protected float startRotationY;
	
	protected bool cameraLocked;
	
	protected float noiseFactor = 0.35f;
	
	protected bool noiseActive;
	
	protected List<Vector3> zoomNoiseMap;
	protected float zoomNoiseTime;
	
	protected int zoomNoiseIndex;
	
	protected float maxFov = 47f;
	protected float minFov = 44.5f;
	
	protected bool actionTaken;
	
	protected Transform prevTransform;
	protected Transform startTransform;
	protected Vector3 prevIdlePosition;
	protected Quaternion prevIdleRotation;
	
	protected Transform secondCameraTransform;
	
	protected Quaternion prevTargetRotation;
	
	protected float happyX;
	
	protected float slideShowEnterTime = -1f;
	
	private Animation slideShowRefAnim;
	
	protected Vector3 poleSourceOffset;
	protected Vector3 poleTargetOffset;
	
	protected float stateEnterTime = -1f;
	
	private void OnChangeNoiseFactor(float newNoiseFactor)
	{
		this.noiseFactor = newNoiseFactor;
	}
	
	private void StartCameraNoise()
	{
		// Builds a 40-entry XY offset list: 30 random vectors of length 0 to 1 with z removed.
		// After each group of three, the negated sum of that group is added. This gives ten groups
		// of four whose offsets add to zero, so the path returns to its start.
		this.noiseActive = true;
		this.noiseFactor = 0.35f;
		this.zoomNoiseMap.Clear();
		Vector3 sum = new Vector3(0f, 0f, 0f);
		
		for (int i = 0; i < 30; i++)
		{
			if (i > 0 && i % 3 == 0)
			{
				this.zoomNoiseMap.Add(-sum);
				sum = new Vector3(0f, 0f, 0f);
			}
			
			Vector3 temp = UnityEngine.Random.onUnitSphere;
			temp.z = 0f;
			temp.Normalize();
			temp = temp * UnityEngine.Random.Range(0f, 100f) * 0.01f;
			this.zoomNoiseMap.Add(temp);
			sum += temp;
		}
		
		this.zoomNoiseMap.Add(-sum);
		this.zoomNoiseTime = 0f;
		this.zoomNoiseIndex = 0;
	}
	
	private void StopCameraNoise()
	{
		this.noiseActive = false;
	}
	
	private void OnReset()
	{
		// Returns to the not-started state. Clearing stateEnterTime to -1 keeps the happy reward
		// check blocked until a state entry sets it again.
		this.animation.Stop();
		this.stateEnterTime = -1f;
		
		this.prevTransform = this.startTransform;
		Screen.showCursor = true;
		this.canStart = false;
	}
	
	private void SetSecondCameraTransform(Transform newTransform)
	{
		this.secondCameraTransform = newTransform;
	}
	
	private void OnInterfacePlayPressed()
	{
		this.interfacePlayPressed = true;
	}
	
	private void LockCamera()
	{
		this.cameraLocked = true;
	}
	
	private void UnlockCamera()
	{
		this.cameraLocked = false;
	}
	
	private float MyCube(float num)
	{
		return num * num * num;
	}
	
	private Vector3 CubicInt(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
	{
		// Cubic Bezier between a and d with control points b and c: t = 0 gives a and t = 1 gives
		// d. At t = 0.5 the weights are 1/8, 3/8, 3/8 and 1/8.
		float u = 1f - t;
		return a * MyCube(u) + b * 3f * u * u * t + c * 3f * t * t * u + d * MyCube(t);
	}
	
	private void StartSlideShow()
	{
		// canStart lets OnSlideshowCameraExec begin copying the pose. The loop restores speed 1 on
		// clips camera_show_1 up to camera_show_N, where N is the array length.
		this.canStart = true;
		
		Debug.Log("StartSlideShow" + slideShowCameras.Length);
		
		for (int i = 0; i <= slideShowCameras.Length - 1; i++)
		{
			slideShowRefAnim["camera_show_" + (i + 1)].speed = 1;
		}
		
		slideShowRefAnim.Play("camera_show_" + slideShowCameras[slideShowIdx]);
	}
	
	public void OnSlideshowCameraEnter(float time)
	{
		this.slideShowIdx = 0;
		
		// Random.Range with int bounds excludes 3, so one of the three fixed orders is always
		// assigned.
		int rndCamOrder = UnityEngine.Random.Range(0, 3);
		switch (rndCamOrder)
		{
			case 0:
				this.slideShowCameras = new int[] { 1, 2, 3, 4 };
				break;
				
			case 1:
				this.slideShowCameras = new int[] { 2, 1, 4, 3 };
				break;
				
			case 2:
				this.slideShowCameras = new int[] { 3, 4, 2, 1 };
				break;
		}
		
		
		Debug.Log("SlideShowCamera enter" + slideShowCameras.Length);
		
		// All clip speeds are set to 0 so the first clip is held still until StartSlideShow.
		// Meanwhile the camera copies the reference object's current pose.
		for (int i = 0; i <= slideShowCameras.Length - 1; i++)
		{
			slideShowRefAnim["camera_show_" + (i + 1)].speed = 0;
		}
		
		slideShowRefAnim.Play("camera_show_" + this.slideShowCameras[this.slideShowIdx]);
		this.animation.Sample();
		
		this.transform.position = this.slideShowRefAnim.transform.position;
		this.transform.rotation = this.slideShowRefAnim.transform.localRotation;
		
		this.stateEnterTime = time;
		this.canStart = false;
	}
	
	public void OnSlideshowCameraExec(float time)
	{
		// Nothing moves until StartSlideShow has set canStart, or while the master time source is
		// paused.
		if (this.canStart == false || TimeManager.Instance.MasterSource.IsPaused)
		{
			return;
		}
		this.transform.position = this.slideShowRefAnim.transform.position;
		this.transform.rotation = this.slideShowRefAnim.transform.localRotation;
		
		// A clip counts as done at 99.5% of its length; the index then wraps, for example from 3
		// back to 0 with four clips.
		if (this.slideShowRefAnim["camera_show_" + this.slideShowCameras[this.slideShowIdx]].normalizedTime >= 0.995f)
		{
			this.slideShowIdx++;
			if (this.slideShowIdx >= this.slideShowCameras.Length)
			{
				this.slideShowIdx = 0;
			}
			
			slideShowRefAnim.Play("camera_show_" + this.slideShowCameras[this.slideShowIdx]);
		}
		
		// interfacePlayPressed stays set until the exit handler clears it, so a press made on the
		// start page still counts once the page changes.
		if (Input.GetKeyDown(KeyCode.Space) || this.interfacePlayPressed)
		{
			if (this.interfaces.State != AC2_Interface.StartPage)
			{
				this.gameManager.SendMessage("StartGameplay");
				LevelRoot.Instance.BroadcastMessage("OnFollowCamera");
				this.interfaces.SendMessage("RemovePopup");
			}
		}
	}
	
	public void OnSlideshowCameraExit(float time)
	{
		this.interfacePlayPressed = false;
	}
	
	public void OnIdleCameraEnter(float time)
	{
		this.stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	public void OnIdleCameraExec(float time)
	{
	}
	
	public void OnIdleCameraExit(float time)
	{
	}
	
	public void OnHappyCameraEnter(float time)
	{
		UnityEngine.Debug.Log ("Happy enter");
		
		this.actionTaken = false;
		// stateEnterTime takes the time argument, which OnHappyCameraExec compares against the
		// master source's TotalTime. Timeout and energy-out each show their bad-end flyer; a
		// finished run shows none here.
		this.stateEnterTime = time;
		
		this.happyX = happySourceOffset.x;
		
		this.poleSourceOffset = new Vector3(1.5f, 3f, 1.5f);
		this.poleTargetOffset = new Vector3(0f, 1.5f, 0f);
		
		if (this.gameManager.GameOverType == AC2_GameManager.GameOverTypes.Timeout)
		{
			this.interfaces.SendMessage("CreateFlyier", new AC2_Interface.FlyiersOptions(AC2_Interface.FlyiersOptions.FlyierType.BadEnd, "{time_s_up}", (int)(UnityEngine.Screen.width * 0.5f), (int)(UnityEngine.Screen.height * 0.25f)));
		}
		
		if (this.gameManager.GameOverType == AC2_GameManager.GameOverTypes.EnergyOut)
		{
			this.interfaces.SendMessage("CreateFlyier", new AC2_Interface.FlyiersOptions(AC2_Interface.FlyiersOptions.FlyierType.BadEnd, "{energy_finished}", (int)(UnityEngine.Screen.width * 0.5f), (int)(UnityEngine.Screen.height * 0.25f)));
		}
	}
	
	public void OnHappyCameraExec(float time)
	{
		float totTime = TimeManager.Instance.MasterSource.TotalTime;
		float delta = Time.deltaTime;
		
		float transitionTime = 3f;
		// Fires GoToReward once, three seconds after entry. A stateEnterTime of 0 or less, such as
		// the -1 reset value, blocks it.
		if ((totTime - stateEnterTime) > transitionTime && actionTaken == false && stateEnterTime > 0)
		{
			actionTaken = true;
			LevelRoot.Instance.BroadcastMessage("GoToReward");
		}
		
		if (this.gameManager.GameOverType != AC2_GameManager.GameOverTypes.Finished)
		{
			// While the player crawls, grabs, hangs on a rope or climbs, the camera stays where it
			// is.
			if (this.kinematics.IsCrawling || this.kinematics.IsGrabbing || this.kinematics.IsGrabRoping || this.kinematics.IsClimbing)
			{
				return;
			}
			
			// happyX starts at happySourceOffset.x and shrinks by 2 units per second, held within
			// 0.83 to 3. From 3 it reaches 0.83 after about 1.09 s, and a start value below 0.83
			// is raised to 0.83 at once.
			this.happyX -= (delta * 2f);
			
			this.happyX = Mathf.Clamp(this.happyX, 0.83f, 3f);
			
			Vector3 realOffset = happySourceOffset;
			realOffset.x = this.happyX;
			
			
			this.transform.position = this.player.transform.position + realOffset;
			this.transform.LookAt(this.player.transform.position + this.happyTargetOffset, Vector3.up);
		}
		else
		{
			// A finished run instead drifts toward the player plus poleSourceOffset at 1.3 units
			// per second, looking at poleTargetOffset above the player.
			this.transform.position = Vector3.MoveTowards(this.transform.position, this.player.transform.position + this.poleSourceOffset, delta * 1.3f);
            this.transform.LookAt(this.player.transform.position + this.poleTargetOffset, Vector3.up);
		}
	}
	
	public void OnHappyCameraExit(float time)
	{
	}
	
	private void Awake()
	{
		this.cameraRef = base.gameObject.GetComponent<Camera>();
		this.slideShowRefAnim = GameObject.FindGameObjectWithTag("SlideshowRef").GetComponent<Animation>();
		
		this.startRotationX = base.transform.localEulerAngles.x;
		this.startRotationY = base.transform.localEulerAngles.y;
		this.zoomNoiseMap = new List<Vector3>();
		this.prevIdlePosition = base.transform.position;
		this.prevIdleRotation = base.transform.rotation;
	}
	
	private void Start()
	{
		this.interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_Interface>();
		this.player = GameObject.FindGameObjectWithTag("Player");
		this.kinematics = this.player.GetComponent<PlayerKinematics>();
	}
	
	private void OnLevelStarted()
	{
		this.gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
	}
}
