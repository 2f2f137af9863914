// Stand-in for Unity's Physics (engine, not rebuilt): rays, sphere casts and overlaps against the world bounds of enabled colliders (terrain against its heights); each fixed step pulls spring joints' bodies, moves bodies by their velocity and gravity, lifts them onto what they land on (collision enter/exit; friction stops them sliding there) and sends trigger enter/exit.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// The values sit in one private object so that, as with Unity's compiler, a RaycastHit local needs no assignment before it is read.
	public struct RaycastHit
	{
		sealed class Data { public Vector3 point, normal; public float distance; public Collider collider; }
		Data m_Data;

		Data Write() { Data d = new Data(); if (m_Data != null) { d.point = m_Data.point; d.normal = m_Data.normal; d.distance = m_Data.distance; d.collider = m_Data.collider; } return m_Data = d; }

		public Vector3 point { get { return m_Data != null ? m_Data.point : Vector3.zero; } set { Write().point = value; } }
		public Vector3 normal { get { return m_Data != null ? m_Data.normal : Vector3.zero; } set { Write().normal = value; } }
		public float distance { get { return m_Data != null ? m_Data.distance : 0f; } set { Write().distance = value; } }
		public Collider collider { get { return m_Data != null ? m_Data.collider : null; } set { Write().collider = value; } }
		public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		const float ContactOffset = 0.01f;

		struct Pair : IEquatable<Pair>
		{
			public Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
			public bool Equals(Pair o) { return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a)); }
			public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		static readonly HashSet<Pair> ignored = new HashSet<Pair>();
		static HashSet<Pair> touching = new HashSet<Pair>();

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) ignored.Add(new Pair(collider1, collider2)); else ignored.Remove(new Pair(collider1, collider2));
		}

		internal static void ForgetTriggers(Collider c) { touching.RemoveWhere(p => ReferenceEquals(p.a, c) || ReferenceEquals(p.b, c)); }

		static List<Collider> Active(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Engine.colliders)
			{
				if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy && ((1 << c.gameObject.layer) & layerMask) != 0) list.Add(c);
			}
			return list;
		}

		internal static Bounds MinMax(Vector3 min, Vector3 max) { return new Bounds((min + max) * 0.5f, max - min); }
		internal static Bounds Grow(Bounds b, float by) { Vector3 e = new Vector3(by, by, by); return MinMax(b.min - e, b.max + e); }
		static float[] A(Vector3 v) { return new float[] { v.x, v.y, v.z }; }

		// Slab test of a ray against a box; t0 is the entry distance (negative when the origin is inside), n the entry face's normal.
		internal static bool RaySlab(Vector3 o, Vector3 d, Bounds b, out float t0, out float t1, out Vector3 n)
		{
			t0 = float.NegativeInfinity; t1 = float.PositiveInfinity; n = Vector3.zero;
			float[] oa = A(o), da = A(d), min = A(b.min), max = A(b.max);
			for (int i = 0; i < 3; i++)
			{
				float oi = oa[i], di = da[i];
				if (Mathf.Abs(di) < 1e-8f)
				{
					if (oi < min[i] || oi > max[i]) return false;
					continue;
				}
				float ta = (min[i] - oi) / di, tb = (max[i] - oi) / di, sign = -1f;
				if (ta > tb) { float s = ta; ta = tb; tb = s; sign = 1f; }
				if (ta > t0) { t0 = ta; n = new Vector3(i == 0 ? sign : 0f, i == 1 ? sign : 0f, i == 2 ? sign : 0f); }
				if (tb < t1) t1 = tb;
				if (t0 > t1) return false;
			}
			return t1 >= 0f;
		}

		static bool BoxesOverlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			if (direction.sqrMagnitude < 1e-12f) return false;
			Vector3 dir = direction.normalized;
			// A cast that reaches just to a surface finds it (a body resting on something sits exactly on it), as
			// within Unity's contact offset.
			float best = maxDistance + ContactOffset;
			bool found = false;
			foreach (Collider c in Active(layerMask))
			{
				float t;
				Vector3 n;
				TerrainCollider tc = c as TerrainCollider;
				if (tc != null)
				{
					if (!tc.Cast(origin, dir, radius, best, out t, out n)) continue;
				}
				else
				{
					Bounds b = Grow(c.bounds, radius);
					float t1;
					if (!RaySlab(origin, dir, b, out t, out t1, out n) || t < 0f || t > best) continue;
				}
				best = t; found = true;
				hitInfo = new RaycastHit { point = origin + dir * t - n * radius, normal = n, distance = t, collider = c };
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Cast(origin, direction, 0f, maxDistance, layerMask, out hit);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hit);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, radius, maxDistance, layerMask, out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, out hitInfo);
		}

		static bool Overlaps(Collider c, Vector3 position, float radius)
		{
			Bounds b = c.bounds;
			TerrainCollider tc = c as TerrainCollider;
			if (tc != null && tc.terrainData != null)
			{
				Vector3 p0 = tc.transform.position, s = tc.terrainData.size;
				if (position.x + radius < p0.x || position.x - radius > p0.x + s.x || position.z + radius < p0.z || position.z - radius > p0.z + s.z) return false;
				float h = p0.y + tc.terrainData.GetInterpolatedHeight(s.x > 0f ? Mathf.Clamp01((position.x - p0.x) / s.x) : 0f, s.z > 0f ? Mathf.Clamp01((position.z - p0.z) / s.z) : 0f);
				return position.y - radius <= h;
			}
			Vector3 min = b.min, max = b.max;
			Vector3 q = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
			return (q - position).sqrMagnitude <= radius * radius;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Active(layerMask))
				if (Overlaps(c, position, radius)) result.Add(c);
			return result.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in Active(layerMask))
				if (Overlaps(c, position, radius)) return true;
			return false;
		}

		static void Send(Collider self, Collider other, string message, object argument = null)
		{
			if (self == null || other == null) return;
			GameObject go = self.gameObject;
			go.SendMessage(message, argument ?? other, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != go && self != null && other != null) rb.gameObject.SendMessage(message, argument ?? other, SendMessageOptions.DontRequireReceiver);
		}

		// Called by the fixed step: trigger pairs (one side a trigger, at least one side with a rigidbody, not the same body) whose bounds start or stop overlapping.
		// The project's layer collision settings: objects being placed (TerrainCollision_Ignore) pass through the terrain and
		// through the foundations' snapping triggers (ConstructionTrigger), which a foundation being placed onto them must not occupy.
		static bool LayersIgnore(Collider a, Collider b)
		{
			int ignoreTerrain = LayerMask.NameToLayer("TerrainCollision_Ignore"), snapping = LayerMask.NameToLayer("ConstructionTrigger");
			return (a.gameObject.layer == ignoreTerrain && (b is TerrainCollider || b.gameObject.layer == snapping))
				|| (b.gameObject.layer == ignoreTerrain && (a is TerrainCollider || a.gameObject.layer == snapping));
		}

		static HashSet<Pair> contacts = new HashSet<Pair>();

		// Moves each non-kinematic body by its velocity (and gravity) over the step, then lifts it out of the solid
		// colliders and terrain it sank into from above; a body resting on something is in contact with it.
		static HashSet<Pair> Move(List<Collider> all, float dt)
		{
			HashSet<Pair> now = new HashSet<Pair>();
			Dictionary<Rigidbody, List<int>> own = new Dictionary<Rigidbody, List<int>>();
			List<Collider> solid = new List<Collider>();
			List<Rigidbody> solidBody = new List<Rigidbody>();
			foreach (Collider c in all)
			{
				if (c.isTrigger) continue;
				Rigidbody rb = c.attachedRigidbody;
				solid.Add(c); solidBody.Add(rb);
				if (rb == null) continue;
				List<int> list;
				if (!own.TryGetValue(rb, out list)) own[rb] = list = new List<int>();
				list.Add(solid.Count - 1);
			}
			Bounds[] solidBounds = new Bounds[solid.Count];
			for (int i = 0; i < solid.Count; i++) if (!(solid[i] is TerrainCollider)) solidBounds[i] = solid[i].bounds;

			// A spring joint pulls the point of its connected body that lay at its anchor when they were joined back to the
			// anchor, by its spring and damper (and its own body the other way).
			foreach (Object o in Object.FindObjectsOfType(typeof(SpringJoint)))
			{
				SpringJoint spring = (SpringJoint)o;
				Rigidbody pulled = spring.connectedBody, body = spring.GetComponent<Rigidbody>();
				Vector3 anchor = spring.transform.TransformPoint(spring.anchor);
				if (pulled != null && spring.pulled != pulled) spring.pulledPoint = pulled.transform.InverseTransformPoint(anchor);
				spring.pulled = pulled;
				if (pulled == null) continue;
				Vector3 force = (anchor - pulled.transform.TransformPoint(spring.pulledPoint)) * spring.spring - (pulled.velocity - (body != null ? body.velocity : Vector3.zero)) * spring.damper;
				pulled.AddForce(force);
				if (body != null) body.AddForce(-force);
			}

			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody rb = (Rigidbody)o;
				if (rb.isKinematic) continue;
				float startY = rb.transform.position.y;
				// A fixed joint holds the body where it was against its connected body (the pair does not collide).
				FixedJoint joint = rb.GetComponent<FixedJoint>();
				Rigidbody held = joint != null ? joint.connectedBody : null;
				if (held != null && joint.heldBy != held)
				{
					joint.heldBy = held;
					joint.heldPosition = Quaternion.Inverse(held.transform.rotation) * (rb.transform.position - held.transform.position);
					joint.heldRotation = Quaternion.Inverse(held.transform.rotation) * rb.transform.rotation;
				}
				if (held != null)
				{
					rb.transform.position = held.transform.position + held.transform.rotation * joint.heldPosition;
					rb.transform.rotation = held.transform.rotation * joint.heldRotation;
					rb.velocity = held.velocity;
				}
				else
				{
				if (rb.useGravity) rb.velocity += gravity * dt;
				if (rb.drag > 0f) rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
				RigidbodyConstraints c = rb.constraints;
				if ((c & RigidbodyConstraints.FreezePositionX) != 0) rb.velocity = new Vector3(0f, rb.velocity.y, rb.velocity.z);
				if ((c & RigidbodyConstraints.FreezePositionY) != 0) rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
				if ((c & RigidbodyConstraints.FreezePositionZ) != 0) rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y, 0f);
				rb.transform.position += rb.velocity * dt;
				if (rb.angularVelocity.sqrMagnitude > 0f && !rb.freezeRotation)
					rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
				}

				List<int> mine;
				if (!own.TryGetValue(rb, out mine)) continue;
				float lift = 0f, carried = 0f;
				foreach (int k in mine)
				{
					Collider self = solid[k];
					Bounds b = self.bounds;
					for (int i = 0; i < solid.Count; i++)
					{
						Collider other = solid[i];
						if (solidBody[i] == rb || (held != null && solidBody[i] == held) || LayersIgnore(self, other) || ignored.Contains(new Pair(self, other))) continue;
						float top;
						TerrainCollider tc = other as TerrainCollider;
						if (tc != null)
						{
							if (tc.terrainData == null) continue;
							Vector3 p0 = tc.transform.position, size = tc.terrainData.size;
							if (b.center.x < p0.x || b.center.x > p0.x + size.x || b.center.z < p0.z || b.center.z > p0.z + size.z) continue;
							top = p0.y + tc.terrainData.GetInterpolatedHeight(size.x > 0f ? (b.center.x - p0.x) / size.x : 0f, size.z > 0f ? (b.center.z - p0.z) / size.z : 0f);
						}
						else
						{
							// A collider is landed on only from above: a body that was already inside it (one started there) passes on;
							// one that rested on it last step stays on it as it rises.
							Bounds ob = solidBounds[i];
							if (!BoxesOverlap(b, Grow(ob, 0.01f)) || b.center.y < ob.center.y
								|| (b.min.y - (rb.transform.position.y - startY) < ob.max.y - 0.01f && !contacts.Contains(new Pair(self, other)))) continue;
							top = ob.max.y;
						}
						if (b.min.y > top + 0.01f) continue;
						// Resting on a moving body, it goes up and down with it.
						if (top - b.min.y >= lift) carried = solidBody[i] != null ? solidBody[i].velocity.y : 0f;
						lift = Mathf.Max(lift, top - b.min.y);
						now.Add(new Pair(self, other));
					}
				}
				if (lift > 0f)
				{
					rb.transform.position += Vector3.up * lift;
					if (rb.velocity.y < carried) rb.velocity = new Vector3(rb.velocity.x, carried, rb.velocity.z);
					// Resting on something and not pushed along, it slides to a stop (Unity's default friction, 0.6).
					Vector3 slide = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
					float speed = slide.magnitude, slowed = Mathf.Max(0f, speed - 0.6f * gravity.magnitude * dt);
					if (speed > 0f && !rb.pushed) rb.velocity = new Vector3(slide.x * slowed / speed, rb.velocity.y, slide.z * slowed / speed);
				}
				rb.pushed = false;
				// Bodies moved later in the step meet this one where it is now.
				foreach (int k in mine) solidBounds[k] = solid[k].bounds;
			}
			return now;
		}

		static void SendCollision(Collider self, Collider other, string message)
		{
			Rigidbody rb = other.attachedRigidbody;
			Send(self, other, message, new Collision { collider = other, relativeVelocity = rb != null ? rb.velocity : Vector3.zero });
		}

		internal static void Simulate()
		{
			List<Collider> all = Active(AllLayers);
			HashSet<Pair> touchingNow = Move(all, Time.fixedDeltaTime);
			foreach (Pair p in contacts)
				if (!touchingNow.Contains(p) && p.a != null && p.b != null) { SendCollision(p.a, p.b, "OnCollisionExit"); SendCollision(p.b, p.a, "OnCollisionExit"); }
			foreach (Pair p in touchingNow)
				if (!contacts.Contains(p)) { SendCollision(p.a, p.b, "OnCollisionEnter"); SendCollision(p.b, p.a, "OnCollisionEnter"); }
			contacts = touchingNow;
			Bounds[] bounds = new Bounds[all.Count];
			Rigidbody[] body = new Rigidbody[all.Count];
			for (int i = 0; i < all.Count; i++) { bounds[i] = all[i].bounds; body[i] = all[i].attachedRigidbody; }
			HashSet<Pair> now = new HashSet<Pair>();
			List<int> withBody = new List<int>();
			for (int i = 0; i < all.Count; i++) if (body[i] != null) withBody.Add(i);
			List<int> everyone = new List<int>();
			for (int i = 0; i < all.Count; i++) everyone.Add(i);
			for (int i = 0; i < all.Count; i++)
				foreach (int j in !all[i].isTrigger ? new List<int>() : body[i] == null ? withBody : everyone)
				{
					Collider a = all[i], b = all[j];
					if (j == i || (b.isTrigger && j < i)) continue;
					if ((body[i] == null && body[j] == null) || body[i] == body[j]) continue;
					Pair p = new Pair(a, b);
					if (ignored.Contains(p) || LayersIgnore(a, b)) continue;
					if (BoxesOverlap(bounds[i], bounds[j])) now.Add(p);
				}
			List<Pair> entered = new List<Pair>(), exited = new List<Pair>();
			foreach (Pair p in now) if (!touching.Contains(p)) entered.Add(p);
			foreach (Pair p in touching)
				if (!now.Contains(p) && p.a != null && p.b != null && p.a.enabled && p.b.enabled && p.a.gameObject.activeInHierarchy && p.b.gameObject.activeInHierarchy) exited.Add(p);
			touching = now;
			foreach (Pair p in exited) { Send(p.a, p.b, "OnTriggerExit"); Send(p.b, p.a, "OnTriggerExit"); }
			foreach (Pair p in entered) { Send(p.a, p.b, "OnTriggerEnter"); Send(p.b, p.a, "OnTriggerEnter"); }
		}
	}
}
