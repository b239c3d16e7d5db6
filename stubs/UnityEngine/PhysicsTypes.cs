// Stand-in for UnityEngine's physics: plain motion of rigid bodies each fixed step (velocity, forces, gravity, drag,
// turning by angular velocity), trigger and collision messages when collider boxes meet, a body stopped at a solid
// collider; Physics.Raycast and OverlapSphere test the axis-aligned world boxes of active, enabled colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		// World box; a plain collider is a unit box around its transform.
		public virtual Bounds bounds => WorldBox(Vector3.zero, Vector3.one);
		public Vector3 ClosestPointOnBounds(Vector3 p)
		{
			var b = bounds; Vector3 lo = b.min, hi = b.max;
			return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
		}
		protected Bounds WorldBox(Vector3 center, Vector3 size)
		{
			var s = transform.lossyScale;
			var abs = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			return new Bounds(transform.position + Vector3.Scale(center, s), Vector3.Scale(size, abs));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds => WorldBox(center, size);
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool isKinematic, useGravity = true;
		public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

		// Forces change the velocities at once as their mode says; Physics.Simulate moves the transform.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(torque, mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier)
		{
			var d = transform.position - position;
			if (radius > 0f && d.magnitude > radius) return;
			var falloff = radius > 0f ? 1f - d.magnitude / radius : 1f;
			// the push comes from a point upwardsModifier below the explosion, lifting what it hits
			AddForce((d + Vector3.up * upwardsModifier).normalized * force * falloff);
		}
		Vector3 Change(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return Vector3.zero;
			switch (mode)
			{
				case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}
	}

	public struct ContactPoint
	{
		public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
		public Vector3 point { get; }
		public Vector3 normal { get; }
	}

	// What a collision message carries; the caller that reports a collision builds it.
	public class Collision
	{
		public Collision(Collider collider, ContactPoint[] contacts, Vector3 impulse)
		{
			this.collider = collider; this.contacts = contacts ?? new ContactPoint[0]; this.impulse = impulse;
		}
		public Collider collider { get; }
		public ContactPoint[] contacts { get; }
		public Vector3 impulse { get; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Transform transform => collider != null ? collider.transform : null;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		const float Touch = 1e-3f;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		internal static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
		static HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static void Reset() { s_Bodies.Clear(); s_Touching.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

		/// <summary>
		/// One fixed step: each awake body moves by its velocity (gravity and drag first) and turns by its angular velocity;
		/// then each of its colliders that meets another sends OnTriggerEnter/Stay/Exit or OnCollisionEnter/Stay to the scripts
		/// of both objects, and a body entering a solid collider is pushed back to its surface and loses its speed into it.
		/// </summary>
		internal static void Simulate(float dt)
		{
			s_Bodies.RemoveAll(b => b.m_Destroyed);
			if (s_Bodies.Count == 0 && s_Touching.Count == 0) return;
			var now = new HashSet<KeyValuePair<Collider, Collider>>();
			var colliders = new List<Collider>(Live(~0));
			var body = new Dictionary<Collider, Rigidbody>();
			foreach (Collider c in colliders) body[c] = BodyOf(c);
			foreach (Rigidbody rb in s_Bodies.ToArray())
			{
				if (rb.m_Destroyed || !rb.gameObject.activeInHierarchy) continue;
				Transform t = rb.transform;
				if (!rb.isKinematic)
				{
					if (rb.useGravity) rb.velocity += gravity * dt;
					rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
					rb.angularVelocity *= Mathf.Clamp01(1f - rb.angularDrag * dt);
					t.position += rb.velocity * dt;
					if (rb.angularVelocity != Vector3.zero) t.rotation = Quaternion.Euler(rb.angularVelocity * Mathf.Rad2Deg * dt) * t.rotation;
				}
				foreach (Collider own in colliders)
				{
					if (body[own] != rb) continue;
					foreach (Collider other in colliders)
					{
						if (other == own || body[other] == rb) continue;
						Bounds a = own.bounds, b = other.bounds;
						a.Expand(Touch);
						if (!a.Intersects(b)) continue;
						var pair = new KeyValuePair<Collider, Collider>(own, other);
						if (!now.Add(pair) || now.Contains(new KeyValuePair<Collider, Collider>(other, own))) continue;
						bool entered = !s_Touching.Contains(pair) && !s_Touching.Contains(new KeyValuePair<Collider, Collider>(other, own));
						if (!own.isTrigger && !other.isTrigger && !rb.isKinematic) StopAt(rb, own.bounds, b);
						Meet(own, other, entered ? "Enter" : "Stay");
					}
				}
			}
			foreach (KeyValuePair<Collider, Collider> gone in s_Touching)
				if (!now.Contains(gone) && !gone.Key.m_Destroyed && !gone.Value.m_Destroyed && (gone.Key.isTrigger || gone.Value.isTrigger))
					Meet(gone.Key, gone.Value, "Exit");
			s_Touching = now;
		}

		// The body that a collider moves with: the nearest on its object or a parent.
		static Rigidbody BodyOf(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
				foreach (Component k in t.m_GameObject.m_Components)
					if (k is Rigidbody rb && !rb.m_Destroyed) return rb;
			return null;
		}

		// Pushed out along the axis of least overlap; the speed into the other box is lost.
		static void StopAt(Rigidbody rb, Bounds own, Bounds other)
		{
			Vector3 d = own.center - other.center, e = own.extents + other.extents;
			float px = e.x - Mathf.Abs(d.x), py = e.y - Mathf.Abs(d.y), pz = e.z - Mathf.Abs(d.z);
			Vector3 n = px <= py && px <= pz ? new Vector3(Mathf.Sign(d.x), 0, 0) : py <= pz ? new Vector3(0, Mathf.Sign(d.y), 0) : new Vector3(0, 0, Mathf.Sign(d.z));
			float depth = Mathf.Max(0f, Mathf.Min(px, Mathf.Min(py, pz)));
			rb.transform.position += n * depth;
			float into = Vector3.Dot(rb.velocity, n);
			if (into < 0f) rb.velocity -= n * into;
		}

		static void Meet(Collider a, Collider b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			if (!trigger && phase == "Exit") return;
			Send(a, b, trigger, phase);
			Send(b, a, trigger, phase);
		}

		// To the scripts of the collider's object and, if the body is elsewhere, of the body's object.
		static void Send(Collider self, Collider other, bool trigger, string phase)
		{
			object arg = trigger ? (object)other : new Collision(other, new[] { new ContactPoint(other.ClosestPointOnBounds(self.transform.position), (self.transform.position - other.transform.position).normalized) }, Vector3.zero);
			var to = new List<GameObject> { self.gameObject };
			Rigidbody body = BodyOf(self);
			if (body != null && body.gameObject != self.gameObject) to.Add(body.gameObject);
			foreach (GameObject go in to)
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || !mb.isActiveAndEnabled) continue;
					System.Reflection.MethodInfo m = Messages.FindMethod(mb.GetType(), (trigger ? "OnTrigger" : "OnCollision") + phase);
					if (m != null) Messages.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
				}
		}

		static IEnumerable<Collider> Live(int layerMask)
		{
			foreach (var c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
		}

		// Nearest collider box that the ray crosses within maxDistance.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hit = default(RaycastHit);
			bool found = false;
			foreach (var c in Live(layerMask))
			{
				var b = c.bounds;
				if (!b.IntersectRay(ray, out var d) || d > maxDistance || (found && d >= hit.distance)) continue;
				var p = ray.GetPoint(d);
				hit = new RaycastHit { collider = c, distance = d, point = p, normal = BoxNormal(b, p) };
				found = true;
			}
			return found;
		}
		static Vector3 BoxNormal(Bounds b, Vector3 p)
		{
			var q = p - b.center; var e = b.extents;
			float ax = e.x > 0 ? Mathf.Abs(q.x) / e.x : 0, ay = e.y > 0 ? Mathf.Abs(q.y) / e.y : 0, az = e.z > 0 ? Mathf.Abs(q.z) / e.z : 0;
			if (ax >= ay && ax >= az) return new Vector3(Mathf.Sign(q.x), 0, 0);
			return ay >= az ? new Vector3(0, Mathf.Sign(q.y), 0) : new Vector3(0, 0, Mathf.Sign(q.z));
		}

		// Colliders whose box touches the sphere.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0)
		{
			var r = new List<Collider>();
			foreach (var c in Live(layerMask))
			{
				if ((c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius) r.Add(c);
			}
			return r.ToArray();
		}
	}
}
