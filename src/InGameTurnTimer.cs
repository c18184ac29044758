/*
 * Draws a turn timer from a 0-to-1 value: the sprite fill shrinks as the "min" child turns, and
 * SetLight toggles the "spot" child.
 */
using UnityEngine;


public class InGameTurnTimer : MonoBehaviour
{
    [SerializeField]
    public UISprite m_Sprite;

    private Transform m_HandOfSecond;
    private GameObject m_Light;

    private Vector3 angle = Vector3.zero;

    private void Awake()
    {
        m_HandOfSecond = transform.FindChild("min");
        m_Light = transform.FindChild("spot").gameObject;
    }

    public float value
    {
        get
        {
            return m_Sprite.fillAmount;
        }
        set
        {
            // Setting 0.25 gives fill 0.75 and a 90° turn about z; the getter returns the fill, so
            // it then reads 0.75.
            m_Sprite.fillAmount = 1 - value;
            angle.z = 360f * value;
            m_HandOfSecond.eulerAngles = angle;

        }
    }

    public void SetLight(bool val)
    {
        m_Light.SetActive(val);
    }
}
