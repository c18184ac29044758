/*
 * Flashes the child TweenAlpha effects at random while the panel is shown. Awake queues and hides
 * them all. Once a second, 2 to 4 are taken from the queue, shown for twice their tween duration,
 * then hidden and queued again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChampionPanel : BasePanel {
    private Queue<TweenAlpha> m_Queue;

    private void Awake()
    {
        m_Queue = new Queue<TweenAlpha>();
        var packet = GetComponentsInChildren<TweenAlpha>();
        for (int i = 0; i < packet.Length; i++)
        {
            m_Queue.Enqueue(packet[i]);
            packet[i].gameObject.SetActive(false);
        }
    }

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(action);
        StartCoroutine(EventFxIEnumerator());
    }

    private IEnumerator EventFxIEnumerator()
    {
        WaitForSeconds wait = new WaitForSeconds(1f);
        while (true)
        {       
            var count = Random.Range(2, 5);       
            // The bound shrinks as effects leave the queue: with 3 queued and a count of 4, only 2
            // are taken.
            for (int i = 0; i < count && i<m_Queue.Count; i++)
            {
                StartCoroutine(EndEvent(m_Queue.Dequeue()));
            }
            yield return wait;
        }
    }

    private IEnumerator EndEvent(TweenAlpha tween)
    {
        tween.gameObject.SetActive(true);
        yield return new WaitForSeconds(tween.duration * 2f);
        tween.gameObject.SetActive(false);
        m_Queue.Enqueue(tween);
    }

    public override void EndPanel()
    {
        base.EndPanel();
    }
}
