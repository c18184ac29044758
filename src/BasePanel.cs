/*
 * Base for UI panels: ShowPanel stores an optional end callback and activates the object, and
 * EndPanel, Inactivated or BackEvent hide it again. Each stored callback runs at most once, from
 * EndPanel or Inactivated, and EndPanel and BackEvent also remove the panel from UIManager.
 */
using UnityEngine;

public class BasePanel : BaseMonoBehaviour {
    [SerializeField]
    private bool m_isStack = false;
    protected System.Action m_endAction;
    private bool m_isSetPos = false;

    public bool isStack
    {
        get { return m_isStack; }
    }
    public virtual void ShowPanel(System.Action action)
    {
        m_endAction = action;
        this.gameObject.SetActive(true);

        // Anchoring happens only on the first show; the flag is set before the lookup, so a panel
        // with no "pos" child is not searched again.
        if (m_isSetPos == false)
        {
            m_isSetPos = true;
            Transform point = this.transform.FindChild("pos");
            if(point == null)
            {
                return;
            }
            UIWidget pos = point.GetComponent<UIWidget>();
            pos.SetAnchor(SingletonObject<UIManager>.Instance.masterPanel);
        }
    }
    public void ShowPanel()
    {
        ShowPanel(null);
    }
    public virtual void EndPanel()
    {
        if (m_endAction != null)
        {
            // Cleared before the call so that a callback which ends the panel again does not run
            // twice.
            System.Action temp = m_endAction;
            m_endAction = null;
            temp();
        }
        
        this.gameObject.SetActive(false);
        SingletonObject<UIManager>.Instance.RemovePanel(this);
        SystemManager.GarbageClear();
    }

    public virtual void Inactivated()
    {
        if (m_endAction != null)
        {
            System.Action temp = m_endAction;
            m_endAction = null;
            temp();
        }

        this.gameObject.SetActive(false);
    }

    public virtual void BackEvent()
    {
        this.gameObject.SetActive(false);
        SingletonObject<UIManager>.Instance.RemovePanel(this);
    }

    private void PressCloseBtn(GameObject go)
    {
        EndPanel();
    }
}
