// Stand-in for the ByTheTale.StateMachine library's MachineBehaviour<TState, TMachine> (a state machine component).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByTheTale.StateMachine
{
	public abstract class MachineBehaviour<TState, TMachine> : MonoBehaviour
		where TState : State<TState, TMachine>
		where TMachine : MachineBehaviour<TState, TMachine>
	{
		protected Dictionary<Type, TState> m_states = new Dictionary<Type, TState>();
		protected TState m_currentState;
		// A change asked for by ChangeState, made at the start of the next Update.
		protected TState m_nextState;
		TState m_initialState;

		// Adds the states (AddState) and names the first one (SetInitialState).
		public abstract void OnAddStates();

		public void Initialize()
		{
			m_states.Clear();
			m_currentState = null;
			m_nextState = null;
			m_initialState = null;
			OnAddStates();
			m_nextState = m_initialState;
		}

		public void AddState<T>() where T : TState, new()
		{
			T state = new T();
			state.m_Machine = (TMachine)this;
			m_states[typeof(T)] = state;
		}

		public void SetInitialState<T>() where T : TState
		{
			m_initialState = m_states[typeof(T)];
		}

		// Asks for a change to the state of that type at the next Update; asking for the current state
		// changes nothing.
		public void ChangeState(Type type)
		{
			TState state = m_states[type];
			if (state == m_currentState)
				m_nextState = null;
			else
				m_nextState = state;
		}

		// Changes to T at once, even when T is the current state; the current state's Exit runs only when
		// exitCurrent is true.
		public void forcingChangeState<T>(bool exitCurrent) where T : TState
		{
			TState state = m_states[typeof(T)];
			if (exitCurrent && m_currentState != null)
				m_currentState.Exit();
			m_currentState = state;
			m_currentState.Enter();
		}

		void MakeChange()
		{
			TState next = m_nextState;
			m_nextState = null;
			if (m_currentState != null)
				m_currentState.Exit();
			m_currentState = next;
			m_currentState.Enter();
		}

		public virtual void Update()
		{
			if (m_nextState != null)
				MakeChange();
			if (m_currentState != null)
				m_currentState.Execute();
		}
	}
}
