/*
 * Keeps a rigidbody chain, rooted at rootNode, following the anchor transform. LateUpdate measures
 * the anchor's linear and angular velocity from its pose change over the master time source's
 * delta, and snaps the root back if it drifts too far. FixedUpdate turns the change in those
 * velocities into an acceleration on the root, so the chain's inertia follows the anchor's motion.
 * Awake snaps the root to the anchor and configures every body in the chain.
 */
using UnityEngine;

[AddComponentMenu("Player/Bands")]
public class PlayerBands : MonoBehaviour {

	public Rigidbody rootNode;
	public Rigidbody lastNode;
	public Transform anchor;

	protected Vector3 prevPosition;
	protected Quaternion prevRotation;
	protected Vector3 linearVelocity;
	protected Vector3 angularVelocity;
	protected Vector3 prevLinearVelocity;
	protected Vector3 prevAngularVelocity;

	protected Rigidbody[] rigidBodies;

	void Awake ()
	{
		prevPosition = anchor.position;
		prevRotation = anchor.rotation;
		prevLinearVelocity = Vector3.zero;
		prevAngularVelocity = Vector3.zero;

		rootNode.position = prevPosition;
		rootNode.rotation = prevRotation;

		rootNode.velocity = Vector3.zero;
		rootNode.angularVelocity = Vector3.zero;

		// GetComponentsInChildren also returns the root's own Rigidbody. Zero sleep thresholds
		// keep slow bodies simulating, and gravity is off for all of them.
		rigidBodies = rootNode.gameObject.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in rigidBodies)
		{
			rb.sleepVelocity = 0.0f;
			rb.sleepAngularVelocity = 0.0f;
			rb.useGravity = false;
		}
	}

	void FixedUpdate ()
	{
		float deltaTimeInv = 1.0f / Time.fixedDeltaTime;
		// Velocities only change in LateUpdate, so fixed steps between two frames see zero change
		// and add no force. For example, 0 to 2 m/s with fixedDeltaTime 0.02 gives 100 m/s².
		Vector3 acceleration = (linearVelocity  - prevLinearVelocity ) * deltaTimeInv;
		Vector3 angularAcceleration = (angularVelocity - prevAngularVelocity) * deltaTimeInv;
		rootNode.AddForce( acceleration, ForceMode.Acceleration );
		rootNode.AddTorque( angularAcceleration, ForceMode.Acceleration );
		prevLinearVelocity  = linearVelocity;
		prevAngularVelocity = angularVelocity;
	}

	void LateUpdate ()
	{
		float mdt = TimeManager.Instance.MasterSource.DeltaTime;
		// A zero delta would divide by zero. Returning keeps the last velocities and previous
		// pose.
		if (mdt < float.Epsilon)
		{
			return;
		}
		float deltaTimeInv = 1.0f / mdt;
		linearVelocity = (anchor.position - prevPosition) * deltaTimeInv;

		float angle;
		Vector3 axis;
		// Rotation from the previous frame's orientation to this one; ToAngleAxis gives degrees,
		// hence Deg2Rad, e.g. 90° over 0.5 s gives π rad/s about the axis. It gives 0..360°, so
		// a small turn can come back near 360°; it is wrapped to -180..180°.
		Quaternion diff = anchor.rotation * Quaternion.Inverse(prevRotation);
		diff.ToAngleAxis(out angle, out axis);
		if (angle > 180f) angle -= 360f;
		angularVelocity = axis * angle * Mathf.Deg2Rad * deltaTimeInv;

		prevPosition = anchor.position;
		prevRotation = anchor.rotation;

		// Beyond 0.03 units the root is teleported and its velocities are zeroed, so no stale
		// motion carries over.
		if (Vector3.Distance( rootNode.position, anchor.position ) > 0.03f)
		{
			rootNode.position = anchor.position;
			rootNode.rotation = anchor.rotation;

			rootNode.velocity = Vector3.zero;
			rootNode.angularVelocity = Vector3.zero;
		}
	}
}
