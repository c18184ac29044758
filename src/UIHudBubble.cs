/*
 * Floating text label that follows a target transform. Update adds frame time and closes it once
 * m_MaxTime, 1.5 s after each Open, is reached.
 */
using UnityEngine;

public class UIHudBubble : MonoBehaviour {
	float		m_Time;
	float		m_MaxTime = 1.5f;

	public UIFollowTarget followTarget;
	public UILabel label;

	public void Open( Transform _target , string _text )
	{
		// Starts far off to the left, outside the view, until the follower repositions it.
		this.transform.position = Vector3.left * 10000;
		followTarget.target = _target;
		gameObject.SetActive( true );
		label.text = _text;
		m_Time = 0f;
	}

	public bool isOpen { get { return gameObject.activeSelf; } }

	public void Close()
	{
		gameObject.SetActive( false );
	}

	void Update() {
		m_Time += Time.deltaTime;
		if( m_Time >= m_MaxTime )
			Close();
	}
}
