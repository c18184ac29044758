/*
 * Shows a grid of club marks and a check mark for the player's choice. CreateOpen builds the
 * items, places them and checks the given mark. ManagerOpen reopens with the club's current mark.
 * The OK button passes the checked item to the club create panel if it is active, and to the club
 * manager panel otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupClubMark : PopupBase
{
    #region inspector data

    [SerializeField] GameObject m_CheckMark;
    [SerializeField] GameObject m_OkBtn;
    [SerializeField] UIScrollView m_Scroll;

    #endregion

    #region member variable

    private List<ClubMarkItem> m_ListItem;
    private GameObject m_CurCheck;



    readonly Vector3 StartPos = new Vector3(-233, 420, 0);
    readonly Vector3 CheckPosition = new Vector3(40, -40, 0);

    readonly float AddPosX = 154f;
    readonly float AddPosY = -160f;

    #endregion



    void Awake()
    {
        UIEventListener.OnClickEvent(m_OkBtn, PressOKBtn);
    }

    #region member method

    /// <summary>
    /// Lets mark items report a tap. It does nothing when the popup is not registered.
    /// </summary>
    public static void CheckMarkCommand(GameObject markItem)
    {
        PopupClubMark popup = SingletonObject<UIManager>.Instance.GetPanel<PopupClubMark>(UIKey.popup_select_mark);
        if (popup)
        {
            popup.Checking(markItem);
        }
    }

    public void CreateOpen(int curMark)
    {
        m_ListItem = new List<ClubMarkItem>();

        GameObject go;
        ClubMarkItem item;

        UIManager instance = SingletonObject<UIManager>.Instance;

        for (var i = 0; i < StaticData.club_max_mark_count; i++)
        {
            go = instance.InstantiateItem("Club_mark_item");
            Utility.RemoveCloneByName(go);
            Utility.MoveChildObject(this.m_Scroll.transform, go.transform, true, true);
            item = go.GetComponent<ClubMarkItem>();
            if (item == null)
            {
                // An item without ClubMarkItem stops the loop, so later marks are not created.
                break;
            }
            item.SetInfo(i + 1, m_Scroll);
            // The grid has four columns. For example, i = 5 is column 1, row 1, giving (-233+154,
            // 420-160) = (-79, 260, 0).
            go.transform.localPosition = StartPos + new Vector3(AddPosX * (i % 4), AddPosY * (i / 4), 0f);
            m_ListItem.Add(item);
            go.SetActive(true);
        }

        // A mark number past the built items falls back to mark 1.
        if (curMark - 1 >= m_ListItem.Count)
        {
            curMark = 1;
        }

        Checking(m_ListItem[curMark - 1].gameObject);

        ShowPanel();
    }

    public void ManagerOpen()
    {
        ShowPanel();
        // Relies on m_ListItem built by an earlier CreateOpen, and uses the club's mark number
        // starting at 1.
        Checking(m_ListItem[AccountManager.club.mark - 1].gameObject);
    }

    public void Checking(GameObject item)
    {
        if (item != null)
        {
            m_CheckMark.transform.localPosition = item.transform.localPosition + CheckPosition;
            m_CurCheck = item;
        }
    }

    void PressOKBtn(GameObject go)
    {
        BasePanel panel = SingletonObject<UIManager>.Instance.GetPanel(UIKey.Club_Create_Panel);
        if (panel && panel.gameObject.activeInHierarchy)
        {
            ClubCreatePanel.SelectMarkCommand(m_CurCheck);
        }
        else
        {
            ClubManagerPanel.ChangeMarkCommand(m_CurCheck);
        }

        EndPanel();
    }

    #endregion
}
