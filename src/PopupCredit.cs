/*
 * Popup that sets its label to the running application's version once, when the object awakes.
 */
using UnityEngine;

public class PopupCredit : PopupBase
{
    [SerializeField]
    public UILabel m_Version;

    private void Awake()
    {
        m_Version.text = string.Format("ver {0}", Application.version);
    }
}
