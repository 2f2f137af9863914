// Stand-in for Unity's Collider family (engine, not rebuilt): shapes keep their values and give world-space bounds from the transform.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Collider also has material, sharedMaterial, Raycast and ClosestPointOnBounds, which
	/// this stub does not define.
	/// </summary>
	public class Collider : Component
	{
		bool _enabled = true;
		// Turning a collider off drops its trigger contacts, so turning it on again (even within the frame) raises
		// OnTriggerEnter anew for what it overlaps, as the engine does.
		public bool enabled { get { return _enabled; } set { if (!value) Physics.ForgetTriggers(this); _enabled = value; } }
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal static Bounds LocalBoxToWorld(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Vector3 min = t.TransformPoint(center), max = min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z)); max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
			return Physics.MinMax(min, max);
		}

		internal static float MaxAbs(Vector3 v) { return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z))); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return LocalBoxToWorld(transform, center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds
		{
			get { float r = radius * MaxAbs(transform.lossyScale); return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); }
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
				float h = Mathf.Max(height, radius * 2f);
				if (direction == 0) size.x = h; else if (direction == 1) size.y = h; else size.z = h;
				return LocalBoxToWorld(transform, center, size);
			}
		}
	}

	/// <summary>
	/// Unlike Unity's, this stub has no Move, SimpleMove, isGrounded, radius or height, and its
	/// bounds are the base zero-size box at the transform's position rather than a capsule.
	/// </summary>
	public class CharacterController : Collider
	{
		public Vector3 velocity { get; internal set; }
	}

	public class TerrainCollider : Collider
	{
		public TerrainData terrainData;
		public override Bounds bounds
		{
			get
			{
				Vector3 p = transform.position;
				Vector3 s = terrainData != null ? terrainData.size : Vector3.zero;
				return new Bounds(p + s * 0.5f, s);
			}
		}

		// Marches the ray over the heights (a sphere of the given radius is lowered onto them) and refines the crossing.
		internal bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.up;
			TerrainData data = terrainData;
			if (data == null) return false;
			Bounds b = Physics.Grow(bounds, radius);
			float t0, t1;
			Vector3 n;
			if (!Physics.RaySlab(origin, dir, b, out t0, out t1, out n)) return false;
			t0 = Mathf.Max(t0, 0f);
			t1 = Mathf.Min(t1, maxDistance);
			if (t0 > t1) return false;
			Vector3 p0 = transform.position;
			Vector3 size = data.size;
			int res = Mathf.Max(data.heightmapResolution, 2);
			float step = Mathf.Max(Mathf.Min(size.x, size.z) / (res - 1) * 0.5f, 0.01f);
			Func<float, float> f = t =>
			{
				Vector3 q = origin + dir * t;
				float u = size.x > 0f ? Mathf.Clamp01((q.x - p0.x) / size.x) : 0f, v = size.z > 0f ? Mathf.Clamp01((q.z - p0.z) / size.z) : 0f;
				return q.y - radius - (p0.y + data.GetInterpolatedHeight(u, v));
			};
			float prevT = t0, prev = f(t0);
			if (prev <= 0f) return false;
			for (float t = Mathf.Min(t0 + step, t1); ; t = Mathf.Min(t + step, t1))
			{
				float cur = f(t);
				if (cur <= 0f)
				{
					float lo = prevT, hi = t;
					for (int i = 0; i < 20; i++) { float m = (lo + hi) * 0.5f; if (f(m) > 0f) lo = m; else hi = m; }
					distance = hi;
					Vector3 q = origin + dir * hi;
					normal = data.GetInterpolatedNormal(size.x > 0f ? Mathf.Clamp01((q.x - p0.x) / size.x) : 0f, size.z > 0f ? Mathf.Clamp01((q.z - p0.z) / size.z) : 0f);
					return true;
				}
				if (t >= t1) return false;
				prevT = t; prev = cur;
			}
		}
	}

	/// <summary>
	/// Empty in this stub; Unity's PhysicMaterial carries dynamicFriction, staticFriction,
	/// bounciness and their combine modes.
	/// </summary>
	public class PhysicMaterial : Object
	{
	}
}
