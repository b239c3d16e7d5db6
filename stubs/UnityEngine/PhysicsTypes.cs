// Stand-in for UnityEngine's physics: colliders and rigidbodies hold their values (no simulation);
// Physics.Raycast and OverlapSphere test the axis-aligned world boxes of active, enabled colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Collider : Component
	{
		public bool enabled = true;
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
		public bool isKinematic;
		public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

		// Forces change the velocities at once as their mode says; nothing moves the transform.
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
