/*
 * Provides a pooled behaviour that acts as its own node in a doubly linked list through
 * Node<PoolObject>; the constructor points m_Cur at the instance itself, and SetScale applies a
 * uniform local scale.
 */
using UnityEngine;


public class PoolObject : BaseMonoBehaviour, Node<PoolObject>
{
    public PoolObject() 
    {
        m_Cur = this;
    }
    public Node<PoolObject> m_Prev { get; set; }
    public Node<PoolObject> m_Next { get; set; }
    public Node<PoolObject> m_Cur { get; set; }
    public virtual void SetScale(float scale)
    {
        localScale = Vector3.one * scale;
    }
}
