/*
 * Predicts and reports wall contacts for a CharacterController player. Each FixedUpdate sweeps the
 * controller's capsule along the motion expected over predictionTime and picks a near-vertical box
 * hit. It describes that box along the player's up, right and forward axes, estimates entry and
 * exit times, and sends the result as OnFutureHit. When no wall is found, it clears and resends
 * once. Actual contacts arrive in OnControllerColliderHit: walls raise OnInstantHit, and Platform
 * ground raises OnPlayerOnPlatform, which this class also receives to track activePlatform.
 */
using UnityEngine;
using DALTETEC.Core;
using System.Collections.Generic;
using DALTETEC.Math;

[AddComponentMenu("Player/ContactsHandler")]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(PlayerKinematics))]
[RequireComponent(typeof(PlayerInputs))]
public class PlayerContactsHandler : MonoBehaviour {

	/// <summary>
	/// Describes one box contact. The intervals are offsets from the player's position along its
	/// up, right and forward axes, and -1 times mean no estimate.
	/// </summary>
	public class Hit
	{
		public BoxCollider collider;
		public float distance;
		public Vector3 normal;
		public Interval<float> heights;
		public Interval<float> widths;
		public Interval<float> depths;
		public float collideEnterTime = -1.0f;
		public float collideExitTime = -1.0f;

		public Hit()
		{
		}

		public void Clear()
		{
			collider = null;
			collideEnterTime = -1.0f;
			collideExitTime  = -1.0f;
			distance = 0.0f;
		}

		public void CopyFrom(Hit other)
		{
			collider = other.collider;
			collideEnterTime = other.collideEnterTime;
			collideExitTime = other.collideExitTime;
			distance = other.distance;
			normal = other.normal;
			heights = other.heights;
			widths = other.widths;
			depths = other.depths;
		}
	}

	public LayerMask invalidHits;

	protected CharacterController controller;
	protected PlayerKinematics playerKinematics;
	protected PlayerInputs playerInputs;

	protected Platform activePlatform;

	public float predictionTime = 0.25f;
	public float predictionDistance = 1.0f;

	/// <summary>
	/// This single instance is reused, so every OnFutureHit receiver gets the same object,
	/// overwritten on later steps.
	/// </summary>
	protected Hit futureHit = new Hit();

