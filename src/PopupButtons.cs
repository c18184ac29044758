/*
 * A popup of stacked buttons laid out on a background sprite. AddButton instantiates a button,
 * keeps it and its sprite, animation and collider in parallel lists that share an index, and
 * resizes and restacks the background. SetShowButton queues a button index for the next Open and
 * sets whether it is enabled. Open hides every button, lays out only the queued ones, places the
 * popup next to the given object, and empties the queue. Each Open therefore needs fresh
 * SetShowButton calls first.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupButtons : BaseMonoBehaviour
{
    [SerializeField]
    private UISprite m_BG;

    List<ButtonItem> m_ButtonList = null; // 팝업에 쓰케 될 버튼들
    List<int> m_ShowButtonIdx = null; // 이번에 팝업에 보여질 버튼들의 인덱스
    List<UISprite> m_ButtonSprite = null;
    List<ButtonAnimation> m_ScaleAni = null;
    List<BoxCollider> m_BoxCollider = null;

    float m_ScrollHeight;
    float m_ScrollWidth;
    float m_ItemHeight;

    public float ScrollHeight
    {
        set { m_ScrollHeight = value; }
    }
    public float ScrollWidth
    {
        set { m_ScrollWidth = value; }
    }
    public float ItemHeight
    {
        set { m_ItemHeight = value; }
    }

    /// <summary>
    /// The lists are created on the first AddButton, so SetShowButton, ClearShowButton or Open
    /// called before any button is added hit null lists.
    /// </summary>
    public void AddButton(ButtonItem.ButtonColor color)
    {
        if (m_ButtonList == null)
        {
            m_ButtonList = new List<ButtonItem>();
            m_ShowButtonIdx = new List<int>();
            m_ButtonSprite = new List<UISprite>();
            m_ScaleAni = new List<ButtonAnimation>();
            m_BoxCollider = new List<BoxCollider>();
        }

        GameObject item = SingletonObject<UIManager>.Instance.InstantiateItem(color.ToString());
        if (item == null)   return;

        // 버튼 리스트 추가
        ButtonItem popup = item.GetComponent<ButtonItem>();
        Utility.MoveChildObject(m_BG.transform, popup.transform);
        popup.SetActive(true);
        m_ButtonList.Add(popup);
        m_ButtonSprite.Add(item.GetComponent<UISprite>());
        m_ScaleAni.Add(item.GetComponent<ButtonAnimation>());
        m_BoxCollider.Add(item.GetComponent<BoxCollider>());

        // 팝업 사이즈 조절
        int clearance = 10; // 버튼간에 간격 조절
        int button_num = 1;
        // With 2 buttons of height 50, this gives (1+2)*10 + 2*50 = 130, which is one gap more
        // than the number of buttons.
        m_BG.height = ((button_num + m_ButtonList.Count) * clearance) + (m_ButtonList.Count * popup.bg.height);

        // 리스트의 버튼 정렬
        float height = ((m_BG.height / 2) - (popup.bg.height / 2) - clearance);
        for (int i = 0; i < m_ButtonList.Count; i++)
        {
            m_ButtonList[i].transform.position = new Vector3(0, height, 0);
            height -= popup.bg.height + clearance;
        }
    }

    /// <summary>
    /// An index outside the list throws before the null check is reached.
    /// </summary>
    public void SetButtonText(int idx, string languageKey)
    {
        if (m_ButtonList[idx] != null)
        {
            m_ButtonList[idx].SetInfo(languageKey);
        }
    }

    public void ClearShowButton()
    {
        for (int i = 0; i < m_ButtonList.Count; ++i)
            m_ButtonList[i].SetActive(false);
    }

    /// <summary>
    /// A duplicate index is queued twice. A disabled button stays visible at 0.2 alpha but has no
    /// scale animation and no collider.
    /// </summary>
    public void SetShowButton(int idx, bool enable = true)
    {
        m_ShowButtonIdx.Add(idx);
        m_ButtonSprite[idx].alpha   = enable ? 1f : 0.2f;
        m_ScaleAni[idx].enabled     = enable;
        m_BoxCollider[idx].enabled  = enable;
    }

    public void Open(GameObject go)
    {
        gameObject.SetActive(true);

        ClearShowButton();

        // 버튼 위치 설정
        int clearance = 10;
        float height = 0;

        // Every shown button is sized and spaced using the first button's height.
        if (0 < m_ButtonList.Count)
        {
            int button_num = 1;
            m_BG.height = ((button_num + m_ShowButtonIdx.Count) * clearance) + (m_ShowButtonIdx.Count * m_ButtonList[0].bg.height);
            height = ((m_BG.height / 2) - (m_ButtonList[0].bg.height / 2) - clearance);
            for (int i = 0; i < m_ShowButtonIdx.Count; i++)
            {
                m_ButtonList[m_ShowButtonIdx[i]].SetActive(true);
                m_ButtonList[m_ShowButtonIdx[i]].transform.localPosition = new Vector3(0, height, 0);
                height -= m_ButtonList[m_ShowButtonIdx[i]].bg.height + clearance;
            }
        }
        // Matches the clicked object's world y, then shifts down so the popup's top edge sits
        // m_ItemHeight above that point. For example, at y -100 with a background of 130 and an
        // item height of 40, the popup moves to -125. If it falls below -m_ScrollHeight, it opens
        // upward instead, with 10 extra.
        transform.position = new Vector3(transform.position.x, go.transform.position.y, 0);
        float tempHeight = transform.localPosition.y - ((m_BG.height / 2f) - m_ItemHeight);
        if (transform.localPosition.y < -m_ScrollHeight)
            tempHeight = transform.localPosition.y + (m_BG.height / 2f - m_ItemHeight) + 10;
        transform.localPosition = new Vector3(m_ScrollWidth, tempHeight, 0);

        m_ShowButtonIdx.Clear();
    }

    /// <summary>
    /// A button index past the end is ignored without error.
    /// </summary>
    public void SetButtonAction(int buttonIdx, UIEventListener.VoidDelegate action)
    {
        if (buttonIdx < m_ButtonList.Count)
            UIEventListener.OnClickEvent(m_ButtonList[buttonIdx].gameObject, action);
    }

    void PressCancel(GameObject go)
    {
        gameObject.SetActive(false);
    }
}
