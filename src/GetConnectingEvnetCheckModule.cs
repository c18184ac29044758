/*
 * When chargeTime is positive and a match-win event exists, marks its current condition as in
 * progress, updates an open event popup, refreshes the stadium event button and starts the
 * charging timer.
 */
using UnityEngine;
using SimpleJSON;

public class GetConnectingEvnetCheckModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        int chargeTime = node["chargeTime"].AsInt;

        if (0 < chargeTime)
        {
            DataManager data = DataManager.Instance;
            int matchIndex = data.GetEventType((int)EventType.CONDITION_MATCH_WIN);

            // A negative index means no match-win event, so nothing runs, not even the timer.
            if (0 <= matchIndex)
            {
                int count, maxCount;
                int index = data.GetDoingConditionIndex(matchIndex, out count, out maxCount);
                // The state only changes when both the maximum and the current count are above
                // zero.
                if ( 0 < maxCount && 0 < count)
                {
                    data.m_EventItem[matchIndex][index].setState((int)QuestState.DOING);

                    PopupEvent popup = UIManager.Instance.GetPanel<PopupEvent>(UIKey.popup_Event);
                    if ( popup )
                    {
                        popup.ChangeBtn( matchIndex, count );
                    }
                }

				StadiumPanel.SetConnectEventBtnCommand();

				// 충전중을 이제서야 보여준다.
                SystemManager.Instance.ConnectingEventTimer(chargeTime);
            }
        }
    }
}
