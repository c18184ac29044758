/*
 * Plays a looping finger-pointing animation at a given local position. Only for animation index 3
 * it also shows a post button with a count and a dim button. Both buttons close the panel, and the
 * post button first requests the inventory over the network.
 */
using UnityEngine;

public class FingerGuide : BasePanel {
    [SerializeField]
    SkeletonAnimation m_Animation;

    [SerializeField]
    GameObject m_PostBtn;

    [SerializeField]
    GameObject m_DimBtn;

    [SerializeField]
    UILabel m_PostCount;

    void Start()
    {
        UIEventListener.OnClickEvent(m_PostBtn, PressPostBtn);
        UIEventListener.OnClickEvent(m_DimBtn, PressDimBtn);
    }

    public void PlayAnimation(int i, Vector3 pos)
    {
        ShowPanel(null);
        m_Animation.AnimationName = null;
        // The D2 format pads the index to two digits, so index 3 plays "finger_03".
        m_Animation.AnimationName = string.Format("finger_{0:D2}", i);
        m_Animation.loop = true;
        m_Animation.transform.localPosition = pos;
        if (i == 3)
        {
            m_PostCount.text = Singleton<DataManager>.Instance.m_NewCountList[3][0].ToString();
            m_PostBtn.SetActive(true);
            m_DimBtn.SetActive(true);
        }
        else
        {
            m_PostBtn.SetActive(false);
            m_DimBtn.SetActive(false);
        }
    }

    void PressPostBtn(GameObject go)
    {
        Singleton<NetworkManager>.Instance.GetInventory();
        EndPanel();
    }

    void PressDimBtn(GameObject go)
    {
        EndPanel();
    }
}
