/*
 * Reacts when the character controller runs into a non-kinematic rigidbody that carries a
 * PhysicsRespondingObstacle. It turns the relative speed along the contact normal into an impact
 * vector and sends that vector, with the contact point, to the obstacle as OnPlayerCollision.
 */
using UnityEngine;
using SBS.Core;

[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Player/PlayerObstructionsHandler")]
public class PlayerObstructionsHandler : MonoBehaviour {
	void OnControllerColliderHit (ControllerColliderHit hit) {
		// apply a "bouncing" force to the rigidbody
		PhysicsRespondingObstacle phys = hit.gameObject.GetComponent<PhysicsRespondingObstacle>();
		if(phys==null) return;
		
		Rigidbody body = hit.collider.attachedRigidbody;
		// no rigidbody
		if (body == null || body.isKinematic)
			return;

		// We dont want to push objects below us
		if (hit.moveDirection.y < -0.5f)
			return;
		
		// A positive dot product means the controller is moving away from the surface, so no
		// impact is reported.
		if(Vector3.Dot(hit.moveDirection, hit.normal) > 0) return;
		
		Vector3 controllerVel = gameObject.GetComponent<CharacterController>().velocity;
		Vector3 rigidBodyVel = body.velocity;
		
		float impactMagnitude = Vector3.Dot(controllerVel-rigidBodyVel, hit.normal);
		
		// Mathf.Min keeps only closing speed: a dot of -3 sends -3 times the normal, while any
		// positive dot sends a zero vector.
		phys.SendMessage("OnPlayerCollision", new Tuple<Vector3, Vector3>(Mathf.Min(0, impactMagnitude) * hit.normal, hit.point));
	}
}
