/*
 * Generic state machine that maps state keys to BaseFsm objects. SetState only queues a registered
 * state and message; the next Update ends the current state, enters the queued one with the
 * message and updates it in the same call. Queuing twice before Update keeps only the last
 * request, and queuing the current state again re-runs End and Enter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class FsmMgr<TFsm_State>
{
	protected BaseFsm m_curFsm;

	[SerializeField]
	protected TFsm_State	m_curState;
	[SerializeField]
	protected TFsm_State	m_nextState;

	[SerializeField]
	protected MsgBase		m_nextMsg;

	[SerializeField]
	protected bool			m_existNextState;

	protected SortedDictionary<TFsm_State, BaseFsm> m_FsmList = new SortedDictionary<TFsm_State, BaseFsm>();

	public BaseFsm getCurFsm
	{
		get{ return m_curFsm; }
	}
	public TFsm_State getCurState
	{
		get{ return m_curState; }
	}
	public TFsm_State getNextState
	{
		get{ return m_nextState; }
	}
	//	---------------------------------------------
	public virtual bool AddFsm( TFsm_State _type, BaseFsm fsm )
	{
		// A key can be registered once; a second AddFsm for it logs an error and keeps the first
		// object.
		if (m_FsmList.ContainsKey( _type ))
		{
			Debug.LogError( "FsmMgr::AddFsm()[ exist key : "+_type );
			return false;
		}

		m_FsmList.Add( _type, fsm );
		return true;
	}

	public virtual void SetState( TFsm_State _state )
	{
		SetState( _state, null );
	}
	public virtual void SetState( TFsm_State _state, MsgBase _msg )
	{
		// Rejecting unknown keys here keeps the dictionary lookup in Update from failing.
		if(m_FsmList.ContainsKey(_state) == false)
		{
			Debug.LogError( "FsmMgr::SetState()[ can't find state : " + _state );
			return;
		}
	
		m_nextState = _state;
		m_nextMsg = _msg;
		m_existNextState = true;
	}

	public virtual void SetMsg( MsgBase _msg )
	{
		if (getCurFsm != null)
		{
			getCurFsm.SetMsg( _msg );
		}
	}

	public virtual void Update()
	{
		if ( m_existNextState )
		{
			if (m_curFsm != null)
			{
				m_curFsm.End();
			}
			
			m_curFsm = m_FsmList[ m_curState = m_nextState ];
			m_existNextState = false;
			m_curFsm.Enter( m_nextMsg );
		}

		if (getCurFsm != null)
		{
			getCurFsm.Update();
		}
	}
}
