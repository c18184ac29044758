/// <summary>
/// Base message whose only data is the type tag fixed by the constructor.
/// </summary>
public abstract class MsgBase 
{
	private eMSG_TYPE m_eMsgType;

	public MsgBase( eMSG_TYPE _msgType )
	{
		m_eMsgType = _msgType;
	}

	public eMSG_TYPE msgType
	{
		get{ return m_eMsgType; }
	}
}
