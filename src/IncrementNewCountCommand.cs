using UnityEngine;

public class IncrementNewCountCommand : Command
{
    public IncrementNewCountCommand() : base()
    {

    }

    /// 소유자의 신규번호를 갱신
	/// <param name="index">타입, 변수 등을 나타내는 index</param>
    /// <param name="value">증가량</param>
    public override bool Execute(int[] NewCount, UILabel[] NewCountLabel, int index, int value = 1)
    {
        IncrementNewCount(NewCount, NewCountLabel, index, value);
        return true;
    }

    /// <summary>
    /// 신규번호 증가
    /// </summary>
    /// <param name="index"> NEW_INDEX </param>
    /// <param name="value"> 증가량 </param>
    private void IncrementNewCount(int[] NewCount, UILabel[] NewCountLabel, int index, int value)
    {
        // Missing arrays or an out-of-range index make this a no-op, yet Execute still returns
        // true.
        if (NewCount == null || NewCountLabel == null)
            return;

        if (index < NewCount.Length && index < NewCountLabel.Length)
        {
            NewCount[index] += value;
            // Negative values decrement, clamped at zero, e.g. 2 with -5 gives 0.
            if (NewCount[index] < 0) NewCount[index] = 0;

            // The badge is shown only for a positive count, so a zero count keeps its label text
            // but stays hidden.
            NewCountLabel[index].gameObject.SetActive(0 < NewCount[index]);
            NewCountLabel[index].text = NewCount[index].ToString();
        }
    }
}
