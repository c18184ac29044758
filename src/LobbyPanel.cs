/*
 * Runs the lobby screen: a top bar with level, experience, coin and jewel counts, and five tab
 * buttons that open one content panel at a time through UIManager. The static *Command methods let
 * other code find the lobby panel and refresh one part of it, and they return quietly when the
 * panel is missing or destroyed. Coin and jewel changes count up on screen in coroutines.
 * Experience moves forward one step per UpdateUserExp call, using the step size that
 * CalculateAddExp sets. ShowPanel opens the stadium tab and calls SetUserInfo, which syncs the
 * shown values, plays any pending oven reward and refreshes the badges.
 */
using System;
using System.Collections;
using UnityEngine;

public class LobbyPanel : BasePanel
{
    [SerializeField]
    private GameObject m_TopInfo;

    [SerializeField]
    private UILabel m_levelLabel;

    [SerializeField]
    private UILabel m_expLabel;

    [SerializeField]
    private UISlider m_expSlider;

    [SerializeField]
    private UILabel m_coinLabel;

    [SerializeField]
    private GameObject m_coinBtn;

    [SerializeField]
    private UILabel m_jewelLabel;

    [SerializeField]
    private GameObject m_jewelBtn;

    [SerializeField]
    private UIToggle m_StadiumToggle;

    [SerializeField]
    private UIToggle m_CookieToggle;

    [SerializeField]
    private UIToggle m_ShopToggle;

    [SerializeField]
    private UIToggle m_SocialToggle;

    [SerializeField]
    private UIToggle m_ChampionToggle;

    [SerializeField]
    private GameObject m_Stadium;

    [SerializeField]
    private GameObject m_Cookie;

    [SerializeField]
    private GameObject m_Shop;

    [SerializeField]
    private GameObject m_Social;

    [SerializeField]
    private GameObject m_Champion;

    [SerializeField]
    private Animator m_RewardAnimator;

    [SerializeField]
    private AnimationPanel m_RewardAnimationPanel;

    [SerializeField]
    private GameObject m_OvenfxBegin;

    [SerializeField]
    private GameObject m_OvenfxEnd;

    [SerializeField]
    private UISprite m_OvenAnimation;

    [SerializeField]
    private UIWidget m_StandardAnchor;

    /// <summary>
    /// Indexes 0 (coin) and 1 (jewel) hold the values shown on screen now, which the count-up
    /// coroutine moves toward m_TargetGoodsCount.
    /// </summary>
    private float[] m_GoodsCount = new float[3] { 0f, 0f, 0f };

    public int[] m_NewCount;

    /// <summary>
    /// Badge labels passed to Utility.SetNewCount, filled from the first three entries of
    /// DataManager's m_NewCountList[2].
    /// </summary>
    public UILabel[] m_NewCountLabel;

    /// <summary>
    /// The tab panel open now; OpenTab makes it inactive before it opens the next one.
    /// </summary>
    private UIKey m_CurUIKey;

    /// <summary>
    /// Built on first use in the order stadium, cookie, shop, social, champion, so that index
    /// (int)key - 4 picks a tab's toggle.
    /// </summary>
    private UIToggle[] m_Toggles;

    [SerializeField]
    private Transform[] goods_trans;

    /// <summary>
    /// Scale pulse per goods slot: 0 and 1 play on coin and jewel changes, 2 plays on each
    /// experience step.
    /// </summary>
    [SerializeField]
    private TweenScale[] goods_tween_scale;

    /// <summary>
    /// The value the latest count-up for each slot is heading to; a new request with the same
    /// target does not restart the count.
    /// </summary>
    private float[] m_TargetGoodsCount = new float[3] { 0f, 0f, 0f };

    /// <summary>
    /// Per-slot run flag; a running count-up loop stops once this goes false.
    /// </summary>
    private bool[] m_isGoodsEvent = new bool[3] { false, false, false };

    /// <summary>
    /// Experience added per UpdateUserExp call; m_playerMaxExp below is the requirement of the
    /// level shown.
    /// </summary>
    private float m_playerAddExp;

    private float m_playerMaxExp;

