// Part of the stand-in for the Unity engine: plain physics without a physics engine (Physics, Rigidbody, colliders,
// ConstantForce, ConfigurableJoint). Bodies integrate velocity; colliders are world axis-aligned boxes.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5 }

	public enum JointDriveMode { None = 0, Position = 1, Velocity = 2, PositionAndVelocity = 3 }

	public struct JointDrive
	{
		public JointDriveMode mode;
		public float positionSpring;
		public float positionDamper;
	}

	// Holds its drive settings; the stand-in does not simulate joints.
	public class ConfigurableJoint : Component
	{
		public JointDrive angularXDrive;
	}

	// Adds its force to the body on the same object every physics step.
	public class ConstantForce : Behaviour
	{
		public Vector3 force;
	}

	public struct RaycastHit
	{
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform
		{
			get
			{
				if (collider == null)
					return null;
				Rigidbody rb = collider.attachedRigidbody;
				return rb != null ? rb.transform : collider.transform;
			}
		}
	}

	/// <summary>
	/// Carries only the other collider and body; Unity's Collision also gives contact points and
	/// relative velocity, which this stub does not have.
	/// </summary>
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
	}

	public class Collider : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}

		// World axis-aligned bounds; a plain collider takes its renderer's bounds.
		public virtual Bounds bounds
		{
			get
			{
				Renderer r = GetComponent<Renderer>();
				return r != null ? r.bounds : new Bounds(transform.position, Vector3.zero);
			}
		}

		protected Bounds WorldBounds(Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}

		protected Mesh OwnMesh()
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			return mf != null ? mf.sharedMesh : null;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 boxCenter;
		Vector3 boxSize = Vector3.one;
		bool fitted;

		// As Unity does when the box is added, it first fits the mesh of its object (when that mesh has a size).
		void Fit()
		{
			if (fitted || gameObject == null)
				return;
			fitted = true;
			Mesh mesh = OwnMesh();
			if (mesh != null && mesh.bounds.size != Vector3.zero)
			{
				boxCenter = mesh.bounds.center;
				boxSize = mesh.bounds.size;
			}
		}

		public Vector3 center { get { Fit(); return boxCenter; } set { Fit(); boxCenter = value; } }
		public Vector3 size { get { Fit(); return boxSize; } set { Fit(); boxSize = value; } }
		public override Bounds bounds { get { return WorldBounds(center, size); } }
	}

	public class MeshCollider : Collider
	{
		Mesh mesh;
		bool fitted;

		// Unity gives a new mesh collider the mesh of its object's MeshFilter.
		public Mesh sharedMesh
		{
			get
			{
				if (!fitted && mesh == null && gameObject != null)
				{
					fitted = true;
					mesh = OwnMesh();
				}
				return mesh;
			}
			set { fitted = true; mesh = value; }
		}

		public override Bounds bounds
		{
			get
			{
				Mesh m = sharedMesh;
				return m != null ? WorldBounds(m.bounds.center, m.bounds.size) : base.bounds;
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;
		public float mass = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7;
		public bool useGravity = true;
		public bool isKinematic;

		// Added this step: per-second accelerations.
		internal Vector3 acceleration, angularAcceleration;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>
		/// Sets the transform at once, whereas Unity moves the body to the new position during the
		/// next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		/// <summary>
		/// Does nothing, because this stub never puts bodies to sleep; Unity's WakeUp wakes a
		/// sleeping body.
		/// </summary>
		public void WakeUp() { }

		// The stand-in takes the inertia of every axis to be the mass.
		public void AddTorque(float x, float y, float z) { AddTorque(x, y, z, ForceMode.Force); }
		public void AddTorque(float x, float y, float z, ForceMode mode) { Add(ref angularAcceleration, new Vector3(x, y, z), mode); }

		/// <summary>
		/// Only Force and Acceleration change the accumulator, and any other mode value adds
		/// nothing. Unity also offers Impulse and VelocityChange, which change the velocity at
		/// once.
		/// </summary>
		internal void Add(ref Vector3 perSecond, Vector3 v, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: perSecond += v / mass; break;
				case ForceMode.Acceleration: perSecond += v; break;
			}
		}

		internal void Integrate(float dt)
		{
			// Only the plain force is applied. Unity's ConstantForce also applies relativeForce,
			// torque and relativeTorque, which this stub does not have.
			ConstantForce cf = GetComponent<ConstantForce>();
			if (cf != null && cf.enabled)
				Add(ref acceleration, cf.force, ForceMode.Force);
			if (!isKinematic)
			{
				velocity += (acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
				velocity *= Mathf.Clamp01(1 - drag * dt);
				angularVelocity += angularAcceleration * dt;
				angularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
				if (angularVelocity.magnitude > maxAngularVelocity)
					angularVelocity = angularVelocity.normalized * maxAngularVelocity;
				transform.position += velocity * dt;
				float w = angularVelocity.magnitude;
				if (w > 0)
					transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
			}
			acceleration = angularAcceleration = Vector3.zero;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		const int DefaultRaycastLayers = ~(1 << 2);

		class Entry
		{
			public Collider collider;
			public Rigidbody body;
			public Bounds bounds;
			public bool dynamic;
		}

		// A touching pair of colliders, compared by reference (a destroyed Object equals null in Unity's sense).
		struct Pair : System.IEquatable<Pair>
		{
			public Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair o) { return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a)); }
			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		static HashSet<Pair> triggers = new HashSet<Pair>();
		static Dictionary<Pair, Collision[]> collisions = new Dictionary<Pair, Collision[]>();

		static bool Live(Collider c)
		{
			return c != null && c.enabled && c.gameObject.active;
		}

		static List<Entry> Colliders()
		{
			List<Entry> list = new List<Entry>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!Live(c))
					continue;
				Rigidbody rb = c.attachedRigidbody;
				if (rb != null && !rb.gameObject.active)
					rb = null;
				list.Add(new Entry { collider = c, body = rb, bounds = c.bounds, dynamic = rb != null && !rb.isKinematic });
			}
			return list;
		}

		static float Overlap(float aMin, float aMax, float bMin, float bMax)
		{
			return Mathf.Min(aMax, bMax) - Mathf.Max(aMin, bMin);
		}

		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody)))
				if (rb != null && rb.gameObject.active)
					rb.Integrate(dt);

			List<Entry> list = Colliders();
			HashSet<Pair> nowTriggers = new HashSet<Pair>();
			Dictionary<Pair, Collision[]> nowCollisions = new Dictionary<Pair, Collision[]>();
			for (int i = 0; i < list.Count; i++)
			{
				for (int j = i + 1; j < list.Count; j++)
				{
					Entry a = list[i], b = list[j];
					if (a.body == null && b.body == null)
						continue;
					if (ReferenceEquals(a.body, b.body) || ReferenceEquals(a.collider.gameObject, b.collider.gameObject))
						continue;
					float ox = Overlap(a.bounds.min.x, a.bounds.max.x, b.bounds.min.x, b.bounds.max.x);
					float oy = Overlap(a.bounds.min.y, a.bounds.max.y, b.bounds.min.y, b.bounds.max.y);
					float oz = Overlap(a.bounds.min.z, a.bounds.max.z, b.bounds.min.z, b.bounds.max.z);
					if (ox < 0 || oy < 0 || oz < 0)
						continue;
					Pair pair = new Pair(a.collider, b.collider);
					if (a.collider.isTrigger || b.collider.isTrigger)
						nowTriggers.Add(pair);
					else if (a.dynamic || b.dynamic)
					{
						nowCollisions[pair] = new Collision[] {
							new Collision { collider = b.collider, rigidbody = b.body },
							new Collision { collider = a.collider, rigidbody = a.body } };
						Separate(list, a, b, ox, oy, oz);
					}
				}
			}

			HashSet<Pair> oldTriggers = triggers;
			Dictionary<Pair, Collision[]> oldCollisions = collisions;
			triggers = nowTriggers;
			collisions = nowCollisions;
			// Triggers get only enter and exit here; unlike Unity, this stub sends no
			// OnTriggerStay for a pair that keeps overlapping.
			foreach (Pair p in nowTriggers)
			{
				if (oldTriggers.Contains(p))
					continue;
				Send(p.a, "OnTriggerEnter", p.b);
				Send(p.b, "OnTriggerEnter", p.a);
			}
			foreach (Pair p in oldTriggers)
			{
				if (nowTriggers.Contains(p))
					continue;
				Send(p.a, "OnTriggerExit", p.b);
				Send(p.b, "OnTriggerExit", p.a);
			}
			// A collision pair that stops touching simply drops out of the table. Unlike Unity, no
			// OnCollisionExit is ever sent, and the old table serves only to tell Stay from Enter.
			foreach (KeyValuePair<Pair, Collision[]> kv in nowCollisions)
			{
				string message = oldCollisions.ContainsKey(kv.Key) ? "OnCollisionStay" : "OnCollisionEnter";
				Send(kv.Key.a, message, kv.Value[0]);
				Send(kv.Key.b, message, kv.Value[1]);
			}
		}

		// Pushes the dynamic body (or both, by mass) out along the axis of least penetration and takes away
		// its velocity into the other.
		static void Separate(List<Entry> list, Entry a, Entry b, float ox, float oy, float oz)
		{
			Vector3 d = a.bounds.center - b.bounds.center;
			Vector3 n;
			float depth;
			// A body meeting a fixed collider's ledge no higher than half a unit above its bottom climbs it (a wheel rolls up).
			bool step = !(a.dynamic && b.dynamic) && oy <= 0.5f && (a.dynamic ? d.y > 0 : d.y < 0);
			if (!step && ox <= oy && ox <= oz)
			{
				n = new Vector3(d.x >= 0 ? 1 : -1, 0, 0);
				depth = ox;
			}
			else if (step || oy <= oz)
			{
				n = new Vector3(0, d.y >= 0 ? 1 : -1, 0);
				depth = oy;
			}
			else
			{
				n = new Vector3(0, 0, d.z >= 0 ? 1 : -1);
				depth = oz;
			}
			if (a.dynamic && b.dynamic)
			{
				// Two bodies share the way out by mass and go on at one speed along n, keeping their momentum.
				float share = b.body.mass / (a.body.mass + b.body.mass);
				float closing = Vector3.Dot(a.body.velocity - b.body.velocity, n);
				if (closing < 0)
				{
					a.body.velocity -= n * (closing * share);
					b.body.velocity += n * (closing * (1 - share));
				}
				Push(list, a.body, n, depth * share, false);
				Push(list, b.body, -n, depth * (1 - share), false);
			}
			else if (a.dynamic)
				Push(list, a.body, n, depth, true);
			else
				Push(list, b.body, -n, depth, true);
		}

		static void Push(List<Entry> list, Rigidbody body, Vector3 n, float depth, bool stop)
		{
			Vector3 move = n * depth;
			body.transform.position += move;
			foreach (Entry e in list)
				if (ReferenceEquals(e.body, body))
					e.bounds.center += move;
			float into = Vector3.Dot(body.velocity, n);
			if (stop && into < 0)
				body.velocity -= n * into;
		}

		// Unity sends the message to the collider's object and to its body's object when that is another one.
		static void Send(Collider c, string message, object arg)
		{
			if (!Live(c))
				return;
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && !ReferenceEquals(rb.gameObject, c.gameObject) && rb.gameObject.active)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		public static bool Raycast(Ray ray)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		}

		// Nearest collider whose world bounds the ray enters within distance (triggers too, as in Unity 3); a ray
		// starting inside a collider does not hit it.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Vector3 o = ray.origin, dir = ray.direction;
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (!Live(c) || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Bounds b = c.bounds;
				float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
				if (!Slab(o.x, dir.x, b.min.x, b.max.x, ref tMin, ref tMax)
					|| !Slab(o.y, dir.y, b.min.y, b.max.y, ref tMin, ref tMax)
					|| !Slab(o.z, dir.z, b.min.z, b.max.z, ref tMin, ref tMax))
					continue;
				if (tMin < 0 || tMin > tMax || tMin > distance || (found && tMin >= hitInfo.distance))
					continue;
				found = true;
				hitInfo = new RaycastHit { distance = tMin, collider = c };
			}
			return found;
		}

		static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
		{
			if (Mathf.Abs(d) < 1e-9f)
				return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2)
			{
				float t = t1; t1 = t2; t2 = t;
			}
			if (t1 > tMin)
				tMin = t1;
			tMax = Mathf.Min(tMax, t2);
			return tMin <= tMax;
		}
	}
}
