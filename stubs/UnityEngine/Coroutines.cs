// Stand-in for the game engine (UnityEngine): coroutines and yield instructions (WaitForSeconds, AsyncOperation...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Anything a coroutine can wait on while it is not done (AsyncOperation, WWW, CustomYieldInstruction).
	internal interface IYieldWait
	{
		bool KeepWaiting { get; }
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal float m_WaitUntil = -1f;
		internal object m_WaitFor;
		internal bool m_EndOfFrame;
		internal int m_LastStep = -1;

		internal Coroutine() { }

		internal void Finish()
		{
			m_Done = true;
			m_Stack.Clear();
			m_WaitFor = null;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator, IYieldWait
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }

		bool IYieldWait.KeepWaiting { get { return keepWaiting; } }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil = -1f;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0f)
					m_WaitUntil = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < m_WaitUntil)
					return true;
				m_WaitUntil = -1f;
				return false;
			}
		}

		public override void Reset()
		{
			m_WaitUntil = -1f;
		}
	}

	public class AsyncOperation : YieldInstruction, IYieldWait
	{
		internal bool m_IsDone;
		internal float m_Progress;

		public virtual bool isDone { get { return m_IsDone; } }

		public virtual float progress { get { return m_Progress; } }

		bool IYieldWait.KeepWaiting { get { return !isDone; } }
	}

	internal static class Coroutines
	{
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (ReferenceEquals(owner, null) ? "" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			c.m_Stack.Push(routine);
			EngineLoop.s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		// Runs the coroutine until its next wait.
		internal static void Step(Coroutine c)
		{
			c.m_LastStep = EngineLoop.s_FrameCount;
			c.m_WaitFor = null;
			c.m_WaitUntil = -1f;
			c.m_EndOfFrame = false;
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0)
				{
					c.Finish();
					return;
				}
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.Finish();
					return;
				}
				if (c.m_Done)
					return;
				if (!moved)
				{
					c.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y == null)
					return;
				if (y is WaitForSeconds w)
				{
					c.m_WaitUntil = Time.time + w.m_Seconds;
					return;
				}
				if (y is WaitForEndOfFrame)
				{
					c.m_EndOfFrame = true;
					return;
				}
				if (y is Coroutine other)
				{
					if (!other.m_Done)
						c.m_WaitFor = other;
					return;
				}
				if (y is IYieldWait wait)
				{
					try
					{
						if (!wait.KeepWaiting)
							return;
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						c.Finish();
						return;
					}
					c.m_WaitFor = wait;
					return;
				}
				if (y is IEnumerator nested)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				return;
			}
		}

		// One pass over the running coroutines: the frame's pass (after Update) or the end-of-frame pass.
		internal static void Run(bool endOfFrame)
		{
			Coroutine[] all = EngineLoop.s_Coroutines.ToArray();
			foreach (Coroutine c in all)
			{
				if (c.m_Done)
					continue;
				if (Object.IsNull(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy)
				{
					c.Finish();
					continue;
				}
				if (c.m_EndOfFrame != endOfFrame)
					continue;
				if (!endOfFrame && c.m_LastStep == EngineLoop.s_FrameCount)
					continue;
				if (c.m_WaitUntil >= 0f && Time.time < c.m_WaitUntil)
					continue;
				if (c.m_WaitFor is Coroutine other && !other.m_Done)
					continue;
				if (c.m_WaitFor is IYieldWait wait)
				{
					bool keep;
					try
					{
						keep = wait.KeepWaiting;
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						c.Finish();
						continue;
					}
					if (keep)
						continue;
				}
				Step(c);
			}
			EngineLoop.s_Coroutines.RemoveAll(x => x.m_Done);
		}
	}
}
