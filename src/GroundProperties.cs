/*
 * Holds per-surface settings: an optional camera source and target override, whether the player
 * may roll, and the kind of ground.
 */
using UnityEngine;

[AddComponentMenu("Level/GroundProperties")]
public class GroundProperties : MonoBehaviour
{
    public bool changeCameraProperties = false;
    public Vector3 cameraSource = Vector3.zero;
    public Vector3 cameraTarget = Vector3.zero;
    public bool playerCanRoll = true;
    public enum GroundType
    {
        generic,
        soil,
        wood,
        mud,
        snow
    }
    public GroundType groundType = GroundType.generic;
}
