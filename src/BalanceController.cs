/*
 * Simulates an unstable balance value that drifts away from zero at a randomly varying rate while
 * horizontal input pushes it back, and sends it to the interface bar as a percentage each frame.
 * StartBalance arms it. Update adds drift and input and picks a zone from the bar clip's position.
 * Reaching either limit, or a timeout game over, stops it and broadcasts FallFromBalanceBar with a
 * side sign.
 */
using UnityEngine;
using pumpkin.display;

public class BalanceController : MonoBehaviour
{
    #region Fields
	public float balancing_forward_speed = 1.55f;
	public float balancing_bar_speed = 7.0f;
	public float balancing_player_speed = 65.0f;
	public float max_balance_value = 25.0f;
	public float green_zone_width = 35.0f;
    public float yellow_zone_width = 85.0f;
    protected float balanceTimer = -1f;
    protected float balanceCoeff = 1f;
    protected float balanceMaxVel = 1f;

    protected bool balanceActive;
    protected MovieClip balanceBar;
    protected float balanceValue;
    protected AC2_Interface interfaces;
    protected PlayerInputs inputs;
    public enum BalanceZone
    {
        GOOD,MEDIUM,BAD
    };
    protected BalanceZone currentZone;
    protected AC2_GameManager gameManager;
    protected bool inputsLocked = false;
    #endregion

    #region Methods
    // TICKET 325
    void StartBalance(MovieClip _balanceBar)
    {
        balanceActive = true;
        balanceBar = _balanceBar;
        balanceTimer = TimeManager.Instance.MasterSource.TotalTime;
        balanceValue = 0f;
        balanceTimer = -1f;
        balanceCoeff = 1f;
        balanceMaxVel = 1f;
        float horAxis = Input.GetAxisRaw("Horizontal");
        // If left or right is already held when balance begins, that input is ignored until the
        // axis is released.
        inputsLocked = Mathf.Abs(horAxis) > 0f;
    }

    void StopBalance()
    {
        balanceActive = false;
    }

    public bool IsInBalance
    {
        get { return balanceActive; }
    }

    public float BalanceValue
    {
        // Normalised to -1..1 against max_balance_value, while the setter stores raw units.
        get { return balanceValue / max_balance_value;}
        set { balanceValue = value; }
    }

    public float PlayerSpeed
    {
        get { return balancing_forward_speed; }
    }

    public BalanceZone CurrentZone
    {
        get { return currentZone; }
    }

    #endregion

    #region MonoBehaviour
    void Awake()
    {
    }

    void Start()
    {
        interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<AC2_Interface>();
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<AC2_GameManager>();
        inputs = gameObject.GetComponent<PlayerInputs>();
        balanceActive = false;
    }

    void Update()
    {
        if (balanceActive)
        {
            float currTime = TimeManager.Instance.MasterSource.TotalTime;
            float dt = TimeManager.Instance.MasterSource.DeltaTime;
            // P1060 - Courbe du tablier toutes les 200 ms
            if (TimeManager.Instance.MasterSource.TotalTime - balanceTimer > 0.2f)
            {
                // Integer Random.Range excludes 100, so the coefficient spans 1.85 to about 3.93
                // and is redrawn every 0.2 s.
                balanceCoeff = 1.85f + 2.1f * Random.Range(0, 100) * 0.01f;
                balanceTimer = currTime;
                float vel = 0.1f;
                if (Mathf.Abs(balanceValue) <= 12f)
                {
                    vel = 1f;
                }
                // balanceMaxVel is recomputed here but never read.
                balanceMaxVel = 0.1f * inputs.maxVelocity + 0.55f * inputs.maxVelocity * vel;
            }

            // P1033
            balanceValue += Mathf.Sign(balanceValue) * dt * balancing_bar_speed * balanceCoeff;
            // The drift above pushes away from zero, and Unity's Mathf.Sign returns 1 at zero, so
            // a fresh balance starts leaning positive. With the default bar speed of 7, it moves
            // 13 to 27.5 units per second.
            balanceValue = Mathf.Clamp(balanceValue, -max_balance_value, max_balance_value);

            // P1035
            float horAxis = Input.GetAxisRaw("Horizontal");

            if (inputsLocked)
            {
                // The lock clears on the first frame the raw axis reads zero; until then input is
                // zeroed.
                if (Mathf.Abs(horAxis) <= float.Epsilon)
                {
                    inputsLocked = false;
                }
                else
                {
                    horAxis = 0f;
                }
            }

            // Only the sign of the axis matters, so the push is a fixed 65 units per second with
            // default settings.
            float balanceShift = 0f;
            if (horAxis < 0f)
            {
                balanceShift = -dt * balancing_player_speed;
            }
            else if (horAxis > 0f)
            {
                balanceShift = dt * balancing_player_speed;
            }
            // The push weakens toward the edges: 1.0 at centre, 0.925 at half of max, 0.85 at the
            // limit.
            float mulFactor = 0.85f + (1f - (Mathf.Abs(balanceValue) / max_balance_value)) * 0.15f;
            balanceValue += balanceShift * mulFactor;

            float abs = Mathf.Abs(balanceValue);
            // P1034 - Normalisation Tablier d'après Balance Valeurs
            float percentBalanceValue = (balanceValue / max_balance_value) * 100;
            // For example, raw -12.5 with max 25 is sent as -50.
            interfaces.UpdateBalanceBar((int)percentBalanceValue);

            // P2006
            UpdateCurrentZone();

            // A timeout takes priority over the limit check and always drops the player with
            // direction 1.
            if (gameManager.GameOverType == AC2_GameManager.GameOverTypes.Timeout)
            {
                StopBalance();
                int direction = 1;
                // P1048 :  et sa direction est un nombre positif
                LevelRoot.Instance.BroadcastMessage("FallFromBalanceBar", direction);
            }

            else if (abs >= max_balance_value)
            {
                // abs can pass max_balance_value here because the input push is added after the
                // clamp; the sign of balanceValue picks the fall side.
                StopBalance();
                int direction = 1;
                if (balanceValue < 0f)
                {
                    // P1048 : sa direction est un nombre negatif
                    direction = -1;
                }
                LevelRoot.Instance.BroadcastMessage("FallFromBalanceBar", direction);
            }
        }
    }

    protected void UpdateCurrentZone()
    {
        // Zones come from the bar clip's x, not balanceValue; with defaults, x = -40 gives
        // distance 40, past 35 but under 85, so MEDIUM.
        float distance = Mathf.Abs(balanceBar.x);
        if (distance < green_zone_width)
        {
            currentZone = BalanceZone.GOOD;
        }
        else if (distance < yellow_zone_width)
        {
            currentZone = BalanceZone.MEDIUM;
        }
        else
        {
            currentZone = BalanceZone.BAD;
        }
    }
    #endregion
}
