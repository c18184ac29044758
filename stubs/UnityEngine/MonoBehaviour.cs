// Stand-in for the game engine (UnityEngine): MonoBehaviour (coroutines, Invoke, InvokeRepeating).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo mi = value != null ? EngineLoop.FindMessage(GetType(), methodName, 1) : null;
			object[] args = null;
			if (mi != null)
				args = new object[] { value };
			else
				mi = EngineLoop.FindMessage(GetType(), methodName, 0);
			if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)mi.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			return Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in EngineLoop.s_Coroutines)
				if (ReferenceEquals(c.m_Owner, this) && ReferenceEquals(c.m_Root, routine))
					c.Finish();
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.m_Owner, this))
				routine.Finish();
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineLoop.s_Coroutines)
				if (ReferenceEquals(c.m_Owner, this) && c.m_MethodName == methodName)
					c.Finish();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineLoop.s_Coroutines)
				if (ReferenceEquals(c.m_Owner, this))
					c.Finish();
		}

		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.s_Invokes.Add(new EngineLoop.InvokeEntry
			{
				Owner = this,
				Method = methodName,
				Due = Time.time + Math.Max(0f, time),
				Repeat = repeatRate
			});
		}

		public bool IsInvoking(string methodName)
		{
			foreach (EngineLoop.InvokeEntry e in EngineLoop.s_Invokes)
				if (ReferenceEquals(e.Owner, this) && !e.Cancelled && e.Method == methodName)
					return true;
			return false;
		}
	}
}
