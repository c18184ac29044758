/*
 * Base for FSM states: Enter passes a non-null message to SetMsg, and CheckGameState asks
 * GameManager whether control is allowed.
 */
using UnityEngine;

public class BaseFsm
{
	public virtual void Enter( MsgBase _msg )
	{
		if (_msg != null) SetMsg( _msg );
	}

	public virtual void Update()
	{
	}

	public virtual void End()
	{
	}

	public virtual void SetMsg( MsgBase _msg )
	{
	}

	public bool		CheckGameState()
	{
		return SingletonObject<GameManager>.Instance.isControl();
	}
}
