/*
 * Tracks an obstacle's life cycle, moving from Active to ReadyToFall, Falling and Inactive as the
 * matching messages arrive, and drives its fall animations. Awake poses the object at the first
 * frame of each fall clip, and FallInSeconds starts the looping fall clip. OnFall cross-fades into
 * the end clip, disables the collider and sets DeactivationTime to when that clip ends.
 * OnReactivate clears the grab flag and the state, then reruns Awake to pose the object again.
 */
using UnityEngine;

[AddComponentMenu("Level/Obstacle")]
public class Obstacle : MonoBehaviour
{
    public bool IsGrab = true;

    public PlayerSpecialMoves.VaultType validVaults;
    public enum State
    {
        Active,
        ReadyToFall,
        Falling,
        Inactive
    }

    protected State state = State.Active;

    public bool isGrabbed = false;

    //Animations
    public string fallLoopClip = string.Empty;
    public float fallLoopSpeed = 1.0f;

    public string fallEndClip = string.Empty;
    public float fallEndSpeed = 1.0f;

    protected float deactivationTime = -1.0f;

    public AudioClip collapseClip;
    protected AudioSource source;
    public State CurrentState
    {
        get { return state; }
    }

    public float DeactivationTime
    {
        get { return deactivationTime; }
    }

    void Awake()
    {
        if (fallLoopClip.Length > 0)
        {
            // Sampling at speed 0 and then stopping poses the mesh at frame 0 without playing the
            // clip; layer -1 places the clip beneath clips on higher layers.
            animation[fallLoopClip].layer = -1;
            animation[fallLoopClip].normalizedTime = 0.0f;
            animation[fallLoopClip].speed = 0.0f;
            animation.Play(fallLoopClip);
            animation.Sample();
            animation.Stop();
        }

        if (fallEndClip.Length > 0)
        {
            animation[fallEndClip].layer = -1;
            animation[fallEndClip].normalizedTime = 0.0f;
            animation[fallEndClip].speed = 0.0f;
            animation.Play(fallEndClip);
            animation.Sample();
            animation.Stop();
        }

    }

    void OnTriggerEnter(Collider collider)
    {
    }

    void OnTriggerExit(Collider other)
    {
        PlayerKinematics kinematics = other.gameObject.GetComponent<PlayerKinematics>();

        // A vaulting player leaving the trigger ends the vault.
        if (kinematics != null && kinematics.IsVaulting)
        {
            kinematics.gameObject.SendMessage("OnEndVault");
        }
    }
    void FallInSeconds(float seconds)
    {
        if (fallLoopClip.Length > 0)
        {
            animation[fallLoopClip].speed = fallLoopSpeed;
            animation.Play(fallLoopClip);
        }
    }

	public void pippo()
	{
		Debug.Log ("pippo");
	}
    void OnReadyToFall()
    {
        state = State.ReadyToFall;
    }

    void OnFall()
    {
        state = State.Falling;

        float animationDuration = 0.0f;

        if (fallEndClip.Length > 0)
        {
            animation[fallEndClip].speed = fallEndSpeed;
            animation.CrossFade(fallEndClip, 0.25f);
            // This is the clip length in seconds at fallEndSpeed. For example, a 2 s clip at speed
            // 2 and time 30 gives a deactivation time of 31.
            animationDuration = animation[fallEndClip].length / fallEndSpeed;
        }
        collider.enabled = false;
        // Without an end clip the duration is 0, so the deactivation time is the current time.
        deactivationTime = TimeManager.Instance.MasterSource.TotalTime + animationDuration;
    }

    void OnDeactivate()
    {
        collider.enabled = true;
        state = State.Inactive;
    }

    void OnReactivate()
    {
        collider.enabled = true;
        isGrabbed = false;
        deactivationTime = -1.0f;
        state = State.Active;

        Awake();
    }
}
