/*
 * Plays the level-up sequence for a cookie that has just gained a level. SetInfo starts
 * PopupAnimation, which first shows the previous level's stats and the gains, then drains the
 * experience bar and starts the Spine effect. It then sets the new progress and flashes the level
 * label, followed by the four gain labels. m_isEvent stays true while this runs, so the first back
 * or close skips straight to the final state, and a later one closes the popup and sends the
 * experience animation toward CookiePanel. ShowPanel resets the bar, the label alphas and both
 * flags for each showing.
 */
using UnityEngine;
using System;
using System.Collections;
using Spine;

public class CookieLvUPPopupPanel : PopupBase
{
  [SerializeField]
  private UILabel m_CookieNameLabel;

  [SerializeField]
  private UILabel m_RarityLabel;

  [SerializeField]
  private UISprite m_CookieSprite;

  [SerializeField]
  private UISprite m_CookieTypeSprite;

  [SerializeField]
  private UISlider m_ExpSlider;

  [SerializeField]
  private UILabel m_SliderLvLabel;

  [SerializeField]
  private UILabel m_SliderCountLabel;

  [SerializeField]
  private UILabel m_LvLabel;

  [SerializeField]
  private UILabel m_StaminaLabel;

  [SerializeField]
  private UILabel m_StaminaUPLabel;

  [SerializeField]
  private UILabel m_AttackLabel;

  [SerializeField]
  private UILabel m_AttackUPLabel;
  
  [SerializeField]
  private UILabel m_PowerLabel;

  [SerializeField]
  private UILabel m_PowerUPLabel;

  [SerializeField]
  private UILabel m_DefenceLabel;

  [SerializeField]
  private UILabel m_DefenceUPLabel;

  [SerializeField]
  private SkeletonAnimation m_LvEffect;

  [SerializeField]
  private TweenScale m_LevelTween;

