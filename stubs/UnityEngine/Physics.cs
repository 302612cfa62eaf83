// Stand-in of the Unity engine: colliders, Rigidbody, Physics queries and the contact step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}
	public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }

	public class PhysicMaterial : Object { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		/// <summary>
		/// Stored but never read: contacts here apply no friction or bounce, where Unity's physic
		/// materials set both.
		/// </summary>
		public PhysicMaterial material { get; set; }
		public Bounds bounds { get { return Shape().Bounds(); } }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; }
				return null;
			}
		}

		internal override void EngineAwake() { Physics.colliders.Add(this); }
		internal bool Active { get { return enabled && Physics.Live(this); } }
		internal virtual Shape Shape() { var p = transform.position; return new Shape { a = p, b = p }; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Shape Shape()
		{
			var s = Shape0.Abs(transform.lossyScale);
			var c = transform.TransformPoint(center);
			return new Shape { a = c, b = c, r = radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)) };
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Shape Shape()
		{
			var q = transform.rotation;
			return new Shape {
				box = true, a = transform.TransformPoint(center), x = q * Vector3.right, y = q * Vector3.up, z = q * Vector3.forward,
				h = Shape0.Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f };
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override Shape Shape()
		{
			var s = Shape0.Abs(transform.lossyScale);
			float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
			float across = direction == 0 ? Mathf.Max(s.y, s.z) : direction == 2 ? Mathf.Max(s.x, s.y) : Mathf.Max(s.x, s.z);
			float r = radius * across, half = Mathf.Max(0f, height * along * 0.5f - r);
			var axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			Vector3 c = transform.TransformPoint(center), w = transform.rotation * axis * half;
			return new Shape { a = c - w, b = c + w, r = r };
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		/// <summary>
		/// Stored but never read: contacts are tested only at the positions after each step, so a
		/// fast body can pass through a thin collider, which Unity's continuous modes guard
		/// against.
		/// </summary>
		public CollisionDetectionMode collisionDetectionMode { get; set; }

		/// <summary>
		/// Velocity changes at once here; Unity applies added forces in the next physics step, so
		/// its velocity reads unchanged until then.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mode); }
		/// <summary>
		/// Moves the transform at once, with no sweep or contact; Unity moves the body during the
		/// next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }

		Vector3 Change(Vector3 v, ForceMode mode)
		{
			switch (mode) {
				case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}

		internal override void EngineAwake() { Physics.bodies.Add(this); }

		// Zeroes the axes frozen by the constraints (shift 0: position, 3: rotation).
		internal Vector3 Mask(Vector3 v, int shift = 0)
		{
			int c = (int)constraints >> shift;
			if ((c & 2) != 0) v.x = 0f;
			if ((c & 4) != 0) v.y = 0f;
			if ((c & 8) != 0) v.z = 0f;
			return v;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic) return;
			var v = velocity;
			if (useGravity) v += Physics.gravity * dt;
			var cf = GetComponent<ConstantForce>();
			if (cf != null && cf.enabled) v += cf.force * (dt / mass);
			velocity = v = Mask(v * Mathf.Clamp01(1f - drag * dt));
			var w = Mask(angularVelocity * Mathf.Clamp01(1f - angularDrag * dt), 3);
			angularVelocity = w;
			if (v != Vector3.zero) transform.position += v * dt;
			if (w != Vector3.zero) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
		}
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force { get; set; }
	}

	public class Joint : Component
	{
		/// <summary>
		/// Stored only: no constraint ties the two bodies together, unlike Unity, where the joint
		/// holds them.
		/// </summary>
		public Rigidbody connectedBody { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Collider collider { get; internal set; }
		public GameObject gameObject { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	// A collider's world shape: a segment a-b swept by radius r (sphere, capsule) or an oriented box
	// (centre a, unit axes x/y/z, half extents h).
	internal struct Shape
	{
		public bool box;
		public Vector3 a, b, x, y, z, h;
		public float r;

		public Vector3 Axis(int i) { return i == 0 ? x : i == 1 ? y : z; }
		public float Radius(Vector3 dir) { return Mathf.Abs(Vector3.Dot(x, dir)) * h.x + Mathf.Abs(Vector3.Dot(y, dir)) * h.y + Mathf.Abs(Vector3.Dot(z, dir)) * h.z; }

		public Vector3 Closest(Vector3 p)
		{
			if (box) {
				Vector3 d = p - a;
				return a + x * Mathf.Clamp(Vector3.Dot(d, x), -h.x, h.x) + y * Mathf.Clamp(Vector3.Dot(d, y), -h.y, h.y) + z * Mathf.Clamp(Vector3.Dot(d, z), -h.z, h.z);
			}
			Vector3 ab = b - a;
			float l = Vector3.Dot(ab, ab);
			return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}

		public Bounds Bounds()
		{
			if (box) return new Bounds(a, (Shape0.Abs(x) * h.x + Shape0.Abs(y) * h.y + Shape0.Abs(z) * h.z) * 2f);
			return new Bounds((a + b) * 0.5f, Shape0.Abs(b - a) + Vector3.one * (2f * r));
		}
	}

	internal static class Shape0
	{
		public static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
		public static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static readonly int[] ignoredLayers = new int[32];
		static Dictionary<Pair, Touch> touching = new Dictionary<Pair, Touch>();

		struct Pair : IEquatable<Pair>
		{
			readonly Collider p, q;
			public Pair(Collider a, Collider b) { bool o = a.GetInstanceID() < b.GetInstanceID(); p = o ? a : b; q = o ? b : a; }
			public bool Equals(Pair o) { return ReferenceEquals(p, o.p) && ReferenceEquals(q, o.q); }
			public override int GetHashCode() { return p.GetInstanceID() * 31 + q.GetInstanceID(); }
		}

		class Touch { public Collider a, b; public bool trigger; public Vector3 n, p, v; }

		static Physics()
		{
			EngineLoop.PhysicsStep += Step;
			EngineLoop.ResetAll += () => {
				colliders.Clear(); bodies.Clear(); touching.Clear();
				Array.Clear(ignoredLayers, 0, 32);
				gravity = new Vector3(0f, -9.81f, 0f);
			};
		}

		// On an active scene object (prefabs built as assets take no part).
		internal static bool Live(Component c) { return c != null && !c.go.isAsset && c.go.activeInHierarchy; }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
			else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
		}

		// Queries: a ray is a sphere cast of radius 0. Colliders the cast starts inside are not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, distance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(ray.origin, 0f, ray.direction, out hitInfo, distance, layerMask);
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			// Hits come back sorted nearest first, while Unity's RaycastAll promises no order.
			return Cast(origin, 0f, direction, distance, layerMask).ToArray();
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = Cast(origin, radius, direction, distance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, radius, direction, distance, layerMask).ToArray();
		}
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, radius, ray.direction, distance, layerMask).ToArray();
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var q = new Shape { a = position, b = position, r = radius };
			var found = new List<Collider>();
			Vector3 n, p;
			float depth;
			foreach (var c in Query(layerMask)) if (Contact(q, c.Shape(), out n, out depth, out p)) found.Add(c);
			return found.ToArray();
		}

		static List<Collider> Query(int layerMask)
		{
			colliders.RemoveAll(c => c == null);
			return colliders.FindAll(c => c.Active && (layerMask & 1 << c.gameObject.layer) != 0);
		}

		// Hits nearest first.
		static List<RaycastHit> Cast(Vector3 o, float radius, Vector3 dir, float max, int layerMask)
		{
			var hits = new List<RaycastHit>();
			dir = dir.normalized;
			if (dir == Vector3.zero) return hits;
			foreach (var c in Query(layerMask)) {
				float t;
				Vector3 n;
				if (RayShape(o, dir, c.Shape(), radius, out t, out n) && t <= max)
					hits.Add(new RaycastHit { collider = c, distance = t, normal = n, point = o + dir * t - n * radius });
			}
			hits.Sort((p, q) => p.distance.CompareTo(q.distance));
			return hits;
		}

		// The shape grown by R is a capsule or a rounded box: the box grown along each axis in turn
		// plus a capsule on each edge. Being convex, the ray crosses it over [first entry, last exit].
		static bool RayShape(Vector3 o, Vector3 d, Shape s, float R, out float t, out Vector3 n)
		{
			float t0 = float.PositiveInfinity, t1 = float.NegativeInfinity;
			n = Vector3.zero;
			if (!s.box) RayCapsule(o, d, s.a, s.b, s.r + R, ref t0, ref t1);
			else {
				for (int i = 0; i < (R > 0f ? 3 : 1); i++) {
					var h = s.h + Shape0.Abs(i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward) * R;
					RayBox(o, d, s, h, ref t0, ref t1, ref n);
				}
				for (int i = 0; R > 0f && i < 3; i++) {
					Vector3 u = s.Axis(i) * Shape0.Get(s.h, i), v = s.Axis((i + 1) % 3) * Shape0.Get(s.h, (i + 1) % 3), w = s.Axis((i + 2) % 3) * Shape0.Get(s.h, (i + 2) % 3);
					for (int k = 0; k < 4; k++) {
						var c = s.a + ((k & 1) == 0 ? v : -v) + ((k & 2) == 0 ? w : -w);
						RayCapsule(o, d, c - u, c + u, R, ref t0, ref t1);
					}
				}
			}
			t = t0;
			if (t1 < t0 || t0 < 0f) return false;
			var p = o + d * t;
			if (!s.box || R > 0f) n = (p - s.Closest(p)).normalized;
			return true;
		}

		static void RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, ref float t0, ref float t1)
		{
			Vector3 w = o - c;
			float b = Vector3.Dot(w, d), disc = r * r - (w - d * b).sqrMagnitude;
			if (disc < 0f) return;
			float sq = Mathf.Sqrt(disc);
			t0 = Mathf.Min(t0, -b - sq);
			t1 = Mathf.Max(t1, -b + sq);
		}

		static void RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, ref float t0, ref float t1)
		{
			RaySphere(o, d, a, r, ref t0, ref t1);
			Vector3 u = b - a;
			float len = u.magnitude;
			if (len < 1e-6f) return;
			RaySphere(o, d, b, r, ref t0, ref t1);
			u /= len;
			Vector3 w = o - a, wp = w - u * Vector3.Dot(w, u), dp = d - u * Vector3.Dot(d, u);
			float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(wp, dp), qc = Vector3.Dot(wp, wp) - r * r, lo, hi;
			if (qa < 1e-12f) {
				if (qc > 0f) return;
				lo = float.NegativeInfinity; hi = float.PositiveInfinity;
			} else {
				float disc = qb * qb - qa * qc;
				if (disc < 0f) return;
				float sq = Mathf.Sqrt(disc);
				lo = (-qb - sq) / qa; hi = (-qb + sq) / qa;
			}
			float s0 = Vector3.Dot(w, u), ds = Vector3.Dot(d, u);
			if (Mathf.Abs(ds) < 1e-12f) { if (s0 < 0f || s0 > len) return; }
			else {
				float e0 = -s0 / ds, e1 = (len - s0) / ds;
				lo = Mathf.Max(lo, Mathf.Min(e0, e1)); hi = Mathf.Min(hi, Mathf.Max(e0, e1));
			}
			if (lo > hi) return;
			t0 = Mathf.Min(t0, lo);
			t1 = Mathf.Max(t1, hi);
		}

		static void RayBox(Vector3 o, Vector3 d, Shape s, Vector3 h, ref float t0, ref float t1, ref Vector3 n)
		{
			Vector3 w = o - s.a, ln = Vector3.zero;
			float lo = float.NegativeInfinity, hi = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				Vector3 ax = s.Axis(i);
				float e = Shape0.Get(h, i), p = Vector3.Dot(w, ax), q = Vector3.Dot(d, ax);
				if (Mathf.Abs(q) < 1e-12f) { if (Mathf.Abs(p) > e) return; continue; }
				float a = (-e - p) / q, b = (e - p) / q;
				if (Mathf.Min(a, b) > lo) { lo = Mathf.Min(a, b); ln = q > 0f ? -ax : ax; }
				hi = Mathf.Min(hi, Mathf.Max(a, b));
			}
			if (lo > hi) return;
			if (lo < t0) { t0 = lo; n = ln; }
			t1 = Mathf.Max(t1, hi);
		}

		// Contact of A against B: n points from B to A, point lies on B's surface. Shapes closer than
		// slop count as touching.
		static bool Contact(Shape A, Shape B, out Vector3 n, out float depth, out Vector3 point, float slop = 0f)
		{
			if (A.box && B.box) return BoxBox(A, B, out n, out depth, out point, slop);
			if (A.box) {
				bool hit = Contact(B, A, out n, out depth, out point, slop);
				point -= n * depth;
				n = -n;
				return hit;
			}
			// The gap between the segment and B is convex along the segment: ternary search.
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 40 && A.a != A.b; i++) {
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				if (Gap(A, B, m1) < Gap(A, B, m2)) hi = m2; else lo = m1;
			}
			Vector3 pa = Vector3.Lerp(A.a, A.b, (lo + hi) * 0.5f), pb = B.Closest(pa), d = pa - pb;
			float dist = d.magnitude;
			n = Vector3.up;
			if (dist > 1e-6f) { n = d / dist; depth = A.r + B.r - dist; }
			else if (B.box) {
				// Inside the box: out through the nearest face.
				float best = float.PositiveInfinity;
				for (int i = 0; i < 3; i++) {
					float p = Vector3.Dot(pa - B.a, B.Axis(i)), gap = Shape0.Get(B.h, i) - Mathf.Abs(p);
					if (gap < best) { best = gap; n = p < 0f ? -B.Axis(i) : B.Axis(i); }
				}
				depth = best + A.r;
				pb = pa + n * best;
			}
			else depth = A.r + B.r;
			point = pb + n * B.r;
			return depth > -slop;
		}

		static float Gap(Shape A, Shape B, float t)
		{
			var p = Vector3.Lerp(A.a, A.b, t);
			return (p - B.Closest(p)).sqrMagnitude;
		}

		static bool BoxBox(Shape A, Shape B, out Vector3 n, out float depth, out Vector3 point, float slop)
		{
			n = Vector3.up;
			depth = float.PositiveInfinity;
			point = B.Closest(A.a);
			Vector3 d = A.a - B.a;
			for (int i = 0; i < 15; i++) {
				var L = i < 3 ? A.Axis(i) : i < 6 ? B.Axis(i - 3) : Vector3.Cross(A.Axis((i - 6) / 3), B.Axis((i - 6) % 3));
				if (L.sqrMagnitude < 1e-6f) continue;
				L = L.normalized;
				float dl = Vector3.Dot(d, L), o = A.Radius(L) + B.Radius(L) - Mathf.Abs(dl);
				if (o <= -slop) return false;
				if (o < depth) { depth = o; n = dl < 0f ? -L : L; }
			}
			return true;
		}

		static bool Overlaps(Bounds a, Bounds b)
		{
			Vector3 d = Shape0.Abs(a.center - b.center), e = a.extents + b.extents + Vector3.one * 0.01f;
			return d.x <= e.x && d.y <= e.y && d.z <= e.z;
		}

		static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }
		static bool Movable(Rigidbody rb) { return Dynamic(rb) && (rb.constraints & RigidbodyConstraints.FreezePosition) != RigidbodyConstraints.FreezePosition; }

		// One fixed step: integrate the bodies, then find the touching pairs (at least one of them
		// with a rigidbody), push dynamic bodies apart and send the enter/stay/exit messages.
		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			bodies.RemoveAll(b => b == null);
			var moving = bodies.FindAll(Live);
			foreach (var b in moving) b.Integrate(dt);
			if (moving.Count == 0 && touching.Count == 0) return;
			var live = Query(AllLayers);
			int count = live.Count;
			var shapes = new Shape[count];
			var owners = new Rigidbody[count];
			var boxes = new Bounds[count];
			for (int i = 0; i < count; i++) {
				shapes[i] = live[i].Shape();
				boxes[i] = shapes[i].Bounds();
				var rb = live[i].attachedRigidbody;
				owners[i] = Live(rb) ? rb : null;
			}
			var now = new Dictionary<Pair, Touch>();
			for (int i = 0; i < count; i++) {
				if ((object)owners[i] == null) continue;
				for (int j = 0; j < count; j++) {
					Rigidbody ra = owners[i], rb = owners[j];
					if (j == i || ReferenceEquals(ra, rb) || (object)rb != null && j < i || !Overlaps(boxes[i], boxes[j])) continue;
					Collider A = live[i], B = live[j];
					var key = new Pair(A, B);
					bool trigger = A.isTrigger || B.isTrigger;
					if ((ignoredLayers[A.gameObject.layer] >> B.gameObject.layer & 1) != 0) continue;
					if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
					Vector3 n, p;
					float depth;
					if (!Contact(shapes[i], shapes[j], out n, out depth, out p, 0.01f)) continue;
					var v = (Dynamic(ra) ? ra.velocity : Vector3.zero) - (Dynamic(rb) ? rb.velocity : Vector3.zero);
					now[key] = new Touch { a = A, b = B, trigger = trigger, n = n, p = p, v = v };
					if (!trigger) Resolve(ra, rb, n, depth, v);
				}
			}
			var before = touching;
			touching = now;
			foreach (var kv in now) Notify(kv.Value, before.ContainsKey(kv.Key) ? "Stay" : "Enter");
			foreach (var kv in before) if (!now.ContainsKey(kv.Key)) Notify(kv.Value, "Exit");
		}

		// Moves the dynamic side(s) out along the normal (by mass when both move) and removes the
		// approaching part of the relative velocity.
		static void Resolve(Rigidbody ra, Rigidbody rb, Vector3 n, float depth, Vector3 v)
		{
			bool ma = Movable(ra), mb = Movable(rb);
			float wa = !ma ? 0f : !mb ? 1f : rb.mass / (ra.mass + rb.mass), wb = !mb ? 0f : 1f - wa, vn = Vector3.Dot(v, n);
			depth = Mathf.Max(depth, 0f);
			if (ma) {
				ra.transform.position += ra.Mask(n * (depth * wa));
				if (vn < 0f) ra.velocity = ra.Mask(ra.velocity - n * (vn * wa));
			}
			if (mb) {
				rb.transform.position -= rb.Mask(n * (depth * wb));
				if (vn < 0f) rb.velocity = rb.Mask(rb.velocity + n * (vn * wb));
			}
		}

		static void Notify(Touch t, string phase)
		{
			if (t.a == null || t.b == null) return;
			if (t.trigger) {
				Send(t.a, "OnTrigger" + phase, t.b);
				Send(t.b, "OnTrigger" + phase, t.a);
				return;
			}
			bool exit = phase == "Exit";
			Send(t.a, "OnCollision" + phase, Collide(t.a, t.b, t.n, t.p, t.v, exit));
			Send(t.b, "OnCollision" + phase, Collide(t.b, t.a, -t.n, t.p, -t.v, exit));
		}

		static Collision Collide(Collider self, Collider other, Vector3 n, Vector3 p, Vector3 v, bool exit)
		{
			var rb = other.attachedRigidbody;
			return new Collision {
				collider = other, rigidbody = rb, gameObject = rb != null ? rb.gameObject : other.gameObject, relativeVelocity = v,
				contacts = exit ? new ContactPoint[0] : new[] { new ContactPoint { point = p, normal = n, thisCollider = self, otherCollider = other } } };
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		static void Send(Collider c, string message, object arg)
		{
			var go = c.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			var rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
