/*
 * Marks a position in the editor with a green sphere of radius 0.5.
 */
using UnityEngine;

public class RespawnPoint : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
