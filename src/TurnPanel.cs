/*
 * Shows the turn banner, with blue/red team labels in local games and your/enemy turn labels
 * otherwise. It then plays the P1 or P2 turn animation by whose turn it is and passes Inactivated
 * to the animation check.
 */
using UnityEngine;
using System;

public class TurnPanel : BasePanel {

    [SerializeField]
    private UILabel m_YourLabel = null;
    [SerializeField]
    private UILabel m_EnemyLabel = null;

    public override void ShowPanel(Action action)
    {
        base.ShowPanel(action);

        // Grade 0 skips the banner: the panel is shown and then ended at once.
        if (BaseMode.m_Rule.league_grade == 0)
        {
            EndPanel();
            return;
        }

        if( GameManager.m_GameMode == eGameMode.LOCAL )
        {
            m_YourLabel.text = Singleton<DataManager>.Instance.GetLanguage("blue_team");
            m_EnemyLabel.text = Singleton<DataManager>.Instance.GetLanguage("red_team");
        }
        else
        {
            m_YourLabel.text = Singleton<DataManager>.Instance.GetLanguage("your_turn");
            m_EnemyLabel.text = Singleton<DataManager>.Instance.GetLanguage("enemy_turn");
        }

        animator.ForceStateNormalizedTime(0f);
        StartCoroutine(Utility.CheckStopAnimationEnumerator(animator, (BaseMode.m_MyTurn) ? "Turn_ani_P1" : "Turn_ani_P2", Inactivated));
    }
}
