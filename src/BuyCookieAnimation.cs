/*
 * When the animator state exits, opens the cookie-buy popup through UIManager and, if one comes
 * back, tells it the buy animation finished.
 */
using UnityEngine;

public class BuyCookieAnimation : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CookieBuyPopupPanel panel = SingletonObject<UIManager>.Instance.OpenPanel<CookieBuyPopupPanel>(UIKey.popup_buy_cookie);
        if (panel)
            panel.FinishBuyCookieAnimation();
    }
}
