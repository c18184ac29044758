/*
 * A pooled item that gets a random physics push and then, after the tween's delay, tweens in world
 * space to a target position. When the tween finishes it runs the callback, returns itself to the
 * pool through UIManager.Push, runs the command, and unblocks touch input. m_ForceList is static
 * and shared by all instances. Each Awake adds two random forces to it, so the list grows with
 * every instance created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OvenOpenItem : PoolObject {

    [SerializeField]
    TweenPosition m_TweenPos;

    static List<Vector3> m_ForceList;

    System.Action m_Command = null;
    System.Action m_Callback = null;

    void Awake()
    {
        if (m_TweenPos == null)
            m_TweenPos = GetComponent<TweenPosition>();
        
        // Replaces the tween's finish list, so MoveEnd is its only finish handler.
        m_TweenPos.onFinished = new List<EventDelegate>();
        m_TweenPos.onFinished.Add(new EventDelegate(MoveEnd));

        if (m_ForceList == null)
            m_ForceList = new List<Vector3>();

        // Each force is a point in the unit circle scaled by 10 to 50 and then by 3, so its length
        // is at most 150.
        m_ForceList.Add(Random.insideUnitCircle * Random.Range(10f, 50f) * 3f);
        m_ForceList.Add(Random.insideUnitCircle * Random.Range(10f, 50f) * 3f);

        m_TweenPos.worldSpace = true;
    }

    /// <summary>
    /// SetMove clears m_Callback, so the callback must be assigned after calling it.
    /// </summary>
    public void SetMoveAction(Vector3 end_pos, System.Action callback)
    {
        SetMove(end_pos);
        m_Callback = callback;
    }
    
    public void SetMove(Vector3 end_pos, System.Action command = null)
    {
        m_Command = command;
        m_Callback = null;
        m_TweenPos.to = end_pos;
        StartCoroutine(MoveEnumerator());
    }

    public void SetCommand(System.Action command)
    {
        m_Command = command;
    }

    IEnumerator MoveEnumerator()
    {
        rigidbody.AddForce(m_ForceList[Random.Range(0, m_ForceList.Count)]);
        // Reuses the tween's delay as the time the physics push plays before the tween takes over.
        yield return new WaitForSeconds(m_TweenPos.delay); // 몇 초 뒤에 동작하게 하기

        // Stops the physics motion and starts the tween from wherever the push left the item.
        rigidbody.velocity = Vector3.zero;
        m_TweenPos.from = this.Position;
        m_TweenPos.enabled = true;

        m_TweenPos.ResetToBeginning();
        m_TweenPos.PlayForward();

        yield break;
    }
    
    public void SetMoveAndActiveLobby(Vector3 end_pos, System.Action command = null)
    {
        m_TweenPos.to = end_pos;
        m_Command = command;
        m_Callback = null;
        StartCoroutine(ActiveLobbyMoveEnumerator());
    }

    IEnumerator ActiveLobbyMoveEnumerator()
    {
        rigidbody.AddForce(m_ForceList[Random.Range(0, m_ForceList.Count)]);
        yield return new WaitForSeconds(m_TweenPos.delay); // 몇 초 뒤에 동작하게 하기

        rigidbody.velocity = Vector3.zero;
        m_TweenPos.from = this.Position;
        m_TweenPos.enabled = true;

        m_TweenPos.ResetToBeginning();
        m_TweenPos.PlayForward();
    }

    /// <summary>
    /// The callback runs before the item is pushed back to the pool, and the command runs after.
    /// Touch input is unblocked last.
    /// </summary>
    private void MoveEnd()
    {
        m_TweenPos.enabled = false;

        if (m_Callback != null)
            m_Callback();

        SingletonObject<UIManager>.Instance.Push(this, true, false, true);

        if (m_Command != null) 
            m_Command();
        SingletonObject<UIManager>.Instance.BlockTouchEvent(false);
    }

}
