using System.Collections.Generic;

/// <summary>
/// Keeps items ordered by Comparer&lt;T&gt;.Default, largest first: Peek returns the largest item (for
/// an enum, the member declared last has the highest priority), the earliest added among equals.
/// Peek on an empty queue returns default(T).
/// </summary>
public class PriorityQueue<T>
{
    List<T> m_List = new List<T>();

    public void Add(T item)
    {
        Comparer<T> comparer = Comparer<T>.Default;
        int index = m_List.Count;
        // Inserted after every item that is not smaller, so equal items keep their order.
        while (0 < index && comparer.Compare(m_List[index - 1], item) < 0)
        {
            --index;
        }
        m_List.Insert(index, item);
    }

    public T Peek()
    {
        return m_List.Count == 0 ? default(T) : m_List[0];
    }

    public void Clear()
    {
        m_List.Clear();
    }
}
