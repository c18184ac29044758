/*
 * Plain state for an oven event window, with five goal slots preallocated and reward time off.
 */
using UnityEngine;

public class OvenEvent {
	public bool isRewardTime;
	public System.DateTime begin;
	public System.DateTime end;
	public System.DateTime rewardEnd;
	public int[] goal;
	public int maxStackCount;
	public OvenEvent () {
		isRewardTime = false;
		goal = new int[5];
		maxStackCount = 0;
	}
}
