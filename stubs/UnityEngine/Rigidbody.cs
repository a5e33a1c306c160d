// Stand-in for the Unity engine (rigid bodies): gravity, forces and spin integrated each physics step; a
// body's own box is stopped axis by axis by static colliders, which sends OnCollisionEnter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

	public class Collision
	{
		internal Collision(Collider collider, Rigidbody rigidbody, Vector3 relativeVelocity)
		{
			this.collider = collider;
			this.rigidbody = rigidbody;
			this.relativeVelocity = relativeVelocity;
		}

		public Collider collider { get; private set; }
		public Rigidbody rigidbody { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyInterpolation interpolation;
		public float sleepVelocity = 0.14f;
		public float sleepAngularVelocity = 0.14f;
		Vector3 force, acceleration, torque, angularAcceleration;
		Vector3 inertia;
		bool inertiaSet;

		public Rigidbody() { Physics.bodies.Add(this); }

		internal override void CopiedFrom(Component original) { Physics.bodies.Add(this); }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		// Unless set, that of a solid box of the body's collider (a unit box without one).
		public Vector3 inertiaTensor
		{
			get
			{
				if (inertiaSet) return inertia;
				Collider c = OwnCollider();
				Vector3 s = c != null ? c.SweepBox.size : Vector3.one;
				return new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12f);
			}
			set
			{
				inertia = value;
				inertiaSet = true;
			}
		}

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }

		public void AddForce(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: acceleration += f; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				default: velocity += f; break;
			}
		}

		public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }

		public void AddTorque(Vector3 t, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: torque += t; break;
				case ForceMode.Acceleration: angularAcceleration += t; break;
				case ForceMode.Impulse: angularVelocity += InverseInertia(t); break;
				default: angularVelocity += t; break;
			}
		}

		public void AddForceAtPosition(Vector3 f, Vector3 position) { AddForceAtPosition(f, position, ForceMode.Force); }

		public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode)
		{
			Collider c = OwnCollider();
			Vector3 centre = c != null ? c.SweepBox.center : transform.position;
			AddForce(f, mode);
			AddTorque(Vector3.Cross(position - centre, f), mode);
		}

		internal Collider OwnCollider()
		{
			foreach (Collider c in GetComponents<Collider>())
				if (c.enabled && !c.isTrigger) return c;
			return null;
		}

		// Torque to angular acceleration, through the inertia about the body's own axes.
		Vector3 InverseInertia(Vector3 t)
		{
			Quaternion r = transform.rotation;
			Vector3 local = Quaternion.Inverse(r) * t;
			Vector3 i = inertiaTensor;
			return r * new Vector3(Divide(local.x, i.x), Divide(local.y, i.y), Divide(local.z, i.z));
		}

		static float Divide(float a, float b) { return Math.Abs(b) < 1e-6f ? 0f : a / b; }

		// Resting on something: friction (coefficient 0.6) slows the sliding, and the spin dies down.
		void Rub(float dt)
		{
			Vector3 slide = new Vector3(velocity.x, 0f, velocity.z);
			float loss = 0.6f * Math.Abs(Physics.gravity.y) * dt;
			slide = slide.magnitude > loss ? slide - slide.normalized * loss : Vector3.zero;
			velocity = new Vector3(slide.x, velocity.y, slide.z);
			angularVelocity *= Math.Max(0f, 1f - 5f * dt);
		}

		// One step (with the engine's default angular drag of 0.05). Static colliders (no rigidbody) stop the
		// body's box per axis and zero that velocity component; each stop is added to touching as
		// (own collider, static collider, velocity before the step).
		internal void Step(float dt, List<(Collider, Collider, Vector3)> touching)
		{
			if (isKinematic)
			{
				force = acceleration = torque = angularAcceleration = Vector3.zero;
				return;
			}
			if (useGravity) velocity += Physics.gravity * dt;
			velocity += (force / mass + acceleration) * dt;
			angularVelocity += (InverseInertia(torque) + angularAcceleration) * dt;
			force = acceleration = torque = angularAcceleration = Vector3.zero;
			Vector3 moved = velocity * dt;
			Collider own = OwnCollider();
			if (own != null && Physics.Live(own))
			{
				GameObject self = gameObject;
				List<Collider> solids = Physics.Solids(c => c.gameObject != self && c.attachedRigidbody == null);
				Bounds box = own.SweepBox;
				Vector3 before = velocity;
				foreach (int axis in new int[] { 1, 0, 2 })
				{
					Collider hit;
					float step = Physics.Sweep(box, axis, moved[axis], solids, out hit);
					moved[axis] = step;
					box.center += Physics.Axis(axis) * step;
					if (hit == null) continue;
					Vector3 v = velocity;
					v[axis] = 0f;
					velocity = v;
					touching.Add((own, hit, before));
					if (axis == 1 && before.y < 0f) Rub(dt);
				}
			}
			transform.position += moved;
			angularVelocity *= 1f / (1f + 0.05f * dt);
			float w = angularVelocity.magnitude;
			if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
		}
	}
}
