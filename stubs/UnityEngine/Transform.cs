// Stand-in for the game engine (UnityEngine): Transform (hierarchy, local and world position/rotation/scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			SetParentInternal(p, worldPositionStays);
			EngineLoop.Refresh(m_GameObject);
		}

		internal void SetParentInternal(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, m_Parent))
				return;
			if (!ReferenceEquals(p, null) && p.IsChildOf(this))
			{
				Debug.LogError("SetParent: a transform cannot be parented to itself or to one of its children.");
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (!ReferenceEquals(p, null))
				p.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				m_LocalScale = p == null ? scale : Div(scale, p.lossyScale);
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (ReferenceEquals(t, p))
					return true;
			return false;
		}

		public Transform Find(string n)
		{
			if (n == null)
				return null;
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform c in current.m_Children)
					if (c.m_GameObject.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string n) { return Find(n); }

		/// <summary>
		/// A transform without a parent gives 0 in this stub, unlike Unity, which gives its index
		/// among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0; }

		public IEnumerator GetEnumerator()
		{
			// The loop runs over a copy of the children taken here, so parenting changes during it
			// are not seen, unlike Unity, whose enumerator reads the live children by index.
			return m_Children.ToArray().GetEnumerator();
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return TransformMath.ToEuler(m_LocalRotation); }
			set { m_LocalRotation = TransformMath.FromEuler(value); }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : TransformMath.Mul(m_Parent.rotation, m_LocalRotation); }
			set { m_LocalRotation = m_Parent == null ? value : TransformMath.Mul(TransformMath.Inverse(m_Parent.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return TransformMath.ToEuler(rotation); }
			set { rotation = TransformMath.FromEuler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = TransformMath.Rotate(rotation, Mul(lossyScale, p));
			Vector3 o = position;
			return new Vector3(o.x + v.x, o.y + v.y, o.z + v.z);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 o = position;
			Vector3 v = TransformMath.Rotate(TransformMath.Inverse(rotation), new Vector3(p.x - o.x, p.y - o.y, p.z - o.z));
			return Div(v, lossyScale);
		}

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}

	// Quaternion helpers kept here so the transform's composition and its euler angles agree (Z, then X, then Y, in degrees).
	internal static class TransformMath
	{
		internal static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		internal static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n <= 0f)
				return new Quaternion(0f, 0f, 0f, 1f);
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		internal static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			float x = q.x * 2f, y = q.y * 2f, z = q.z * 2f;
			float xx = q.x * x, yy = q.y * y, zz = q.z * z;
			float xy = q.x * y, xz = q.x * z, yz = q.y * z;
			float wx = q.w * x, wy = q.w * y, wz = q.w * z;
			return new Vector3(
				(1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
				(xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
				(xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
		}

		internal static Quaternion FromEuler(Vector3 e)
		{
			double d = Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(e.x * d), 0f, 0f, (float)Math.Cos(e.x * d));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(e.y * d), 0f, (float)Math.Cos(e.y * d));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(e.z * d), (float)Math.Cos(e.z * d));
			return Mul(Mul(qy, qx), qz);
		}

		internal static Vector3 ToEuler(Quaternion q)
		{
			double n = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (n <= 0.0)
				return new Vector3(0f, 0f, 0f);
			double x = q.x / n, y = q.y / n, z = q.z / n, w = q.w / n;
			double sinX = Math.Max(-1.0, Math.Min(1.0, 2.0 * (w * x - y * z)));
			double ex = Math.Asin(sinX), ey, ez;
			if (Math.Abs(sinX) < 0.99999)
			{
				ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
				ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
			}
			else
			{
				ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
				ez = 0.0;
			}
			return new Vector3(Deg(ex), Deg(ey), Deg(ez));
		}

		static float Deg(double rad)
		{
			double d = rad * 180.0 / Math.PI % 360.0;
			if (d < 0.0)
				d += 360.0;
			if (d >= 359.99995)
				d = 0.0;
			return (float)d;
		}
	}
}
