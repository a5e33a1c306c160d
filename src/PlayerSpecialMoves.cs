/*
 * Decides whether the player can vault or grab an obstacle that lies ahead. OnFutureHit receives
 * predicted contacts and tests each vault kind that the Obstacle allows against its VaultRanges.
 * It stores the collider, the matching vault flags and an estimated vault time, the midpoint
 * between entering and leaving the obstacle. CanVaultObstacle later reads that state and picks one
 * valid vault at random. CheckGrabAttachment separately checks a hit for a perfect grab. Awake
 * must fill the range table before OnFutureHit runs.
 */
using UnityEngine;
using System.Collections.Generic;

using SBS.Core;

[RequireComponent(typeof(PlayerContactsHandler))]
[AddComponentMenu("Player/SpecialMoves")]
[RequireComponent(typeof(PlayerInputs))]
public class PlayerSpecialMoves : MonoBehaviour {
	
	[System.Flags]
	public enum VaultType { None = 0, Vault1 = 1, VaultLong1 = 2 };
	public struct VaultRanges {
		public VaultRanges(Interval<float> _widths, float _maxHeight, Interval<float> _jumpDistance) {
			widths = _widths; maxHeight = _maxHeight; jumpDistance = _jumpDistance;
		}
		
		/// <summary>
		/// A hit fits only if its lateral width interval overlaps the allowed widths, its top is no
		/// higher than maxHeight, and its depth extent (End minus Start) falls within jumpDistance.
		/// </summary>
		public bool IsInRange(PlayerContactsHandler.Hit hit) {
			return widths.Overlaps(hit.widths)
				&& hit.heights.End <= maxHeight
					&& jumpDistance.IsInRange(hit.depths.End - hit.depths.Start);
		}
		
		public Interval<float> widths;
		public float maxHeight;
		public Interval<float> jumpDistance;
	};
	
	protected PlayerInputs inputs;
	protected CharacterController controller;
	protected PlayerKinematics kinematics;
	
	protected BoxCollider colliderToVault;
	protected VaultType	validVaults;
	protected float vaultTime;
	
	protected Dictionary<VaultType,VaultRanges> vaultsValidRange = new Dictionary<VaultType,VaultRanges>();
	
    public bool CanVaultObstacle(out BoxCollider collider, out float time, out VaultType vaultType) {
		// With no stored collider, the out values are null, -1 and None, and the method returns
		// false.
		if(null == colliderToVault) { collider = null; time = -1.0f; vaultType = VaultType.None; return false; }
		collider = colliderToVault;
		time = vaultTime;
		
		vaultType = VaultType.None;
		int numVaults=2;
		// Random.Range(0, 100) % 2 gives 0 or 1 with equal odds. It sets which of the two flags is
		// tried first.
		int startFrom = UnityEngine.Random.Range(0, 100) % numVaults;
		for(int i=0 ; i < numVaults ; ++i) {
			// Example: with startFrom 1, the loop tries 1<<1 (VaultLong1) first, then 1<<0
			// (Vault1). It stops at the first flag contained in validVaults.
			vaultType = (VaultType)(1 << ((startFrom + i)%(numVaults)));
			if(vaultType == (vaultType & validVaults)) break;
		}
		return true;
	}
	
	public PlayerKinematics.GrabTypes CheckGrabAttachment(PlayerContactsHandler.Hit hit) {
		// How far the obstacle's top lies above the controller's height. It must be under 0.185
		// for a perfect grab.
		var playerHeight = hit.heights.End - controller.height;

		PlayerKinematics.GrabTypes grabType = PlayerKinematics.GrabTypes.none;
		var obstacle = hit.collider.gameObject.GetComponent<Obstacle>();
		if (obstacle == null)
			return grabType;

		if (!obstacle.IsGrab)
			return grabType;

		float minGrabContactWidth = controller.radius * 0.25f;
		// The contact must reach at least a quarter of the radius to each side of centre. With
		// radius 0.4 the limit is 0.1, so widths [-0.2, 0.3] pass and [0.05, 0.3] fail.
		if (hit.widths.End < minGrabContactWidth || hit.widths.Start > -minGrabContactWidth)
			return grabType;

		if (playerHeight < 0.185f)
			grabType = PlayerKinematics.GrabTypes.perfect;
		
		return grabType;
	}
	
	void Awake() {
		inputs = gameObject.GetComponent<PlayerInputs>();
		controller = gameObject.GetComponent<CharacterController>();
		kinematics = gameObject.GetComponent<PlayerKinematics>();
		
		// Vault1 needs widths in 0.2–0.6 and depth 0–3, while VaultLong1 needs widths in -0.6–0.6
		// and depth 1–5. Both have a 1.2 height cap, so a depth of 4 qualifies only for
		// VaultLong1.
		vaultsValidRange.Add(VaultType.Vault1, new VaultRanges(Interval<float>.Create(0.2f, 0.6f), 1.2f, Interval<float>.Create(0.0f, 3.0f)));
		vaultsValidRange.Add(VaultType.VaultLong1, new VaultRanges(Interval<float>.Create(-0.6f, 0.6f), 1.2f, Interval<float>.Create(1.0f, 5.0f)));
	}
	
	void OnFutureHit(PlayerContactsHandler.Hit futureHit) {
		var obstacle = null == futureHit.collider ? null : futureHit.collider.gameObject.GetComponent<Obstacle>();
		
		if(null == obstacle) {
			colliderToVault = null;
			vaultTime = 0;
			validVaults = VaultType.None;
		}
		else {
			validVaults = VaultType.None;
			foreach(var element in vaultsValidRange) {
				// A vault kind is tested only if the obstacle's own validVaults flags include it.
				if(element.Key == (element.Key & obstacle.validVaults)) {
					if(element.Value.IsInRange(futureHit)) validVaults |= element.Key;
				}
			}
			if(VaultType.None == validVaults) {
				colliderToVault = null;
				vaultTime = 0;
				validVaults = VaultType.None;
				return;
			}
			
			colliderToVault = futureHit.collider;
			
			// When the hit gives no positive enter or exit time, it is estimated from the distance
			// at maxVelocity. With total time 10, distance 2, length 2 and speed 4, entry is 10.5
			// and exit is 11, so vaultTime is 10.75.
			float colEnter = futureHit.collideEnterTime > 0 ? futureHit.collideEnterTime : TimeManager.Instance.MasterSource.TotalTime + futureHit.distance / inputs.maxVelocity;
			float length = (futureHit.depths.End - futureHit.depths.Start);
			float colExit = futureHit.collideExitTime > 0 ? futureHit.collideExitTime : TimeManager.Instance.MasterSource.TotalTime + (futureHit.distance + length) / inputs.maxVelocity;
			
			vaultTime = (colEnter + colExit)*0.5f;
		}
	}
}
