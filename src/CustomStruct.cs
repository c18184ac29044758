using UnityEngine;
using System.Reflection;

/// <summary>
/// Preset reflection flags that match public or non-public instance members only. Static members
/// are never matched.
/// </summary>
public struct CustomBindingFlags
{
    public static readonly BindingFlags public_instance = BindingFlags.Public | BindingFlags.Instance;
    public static readonly BindingFlags private_instance = BindingFlags.NonPublic | BindingFlags.Instance;
}

//! 카운터 역할을 하는 클래스 입니다.
public class WaitForCount
{
    /// <summary>
    /// Unbounded. Decreasing below zero gives negatives, and add or sub past the int limits wraps
    /// silently in unchecked arithmetic.
    /// </summary>
    int  m_Count = 0;

    public WaitForCount() { }

    public WaitForCount(int _count)
    {
        m_Count = _count;
    }

    public int  count
    {
        get
        {
            return m_Count;
        }
    }

    //! 값을 1 감소시킨다.
    public void decrease()
    {
        --m_Count;
    }

    //! 값을 1 증가시킨다.
    public void increase()
    {
        ++m_Count;
    }
    
    //! 입력파라메타로 받은 값을 더한다.
    public void add(int _count)
    {
        m_Count += _count;
    }
    
    //! 입력파라메타로 받은 값을 뺀다.
    public void sub(int _count)
    {
        m_Count -= _count;
    }
}
