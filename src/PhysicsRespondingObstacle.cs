/*
 * Lets the player push an obstacle. OnPlayerCollision applies the given velocity change at the
 * given point, scaled by 1 minus playerSlowDownFactor. OnReset and OnRespawn return the obstacle
 * to its Awake pose at rest.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
[AddComponentMenu("Level/PhysicsRespondingObstacle")]
public class PhysicsRespondingObstacle : MonoBehaviour
{
    protected Vector3 startPos;

    protected Quaternion startRot;

    public float playerSlowDownFactor = 1.0f;

    void Awake()
    {
        startPos = this.gameObject.transform.position;
        startRot = this.gameObject.transform.rotation;
    }

    void OnReset()
    {
        this.gameObject.transform.position = startPos;
        this.gameObject.transform.rotation = startRot;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
    }

    void OnRespawn()
    {
        OnReset();
    }

    void OnPlayerCollision(DALTETEC.Core.Tuple<Vector3, Vector3> hitData)
    {  
        // With a factor of 0.25 the obstacle gets 75% of the change; the default 1.0 gives none.
        rigidbody.AddForceAtPosition(hitData.First * (1.0f - playerSlowDownFactor), hitData.Second, ForceMode.VelocityChange);

        gameObject.SendMessage("PlayObstacleSound", SendMessageOptions.DontRequireReceiver);
    }
}
