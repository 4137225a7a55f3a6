// Stand-in for Unity's engine: Rigidbody (forces integrate into velocities and move the transform; no gravity/contacts),
// colliders, and Physics.Raycast against the box colliders of active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }
	public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionY = 4, FreezeRotation = 112
	}

	public class Rigidbody : Component
	{
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public Vector3 velocity, angularVelocity;

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}

		static Vector3 Delta(Vector3 v, ForceMode mode, float mass)
		{
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: return v * (dt / mass);
				case ForceMode.Acceleration: return v * dt;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			angularVelocity = Vector3.ClampMagnitude(angularVelocity + Delta(torque, mode, mass), maxAngularVelocity);
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }

		Vector3 Mask(Vector3 v, int shift)
		{
			int c = (int)constraints >> shift;
			return new Vector3((c & 2) != 0 ? 0 : v.x, (c & 4) != 0 ? 0 : v.y, (c & 8) != 0 ? 0 : v.z);
		}

		void Update()
		{
			if (isKinematic) return;
			float dt = Time.deltaTime;
			velocity = Mask(velocity, 0) * Math.Max(0f, 1f - drag * dt);
			angularVelocity = Mask(angularVelocity, 3) * Math.Max(0f, 1f - angularDrag * dt);
			if (velocity != Vector3.zero) transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal) { distance = 0; normal = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// The ray goes into the box's local space (so rotation and scale count) and is tested against the box there.
		internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0; normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			if (!new Bounds(center, size).IntersectRay(new Ray(o, d), out float local)) return false;
			Vector3 lp = o + d.normalized * local;
			distance = Vector3.Distance(ray.origin, transform.TransformPoint(lp));
			Vector3 rel = lp - center, n = Vector3.zero;
			float best = -1;
			for (int i = 0; i < 3; i++)
			{
				float f = size[i] > 0 ? Math.Abs(rel[i]) / (size[i] * 0.5f) : 0;
				if (f > best) { best = f; n = Vector3.zero; n[i] = Math.Sign(rel[i]); }
			}
			normal = transform.TransformDirection(n).normalized;
			return true;
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		public bool OverlapPoint(Vector2 p) { Bounds b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static bool queriesHitTriggers = true;

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			var hits = new List<RaycastHit>();
			bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy || (c.isTrigger && !triggers)) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Hit(ray, out float d, out Vector3 n) && d <= maxDistance)
					hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = n });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask, q);
			hitInfo = all.Length > 0 ? all[0] : default;
			return all.Length > 0;
		}
	}
}
