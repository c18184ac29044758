using System.Collections;
using System.Collections.Generic;

/// <summary>
/// List-backed queue/stack. Pop and Front take from the front: Add appends at the back, so
/// Add + Pop is first-in first-out (replay frames play in recorded order); Push inserts at the
/// front, so Push + Pop is last-in first-out (pools).
/// </summary>
public class SimpleQue<T> : IEnumerable<T>
{
    List<T> m_List = new List<T>();

    public int Count
    {
        get { return m_List.Count; }
    }

    public T this[int index]
    {
        get { return m_List[index]; }
        set { m_List[index] = value; }
    }

    public void Add(T item)
    {
        m_List.Add(item);
    }

    /// <summary>
    /// A null range adds nothing (CookieBallBase.AddReplaySkillData passes none by default).
    /// </summary>
    public void AddRange(IEnumerable<T> items)
    {
        if (items != null)
            m_List.AddRange(items);
    }

    public void Push(T item)
    {
        m_List.Insert(0, item);
    }

    /// <summary>
    /// Removes and returns the front item; default(T) when empty.
    /// </summary>
    public T Pop()
    {
        if (m_List.Count == 0)
            return default(T);

        T item = m_List[0];
        m_List.RemoveAt(0);
        return item;
    }

    /// <summary>
    /// Returns the front item without removing it; default(T) when empty.
    /// </summary>
    public T Front()
    {
        return m_List.Count == 0 ? default(T) : m_List[0];
    }

    public bool isEmpty()
    {
        return m_List.Count == 0;
    }

    public void Clear()
    {
        m_List.Clear();
    }

    public IEnumerator<T> GetEnumerator()
    {
        return m_List.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return m_List.GetEnumerator();
    }
}
