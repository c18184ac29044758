// Stand-in for the game engine (UnityEngine): the base of every engine object (null-on-destroy, Destroy, Instantiate, FindObjectsOfType).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;

		internal bool m_Destroyed;
		string m_Name;
		readonly int m_InstanceId = Interlocked.Increment(ref s_NextId);

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		/// <summary>
		/// Reading the name of a destroyed object here returns the stored value, unlike Unity,
		/// which throws when the name of a destroyed object is read.
		/// </summary>
		internal virtual string GetName() { return m_Name; }

		internal virtual void SetName(string value) { m_Name = value; }

		public override string ToString()
		{
			return (name ?? string.Empty) + " (" + GetType().FullName + ")";
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return IsNull(this);
			Object o = other as Object;
			return !ReferenceEquals(o, null) && this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static Object Instantiate(Object original)
		{
			return Prefabs.Instantiate(original, null, false, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineLoop.LiveObjects(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineLoop.LiveObjects(type))
				return o;
			return null;
		}
	}
}
