/*
 * Simulates a chain of RopeNode transforms as a ladder of Verlet particles, two per node plus an
 * end pair, joined by spring constraints. Start collects the nodes by following next from rootNode
 * and builds the particles. FixedUpdate runs numSteps substeps of constraint forces, then
 * integration, with the first pair pinned to the root. Update turns consecutive particle rungs
 * back into node positions and rotations. ResetRope rebuilds the particles from the nodes' poses.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

#region Class RopePhysics
[AddComponentMenu("DALTETEC/VFX/RopePhysics")]
public class RopePhysics : MonoBehaviour
{
    #region Fields
	public RopeNode rootNode;   // Chain's root node
	protected RopeNode[] nodes; // Chain's nodes
	protected VerletParticle[] particles;
	protected VerletConstraint[] constraints;
	/// <summary>
	/// Applied as a force along world up each step, so the negative default pulls down, and read
	/// live; strength, damping and mass are copied in by Initialize and only take effect after
	/// ResetRope.
	/// </summary>
	public float gravity = -12;
	public float strength = 100;
	public float damping = 0.2f;
	public float drag = 0.2f;
	public float mass = 1;
	public float maxError = 0.1f;
	public int numSteps = 3;
	protected Vector3 gfxOffset = Vector3.zero;
    #endregion

    #region API
	public void ResetRope()
    {
		foreach(RopeNode node in nodes)
			node.ResetPose();
		// Initialize samples the nodes' current transforms, so it runs after every ResetPose.
		Initialize();
	}
    #endregion

    #region MonoBehaviour
	void Start()
    {
        // Collect nodes in hierarchical order
		List<RopeNode> list = new List<RopeNode>();
		list.Add(rootNode);
		for(RopeNode node = rootNode.next; node != null; node = node.next)
			list.Add(node);
		nodes = list.ToArray();
        // Create particles and constraints
		Initialize();
	}

	void FixedUpdate()
    {
		// Substeps share the fixed step: 0.02 s with 3 steps gives about 0.0067 s each.
		float dt = Time.fixedDeltaTime / numSteps;
        for (int i = 0; i < numSteps; ++i)
        {
			// Constraints add their forces before Integrate consumes them; Integrate then resets
			// each force to gravity for the next substep.
			ApplyConstraints(dt);
			Integrate(dt);
        }
	}

	void Update()
    {
        VerletParticle p0 = particles[0], p1 = particles[1];
        // The offset shifts the particles so the midpoint of the pinned root pair lands on the
        // root transform.
        gfxOffset = rootNode.transform.position - (p0.x0 + p1.x0) * 0.5f;
		for(int i = 0; i < nodes.Length; i++)
        {
            // Node i reads rungs at particles 2i,2i+1 and 2i+2,2i+3; the last node reaches the end
            // pair, so the indices stay in range.
            int i2 = i << 1;
			VerletParticle a = particles[i2+0], b = particles[i2+1], c = particles[i2+2], d = particles[i2+3];
			Vector3 a2 = gfxOffset + (a.x0 + b.x0) * 0.5f, b2 = gfxOffset + (c.x0 + d.x0) * 0.5f;
            Vector3 front = b2 - a2, up = b.x0 - a.x0;
			Quaternion rot = Quaternion.LookRotation(front, Vector3.Cross(up, front));
			nodes[i].transform.position = a2;
			// front runs along the rope and up across the rung; the FromToRotation factor makes
			// the node's own forward axis map onto front.
			nodes[i].transform.rotation = rot * Quaternion.FromToRotation(nodes[i].forward, Vector3.forward);
		}
	}

	void OnDrawGizmos()
    {
		if(particles == null)
            return;
		Gizmos.color = Color.green;
		foreach(VerletParticle p in particles)
            Gizmos.DrawSphere(gfxOffset + p.x0, 0.01f);
		foreach (VerletConstraint c in constraints)
            Gizmos.DrawLine(gfxOffset + particles[c.i0].x0, gfxOffset + particles[c.i1].x0);
	}
    #endregion

    #region Methods
    protected void Initialize()
    {
		// For n nodes there are 2n edge particles plus the end pair, and 5n constraints. The first
		// node adds none; each later node adds a rung and four diagonals; the last node also adds
		// four diagonals and the end rung. For example, 3 nodes give 8 particles and 15
		// constraints.
		int numParticles = (nodes.Length + 1) * 2;
		int numConstraints = nodes.Length * 5; // 5 constraints per node
		particles = new VerletParticle[numParticles];
		constraints = new VerletConstraint[numConstraints];
		int i0 = 0;
		int c = 0;
		foreach(RopeNode node in nodes)
        {
            Transform t = node.transform;
            //1. Root particles
			VerletParticle p0 = particles[ i0++ ] = new VerletParticle(t.TransformPoint(node.right * node.width * 0.5f), mass);
			VerletParticle p1 = particles[ i0++ ] = new VerletParticle(t.TransformPoint(-node.right * node.width * 0.5f), mass);
            //2. Constraint from p0 to p1, it links the right borders of the chain
			if(i0 > 2)
            {
                //p0           p1
                //*------------*
                // \          / \
                  constraints[c++] = new VerletConstraint(i0-2, i0-1, Vector3.Distance(p0.x0, p1.x0), strength, damping);
            }
            //3. Distance constraint 2->0, 2->1, 3->0 and 3->1
			if(i0 >= 4)
            {
                //p0   p1
                //*---*
                // \ / \
				VerletParticle p2 = particles[i0-4];
				VerletParticle p3 = particles[i0-3];
                // Going up
                constraints[c++] = new VerletConstraint(i0-4, i0-2, Vector3.Distance(p2.x0, p0.x0), strength, damping);
                constraints[c++] = new VerletConstraint(i0-4, i0-1, Vector3.Distance(p2.x0, p1.x0), strength, damping);
                // Going lower
				constraints[c++] = new VerletConstraint(i0-3, i0-2, Vector3.Distance(p3.x0, p0.x0), strength, damping);
				constraints[c++] = new VerletConstraint(i0-3, i0-1, Vector3.Distance(p3.x0, p1.x0), strength, damping);
			}
            //4. Attach end particles + distance constraints if this is the last node
			if(node.next == null)
            {
                //p2                   p3
                //         up^        /
                //           | v front
                //p0        p1      /
                //*---------*      /
                // \       / \     /
				VerletParticle p2 = particles[ i0++ ] = new VerletParticle(t.TransformPoint(node.forward * node.length + node.right * node.width * 0.5f), mass);
				VerletParticle p3 = particles[ i0++ ] = new VerletParticle(t.TransformPoint(node.forward * node.length - node.right * node.width * 0.5f), mass);
                if(i0 >= 4)
                {
                    // From end particle to last particle
					VerletParticle p4 = particles[i0-4];
					VerletParticle p5 = particles[i0-3];
                    // Going up
                    constraints[c++] = new VerletConstraint(i0-4, i0-2, Vector3.Distance(p4.x0, p2.x0), strength, damping);
                    constraints[c++] = new VerletConstraint(i0-4, i0-1, Vector3.Distance(p4.x0, p3.x0), strength, damping);
                    // Going lower
					constraints[c++] = new VerletConstraint(i0-3, i0-2, Vector3.Distance(p5.x0, p2.x0), strength, damping);
					constraints[c++] = new VerletConstraint(i0-3, i0-1, Vector3.Distance(p5.x0, p3.x0), strength, damping);
				}
                // Constraint from p2 to p3
                constraints[c++] = new VerletConstraint(i0-2, i0-1, Vector3.Distance(p2.x0, p3.x0), strength, damping);
			}
		}
	}

	protected void Integrate(float dt)
    {
		// Drag acts as a per-time-unit retention fraction: drag 0.2 over 0.0067 keeps about 99.85%
		// of the velocity.
		float dragCoef = Mathf.Pow(1-drag, dt);
		for(int i = 0, l = particles.Length; i < l; i++)
        {
			VerletParticle p = particles[i];
			Vector3 prevPos = p.x1;
			p.x1 = p.x0;
			// Velocity is implied by x0 - x1, so the old x0 is moved into x1 before the new
			// position is computed.
			p.x0 += (p.x0 - prevPos) * dragCoef + p.f*p.oneOverMass * dt*dt;
			p.f = Vector3.up * gravity * p.m;
			// VerletParticle is a struct, so the modified copy must be written back.
			particles[i] = p;
		}
	}

	protected void ApplyConstraints(float dt)
    {
		float oneOverDt = 1/dt;
		// Lock end particles in place
		VerletParticle a = particles[0], b = particles[1];
		// The first pair is re-pinned to the root's current edges each substep, overriding
		// whatever Integrate did to them.
		a.x0 = rootNode.transform.TransformPoint(rootNode.right * rootNode.width * 0.5f);
		b.x0 = rootNode.transform.TransformPoint(-rootNode.right * rootNode.width * 0.5f);
		particles[0] = a;
		particles[1] = b;
		for(int i = 0, l = constraints.Length; i < l; i++)
        {
            // Check the distance between two particles, and adapt their velocity depending on it
			VerletConstraint c = constraints[i];
			a = particles[c.i0]; b = particles[c.i1];
			Vector3 n = b.x0-a.x0;
			Vector3 v0 = a.x0 - a.x1, v1 = b.x0 - b.x1;
			float d = n.magnitude; n /= d;
			float err = d - c.d;
			// The spring acts along the pair; damping divides the per-step displacement by dt to
			// get a velocity.
			float springForce = err * c.k;
			a.f += n*springForce - v0*oneOverDt * c.c;
			b.f -= n*springForce + v1*oneOverDt * c.c;
			// Beyond maxError the pair is also moved directly, each by half the excess. For
			// example, rest 1, length 1.3 and maxError 0.1 give excess 0.2, so each moves 0.1 and
			// the length becomes 1.1. Since x1 is untouched, this also changes their implied
			// velocity.
			if(err < -maxError) {
				a.x0 += n * (err+maxError) * 0.5f;
				b.x0 -= n * (err+maxError) * 0.5f;
			} if(err > maxError) {
				a.x0 += n * (err-maxError) * 0.5f;
				b.x0 -= n * (err-maxError) * 0.5f;
			}
			particles[c.i0] = a;
			particles[c.i1] = b;
		}
	}
    #endregion

    #region Inner struct Particle
	protected struct VerletParticle
    {
        #region Fields
		public Vector3 x0;		// Current position
		public Vector3 x1;		// Previous position
		public Vector3 f;		// Force to integrate
		public float m;             // Mass
		private float oom;
        #endregion

        #region C-tor
		public VerletParticle(Vector3 x, float _m)
        {
			x0 = x;
			// Equal x0 and x1 give zero initial velocity; f starts at zero, so the first substep
			// has no gravity until Integrate sets it.
			x1 = x;
			f = Vector3.zero;
			m = _m;
			oom = 1/m;
		}
        #endregion

        public float oneOverMass
        {
            get{return oom;}
        }
    }
    #endregion

    #region Inner struct Constraint
	/// <summary>
	/// Acts both as a damped spring toward rest length d and, through maxError, as a hard limit on
	/// stretch.
	/// </summary>
	protected struct VerletConstraint
    {
        #region Fields
		public int i0, i1; // Indexes of the particles to apply the constraint on
		public float d;     // Distance to match
		public float k;     // Strength = how much to apply the constraint to i0,i1
		public float c;     // Damping = how much do i0,i1 velocities matter in this contraint
        #endregion

        #region C-tor
		public VerletConstraint(int _i0, int _i1, float _d, float _k, float _c)
        {
			i0 = _i0;
			i1 = _i1;
			d = _d;
			k = _k;
			c = _c;
		}
        #endregion
	}
    #endregion
}
#endregion
