// Stand-in for the Unity engine: colliders, rigidbodies, character controllers and the queries on them.
// Shapes are world-space boxes (axis-aligned) and spheres; triggers send OnTriggerEnter/Stay/Exit when
// their bounds start, keep and stop overlapping another collider, as Unity does: a trigger on either side
// and a rigidbody (kinematic or not) or a character controller on either side.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		Vector3 dir;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
		public Vector3 GetPoint(float d) { return origin + dir * d; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Abs(transform.lossyScale)); } }
		internal bool Live { get { return enabled && !destroyed && gameObject.active; } }
		/// <summary>Moved by physics: a character controller, or a collider with a rigidbody on its object.</summary>
		internal bool Body { get { return this is CharacterController || gameObject.rigidbody; } }
		internal virtual bool Sphere(out Vector3 c, out float r) { c = Vector3.zero; r = 0; return false; }
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
		/// <summary>
		/// A rotated or scaled box becomes the axis-aligned world box around its eight corners, so
		/// after a rotation it reaches further than Unity's oriented box collider and can overlap
		/// or be hit where Unity's would not.
		/// </summary>
		internal Bounds BoxAround(Vector3 localCenter, Vector3 localSize)
		{
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = localCenter + Vector3.Scale(localSize * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = transform.TransformPoint(corner);
				min = Vector3.Min(min, w); max = Vector3.Max(max, w);
			}
			Bounds b = new Bounds(); b.center = (min + max) * 0.5f; b.extents = (max - min) * 0.5f;
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;
		public override Bounds bounds { get { return BoxAround(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public override Bounds bounds { get { Vector3 c; float r; Sphere(out c, out r); return new Bounds(c, Vector3.one * 2 * r); } }
		internal override bool Sphere(out Vector3 c, out float r)
		{
			c = transform.TransformPoint(center);
			Vector3 s = Abs(transform.lossyScale);
			r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2;
		/// <summary>
		/// The capsule is tested as the upright box around it, whatever Unity's direction setting
		/// would be; Unity tests a true capsule, so near the rounded ends this stub finds overlaps
		/// and ray hits that Unity would not.
		/// </summary>
		public override Bounds bounds { get { return BoxAround(center, new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius)); } }
	}

	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	/// <summary>Moves by Move(), stopped by the solid (non-trigger) colliders around it, axis by axis.</summary>
	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f, height = 2;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		public override Bounds bounds { get { return BoxAround(center, new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius)); } }

		/// <summary>
		/// Unity's controller is a capsule that slides along walls and slopes and climbs by its
		/// step offset and slope limit. Here the box from bounds moves one axis at a time and stops
		/// just short of the first solid face, with no sliding or stepping. For example, a move of
		/// (1, -0.5, 0) into a wall stops x at the wall, while y still falls.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			CollisionFlags flags = CollisionFlags.None;
			Vector3 start = transform.position;
			// another controller it already stands in (two players spawned on one point) lets it walk out
			List<Collider> inside = Physics.SolidOverlaps(this).Where(c => c is CharacterController).ToList();
			for (int axis = 0; axis < 3; axis++)
			{
				if (motion[axis] == 0) continue;
				Vector3 step = Vector3.zero; step[axis] = motion[axis];
				transform.position += step;
				Collider blocker = Physics.SolidOverlap(this, inside);
				if (blocker == null) continue;
				// back out to the blocker's face
				Bounds mine = bounds, other = blocker.bounds;
				float push = motion[axis] > 0 ? other.min[axis] - mine.max[axis] : other.max[axis] - mine.min[axis];
				if (Math.Abs(push) > Math.Abs(motion[axis])) push = -motion[axis];
				Vector3 back = Vector3.zero; back[axis] = push - Math.Sign(motion[axis]) * 1e-4f;
				transform.position += back;
				if (axis == 1) flags |= motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
				else flags |= CollisionFlags.Sides;
			}
			velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			isGrounded = (flags & CollisionFlags.Below) != 0;
			collisionFlags = flags;
			return flags;
		}
	}

	/// <summary>Falls with gravity in the fixed step and stops against solid colliders; a kinematic one only moves when a script moves it.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;

		/// <summary>
		/// Unity also weighs mass, drag, bounciness, useGravity and rotation; here gravity always
		/// applies while the object is active and not kinematic, each axis stops dead at contact,
		/// and a blocked vertical step scales horizontal speed by 0.9 where Unity would use
		/// friction.
		/// </summary>
		internal void Integrate(float dt)
		{
			if (!gameObject.active || isKinematic) return;
			velocity += Physics.gravity * dt;
			Collider own = GetComponent<Collider>();
			for (int axis = 0; axis < 3; axis++)
			{
				float d = velocity[axis] * dt;
				if (d == 0) continue;
				Vector3 step = Vector3.zero; step[axis] = d;
				transform.position += step;
				if (own != null && !own.isTrigger && Physics.SolidOverlap(own) != null)
				{
					transform.position -= step;
					Vector3 v = velocity; v[axis] = 0;
					if (axis == 1) { v.x *= 0.9f; v.z *= 0.9f; }
					velocity = v;
				}
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~4;
		public const int AllLayers = -1;
		static readonly HashSet<long> ignoredLayers = new HashSet<long>();
		static Dictionary<long, KeyValuePair<Collider, Collider>> touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		public static void IgnoreLayerCollision(int a, int b) { ignoredLayers.Add(a * 64L + b); ignoredLayers.Add(b * 64L + a); }
		public static bool GetIgnoreLayerCollision(int a, int b) { return ignoredLayers.Contains(a * 64L + b); }

		static List<Collider> All()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.Objects)
				if (go.active)
					foreach (Component c in go.components) { Collider col = c as Collider; if (col != null && col.Live) list.Add(col); }
			return list;
		}

		internal static bool Overlaps(Collider a, Collider b)
		{
			Vector3 ca, cb; float ra, rb;
			bool sa = a.Sphere(out ca, out ra), sb = b.Sphere(out cb, out rb);
			if (sa && sb) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
			if (sa) return (b.bounds.ClosestPoint(ca) - ca).sqrMagnitude <= ra * ra;
			if (sb) return (a.bounds.ClosestPoint(cb) - cb).sqrMagnitude <= rb * rb;
			return a.bounds.Intersects(b.bounds);
		}

		internal static IEnumerable<Collider> SolidOverlaps(Collider self)
		{
			foreach (Collider c in All())
				if (c != self && !c.isTrigger && !c.transform.IsChildOf(self.transform) && !self.transform.IsChildOf(c.transform)
					&& !GetIgnoreLayerCollision(self.gameObject.layer, c.gameObject.layer) && Overlaps(self, c))
					yield return c;
		}

		internal static Collider SolidOverlap(Collider self, ICollection<Collider> ignore = null)
		{
			return SolidOverlaps(self).FirstOrDefault(c => ignore == null || !ignore.Contains(c));
		}

		/// <summary>The fixed step's physics: rigidbodies move, then trigger messages for the overlaps that began, stayed or ended.</summary>
		internal static void SendTriggerMessages()
		{
			foreach (GameObject go in Engine.Objects)
				if (go.active) { Rigidbody r = go.GetComponent<Rigidbody>(); if (r) r.Integrate(Time.fixedDeltaTime); }

			List<Collider> all = All();
			SendParticleCollisions(all);
			all.Sort((x, y) => x.bounds.min.x.CompareTo(y.bounds.min.x));
			Bounds[] bounds = all.Select(c => c.bounds).ToArray();
			Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count && bounds[j].min.x <= bounds[i].max.x; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger || !a.Body && !b.Body) continue;
					if (a.gameObject == b.gameObject || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					if (!bounds[i].Intersects(bounds[j]) || !Overlaps(a, b)) continue;
					long key = Key(a, b);
					now[key] = new KeyValuePair<Collider, Collider>(a, b);
				}
			Dictionary<long, KeyValuePair<Collider, Collider>> before = touching;
			touching = now;
			foreach (var kv in before)
				if (!now.ContainsKey(kv.Key)) Send(kv.Value, "OnTriggerExit");
			foreach (var kv in now)
				Send(kv.Value, before.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter");
		}

		/// <summary>Particles of an emitter whose scripts take OnParticleCollision stop at the first collider they enter
		/// (not its own object tree, not a layer it ignores); both objects get the message.</summary>
		static void SendParticleCollisions(List<Collider> all)
		{
			foreach (GameObject go in Engine.Objects)
			{
				ParticleEmitter e = go.active ? go.GetComponent<ParticleEmitter>() : null;
				if (e == null || !go.components.Any(c => c is MonoBehaviour && Engine.FindMethod(c.GetType(), "OnParticleCollision", go) != null)) continue;
				Particle[] ps = e.particles;
				List<Particle> kept = new List<Particle>();
				HashSet<GameObject> hit = new HashSet<GameObject>();
				Transform root = go.transform.root;
				foreach (Particle p in ps)
				{
					Collider struck = all.FirstOrDefault(c => c.Live && !c.transform.IsChildOf(root) && !GetIgnoreLayerCollision(go.layer, c.gameObject.layer)
						&& (c.Sphere(out Vector3 cc, out float r) ? (p.position - cc).sqrMagnitude <= r * r : c.bounds.Contains(p.position)));
					if (struck == null) kept.Add(p); else hit.Add(struck.gameObject);
				}
				if (hit.Count == 0) continue;
				e.particles = kept.ToArray();
				foreach (GameObject other in hit)
				{
					foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, "OnParticleCollision", other, true);
					foreach (Component c in other.components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, "OnParticleCollision", go, true);
				}
			}
		}

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		static void Send(KeyValuePair<Collider, Collider> pair, string message)
		{
			Collider a = pair.Key, b = pair.Value;
			if (message != "OnTriggerExit" && (!a.Live || !b.Live)) return;
			Deliver(a, b, message);
			Deliver(b, a, message);
		}

		static void Deliver(Collider to, Collider other, string message)
		{
			if (to.destroyed || other.destroyed) return;
			foreach (Component c in to.gameObject.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, message, other, true);
		}

		// ------------------------------------------------ queries

		static bool InMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

		internal static bool RayHits(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 center; float radius;
			float t;
			if (c.Sphere(out center, out radius))
			{
				Vector3 m = ray.origin - center;
				float b = Vector3.Dot(m, ray.direction), cc = m.sqrMagnitude - radius * radius;
				// as Unity's, a ray does not see a collider it starts in or on
				if (cc <= 0 || b > 0) return false;
				float disc = b * b - cc;
				if (disc < 0) return false;
				t = -b - (float)Math.Sqrt(disc);
			}
			else
			{
				Bounds bx = c.bounds;
				float tmin = float.MinValue, tmax = float.MaxValue;
				for (int a = 0; a < 3; a++)
				{
					float o = ray.origin[a], d = ray.direction[a], lo = bx.min[a], hi = bx.max[a];
					if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
					if (t1 > tmin) tmin = t1;
					tmax = Math.Min(tmax, t2);
					if (tmin > tmax) return false;
				}
				if (tmin <= 0) return false;
				t = tmin;
			}
			if (t > maxDistance) return false;
			hit.collider = c; hit.distance = t; hit.point = ray.GetPoint(t);
			return true;
		}

		/// <summary>
		/// Unity's RaycastAll returns its hits in no set order; this stub sorts them nearest first.
		/// Code can rely on that order here but not in Unity.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in All())
			{
				RaycastHit h;
				if (InMask(c, layerMask) && RayHits(c, ray, distance, out h)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), distance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hit = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(start, end - start), out hit, (end - start).magnitude, layerMask);
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in All())
			{
				if (!InMask(c, layerMask)) continue;
				Vector3 cc; float r;
				bool hit = c.Sphere(out cc, out r)
					? (cc - position).sqrMagnitude <= (r + radius) * (r + radius)
					: (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius;
				if (hit) found.Add(c);
			}
			return found.ToArray();
		}

		internal static void Reset() { touching.Clear(); ignoredLayers.Clear(); }
	}
}
