/*
 * Drains an arm-energy value from 1 toward 0 while active, mirrors it as a frame number on a
 * MovieClip bar, and broadcasts ArmEnergyEnded to the level once it runs out. Start must run
 * before StartEnergyController or StopEnergyController, since both message the interface it finds
 * by tag.
 */
using pumpkin.display;
using UnityEngine;

public class ArmEnergyController : MonoBehaviour
{
    #region Fields
    protected AC2_Interface interfaces;
    protected GameObject player;
    protected bool active;
    protected MovieClip energyBar;
	public float speed;
    protected float energyBarValue;
    protected AC2_GameManager gameManager;
    #endregion

    #region Methods

    public float EnergyValue
    {
        get { return energyBarValue; }
    }

    void StartEnergyController(MovieClip _energyBar)
    {
        active = true;
        energyBar = _energyBar;
        energyBarValue = 1.0f;
        interfaces.SendMessage("EnergyArmControllerStarted", true);
    }

    void StopEnergyController()
    {
        active = false;
        energyBar = null;
        interfaces.SendMessage("EnergyArmControllerStarted", false);
    }

    void OnTimeOutWarning()
    {
        // Forces the value empty; if the controller is active, the next Update sees zero and ends
        // it with the usual broadcast.
        energyBarValue = 0f;
    }

    #endregion

    #region MonoBehaviour
    void Awake()
    {
    }

    void Start()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
        interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_Interface>();
        player = GameObject.FindGameObjectWithTag("Player");
        active = false;
    }

    void Update()
    {
        if (active)
        {
            float dt = TimeManager.Instance.MasterSource.DeltaTime;
            // speed is in full bars per time unit: at speed 0.1 a full bar empties in 10 units.
            energyBarValue -= dt * speed;
            if (energyBar != null)
            {
                // Frames run 1 to 100, so 0.456 shows frame 45, and anything below 0.02, negatives
                // included, shows frame 1.
                int perc = (int)(energyBarValue * 100f);
                energyBar.gotoAndStop(Mathf.Clamp(perc, 1, 100));
            }
            if (energyBarValue <= 0f)
            {
                active = false;
                LevelRoot.Instance.Root.BroadcastMessage("ArmEnergyEnded", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    #endregion
}
