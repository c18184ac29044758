/*
 * Idle AI state that clears AiMgr's target whenever it is entered.
 */
using UnityEngine;

public class AiStayProcess : BaseFsm 
{
	public AiStayProcess()
	{
	}

	public override void Enter(MsgBase _msg)
	{
		base.Enter(_msg);
		SingletonObject<AiMgr>.Instance.ResetTarget();
	}
}
