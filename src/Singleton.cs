/// <summary>
/// Plain (non-component) singleton. Instance is created on first use; Clear drops it so the next
/// use starts a fresh one.
/// </summary>
public class Singleton<T> where T : class, new()
{
    static T m_Instance = null;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new T();
            }
            return m_Instance;
        }
    }

    public static void Clear()
    {
        m_Instance = null;
    }
}
