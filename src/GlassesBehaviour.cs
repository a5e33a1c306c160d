/*
 * Breaks a pane into physics pieces when the object named PlayerGO enters its box trigger, pushing
 * each piece away from a point one unit above the player. It then plays a sound, spawns a
 * short-lived effect and shakes the camera. Awake saves each piece's local position and rotation.
 * OnReset and OnRespawn use these to put the pieces back, remove their Rigidbodies and re-enable
 * the trigger.
 */
using UnityEngine;
using DALTETEC.Math;

public class GlassesBehaviour : MonoBehaviour
{
	public GameObject glassFx = null;
    protected DALTETECMatrix4x4[] piecesTransforms;
    protected float speed;
    protected GameObject[] piecesRef;
    protected float shiftValue;

    public GameObject pieces = null;

    public float minMass = 5f;
    public float maxMass = 30f;
    private void OnReset()
    {
        pieces.SetActiveRecursively(true);

        for (int i = 0; i < pieces.transform.childCount; ++i)
        {
            Transform child = piecesRef[i].transform;
            Object.Destroy(child.gameObject.rigidbody);
            child.localPosition = piecesTransforms[i].position;
            child.localRotation = piecesTransforms[i].rotation;
        }

        gameObject.GetComponent<BoxCollider>().enabled = true;

    }

    private void OnRespawn()
    {
        pieces.SetActiveRecursively(true);

        for (int i = 0; i < pieces.transform.childCount; ++i)
        {
            Transform child = piecesRef[i].transform;
            Object.Destroy(child.gameObject.rigidbody);

            child.localPosition = piecesTransforms[i].position;
            child.localRotation = piecesTransforms[i].rotation;
        }

        gameObject.GetComponent<BoxCollider>().enabled = true;

    }

    private void Awake()
    {
        if (pieces == null)
            return;

        piecesTransforms = new DALTETECMatrix4x4[pieces.transform.childCount];
        piecesRef = new GameObject[pieces.transform.childCount];
        for(int i = 0; i < pieces.transform.childCount; ++i)
        {
            Transform child = pieces.transform.GetChild(i);
            // Child names must end in _N, with N from 1 to the child count. A piece named
            // "shard_3" is stored at index 2, so the arrays follow name order rather than
            // hierarchy order.
            int index = int.Parse(child.name.Substring(child.name.LastIndexOf('_') + 1)) - 1;

            piecesTransforms[index] = DALTETECMatrix4x4.TRS(child.localPosition, child.localRotation, Vector3.one);
            piecesRef[index] = child.gameObject;
        }
    }

	public void OnTriggerEnter(Collider other)
	{
      
        if (other.collider.name == "PlayerGO")
        {
            for (int i = 0; i < pieces.transform.childCount; ++i)
            {
                GameObject child = pieces.transform.GetChild(i).gameObject;

                child.AddComponent<Rigidbody>();

                child.rigidbody.mass = Random.Range(minMass, maxMass);
                // The inertia tensor scales with the random mass, with the z axis twice the
                // others.
                child.rigidbody.inertiaTensor = new Vector3(1f, 1f, 2f) * child.rigidbody.mass * .5f;

                // The random x offset spreads pieces sideways. Negating this vector and dividing
                // by its length below gives a unit vector pointing away from the player.
                Vector3 forceDirection = (other.gameObject.transform.position + new Vector3(0.0f, 1.0f, 0.0f)) - child.rigidbody.position + Vector3.right * Random.Range(-1f, 1f);
                float d = forceDirection.magnitude;
                float f = 1 / d;
                Vector3 pushForce = -forceDirection * f;
                Vector3 executionPoint = other.gameObject.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
                // Force falls linearly with distance and is zero from 20 units out: at d = 5 it is
                // 3900 * 15 / 20 = 2925.
                pushForce *= 3900f * Mathf.Max(0f, 20f - d) / 20f;
                child.rigidbody.AddTorque(Vector3.forward * Random.Range(-2000f, 2000f));
                child.rigidbody.AddForceAtPosition(pushForce, executionPoint);
                
            }

            gameObject.SendMessage("PlayObstacleSound");

            PlayGlassFx(other.transform);

            FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData(0.3f, 0.3f, 0.01f);
            GameObject.FindGameObjectWithTag("MainCamera").SendMessage("StartShakeCamera", shakeData);

			// Disabling the trigger keeps the pane from breaking again until it is reset.
			gameObject.GetComponent<BoxCollider>().enabled = false;
        }
	}

	void PlayGlassFx(Transform hitTransform)
	{
    	if(null == glassFx) return;
    	
    	GameObject go = Object.Instantiate(glassFx) as GameObject;
    	
    	Transform t = go.transform;
    	t.position = hitTransform.position + new Vector3(0.0f, 1.0f, 0.0f);
    	t.forward = hitTransform.forward;
    	 
    	// The effect object is destroyed after 5 seconds.
    	Object.Destroy(go, 5.0f);
	}
}
