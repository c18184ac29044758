/*
 * Pairs a screen animation type with the skeleton animation object that plays it.
 */
using UnityEngine;

/*! 表示するアニメーションType */
[System.Serializable]
public class ScreenAniMap
{
	public ScreenAni ani_type;
	public SkeletonAnimation ani_object;
}