	protected void FillBoxData(BoxCollider box, out Interval<float> widths,
	                              out Interval<float> heights, out Interval<float> depths)
	{
		// {'--- Calculate w_aabb, extend local up direction by AABB's OBB widths in world space
		Vector3 boxWorldCenter = box.transform.TransformPoint(box.center);
		// Heights project the box's world AABB onto the player's up. For example, with up (0,1,0),
		// centre y 3, extent 1 and the player at y 0, the interval is 2..4.
		Vector3 boxWorldExtents = box.bounds.extents;
		Vector3 axis = transform.up; // Search upwards
		float origo = Vector3.Dot(axis, transform.position);
		float initialValue = Vector3.Dot(axis, boxWorldCenter);
		float aabb_width = Mathf.Abs(axis.x * boxWorldExtents.x) + 
					 Mathf.Abs(axis.y * boxWorldExtents.y) + 
					 Mathf.Abs(axis.z * boxWorldExtents.z);
		heights = Interval<float>.Create( initialValue - aabb_width - origo,
		                                     initialValue + aabb_width - origo );

		// {'--- Clip AABB's face polygon against player boundaries
		DALTETECPlane[] localPlanes = new DALTETECPlane[]
		{
			// {'--- Player max margin
			new DALTETECPlane( -transform.right, 
			              transform.TransformPoint( Vector3.right * 0.6f ) ),
			// {'--- Player min margin
			new DALTETECPlane( transform.right, 
			              transform.TransformPoint( Vector3.right * -0.6f ) )
		};
		// The horizontal rectangle through the AABB centre is clipped to the strip 0.6 units
		// either side of the player along its right axis.
		DALTETECVector3[] faceCorners = new DALTETECVector3[]
		{
			new DALTETECVector3(boxWorldCenter.x - boxWorldExtents.x, boxWorldCenter.y, boxWorldCenter.z - boxWorldExtents.z ),
			new DALTETECVector3(boxWorldCenter.x + boxWorldExtents.x, boxWorldCenter.y, boxWorldCenter.z - boxWorldExtents.z ),
			new DALTETECVector3(boxWorldCenter.x + boxWorldExtents.x, boxWorldCenter.y, boxWorldCenter.z + boxWorldExtents.z ),
			new DALTETECVector3(boxWorldCenter.x - boxWorldExtents.x, boxWorldCenter.y, boxWorldCenter.z + boxWorldExtents.z )
		};
		List<DALTETECClip.Vertex> clippedPolygon = new List<DALTETECClip.Vertex>();
		DALTETECClip.ClipPolygon(faceCorners, localPlanes, clippedPolygon, 0, faceCorners.Length);

		// The intervals start inverted so the first vertex sets both ends. If clipping leaves no
		// vertices, they stay inverted with Start > End.
		widths = Interval<float>.Create( float.MaxValue, float.MinValue );
		depths = Interval<float>.Create( float.MaxValue, float.MinValue );
		// do 2 line checks within a single loop, by calculating 2 bounding values for both, width and depth
		Vector3 widthAxis = transform.right;
		Vector3 depthAxis = transform.forward;
		float widthOrigo = Vector3.Dot(widthAxis, transform.position);
		float depthOrigo = Vector3.Dot(depthAxis, transform.position);

		foreach (DALTETECClip.Vertex vert in clippedPolygon)
		{
			DALTETECVector3 sampleVert = vert.Sample<DALTETECVector3,DALTETECVector3Mix>( faceCorners );
			float lineValue = Vector3.Dot(widthAxis, sampleVert) - widthOrigo;

			widths.Start = Mathf.Min( widths.Start, lineValue );
			widths.End   = Mathf.Max( widths.End, lineValue );
			
			lineValue = Vector3.Dot(depthAxis, sampleVert) - depthOrigo;
			depths.Start = Mathf.Min( depths.Start, lineValue );
			depths.End   = Mathf.Max( depths.End, lineValue );
		}
	}

	/// <summary>
	/// A contact happening now gets no enter or exit time. Non-box colliders give null and false.
	/// </summary>
	protected bool FillHitData(ControllerColliderHit hit, out Hit playerHit )
	{
		BoxCollider box = hit.collider as BoxCollider;
		if (null == box)
		{
			playerHit = null;
			return false;
		}

		playerHit = new Hit();
		playerHit.normal = hit.normal;
		playerHit.collider = box;

		FillBoxData(box, out playerHit.widths, out playerHit.heights, out playerHit.depths);

		playerHit.collideEnterTime = -1.0f;
		playerHit.distance = 0.0f ;

		return true;
	}

	protected bool FillHitData(RaycastHit hit, bool playerIsMoving, float maxDistance, out Hit playerHit)
	{
		BoxCollider box = hit.collider as BoxCollider;
		if (null == box)
		{
			playerHit = null;
			return false;
		}

		playerHit = new Hit();
		playerHit.normal = hit.normal;
		playerHit.collider = box;

		FillBoxData(box, out playerHit.widths, out playerHit.heights, out playerHit.depths);

		// Entry comes after the share of predictionTime given by distance over sweep length. For
		// example, 0.5 of 1.0 with 0.25 s gives now + 0.125 s. Exit adds clipped depth over
		// maxVelocity, so depth 2 at 4 gives +0.5 s. An inverted depth interval counts as 0.
		playerHit.collideEnterTime = playerIsMoving ? ( TimeManager.Instance.MasterSource.TotalTime + hit.distance * predictionTime / maxDistance ) : -1.0f;
		float relDepth = Mathf.Max(0.0f, playerHit.depths.End - playerHit.depths.Start);
		playerHit.collideExitTime = playerIsMoving ? playerHit.collideEnterTime + relDepth / playerInputs.maxVelocity : -1.0f;
		playerHit.distance = hit.distance;

		return true;
	}

