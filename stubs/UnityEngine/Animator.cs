// Stand-in for the game engine (UnityEngine): Animator keeps the current state and times the animation events a prefab description gives it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// An animation event of a prefab description: when <c>state</c> is played (Play or SetTrigger), after
	/// <c>length</c> seconds the animator sends <c>method</c> (with <c>param</c> if set) to its GameObject.
	/// <c>behaviour</c> names a StateMachineBehaviour class whose OnStateEnter runs when the state starts and
	/// OnStateExit after <c>length</c>. An entry without method or behaviour only gives the state its length.
	/// </summary>
	[Serializable]
	public class AnimatorEvent
	{
		public string state;
		public string method;
		public float length;
		public string param;
		public string behaviour;
	}

	public struct AnimatorStateInfo
	{
		readonly string m_Name;
		readonly float m_Length;

		internal AnimatorStateInfo(string name, float length)
		{
			m_Name = name;
			m_Length = length;
		}

		public float length { get { return m_Length; } }

		public bool IsName(string name)
		{
			if (string.IsNullOrEmpty(m_Name) || name == null)
			{
				return false;
			}
			return m_Name == name || name.EndsWith("." + m_Name);
		}
	}

	public class Animator : Behaviour
	{
		class Pending
		{
			public Animator animator;
			public AnimatorEvent ev;
			public StateMachineBehaviour behaviour;
			public float remaining;
			public int generation;
		}

		static readonly List<Pending> s_Pending = new List<Pending>();

		public List<AnimatorEvent> events = new List<AnimatorEvent>();

		public float speed = 1f;

		string m_State;
		int m_Generation;

		/// <summary>Advances the pending animation events by dt seconds of game time; the frame loop calls it once per frame.</summary>
		internal static void Tick(float dt)
		{
			List<Pending> due = null;
			for (int i = s_Pending.Count - 1; i >= 0; i--)
			{
				Pending p = s_Pending[i];
				if (p.animator == null)
				{
					s_Pending.RemoveAt(i);
					continue;
				}
				if (!p.animator.enabled || !p.animator.gameObject.activeInHierarchy)
				{
					continue;
				}
				p.remaining -= dt * p.animator.speed;
				if (p.remaining <= 0f)
				{
					s_Pending.RemoveAt(i);
					if (due == null)
					{
						due = new List<Pending>();
					}
					due.Insert(0, p);
				}
			}
			if (due == null)
			{
				return;
			}
			foreach (Pending p in due)
			{
				// An event before it may have played another state.
				if (p.generation == p.animator.m_Generation)
				{
					p.animator.Fire(p);
				}
			}
		}

		/// <summary>Forgets every pending event (a fresh engine).</summary>
		internal static void Clear()
		{
			s_Pending.Clear();
		}

		void Fire(Pending p)
		{
			if (!string.IsNullOrEmpty(p.ev.method))
			{
				if (string.IsNullOrEmpty(p.ev.param))
				{
					gameObject.SendMessage(p.ev.method, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					gameObject.SendMessage(p.ev.method, p.ev.param, SendMessageOptions.DontRequireReceiver);
				}
			}
			if (p.behaviour != null)
			{
				p.behaviour.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
			}
		}

		float StateLength(string state)
		{
			float length = 0f;
			if (events != null)
			{
				foreach (AnimatorEvent ev in events)
				{
					if (ev != null && ev.state == state && ev.length > length)
					{
						length = ev.length;
					}
				}
			}
			return length > 0f ? length : 1f;
		}

		void CancelPending()
		{
			m_Generation++;
			s_Pending.RemoveAll(p => p.animator == this);
		}

		// Schedules the events of the current state that lie after `elapsed` seconds into it.
		void Schedule(float elapsed, bool enter)
		{
			if (events == null)
			{
				return;
			}
			foreach (AnimatorEvent ev in events)
			{
				// Events at or before the point jumped to are skipped.
				if (ev == null || ev.state != m_State || (elapsed > 0f && ev.length <= elapsed))
				{
					continue;
				}
				StateMachineBehaviour behaviour = StateMachineBehaviour.Create(ev.behaviour);
				if (string.IsNullOrEmpty(ev.method) && behaviour == null)
				{
					continue;
				}
				if (behaviour != null && enter)
				{
					behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
				}
				s_Pending.Add(new Pending { animator = this, ev = ev, behaviour = behaviour, remaining = ev.length - elapsed, generation = m_Generation });
			}
		}

		void Enter(string stateName, float normalizedTime)
		{
			CancelPending();
			m_State = stateName;
			float elapsed = normalizedTime * StateLength(stateName);
			Schedule(elapsed, true);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			// Playing the current state again without a time keeps it where it is.
			if (stateName == m_State && float.IsNegativeInfinity(normalizedTime))
			{
				return;
			}
			Enter(stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		public void SetTrigger(string name)
		{
			Enter(name, 0f);
		}

		public void ForceStateNormalizedTime(float normalizedTime)
		{
			if (m_State == null)
			{
				return;
			}
			CancelPending();
			float elapsed = normalizedTime * StateLength(m_State);
			Schedule(elapsed, false);
		}

		public void StopPlayback()
		{
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (m_State == null)
			{
				return new AnimatorStateInfo(null, 1f);
			}
			float length = StateLength(m_State);
			return new AnimatorStateInfo(m_State, length);
		}
	}

	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}

		// Makes the behaviour a description names, searching the loaded assemblies by class name.
		internal static StateMachineBehaviour Create(string className)
		{
			if (string.IsNullOrEmpty(className))
			{
				return null;
			}
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(className, false);
				if (type != null && typeof(StateMachineBehaviour).IsAssignableFrom(type) && !type.IsAbstract)
				{
					return (StateMachineBehaviour)Activator.CreateInstance(type);
				}
			}
			return null;
		}
	}
}
