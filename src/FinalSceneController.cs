/*
 * Drives a scripted ending. StartFinalSceneController records a goal transform and flags the
 * player to move, and Update ends that move within 1 unit of the goal by broadcasting OnFinalScene
 * to the player. StartHelicopterFlight switches the camera and, after animationDelay, plays
 * animToPlay on objectToAnim. The properties expose the goal pose and a goal-plus-playerOffset
 * point that keeps following the goal while the animation runs.
 */
using UnityEngine;

public class FinalSceneController : MonoBehaviour
{
    #region Fields
    public GameObject objectToAnim;
    public string animToPlay;
    protected float animationDelay;
    protected bool active;
    protected bool movePlayer;
    protected bool startAnimationDelay;
    protected bool animationStarted;
    protected Transform goalTransform;
    protected GameObject player;
    protected Vector3 helicopterOffset;
    public Vector3 playerOffset;
    protected AC2_CameraManager cameraManager;
    #endregion

    #region Methods
    public bool FinalSceneActive
    {
        get { return active; }
    }

    public bool MovePlayer
    {
        get { return movePlayer; }
    }

    public Vector3 GoalPosition
    {
        get { return goalTransform.position; }
    }

    public Vector3 OffsetAnimation
    {
        get { return helicopterOffset; }
    }

    public Quaternion OffsetRotAnimation
    {
        get { return goalTransform.rotation; }
    }
    #endregion

    #region MonoBehaviour
	// Use this for initialization
	void Start ()
    {
        active = false;
        startAnimationDelay = false;
        player = GameObject.FindGameObjectWithTag("Player");
        cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AC2_CameraManager>();
	}
	
	void Update()
    {
        if (startAnimationDelay)
        {
            // This countdown uses Unity's Time.deltaTime rather than the master time source.
            animationDelay -= Time.deltaTime;
            if (animationDelay < 0f)
            {
                animationStarted = true;
                startAnimationDelay = false;
                Animation animComp = objectToAnim.GetComponent<Animation>();
                animComp[animToPlay].speed = 0.8f;
                animComp.Play(animToPlay);
            }
        }
        if (animationStarted)
        {
            // Recomputed every frame so the offset point follows the goal transform if it moves.
            helicopterOffset = goalTransform.position + playerOffset;
        }

        if (goalTransform != null)
        {
            // Distance is measured from this object, not from the player found in Start.
            float dist = (gameObject.transform.position - goalTransform.position).magnitude;
            if (movePlayer)
            {
                if (dist < 1f)
                {
                    StopFinalSceneController();
                }
            }
        }
    }

    void StartFinalSceneController(Transform _goalTransform)
    {
        // Only the first call takes effect; nothing in this class sets active back to false.
        if (!active)
        {
            active = true;
            movePlayer = true;
            animationStarted = false;
            goalTransform = _goalTransform;
            helicopterOffset = goalTransform.position + playerOffset;
        }
    }

    void StopFinalSceneController()
    {
        movePlayer = false;
        player.BroadcastMessage("OnFinalScene");
    }

    void StartHelicopterFlight()
    {
        startAnimationDelay = true;
        // Reads goalTransform, so StartFinalSceneController must have run first.
        helicopterOffset = goalTransform.position + playerOffset;
        cameraManager.SendMessage("OnFinalCamera");
    }
    #endregion
}