    /// <summary>
    /// Static so other code can read the goods icon world positions without a panel reference;
    /// Update_event_pos fills it.
    /// </summary>
    public static Vector3[] m_GoodsPos = new Vector3[3];

    /// <summary>
    /// Last seen size of m_StandardAnchor, checked each OnGUI to spot layout changes.
    /// </summary>
    private Vector2 m_StandardSize;

    /// <summary>
    /// Whether the current tab wants the top bar; ActiveTopInfo(false) cannot hide the bar while
    /// this is true.
    /// </summary>
    private bool m_CurTopInfoActive;

    public static void UpdateGoodsCommand()
    {
        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        // Casting to UnityEngine.Object uses Unity's overloaded truth test, so a destroyed panel
        // counts as missing just like a null one.
        if (!(UnityEngine.Object)panel)
        {
            return;
        }

        // No argument means type 2, which refreshes both coin and jewel.
        panel.UpdateGoodsInfo();
    }

    public static void UpdateGoldsCommand()
    {
        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (!(UnityEngine.Object)panel)
        {
            return;
        }

        panel.UpdateGoodsInfo(0);
    }

    public static void UpdateJewelsCommand()
    {
        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (!(UnityEngine.Object)panel)
        {
            return;
        }

        panel.UpdateGoodsInfo(1);
    }

    public static void UpdateExpsCommand()
    {
        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (!(UnityEngine.Object)panel)
        {
            return;
        }

        panel.UpdateUserExp();
    }

    public static void UpdateEventPosCommand()
    {
        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (!(UnityEngine.Object)panel)
        {
            return;
        }

        panel.Update_event_pos();
    }

    public static void IncrementNewCountCommand(int index, int value = 1)
    {
        // The badge data is changed even when no panel exists, so the count is right once
        // SetUserInfo later calls UpdateNewCount.
        Singleton<DataManager>.Instance.m_NewCountList[2][index] += value;

        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (!(UnityEngine.Object)panel)
        {
            return;
        }

        panel.UpdateNewCount();
    }

    public static void SetNewCountCommand(int index, int value = 1)
    {
        Singleton<DataManager>.Instance.m_NewCountList[2][index] = value;

        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (!(UnityEngine.Object)panel)
        {
            return;
        }

        panel.UpdateNewCount();
    }

    public static void MoveOvenCommand()
    {
        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (!(UnityEngine.Object)panel)
        {
            return;
        }

        panel.MoveOven();
    }

    public static void UpdateAccountCommand()
    {
        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        if (!(UnityEngine.Object)panel)
        {
            return;
        }

        panel.SetUserInfo();
    }

    public static void ActiveTopInfoCommand(bool flag)
    {
        LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
        // The double negation is the same as a plain Unity truth test on the panel.
        if ( !!(UnityEngine.Object)panel)
        {
            panel.ActiveTopInfo(flag);
        }
    }

    private void OnGUI()
    {
        // When the anchor's size changes, for example after a resolution change, the cached goods
        // positions are taken again and the old and new sizes are logged.
        if (!m_StandardSize.Equals(m_StandardAnchor.localSize))
        {
            Debug.LogFormat("{0} ----------------> {1}", m_StandardSize, m_StandardAnchor.localSize);
            m_StandardSize = m_StandardAnchor.localSize;
            Update_event_pos();
        }
    }

    private void Awake()
    {
        // The size starts at zero, so without the capture in ShowPanel the first OnGUI would count
        // as a change.
        m_StandardSize = new Vector2();
        UIEventListener.OnClickEvent(m_coinBtn, pressCoinBtn);
        UIEventListener.OnClickEvent(m_jewelBtn, pressJewelBtn);
        UIEventListener.OnClickEvent(m_Stadium.gameObject, pressStadiumBtn);
        UIEventListener.OnClickEvent(m_Cookie.gameObject, pressCookieBtn);
        UIEventListener.OnClickEvent(m_Shop.gameObject, pressShopBtn);
        UIEventListener.OnClickEvent(m_Social.gameObject, pressSocialBtn);
        UIEventListener.OnClickEvent(m_Champion.gameObject, pressChampionBtn);
        Update_event_pos();
        // The reward animation panel gets three callbacks: moving the oven, StadiumPanel's reward
        // handler, and the oven sound.
        m_RewardAnimationPanel.command = MoveOvenCommand;
        m_RewardAnimationPanel.command2 = StadiumPanel.GetRewardCommand;
        m_RewardAnimationPanel.command3 = new Action(PlayGetOvenSound);
    }

