/// <summary>
/// A link of a doubly linked list; NodeEnumerator walks m_Next.
/// </summary>
public interface Node<T>
{
    Node<T> m_Prev { get; set; }
    Node<T> m_Next { get; set; }
    Node<T> m_Cur { get; set; }
}
