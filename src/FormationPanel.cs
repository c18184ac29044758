/*
 * Builds a scroll list of formation items from the formation data table, grouped under divider
 * lines by required user level, and tracks which formation the current deck uses. ShowPanel calls
 * Create, which retries itself every half second until both the data and the current deck exist.
 * The panel is shown only after creation succeeds. Selecting an item changes the deck's formation
 * locally, and EndPanel sends it to the server only when it differs from the value captured in
 * OnEnable. OnGUI resets the scroll position for its first three calls after creation and whenever
 * the anchor size changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormationPanel : BasePanel 
{
    [SerializeField]
    UIScrollView m_FormationScrollView;

    [SerializeField]
    GameObject m_DoenBtn;

    [SerializeField]
    UILabel m_FormationCount;

    [SerializeField]
    UIWidget m_StandardAnchor;

    /// <summary>
    /// Last anchor size seen by OnGUI, compared on each call to detect a layout change.
    /// </summary>
    Vector2 m_StandardSize;

    Dictionary<int, FormationItem> m_ItemList;
    Dictionary<int, Formationline> m_FormationLine;
    FormationItem m_SelectedItem;

    /// <summary>
    /// Formation number when the panel was enabled; EndPanel compares against it.
    /// </summary>
    int m_preFormation;
    bool m_isCreate;
    int m_ResizeCount;

    void OnGUI()
    {
        if (!m_StandardSize.Equals(m_StandardAnchor.localSize) || m_ResizeCount < 3)
        {   
            Debug.LogFormat("{0} ----------------> {1}", m_StandardSize, m_StandardAnchor.localSize);
            m_FormationScrollView.ResetPosition();
            m_StandardSize = m_StandardAnchor.localSize;
            m_ResizeCount++;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            m_FormationScrollView.ResetPosition();
        }    
    }

    void Awake()
    {
        m_ItemList = new Dictionary<int, FormationItem>();
        m_FormationLine = new Dictionary<int, Formationline>();
        m_StandardSize = new Vector2();
        m_isCreate = false;
    }

    void Start()
    {
        UIEventListener.OnClickEvent(m_DoenBtn, pressDoneBtn);
    }

    void OnEnable()
    {
        if (AccountManager.GetCurrentDeck != null)
            m_preFormation = AccountManager.GetCurrentDeck.formation_num;
    }

    void Create()
    {
        // The build loop runs once; later ShowPanel calls only refresh the item states through
        // Reload.
        if (m_isCreate) return;

        Dictionary<int, deck_formationinfo> infoList = Singleton<DataManager>.Instance.DeckFormationInfo;
        m_ResizeCount = 0;
        m_StandardSize = m_StandardAnchor.localSize;

        if (infoList != null && AccountManager.GetCurrentDeck != null)
        {
            int selectId = AccountManager.GetCurrentDeck.formation_num;
            // index starts at 1 and serves as the formation ID, the dictionary key and the layout
            // slot.
            int index = 1;
            int lineIndex = 0;
            int boundry = 0;

            for (int i = 0; i < infoList.Count; i++)
            {
                GameObject temp = SingletonObject<UIManager>.Instance.InstantiateItem("setFormationItem");
                Utility.MoveChildObject(m_FormationScrollView.transform, temp.transform, true, true);
                Utility.RemoveCloneByName(temp);
                temp.SetActive(true);

                // Items 1 to 4 use 2 columns, 5 to 10 use 3 columns and 11 up use 4 columns, with
                // x steps of 176 and rows 310 lower. For example, index 7 gives column (7-2)%3=2,
                // so x=-265+352=87, and row (7-2)/3=1, so y=-170-310=-480.
                if (index < 5)
                {
                    temp.transform.localPosition = new Vector3(-265f + ((index - 1) % 2) * 176f, 140f - ((index - 1) / 2) * 310f, 0f);
                }
                else if (index < 11)
                {
                    temp.transform.localPosition = new Vector3(-265f + ((index - 2) % 3) * 176f,  -170f - ((index - 2) / 3) * 310f, 0f);
                }
                else
                {
                    temp.transform.localPosition = new Vector3(-265f + ((index - 3) % 4) * 176f,  -480f - ((index - 3) / 4) * 310f, 0f);
                }
                deck_formationinfo info = Singleton<DataManager>.Instance.GetFormationData(index);
                // When the data entry is missing, index is not advanced, so the next object takes
                // the same index and position.
                if (info == null)
                    continue;
                m_ItemList.Add(index, temp.GetComponent<FormationItem>());
                for (int j = 0; j < 4; j++)
                {
                    // Each of the four cookie slots is placed from the formation setting, scaled
                    // by ConvertToFormationPos.
                    m_ItemList[index].m_Cookies[j].transform.localPosition = ConvertToFormationPos(info.setting[j]);
                }

                int level = info.user_level;
                // A divider is added whenever the level differs from the previous item's. Lines
                // sit 310 apart starting at y=228. m_FormationLine.Add throws if a level that
                // already has a line comes back after a different level.
                if (boundry != level)
                {
                    GameObject line = SingletonObject<UIManager>.Instance.InstantiateItem("formation_line");
                    Utility.MoveChildObject(m_FormationScrollView.transform, line.transform, true, true);
                    Utility.RemoveCloneByName(line);
                    line.SetActive(true);
                    Formationline item = line.GetComponent<Formationline>();
                    if (item)
                    {
                        item.m_label.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("open_formation"), level);
                        line.transform.localPosition = new Vector3(0f, 228f - lineIndex * 310f, 0f);
                        lineIndex++;
                        boundry = level;
                        m_FormationLine.Add(level, item);
                    }
                }
                m_ItemList[index].ID = index;
                m_ItemList[index].SetShopID(info.shop_id);
                m_ItemList[index].m_Panel = this;
                // Drag forwarding lets a drag that starts on a button still scroll the list.
                m_ItemList[index].SelectBtn.AddComponent<UIDragScrollView>().scrollView = m_FormationScrollView;
                m_ItemList[index].BuyBtn.AddComponent<UIDragScrollView>().scrollView = m_FormationScrollView;

                // Every item starts in the locked look; SetUp later switches the unlocked ones.
                SetItemLook(index, true);
                index++;
            }
            
            // The deck's formation number must be a key built above, or the lookup throws.
            m_ItemList[selectId].SetSelected();
            m_FormationCount.text = string.Format("{0}/{1}", AccountManager.unlockformations.Count, m_ItemList.Count);
            m_isCreate = true;
        }
        else if (!IsInvoking("Create"))
        {
            Invoke("Create", 0.5f);
            Debug.Log("invoke Create");
        }
    }

    public override void ShowPanel(System.Action action)
    {
        Create();
        if (m_isCreate)
        {
            base.ShowPanel(action);
            Reload();
        }
    }

    void updateFormationLine()
    {
        Dictionary<int, Formationline>.Enumerator enumerator = m_FormationLine.GetEnumerator();

        while (enumerator.MoveNext())
        {
            var pair = enumerator.Current;
            pair.Value.m_label.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("open_formation"), pair.Key);
        }
    }

    public void Reload()
    {
        SetUp();
        m_FormationCount.text = string.Format("{0}/{1}", AccountManager.unlockformations.Count, m_ItemList.Count);
        updateFormationLine();
    }

    void SetUp()
    {
        if (AccountManager.unlockformations != null)
        {
            for (int i = 0; i < AccountManager.unlockformations.Count; i++)
            {
                SetItemLook(AccountManager.unlockformations[i], false);
            }
            // Relies on the current deck being non-null whenever the unlocked list exists.
            m_SelectedItem = m_ItemList[AccountManager.GetCurrentDeck.formation_num];
            m_SelectedItem.SetSelected();
        }
    }

    Vector3 ConvertToFormationPos(Vector3 pos)
    {
        // Scales data coordinates by 17/70 on x and 16.7/70 on y; for example x=70 becomes 17 and
        // y=70 becomes 16.7.
        pos.x = (pos.x / 70f) * 17f;
		pos.y = (pos.y / 70f) * 16.7f;
        return pos;
    }
    
    public void ChangeSelect(GameObject go)
    {
        if (AccountManager.GetCurrentDeck != null)
        {
            FormationItem temp = go.GetComponent<FormationItem>();
            if (temp == null) return;

            // The change is only local here; EndPanel sends it to the server.
            AccountManager.GetCurrentDeck.SetFormation(temp.ID);
            temp.SetSelected();
            m_SelectedItem.ResetSelected();
            m_SelectedItem = temp;
        }
    }

    public void SetItemLook(int id, bool look = true)
    {
        // The guard assumes the keys run from 1 to Count. An id equal to Count passes, and any
        // larger id returns without change.
        if (m_ItemList.Count < id)
            return;
        // look true shows the buy and stage buttons, while false shows the use label and the
        // select button.
        m_ItemList[id].ResetSelected();
        m_ItemList[id].BuyBtn.SetActive(look);
        m_ItemList[id].UseLabel.SetActive(!look);
        m_ItemList[id].StageDisBtn.SetActive(look);
        m_ItemList[id].SelectBtn.SetActive(!look);    
    }

    void pressDoneBtn(GameObject go)
    {
        EndPanel();
    }

    public override void EndPanel()
    {
        base.EndPanel();
        
        // No request is sent when the formation is unchanged since OnEnable. On a change, the
        // cookie panel, if open, is refreshed.
        if (AccountManager.GetCurrentDeck != null && m_preFormation != AccountManager.GetCurrentDeck.formation_num)
        {
            UserDeck temp = AccountManager.GetCurrentDeck;
            Singleton<NetworkManager>.Instance.changeDeckFormation (temp.deck_num, temp.formation_num);
            CookiePanel cp = SingletonObject<UIManager>.Instance.GetPanel<CookiePanel>(UIKey.CookiePanel);
            if (cp)
            {
                cp.UpdateCookieInfo();
            }
        }
    }
}
