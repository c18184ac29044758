// Stand-in for the game engine (UnityEngine): Physics2D (plain circle/box simulation, contact messages, ray and circle casts) and its hit/collision types.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// This stub's contact carries only a normal, unlike Unity's ContactPoint2D, which also gives
	/// the point, separation, both colliders and the relative velocity.
	/// </summary>
	public struct ContactPoint2D
	{
		internal Vector2 m_Normal;

		// Points from the other collider towards this one.
		public Vector2 normal { get { return m_Normal; } }
	}

	/// <summary>
	/// This stub's Collision2D exposes only contacts, transform and gameObject, unlike Unity's,
	/// which also gives collider, otherCollider, rigidbody and relativeVelocity.
	/// </summary>
	public class Collision2D
	{
		internal Collider2D m_Collider;
		internal Rigidbody2D m_Rigidbody;
		internal ContactPoint2D[] m_Contacts = new ContactPoint2D[0];

		// The other side of the contact, as the receiver sees it.
		public ContactPoint2D[] contacts { get { return m_Contacts; } }
		public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider.transform; } }
		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
	}

	public struct RaycastHit2D
	{
		internal Collider2D m_Collider;
		internal Vector2 m_Point;
		internal Vector2 m_Normal;
		/// <summary>
		/// The distance is kept only for sorting hits nearest first and has no public property,
		/// unlike Unity's RaycastHit2D, which exposes distance and fraction.
		/// </summary>
		internal float m_Distance;

		public Collider2D collider { get { return m_Collider; } }
		public Vector2 point { get { return m_Point; } }
		public Vector2 normal { get { return m_Normal; } }

		public Transform transform
		{
			get
			{
				if (m_Collider == null) return null;
				Rigidbody2D rb = m_Collider.attachedRigidbody;
				return rb != null ? rb.transform : m_Collider.transform;
			}
		}

		public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;

		// Relative speeds below this bounce without restitution, as in the engine.
		const float VelocityThreshold = 1f;
		// Colliders closer than this count as touching (two default contact offsets).
		const float ContactMargin = 0.02f;
		const int MaxSubSteps = 32;
		// The engine's defaults: a body below this speed (units/s) for timeToSleep seconds sleeps.
		public static float linearSleepTolerance = 0.01f;
		public static float timeToSleep = 0.5f;

		/// <summary>
		/// Shapes are axis-aligned circles and boxes. A body's rotation turns its transform but
		/// never the box used for contacts and casts, unlike Unity, where box and polygon colliders
		/// rotate with the body.
		/// </summary>
		internal struct Shape
		{
			public bool isCircle;
			public Vector2 center;
			public float radius;
			public Vector2 half;

			public static Shape Circle(Vector2 c, float r) { Shape s = new Shape(); s.isCircle = true; s.center = c; s.radius = r; return s; }
			public static Shape Box(Vector2 c, Vector2 h) { Shape s = new Shape(); s.center = c; s.half = h; return s; }

			public float MinSize { get { return isCircle ? radius : Math.Min(half.x, half.y); } }
		}

		struct Contact
		{
			public Vector2 normal;  // from a to b
			public float penetration;
		}

		sealed class Pair
		{
			public Collider2D a, b;
			public Rigidbody2D ra, rb;
			public bool trigger;
			public Contact contact;
		}

		sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
		{
			public bool Equals((Collider2D, Collider2D) p, (Collider2D, Collider2D) q)
			{
				return (ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2))
					|| (ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1));
			}

			public int GetHashCode((Collider2D, Collider2D) p)
			{
				return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
			}
		}

		static Dictionary<(Collider2D, Collider2D), Pair> s_Touching = new Dictionary<(Collider2D, Collider2D), Pair>(new PairComparer());

		// Forgets the contacts of the last step (for a fresh scene).
		internal static void Reset()
		{
			s_Touching = new Dictionary<(Collider2D, Collider2D), Pair>(new PairComparer());
		}

		static bool IsLive(Collider2D c)
		{
			return c != null && c.enabled && c.gameObject.activeInHierarchy;
		}

		static List<Collider2D> LiveColliders()
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (IsLive(c)) list.Add(c);
			return list;
		}

		static bool IsDynamic(Rigidbody2D rb) { return rb != null && !rb.isKinematic; }

		static Vector2 AxisMask(Rigidbody2D rb)
		{
			RigidbodyConstraints2D c = rb.constraints;
			return new Vector2((c & RigidbodyConstraints2D.FreezePositionX) != 0 ? 0f : 1f,
				(c & RigidbodyConstraints2D.FreezePositionY) != 0 ? 0f : 1f);
		}

		static float InverseMass(Rigidbody2D rb)
		{
			if (!IsDynamic(rb)) return 0f;
			if ((rb.constraints & RigidbodyConstraints2D.FreezePosition) == RigidbodyConstraints2D.FreezePosition) return 0f;
			return rb.mass > 0f ? 1f / rb.mass : 0f;
		}

		// One fixed step: forces and drag, movement in sub-steps short enough not to pass through
		// colliders, overlap resolution, then the Enter/Stay/Exit messages.
		internal static void Step(float dt)
		{
			if (dt <= 0f) return;

			var bodies = new List<Rigidbody2D>();
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
				if (rb != null && rb.gameObject.activeInHierarchy) bodies.Add(rb);

			float maxMove = 0f;
			foreach (Rigidbody2D rb in bodies)
			{
				Vector2 force = rb.TakeForce();
				if (!rb.isKinematic)
				{
					// No gravity is added in this step, unlike Unity, which accelerates every
					// dynamic body by Physics2D.gravity times its gravityScale.
					Vector2 v = rb.velocity;
					if (rb.mass > 0f) v += force / rb.mass * dt;
					v *= 1f / (1f + rb.drag * dt);
					// A body slower than the sleep tolerance for timeToSleep goes to sleep: its velocity becomes zero.
					rb.slowTime = v.magnitude < linearSleepTolerance ? rb.slowTime + dt : 0f;
					// Only linear speed counts here, and each body stops on its own. In Unity's
					// Box2D, angular speed must also fall below angularSleepTolerance, and a whole
					// island of touching bodies sleeps together.
					if (rb.slowTime >= timeToSleep) v = Vector2.zero;
					rb.velocity = Vector2.Scale(v, AxisMask(rb));
					float w = rb.angularVelocity * (1f / (1f + rb.angularDrag * dt));
					if ((rb.constraints & RigidbodyConstraints2D.FreezeRotation) != 0) w = 0f;
					rb.angularVelocity = w;
				}
				maxMove = Math.Max(maxMove, rb.velocity.magnitude * dt);
			}

			List<Collider2D> colliders = LiveColliders();
			float minSize = float.MaxValue;
			foreach (Collider2D c in colliders)
				if (c.attachedRigidbody != null) minSize = Math.Min(minSize, c.GetShape().MinSize);
			float stepLength = Math.Max(minSize == float.MaxValue ? 0.1f : minSize * 0.5f, 0.02f);
			int subSteps = Math.Min(MaxSubSteps, Math.Max(1, (int)Math.Ceiling(maxMove / stepLength)));
			float h = dt / subSteps;

			var touching = new Dictionary<(Collider2D, Collider2D), Pair>(new PairComparer());
			for (int s = 0; s < subSteps; s++)
			{
				foreach (Rigidbody2D rb in bodies)
				{
					if (rb == null) continue;
					Vector2 v = rb.velocity;
					if (v.x != 0f || v.y != 0f)
					{
						Vector3 p = rb.transform.position;
						rb.transform.position = new Vector3(p.x + v.x * h, p.y + v.y * h, p.z);
					}
					if (rb.angularVelocity != 0f)
						rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity * h, Vector3.forward) * rb.transform.rotation;
				}
				Collide(colliders, touching);
			}
			SendMessages(touching);
		}

		static void Collide(List<Collider2D> colliders, Dictionary<(Collider2D, Collider2D), Pair> touching)
		{
			int n = colliders.Count;
			var rbs = new Rigidbody2D[n];
			for (int i = 0; i < n; i++) rbs[i] = colliders[i] != null ? colliders[i].attachedRigidbody : null;

			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D ra = rbs[i], rb = rbs[j];
					if (ra == null && rb == null) continue;
					if (ra != null && ReferenceEquals(ra, rb)) continue;
					// Layers are never checked in this pairing, so any two live colliders can
					// touch, unlike Unity, which skips pairs whose layers the layer collision
					// matrix sets to ignore each other.
					if (!IsLive(a) || !IsLive(b)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !IsDynamic(ra) && !IsDynamic(rb)) continue;

					Contact contact;
					if (!Overlap(a.GetShape(), b.GetShape(), out contact)) continue;
					if (contact.penetration < -ContactMargin) continue;

					var key = (a, b);
					Pair pair;
					if (!touching.TryGetValue(key, out pair))
					{
						pair = new Pair { a = a, b = b, ra = ra, rb = rb, trigger = trigger, contact = contact };
						touching[key] = pair;
					}
					if (!trigger) Resolve(ra, rb, Math.Max(a.Bounciness, b.Bounciness), contact);
				}
			}
		}

		/// <summary>
		/// Only a normal impulse and a positional push are applied, with no friction, unlike Unity,
		/// where touching colliders resist sliding by the friction of their physics materials (0.4
		/// by default).
		/// </summary>
		static void Resolve(Rigidbody2D ra, Rigidbody2D rb, float bounciness, Contact c)
		{
			float ia = InverseMass(ra), ib = InverseMass(rb);
			float sum = ia + ib;
			if (sum <= 0f) return;
			Vector2 n = c.normal;
			Vector2 ma = ra != null ? AxisMask(ra) : Vector2.zero;
			Vector2 mb = rb != null ? AxisMask(rb) : Vector2.zero;

			if (c.penetration > 0f)
			{
				float push = c.penetration / sum;
				if (ia > 0f) Move(ra, Vector2.Scale(-n * push * ia, ma));
				if (ib > 0f) Move(rb, Vector2.Scale(n * push * ib, mb));
			}

			Vector2 va = ra != null ? ra.velocity : Vector2.zero;
			Vector2 vb = rb != null ? rb.velocity : Vector2.zero;
			float vn = Vector2.Dot(vb - va, n);
			if (vn >= 0f) return;
			float e = -vn < VelocityThreshold ? 0f : bounciness;
			float j = -(1f + e) * vn / sum;
			if (ia > 0f) ra.velocity = va - Vector2.Scale(n * (j * ia), ma);
			if (ib > 0f) rb.velocity = vb + Vector2.Scale(n * (j * ib), mb);
		}

		static void Move(Rigidbody2D rb, Vector2 d)
		{
			Vector3 p = rb.transform.position;
			rb.transform.position = new Vector3(p.x + d.x, p.y + d.y, p.z);
		}

		// Contact from a to b; penetration is negative when they are apart.
		static bool Overlap(Shape a, Shape b, out Contact c)
		{
			c = new Contact();
			if (a.isCircle && b.isCircle)
			{
				Vector2 d = b.center - a.center;
				float dist = d.magnitude;
				c.normal = dist > 1E-06f ? d / dist : Vector2.up;
				c.penetration = a.radius + b.radius - dist;
				return c.penetration >= -ContactMargin;
			}
			if (a.isCircle && !b.isCircle)
			{
				bool hit = CircleBox(a, b, out c);
				return hit;
			}
			if (!a.isCircle && b.isCircle)
			{
				bool hit = CircleBox(b, a, out c);
				c.normal = -c.normal;
				return hit;
			}
			Vector2 delta = b.center - a.center;
			float px = a.half.x + b.half.x - Math.Abs(delta.x);
			float py = a.half.y + b.half.y - Math.Abs(delta.y);
			if (px < -ContactMargin || py < -ContactMargin) return false;
			if (px < py)
			{
				c.normal = new Vector2(delta.x >= 0f ? 1f : -1f, 0f);
				c.penetration = px;
			}
			else
			{
				c.normal = new Vector2(0f, delta.y >= 0f ? 1f : -1f);
				c.penetration = py;
			}
			return true;
		}

		// Contact from the circle to the box.
		static bool CircleBox(Shape circle, Shape box, out Contact c)
		{
			c = new Contact();
			Vector2 lo = box.center - box.half, hi = box.center + box.half;
			Vector2 p = circle.center;
			bool inside = p.x > lo.x && p.x < hi.x && p.y > lo.y && p.y < hi.y;
			if (!inside)
			{
				Vector2 q = new Vector2(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y));
				Vector2 d = q - p;
				float dist = d.magnitude;
				c.penetration = circle.radius - dist;
				if (c.penetration < -ContactMargin) return false;
				c.normal = dist > 1E-06f ? d / dist : (box.center - p).normalized;
				return true;
			}
			// Centre inside the box: leave through the nearest face.
			float l = p.x - lo.x, r = hi.x - p.x, bt = p.y - lo.y, t = hi.y - p.y;
			float m = Math.Min(Math.Min(l, r), Math.Min(bt, t));
			if (m == l) c.normal = new Vector2(1f, 0f);
			else if (m == r) c.normal = new Vector2(-1f, 0f);
			else if (m == bt) c.normal = new Vector2(0f, 1f);
			else c.normal = new Vector2(0f, -1f);
			c.penetration = circle.radius + m;
			return true;
		}

		static void SendMessages(Dictionary<(Collider2D, Collider2D), Pair> touching)
		{
			Dictionary<(Collider2D, Collider2D), Pair> previous = s_Touching;
			s_Touching = touching;

			foreach (Pair p in touching.Values)
			{
				Pair old;
				bool had = previous.TryGetValue((p.a, p.b), out old) && old.trigger == p.trigger;
				if (old != null && !had) Send(old, "Exit");
				Send(p, had ? "Stay" : "Enter");
			}
			foreach (Pair old in previous.Values)
				if (!touching.ContainsKey((old.a, old.b))) Send(old, "Exit");
		}

		static void Send(Pair p, string phase)
		{
			if (p.trigger)
			{
				string method = "OnTrigger" + phase + "2D";
				SendTo(p.a, p.ra, method, p.b);
				SendTo(p.b, p.rb, method, p.a);
			}
			else
			{
				string method = "OnCollision" + phase + "2D";
				bool exit = phase == "Exit";
				SendTo(p.a, p.ra, method, MakeCollision(p.b, p.rb, -p.contact.normal, exit));
				SendTo(p.b, p.rb, method, MakeCollision(p.a, p.ra, p.contact.normal, exit));
			}
		}

		static Collision2D MakeCollision(Collider2D other, Rigidbody2D otherBody, Vector2 normal, bool exit)
		{
			var c = new Collision2D { m_Collider = other, m_Rigidbody = otherBody };
			if (!exit)
				c.m_Contacts = new[] { new ContactPoint2D { m_Normal = normal } };
			return c;
		}

		// The message goes to the collider's object and, when the body is on another object, to the body's.
		static void SendTo(Collider2D self, Rigidbody2D body, string method, object arg)
		{
			if (self == null) return;
			GameObject go = self.gameObject;
			SendOne(go, method, arg);
			if (body != null && !ReferenceEquals(body.gameObject, go))
				SendOne(body.gameObject, method, arg);
		}

		static void SendOne(GameObject go, string method, object arg)
		{
			if (go == null) return;
			try
			{
				go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// ---- queries ----

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			return Raycast(origin, direction, distance, DefaultRaycastLayers);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = Cast(origin, 0f, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance)
		{
			return CircleCast(origin, radius, direction, distance, DefaultRaycastLayers);
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = Cast(origin, radius, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
		{
			return CircleCastAll(origin, radius, direction, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, radius, direction, distance, layerMask).ToArray();
		}

		// Every collider the circle (radius 0: the ray) meets, nearest first. A collider that already
		// holds the start is hit at distance 0; triggers are hit too, as the engine does by default.
		static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			bool moving = dir.sqrMagnitude > 0f;
			foreach (Collider2D c in LiveColliders())
			{
				int layer = c.gameObject.layer;
				if (layer >= 0 && layer < 32 && (layerMask & (1 << layer)) == 0) continue;
				Shape s = c.GetShape();
				float t;
				Vector2 point, normal;
				if (!CastShape(s, origin, radius, dir, moving, out t, out point, out normal)) continue;
				if (t > distance) continue;
				hits.Add(new RaycastHit2D
				{
					m_Collider = c,
					m_Point = point,
					m_Normal = normal,
					m_Distance = t,
				});
			}
			hits.Sort((p, q) => p.m_Distance.CompareTo(q.m_Distance));
			return hits;
		}

		static bool CastShape(Shape s, Vector2 o, float r, Vector2 d, bool moving, out float t, out Vector2 point, out Vector2 normal)
		{
			t = 0f;
			point = o;
			normal = moving ? -d : Vector2.zero;
			if (s.isCircle)
			{
				float R = s.radius + r;
				Vector2 m = o - s.center;
				float cc = m.sqrMagnitude - R * R;
				if (cc <= 0f) return true;
				if (!moving) return false;
				float b = Vector2.Dot(m, d);
				if (b > 0f) return false;
				float disc = b * b - cc;
				if (disc < 0f) return false;
				t = -b - (float)Math.Sqrt(disc);
				Vector2 centre = o + d * t;
				normal = (centre - s.center).normalized;
				point = s.center + normal * s.radius;
				return true;
			}

			Vector2 lo = s.center - s.half, hi = s.center + s.half;
			Vector2 q0 = new Vector2(Mathf.Clamp(o.x, lo.x, hi.x), Mathf.Clamp(o.y, lo.y, hi.y));
			if ((q0 - o).sqrMagnitude <= r * r) return true;
			if (!moving) return false;

			float best = float.PositiveInfinity, tt;
			if (RayBox(o, d, s.center, s.half + new Vector2(r, 0f), out tt)) best = Math.Min(best, tt);
			if (RayBox(o, d, s.center, s.half + new Vector2(0f, r), out tt)) best = Math.Min(best, tt);
			if (r > 0f)
			{
				foreach (Vector2 corner in new[] { lo, hi, new Vector2(lo.x, hi.y), new Vector2(hi.x, lo.y) })
					if (RayCircle(o, d, corner, r, out tt)) best = Math.Min(best, tt);
			}
			if (float.IsPositiveInfinity(best)) return false;
			t = best;
			Vector2 c = o + d * t;
			Vector2 q = new Vector2(Mathf.Clamp(c.x, lo.x, hi.x), Mathf.Clamp(c.y, lo.y, hi.y));
			point = q;
			Vector2 away = c - q;
			if (r > 0f && away.sqrMagnitude > 1E-10f)
				normal = away.normalized;
			else
			{
				float l = Math.Abs(q.x - lo.x), rr = Math.Abs(hi.x - q.x), bt = Math.Abs(q.y - lo.y), tp = Math.Abs(hi.y - q.y);
				// On a corner the face the ray crosses head-on wins.
				float m = Math.Min(Math.Min(l, rr), Math.Min(bt, tp));
				if (m == l && d.x > 0f) normal = Vector2.left;
				else if (m == rr && d.x < 0f) normal = Vector2.right;
				else if (m == bt && d.y > 0f) normal = Vector2.down;
				else if (m == tp && d.y < 0f) normal = Vector2.up;
				else if (m == l) normal = Vector2.left;
				else if (m == rr) normal = Vector2.right;
				else if (m == bt) normal = Vector2.down;
				else normal = Vector2.up;
			}
			return true;
		}

		static bool RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 half, out float t)
		{
			t = 0f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int axis = 0; axis < 2; axis++)
			{
				float oo = axis == 0 ? o.x : o.y, dd = axis == 0 ? d.x : d.y;
				float lo = (axis == 0 ? c.x : c.y) - (axis == 0 ? half.x : half.y);
				float hi = (axis == 0 ? c.x : c.y) + (axis == 0 ? half.x : half.y);
				if (Math.Abs(dd) < 1E-12f)
				{
					if (oo < lo || oo > hi) return false;
					continue;
				}
				float t1 = (lo - oo) / dd, t2 = (hi - oo) / dd;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmax < 0f) return false;
			t = Math.Max(tmin, 0f);
			return true;
		}

		static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
		{
			t = 0f;
			Vector2 m = o - c;
			float b = Vector2.Dot(m, d);
			float cc = m.sqrMagnitude - r * r;
			if (cc > 0f && b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
			return true;
		}
	}
}