    public void Update_event_pos()
    {
        // Copies goods_trans.Length positions into the three-slot static array.
        for (int i = 0; i < goods_trans.Length; i++)
        {
            m_GoodsPos[i] = goods_trans[i].position;
        }
    }

    public override void ShowPanel(Action action)
    {
        // A repeat call on an active panel returns here, so the BGM does not restart and the open
        // tab is not reset to stadium.
        if (gameObject.activeInHierarchy)
        {
            return;
        }

        base.ShowPanel(action);
        m_StandardSize = m_StandardAnchor.localSize;
        SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_lobby);
        OpenTab(UIKey.StadiumPanel);
        SetUserInfo();
    }

    public void SetUserInfo()
    {
        m_GoodsCount[0] = AccountManager.gold;
        m_coinLabel.text = Utility.castCashRest(AccountManager.gold);
        m_GoodsCount[1] = AccountManager.jewel;
        m_jewelLabel.text = Utility.castCashRest(AccountManager.jewel);
        // Setting the shown level and experience equal to the account values means UpdateUserExp
        // has nothing to add until those values change.
        AccountManager.cur_level = AccountManager.level;
        AccountManager.cur_exp = AccountManager.exp;
        m_levelLabel.text = AccountManager.level.ToString();
        player_levelupinfo playerLeveLData = Singleton<DataManager>.Instance.GetPlayerLeveLData(AccountManager.level);
        // No data for the current level is read as max level. The bar update below is then
        // skipped.
        if (playerLeveLData == null)
        {
            m_expLabel.text = Singleton<DataManager>.Instance.GetLanguage("max");
            RewardAnimation();
            UpdateNewCount();
            return;
        }

        int exp = playerLeveLData.exp;
        m_expLabel.text = string.Format("{0} / {1}", Mathf.CeilToInt(AccountManager.exp), exp);
        m_expSlider.value = Utility.IntToFloatDivision(AccountManager.exp, exp);
        RewardAnimation();
        UpdateNewCount();
    }

    /// <summary>
    /// The step is a tenth of the gain, so the bar catches up in about ten UpdateUserExp calls; for
    /// example, a gain of 50 gives 5 per call. With no data for the shown level, the previous step
    /// and requirement stay.
    /// </summary>
    public void CalculateAddExp(float exp)
    {
        player_levelupinfo playerLeveLData = Singleton<DataManager>
            .Instance.GetPlayerLeveLData(AccountManager.cur_level);
        if (playerLeveLData != null)
        {
            m_playerAddExp = exp / 10f;
            m_playerMaxExp = playerLeveLData.exp;
        }
    }

    public void UpdateUserExp()
    {
        DataManager dataManager = Singleton<DataManager>.Instance;
        int level = AccountManager.level;
        int exp = AccountManager.exp;
        // Stops once the shown level matches the real level and the shown experience has caught
        // up.
        if (AccountManager.cur_level == level && AccountManager.cur_exp >= exp)
        {
            return;
        }

        // A zero step would never reach the target, so 1 is used in its place.
        if (m_playerAddExp == 0f)
        {
            m_playerAddExp = 1f;
        }

        AccountManager.cur_exp += m_playerAddExp;
        // The clamp applies only on the final level; on an earlier level the excess carries over
        // through the level-up below.
        if (AccountManager.cur_level == level && AccountManager.cur_exp >= exp)
        {
            AccountManager.cur_exp = exp;
        }

        player_levelupinfo playerLeveLData = null;
        float expRatio = Utility.IntToFloatDivision(Mathf.CeilToInt(AccountManager.cur_exp), m_playerMaxExp);
        SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_get_level");
        // Level-up example: with a requirement of 100 and a shown experience of 105, the level
        // goes up by one and 5 carries over into the next level's requirement. The level popup
        // opens once for each level crossed.
        if (expRatio >= 1f && AccountManager.cur_level < dataManager.m_MaxPlayerLevel)
        {
            expRatio = 1f;
            AccountManager.cur_level++;
            m_levelLabel.text = AccountManager.cur_level.ToString();
            AccountManager.cur_exp -= m_playerMaxExp;
            playerLeveLData = dataManager.GetPlayerLeveLData(AccountManager.cur_level);
            if (playerLeveLData != null)
            {
                m_playerMaxExp = playerLeveLData.exp;
                expRatio = Utility.IntToFloatDivision(Mathf.CeilToInt(AccountManager.cur_exp), m_playerMaxExp);
            }

            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_levelup_player);
        }

        goods_tween_scale[2].enabled = true;
        goods_tween_scale[2].ResetToBeginning();
        goods_tween_scale[2].PlayForward();
        // Reads the data again for the level now shown; null counts as max level, so the bar is
        // full and the label reads "max".
        playerLeveLData = dataManager.GetPlayerLeveLData(AccountManager.cur_level);
        if (playerLeveLData == null)
        {
            m_expLabel.text = Singleton<DataManager>.Instance.GetLanguage("max");
            m_expSlider.value = 1f;
        }
        else
        {
            m_expLabel.text = string.Format("{0} / {1}", Mathf.CeilToInt(AccountManager.cur_exp), playerLeveLData.exp);
            m_expSlider.value = expRatio;
        }
    }

    /// <summary>
    /// type 0 is coin, 1 is jewel, and 2 is both. Unity cannot start coroutines on an inactive
    /// object, so while hidden the labels are set directly, and both the current and target values
    /// are set so a later count-up starts from the real amounts.
    /// </summary>
    public void UpdateGoodsInfo(int type = 2)
    {
        if (!gameObject.activeInHierarchy)
        {
            m_coinLabel.text = Utility.castCashRest(AccountManager.gold);
            m_jewelLabel.text = Utility.castCashRest(AccountManager.jewel);

            m_expLabel.text = Utility.castCashRest(AccountManager.exp);

            m_GoodsCount[0] = m_TargetGoodsCount[0] = AccountManager.gold;
            m_GoodsCount[1] = m_TargetGoodsCount[1] = AccountManager.jewel;
            return;
        }

        if (type == 2 || type == 0)
        {
            StartCoroutine(UpdateGoodsIEnumerator(m_coinLabel, AccountManager.gold, 0));
        }

        if (type == 2 || type == 1)
        {
            StartCoroutine(UpdateGoodsIEnumerator(m_jewelLabel, AccountManager.jewel, 1));
        }
    }

    private IEnumerator UpdateGoodsIEnumerator(UILabel label, float target_count, int eventType)
    {
        // Same target as the latest request: the loop that is running keeps going, and only a
        // pulse plays if the shown value differs.
        if (m_TargetGoodsCount[eventType] == target_count)
        {
            if (target_count != m_GoodsCount[eventType])
            {
                goods_tween_scale[eventType].enabled = true;
                goods_tween_scale[eventType].ResetToBeginning();
                goods_tween_scale[eventType].PlayForward();
            }

            yield break;
        }

        // Clearing the flag and waiting one frame lets a loop already running for this slot stop
        // at its next check before this one claims the slot.
        m_isGoodsEvent[eventType] = false;
        yield return null;
        m_isGoodsEvent[eventType] = true;
        m_TargetGoodsCount[eventType] = target_count;
        // Each frame adds interval * deltaTime, so the count takes about one second. For example,
        // going from 1000 to 1500 at 60 fps adds about 8.3 per frame.
        float interval = target_count - m_GoodsCount[eventType];
        goods_tween_scale[eventType].enabled = true;
        goods_tween_scale[eventType].ResetToBeginning();
        goods_tween_scale[eventType].PlayForward();
        int sound_play_count = 0;
        int loop_i = 0;
        while (m_GoodsCount[eventType] != target_count && m_isGoodsEvent[eventType])
        {
            yield return null;
            float addValue = interval * Time.deltaTime;
            m_GoodsCount[eventType] += addValue;
            // Snaps to the target on overshoot in either direction, which ends the loop.
            if ((interval > 0f && m_GoodsCount[eventType] >= target_count)
                || (interval < 0f && m_GoodsCount[eventType] <= target_count)
            )
            {
                m_GoodsCount[eventType] = target_count;
            }

            label.text = Utility.castCashRest(Mathf.CeilToInt(m_GoodsCount[eventType]));
            // A sound plays every 15 frames. loop_i counts the sounds, so the break comes at the
            // twelfth sound (frame 166); after that the value jumps straight to the target.
            if ((sound_play_count++ % 15) == 0)
            {
                // coin and jewel gauge rotation sound
                if (eventType == 1)
                {
                    SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_get_jewel");
                }
                else if(eventType == 0)
                {
                    SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_get_coin");
                }

                if (loop_i++ > 10)
                {
                    break;
                }
            }
        }

        // Any exit, normal, stopped or capped, leaves the exact target shown.
        m_isGoodsEvent[eventType] = false;
        m_GoodsCount[eventType] = target_count;
        label.text = Utility.castCashRest(target_count);
    }

    public override void EndPanel()
    {
        base.EndPanel();
    }

    private void pressCoinBtn(GameObject go)
    {
        // Tab and shop buttons ignore taps during the tutorial.
        if (SingletonObject<TutorialManager>.Instance.isTutorial)
        {
            return;
        }

        GotoShopCoin();
    }

    /// <summary>
    /// Opens the shop tab and scrolls it to the coin section.
    /// </summary>
    public void GotoShopCoin()
    {
        BasePanel panel = OpenTab(UIKey.ShopPanel);
        m_ShopToggle.value = true;
        moveView(panel, ShopPanel.ShopPos.coin);
    }

    private void pressJewelBtn(GameObject go)
    {
        if (SingletonObject<TutorialManager>.Instance.isTutorial)
        {
            return;
        }

        GotoShopJewel();
    }

    public void GotoShopJewel()
    {
        BasePanel panel = OpenTab(UIKey.ShopPanel);
        m_ShopToggle.value = true;
        moveView(panel, ShopPanel.ShopPos.jewel);
    }

    /// <summary>
    /// Does nothing when the opened panel is null or is not a ShopPanel.
    /// </summary>
    private void moveView(BasePanel panel, ShopPanel.ShopPos po)
    {
        if (panel == null)
        {
            return;
        }

        ShopPanel shopPanel = panel as ShopPanel;
        if (shopPanel == null)
        {
            return;
        }

        shopPanel.MoveScrollView(po);
    }

    private void pressStadiumBtn(GameObject go)
    {
        if (SingletonObject<TutorialManager>.Instance.isTutorial)
        {
            return;
        }

        OpenTab(UIKey.StadiumPanel);
    }

    private void pressCookieBtn(GameObject go)
    {
        if (SingletonObject<TutorialManager>.Instance.isTutorial)
        {
            return;
        }

        OpenTab(UIKey.CookiePanel);
    }

    private void pressShopBtn(GameObject go)
    {
        if (SingletonObject<TutorialManager>.Instance.isTutorial)
        {
            return;
        }

        OpenTab(UIKey.ShopPanel);
    }

    private void pressSocialBtn(GameObject go)
    {
        if (SingletonObject<TutorialManager>.Instance.isTutorial)
        {
            return;
        }

        // The social and champion tabs open with the top bar hidden.
        OpenTab(UIKey.SocialPanel, false);
    }

    private void pressChampionBtn(GameObject go)
    {
        if (SingletonObject<TutorialManager>.Instance.isTutorial)
        {
            return;
        }

        OpenTab(UIKey.ChampionPanel, false);
    }

    public BasePanel OpenTab(UIKey _key, bool topInfo = true)
    {
        if (m_CurUIKey != UIKey.None)
        {
            SingletonObject<UIManager>.Instance.InactivatePanel(m_CurUIKey);
        }

        m_CurUIKey = _key;
        // Keys below 4 give a negative index, so they open a panel without touching any tab
        // toggle; the tab animation restarts from its first frame.
        int toggleIndex = (int)m_CurUIKey - 4;
        if (toggleIndex >= 0)
        {
            if (m_Toggles == null)
            {
                m_Toggles = new UIToggle[]
                {
                    m_StadiumToggle,
                    m_CookieToggle,
                    m_ShopToggle,
                    m_SocialToggle,
                    m_ChampionToggle
                };
            }

            m_Toggles[toggleIndex].value = true;
            m_Toggles[toggleIndex].baseAnimator.Play("tab_act", 0, 0f);
        }

        // Returns the panel that UIManager opened, so callers such as GotoShopCoin can work on it.
        BasePanel result = SingletonObject<UIManager>.Instance.OpenPanel(m_CurUIKey);
        m_TopInfo.SetActive(topInfo);
        m_CurTopInfoActive = topInfo;
        return result;
    }

    private void RewardAnimation()
    {
        // Moves the pending reward gold into gold and clears the pending gold and jewel on every
        // call, even when no oven reward is waiting.
        AccountManager.SetandAnimationGold(AccountManager.gold + AccountManager.reward_gold);
        AccountManager.ResetReward_gold();
        AccountManager.ResetReward_jewel();
        if (!AccountManager.isGetReward)
        {
            return;
        }

        m_RewardAnimator.gameObject.SetActive(true);
        // The oven sprite comes from the reward type in the account.
        m_OvenAnimation.spriteName = SpriteName.Oven((OvenType)(byte)AccountManager.getRewardType);
        m_RewardAnimator.ForceStateNormalizedTime(0f);
        m_RewardAnimator.Play("Reward_oven");
        SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_oven_start");
        // Clearing the flag stops the oven animation from playing again on the next SetUserInfo.
        AccountManager.isGetReward = false;
    }

    private void PlayGetOvenSound()
    {
        SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_get_oven");
    }

    public void MoveOven()
    {
        StartCoroutine(MoveOvenAnimation());
    }

    /// <summary>
    /// Moves the oven sprite from the stadium's start button to its mail box button over 35 frames,
    /// counted in frames and not in time. t goes up by about 1/34 each frame, so frame 34 sets t
    /// near 1 and the oven lands at the end. With no stadium panel, both points stay at zero.
    /// </summary>
    private IEnumerator MoveOvenAnimation()
    {
        StadiumPanel stadium = SingletonObject<UIManager>.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
        Vector3 end = Vector3.zero;
        Vector3 begin = Vector3.zero;
        float t = 0f;
        float deltaTime = 0.029411765f;
        int curFrame = 0;
        if (stadium)
        {
            begin = stadium.m_startBtn.transform.localPosition;
            end = stadium.m_mailBoxBtn.transform.localPosition;
            m_OvenfxBegin.transform.localPosition = stadium.m_startBtn.transform.localPosition;
            m_OvenfxEnd.transform.localPosition = stadium.m_mailBoxBtn.transform.localPosition;
        }

        while (curFrame < 35)
        {
            m_OvenAnimation.transform.localPosition = Vector3.Lerp(begin, end, t);
            t += deltaTime;
            curFrame++;
            yield return null;
        }
    }

    /// <summary>
    /// Only the first three badge counts are shown.
    /// </summary>
    public void UpdateNewCount()
    {
        for (int i = 0; i < 3; i++)
        {
            Utility.SetNewCount(m_NewCountLabel, i, Singleton<DataManager>.Instance.m_NewCountList[2][i]);
        }
    }

    public Transform GetGoodsTrans(goodsEventType type)
    {
        // Returns null when the type has no matching transform.
        if (goods_trans.Length <= (byte)type)
        {
            return null;
        }

        return goods_trans[(int)(byte)type];
    }

    /// <summary>
    /// true always shows the bar; false falls back to what the current tab asked for.
    /// </summary>
    public void ActiveTopInfo(bool flag)
    {
        m_TopInfo.SetActive(flag || m_CurTopInfoActive);
    }
}
