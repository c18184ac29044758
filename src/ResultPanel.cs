/*
 * Drives the end-of-match result screen. ShowPanel resets the club and reward widgets to a
 * no-reward state, then defers the actual showing through WaitShowPanel, which holds until the
 * goal panel closes. updateInfo(GameResultInfo) fills in the oven, gold and trophy rewards and
 * calls updateInfo(int). That call waits the same way, then UpdateInfoEnumerator sets the
 * win/lose/draw images, names, goal-point animations and fireworks. Both waits share the
 * m_isRequestShow flag, so ShowPanel is ignored while either is pending; pressOkBtn stops the
 * fireworks, hands any granted oven to AccountManager and leaves the game scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ResultPanel : BasePanel
{
    public UILabel[] playerName;
    public UILabel[] clubName;
	public GameObject okBtn;
    public UISprite[] imgResult;
    public UILocalize[] imgResultLocalize;
    public Animator[] goalPoint;

    /// <summary>
    /// Each entry's command is set to PlayGoalPointSound in Start, so these animations play the
    /// goal-point sound.
    /// </summary>
    [SerializeField] private AnimationPanel[] m_GoalPointAnimation;

    [SerializeField] private GameObject m_MsgBtn;
    [SerializeField] private GameObject m_GoldRewardObj;
    [SerializeField] private UISprite m_OvenSprite;
    [SerializeField] private UISprite m_CoinSprite;
    [SerializeField] private UISprite m_CoinIconSprite;
    [SerializeField] private UILabel m_OvenNameLabel;
    [SerializeField] private UILabel m_tropyCountLabel;
    [SerializeField] private UILabel m_CoinLabel;
    [SerializeField] private UILabel m_FullGoldLabel;
    /// <summary>
    /// Animator trigger chosen by UpdateInfoEnumerator from the result and fired only at the end of
    /// that coroutine, 2.3 s after it starts.
    /// </summary>
    string strResultTrigger;
    private List<GameObject> m_Ef;

    [SerializeField]
    private UISprite m_myClubMark;
    [SerializeField]
    private UISprite m_otherClubMark;
    [SerializeField]
    private UILabel m_myClubName;
    [SerializeField]
    private UILabel m_otherClubName;

    /// <summary>
    /// Set in updateInfo when an oven is granted; pressOkBtn reads it, reports the reward and
    /// clears it.
    /// </summary>
    private bool m_getReward { get; set; }

    /// <summary>
    /// Oven type of the granted reward, copied to AccountManager.getRewardType when OK is pressed.
    /// </summary>
    private int m_RewardType = 0;
    /// <summary>
    /// True while a WaitShowPanel coroutine is waiting; makes ShowPanel return early.
    /// </summary>
    private bool m_isRequestShow = false;

    void Start () 
    {
        UIEventListener.OnClickEvent( okBtn, pressOkBtn );
        UIEventListener.OnClickEvent( m_MsgBtn, pressMsgBtn );
        for (int i = 0; i < m_GoalPointAnimation.Length; i++)
        {
            m_GoalPointAnimation[i].command = PlayGoalPointSound;
        }
        m_MsgBtn.SetActive(false);
	}

    /// <summary>
    /// Keeps ShowFireWork's loop running; pressOkBtn clears it to end the loop.
    /// </summary>
    private bool m_EfLoop;
    /// <summary>
    /// Firework effect currently taken from EffectManager; it is returned with Push before a new
    /// one is taken and when OK is pressed.
    /// </summary>
    private EffectBehaviour m_Effect;

    public override void ShowPanel(Action action)
    {
        // Ignores repeated calls while the panel is already visible or a deferred show is still
        // pending.
        if (gameObject.activeInHierarchy || m_isRequestShow)
            return;

        m_MsgBtn.SetActive(false);

        SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.ReadyPanel);

        InGameUI.StopTurnCountDownCommand();
        SingletonObject<GameManager>.Instance.PushChangeFlowStateJob(this, FlowState.TURN_TIME_OUT);

        // Hides all four club widgets first; SetUserInfo and SetOtherInfo turn back on only the
        // side that has a name and a nonzero mark, so a side without club data stays blank.
        DisableClubInfo();

        SetUserInfo(AccountManager.club.name, AccountManager.club.mark);
        // Local games have no remote opponent, so both sides show the local club.
        if( GameManager.m_GameMode == eGameMode.LOCAL )
        {
            SetOtherInfo(AccountManager.club.name, AccountManager.club.mark);
        }
        else
        {
            SetOtherInfo(BaseMode.m_OtherUserInfo.club_name, BaseMode.m_OtherUserInfo.club_mark);
        }
        InGameUI ingameUI = SingletonObject<UIManager>.Instance.GetPanel<InGameUI>(UIKey.ingame);
        if (ingameUI)
        {
            ingameUI.m_MsgBtn.SetActive(false);
        }
        else
        {
            Debug.LogError("ingame Panel이 없습니다.");
        }

        // Runs on the UIManager rather than this panel because this panel's GameObject is not
        // active here, and Unity cannot start a coroutine on an inactive object.
        SingletonObject<UIManager>.Instance.StartCoroutine(WaitShowPanel(() =>
        {
            base.ShowPanel(action);
            SingletonObject<SoundManager>.Instance.PlayFX("fx_game_end");

            // Rewinds the panel animator to time 0 and stops both goal-point animators so the
            // result plays from the beginning.
            animator.ForceStateNormalizedTime(0f);
            animator.StopPlayback();
            goalPoint[0].StopPlayback();
            goalPoint[1].StopPlayback();
        }));

        // Goal-point markers stay hidden until UpdateInfoEnumerator turns them on by goal count.
        goalPoint[0].gameObject.SetActive(false);
        goalPoint[1].gameObject.SetActive(false);

        // Default no-reward state; updateInfo overrides these widgets when the result carries
        // rewards.
        m_GoldRewardObj.SetActive(false);
        m_FullGoldLabel.gameObject.SetActive(true);
        m_FullGoldLabel.text = Singleton<DataManager>.Instance.GetLanguage("not_reward");

        // Alphas go back to 1 because updateInfo dims these sprites to 0.5 for a full slot or full
        // gold.
        m_CoinSprite.alpha = 1.0f;
        m_OvenSprite.alpha = 1.0f;
        m_CoinSprite.SetActive(false);
        m_OvenSprite.SetActive(false);

        m_CoinLabel.text = "0";
        m_CoinSprite.spriteName = "img_coin_03";
        m_OvenNameLabel.text = Singleton<DataManager>.Instance.GetLanguage("not_reward");

        SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.popup_loading);

        // 모든 플레이어의 원과 게이지 숨기기
        BaseMode.DoActionOfAll( ( player ) =>
        {
            player.ActiveCircle( false );
            player.ShowGuage( false );
        } );
    }

    /// <summary>
    /// Leaves the widgets hidden by DisableClubInfo when the name is null or empty or the mark is
    /// 0.
    /// </summary>
    private void SetUserInfo(string name, int mark)
    {
        if (string.IsNullOrEmpty(name) || mark == 0)
        {
            return;
        }

        m_myClubName.gameObject.SetActive(true);
        m_myClubMark.gameObject.SetActive(true);

        m_myClubName.text = name;
        m_myClubMark.spriteName = SpriteName.ClubMark(mark);
    }

    /// <summary>
    /// Same rule as SetUserInfo, for the opponent side.
    /// </summary>
    private void SetOtherInfo(string name, int mark)
    {
        if (string.IsNullOrEmpty(name) || mark == 0)
        {
            return;
        }

        m_otherClubName.gameObject.SetActive(true);
        m_otherClubMark.gameObject.SetActive(true);

        m_otherClubName.text = name;
        m_otherClubMark.spriteName = SpriteName.ClubMark(mark);
    }

    private void DisableClubInfo()
    {
        m_myClubName.gameObject.SetActive(false);
        m_myClubMark.gameObject.SetActive(false);
        m_otherClubName.gameObject.SetActive(false);
        m_otherClubMark.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the shared m_isRequestShow flag, polls once per frame while the goal panel is active,
    /// then runs action and clears the flag. With no goal panel, or one already inactive, action
    /// runs at once inside the StartCoroutine call.
    /// </summary>
    private IEnumerator WaitShowPanel(Action action)
    {
        m_isRequestShow = true;
        var panel = SingletonObject<UIManager>.Instance.GetPanel(UIKey.GoalPanel);
        if (panel)
        {
            while (panel.gameObject.activeInHierarchy)
            {
                yield return null;
            }
        }
        action();
        m_isRequestShow = false;
    }

    /// <summary>
    /// Calls updateInfo(int) first, which resets the trophy label and schedules the result
    /// animation; the reward widgets below are set right away rather than after that wait.
    /// </summary>
    public void updateInfo(GameResultInfo node)
    {
        updateInfo((int)node.result);

        var dataManager = Singleton<DataManager>.Instance;
        var rewardInfo = node.m_RewardList;
        var myTeamTrophy = 0;

        if (node.reward_oven_type != 0)
        {
            m_CoinSprite.SetActive(true);
            m_OvenSprite.SetActive(true);

            // With no free slot the oven is shown greyed at half alpha with the full_slot text,
            // and no reward is recorded. Otherwise one slot is used up and the oven type is kept
            // for pressOkBtn.
            if (AccountManager.emptySlotCount == 0)
            {
                m_OvenSprite.spriteName = "img_oven_limit";
                m_OvenSprite.alpha = 0.5f;
                m_OvenNameLabel.text = dataManager.GetLanguage("full_slot");
            }
            else
            {
                m_getReward = true;
                AccountManager.emptySlotCount--;
                m_OvenSprite.spriteName = SpriteName.Oven((OvenType)node.reward_oven_type);
                m_RewardType = node.reward_oven_type;
                m_OvenNameLabel.text = Singleton<DataManager>.Instance.GetLanguage("oven");
            }

            myTeamTrophy = AccountManager.winPoint;
        }
        else
        {
            myTeamTrophy = -AccountManager.losePoint;
        }

        // Only GOLD and L_POINT entries are handled; other reward types are skipped.
        for (int i = 0; i < rewardInfo.Count; i++)
        {
            var reward = rewardInfo[i];

            switch ((CostType)reward.reward_item_type)
            {
                case CostType.GOLD:
                    {
                        // A true return from SetRewardGold shows the full-gold text and a dimmed
                        // limit coin; false shows the gold row with the amount, e.g. 150 as "150".
                        if (AccountManager.SetRewardGold(AccountManager.gold, reward.reward_item_num) == true)
                        {
                            m_FullGoldLabel.text = dataManager.GetLanguage("full_gold");
                            m_CoinSprite.spriteName = "img_coin_limit";
                            m_CoinSprite.alpha = 0.5f;
                        }
                        else
                        {
                            m_GoldRewardObj.SetActive(true);
                            m_FullGoldLabel.gameObject.SetActive(false);
                            m_CoinLabel.text = reward.reward_item_num.ToString();
                        }
                    }
                    break;

                case CostType.L_POINT:
                    {
                        // Positive values get a leading plus sign: 12 gives "+12", -5 gives "-5"
                        // and 0 gives "0".
                        m_tropyCountLabel.text = string.Format("{0}{1}", reward.reward_item_num > 0 ? "+" : string.Empty, reward.reward_item_num);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Resets the trophy label, then waits for the goal panel through WaitShowPanel before starting
    /// UpdateInfoEnumerator on this panel.
    /// </summary>
    public void updateInfo( int result )
    {
        SetRewardReset();
        SingletonObject<UIManager>.Instance.StartCoroutine(WaitShowPanel(() =>
        {
            StartCoroutine(UpdateInfoEnumerator(result));
        }));
    }
    

    /// <summary>
    /// A result of 0 is a draw, 1 a win for the local side (index 0) and 2 a win for the other side
    /// (index 1); any other value leaves the image keys and trigger as they were. After 0.8 s it
    /// shows the goal markers, and 1.5 s later it clears the win and lose points and fires
    /// strResultTrigger.
    /// </summary>
    IEnumerator UpdateInfoEnumerator( int result )
    {
        // 준비화면 숨기기
        var ready = SingletonObject<UIManager>.Instance.GetPanel<ReadyPanel>(UIKey.ReadyPanel);
        if (ready && ready.gameObject.activeInHierarchy)
        {
            ready.SetActive(false);
        }
        m_MsgBtn.SetActive(false);

        var manager = SingletonObject<GameManager>.Instance;

        switch( result )
        {
            case 0:
                imgResultLocalize[0].key = imgResultLocalize[1].key = SpriteName.draw;
                strResultTrigger = "resultEnd";
                SingletonObject<SoundManager>.Instance.PlayBGM("bgm_game_draw", false);
               
                break;

            case 1:
                imgResultLocalize[0].key = SpriteName.win;
                imgResultLocalize[1].key = SpriteName.lose;
				SingletonObject<SoundManager>.Instance.PlayBGM("bgm_game_win", false);
				strResultTrigger = "resultEndP1";
                // Only AI and MULTI games add to win_count; local games do not.
                if( GameManager.m_GameMode == eGameMode.AI || GameManager.m_GameMode == eGameMode.MULTI )
                {
                    AccountManager.win_count++;
                }
                // Fireworks use the winning side's colour: blue for result 1 and red for result 2,
                // with none for a draw.
                StartCoroutine( ShowFireWork( Team_Color.blue ) );
                break;

            case 2:
                imgResultLocalize[0].key = SpriteName.lose;
                imgResultLocalize[1].key = SpriteName.win;
				SingletonObject<SoundManager>.Instance.PlayBGM("bgm_game_lose", false);
				strResultTrigger = "resultEndP2";
                StartCoroutine( ShowFireWork( Team_Color.red ) );
                break;
        }

        // Refreshes both result images after their keys change.
        imgResultLocalize[0].OnLocalize();
        imgResultLocalize[1].OnLocalize();

        if( GameManager.m_GameMode == eGameMode.LOCAL)
        {
            playerName[0].text = Singleton<DataManager>.Instance.GetLanguage("offline_blue");
            clubName[0].text = AccountManager.club.name;
            playerName[1].text = Singleton<DataManager>.Instance.GetLanguage("offline_red");
            clubName[1].text = AccountManager.club.name;
        }
        else
        { 
            playerName[0].text = AccountManager.nick_name;
            clubName[0].text = AccountManager.club.name;
            playerName[1].text = BaseMode.m_OtherUserInfo.nick_name;
            clubName[1].text = BaseMode.m_OtherUserInfo.club_name;
        }


        animator.SetTrigger( "resultStart" );
		SetActive( true );

        yield return new WaitForSeconds( 0.8f );

        // A side's marker is shown only when that side scored at least one goal.
        goalPoint[0].gameObject.SetActive(BaseMode.m_PlayerGoals == 0 ? false : true);
        goalPoint[1].gameObject.SetActive(BaseMode.m_OpponentGoals == 0 ? false : true);

        var LeagueOvenPoint = BaseMode.m_PlayerGoals;

        Debug.Log(BaseMode.m_GameEndType+"  BaseMode.m_GameEndType");

        // When the game ended by COOKIE_DESTRUCT, the winner's marker is forced on and shows goal3
        // while the other side shows its real count. For example, a win against 1 opponent goal
        // sets goal3 and goal1_other. Any result other than 1, a draw included, takes the else
        // branch.
        if (BaseMode.m_GameEndType == GAME_END_TYPE.COOKIE_DESTRUCT)
        {
            if(result == 1)
            {
                goalPoint[0].gameObject.SetActive(true);
                goalPoint[0].SetTrigger("goal3");
                goalPoint[1].SetTrigger( string.Format( "goal{0}_other", BaseMode.m_OpponentGoals ) );
                LeagueOvenPoint = 3;
            }
            else
            {
                goalPoint[1].gameObject.SetActive(true);

                goalPoint[0].SetTrigger(string.Format("goal{0}", BaseMode.m_PlayerGoals));
                goalPoint[1].SetTrigger("goal3_other");
            }
        }
        else
        {
            // Otherwise each side with goals gets its own trigger, e.g. 2 player goals sets goal2.
            if (BaseMode.m_PlayerGoals != 0)
            {
                goalPoint[0].SetTrigger(string.Format("goal{0}", BaseMode.m_PlayerGoals));
            }

            if (BaseMode.m_OpponentGoals != 0)
            {
                goalPoint[1].SetTrigger(string.Format("goal{0}_other", BaseMode.m_OpponentGoals));
            }
        }

        // Both player-out end types show the opponent network error notice.
        if (BaseMode.m_GameEndType == GAME_END_TYPE.PLAYER_OUT || BaseMode.m_GameEndType == GAME_END_TYPE.PLAYER_OUT_BEFORE_COIN_FLIP)
        {
            // 상대가 네트워크 에러로 인하여 종료 되었음.
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(Singleton<DataManager>.Instance.GetLanguage("opponent_network_error"), null);
        }

        yield return new WaitForSeconds( 1.5f );

        // Cleared only after the full 2.3 s sequence; updateInfo(GameResultInfo) has already read
        // them synchronously by then.
        AccountManager.losePoint = 0;
        AccountManager.winPoint = 0;

        animator.SetTrigger(strResultTrigger);
    }


    // 불꽃놀이
    IEnumerator ShowFireWork( Team_Color color )
    {
        // Marked active before anything else so pressOkBtn can stop the loop later.
        m_EfLoop = true;
        // Returns a firework still held from an earlier call to the pool before taking a new one.
        if( m_Effect )
        {
            SingletonObject<EffectManager>.Instance.Push( m_Effect );
        }

        m_Effect = SingletonObject<EffectManager>.Instance.GetEffect( "fx_firecracker", Vector3.zero );
		WaitForSeconds wait = new WaitForSeconds( 1f );
		if( m_Effect == null )
		{
			yield break;
		}
        // Once per second moves the effect to a random point, with x in -2.5..2.5 and y in -8..8,
        // and replays it in the team colour until m_EfLoop is cleared.
        while( m_EfLoop )
        {
            Vector3 randPosition = new Vector3( UnityEngine.Random.Range( -2.5f, 2.5f ), UnityEngine.Random.Range( -8f, 8f ), 0f );
            m_Effect.Position = randPosition;
            m_Effect.ShowEffectObject( null, null, color );
			yield return wait;
        }
    }

    private void SetActiveMagBtn()
    {
        if (GameManager.m_GameMode != eGameMode.LOCAL)
        {
            m_MsgBtn.SetActive(true); 
        }
    }

    private void SetRewardReset()
    {
        m_tropyCountLabel.text = "0";
    }

	/// <summary>
	/// Closes the chat list, stops the fireworks and returns the effect, then ends the panel before
	/// reporting the reward and leaving the game scene.
	/// </summary>
	void pressOkBtn( GameObject go )
	{
        SingletonObject<UIManager>.Instance.HidePanel(UIKey.popup_chatlist);

        animator.SetTrigger("ingame_result_01");
        m_EfLoop = false;
        SingletonObject<EffectManager>.Instance.Push(m_Effect);
        m_Effect = null;
        EndPanel();

        // Hands a granted oven to AccountManager and clears the flag, so a second press does not
        // report it again.
        if (m_getReward)
        {
            m_getReward = false;
            AccountManager.isGetReward = true;
            AccountManager.getRewardType = m_RewardType;
        }

        Singleton<NetworkManager>.Instance.GetLeagueOvenCount();
        SingletonObject<GameManager>.Instance.OnExitGameSceneEvent();

        // Counts every press; on the 5th, 10th, 15th and so on a store review is requested.
        if (++AccountManager.total_count % 5 == 0)
        {
            SingletonObject<AlvaraManager>.Instance.CallRequestStoreReview();
        }
    }

    private void pressMsgBtn(GameObject go)
    {
        SingletonObject<UIManager>.Instance.OpenPanel<PopupChat>(UIKey.popup_chatlist).openChatMenu(1);
    }

    /// <summary>
    /// Assigned as the command of each goal-point animation in Start.
    /// </summary>
    private void PlayGoalPointSound()
    {
        SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_levelup");
    }
}
