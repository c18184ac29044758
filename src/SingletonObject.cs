using UnityEngine;

/// <summary>
/// Component singleton. Instance is the live component of type T: the registered one, else the
/// one found in the scene, else a new GameObject named after the type holding a new component.
/// Nothing keeps the object across SceneManager.LoadScene, so a scene reload destroys it and the
/// next use of Instance makes or finds a new one.
/// </summary>
public class SingletonObject<T> : BaseMonoBehaviour where T : SingletonObject<T>
{
    static T m_Instance = null;

    public static T Instance
    {
        get
        {
            // A destroyed component compares equal to null, so a stale reference is replaced.
            if (m_Instance == null)
            {
                T found = FindObjectOfType<T>();
                if (found == null)
                {
                    // AddComponent runs Awake, which registers the new component.
                    found = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                m_Instance = found;
            }
            return m_Instance;
        }
    }

    protected virtual void Awake()
    {
        m_Instance = (T)this;
    }

    /// <summary>
    /// Makes this component the instance; reached through Instance, which has already created it.
    /// </summary>
    public void CreateInstance()
    {
        m_Instance = (T)this;
    }

    /// <summary>
    /// Destroys the object holding the instance and drops it; the next use of Instance makes a new one.
    /// </summary>
    public void DestroyInstance()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
        Destroy(gameObject);
    }
}
