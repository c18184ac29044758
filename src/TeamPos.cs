/*
 * Converts formation positions to and from local positions under a shared static BasePos
 * transform, with stored values 70 times the local ones. Each entry point creates BasePos on first
 * use. TeamPos.Excute reads every listed PlayerPos and logs the positions as x,y pairs.
 */
using System.Collections.Generic;
using UnityEngine;

#region class PlayerPos
public class PlayerPos : BaseMonoBehaviour
{
    public Vector3 formation_pos;

    public void SetFormation()
    {
        if (TeamPos.m_BasePos == null)
        {
            TeamPos.CreateBasePos();
        }

        // Stored values are 70 times local units: (140, -210) places the player at (2, -3) under
        // BasePos.
        Vector3 form_pos = formation_pos / 70;

        Utility.MoveChildObject(TeamPos.m_BasePos, this.transform, true, false);
        localPosition = form_pos;

        this.Parent = TeamPos.m_BasePos.parent;
    }

    /// <summary>
    /// Scene 상의 Team Position을 읽어들인다.
    /// </summary>
    public Vector3 ReadFormation()
    {
        if (TeamPos.m_BasePos == null)
        {
            TeamPos.CreateBasePos();
        }
        // Parenting under BasePos first makes localPosition relative to it; the player is then
        // moved back to BasePos's parent.
        this.Parent = TeamPos.m_BasePos;


        formation_pos = this.localPosition * 70;

        this.Parent = TeamPos.m_BasePos.parent;


        return formation_pos;
    }
}
#endregion

#region class TeamPos
public class TeamPos : BaseMonoBehaviour
{
    [SerializeField]
    List<PlayerPos> m_PlayerPosList = null;
    public static Transform m_BasePos;

    public static void CreateBasePos()
    {
        m_BasePos = (new GameObject("BasePos")).transform;
        Utility.MoveChildObject(FindObjectOfType<TeamPos>().transform, m_BasePos, true, true);
        // BasePos sits 9 units below its parent's origin.
        m_BasePos.localPosition = Vector3.down * 9;
    }

    public void Excute()
    {
        if (m_PlayerPosList == null)
            return;

        /// Base_Pos List Transform이 없을 경우 생성
        if (m_BasePos == null)
        {
            CreateBasePos();
        }


        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (int i = 0; i < m_PlayerPosList.Count; i++)
        {
            var pos = m_PlayerPosList[i].ReadFormation();
            builder.AppendFormat("{0},{1}^", pos.x, pos.y);

        }

        // Drops the trailing ^, so two players log as "x1,y1^x2,y2".
        if (builder.Length > 0)
            builder.Length--;
        UnityEngine.Debug.Log(builder.ToString());
    }
}
#endregion