	void Awake ()
	{
		controller = gameObject.GetComponent<CharacterController>();
		playerKinematics = gameObject.GetComponent<PlayerKinematics>();
		playerInputs = gameObject.GetComponent<PlayerInputs>();
	}

	void FixedUpdate ()
	{
		// Only horizontal velocity is kept. Airborne players add the fall 0.5·gravity·t², e.g. 9.8
		// and 0.25 s give about 0.31 units.
		Vector3 futurePos = playerKinematics.Velocity * predictionTime;
		futurePos.y = 0.0f;
		if (!playerKinematics.IsOnGround)
			futurePos += Vector3.down * 0.5f * playerKinematics.gravity * predictionTime * predictionTime;
		bool hasPrediction = true;
		float futureLength = Vector3.Dot(futurePos, futurePos);
		// The displacement is split into a unit direction and a length. With no motion, the sweep
		// goes forward by predictionDistance, and hasPrediction makes the times -1.
		if (futureLength > float.Epsilon)
		{
			futureLength = Mathf.Sqrt(futureLength);
			futurePos /= futureLength;
		}
		else
		{
			hasPrediction = false;
			futurePos = transform.forward;
			futureLength = predictionDistance;
		}

		Vector3 capsuleStart = transform.position;
		// The sweep's sphere centres run from the player's position to height − radius along its
		// up. Inverting the mask excludes the invalidHits layers.
		Vector3 capsuleEnd = transform.TransformPoint(Vector3.up * (controller.height - controller.radius));

		RaycastHit[] upcomingHits = Physics.CapsuleCastAll(capsuleStart, 
		                                                   capsuleEnd,
		                                                   controller.radius,
		                                                   futurePos,
		                                                   futureLength,
		                                                   ~(int)invalidHits);

		// search through hits, watch for non-ground hits
		int first = 0;
		int samples = upcomingHits.Length;
		int foundIndex = -1;
		while (first != samples)
		{
			// Only near-vertical box surfaces count as walls; the first such hit in array order is
			// used, which need not be the nearest.
			if (Mathf.Abs(upcomingHits[first].normal.y) < 0.01f && upcomingHits[first].collider is BoxCollider)
			{
				foundIndex = first;
				break;
			}

			++first;
		}

		if (foundIndex > -1)
		{
			Hit playerHit;
			if ( FillHitData(upcomingHits[foundIndex], hasPrediction, futureLength, out playerHit))
			{
				futureHit.CopyFrom(playerHit);
				gameObject.SendMessage("OnFutureHit", futureHit );
			}
		}
		else
		// clear future hit if it's _predicting now_
		if (futureHit.collider != null)
		{
			futureHit.Clear();
			gameObject.SendMessage("OnFutureHit", futureHit);
		}
	}

	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		// exclude hits on invalid layers
		if (((int)invalidHits & (1 << hit.collider.gameObject.layer)) != 0)
		{
			return;
		}

		Hit playerHit;
		if (Mathf.Abs(hit.normal.y) < 0.01f)
		{
			if (FillHitData(hit, out playerHit))
			{
				gameObject.SendMessage("OnInstantHit", playerHit);
			}
		}

		if (hit.normal.y > 0.9f) // ground hit
		{
			// The message reaches this object's OnPlayerOnPlatform, which stores the platform.
			// Repeated contacts with the same platform are therefore not resent.
			Platform platform = hit.collider.gameObject.GetComponent<Platform>();

			if (null != platform)
			if (platform != activePlatform)
			{
				gameObject.SendMessage("OnPlayerOnPlatform", platform);
			}
		}
	}

	void OnPlayerOnPlatform(Platform platform)
	{
		this.activePlatform = platform;
	}

	void OnPlayerOffGround()
	{
		if (activePlatform != null)
		{
			// Forgetting the platform makes the next landing on it report again.
			gameObject.SendMessage("OnPlayerOffPlatform", activePlatform);
			activePlatform = null;
		}
	}
}
