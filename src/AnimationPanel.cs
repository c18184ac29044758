using UnityEngine;

public class AnimationPanel : BaseMonoBehaviour {

    /// <summary> Animation을 실행후 호출할 함수 </summary>
    [HideInInspector]
    public System.Action command;

    /// <summary>
    /// These work like command, as extra callbacks for animation events, and each does nothing
    /// while null.
    /// </summary>
    [HideInInspector]
    public System.Action command2;
    [HideInInspector]
    public System.Action command3;
    
    /// <summary>
    /// Animation을 실행후 호출할 함수
    /// </summary>
    public void DoAction()
    {
        if (command != null)
        {
            command();
        }      
    }

    public void DoAction2()
    {
        if (command2 != null)
        {
            command2();
        }
    }

    public void DoAction3()
    {
        if (command3 != null)
        {
            command3();
        }
    }

    /// <summary>
    /// 오브젝트 비활성화
    /// </summary>
    public void SetActiveFalse()
    {
        gameObject.SetActive(false);
    }
}
