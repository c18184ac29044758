/*
 * Pins an NGUI label over a world object by mapping the target's world position through the world
 * camera's viewport into the GUI camera's space. Placement happens once in Start, after both
 * cameras are found by layer.
 */
using UnityEngine;


[ExecuteInEditMode]
public class FloatingText : BaseMonoBehaviour
{
    public GameObject m_Target;

    public bool m_isUpdate;

    Camera m_WorldCam;
    Camera m_GuiCam;
    UILabel m_Text;

    // Use this for initialization
    void Awake()
    {
        m_Text = gameObject.GetComponent<UILabel>();
    }
    void Start()
    {
        InitCamera();
        Reposition();
    }
    /// <summary>
    /// A given target replaces m_Target. The GUI camera is looked up only once.
    /// </summary>
    void InitCamera(GameObject target = null)
    {
        if (target != null)
            m_Target = target;

        // 월드 카메라와 GUI 카메라를 찾습니다.
        if (m_Target != null) m_WorldCam = NGUITools.FindCameraForLayer(m_Target.layer);
        if (m_GuiCam == null) m_GuiCam = NGUITools.FindCameraForLayer(gameObject.layer);
    }

    void Reposition()
    {
        if (m_Target != null)
        {
            var wp = m_Target.transform.position;
            // 월드 카메라의 viewport 좌표를 GUI 카메라의 worldposition으로 변환
            var gp = m_GuiCam.ViewportToWorldPoint(m_WorldCam.WorldToViewportPoint(wp));
            // Zero depth keeps the label on the UI plane.
            gp.z = 0f;
            transform.position = gp;
        }
    }

    public void SetText(string text)
    {
        if (m_Text != null)
        {
            m_Text.text = text;
        }
    }
}
