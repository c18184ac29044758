/*
 * Walks Node<T> links and returns nodes rather than values; the constructor assigns nothing, so
 * callers must set the fields before iterating.
 */
using System.Collections;

public class NodeEnumerator<T> : IEnumerator
{
    public Node<T> m_Head;
    public Node<T> m_Current;
    public Node<T> m_Tail;

    public NodeEnumerator()
		: base()
    {
    }

	/// <summary>
	/// After Reset the first call moves to m_Head.m_Next, and the walk stops before m_Tail, so
	/// neither bound is returned.
	/// </summary>
	public bool MoveNext()
	{
		if (this.m_Current.m_Next != this.m_Tail)
		{
			this.m_Current = this.m_Current.m_Next;
			return true;
		}
		return false;
	}

	public object Current
	{
		get
		{
			return this.m_Current;
		}
	}

	public Node<T> CurrentNode
	{
		get
		{
			return this.m_Current;
		}
	}

	public void Reset()
	{
		this.m_Current = this.m_Head;
	}
}
