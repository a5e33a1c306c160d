// Stand-in for the Unity engine (physics): colliders as world axis-aligned boxes, a character controller
// that sweeps its box axis by axis, ray and capsule queries, and trigger messages. Rigidbody.cs holds bodies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4,
		CollidedSides = 1,
		CollidedAbove = 2,
		CollidedBelow = 4
	}

	public struct LayerMask
	{
		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m.mask = i; return m; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		internal Collider hitCollider;

		public Collider collider { get { return hitCollider; } }
		public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
		public Rigidbody rigidbody { get { return hitCollider != null ? hitCollider.attachedRigidbody : null; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		protected Collider() { Physics.Register(this); }

		internal override void CopiedFrom(Component original) { Physics.Register(this); }

		public new Collider collider { get { return this; } }

		public abstract Bounds bounds { get; }

		// The box a moving body sweeps with: its own rotation is ignored so turning cannot push it into the ground.
		internal virtual Bounds SweepBox { get { return bounds; } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		Vector3 HalfSize { get { return Physics.Abs(Vector3.Scale(transform.lossyScale, size) * 0.5f); } }

		// The world box around the rotated collider.
		public override Bounds bounds
		{
			get
			{
				Quaternion r = transform.rotation;
				Vector3 h = HalfSize;
				Vector3 e = Physics.Abs(r * new Vector3(h.x, 0f, 0f)) + Physics.Abs(r * new Vector3(0f, h.y, 0f)) + Physics.Abs(r * new Vector3(0f, 0f, h.z));
				return new Bounds(transform.TransformPoint(center), e * 2f);
			}
		}

		internal override Bounds SweepBox { get { return new Bounds(transform.TransformPoint(center), HalfSize * 2f); } }
	}

	public class ControllerColliderHit
	{
		internal ControllerColliderHit(CharacterController controller, Collider collider, Vector3 point, Vector3 normal, Vector3 moveDirection, float moveLength)
		{
			this.controller = controller;
			this.collider = collider;
			this.point = point;
			this.normal = normal;
			this.moveDirection = moveDirection;
			this.moveLength = moveLength;
		}

		public CharacterController controller { get; private set; }
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 point { get; private set; }
		public Vector3 normal { get; private set; }
		public Vector3 moveDirection { get; private set; }
		public float moveLength { get; private set; }
	}

	public class CharacterController : Collider
	{
		public float height = 2f;
		public float radius = 0.5f;
		public Vector3 center = Vector3.zero;
		Vector3 lastVelocity;
		bool grounded;

		public Vector3 velocity { get { return lastVelocity; } }
		public bool isGrounded { get { return grounded; } }

		// An upright box (rotation and scale ignored).
		public override Bounds bounds { get { return new Bounds(transform.position + center, new Vector3(2f * radius, height, 2f * radius)); } }

		// Moves along y, then x, then z, each stopped by the nearest solid box; colliders in the mover's own
		// hierarchy are ignored. Hit messages go out after the move: a hit above first, then sides, then the
		// ground, so a script keeping the latest hit keeps the ground one.
		public CollisionFlags Move(Vector3 motion)
		{
			if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
			Transform self = transform;
			List<Collider> solids = Physics.Solids(c => !Physics.InHierarchy(c.transform, self));
			Vector3 start = self.position;
			Bounds box = bounds;
			Vector3 moved = Vector3.zero;
			Vector3 direction = motion.normalized;
			CollisionFlags flags = CollisionFlags.None;
			ControllerColliderHit vertical = null;
			List<ControllerColliderHit> sides = new List<ControllerColliderHit>();
			foreach (int axis in new int[] { 1, 0, 2 })
			{
				Collider hit;
				float step = Physics.Sweep(box, axis, motion[axis], solids, out hit);
				moved[axis] = step;
				box.center += Physics.Axis(axis) * step;
				if (hit == null) continue;
				Vector3 point = Physics.ContactPoint(box, hit.bounds, axis, motion[axis]);
				ControllerColliderHit h = new ControllerColliderHit(this, hit, point, Physics.Face(axis, motion[axis]), direction, moved.magnitude);
				if (axis != 1) { sides.Add(h); flags |= CollisionFlags.Sides; }
				else { vertical = h; flags |= motion.y > 0f ? CollisionFlags.Above : CollisionFlags.Below; }
			}
			self.position = start + moved;
			lastVelocity = Time.deltaTime > 0f ? moved / Time.deltaTime : Vector3.zero;
			grounded = (flags & CollisionFlags.Below) != 0;
			if (vertical != null && motion.y > 0f) Send(vertical);
			foreach (ControllerColliderHit h in sides) Send(h);
			if (vertical != null && motion.y < 0f) Send(vertical);
			return flags;
		}

		void Send(ControllerColliderHit hit)
		{
			gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		const float Skin = 0.001f;   // gap a mover keeps to what stops it
		const float Inside = 0.01f;  // a mover already deeper than this in a box ignores that box
		const float Touch = 1e-4f;   // side overlaps thinner than this do not block

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static List<(Collider, Collider)> triggerPairs = new List<(Collider, Collider)>();
		static List<(Collider, Collider)> contacts = new List<(Collider, Collider)>();

		internal static void Register(Collider c) { colliders.Add(c); }

		internal static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		internal static void Reset()
		{
			colliders.Clear();
			bodies.Clear();
			triggerPairs.Clear();
			contacts.Clear();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
		{
			return RaycastAll(origin, direction, distance, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			return RaycastAll(ray.origin, ray.direction, distance, layerMask);
		}

		// Every collider the ray enters within the distance, triggers included, unsorted; a box holding the
		// origin is not hit.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			Vector3 dir = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Query(layerMask))
			{
				float t;
				int axis;
				if (Entry(origin, dir, c.bounds, out t, out axis) && t <= distance)
					hits.Add(Hit(c, origin + dir * t, Face(axis, dir[axis]), t));
			}
			return hits.ToArray();
		}

		// Sweeps the box around the capsule; colliders it overlaps at the start come back at distance 0 with
		// the normal against the sweep and a zero point.
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance, int layerMask)
		{
			Bounds box = new Bounds((point1 + point2) * 0.5f, Abs(point2 - point1) + Vector3.one * (2f * radius));
			Vector3 dir = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Query(layerMask))
			{
				Bounds b = c.bounds;
				if (Overlap(box, b))
				{
					hits.Add(Hit(c, Vector3.zero, -dir, 0f));
					continue;
				}
				float t;
				int axis;
				if (!Entry(box.center, dir, new Bounds(b.center, b.size + box.size), out t, out axis) || t > distance) continue;
				Bounds at = new Bounds(box.center + dir * t, box.size);
				hits.Add(Hit(c, ContactPoint(at, b, axis, dir[axis]), Face(axis, dir[axis]), t));
			}
			return hits.ToArray();
		}

		// After each FixedUpdate pass: bodies move, then contacts and trigger overlaps send their messages.
		internal static void Simulate(float dt)
		{
			colliders.RemoveAll(c => c.destroyed);
			bodies.RemoveAll(b => b.destroyed);
			List<(Collider, Collider, Vector3)> touching = new List<(Collider, Collider, Vector3)>();
			foreach (Rigidbody b in bodies.ToArray())
				if (!b.destroyed && b.gameObject.activeInHierarchy) b.Step(dt, touching);
			Collide(touching);
			Trigger();
		}

		// OnCollisionEnter for each body/static pair that starts touching; a pair lasts while the boxes stay
		// within a hair of each other.
		static void Collide(List<(Collider, Collider, Vector3)> touching)
		{
			List<(Collider, Collider)> now = new List<(Collider, Collider)>();
			foreach ((Collider, Collider) p in contacts)
			{
				Bounds near = p.Item1.SweepBox;
				near.extents += Vector3.one * Inside;
				if (Live(p.Item1) && Live(p.Item2) && Overlap(near, p.Item2.bounds)) now.Add(p);
			}
			foreach ((Collider body, Collider other, Vector3 velocity) t in touching)
			{
				(Collider, Collider) p = (t.body, t.other);
				if (now.Contains(p)) continue;
				now.Add(p);
				if (contacts.Contains(p) || !Live(t.body) || !Live(t.other)) continue;
				Rigidbody rb = t.body.attachedRigidbody;
				t.body.gameObject.SendMessage("OnCollisionEnter", new Collision(t.other, t.other.attachedRigidbody, t.velocity), SendMessageOptions.DontRequireReceiver);
				t.other.gameObject.SendMessage("OnCollisionEnter", new Collision(t.body, rb, t.velocity), SendMessageOptions.DontRequireReceiver);
			}
			contacts = now;
		}

		// Triggers against controllers and colliders of bodies. Pairs that end (a collider that was disabled,
		// destroyed or deactivated included) get OnTriggerExit first, then the others Enter or Stay.
		static void Trigger()
		{
			List<Collider> live = colliders.FindAll(Live);
			List<(Collider, Collider)> now = new List<(Collider, Collider)>();
			foreach (Collider t in live)
			{
				if (!t.isTrigger) continue;
				foreach (Collider o in live)
					if (!o.isTrigger && o.gameObject != t.gameObject && (o is CharacterController || o.attachedRigidbody != null) && Overlap(t.bounds, o.bounds))
						now.Add((t, o));
			}
			HashSet<(Collider, Collider)> before = new HashSet<(Collider, Collider)>(triggerPairs);
			HashSet<(Collider, Collider)> after = new HashSet<(Collider, Collider)>(now);
			List<(Collider, Collider)> kept = new List<(Collider, Collider)>();
			foreach ((Collider, Collider) p in triggerPairs)
				if (!after.Contains(p)) SendPair(p, "OnTriggerExit");
			foreach ((Collider trigger, Collider other) p in now)
			{
				bool old = before.Contains(p);
				// A receiver earlier in this pass may have switched one of them off.
				if (!Live(p.trigger) || !Live(p.other) || !p.trigger.isTrigger)
				{
					if (old) kept.Add(p);
					continue;
				}
				kept.Add(p);
				SendPair(p, old ? "OnTriggerStay" : "OnTriggerEnter");
			}
			triggerPairs = kept;
		}

		static void SendPair((Collider trigger, Collider other) p, string message)
		{
			p.trigger.gameObject.SendMessage(message, p.other, SendMessageOptions.DontRequireReceiver);
			p.other.gameObject.SendMessage(message, p.trigger, SendMessageOptions.DontRequireReceiver);
		}

		static List<Collider> Query(int layerMask)
		{
			return colliders.FindAll(c => Live(c) && (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		internal static List<Collider> Solids(Predicate<Collider> keep)
		{
			return colliders.FindAll(c => Live(c) && !c.isTrigger && keep(c));
		}

		internal static bool InHierarchy(Transform t, Transform root)
		{
			for (; t != null; t = t.parent)
				if (t == root) return true;
			return false;
		}

		// How far (signed) a box can move along one axis before a solid box stops it; hit is the one that does.
		internal static float Sweep(Bounds box, int axis, float d, List<Collider> solids, out Collider hit)
		{
			hit = null;
			if (d == 0f) return 0f;
			Vector3 lo = box.min, hi = box.max;
			float best = Math.Abs(d);
			foreach (Collider s in solids)
			{
				Bounds b = s.bounds;
				Vector3 slo = b.min, shi = b.max;
				bool across = true;
				for (int k = 0; k < 3; k++)
					if (k != axis && !(lo[k] < shi[k] - Touch && hi[k] > slo[k] + Touch)) across = false;
				if (!across) continue;
				float gap = d > 0f ? slo[axis] - hi[axis] : lo[axis] - shi[axis];
				if (gap < -Inside) continue;
				float room = Math.Max(0f, gap - Skin);
				if (room < 1e-5f) room = 0f;
				if (hit == null ? room <= best : room < best)
				{
					best = room;
					hit = s;
				}
			}
			return d > 0f ? best : -best;
		}

		// The point of the struck face nearest the mover's centre.
		internal static Vector3 ContactPoint(Bounds mover, Bounds struck, int axis, float d)
		{
			Vector3 p = struck.ClosestPoint(mover.center);
			p[axis] = d > 0f ? struck.min[axis] : struck.max[axis];
			return p;
		}

		// Where a ray from outside first enters the box; false when it misses or starts inside.
		static bool Entry(Vector3 o, Vector3 d, Bounds b, out float t, out int axis)
		{
			Vector3 lo = b.min, hi = b.max;
			float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
			t = 0f;
			axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tIn) { tIn = t1; axis = i; }
				tOut = Math.Min(tOut, t2);
			}
			t = tIn;
			return axis >= 0 && tIn >= 0f && tIn <= tOut;
		}

		static RaycastHit Hit(Collider c, Vector3 point, Vector3 normal, float distance)
		{
			RaycastHit h = new RaycastHit();
			h.hitCollider = c;
			h.point = point;
			h.normal = normal;
			h.distance = distance;
			return h;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 lo = a.min, hi = a.max, olo = b.min, ohi = b.max;
			return lo.x < ohi.x && hi.x > olo.x && lo.y < ohi.y && hi.y > olo.y && lo.z < ohi.z && hi.z > olo.z;
		}

		internal static Vector3 Axis(int i) { Vector3 v = Vector3.zero; v[i] = 1f; return v; }

		// The normal of the face met when moving along the axis in the given sense.
		internal static Vector3 Face(int i, float towards) { Vector3 v = Vector3.zero; v[i] = towards > 0f ? -1f : 1f; return v; }

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}
}
