using UnityEngine;

public class SkillFunc
{
	public SkillFunc()
	{

	}

	//쏘기 기준 플레이어 속도가 기준임.

	/// <summary>
	/// Skillを実行する主人の速度でスキルスピードを増やす処理
	/// </summary>
	/// <returns>The shoot power.</returns>
    /// <param name="p">発動スキルイ</param>
    /// <param name="addPower">値</param>
    public static Vector2 GetShootPower(Player p, float addPower)
    {
        Vector2 currentVel = p.rigidbody2D.velocity;
        // addPower is a fraction added to current velocity, e.g. 0.5 turns (4,0) into (6,0); -1
        // gives zero.
        Vector2 newVel = (1 + addPower) * currentVel;

        return newVel;
    }

	/// <summary>
	/// Targetの重さを増やす処理
	/// </summary>
	/// <returns>The mass.</returns>
	/// <param name="bo">BaseObject.</param>
	/// <param name="addMass">値</param>
	public static float GetMass(BaseObject bo, float addMass)
	{
		float mass = bo.rigidbody2D.mass;
		// A fraction: 0.2 turns mass 5 into 6.
		float newMss = (1 + addMass) * mass;
		
		return newMss;
	}

	/// <summary>
	/// Targetの大きさを調整する処理(膨張にも、収縮にも使うこと)
	/// </summary>
	/// <returns>The add scale.</returns>
	/// <param name="bo">CookieBallBase.</param>
	/// <param name="addScale">値</param>
	public static Vector3 GetAddScale(CookieBallBase bo, float addScale)
	{
		// Scales from the base scale rather than the current one, so repeated calls don't
		// compound; negative values shrink.
		Vector3 scale = bo.GetBaseScale();
		Vector3 newScale = (1 + addScale) * scale;
		
		return newScale;
	}

	/// <summary>
	/// TargetビスケットのLevelに合わせてエネルギー値を獲得する処理
	/// </summary>
	/// <returns>The add energy.</returns>
	/// <param name="p">Player.</param>
	/// <param name="value">返還の値</param>
	public static int GetAddEnergy(Player p, int value)
	{
		int lv = p.m_CookieInfo.level;
		
		// Each level above 1 adds 11.5%, e.g. value 100 at level 3 gives 123; level 1 leaves it
		// unchanged.
		float energy = value * (1f + ((float)(lv-1) * 0.115f) );
		
		return (int)energy;
	}

	/// <summary>
	/// 攻撃力 X デバフの値 = データの値
	/// </summary>
	/// <returns>The damage.</returns>
	/// <param name="p">Player.</param>
	/// <param name="value">Value.</param>
	public static int GetDamage(Player p, float value)
	{
		float attack = p.Attack;
		// Truncated toward zero, e.g. 1.5 times attack 33 gives 49.
		int damage = (int)(value * attack );
		
		return damage;
	}
}
