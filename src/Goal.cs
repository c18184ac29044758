/*
 * Fires a goal post Animator trigger named after the given enum value.
 */
using UnityEngine;

public class Goal : BaseObject {
    [SerializeField]
    private Animator m_GoalPost;
    public void SetAnimationTrigger(GoalPostAniamtion animationName) {
        m_GoalPost.SetTrigger(animationName.ToString());
    }
}