  UserCookie m_UserCookie;
  CookieInfo m_CookieInfo;
  cookie_levelupinfo m_CookieLvUpInfo;
  /// <summary>
  /// True from ShowPanel until the sequence ends or is skipped; it decides which branch BackEvent
  /// takes.
  /// </summary>
  bool m_isEvent = false;
  /// <summary>
  /// Limits the generic open sound to one play per showing; ShowPanel clears it.
  /// </summary>
  bool m_isEffectSound = false;
  public override void ShowPanel(Action action)
  {
    base.ShowPanel(action);
    m_ExpSlider.value = 0f;
    // The gain and level labels start invisible. The flashes in PopupAnimation bring them in, or
    // BackEvent sets them to full alpha.
    m_DefenceUPLabel.alpha = m_AttackUPLabel.alpha = m_PowerUPLabel.alpha = m_StaminaUPLabel.alpha = m_LvLabel.alpha = 0f;

    m_isEvent = true;

    m_isEffectSound = false;

    SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_oven);
  }

  public void SetInfo(ushort cookie_id)
  {    
    StartCoroutine(PopupAnimation(cookie_id));
  }

  /// <summary>
  /// Reads the cookie from the account, whose level is already the new one, and compares it with
  /// the table rows for that level and the one below. It stops with nothing drawn if any of these
  /// is missing, except the new level's requirement, whose absence means max level.
  /// </summary>
  IEnumerator PopupAnimation(ushort cookie_id)
  {
    m_UserCookie = AccountManager.GetUserCookieInfo(cookie_id);
    if (m_UserCookie == null)
      yield break;

    m_LevelTween.enabled = false;
    var manager = Singleton<DataManager>.Instance;

    m_CookieInfo = manager.GetCookieData(cookie_id, m_UserCookie.level);

    var before_cookie_info = manager.GetCookieData(cookie_id, (m_UserCookie.level - 1));

    m_CookieLvUpInfo = manager.GetCookieLevelData(m_CookieInfo.rarity, m_UserCookie.level);
    var before_cookie_lvup_info = manager.GetCookieLevelData(m_CookieInfo.rarity, (m_UserCookie.level - 1));
    
    m_LvEffect.SetActive(false);

    if (m_CookieInfo == null || before_cookie_info == null || before_cookie_lvup_info == null)
      yield break;
    
    m_CookieNameLabel.text = Singleton<DataManager>.Instance.GetLanguage(m_CookieInfo.name);
    m_RarityLabel.text = Singleton<DataManager>.Instance.GetLanguage(m_CookieInfo.rarity_Name);
    // Rarity starts at 1, so rarity 1 takes the first color.
    m_RarityLabel.color = CustomColor.cookie_rarity_colors[m_CookieInfo.rarity - 1];
    m_CookieSprite.spriteName = SpriteName.cookie(m_CookieInfo);    
    m_CookieTypeSprite.spriteName = SpriteName.cookie_type(Team_Color.blue, m_CookieInfo.type);
    
    m_StaminaLabel.text = before_cookie_info.stamina.ToString();
    m_DefenceLabel.text = before_cookie_info.ball_defense.ToString();
    m_AttackLabel.text = before_cookie_info.attack.ToString();
    m_PowerLabel.text = before_cookie_info.add_ball_attack.ToString();
    // Each gain is the new row minus the old row; for example, stamina 120 after 100 shows "+ 20".
    m_StaminaUPLabel.text = string.Format("+ {0}", m_CookieInfo.stamina - before_cookie_info.stamina);
    m_DefenceUPLabel.text = string.Format("+ {0}", m_CookieInfo.ball_defense - before_cookie_info.ball_defense);
    m_PowerUPLabel.text = string.Format("+ {0}", m_CookieInfo.add_ball_attack - before_cookie_info.add_ball_attack);
    m_AttackUPLabel.text = string.Format("+ {0}", m_CookieInfo.attack - before_cookie_info.attack);
    
    m_SliderLvLabel.text = string.Format("{0}", before_cookie_lvup_info.level);
    // The nested enumerator is advanced by hand, one step per frame, so StopAllCoroutines in
    // BackEvent also ends it.
    var enumerator = DecreaseExpEnumerator(before_cookie_info, before_cookie_lvup_info);
    while (enumerator.MoveNext())
      yield return null;    

    // No requirement row for the new level means max level. The bar stays full and the level is
    // taken as the old one plus one.
    if(m_CookieLvUpInfo == null)
    {
      m_ExpSlider.value = 1.0f;
      m_SliderLvLabel.text = string.Format("{0}", (before_cookie_lvup_info.level+1));
      m_LvLabel.text = string.Format("{0} {1}", Singleton<DataManager>.Instance.GetLanguage("level"), (before_cookie_lvup_info.level+1));
      m_SliderCountLabel.text = Singleton<DataManager>.Instance.GetLanguage("max");
    }
    else
    {      
      m_LvLabel.text = string.Format("{0} {1}", Singleton<DataManager>.Instance.GetLanguage("level"), m_UserCookie.level);
      UserCookie current_cookie_info = null;
      AccountManager.CookieDictionary.TryGetValue(cookie_id, out current_cookie_info);

      // The count is read again from the dictionary to show what remains after the level-up, for
      // example "4 / 20".
      m_SliderCountLabel.text = string.Format("{0} / {1}", current_cookie_info.count, m_CookieLvUpInfo.count);
      m_SliderLvLabel.text = string.Format("{0}", m_CookieLvUpInfo.level);
      m_ExpSlider.value = (float)current_cookie_info.count / (float)m_CookieLvUpInfo.count;
    }

    enumerator = Utility.FlashSprite(m_LvLabel, 2.0f, null);
    while (enumerator.MoveNext())
      yield return null;

    yield return StartCoroutine(IncreaseUpgradeEnumerator());

    // From here on, BackEvent closes the popup instead of skipping.
    m_isEvent = false;
  }

  /// <summary>
  /// All four flags are computed before they are combined, so every enumerator advances each frame;
  /// putting the MoveNext calls directly into the || would hold back the later ones until the
  /// earlier ones finish. The loop ends once all four are done.
  /// </summary>
  IEnumerator IncreaseUpgradeEnumerator()
  {
    var stamina_enumerator = Utility.FlashSprite(m_StaminaUPLabel, 1.0f, null);
    var attack_enumerator = Utility.FlashSprite(m_AttackUPLabel, 1.0f, null);
    var defence_enumerator = Utility.FlashSprite(m_DefenceUPLabel, 1.0f, null);
    var power_enumerator = Utility.FlashSprite(m_PowerUPLabel, 1.0f, null);

    while (true)
    {
      var flag1 = stamina_enumerator.MoveNext();
      var flag2 = attack_enumerator.MoveNext();
      var flag3 = defence_enumerator.MoveNext();
      var flag4 = power_enumerator.MoveNext();

      if (flag1 || flag2 || flag3 || flag4)
        yield return null;
      else
        break;
    }
  }

  /// <summary>
  /// Over one second of frame time, the bar falls from 1 to 0 while the count shows the account's
  /// count plus a shrinking share of the old requirement. Example: with requirement 10 and count 2,
  /// halfway gives val 5 and "7 / 10"; the last frame forces val to 0 for "2 / 10".
  /// </summary>
  IEnumerator DecreaseExpEnumerator(CookieInfo cookie_info, cookie_levelupinfo level_info, int? current_value = null)
  {
    m_ExpSlider.value = 1.0f;
    float maxTime = 1.0f;
    float time = maxTime;
    int val = level_info.count;
    UserCookie userCookie = null;
    AccountManager.CookieDictionary.TryGetValue(cookie_info.id, out userCookie);
    while (time > 0.0f)
    {
      time -= Time.deltaTime;
      val = (int)(level_info.count * time / maxTime);
      if (time <= 0f)
        val = 0;
      m_ExpSlider.value = time / maxTime;
      m_SliderCountLabel.text = string.Format("{0} / {1}", (userCookie.count + val), level_info.count);
      yield return null;
    }
    
    // After the drain, the level tween restarts from its beginning and the effect plays its
    // rarity's start clip once; rarity 3 gives "start_03".
    m_LevelTween.enabled = true;
    m_LevelTween.ResetToBeginning();
    m_LevelTween.PlayForward();
    m_LvEffect.SetActive(true);
    m_LvEffect.Reset();
    m_LvEffect.loop = false;
    m_LvEffect.AnimationName = string.Format("start_{0:D2}", m_CookieInfo.rarity);
    // When the start clip finishes, CompleteLvEffect switches to the looping idle clip.
    m_LvEffect.state.Complete += CompleteLvEffect;
    
    PlayOpenFx();
  }

  /// <summary>
  /// The generic open sound plays once per showing and the rarity sound plays on every call. The
  /// rarity comes from the cookie's level-1 row, and a null sound name plays nothing.
  /// </summary>
  void PlayOpenFx()
  {
    if (!m_isEffectSound)
    {
      SingletonObject<SoundManager>.Instance.PlayFX("fx_lobby_open_item");
      m_isEffectSound = true;
    }

    // 오븐에서 쿠키를 만들 때 필요한 효과음
    var info = Singleton<DataManager>.Instance.GetCookieData(m_CookieInfo.id, 1);
    string open_sound_string = SoundName.oven_open(info.rarity);
    if (open_sound_string != null)
      SingletonObject<SoundManager>.Instance.PlayFX(open_sound_string);
  }

  /// <summary>
  /// Called by Spine when the start clip ends; loops the idle clip of the same rarity.
  /// </summary>
  void CompleteLvEffect(Spine.AnimationState state, int trackIndex, int loopCount)
  {
    m_LvEffect.SetActive(true);
    m_LvEffect.loop = true;
    m_LvEffect.AnimationName = string.Format("idle_{0:D2}", m_CookieInfo.rarity);
  }

  /// <summary>
  /// Close goes through BackEvent, so the first press also only skips the sequence.
  /// </summary>
  protected override void PressCloseBtn(GameObject go)
  {
    BackEvent();
  }
  
  /// <summary>
  /// While the sequence runs, stops it and draws the end state directly: full-alpha labels, the new
  /// level, the remaining count or max, and the idle effect. Otherwise closes the popup, restores
  /// the lobby music, and either refreshes the lobby experience or animates experience toward the
  /// cookie selected in CookiePanel.
  /// </summary>
  public override void BackEvent()
  {
    if (m_isEvent)
    {
      m_LevelTween.enabled = m_isEvent = false;      
      m_LevelTween.value = Vector3.one;
      // Stops PopupAnimation and the hand-driven enumerators inside it before the labels are
      // overwritten.
      StopAllCoroutines();

      m_RarityLabel.text = Singleton<DataManager>.Instance.GetLanguage(m_CookieInfo.rarity_Name);
      m_RarityLabel.color = CustomColor.cookie_rarity_colors[m_CookieInfo.rarity - 1];
      m_DefenceUPLabel.alpha = m_AttackUPLabel.alpha = m_PowerUPLabel.alpha = m_StaminaUPLabel.alpha = m_LvLabel.alpha = 1f;

      m_LvLabel.text = string.Format("{0} {1}", Singleton<DataManager>.Instance.GetLanguage("level"), m_UserCookie.level);
      UserCookie userCookie = null;
      AccountManager.CookieDictionary.TryGetValue(m_CookieInfo.id, out userCookie);
      m_SliderCountLabel.text = (m_CookieLvUpInfo == null) ? Singleton<DataManager>.Instance.GetLanguage("max") : string.Format("{0} / {1}", userCookie.count, m_CookieLvUpInfo.count);
      if (m_CookieLvUpInfo == null)
      {
        // At max level, the slider label shows the rarity's max level instead of a requirement
        // level.
        m_SliderLvLabel.text = string.Format("{0}", Singleton<DataManager>.Instance.GetCookieMaxLevel(m_CookieInfo.rarity));
        m_ExpSlider.value = 1f;
      }
      else
      {
        m_SliderLvLabel.text = string.Format("{0}", m_CookieLvUpInfo.level);
        m_ExpSlider.value = (float)userCookie.count / (float)m_CookieLvUpInfo.count;
      }
      m_LvEffect.SetActive(true);
      m_LvEffect.loop = true;
      m_LvEffect.AnimationName = string.Format("idle_{0:D2}", m_CookieInfo.rarity);

      PlayOpenFx();
    }
    else
    {
      EndPanel();
      
      SingletonObject<SoundManager>.Instance.PlayBGM(BGMType.bgm_lobby);

      var panel = SingletonObject<UIManager>.Instance.GetPanel(UIKey.CookiePanel);
      // Without a CookiePanel, the lobby experience display is refreshed instead.
      if (panel == null || ((panel is CookiePanel) == false))
      {
        LobbyPanel.UpdateExpsCommand();
        return;
      }

      var cookie_panel = panel as CookiePanel;
      System.Action callback = null;
      
      // If the count still covers another upgrade, CookiePanel.OnPopupUpgradeCookie is passed as
      // the callback for the end of the experience animation.
      if (Singleton<DataManager>.Instance.CanUpgrade(m_CookieInfo.rarity, m_UserCookie.level, m_UserCookie.count))
      {
        callback = cookie_panel.OnPopupUpgradeCookie;
      }

      SingletonObject<UIManager>.Instance.MoveExpAnimation(cookie_panel.GetPopupSelectCookiePosition(), callback);
    }
  }
}
