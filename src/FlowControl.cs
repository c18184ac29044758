/*
 * Flow jobs that tie an owner to a FlowGroup held by GameManager. CheckExecute asks for removal
 * when the job's start-state flags share no bit with the current state, and otherwise reports the
 * job type. Each Execute call either asks GameManager to enter the group's state or, once the game
 * is in it, steps the group with Invoke until isNext is false. The group and the job are then
 * marked finished, after which Execute does nothing.
 */
using UnityEngine;

public abstract class BaseGameJob : object
{
	protected	bool			m_isExecute;
	protected	object			m_Owner;
	protected	FlowState		m_startState;
	protected	CheckExecuteType	m_jobType;

	public abstract void Log( string condition );
	protected abstract void Enter();
	public abstract void Execute();
	protected abstract void Exit();

	public BaseGameJob( object owner, FlowState startState )
	{
		m_Owner = owner;
		m_startState = startState;
	}

	public CheckExecuteType CheckExecute( FlowState gameState )
	{
		// This is a flag test: a start state of A|B against a current state C has no common bit,
		// so the job is to be removed.
		if( (int)( m_startState & gameState ) == 0 )
		{
			return CheckExecuteType.Remove;
		}
		return m_jobType;
	}

	public virtual bool IsExit()
	{
		return true;
	}
}

public class NextStateJob : BaseGameJob
{
	private	FlowGroup		m_group;

	public NextStateJob( object owner, FlowState startState ) : base( owner, startState )
	{
		m_jobType = CheckExecuteType.FlowState;

		m_group = SingletonObject<GameManager>.Instance.GetFlowGroup( startState );
		// With no group the job marks itself finished and matches every state, so Execute does
		// nothing, CheckExecute never asks for removal and IsExit reports it done.
		if( m_group == null )
		{
			m_isExecute = true;
			m_startState = FlowState.All;
			UnityEngine.Debug.Log( string.Format( "{0}에 해당하는 FlowGroup이 없다.", startState ) );
		}
		else
		{
			m_startState = m_group.StartState;
			m_isExecute = false;
		}
	}

	public override bool IsExit()
	{
		return m_group == null || m_group.isExit();
	}

	protected override void Enter()
	{
		Log( "Execute!" );
		// This only requests the switch; the next Execute that finds the state equal starts
		// stepping the group.
		SingletonObject<GameManager>.Instance.Invoke( m_group.State );
	}

	public override void Execute()
	{
		if( m_isExecute )
		{
			return;
		}

		if( GameManager.EqualState( m_group.State ) ) // 현재 상태가 할당된 상태라면
		{
			if( m_group.isNext() )
			{
				m_group.Invoke();
			}
			else
			{
				Exit();
			}
		}
		else
		{
			Enter();
		}
	}

	protected override void Exit()
	{
		// Marks the group ended and stops further Execute work; IsExit then follows the group's
		// own isExit.
		m_group.isEnd = true;
		m_isExecute = true;
	}
	
	public override void Log( string condition )
	{
		if( !SingletonObject<SystemManager>.Instance.FlowStateLog || m_group == null )
			return;

		Debug.LogFormat( "<b><color=red>Game State: {0},  owner: {1},  State Job: {2} -> {3}</color></b>"
			, SingletonObject<GameManager>.Instance.GetState(), m_Owner, m_group.State, condition );
	}
}

public class NextTurnJob : BaseGameJob
{
	private	FlowGroup	m_group;
	private	bool		m_nextTurn;

	public NextTurnJob( object owner, FlowState startState, bool turn ) : base( owner, startState )
	{
		m_jobType = CheckExecuteType.FlowState;

		// Same setup as NextStateJob, except that the turn flag is kept, only when a group exists,
		// and passed to InitFuncFlow on Enter.
		m_group = SingletonObject<GameManager>.Instance.GetFlowGroup( startState );
		if( m_group == null )
		{
			m_isExecute = true;
			m_startState = FlowState.All;
			UnityEngine.Debug.Log( string.Format( "{0}에 해당하는 FlowGroup이 없다.", startState ) );
		}
		else
		{
			m_nextTurn = turn;
			m_startState = m_group.StartState;
			m_isExecute = false;
		}
	}

	public override bool IsExit()
	{
		return m_group == null || m_group.isExit();
	}

	protected override void Enter()
	{
		Log( "Enter!" );
		SingletonObject<GameManager>.Instance.InitFuncFlow( m_group.State, m_nextTurn );
	}


	public override void Execute()
	{
		if( m_isExecute )
		{
			return;
		}

		if( GameManager.EqualState( m_group.State ) ) // 현재 상태가 할당된 상태라면
		{
			if( m_group.isNext() )
			{
				Log( "Execute!" );
				m_group.Invoke();
			}
			else
			{
				Exit();
			}
		}
		else
		{
			Enter();
		}
	}

	protected override void Exit()
	{
		m_group.isEnd = true;
		m_isExecute = true;
	}

	public override void Log(string condition )
	{
		if( !SingletonObject<SystemManager>.Instance.FlowStateLog )
			return;

		if( m_group != null )
		{
			Debug.LogFormat( "<b><color=red>Game State: {0} , State Job: {1} -> {2}</color></b>"
				, SingletonObject<GameManager>.Instance.GetState(), m_group.State, condition );
		}
	}
}
