/*
 * Coupon popup: the OK button sends the trimmed input to the network manager's UseCoupon, and
 * blank input opens the invalid-coupon notice instead.
 */
using UnityEngine;

public class PopupCoupon : PopupBase
{
    [SerializeField]
    private UIInput m_CouponText;

    [SerializeField]
    private GameObject m_OkBtn;

    private void Start()
    {
        base.Start();
        UIEventListener.OnClickEvent(m_OkBtn, UseCouponBtn);
    }

    private void UseCouponBtn(GameObject go)
    {
        // Surrounding whitespace is stripped first, so an entry of only spaces counts as blank.
        string text = m_CouponText.value.Trim();
        if (string.IsNullOrEmpty(text))
        {
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel("invalid_coupon");
        }
        else
        {
            Singleton<NetworkManager>.Instance.UseCoupon(text);
        }
    }
}
