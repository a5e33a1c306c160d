using UnityEngine;
using System.Collections.Generic;

// Basic Inputs manager
// For more complex functionnality, you should find an inputs management library

/// <summary>
/// Class to manage defined inputs.
/// </summary>
public class InputsPumpManager : MonoBehaviour
{
    #region Fields
    // KeyCodes check for the algorithm
    public KeyCode[] checkKeys;

    /// <summary>
    /// Setting true, this script will check if you alternate the checkKeys KeyCode.
    /// If you spam the same key, you will get less points (see alternateKeysMalusFactor var)
    /// </summary>
    public bool mustAlternateKeys = true;
    public float alternateKeysMalusFactor = 0.25f;
    public float pumpIncrement = 0.1f;
    public float pumpNaturalDecrement = 0.1f;
    public bool constantNaturalDecrement = true;
    public float timeBeforeNaturalDecrement;
    public float naturalDecrementAcc;
    public float maxPumpNaturalDecrement = 2f;
    public float frequencyBufferTimer = 2.6f;
    public float harderPumpAt = -1f;
    public float harderPumpFactor = 0.75f;

    protected bool pumpActive;
    protected float pumpValue;
    protected KeyCode? lastKeyCode;
    protected float lastInputTime = -1f;
    protected int frequency;
    protected List<float> frequencyBuffer = new List<float> ();
    protected float naturalDecrement;
    protected AC2_GameManager gameManager;
    #endregion

    #region Methods
    
    /// <summary>
    /// Get the actual value of pump. 
    /// The value is between 0 and 1, where 0 means pump empty to 1 witch means all is filled
    /// </summary>
    public float PumpValue
    {
        get {return pumpValue;}
        set {pumpValue = value;}
    }

    public int Frequency
    {
        get { return frequency; }
    }

    public bool PumpActive
    {
        get { return pumpActive; }
    }

    public float LastInputTime
    {
        get { return lastInputTime; }
    }

    void StartPump()
    {
        pumpValue = 0f;
        pumpActive = true;
        lastInputTime = -1.0f;
        lastKeyCode = null;
        frequencyBuffer.Clear();
        frequency = 0;
        naturalDecrement = pumpNaturalDecrement;
    }

    void StopPump()
    {
        pumpActive = false;
        pumpValue = 0f;
    }

    void OnReset()
    {
        StopPump();
    }
    #endregion

    #region MonoBehaviour
    void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
    }

    void Update()
    {
        // Timeout stops the pump every frame, not just once.
        if (gameManager.GameOverType == AC2_GameManager.GameOverTypes.Timeout)
        {
            StopPump();
            return;
        }

        // Don't check if there's no keys to check
        if(checkKeys.Length <= 0 || !pumpActive)
            return;

        float currentTime = TimeManager.Instance.MasterSource.TotalTime;
        float dt = TimeManager.Instance.MasterSource.DeltaTime;

        // Check pressed key
        float tapMinDelay = 0.05f;

        if(mustAlternateKeys)
        {
            // Alternating mode accepts taps twice as fast, 25 ms apart instead of 50 ms.
            tapMinDelay = 0.025f;
        }

        if (currentTime - lastInputTime > tapMinDelay)
        {
            bool keyDown = false;
            KeyCode? pressedKey = null;
            // Only the first listed key pressed this frame counts, so pressing two keys together
            // gives one tap.
            foreach(KeyCode code in checkKeys)
            {
                if (Input.GetKeyDown(code)) 
                {
                    keyDown = true;
                    pressedKey = code;
                    break;
                }
            }

            // Apply modifications
            if(keyDown)
            {
                lastInputTime = currentTime;
                
                float increment = pumpIncrement;
                // newFreq is true on every path, so every accepted tap is recorded in the
                // frequency buffer.
                bool newFreq = true;

                // Handle the fact that the player might spam a single key instead of alternating between two
				if(pressedKey == lastKeyCode && mustAlternateKeys && checkKeys.Length > 1)
                {
                    increment -= increment * alternateKeysMalusFactor;
                    newFreq = true;
                }
                
                if(harderPumpAt > 0f)
                {
                    if(pumpValue > harderPumpAt)
                    {
                        increment *= harderPumpFactor;
                    }
                }

                lastKeyCode = pressedKey;

                pumpValue += increment;
                // OnPumpValueMax is sent on each tap that reaches 1, including taps made while
                // already full.
                if(pumpValue >= 1f)
                {
                    gameObject.BroadcastMessage("OnPumpValueMax", SendMessageOptions.DontRequireReceiver);
                }
				pumpValue = Mathf.Clamp(pumpValue, 0f, 1f);

                if (newFreq)
                {
                    frequencyBuffer.Add(currentTime);
                }
                
                // A tap resets the accelerating decay back to its base rate.
                naturalDecrement = pumpNaturalDecrement;
            }

            if(frequencyBuffer.Count > 0)
            {
                for(int i=frequencyBuffer.Count-1; i>=0; i--)
                {
                    // Taps older than frequencyBufferTimer seconds drop out, so frequency counts
                    // the taps within that window. The loop runs backwards so removals do not
                    // shift the unread indices.
                    if(currentTime > frequencyBuffer[i] + frequencyBufferTimer)
                    {
                        frequencyBuffer.RemoveAt(i);
                    }
                }
            }
            frequency = frequencyBuffer.Count;
        }
        // You should not see this ! If it appears, you've pressed toooooooooooooo often
        else
        {
            foreach(KeyCode code in checkKeys)
            {
                if (Input.GetKeyDown(code)) 
                {
                    Debug.Log("pressed key too fast" + code.ToString() + "t" + (currentTime - lastInputTime));
                }
            }
        }

        // Natural decrement
        if(pumpNaturalDecrement > 0.0f)
        {
            // Decay starts timeBeforeNaturalDecrement seconds after the last tap. Before any tap,
            // lastInputTime is −1, so decay applies from the start.
            if((currentTime - lastInputTime) >= timeBeforeNaturalDecrement)
            {
                if (!constantNaturalDecrement)
                {
                    // With non-constant decay, the rate rises by naturalDecrementAcc per second up
                    // to maxPumpNaturalDecrement.
                    naturalDecrement += naturalDecrementAcc * dt;
                    naturalDecrement = Mathf.Clamp(naturalDecrement, 0f, maxPumpNaturalDecrement);
                }
                
                pumpValue -= naturalDecrement * dt;
                pumpValue = Mathf.Clamp(pumpValue, 0f, 1f);
            }
        }
    }
    #endregion
}
