/*
 * Exposes a MonoBehaviour's Transform values, physics bodies, Animator and tag as properties, so
 * subclasses can read and set them directly. The Rigidbody, Rigidbody2D and Animator lookups are
 * cached in fields on first access. The tag is cached as well, and the setter keeps that cache
 * matched to Unity's tag.
 */
using UnityEngine;

public class BaseMonoBehaviour : MonoBehaviour
{
    Rigidbody m_rigidbody;
    Rigidbody2D m_rigidbody2D;

    protected Animator m_Animator = null;
    string m_tag = null;

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public Transform Parent
    {
        get { return transform.parent; }
        set { transform.parent = value; }
    }

    public virtual Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    public float PositionX
    {
        get { return Position.x; }
        // Subtracting the difference along one axis changes only that coordinate: Position (3,5,7)
        // with PositionX = 1 subtracts (2,0,0), which gives (1,5,7). Because this goes through the
        // virtual Position property, an override of Position also applies here.
        set { Position -= Vector3.right * (Position.x - value); }
    }

    public float PositionY
    {
        get { return Position.y; }
        set { Position -= Vector3.up * (Position.y - value); }
    }

    public float PositionZ
    {
        get { return Position.z; }
        set { Position -= Vector3.forward * (Position.z - value); }
    }

    public Vector3 localPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    public float localPositionX
    {
        get { return localPosition.x; }
        // This works like PositionX but in the parent's local space, so it leaves the world
        // position of a parentless object's other axes unchanged.
        set { localPosition -= Vector3.right * (localPosition.x - value); }
    }

    public float localPositionY
    {
        get { return localPosition.y; }
        set { localPosition -= Vector3.up * (localPosition.y - value); }
    }

    public float localPositionZ
    {
        get { return localPosition.z; }
        set { localPosition -= Vector3.forward * (localPosition.z - value); }
    }

    public Vector3 localScale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    public Quaternion localrotation
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    public Vector3 EulerAngles
    {
        get { return transform.localEulerAngles; }
        set { transform.localEulerAngles = value; }
    }

    public Quaternion rotation
    {
        get { return transform.rotation; }
        set { transform.rotation = value; }
    }

    public Rigidbody rigidbody
    {
        get {
            // GetComponent runs only while the cache is null. If the component is missing, the
            // result is null and the lookup repeats on the next access.
            if (m_rigidbody == null)
            {
                m_rigidbody = GetComponent<Rigidbody>();
            }
            return m_rigidbody;
        }
    }

    public Rigidbody2D rigidbody2D
    {
        get
        {
            if (m_rigidbody2D == null)
            {
                m_rigidbody2D = GetComponent<Rigidbody2D>();
            }
            return m_rigidbody2D;
        }
    }

    public virtual Animator animator
    {
        get
        {
            // m_Animator is protected, so a subclass may assign it directly. Because the property
            // is virtual and baseAnimator reads it, baseAnimator returns whatever an override
            // supplies.
            if (m_Animator == null)
            {
                m_Animator = gameObject.GetComponent<Animator>();
            }
            return m_Animator;
        }
    }

    public Animator baseAnimator
    {
        get { return animator; }
    }

    public new string tag
    {
        get
        {
            // A null or empty cache falls back to Unity's tag. The `new` keyword only hides the
            // base tag, so code that holds this object as a Component or MonoBehaviour reads
            // Unity's tag without the cache.
            if (string.IsNullOrEmpty(m_tag))
            {
                m_tag = base.tag;
            }
            return m_tag;
        }
        set
        {
            m_tag = base.tag = value;
        }
    }

    /// <summary>
    /// A null action is ignored instead of throwing.
    /// </summary>
    public void ExcuteAction(System.Action _action)
    {
        if (_action != null)
        {
            _action.Invoke();
        }
    }
}
