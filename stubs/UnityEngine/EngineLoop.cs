// Stand-in for the game engine (UnityEngine): the frame loop that plays the engine's part (stand-in-only API for the host and tests).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal sealed class InvokeEntry
		{
			internal MonoBehaviour Owner;
			internal string Method;
			internal float Due;
			internal float Repeat;
			internal bool Cancelled;
		}

		static float s_FixedStep = 1f / 30f;

		/// <summary>Seconds of game time one Frame() advances (before Time.timeScale).</summary>
		public static float FixedStep
		{
			get { return s_FixedStep; }
			set { s_FixedStep = value > 0f ? value : s_FixedStep; }
		}

		/// <summary>Set by Application.Quit().</summary>
		public static bool QuitRequested { get; private set; }

		/// <summary>Where every Debug.Log* line goes (default: one line on standard output).</summary>
		public static Action<string, LogType> Sink = DefaultSink;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Behaviour> s_PendingStart = new List<Behaviour>();
		static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, MethodInfo> s_Messages = new Dictionary<string, MethodInfo>();
		static readonly object s_SinkLock = new object();

		internal static float s_Time, s_UnscaledTime, s_RealTime, s_DeltaTime, s_UnscaledDeltaTime;
		internal static float s_TimeScale = 1f;
		internal static int s_FrameCount;
		internal static int s_MainThreadId = Environment.CurrentManagedThreadId;

		/// <summary>One frame: time advances by FixedStep; Start, FixedUpdate (+ physics), Update, coroutines,
		/// Invoke timers, LateUpdate, end-of-frame coroutines, posted actions, destroyed objects removed, scene load.</summary>
		public static void Frame()
		{
			s_MainThreadId = Environment.CurrentManagedThreadId;
			s_FrameCount++;
			// Every frame advances the clocks by exactly FixedStep, and deltaTime is FixedStep
			// times timeScale. Unity instead takes deltaTime from the measured frame time. At the
			// default 1/30, thirty Frame() calls make one second of game time.
			s_UnscaledDeltaTime = s_FixedStep;
			s_DeltaTime = s_FixedStep * s_TimeScale;
			s_Time += s_DeltaTime;
			s_UnscaledTime += s_FixedStep;
			// The real-time counter grows by FixedStep per frame rather than by wall-clock time as
			// Unity's real time does, so it stands still between Frame() calls.
			s_RealTime += s_FixedStep;

			RunStarts();
			// FixedUpdate and the 2D physics step run exactly once per frame with the scaled frame
			// delta, and are skipped when timeScale is zero. Unity instead runs them as many times
			// as whole fixed timesteps fit in the elapsed time, which may be zero or several per
			// frame.
			if (s_DeltaTime > 0f)
			{
				Dispatch("FixedUpdate");
				try
				{
					Physics2D.Step(s_DeltaTime);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			Dispatch("Update");
			try
			{
				Animator.Tick(s_DeltaTime);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			Coroutines.Run(false);
			RunInvokes();
			Dispatch("LateUpdate");
			Coroutines.Run(true);
			RunPosted();
			RunDestroys();
			SceneManager.ApplyPending();
			Input.EndFrame();
		}

		/// <summary>Thread-safe: runs the action on the next Frame().</summary>
		public static void Post(Action a)
		{
			if (a != null)
				s_Posted.Enqueue(a);
		}

		/// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
		public static void Pause(bool paused)
		{
			foreach (Behaviour b in s_Behaviours.ToArray())
			{
				if (!b.m_On || b.m_Destroyed)
					continue;
				MethodInfo mi = FindMessage(b.GetType(), "OnApplicationPause", 1);
				if (mi != null)
					Call(b, mi, new object[] { paused });
			}
		}

		/// <summary>Destroys every object and clears time, PlayerPrefs cache, resource cache and the engine's statics.</summary>
		public static void Reset()
		{
			s_MainThreadId = Environment.CurrentManagedThreadId;
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
					DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_PendingStart.Clear();
			while (s_Posted.TryDequeue(out _)) { }
			s_Time = s_UnscaledTime = s_RealTime = s_DeltaTime = s_UnscaledDeltaTime = 0f;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			QuitRequested = false;
			PlayerPrefs.ResetCache();
			Resources.ResetCache();
			SceneManager.ResetState();
			Application.ResetState();
			Input.Reset();
			Physics2D.Reset();
			Animator.Clear();
		}

		internal static void RequestQuit()
		{
			if (QuitRequested)
				return;
			QuitRequested = true;
			foreach (Behaviour b in s_Behaviours.ToArray())
			{
				if (!b.m_Awoken || b.m_Destroyed)
					continue;
				MethodInfo mi = FindMessage(b.GetType(), "OnApplicationQuit", 0);
				if (mi != null)
					Call(b, mi, null);
			}
		}

		// ---- messages ----

		internal static MethodInfo FindMessage(Type type, string name, int paramCount, Type argType = null)
		{
			string key = type.AssemblyQualifiedName + "|" + name + "|" + paramCount + "|" + argType;
			MethodInfo found;
			lock (s_Messages)
				if (s_Messages.TryGetValue(key, out found))
					return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount
						&& (argType == null || m.GetParameters()[0].ParameterType.IsAssignableFrom(argType)))
					{
						found = m;
						break;
					}
				}
			}
			lock (s_Messages)
				s_Messages[key] = found;
			return found;
		}

		internal static object Call(object target, MethodInfo mi, object[] args)
		{
			try
			{
				return mi.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		static void CallMessage(Behaviour b, string name)
		{
			MethodInfo mi = FindMessage(b.GetType(), name, 0);
			if (mi != null)
				Call(b, mi, null);
		}

		static void Dispatch(string name)
		{
			foreach (Behaviour b in s_Behaviours.ToArray())
			{
				if (!b.m_On || !b.m_Started || b.m_Destroyed)
					continue;
				MethodInfo mi = FindMessage(b.GetType(), name, 0);
				if (mi != null)
					Call(b, mi, null);
			}
		}

		static void RunStarts()
		{
			for (int round = 0; round < 100 && s_PendingStart.Count > 0; round++)
			{
				Behaviour[] pending = s_PendingStart.ToArray();
				s_PendingStart.Clear();
				foreach (Behaviour b in pending)
				{
					if (b.m_Started || !b.m_On || b.m_Destroyed)
						continue;
					b.m_Started = true;
					MethodInfo mi = FindMessage(b.GetType(), "Start", 0);
					if (mi == null)
						continue;
					object result = Call(b, mi, null);
					if (result is System.Collections.IEnumerator routine && b is MonoBehaviour mb)
						Coroutines.Start(mb, routine, null);
				}
			}
		}

		// ---- activation ----

		// Brings the lifecycle of every component under go in line with its activation (Awake, OnEnable, OnDisable).
		internal static void Refresh(GameObject go)
		{
			if (ReferenceEquals(go, null) || go.m_IsAsset || go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components.ToArray())
				SyncComponent(c);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				Refresh(child.m_GameObject);
		}

		internal static void SyncComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.m_Destroyed)
				return;
			GameObject go = c.m_GameObject;
			if (go == null || go.m_IsAsset || go.m_Destroyed)
				return;
			if (!go.activeInHierarchy)
			{
				if (b.m_On)
				{
					b.m_On = false;
					CallMessage(b, "OnDisable");
				}
				if (b is MonoBehaviour mb)
					foreach (Coroutine co in s_Coroutines)
						if (ReferenceEquals(co.m_Owner, mb))
							co.Finish();
				return;
			}
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				CallMessage(b, "Awake");
				if (b.m_Destroyed || !go.activeInHierarchy)
					return;
			}
			if (b.enabled && !b.m_On)
			{
				b.m_On = true;
				if (!b.m_Started)
					s_PendingStart.Add(b);
				CallMessage(b, "OnEnable");
			}
			else if (!b.enabled && b.m_On)
			{
				b.m_On = false;
				CallMessage(b, "OnDisable");
			}
		}

		// ---- live objects ----

		internal static IEnumerable<Object> LiveObjects(Type type)
		{
			bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
					continue;
				if (wantObjects && type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.m_GameObject;
			if (go != null && go.m_IsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, s_Time + Math.Max(0f, delay)));
		}

		static void RunDestroys()
		{
			if (s_Destroys.Count == 0)
				return;
			List<Object> due = new List<Object>();
			for (int i = 0; i < s_Destroys.Count; i++)
			{
				if (s_Destroys[i].Value <= s_Time)
				{
					due.Add(s_Destroys[i].Key);
					s_Destroys.RemoveAt(i--);
				}
			}
			foreach (Object o in due)
				DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
				return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c is Behaviour b && b.m_On)
						{
							b.m_On = false;
							CallMessage(b, "OnDisable");
						}
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed)
							CallMessage(b, "OnDestroy");
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components)
						Forget(c);
					g.m_Destroyed = true;
					s_Objects.Remove(g);
				}
				Transform p = go.m_Transform.m_Parent;
				if (p != null)
					p.m_Children.Remove(go.m_Transform);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform)
					return;
				if (comp is Behaviour b)
				{
					if (b.m_On)
					{
						b.m_On = false;
						CallMessage(b, "OnDisable");
					}
					if (b.m_Awoken && !b.m_Destroyed)
						CallMessage(b, "OnDestroy");
				}
				Forget(comp);
				if (comp.m_GameObject != null)
					comp.m_GameObject.m_Components.Remove(comp);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				Collect(t.m_GameObject, list);
		}

		static void Forget(Component c)
		{
			c.m_Destroyed = true;
			if (c is Behaviour b)
			{
				s_Behaviours.Remove(b);
				if (b is MonoBehaviour mb)
				{
					foreach (Coroutine co in s_Coroutines)
						if (ReferenceEquals(co.m_Owner, mb))
							co.Finish();
					foreach (InvokeEntry e in s_Invokes)
						if (ReferenceEquals(e.Owner, mb))
							e.Cancelled = true;
				}
			}
		}

		// Every live root object (scene load).
		internal static void DestroyAll()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
					DestroyNow(go);
			s_Destroys.Clear();
			s_PendingStart.Clear();
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_Invokes.RemoveAll(e => e.Cancelled);
		}

		// ---- timers and posted actions ----

		static void RunInvokes()
		{
			if (s_Invokes.Count == 0)
				return;
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.Cancelled || e.Due > s_Time)
					continue;
				if (Object.IsNull(e.Owner))
				{
					e.Cancelled = true;
					continue;
				}
				if (e.Repeat > 0f)
					e.Due += e.Repeat;
				else
					e.Cancelled = true;
				MethodInfo mi = FindMessage(e.Owner.GetType(), e.Method, 0);
				if (mi == null)
					Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
				else
					Call(e.Owner, mi, null);
			}
			s_Invokes.RemoveAll(x => x.Cancelled);
		}

		static void RunPosted()
		{
			int count = s_Posted.Count;
			for (int i = 0; i < count && s_Posted.TryDequeue(out Action a); i++)
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// ---- log ----

		static void DefaultSink(string message, LogType type)
		{
			string prefix;
			switch (type)
			{
				case LogType.Warning: prefix = "Warning: "; break;
				case LogType.Error: prefix = "Error: "; break;
				case LogType.Assert: prefix = "Assert: "; break;
				case LogType.Exception: prefix = "Exception: "; break;
				default: prefix = string.Empty; break;
			}
			lock (s_SinkLock)
				Console.Out.WriteLine(prefix + message);
		}
	}
}
