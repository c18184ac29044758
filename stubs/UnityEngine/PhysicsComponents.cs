// Stand-in for the game engine (UnityEngine): 2D/3D physics components (bodies, colliders, materials) used by Physics2D.Step.
using System;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints2D
	{
		None = 0,
		FreezePositionX = 1,
		FreezePositionY = 2,
		FreezePosition = 3,
		FreezeRotation = 4,
		FreezeAll = 7,
	}

	public enum ForceMode2D
	{
		Force = 0,
		Impulse = 1,
	}

	public class PhysicsMaterial2D : Object
	{
		public PhysicsMaterial2D() { friction = 0.4f; }

		public float bounciness { get; set; }
		public float friction { get; set; }
	}

	// No gravity: the game is seen from above. Integrated by Physics2D.Step.
	public class Rigidbody2D : Component
	{
		Vector2 m_Force;
		internal float slowTime;   // seconds spent below Physics2D.linearSleepTolerance

		public Rigidbody2D()
		{
			mass = 1f;
			angularDrag = 0.05f;
		}

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float mass { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; }
		public RigidbodyConstraints2D constraints { get; set; }
		public bool isKinematic { get; set; }

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (mode == ForceMode2D.Impulse)
			{
				if (mass > 0f) velocity += force / mass;
			}
			else
				m_Force += force;
		}

		internal Vector2 TakeForce()
		{
			Vector2 f = m_Force;
			m_Force = Vector2.zero;
			return f;
		}
	}

	public abstract class Collider2D : Behaviour
	{
		PhysicsMaterial2D m_Material;

		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		// A collider given no material gets its own default one, so callers can tune it.
		public PhysicsMaterial2D sharedMaterial
		{
			get
			{
				// Unity's sharedMaterial reads null when none was assigned; here the first read
				// creates and keeps a fresh material, which Bounciness then also sees.
				if ((object)m_Material == null) m_Material = new PhysicsMaterial2D();
				return m_Material;
			}
			set { m_Material = value; }
		}

		internal float Bounciness { get { return (object)m_Material == null ? 0f : m_Material.bounciness; } }

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal Vector2 WorldScale()
		{
			Vector3 s = transform.localScale;
			for (Transform p = transform.parent; p != null; p = p.parent)
				s = Vector3.Scale(s, p.localScale);
			return new Vector2(Math.Abs(s.x), Math.Abs(s.y));
		}

		internal Vector2 WorldCenter(Vector2 scale)
		{
			Vector2 o = offset;
			return (Vector2)transform.position + new Vector2(o.x * scale.x, o.y * scale.y);
		}

		internal abstract Physics2D.Shape GetShape();
	}

	public class CircleCollider2D : Collider2D
	{
		public CircleCollider2D() { radius = 0.5f; }

		public float radius { get; set; }

		internal override Physics2D.Shape GetShape()
		{
			Vector2 s = WorldScale();
			return Physics2D.Shape.Circle(WorldCenter(s), radius * Math.Max(s.x, s.y));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public BoxCollider2D() { size = Vector2.one; }

		public Vector2 size { get; set; }

		internal override Physics2D.Shape GetShape()
		{
			Vector2 s = WorldScale();
			return Physics2D.Shape.Box(WorldCenter(s), new Vector2(size.x * s.x * 0.5f, size.y * s.y * 0.5f));
		}
	}

	// 3D physics: holds the values that are set, nothing is simulated.
	public class Rigidbody : Component
	{
		public Rigidbody() { mass = 1f; }

		public Vector3 velocity { get; set; }
		public float mass { get; set; }
		public bool isKinematic { get; set; }

		public void AddForce(Vector3 force)
		{
			// Velocity changes at once by force / mass times one fixed step, whereas Unity's
			// AddForce applies the force during the next physics step.
			if (!isKinematic && mass > 0f) velocity += force / mass * EngineLoop.FixedStep;
		}
	}

	public class Collider : Component
	{
		public Collider() { enabled = true; }

		public bool enabled { get; set; }
	}

	public class BoxCollider : Collider
	{
		public BoxCollider() { size = Vector3.one; }

		public Vector3 size { get; set; }
	}

	public struct LayerMask
	{
		static readonly string[] s_Names = new string[32];
		static readonly object s_Lock = new object();

		static LayerMask()
		{
			s_Names[0] = "Default";
			s_Names[1] = "TransparentFX";
			s_Names[2] = "Ignore Raycast";
			s_Names[4] = "Water";
			s_Names[5] = "UI";
		}

		// The engine's built-in layers keep their numbers; any other name gets the next free user layer
		// (8 and up) the first time it is asked for, and keeps it for the process.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Lock)
			{
				for (int i = 0; i < 32; i++)
					if (s_Names[i] == layerName) return i;
				// Unity's NameToLayer gives -1 for a name not defined in the project; here -1
				// comes only for an empty name or once layers 8 to 31 are all taken.
				for (int i = 8; i < 32; i++)
				{
					if (s_Names[i] == null)
					{
						s_Names[i] = layerName;
						return i;
					}
				}
			}
			return -1;
		}

	}
}
