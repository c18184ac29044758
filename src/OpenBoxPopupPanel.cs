/*
 * Runs the oven box opening popup, which reveals the rewards from a server JSON list one at a
 * time. OpenCommand opens the panel and calls SetInfo. SetInfo builds a queue with non-cookie
 * rewards first and cookies after, loads the oven skeleton, and starts OpenAni. Each reveal reads
 * the head of the queue, fills the labels, removes the entry and plays the oven "open" clip. That
 * clip's Complete callback starts the appear tweens and the effect clip, and the effect's Complete
 * callback snaps everything to its end state. Close taps are gated by m_isStartEnd and m_isEvent:
 * they speed up a running reveal, start the next one, or close the panel when the queue is empty.
 */
using System;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class OpenBoxPopupPanel : PopupBase
{
    [SerializeField] UILabel m_GoodsNameLabel;
    [SerializeField] UILabel m_GoodsTypeLabel;
    [SerializeField] UISprite m_GoodsSprite;
    [SerializeField] UISprite m_CookieTypeSprite;
    [SerializeField] UISprite m_LvSprite;
    [SerializeField] UISprite m_expSprite;
    [SerializeField] UISprite m_expBGSprite;

    [SerializeField] UILabel m_GoodsCountLabel;
    [SerializeField] UILabel m_LevelLabel;
    [SerializeField] UILabel m_ExpLabel;   

    [SerializeField] UILabel m_OvenCountLabel;
    [SerializeField] UILabel m_GoldLabel;
    [SerializeField] UILabel m_JewelLabel;

    [SerializeField] UISlider m_ExpSlider;
    [SerializeField] SkeletonAnimation m_OvenAnimator;
    [SerializeField] SkeletonAnimation m_CookieEffect;

    /// <summary>
    /// Widgets faded as a group: set to 0 at the start of each reveal and back to 1 in EndSetting.
    /// </summary>
    [SerializeField] UIWidget[] m_alphaEventWidget;

    /// <summary>
    /// Picks the oven skeleton. It is either looked up from oven data or taken directly from
    /// oven_id when id_equal_type is true.
    /// </summary>
    int m_OvenType;
    int m_Gold;
    int m_Jewel;
    /// <summary>
    /// True from the start of a reveal until the effect's Complete callback runs EndSetting. While
    /// it is true, a close tap speeds up the animations instead of advancing.
    /// </summary>
    bool m_isEvent;

    PoolObject m_BeforeEffect;
    TweenScale m_GoodsScale;
    TweenPosition m_GoodsPos;
    TweenAlpha m_GoodsAlpha;

    /// <summary>
    /// Queue of rewards not yet shown. Index 0 is removed on each reveal, and the list is set to
    /// null by EndPanel.
    /// </summary>
    List<reward_info> m_RewardList;
    /// <summary>
    /// Reward currently on screen. Both effect callbacks read it again to work out the rarity.
    /// </summary>
    reward_info m_CurRewardInfo;

    /// <summary>
    /// Stays false until the "start" clip has played for one second, so close taps before that are
    /// ignored.
    /// </summary>
    bool m_isStartEnd;
    [SerializeField] Vector3 m_AddEffectPos;

    /// <summary>
    /// One parsed entry of the reward JSON: its cost type, item id and amount.
    /// </summary>
    private class reward_info
    {
        public CostType type;
        public ushort id;
        public int count;

        public reward_info(CostType _type, ushort _id, int _count)
        {
            this.type = _type;
            this.id = _id;
            this.count = _count;
        }
    }

    /// <summary>
    /// When id_equal_type is true, oven_id is used as the oven type itself rather than as an oven
    /// data id. func is passed through to UIManager.OpenPanel.
    /// </summary>
    public static OpenBoxPopupPanel OpenCommand(JSONNode node, int oven_id, bool id_equal_type = false, System.Action func = null)
    {
        OpenBoxPopupPanel popup = SingletonObject<UIManager>.Instance.OpenPanel<OpenBoxPopupPanel>(UIKey.popup_open_box, func);
        popup.SetInfo(node, oven_id, id_equal_type);
        return popup;
    }

    protected override void Start ()
    {
        base.Start();
        // The goods tweens are cached once here and later driven by AppearAnimationEnumerator and
        // EndSetting.
        m_GoodsScale = m_GoodsSprite.GetComponent<TweenScale>();
        m_GoodsPos   = m_GoodsSprite.GetComponent<TweenPosition>();
        m_GoodsAlpha = m_GoodsSprite.GetComponent<TweenAlpha>();
    }

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(action);
        // Clears per-open state. The remaining-count label stays hidden until the first reveal
        // shows it.
        m_Gold = m_Jewel = 0;
        m_isStartEnd = false;
        m_BeforeEffect = null;
        SetWidgetAlpha(0f);
        m_OvenCountLabel.Parent.gameObject.SetActive(false);

        SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_oven);
    }

    public void SetInfo(JSONNode rewardNode, int oven_id, bool id_equal_type = false)
    {
        // A null node returns before the queue is built and before OpenAni starts.
        if(rewardNode == null)
            return;
        m_RewardList = new List<reward_info>();
        List<reward_info> BoostList = new List<reward_info>();

        for (int i = 0; i < rewardNode.Count; i++)
        {
            var node_i = rewardNode[i];

            // Each element must supply "id", "amount" and "cost_type". The cost type is read as an
            // int and narrowed to a byte before the enum cast.
            ushort id = node_i["id"].Asushort;
            int count = node_i["amount"].AsInt;
            CostType type = (CostType)(byte) node_i["cost_type"].AsInt;

            if (type == CostType.COOKIE)
            {
                BoostList.Add(new reward_info(type, id, count));
            }
            else
            {
                m_RewardList.Add(new reward_info(type, id, count));
            }
        }
       
        // Cookies are reversed and then appended. For example, [cookie A, gold, cookie B] becomes
        // gold, cookie B, cookie A.
        BoostList.Reverse();
        m_RewardList.AddRange(BoostList);

        if (!id_equal_type)
        {
            var ovendata = Singleton<DataManager>.Instance.GetOvenData(oven_id);
            this.m_OvenType = (byte)ovendata.type;

            // Oven type 2 resets AccountManager.m_LeagueOvenCount, but only when the type comes
            // from the oven data lookup.
            if (m_OvenType == 2)
            {
               AccountManager.m_LeagueOvenCount = 0;
            }
        }
        else
        {
            this.m_OvenType = oven_id;    
        }


        // The skeleton asset is swapped for this oven type, and Reset rebuilds the animator from
        // it.
        m_OvenAnimator.skeletonDataAsset = SingletonObject<ResourceManager>.Instance.LoadSkeletonDataAsset(SpineName.oven(m_OvenType));
        m_OvenAnimator.Reset();
        
        m_CookieEffect.SetActive(false);
        // Clears the goods display so no reward from a previous open shows while the "start" clip
        // plays.
        m_GoodsCountLabel.text = m_GoodsNameLabel.text = string.Empty;
        m_GoodsSprite.spriteName = string.Empty;
        m_CookieTypeSprite.spriteName = string.Empty;
        
        m_GoldLabel.Parent.gameObject.SetActive(false);
        m_JewelLabel.Parent.gameObject.SetActive(false);
        m_GoodsTypeLabel.SetActive(false);
        m_ExpSlider.Parent.gameObject.SetActive(false);

        // At first this holds the full reward count. StartOpenAnimation lowers it as entries leave
        // the queue.
        m_OvenCountLabel.text = m_RewardList.Count.ToString();

        StartCoroutine(OpenAni());
    }

    IEnumerator OpenAni()
    {
        // Waits one frame, plays "start" at normal speed, waits one second, then allows taps and
        // reveals the first reward without a tap.
        yield return null;
        m_OvenAnimator.AnimationName = "start";
        m_OvenAnimator.timeScale = 1f;
        SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_oven_start");
        yield return new WaitForSeconds(1f);
        m_isStartEnd = true;// 바로 창눌러질수있는것 대비

        StartOpenAnimation();
    }

    protected override void PressCloseBtn(GameObject go)
    {
        if (m_isStartEnd == false) return;

        // With no reveal running, a null or empty queue closes the panel.
        if (m_isEvent == false)
        {
            if (m_RewardList == null || m_RewardList.Count == 0)
            {
                EndPanel();
                return;
            }
        }

        // During a reveal, the oven and effect clips run five times faster so the reveal finishes
        // sooner. The Complete callbacks still fire, and CompleteCookieEffect resets the effect
        // speed to 1. Otherwise the next queued reward is revealed.
        if (m_isEvent || m_RewardList.Count == 0)
        {
            m_OvenAnimator.timeScale = 5f;
            m_CookieEffect.timeScale = 5f;
        }
        else
        {
            StartOpenAnimation();
        }
    }

    /// <summary>
    /// Requires at least one entry in m_RewardList, because index 0 is read directly.
    /// </summary>
    void StartOpenAnimation()
    {
        m_GoodsNameLabel.Parent.gameObject.SetActive(false);
        HideCookieEffect();
        m_GoodsScale.SetActive(false);
        m_OvenAnimator.state.SetAnimation(0, "open", false);
        m_OvenAnimator.timeScale = 1f;
        // CompleteOpenAnimation removes itself on its first call, so it is added again for every
        // reveal.
        m_OvenAnimator.state.Complete += CompleteOpenAnimation;

        m_isEvent = true;

        reward_info reward = m_RewardList[0];
        m_CurRewardInfo = reward;

        bool isCookie = reward.type == CostType.COOKIE;
        // Gold and jewel balances appear only for non-cookie rewards. The gold and jewel cases
        // below then hide the other currency's label.
        m_GoldLabel.Parent.gameObject.SetActive(!isCookie);
        m_JewelLabel.Parent.gameObject.SetActive(!isCookie);

        switch (reward.type)
        {
            case CostType.GOLD:
                m_GoodsNameLabel.text = Singleton<DataManager>.Instance.GetLanguage("gold");
                m_GoodsSprite.spriteName = SpriteName.coin_ani;
                m_CookieTypeSprite.spriteName = string.Empty;
                m_Gold = reward.count;

                // Shows the account's current balance, not the reward amount.
                m_GoldLabel.text = Utility.castCashRest(AccountManager.gold);
                m_JewelLabel.parent.gameObject.SetActive(false);

                Utility.SetSpriteWidth(m_GoodsSprite, 280);
                break;
            case CostType.JEWEL:
                m_GoodsNameLabel.text = Singleton<DataManager>.Instance.GetLanguage("jewelry");
                m_GoodsSprite.spriteName = SpriteName.dia_ani;
                m_CookieTypeSprite.spriteName = string.Empty;
                m_Jewel = reward.count;

                m_JewelLabel.text = Utility.castCashRest(AccountManager.jewel);
                m_GoldLabel.parent.gameObject.SetActive(false);

                Utility.SetSpriteWidth(m_GoodsSprite, 280);
                break;
            // L_POINT and EXP rewards both show the "point" name and no goods sprite.
            case CostType.L_POINT:
                m_GoodsNameLabel.text = Singleton<DataManager>.Instance.GetLanguage("point");
                m_GoodsSprite.spriteName = string.Empty;
                m_CookieTypeSprite.spriteName = string.Empty;
                break;
            case CostType.EXP:
                m_GoodsNameLabel.text = Singleton<DataManager>.Instance.GetLanguage("point");
                m_GoodsSprite.spriteName = string.Empty;
                m_CookieTypeSprite.spriteName = string.Empty;
                break;
            case CostType.COOKIE:
                CookieInfo cInfo = Singleton<DataManager>.Instance.GetCookieData(reward.id, 1);

                // If the cookie is owned, the owned count is shown. Otherwise the reward count is
                // shown, with a level-1 placeholder cookie used for the level lookup.
                UserCookie ucookie = AccountManager.GetUserCookieInfo(reward.id);
                int curCount = reward.count;
                if (ucookie != null)
                {
                    curCount = ucookie.count;
                }
                else
                {
                    ucookie = new UserCookie(reward.id, 1, 0, false);
                }

                if (cInfo != null)
                {
                    m_GoodsSprite.spriteName = SpriteName.cookie(cInfo);
                    m_CookieTypeSprite.spriteName = SpriteName.cookie_type(Team_Color.blue, cInfo.type);

                    cookie_levelupinfo lvInfo = Singleton<DataManager>.Instance.GetCookieLevelData(cInfo.rarity, ucookie.level);
                    // Level-up styling applies when level data exists and curCount is at least the
                    // required count. For example, 12 owned against 10 required gives "lvup"
                    // sprites and "12 / 10". Null level data shows "max" and a full bar.
                    bool isLvUp = (lvInfo != null) && !(curCount < lvInfo.count);
                    string lvName = isLvUp ? "lvup" : "lv";

                    m_LvSprite.spriteName = SpriteName.cookie_level(lvName);
                    m_expBGSprite.spriteName = SpriteName.exp_progress_bg(lvName);
                    m_expSprite.spriteName = SpriteName.exp_progress(lvName);

                    m_LevelLabel.text = ucookie.level.ToString();
                    m_ExpLabel.text = (lvInfo == null) ? 
                        Singleton<DataManager>.Instance.GetLanguage("max") : $"{curCount} / {lvInfo.count}";
                    m_LevelLabel.effectColor = m_ExpLabel.effectColor = (isLvUp ? CustomColor.LvColor : CustomColor.notLvColor);
                    m_ExpSlider.value = (lvInfo == null) ? 1f : (float)curCount / lvInfo.count;

                    m_GoodsNameLabel.text = Singleton<DataManager>.Instance.GetLanguage(cInfo.name);
                    m_GoodsTypeLabel.text = Singleton<DataManager>.Instance.GetLanguage(cInfo.rarity_Name);
                    // Rarity starts at 1, so rarity 1 takes the first colour in the array.
                    m_GoodsTypeLabel.color = CustomColor.cookie_rarity_colors[cInfo.rarity - 1];

                }

                Utility.SetSpriteWidth(m_GoodsSprite, 332);
                break;
        }

        SetWidgetAlpha(0f);
        m_GoodsNameLabel.Parent.gameObject.SetActive(true);
        m_GoodsTypeLabel.SetActive(isCookie);
        m_ExpSlider.Parent.gameObject.SetActive(isCookie);
        // The custom format turns 1500 into "+ 1,500".
        m_GoodsCountLabel.text = reward.count.ToString("+ #,###");
        // Computed before RemoveAt, so it shows how many rewards remain after this one. For
        // example, 3 queued shows 2.
        m_OvenCountLabel.text = (m_RewardList.Count - 1).ToString();
        m_OvenCountLabel.Parent.gameObject.SetActive(true);
        m_RewardList.RemoveAt(0);


        SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_oven_open");
    }

    /// <summary>
    /// Removes itself first. It then continues only if the finished track is "open" and a reveal is
    /// still in progress.
    /// </summary>
    void CompleteOpenAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        m_OvenAnimator.state.Complete -= CompleteOpenAnimation;
        if (state.GetCurrent(trackIndex).Animation.name != "open")
        {
            return;
        }

        if (m_isEvent)
        {
            StartCoroutine(AppearAnimationEnumerator());
        }
    }

    IEnumerator AppearAnimationEnumerator()
    {
        // After 0.2 seconds, restarts the scale, position and alpha tweens from their beginning,
        // then starts the effect.
        yield return new WaitForSeconds(0.2f);
        m_GoodsNameLabel.Parent.gameObject.SetActive(true);
        m_GoodsCountLabel.gameObject.SetActive(true);
        m_GoodsScale.ResetToBeginning();
        m_GoodsScale.PlayForward();
        m_GoodsPos.ResetToBeginning();
        m_GoodsPos.PlayForward();
        m_GoodsAlpha.ResetToBeginning();
        m_GoodsAlpha.PlayForward();

        ShowCookieEffect();
    }

    void SetWidgetAlpha(float alpha)
    {
        for(int i = 0; i<m_alphaEventWidget.Length; ++i)
        {
            m_alphaEventWidget[i].alpha = alpha;
        }
    }

    void EndSetting()
    {
        m_isEvent = false;
        // Sample(1, true) puts each tween at its final value. Update(100f) advances the oven
        // skeleton far enough to reach its last pose. After this, a close tap advances the queue
        // or closes the panel.
        m_GoodsScale.Sample(1f, true);
        m_GoodsPos.Sample(1f, true);
        m_GoodsAlpha.Sample(1f, true);
        m_OvenAnimator.Update(100f);
        SetWidgetAlpha(1f);
    }

    /// <summary>
    /// For a cookie, the effect clip is picked by rarity with two digits. For example, rarity 3
    /// plays "start_03", and non-cookie rewards play "start_00". A cookie id that GetCookieData
    /// does not find also plays "start_00".
    /// </summary>
    void ShowCookieEffect(float timeScale = 1f)
    {
        int rarity = 0;
        if (m_CurRewardInfo.type == CostType.COOKIE)
        { 
            CookieInfo cInfo = Singleton<DataManager>.Instance.GetCookieData(m_CurRewardInfo.id, 1);
            rarity = (cInfo != null) ? cInfo.rarity : 0;
        }

        SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_open_item");
        // The rarity-specific sound plays only when SoundName supplies one for that rarity.
        if(SoundName.oven_open(rarity) != null)
            SingletonObject<SoundManager>.Instance.PlayFX(SoundName.oven_open(rarity));

        m_GoodsScale.SetActive(true);
        m_CookieEffect.SetActive(true);
        m_CookieEffect.timeScale = timeScale;
        m_CookieEffect.Reset();
        // Plays once without looping, so Complete fires and CompleteCookieEffect can switch to the
        // looping idle clip.
        m_CookieEffect.loop = false;
        m_CookieEffect.AnimationName = $"start_{rarity:D2}";
        m_CookieEffect.state.Complete += CompleteCookieEffect;
    }

    void HideCookieEffect()
    {
        m_CookieEffect.SetActive(false);
    }

    void CompleteCookieEffect(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Rarity is recomputed the same way as in ShowCookieEffect, so the idle clip matches the
        // start clip. For example, rarity 3 loops "idle_03".
        int rarity = 0;
        if (m_CurRewardInfo.type == CostType.COOKIE)
        {
            CookieInfo cInfo = Singleton<DataManager>.Instance.GetCookieData(m_CurRewardInfo.id, 1);
            rarity = (cInfo != null) ? cInfo.rarity : 0;
        }


        m_CookieEffect.state.Complete -= CompleteCookieEffect;
        m_CookieEffect.SetActive(true);
        m_CookieEffect.loop = true;
        // Resets the speed in case a tap had set it to 5.
        m_CookieEffect.timeScale = 1f;
        m_CookieEffect.AnimationName = $"idle_{rarity:D2}";

        EndSetting();
    }

    public override void EndPanel()
    {
        // Restores the lobby music, drops the oven skeleton, empties the queue and refreshes the
        // lobby goods display.
        base.EndPanel();
        SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_lobby);
        m_OvenAnimator.skeletonDataAsset = null;
        m_OvenAnimator.AnimationName = null;
        m_RewardList.Clear();
        m_RewardList = null;
        LobbyPanel.UpdateGoodsCommand();
    }
}
