/*
 * Scales a button with a springy tween when it is pressed or released, measured against the scale
 * the target had when first initialised. OnDisable puts the tween back to that scale so the button
 * does not stay shrunk.
 */
using UnityEngine;

public class ButtonAnimation : MonoBehaviour {

	public Vector3 hover = new Vector3(1.0f,1.0f,1.0f);
	public Vector3 pressed = new Vector3(0.9f, 0.9f, 0.9f);
	public float duration = 1f;
	public Transform tweenTarget;
	private Vector3 mScale;
	private bool mStarted = false;

	void Start()
	{
		// Start can also be reached from OnPress, so the flag keeps the rest scale from being
		// captured twice.
		if(!mStarted)
		{
			mStarted = true;
			if(tweenTarget == null) tweenTarget = transform;
			mScale = tweenTarget.localScale;
		}
	}

	void OnDisable()
	{
		if(mStarted && tweenTarget != null)
		{
			// Snaps any running tween to the rest scale and stops it.
			var ts = tweenTarget.GetComponent<TweenScale>();
			if(ts != null)
			{
				ts.value = mScale;
				ts.enabled = false;
			}
		}
	}

	void OnPress(bool isPressed)
	{
		if(enabled)
		{
			// Make sure that we are initialized
			if(!mStarted)  Start();
			// Activate the tween
			var ts = TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : (UICamera.IsHighlighted(gameObject) ? Vector3.Scale(mScale, hover) : mScale));
			ts.method = UITweener.Method.Linear;
			// The curve overshoots and then swings back (1.6, 0.7, 1.3 and so on) before settling
			// at 1, which gives a bounce toward the target scale.
			ts.animationCurve = new AnimationCurve(new Keyframe(0f, 0f),
												   new Keyframe(0.15f, 1.6f),
												   new Keyframe(0.3f, 0.7f),
												   new Keyframe(0.45f, 1.3f),
												   new Keyframe(0.6f, 0.85f),
												   new Keyframe(0.75f, 1.1f),
												   new Keyframe(0.9f, 0.95f),
												   new Keyframe(1.0f, 1f));
		}
	}
}
