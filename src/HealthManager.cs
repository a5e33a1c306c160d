/*
 * Keeps a health value in 0..100 plus a trailing fake value for a second bar that lags behind
 * damage. NotifyHealthChanged applies a delta and broadcasts level events. Once
 * fakeHealthDropDelay has passed since the last change, Update drains the fake value down to
 * health and announces the sync.
 */
using UnityEngine;

/// <summary>
/// Class to manage player's life
/// </summary>
public class HealthManager : MonoBehaviour
{
    #region Fields
    // Actual health value
    public float healthValue = 100.0f;

    // Fake health (for the white bar above health bar)
    public float fakeHealthValue = 100.0f;

    protected bool fakeBarMoving = false;

    /// <summary>
    /// -1 means no change since reset; Update only drains while this is positive.
    /// </summary>
    protected float lastHealthChangeTime = -1.0f;
    public float fakeHealthDropDelay = 0.6f;
    public float fakeHealthDropSpeed = 10.0f;
    public float fakeHealthDropFactor = 0.2f;
    #endregion

    #region Methods
    public float HealthValue 
    {
        get {return healthValue;}
    }

    public float FakeHealtValue
    {
        get {return fakeHealthValue;}
    }

    public bool IsFakeBarMoving
    {
        get {return fakeBarMoving;}
    }

    /// <summary>
    /// Called when health changes
    /// </summary>
    /// <param name="howMuch"></param>
    void NotifyHealthChanged(float howMuch)
    {
        // Clamped before the heal sync, so a heal never lifts the trailing bar above 100.
        healthValue += howMuch;
        healthValue = Mathf.Clamp(healthValue, 0f, 100f);

        // Sync fake to health on heal
        if(howMuch > 0.0f)
        {
            // Heals snap the trailing bar up at once, so only damage leaves a gap for Update to
            // drain.
            fakeHealthValue = healthValue;
            LevelRoot.Instance.BroadcastMessage("OnSyncFakeToHealth", SendMessageOptions.DontRequireReceiver);
        }

        // Each change restarts the wait, so repeated hits keep the trailing bar still until the
        // delay passes after the last one.
        fakeBarMoving = false;

        float currentTime = TimeManager.Instance.MasterSource.TotalTime;

        lastHealthChangeTime = currentTime;
		LevelRoot.Instance.BroadcastMessage ("OnHealthChanged", healthValue, SendMessageOptions.DontRequireReceiver);
        if (healthValue >= 100f)
        {
            LevelRoot.Instance.BroadcastMessage("OnMaxHealth", SendMessageOptions.DontRequireReceiver);
        }
        
        // These checks run on every call, so further damage at 0 sends OnEmptyHealth again.
        if(healthValue <= 0f)
        {
            LevelRoot.Instance.BroadcastMessage("OnEmptyHealth", SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnForceMaxHealth()
    {
        // Sets health directly, with no broadcasts and no change to the trailing bar or its timer.
        healthValue = 100f;
    }

    void OnForceMinHealth()
    {
        healthValue = 0f;
    }

    void OnReset()
    {
        lastHealthChangeTime = -1f;
        healthValue = 100f;
        fakeHealthValue = 100f;
        fakeBarMoving = false;
    }

    #endregion

    #region MonoBehaviour
    void Update()
    {
        float currentTime = TimeManager.Instance.MasterSource.TotalTime;
        float dt = TimeManager.Instance.MasterSource.DeltaTime;

        if(lastHealthChangeTime > 0f && (currentTime - lastHealthChangeTime) > fakeHealthDropDelay)
        {
            if(fakeHealthValue > healthValue)
            {
                fakeBarMoving = true;

                // Drain speeds up with the gap: fake 80 and health 50 give 10 + 30 × 0.2 = 16
                // units per second.
                float drainSpeed = fakeHealthDropSpeed + (fakeHealthValue - healthValue) * fakeHealthDropFactor;
                fakeHealthValue = Mathf.MoveTowards(fakeHealthValue, healthValue, drainSpeed*dt);

                // MoveTowards stops at the target, so this fires once the values meet, then snaps
                // them and announces the sync.
                if(fakeHealthValue <= healthValue)
                {
                    fakeHealthValue = healthValue;
                    LevelRoot.Instance.BroadcastMessage("OnSyncFakeToHealth", SendMessageOptions.DontRequireReceiver);
                    fakeBarMoving = false;
                }
            }
            else
            {
                fakeBarMoving = false;
            }
        }
        else
        {
            fakeBarMoving = false;
        }
    }
    #endregion
}
