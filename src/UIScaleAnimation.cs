/*
 * Each time the object is enabled, tweens its scale from zero to one over 0.3 seconds with no
 * delay, shaped by the serialized animation curve.
 */
using UnityEngine;

public class UIScaleAnimation : BaseMonoBehaviour {

	static readonly float duration = 0.3f;
	static readonly float startDelay = 0f;
	static readonly Vector3 scaleTo = new Vector3(1,1,1);

	[SerializeField] private AnimationCurve animationCurve;

	void Start()
	{
		open();
		close();
	}

	void OnEnable()
	{
		open();
	}
	void OnDisable()
	{
		close();
	}
	private void open()
	{
		var tween = TweenScale.Begin (gameObject, duration, scaleTo);
		tween.from = Vector3.zero * 0.7f;
		tween.duration = duration;
		tween.delay = startDelay;
		tween.animationCurve = this.animationCurve;
	}

	private void close()
	{
	}
}
