/*
 * Animates a sprite bird that always faces the camera. After OnFlyAway, it flies off with
 * accelerating speed while switching between two texture frames. Start and OnReset randomise the
 * speeds, overriding inspector values, and toLeft mirrors the horizontal motion; OnReset also
 * returns the bird to its Start position.
 */
using UnityEngine;

public class PigeonBehaviour : MonoBehaviour
{
    #region Fields
    public float horizontalSpeed = 3.0f;
    public float verticalSpeed = 2.0f;
    public float forwardSpeed = 3.0f;
    public float wingsSpreadTime;

	protected GameObject player;
    protected bool flyAway = false;
    protected float horizontalSpeedFactor = 0f;
    protected float verticalSpeedFactor = 0f;
    public bool toLeft = true;
    protected Camera mainCamera;
    protected Vector3 direction;
    protected float wingTimer;
    protected int texturePosIndex;
    /// <summary>
    /// Horizontal texture offsets of the two wing frames, cycled during flight.
    /// </summary>
    protected float[] texturePosition = new float[] { 0.33f, 0.67f };
    protected Vector3 startPosition;
    #endregion

    void OnFlyAway()
    {
        flyAway = true;
        // Starting the wing timer here delays the first frame swap by one wingsSpreadTime.
        wingTimer = TimeManager.Instance.MasterSource.TotalTime;
    }

    void OnReset()
    {
        texturePosIndex = 0;
        flyAway = false;
        gameObject.transform.position = startPosition;
        horizontalSpeed = Random.Range(0.1f, 0.3f);
        verticalSpeed = Random.Range(0.1f, 0.3f);
        forwardSpeed = Random.Range(0.1f, 0.3f);
        wingsSpreadTime = Random.Range(0.02f, 0.04f);
        verticalSpeedFactor = Random.Range(0.05f, 0.15f);
        if (toLeft)
        {
            // Flying left negates both the speed and its per-frame growth.
            horizontalSpeed = -horizontalSpeed;
            horizontalSpeedFactor = -Random.Range(0.05f, 0.15f);
        }
        else
        {
            horizontalSpeedFactor = Random.Range(0.05f, 0.15f);
        }
        renderer.material.SetTextureOffset("_MainTex", new Vector2(0f, 1f));
    }

    #region MonoBehaviour
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        startPosition = gameObject.transform.position;
        texturePosIndex = 0;
        flyAway = false;
        horizontalSpeed = Random.Range(0.1f, 0.3f);
        verticalSpeed = Random.Range(0.1f, 0.3f);
        forwardSpeed = Random.Range(0.1f, 0.3f);
        wingsSpreadTime = Random.Range(0.02f, 0.04f);
        renderer.material.SetTextureOffset("_MainTex", new Vector2(0f, 1f));
        verticalSpeedFactor = Random.Range(0.05f, 0.15f);
        if (toLeft)
        {
            horizontalSpeed = -horizontalSpeed;
            // direction is chosen only here, so a later toLeft change alters the speeds on reset
            // but not the facing.
            direction = Vector3.forward;
            horizontalSpeedFactor = -Random.Range(0.05f, 0.15f);
        }
        else
        {
            direction = Vector3.back;
            horizontalSpeedFactor = Random.Range(0.05f, 0.15f);
        }
    }

    void Update()
    {
        float dt = TimeManager.Instance.MasterSource.DeltaTime;
        // Rotating by the camera's rotation keeps the sprite aligned to the camera every frame, in
        // flight or not.
        transform.LookAt(transform.position + mainCamera.transform.rotation * direction, mainCamera.transform.rotation * Vector3.up);
        if (flyAway)
        {
            gameObject.transform.position += new Vector3(horizontalSpeed * dt, verticalSpeed * dt, forwardSpeed * dt);
            // Growth is added once per Update, not scaled by dt: horizontal 0.2 with factor 0.1
            // reaches 1.2 after ten frames.
            horizontalSpeed += horizontalSpeedFactor;
            verticalSpeed += verticalSpeedFactor;
            float currentTime = TimeManager.Instance.MasterSource.TotalTime;
            if ((currentTime - wingTimer) > wingsSpreadTime)
            {
                // The post-increment modulo alternates indices 0,1,0,1, switching x between 0.33
                // and 0.67 every 0.02 to 0.04 s.
                renderer.material.SetTextureOffset("_MainTex", new Vector2(texturePosition[texturePosIndex++ % texturePosition.Length], 1f));
                wingTimer = TimeManager.Instance.MasterSource.TotalTime;
            }
        }
    }
    #endregion
}
