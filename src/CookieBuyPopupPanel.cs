/*
 * Fills the buy popup for a cookie shop item. The popup shows a price that rises with each earlier
 * purchase, the cookie's level and type and grade sprites, and the card count toward its next
 * level. The OK button checks the player's goods before sending the buy request. After the buy
 * animation ends, the same item is loaded again, and closing the popup forces the animation to its
 * end.
 */
using UnityEngine;

public class CookieBuyPopupPanel : BaseBuyPopupPanel<UserCookieShop>
{
    [SerializeField] private UISprite   m_TypeSprite            = null;
    [SerializeField] private UISprite   m_LvSprite              = null;
    [SerializeField] private UISprite   m_ExpBGSprite           = null;
    [SerializeField] private UISprite   m_ExpSliderSprite       = null;
    [SerializeField] private UISlider   m_CountSlider           = null;

    [SerializeField] private UILabel    m_LvLabel               = null;
    [SerializeField] private UILabel    m_CountLabel            = null;
    [SerializeField] private UISprite   m_GradeSprite           = null;
    [SerializeField] private UILabel    m_possessionQuantityLabel = null;

    //구매 시 애니
    [SerializeField] private UILabel    m_cardBuyLabel          = null;
    [SerializeField] private UISprite   m_AniSprite              = null;
    [SerializeField] private Animator m_buyAnimator = null;

    void Awake()
    {
        m_ItemWidth = 260;
    }

    public override bool SetInfo(UserCookieShop info)
    {
        if (!base.SetInfo(info))
        {
            return false;
        }

        var sellPrice = (float)info.sell_price;
        // The price grows linearly with purchases and is rounded up; for example, a base of 100
        // with 2 earlier buys and a multiple of 0.1 gives 120.
        sellPrice += sellPrice * info.buy_count * StaticData.shop_config_cookie_multiple;
        m_PriceLabel.text = Utility.castCashRest(Mathf.CeilToInt(sellPrice));

        // Without an owned cookie, level 1 data and a count of 0 are used.
        var user = AccountManager.GetUserCookieInfo(m_PurchaseItem.item_id[0]);
        var cookieInfo =
            Singleton<DataManager>.Instance.GetCookieData(m_PurchaseItem.item_id[0], user == null ? 1 : user.level);


        if (cookieInfo == null)
        {
            // The popup reports failure when no cookie data exists for that id and level.
            return false;
        }

        var levelUpInfo =
            Singleton<DataManager>.Instance.GetCookieLevelData(cookieInfo.rarity, cookieInfo.level);
        
        // 구매 전 에니메이션
        m_AniSprite.alpha = 0;
        m_AniSprite.spriteName = m_PurchaseItem.display_sprite;

        m_TypeSprite.spriteName = SpriteName.cookie_type(Team_Color.blue, cookieInfo.type);
        m_GradeSprite.spriteName = SpriteName.cookie_grade(cookieInfo);

        var key = SpriteName.cookie_image_key(user, levelUpInfo);
        m_LvSprite.spriteName = SpriteName.cookie_level(key);
        m_ExpBGSprite.spriteName = SpriteName.exp_progress_bg(key);
        m_ExpSliderSprite.spriteName = SpriteName.exp_progress(key);

        m_LvLabel.text = user == null ? "1" : user.level.ToString();
        // A null level-up record means the cookie is at its top level, so the label reads max.
        m_CountLabel.text = levelUpInfo == null
            ? Singleton<DataManager>.Instance.GetLanguage("max")
            : string.Format("{0} / {1}", user == null ? 0 : user.count, levelUpInfo.count);

        // The level color is used at the top level or once the owned count meets the requirement.
        m_LvLabel.effectColor = m_CountLabel.effectColor = levelUpInfo == null || (user != null && user.count >= levelUpInfo.count) ? CustomColor.LvColor : CustomColor.notLvColor;
        m_CountSlider.value = levelUpInfo == null ? 1 : ((float)(user == null ? 0 : user.count) / (float)levelUpInfo.count);

        return true;
    }

    public void BuyCookieAnimation(){
        m_buyAnimator.StopPlayback();
        m_buyAnimator.Play("buy_cookie", -1, 0);
    }

    public void FinishBuyCookieAnimation()
    {
        // Re-applies the same item so that every label is rebuilt from its current values.
        SetInfo(m_PurchaseItem);
    }

    protected override void PressOkBtn(GameObject go)
    {
        if (!AccountManager.CheckGoods(m_PurchaseItem.sell_type, m_PurchaseItem.sell_price))
        {
            return;
        }

        Singleton<NetworkManager>.Instance.buyShop(m_PurchaseItem.id);
    }

    public override void EndPanel()
    {
        base.EndPanel();

         // Jumps the animator to the end so the next opening does not resume partway through the
         // animation.
         m_buyAnimator.ForceStateNormalizedTime(1f);
         baseShopItem<UserCookieShop>.ResetShopItemCommand();
    }
}
