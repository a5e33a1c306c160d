/*
 * One node in a chain of rope nodes linked through next. Awake records the local pose that
 * ResetPose restores. It also measures length toward the next node along the node's own forward
 * axis. Gizmos draw that segment and the rope width.
 */
using UnityEngine;

/// <summary>
/// Rope Node. Used on kinematic ropes.
/// </summary>

[AddComponentMenu("DALTETEC/VFX/RopeNode")]
public class RopeNode : MonoBehaviour
{
    public RopeNode next;
    public float length;
    protected Vector3 startPosition;
    protected Quaternion startRotation;
    
    public Vector3 right = Vector3.right;
    public Vector3 forward = Vector3.forward;
    public float width = 0.04f;
    

    public void ResetPose()
    {
        transform.localPosition = startPosition;
        transform.localRotation = startRotation;
    }
    
    void Awake()
    {
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
        
        if (next != null)
        {
            Vector3 direction = transform.TransformDirection(forward);
            // Only the part of the offset along forward counts: a next node 2 units ahead and 1
            // unit aside gives a length of 2. The last node keeps its inspector length.
            length = Vector3.Dot(next.transform.position - transform.position, direction);
        }
    }
    
    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        if (next != null)
        {
            Vector3 direction = transform.TransformDirection(forward);
            float representationLength = Vector3.Dot(next.transform.position - transform.position, direction);
            Gizmos.DrawRay(transform.position, direction * representationLength);
        }
        else
        {
            // The last node draws its stored length because it has no next node to measure.
            Gizmos.DrawRay(transform.position, transform.TransformDirection(forward) * length);
        }
        
        // The two rays together span the full width, half on each side along right.
        Gizmos.DrawRay(transform.position, transform.TransformDirection(right) * width * 0.5f);
        Gizmos.DrawRay(transform.position, -transform.TransformDirection(right) * width * 0.5f);
        
    }
}
