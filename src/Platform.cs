/*
 * Records in deltaMovement how far the object moved since the previous FixedUpdate.
 */
using UnityEngine;

[AddComponentMenu("Level/Platform")]
public class Platform : MonoBehaviour
{
    public Vector3 deltaMovement = Vector3.zero;
    protected Vector3 prevPosition = Vector3.zero;

    void Awake()
    {
        prevPosition = transform.position;
    }

    void FixedUpdate()
    {
        deltaMovement = transform.position - prevPosition;
        prevPosition = transform.position;
    }
}
