/*
 * Places the cookie markers of a small formation preview from the formation's setting positions,
 * scaled down into the preview's local space.
 */
using UnityEngine;

public class LvFormationItem : BaseMonoBehaviour {

    [SerializeField]
    GameObject[] m_Cookies;
    
    public void SetInfo(int formationId)
    {
        deck_formationinfo formation = Singleton<DataManager>.Instance.GetFormationData(formationId);
        for(int i = 0; i < m_Cookies.Length; ++i)
            m_Cookies[i].transform.localPosition = ConvertToFormationPos(formation.setting[i]);
    }

    /// <summary>
    /// Scales by 17/70 on x and 16.7/70 on y, so (140, 70) maps to (34, 16.7). formation.setting
    /// needs at least as many entries as m_Cookies.
    /// </summary>
    Vector3 ConvertToFormationPos(Vector2 pos)
    {
        return new Vector3(pos.x / 70 * 17f, pos.y / 70 * 16.7f, 0f);
    }
}
