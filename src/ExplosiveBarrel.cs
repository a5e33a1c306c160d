/*
 * Turns a static barrel into a physics object when it receives Explode: an impulse launches it, it
 * plays clang sounds as it lands, then it fades out and stops colliding. Fading starts one second
 * after it touches an object whose name contains "Terrain", or four seconds after the explosion if
 * that never happens; hasFaded keeps the fallback from firing twice. OnReset restores opacity and
 * collider, removes the added Rigidbody, and returns the barrel to the position and rotation saved
 * in Awake.
 */
using UnityEngine;

public class ExplosiveBarrel : MonoBehaviour
{
    protected Rigidbody _rigidbody;
    public ParticleSystem explosionFx = null;
    protected float fadeStartTime = -1f;
    protected float explosionTime = -1f;
    protected bool hasFaded = false;
    public AudioClip[] explosionClip;
    public AudioClip[] bidonClang;
    protected AudioSource audioSource;
    protected Vector3 startPosition;
    protected Quaternion startRotation;
    void Explode()
    {
        audioSource.clip = explosionClip[Random.Range(0, explosionClip.Length)];
        SoundsManager.Instance.PlaySource(audioSource);

        explosionTime = TimeManager.Instance.MasterSource.TotalTime;
        // The Rigidbody exists only after an explosion, so until then the barrel does not fall.
        _rigidbody = transform.gameObject.AddComponent<Rigidbody>();
        _rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        _rigidbody.useGravity = true;
        _rigidbody.mass = 2f;
        // With mass 2, the upward impulse is 19 to 24 and the sideways one 4 to 6 along the
        // barrel's own right axis.
        float upforce = 19f + Random.Range(0f, 5f);
        float sideForce = 4f + Random.Range(0f, 2f);
        explosionFx.Play();
        _rigidbody.AddForceAtPosition(Vector3.up * upforce + transform.TransformDirection(Vector3.right) * sideForce, transform.position, ForceMode.Impulse);

    }

    private void OnReset()
    {
        fadeStartTime = -1f;
        explosionTime = -1f;
        hasFaded = false;

        Color cl = renderer.material.color;
        cl.a = 1f;
        renderer.material.color = cl;
        collider.enabled = true;

        Destroy(_rigidbody);

        audioSource.clip = explosionClip[Random.Range(0, explosionClip.Length)];
     
        transform.position = startPosition;
        transform.localRotation = startRotation;

    }

    void OnCollisionEnter(Collision collision)
    {
        audioSource.clip = bidonClang[Random.Range(0, bidonClang.Length)];
        SoundsManager.Instance.PlaySource(audioSource);
        if (collision.transform.name.Contains("Terrain") && fadeStartTime <= 0f)
        {
            StartFade();
        }
    }

    void StartFade()
    {
        // The fade is scheduled one second ahead; Update waits until that time has passed.
        fadeStartTime = TimeManager.Instance.MasterSource.TotalTime +  1f;
        hasFaded = true;
    }

    // Use this for initialization
    void Awake()
    {
        startPosition = transform.position;
        startRotation = transform.localRotation;
    }

    // Use this for initialization
    void Start()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.loop = false;
        audioSource.volume = 1f;
        audioSource.clip = explosionClip[Random.Range(0, explosionClip.Length)];
        audioSource.panLevel = .75f;
        audioSource.minDistance = 5f;
    }

    // Update is called once per frame
    void Update()
    {
        float currentTime = TimeManager.Instance.MasterSource.TotalTime;
        
        if (currentTime > fadeStartTime && fadeStartTime > 0f)
        {
            float dt = TimeManager.Instance.MasterSource.DeltaTime;

            Color cl = renderer.material.color;
            // Alpha drops 0.5 per second. From 1 it reaches 0.6 after 0.8 s, when the Rigidbody
            // and collider are removed, and 0 after 2 s, when fading stops.
            cl.a -= dt * 0.5f;

            if (cl.a <= 0.6f && collider.enabled)
            {
                Destroy(_rigidbody);
                collider.enabled = false;
            }
            if (cl.a <= 0f)
            {
                cl.a = 0f;
                fadeStartTime = -1;
            }

            renderer.material.color = cl;
        }

        // The explosionTime > 0 test limits this fallback to barrels that have exploded.
        if ((currentTime - explosionTime > 4f) && explosionTime > 0 && !hasFaded)
        {
            StartFade();
        }
    }
}
