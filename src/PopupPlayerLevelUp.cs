/*
 * Shows the level-up reward popup. SetInfo posts a level-up log and fills the coin and jewel
 * labels, keeping the amounts in AccountManager's reward fields. It also lays out formation items
 * from the last entries of a node. ShowPanel plays sounds and starts a coroutine that drains the
 * previous level's experience bar, then shows the new level and its progress. After that, a
 * one-shot Spine effect plays and switches to a looping idle. EndPanel adds the kept rewards to
 * the account totals, zeroes them and restores lobby music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Spine;

public class PopupPlayerLevelUp : PopupBase
{
    [SerializeField]
    private UILabel m_Level;
    [SerializeField]
    private UILabel m_AddCoin;
    [SerializeField]
    private UILabel m_AddJewel;

    [SerializeField]
    private UILabel m_SliderLvLabel;
    [SerializeField]
    private UILabel m_SliderLabel;

    [SerializeField]
    private LvFormationItem[] m_FormationItems;

    [SerializeField]
    private UISlider m_ExpSlider;

    [SerializeField]
    private SkeletonAnimation m_LvEffect;

    [SerializeField]
    private TweenScale m_LevelTween;

    public override void ShowPanel(Action action = null)
    {
        base.ShowPanel(action);

        m_LvEffect.SetActive(false);
        m_LevelTween.enabled = false;
        SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_levelup");
        SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_oven);

        StartCoroutine(PopupAnimation());
    }

    public override void EndPanel()
    {
        SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_lobby);
        // Gold and jewel totals grow only here, on close. The reward fields are zeroed right
        // after, so a second EndPanel adds nothing more.
        AccountManager.SetandAnimationJewel(AccountManager.jewel + AccountManager.reward_jewel); //기존 재화에 보상 합치기
        AccountManager.SetandAnimationGold(AccountManager.gold + AccountManager.reward_gold);
        AccountManager.ResetReward_gold();
        AccountManager.ResetReward_jewel();

        base.EndPanel();
    }

    public void SetInfo(SimpleJSON.JSONNode goodsNode, SimpleJSON.JSONNode fomationNode)
    {
        Singleton<NetworkManager>.Instance.PostFormDataToAlvara(AlvaraLogType.ALVARA_LEVELUP);
        SetGoods(goodsNode);
        SetFormationInfo(fomationNode);
    }

    private void SetGoods(SimpleJSON.JSONNode goodsNode)
    {
        if (goodsNode == null)
        {
            return;
        }

        // Only GOLD and JEWEL entries change anything. If several entries share a type, the last
        // one sets both the label and the reward.
        for (int i = 0, cnt = goodsNode.Count; i < cnt; i++)
        {
            var node = goodsNode[i];
            if (node == null)
            {
                continue;
            }

            ushort goodsId = node["id"].Asushort;
            int cost = node["amount"].AsInt;
            // The int is narrowed to a byte before the enum cast, so values above 255 wrap around.
            CostType costType = (CostType)(byte)node["cost_type"].AsInt;
            if (costType == CostType.GOLD)
            {
                m_AddCoin.text = string.Format("+ {0}", cost);
                AccountManager.reward_gold = cost;
            }
            else if (costType == CostType.JEWEL)
            {
                m_AddJewel.text = string.Format("+ {0}", cost);
                AccountManager.reward_jewel = cost;
            }
        }
    }

    private void SetFormationInfo(SimpleJSON.JSONNode fomationNode)
    {
        for (int i = 0; i < m_FormationItems.Length; i++)
        {
            m_FormationItems[i].SetActive(false);
        }

        if (fomationNode == null)
        {
            return;
        }

        float startX = 0f;
        int cnt = 0;
        // Item count and left edge depend on level, with items 178 apart. Level 3 gives cnt 3 and
        // startX -178, so x = -178, 0, 178. Levels above 4 give four items at -268, -90, 88 and
        // 266.
        if (AccountManager.level <= 2)
        {
            startX = -89f;
            cnt = 2;
        }
        else if (AccountManager.level <= 4)
        {
            startX = -178f;
            cnt = 3;
        }
        else
        {
            startX = -268f;
            cnt = 4;
        }

        // Items are filled from the node's last entry backwards, so item 0 gets the last value.
        // m_FormationItems needs at least cnt items, up to four.
        int index = fomationNode.Count - 1;
        for (int i = 0; i < cnt; i++)
        {
            m_FormationItems[i].SetActive(true);
            m_FormationItems[i].SetInfo(fomationNode[index].AsInt);
            m_FormationItems[i].transform.localPosition = new Vector3(startX + i * 178, m_FormationItems[i].transform.localPosition.y, 0f);
            index--;
        }
    }
    

    private IEnumerator PopupAnimation()
    {
        // Steps the experience coroutine by hand, one step per frame, so the effect starts only
        // after the bar animation finishes.
        IEnumerator enumerator = IncreaseExpEnumerator();
        while (enumerator.MoveNext())
        {
            yield return null;
        }

        m_LvEffect.SetActive(true);
        m_LvEffect.AnimationName = null;
        m_LvEffect.loop = false;
        m_LvEffect.AnimationName = "start_00";
        // When the one-shot start_00 finishes, Complete calls CompleteLvEffect, which switches to
        // the looping idle_00.
        m_LvEffect.state.Complete += CompleteLvEffect;
        SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_open_item");
    }

    void CompleteLvEffect(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        m_LvEffect.SetActive(true);
        m_LvEffect.loop = true;
        m_LvEffect.AnimationName = "idle_00";
    }

    private IEnumerator IncreaseExpEnumerator()
    {
        // The account is expected to hold the new level already; the previous level is shown
        // first.
        int curLevel = AccountManager.cur_level;
        int preLevel = curLevel - 1;

        m_Level.text = preLevel.ToString();
        m_SliderLvLabel.text = preLevel.ToString();

        player_levelupinfo info = Singleton<DataManager>.Instance.GetPlayerLeveLData(preLevel);
        if (info == null)
        {
            yield break;
        }

        int maxExp = info.exp;
        m_ExpSlider.value = 1;

        // The bar is set to 1, then drops to about 0.4 on the first frame and drains to 0 over 0.4
        // seconds. At time 0.2 with maxExp 500, the label reads "100 / 500".
        float maxTime = 1.0f;
        float time = 0.4f;
        int val = maxExp;
        while (0 < time)
        {
            time -= Time.deltaTime;
            val = (int)(maxExp * time / maxTime);

            // The last frame can push time below zero, so val is pinned to 0 rather than going
            // negative.
            if (time <= 0)
            {
                val = 0;
            }

            m_ExpSlider.value = time / maxTime;
            m_SliderLabel.text = string.Format("{0} / {1}", val, maxExp);

            yield return null;
        }

        info = Singleton<DataManager>.Instance.GetPlayerLeveLData(curLevel);

        // At the top level, only "max" and a full bar are shown. Below it, curLevel's level data
        // must exist, since info.exp is read.
        if (Singleton<DataManager>.Instance.m_MaxPlayerLevel == curLevel)
        {
            m_SliderLabel.text = string.Format("{0} ", Singleton<DataManager>.Instance.GetLanguage("max"));
            m_ExpSlider.value = 1;
        }	
        else
        {
            m_SliderLabel.text = string.Format("{0} / {1}", AccountManager.exp, info.exp);
            m_ExpSlider.value = (float)AccountManager.exp / info.exp;
        }

        
        // ResetToBeginning before PlayForward restarts the scale tween on every opening.
        m_LevelTween.enabled = true;
        m_LevelTween.ResetToBeginning();
        m_LevelTween.PlayForward();

        m_Level.text = curLevel.ToString();
        m_SliderLvLabel.text = curLevel.ToString();
    }
}
