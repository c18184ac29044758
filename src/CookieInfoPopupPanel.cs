/*
 * Shows a popup with one cookie's name, sprites, base stats, next-level stat gains, progress
 * toward the next level, its skill and its upgrade price, with "use" and "upgrade" buttons.
 * SetInfo fills it for an owned cookie and SetPreviewInfo fills it for a cookie shown at level 1
 * with both buttons hidden. Both paths end in RefreshCookieinnfo, which redraws every widget.
 * RefreshCookieCommand redraws an open popup with the close check armed, and ShowPanel then reads
 * that flag to decide whether the popup may appear again. The upgrade button spends the price
 * cached by the last redraw, and both buttons close the popup through BackEvent.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

public class CookieInfoPopupPanel : PopupBase
{	
  [SerializeField]
  private UILabel m_CookieNameLabel;

  [SerializeField]
  private UISprite m_CookieSprite;

  [SerializeField]
  private UISprite m_CookieTypeSprite;

  [SerializeField]
  private UISprite m_BGSprite;

  [SerializeField]
  private UISprite m_CookieGrade;

  [SerializeField]
  private UILabel m_RarityLabel;

  [SerializeField]
  private UILabel m_TypeLabel;

  [SerializeField]
  private UILabel m_HPLabel;

  [SerializeField]
  private UILabel m_ShootLabel;

  [SerializeField]
  private UILabel m_WeightLabel;

  [SerializeField]
  private UILabel m_AttLabel;

  [SerializeField]
  private UILabel m_DefLabel;

  [SerializeField]
  private UILabel m_SpiritLabel;

  [SerializeField]
  private UILabel m_HPUpLabel;

  [SerializeField]
  private UILabel m_ShootUpLabel;

  [SerializeField]
  private UILabel m_WeightUpLabel;

  [SerializeField]
  private UILabel m_AttUpLabel;

  [SerializeField]
  private UILabel m_DefUpLabel;

  [SerializeField]
  private UILabel m_SpiritUpLabel;

  [SerializeField]
  private UISprite m_SkillSprite;

  [SerializeField]
  private UILabel m_SkillLabel;

  [SerializeField]
  private GameObject m_UseBtn;

  [SerializeField]
  private GameObject m_UpgradeBtn;

  [SerializeField]
  private UILabel m_UpgradeGoldLabel;

  [SerializeField]
  private UILabel m_healthLabel;

  [SerializeField]
  private UILabel m_offensePowerLabel;

  [SerializeField]
  private UILabel m_shootPoserLabel;

  [SerializeField]
  private UILabel m_deffenceLabel;

  [SerializeField]
  private UILabel m_weightLabel;

  [SerializeField]
  private UILabel m_spiritLabel;

  [SerializeField]
  private UILabel m_specialAttInfoLabel;

  [SerializeField]
  private UILabel m_useLabel;

  [SerializeField]
  private UILabel m_upgradeLabel;

  [SerializeField]
  private UILabel m_ExpLabel;

  [SerializeField]
  private UILabel m_LevelLabel;

  [SerializeField]
  private UISlider m_CountSlider;

  [SerializeField]
  private UISprite m_LvSprite;

  [SerializeField]
  private UISprite m_ExpBGSprite;

  [SerializeField]
  private UISprite m_ExpSliderSprite;

  [SerializeField]
  private Animator m_LevelAnimation;

  /// <summary>
  /// Filled only by SetInfo; the preview path never reads it, because the level it shows is fixed
  /// at 1.
  /// </summary>
  UserCookie m_UserCookie;
  CookieInfo m_CookieInfo;  
  /// <summary>
  /// The list entry the popup was opened from. pressUseBtn hands it to its CookiePanel, so the use
  /// button depends on SetInfo having run.
  /// </summary>
  UserCookieItem m_Item;  
  /// <summary>
  /// Cached on the first redraw so the button can be repositioned on every later redraw.
  /// </summary>
  Transform m_UpgradeTrans;
  /// <summary>
  /// Each RefreshCookieinnfo call sets this to its isCheck argument, and the next ShowPanel clears
  /// it. It is true only after RefreshCookieCommand.
  /// </summary>
  bool m_isCloseCheck = false;
  /// <summary>
  /// Upgrade price from the last redraw. It is 0 when the level table has no entry, which is the
  /// max-level case. pressUpgradeBtn subtracts it from the gold.
  /// </summary>
  int m_UpgradeGold = 0;

  /// <summary>
  /// Redraws the popup if UIManager holds it, and arms the close check for the next ShowPanel.
  /// </summary>
  public static void RefreshCookieCommand()
  {
    var panel = SingletonObject<UIManager>.Instance.GetPanel<CookieInfoPopupPanel>(UIKey.popup_info_cookie);
    if (panel)
    {
      panel.RefreshCookieinnfo(true);
    }
  }
  
  protected override void Start()
  {
    base.Start();

    // Handlers are bound once in Start. SetInfo must have run before the use button is pressed,
    // because its handler reads m_Item.
    UIEventListener.OnClickEvent(m_UseBtn, pressUseBtn);
    UIEventListener.OnClickEvent(m_UpgradeBtn, pressUpgradeBtn);
    
  }

  public override void ShowPanel(System.Action action)
  {
    // The flag is consumed here, so only the first ShowPanel after a RefreshCookieCommand redraw
    // is filtered.
    if (m_isCloseCheck)
    {
      m_isCloseCheck = false;
      // With no level entry, meaning the cookie is at max level, the popup stays hidden.
      var info1 = Singleton<DataManager>.Instance.GetCookieLevelData(m_CookieInfo.rarity, m_UserCookie.level);
      if (info1 == null)
      {
        return;
      }
      else
      {
        var current_progress_value = Utility.IntToFloatDivision(m_UserCookie.count, info1.count);
        // Only a cookie that is ready to upgrade but short of gold is shown. Example: a count of
        // 10 of 10 needed gives 1.0; with a price of 500 and 300 gold the popup shows, while 600
        // gold or a count of 5 keeps it hidden.
        bool isGoldOver = (current_progress_value >= 1.0 && info1 != null && AccountManager.gold < info1.price);

        if (!isGoldOver)
        {
          return;
        }
      }
    }

    base.ShowPanel(action);
  }
  
  /// <summary>
  /// 쿠키의 정보를 컨트롤 합니다.
  /// </summary>
  /// <param name="userCookie">User cookie.</param>
  /// <param name="info">쿠키의 data 값.</param>
  public void SetInfo(UserCookie userCookie, CookieInfo info, UserCookieItem item)
  {
    m_UserCookie = userCookie;
    m_CookieInfo = info;
    m_Item = item;

    RefreshCookieinnfo(false);
  }

  public void SetPreviewInfo(CookieInfo info)
  {
    m_CookieInfo = info;

    RefreshCookieinnfo(false, true);
  }
  
  /// <summary>
  /// isCheck is stored for ShowPanel. isPreview fixes the name's level at 1 and hides both buttons.
  /// Stats come from m_CookieInfo, and progress comes from the account's copy of the cookie, read
  /// as a count of 0 when the account does not own it.
  /// </summary>
  public void RefreshCookieinnfo(bool isCheck, bool isPreview = false)
  {
    m_isCloseCheck = isCheck;

    var manager = Singleton<DataManager>.Instance;
    int level = isPreview ? 1 : m_UserCookie.level; 
    m_CookieNameLabel.text = string.Format("{0} {1} {2}", manager.GetLanguage("level"), level, manager.GetLanguage(m_CookieInfo.name));
    m_CookieSprite.spriteName = SpriteName.cookie(m_CookieInfo);

    m_CookieTypeSprite.spriteName = SpriteName.cookie_type(Team_Color.blue, m_CookieInfo.type);
    //쿠키 배경
    m_BGSprite.spriteName = SpriteName.cookie_grade_bg(m_CookieInfo);
    //쿠키 계급 (브론즈. 실버. 골드)        
    m_CookieGrade.spriteName = SpriteName.cookie_grade(m_CookieInfo);
    m_RarityLabel.text = Singleton<DataManager>.Instance.GetLanguage(m_CookieInfo.rarity_Name);
    m_TypeLabel.text = Singleton<DataManager>.Instance.GetLanguage( string.Format("type_{0}",m_CookieInfo.type_Name));

    // m_label is inherited from the base panel and holds the localized description.
    m_label.text = Singleton<DataManager>.Instance.GetLanguage(m_CookieInfo.description);

    //스테이터스
    m_HPLabel.text = SetStatLabel(m_CookieInfo.stamina);
    m_ShootLabel.text = SetStatLabel(m_CookieInfo.add_ball_attack);
    m_WeightLabel.text = SetStatLabel(m_CookieInfo.mass);
    m_AttLabel.text = SetStatLabel(m_CookieInfo.attack);

    m_DefLabel.text = SetStatLabel(m_CookieInfo.ball_defense);
    m_SpiritLabel.text = SetStatLabel(m_CookieInfo.energy_up_base);

    //레벨업 증가치
    var info = AccountManager.GetUserCookieInfo(m_CookieInfo.id);
    // Level-up requirement for the cookie's level. Null is treated below as max level: the bar is
    // full and the text reads the localized max.
    var nextInfo = Singleton<DataManager>.Instance.GetCookieData(m_CookieInfo.id, m_CookieInfo.level);
    var list_info = Singleton<DataManager>.Instance.GetCookieLevelData(nextInfo.rarity, nextInfo.level);
    var image_key = SpriteName.cookie_image_key(info, list_info);

    m_LvSprite.spriteName = SpriteName.cookie_level(image_key);
    m_ExpBGSprite.spriteName = SpriteName.exp_progress_bg(image_key);
    m_ExpSliderSprite.spriteName = SpriteName.exp_progress(image_key);

    // CanUpgrade receives the account's count, or 0 if the cookie is not owned. The same result
    // picks the looping animation state.
    var canUpgrade = Singleton<DataManager>.Instance.CanUpgrade(m_CookieInfo.rarity, m_CookieInfo.level, info == null ? 0 : info.count);
    m_LevelAnimation.Play(canUpgrade ? "FX_levelup_progress" : "FX_levelup_idle");

    if (canUpgrade)
    {
      // Table row for the next level. Each gain is that row minus the current row, and
      // SetLvUpLabel leaves non-positive gains blank.
      var test = Singleton<DataManager>.Instance.GetCookieData(m_CookieInfo.id, m_CookieInfo.level+1);      
      SetLvUpLabel(m_HPUpLabel, (test.stamina - m_CookieInfo.stamina));
      SetLvUpLabel(m_ShootUpLabel, (test.add_ball_attack - m_CookieInfo.add_ball_attack));
      SetLvUpLabel(m_WeightUpLabel, (test.mass - m_CookieInfo.mass));
      SetLvUpLabel(m_AttUpLabel, (test.attack - m_CookieInfo.attack));
      SetLvUpLabel(m_DefUpLabel, (test.ball_defense - m_CookieInfo.ball_defense));
      SetLvUpLabel(m_SpiritUpLabel, (test.energy_up_base - m_CookieInfo.energy_up_base));            
    }
    else
    {
      // When no upgrade is ready, all six gain labels are hidden.
      m_HPUpLabel.SetActive(false);
      m_ShootUpLabel.SetActive(false);
      m_WeightUpLabel.SetActive(false);
      m_AttUpLabel.SetActive(false);
      m_DefUpLabel.SetActive(false);
      m_SpiritUpLabel.SetActive(false);      
    }

    //레벨.
    m_LevelLabel.text = m_CookieInfo.level.ToString();

    m_ExpLabel.text = (list_info == null) ? Singleton<DataManager>.Instance.GetLanguage("max") : string.Format("{0} / {1}", (info == null ? 0 : info.count), list_info.count);
    // Example: 3 of 10 needed sets the bar to 0.3 and the text to "3 / 10".
    m_CountSlider.value = (list_info == null) ? 1.0f : (float)(info == null ? 0 : info.count) / (float)list_info.count;        

    //스킬.
    var skillInfo = manager.GetSkillData(m_CookieInfo.skill01);
    if (skillInfo != null)
    {
      m_SkillSprite.spriteName = skillInfo.sprite_name;
      m_SkillLabel.text = manager.GetLanguage(skillInfo.description);
    }
    else
    {
      // A cookie with no skill entry gets an empty sprite and text, so nothing from a previously
      // shown cookie remains.
      m_SkillSprite.spriteName = string.Empty;      
      m_SkillLabel.text = string.Empty; 
    }    

    //강화 비용

    var info1 = Singleton<DataManager>.Instance.GetCookieLevelData(m_CookieInfo.rarity, m_CookieInfo.level);

    // With no level entry the price is 0 and the label reads max.
    m_UpgradeGold = (info1 != null) ? info1.price : 0;
    m_UpgradeGoldLabel.text = (info1 != null) ? Utility.castCashRest(info1.price) : Singleton<DataManager>.Instance.GetLanguage("max");
    
    // 사용 중 체크
    var cookiePanel = SingletonObject<UIManager>.Instance.GetPanel<CookiePanel>(UIKey.CookiePanel);
    // The deck is the one CookiePanel is viewing if that panel exists, otherwise the account's
    // current deck. A null deck or null list counts as not in use.
    UserDeck deck;
    if (cookiePanel)
    {
      deck = cookiePanel.m_CurViewDeck;
    }
    else
    {
      deck = AccountManager.GetCurrentDeck;
    }
    var isInDeck = (deck != null && deck.CookieIDList != null && deck.CookieIDList.Contains(m_CookieInfo.id));    
    // 버튼 숨기기.
    if (m_UpgradeTrans == null)
    {
      m_UpgradeTrans = m_UpgradeBtn.transform;

    }
    // Moving left by the current x plus the offset places the button at an absolute x of 0 when
    // the cookie is in the deck and -140 when it is not, so repeated redraws do not drift.
    // Example: x of 60 and not in the deck gives 60 - (60 + 140) = -140.
    m_UpgradeTrans.localPosition += Vector3.left * (m_UpgradeTrans.localPosition.x + (isInDeck ? 0 : 140));
    
    m_UpgradeBtn.SetActive(!isPreview);
    // The use button is offered only for an owned cookie that is not already in the deck.
    m_UseBtn.SetActive(!isInDeck && !isPreview);
  }

  void pressUseBtn(GameObject go)
  {
    m_Item.m_CookiePanel.ChangePosition(m_Item);
    
    BackEvent();
  }

  void pressUpgradeBtn(GameObject go)
  {
    // Readiness is checked again from account data at press time. The price used is the one cached
    // by the last redraw.
    var info = AccountManager.GetUserCookieInfo(m_CookieInfo.id);
    var canUpgrade = Singleton<DataManager>.Instance.CanUpgrade(m_CookieInfo.rarity, m_CookieInfo.level, info == null ? 0 : info.count);
    if (canUpgrade && m_UpgradeGold <= AccountManager.gold)
    {
      // 강화 패킷.
      Singleton<NetworkManager>.Instance.upgradeCookie(m_CookieInfo.id);
      // Gold is lowered locally right after the request is sent.
      AccountManager.SetGold(AccountManager.gold - m_UpgradeGold);
    }
    else if (canUpgrade)
    {
      SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_GOLD_ERROR);      
    }

    BackEvent();
  }

  /// <summary>
  /// A non-positive gain blanks the label but leaves its active state as it was. A positive gain
  /// activates the label and shows up to two decimals with a plus sign: 2.5 gives "+2.5" and 1.456
  /// gives "+1.46".
  /// </summary>
  void SetLvUpLabel(UILabel label, float value)
  {
    if (value <= 0)
    {
      label.text = string.Empty;
      return;
    }
    label.SetActive(true);
    label.text = string.Format("+{0:0.##}", value);
  }

  string SetStatLabel(float value)
  {
    // Shows up to two decimals without trailing zeros: 10 gives "10" and 3.456 gives "3.46".
    return string.Format("{0:0.##}", value);
  }

}
