// Stand-in for the game engine (UnityEngine): GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// part of a loaded prefab template: never live, never in Find/FindObjectsOfType
		internal bool m_IsAsset;
		// root of a tree being built by Instantiate: no Awake/OnEnable until it is released
		internal bool m_Suspended;
		// on a template root: the description Instantiate builds from
		internal PrefabDescription m_Prefab;
		string m_Tag = "Untagged";
		int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false, false) { }

		internal GameObject(string name, bool asset, bool suspended)
		{
			base.SetName(name);
			m_IsAsset = asset;
			m_Suspended = suspended;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset)
				EngineLoop.s_Objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			// Any non-empty string is kept as the tag, and null or empty becomes Untagged. Unity
			// instead throws when the tag is not defined in the project's tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and logs an
			// error otherwise.
			set { m_Layer = value; }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf || m_Suspended || m_IsAsset)
					return false;
				Transform p = m_Transform.m_Parent;
				return p == null || p.m_GameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			m_ActiveSelf = value;
			EngineLoop.Refresh(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract
				|| componentType.IsGenericTypeDefinition)
			{
				Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
				return null;
			}
			if (componentType == typeof(Transform))
				return m_Transform;
			foreach (object attr in componentType.GetCustomAttributes(true))
			{
				if (attr.GetType().Name != "RequireComponent")
					continue;
				foreach (FieldInfo f in attr.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.FieldType == typeof(Type) && f.GetValue(attr) is Type req && req != componentType && GetComponent(req) == null)
						AddComponent(req);
			}
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(componentType, true);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			c.m_GameObject = this;
			m_Components.Add(c);
			if (!m_IsAsset && c is Behaviour b)
				EngineLoop.s_Behaviours.Add(b);
			if (!m_IsAsset)
				EngineLoop.SyncComponent(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			if (includeInactive || activeInHierarchy)
			{
				Component c = GetComponent(type);
				if (c != null)
					return c;
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				Component c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
				foreach (Component c in m_Components)
					if (c is T t)
						list.Add(t);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectInChildren(list, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy)
					continue;
				Component c = t.m_GameObject.GetComponent(typeof(T));
				if (c != null)
					return (T)(object)c;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in m_Components.ToArray())
				{
					if (!(c is MonoBehaviour) || c.m_Destroyed)
						continue;
					MethodInfo one = EngineLoop.FindMessage(c.GetType(), methodName, 1, value == null ? null : value.GetType());
					MethodInfo none = EngineLoop.FindMessage(c.GetType(), methodName, 0);
					if (value != null && one != null)
						EngineLoop.Call(c, one, new object[] { value });
					else if (none != null)
						EngineLoop.Call(c, none, null);
					else if (one != null)
						EngineLoop.Call(c, one, new object[] { value });
					else
						continue;
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in EngineLoop.s_Objects)
					if (go.name == name && go.activeInHierarchy)
						return go;
				return null;
			}
			bool rootOnly = name[0] == '/';
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? string.Empty : path.Substring(slash + 1);
			foreach (GameObject go in EngineLoop.s_Objects.ToArray())
			{
				if (go.name != first || !go.activeInHierarchy || (rootOnly && go.m_Transform.m_Parent != null))
					continue;
				if (rest.Length == 0)
					return go;
				Transform t = go.m_Transform.Find(rest);
				if (t != null)
					return t.m_GameObject;
			}
			return null;
		}
	}
}
