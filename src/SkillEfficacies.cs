/*
 * Holds the skill efficacy types. Most subclasses of SkillEfficacy override ApplySkillEffect to
 * change a BaseObject the skill reaches: its stats, physics layer, rigidbody, state or life. Many
 * of them undo that change in EndSkillTarget or EndSkill. Efficacies with lasting effects keep the
 * objects they touched in a list or dictionary so that the undo step can reach them later. Checks
 * such as type, isDead, containCollisionDic and IsChangeBall decide which hits count.
 * CreateJsonArrayData and DecodeJsonArrayData write that collection to a JSONArray and rebuild it
 * from a string, sometimes reapplying the effect through a callback.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

/// <summary> 방어력 퍼센트 증가 발동체 /// </summary>
public class SkillAddParcentDefense : SkillEfficacy
{
	public SkillAddParcentDefense() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;
		Player player = bo as Player;
		// The value is treated as a percentage and passed as a fraction, so an efficacy value of
		// 20 becomes 0.2.
		player.SetAddDefencePercent(m_EfficacyValue / 100f);
	}

	public override void EndSkillTarget(BaseObject bo)
	{
		if (!(bo is Player)) return;
		(bo as Player).ResetAddDefence();
	}
}

/// <summary> 방어력 증가 발동체 /// </summary>
public class SkillAddDefense : SkillEfficacy
{
	public SkillAddDefense() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;
		Player player = bo as Player;
		// Unlike the percent variant, the flat integer form of the value is used; both variants
		// are undone by the same ResetAddDefence call.
		player.SetAddDefence(m_EfficacyValueToInt);
	}

	public override void EndSkillTarget(BaseObject bo)
	{
		if (!(bo is Player)) return;
		(bo as Player).ResetAddDefence();
	}
}

/// <summary> 무적 발동체 /// </summary>
public class SkillInvincibility : SkillEfficacy
{
	public SkillInvincibility() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;
		Player player = bo as Player;
		player.SetInvincibility(true);
	}

	public override void EndSkillTarget(BaseObject bo)
	{
		if (!(bo is Player)) return;
		Player player = bo as Player;
		player.SetInvincibility(false);
	}
}

/// <summary> 무적 횟수 발동체 /// </summary>
public class SkillInvincibilityCount : SkillEfficacy
{
	private ushort m_DamageID;
	/// <summary>
	/// Reusable replay buffer, so a record can be sent for each blocked hit without allocating a
	/// new queue each time.
	/// </summary>
	private SimpleQue<Replay_Skill_info> m_SendDamageID;

	public SkillInvincibilityCount() : base(false) { }

	public override void Init(Player player, ushort id, float efficacyVariable, skillstartinfo start_info, skilltargetinfo target_info, SkillDefine.BaseSkillController controller)
	{
		base.Init(player, id, efficacyVariable, start_info, target_info, controller);
		// The damage id sent with every replay record is fixed to ushort.MaxValue; the queue is
		// created only on the first Init and reused after that.
		m_DamageID = ushort.MaxValue;
		if (m_SendDamageID == null)
			m_SendDamageID = new SimpleQue<Replay_Skill_info>();
	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;
		Player player = bo as Player;
		// The player keeps the count and calls SendSKill and EndSkill back, so this efficacy does
		// not track blocked hits itself.
		player.SetInvincibilityCount(m_EfficacyValueToInt, SendSKill, EndSkill);
	}

	private void SendSKill(Player p)
	{
		var RCInstance = ReplayController.Instance;
		SimpleQue<Target_info> aSendTargetID = new SimpleQue<Target_info>();
		// Builds a one-entry target list naming the protected player by user index and object id.
		aSendTargetID.Add(RCInstance.NEW_Targetinfo(p.UserIdx, p.ObjectID));
		m_SendDamageID.Add(RCInstance.NEW_ReplaySkillinfo(m_DamageID, aSendTargetID));
		m_Player.AddReplaySkillData(CollisionObjectType.None, m_SendDamageID);
		// Cleared after recording so each blocked hit sends its own record once.
		m_SendDamageID.Clear();
	}

	private void EndSkill(Player p)
	{
		// Invoked by the player through the callback registered in ApplySkillEffect, passing the
		// caster's cookie name.
		p.EndCheckInvincibility(m_Player.m_CookieInfo.name);
	}

	public override void EndSkillTarget(BaseObject bo)
	{
		if (!(bo is Player)) return;
		Player player = bo as Player;
		player.ResetInvincibilityCount(m_Player.m_CookieInfo.name);
	}
}

/// <summary> 밀어내기 발동체 /// </summary>
public class SkillPushPower : SkillEfficacy
{
	public SkillPushPower()
		: base() { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		// Pushes the target away from the caster along the normalized line between them, with
		// speed m_EfficacyValue added to its current velocity. Example: caster at (0,0), target at
		// (3,4) and value 10 give direction (0.6,0.8) and add (6,8). If both share a position,
		// Unity's Normalize leaves a zero vector and nothing is added.
		Vector2 pushDir = (Vector2)(bo.transform.position - m_Player.transform.position);
		pushDir.Normalize();
		bo.rigidbody2D.velocity += pushDir * m_EfficacyValue;
	}
}

/// <summary> 쿠키볼 발동체 /// </summary>
public class SkillCookieTBall : SkillEfficacy
{
	/// <summary>
	/// Players currently turned into balls; CreateJsonArrayData serializes this list.
	/// </summary>
	private List<CookieBallBase> m_ObjList = new List<CookieBallBase>();

	public SkillCookieTBall() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;
		Player player = bo as Player;
		if (player.isDead) return;
		// The local user's player goes to BallPlayer1Layer and any other player goes to
		// BallPlayer2Layer.
		player.SetLayer(player.UserIdx == AccountManager.user_idx ? LayerNumber.BallPlayer1Layer : LayerNumber.BallPlayer2Layer);

		Ball ball = BaseMode.m_Ball;
		SkeletonAnimation anim = ball.SpineAnimator;
		// Copies the main ball's skeleton, initial skin and collider radius onto the player, so
		// the player looks and collides like the ball until EndSkillTarget restores it.
		player.SetOtherAnimation(anim.skeletonDataAsset, "idle", ball.collider2D.radius, anim.initialSkinName);
		player.SetBallEvent();
		// BaseMode.m_BallList receives the player here without a duplicate check; only m_ObjList
		// is guarded against duplicates.
		BaseMode.m_BallList.Add(player);

		if (!m_ObjList.Contains(player))
		{
			m_ObjList.Add(player);
		}
	}

	public override void EndSkillTarget(BaseObject bo)
	{
		if (!(bo is Player)) return;
		Player player = bo as Player;
		if (player.isDead) return;
		player.SetLayer();
		player.ResetOtherAnimation();
		player.RemoveBallEvent();
		BaseMode.m_BallList.Remove(player);
		// The whole list is cleared when any single target ends, not just the entry for this
		// player.
		m_ObjList.Clear();
	}

	public override void CreateJsonArrayData(JSONArray node)
	{
		// Encodes every entry as userIdx_objectId, joined with '#', into one JSON string element.
		// Example: two players give "5_3#7_4".
		var sb = new System.Text.StringBuilder();
		for (int i = 0; i < m_ObjList.Count; ++i)
		{
			var ball = m_ObjList[i];
			if (sb.Length > 0)
				sb.Append("#");
			sb.Append(ball.UserIdx).Append('_').Append(ball.ObjectID);
		}
		node.Add(new JSONData(sb.ToString()));
	}

	public override void DecodeJsonArrayData(params object[] args)
	{
		if (args.Length == 0)
			return;
		JSONNode node = JSONNode.Parse((string)args[0]);
		if (node == null)
			return;
		// Only the first element is read, which matches the single joined string that
		// CreateJsonArrayData writes.
		var split = Utility.GetSplit(node[0].Value, '#');
		if (split == null)
			return;

		for (int i = 0; i < split.Length; ++i)
		{
			var data = Utility.GetSplit(split[i], '_');
			ulong userId = Convert.ToUInt64(data[0]);
			ushort objectId = Convert.ToUInt16(data[1]);
			// Objects that can no longer be found are skipped, and entries already in the list are
			// not added again.
			var ball = BaseMode.FindCookie(objectId, userId);
			if (ball != null && !m_ObjList.Contains(ball))
			{
				m_ObjList.Add(ball);
			}
		}
	}
}

/// <summary> 부활 발동체 /// </summary>
public class SkillResurrection : SkillEfficacy
{
	/// <summary>
	/// The resurrection waits until m_CurentTurnCount reaches m_TargetTurnCount; both are reset in
	/// SelfWaitResurrection.
	/// </summary>
	private byte m_TargetTurnCount;
	private byte m_CurentTurnCount;
	private bool m_isWait;

	public SkillResurrection() : base() { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;
		Player player = bo as Player;

		// Only dead players are affected.
		if (!player.isDead) return;

		if (player == m_Player)
		{
			// When the caster is the dead player, the revival is delayed until the next turn
			// starts. Any other player is revived immediately with m_EfficacyValue.
			SelfWaitResurrection();
			Utility.StartCoroutineWithGameManager(WaitResurrection(player));
		}
		else
		{
			player.Resurrection(m_EfficacyValue);
		}
	}

	/// <summary> 본인 부활일때 체크 </summary>
	private void SelfWaitResurrection()
	{
		m_CurentTurnCount = 0;
		m_TargetTurnCount = 1;

		// Subscribes to the turn-start event so that the coroutine below can see turns passing.
		BaseMode.m_TurnStartAction += AddTurnCount;
	}

	private void AddTurnCount()
	{
		m_CurentTurnCount += 1;
	}

	private IEnumerator<object> WaitResurrection(Player p)
	{
		// Polls once per frame. With a target of 1, the loop exits on the first turn start after
		// the caster died.
		while (m_TargetTurnCount > m_CurentTurnCount)
		{
			yield return null;
		}

		// Unsubscribes before reviving so that later turns no longer increment the counter.
		BaseMode.m_TurnStartAction -= AddTurnCount;
		p.Resurrection(m_EfficacyValue);
	}
}

/// <summary> 통과하기 발동체 /// </summary>
public class SkillPierce : SkillEfficacy
{
	public SkillPierce() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is CookieBallBase)) return;
		CookieBallBase cookieBallBase = bo as CookieBallBase;
		// Players and balls go to separate dimension layers; any other CookieBallBase keeps its
		// layer.
		if (cookieBallBase is Player)
		{
			cookieBallBase.SetLayer(LayerNumber.DimensionPlayerLayer);
		}
		else if (cookieBallBase is Ball)
		{
			cookieBallBase.SetLayer(LayerNumber.DimensionBallLayer);
		}
	}

	public override void EndSkillTarget(BaseObject bo)
	{
		if (!(bo is CookieBallBase)) return;
		CookieBallBase cookieBallBase = bo as CookieBallBase;
		// The parameterless SetLayer is used to return the object to its normal layer.
		cookieBallBase.SetLayer();
	}
}

/// <summary> 일정시간동안 조작 불가 </summary>
public class SkillFreeze : SkillEfficacy
{
	/// <summary>
	/// Players locked by this skill; EndSkill unlocks them and the decode step refills the list.
	/// </summary>
	private List<Player> m_playerList;

	public SkillFreeze()
		: base(false)
	{
		Utility.NewList(ref m_playerList);
	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var player = bo as Player;
		if (player.isDead) return;
		// Players that were already hit, players that are dead and players in ball form are
		// skipped. The IsChangeBall check keeps a player turned into a ball from being frozen.
		if (containCollisionDic(player)) return;
		if (player.IsChangeBall) return;

		player.m_isControlLock = true;
		player.Show_Effect_Type = eSkillHit.Ice;

		// The Contains check keeps EndSkill from unlocking the same player twice.
		if (!m_playerList.Contains(player))
			m_playerList.Add(player);
	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		base.EndSkill(targetObjs);

		for (int i = 0; i < m_playerList.Count; i++)
		{
			m_playerList[i].m_isControlLock = false;
			// SubEnum is applied to the current effect type with Ice, instead of assigning a fresh
			// value as ApplySkillEffect does.
			m_playerList[i].Show_Effect_Type = m_playerList[i].Show_Effect_Type.SubEnum(eSkillHit.Ice);
		}

		m_playerList.Clear();
		ClearCollisionDic();
	}

	public override void CreateJsonArrayData(JSONArray node)
	{
		Utility.EncodingJsonDataList(m_playerList, node);
	}

	public override void DecodeJsonArrayData(params object[] args)
	{
		if (args.Length == 0)
			return;

		// The callback reapplies the lock and ice effect to each restored player, so the freeze
		// continues after decoding.
		Utility.DecodingJsonDataList(m_playerList, (string)args[0],
			p =>
			{
				p.m_isControlLock = true;
				p.Show_Effect_Type = eSkillHit.Ice;
			});
	}
}

/// <summary>
/// 느려짐
/// </summary>
public class SkillSlow : SkillEfficacy
{
	private List<Player> m_playerList;
	/// <summary>
	/// Parallel to m_playerList: entry i holds the Power that player i had before the slow.
	/// </summary>
	private List<float> m_prePowerList;

	public SkillSlow() : base(false)
	{
		Utility.NewList(ref m_playerList);
		Utility.NewList(ref m_prePowerList);
	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var player = bo as Player;
		if (player.isDead) return;
		// Adding a player only once stops the slow from stacking and keeps both lists aligned.
		// Example: Power 10 and value 0.5 give 5; a second hit leaves it at 5 instead of 2.5.
		if (!m_playerList.Contains(player))
		{
			m_playerList.Add(player);
			m_prePowerList.Add(player.Power);
			player.Power *= m_EfficacyValue;
		}
	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		base.EndSkill(targetObjs);

		for (int i = 0; i < m_playerList.Count; i++)
		{
			// Restores the stored original Power instead of dividing by the efficacy value.
			m_playerList[i].Power = m_prePowerList[i];
		}

		m_playerList.Clear();
		m_prePowerList.Clear();
	}
}

/// <summary>
/// 아이템 효과
/// </summary>
public class SkillStickWall : SkillEfficacy
{
	private List<Player> m_playerList;

	public SkillStickWall()
		: base(false)
	{
		Utility.NewList(ref m_playerList);
		// With m_SubDuration at 0, the first EndSubSkillDuration call releases the players
		// immediately.
		m_SubDuration = 0;
	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var player = bo as Player;
		if (player.isDead) return;
		if (player.IsChangeBall) return;

		if (containCollisionDic(player)) return;

		// The target is sent away from the caster horizontally at speed 30. A target left of the
		// caster gets (-30,0); otherwise it gets (30,0), since Vector2.left * -30 points right.
		if (m_Player.transform.position.x > ((Player)bo).transform.position.x)
		{
			bo.rigidbody2D.velocity = Vector2.left * 30.0f;
		}
		else
		{
			bo.rigidbody2D.velocity = Vector2.left * -30.0f;
		}

		// The object was already checked to be a Player, so the Ball branch below is not reached
		// from this path.
		CookieBallBase cookieBallBase = bo as CookieBallBase;
		if (cookieBallBase is Player)
		{
			cookieBallBase.SetLayer(LayerNumber.DimensionPlayerLayer);
		}
		else if (cookieBallBase is Ball)
		{
			cookieBallBase.SetLayer(LayerNumber.DimensionBallLayer);
		}

		player.Send_Effect_Type = eSkillHit.cookie_web_damage;
		if (!m_playerList.Contains(player))
			m_playerList.Add(player);
	}

	public override void EndSubSkillDuration()
	{
		// Each call spends one step of m_SubDuration. The players' effect type and layer are reset
		// only when the count is 0.
		if (0 < m_SubDuration)
		{
			m_SubDuration--;
			return;
		}

		for (int i = 0; i < m_playerList.Count; i++)
		{
			m_playerList[i].Send_Effect_Type = eSkillHit.none;

			var cookieBallBase = m_playerList[i] as CookieBallBase;
			if (cookieBallBase != null)
				cookieBallBase.SetLayer();
		}
	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		// The list and collision record are only cleared here; the per-player reset happens in
		// EndSubSkillDuration.
		m_playerList.Clear();
		ClearCollisionDic();
	}
}

/// <summary>
/// 아이템 효과
/// </summary>
public class SkillPotion : SkillEfficacy
{
	public SkillPotion() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		// 효과는 스킬엔진에 오는 시점에 결정되므로 여기서 처리하지 않음.
	}

	public override void EndSkillTarget(BaseObject bo)
	{
		// 효과는 스킬엔진에 오는 시점에 결정되므로 여기서 처리하지 않음.
	}
}

/// <summary>
/// Spawns m_EfficacyValueToInt extra balls, fanned out from the main ball, when the skill animation
/// plays, and removes them with their trail effects in EndSkill. m_HideEvent records that balls
/// were spawned, so EndSkill returns early and does nothing until SkillEffectAnimation has run.
/// </summary>
public class SkillAddBall : SkillEfficacy
{
	private bool m_HideEvent;

	private List<Ball> m_AddBallList;
	private List<EffectBehaviour> m_TrailList;

	public SkillAddBall()
		: base() { }

	public override void Init(Player player, ushort id, float efficacyVariable, skillstartinfo start_info, skilltargetinfo target_info, SkillDefine.BaseSkillController controller)
	{
		base.Init(player, id, efficacyVariable, start_info, target_info, controller);
		Utility.NewList(ref m_AddBallList);
		Utility.NewList(ref m_TrailList);
	}

	public override void SkillEffectAnimation()
	{
		var ball = BaseMode.m_Ball;
		// The spawn direction starts as the line from the caster to the main ball.
		var dir_px = ball.Position - m_Player.Position;

		for (int i = 0; i < m_EfficacyValueToInt; ++i)
		{
			var CreateBall = GameManager.Instance.CreateBall();
			if (CreateBall == null)
				continue;
			CreateBall.SetParameter();
			CreateBall.Position = ball.Position;
			// Each ball is rotated 20 degrees further than the previous one, starting at -10: ball
			// 0 at -10, ball 1 at +10 and ball 2 at +30 degrees.
			var rot_x = Quaternion.Euler(0, 0, -10f + 20f * i);
			var rot_dir = rot_x * dir_px;
			// The force scales with the caster's PowDistance and mass. The ball is also moved
			// ahead by the force divided by 1000, so spawned balls do not overlap the main ball.
			var add_power = (Vector2)(rot_dir.normalized * m_Player.PowDistance() * m_Player.rigidbody2D.mass);
			CreateBall.rigidbody2D.AddForce(add_power);
			CreateBall.Position += (Vector3)add_power / 1000f;
			CreateBall.RotationAnimation(m_Player.gameObject, m_Player.collision2D);
			CreateBall.BallStrongShootAnimation();

			m_AddBallList.Add(CreateBall);

			BaseMode.AddBallList(CreateBall);
			var effect = EffectManager.Instance.ShowEffect<EffectBehaviour>("ball_trail_fake", CreateBall.Position, CreateBall.transform);
			// A trail is tracked only if ShowEffect returned one, so m_TrailList may be shorter
			// than m_AddBallList.
			if (effect)
			{
				m_TrailList.Add(effect);
			}
		}

		m_HideEvent = true;
	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		if (!m_HideEvent)
			return;

		base.EndSkill(targetObjs);

		for (int i = 0; i < m_TrailList.Count; ++i)
		{
			var effect = m_TrailList[i];
			EffectManager.Instance.EffectPush(effect);
		}

		for (int i = 0; i < m_AddBallList.Count; ++i)
		{
			var CreateBall = m_AddBallList[i];
			BaseMode.m_BallList.Remove(CreateBall);
			// Each spawned ball is removed from BaseMode.m_BallList before it is handed back to
			// GameManager.CreateStackPush.
			GameManager.Instance.CreateStackPush(CreateBall, true, false);
		}

		m_TrailList.Clear();
		m_AddBallList.Clear();
		m_HideEvent = false;
	}
}

/// <summary>
/// 골대가드
/// </summary>
public class SkillGoalDefense : SkillEfficacy
{
	private GoalEffect m_Effect;
	private ushort m_DamageID;
	private SimpleQue<Replay_Skill_info                     > m_SendDamageID;

	public SkillGoalDefense() : base(false) { }

	public override void Init(Player player, ushort id, float efficacyVariable, skillstartinfo start_info, skilltargetinfo target_info, SkillDefine.BaseSkillController controller)
	{
		base.Init(player, id, efficacyVariable, start_info, target_info, controller);
		// The replay record is built once here with a MaxValue damage id and null targets, and the
		// same queue is sent on every hit.
		m_DamageID = ushort.MaxValue;
		if (m_SendDamageID == null)
			m_SendDamageID = new SimpleQue<Replay_Skill_info                     >();
		m_SendDamageID.Clear();
		m_SendDamageID.Add(ReplayController.Instance.NEW_ReplaySkillinfo(m_DamageID, null));
	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Goal)) return;
		// The effect gets the caster's color and m_EfficacyValueToInt. The parameterless EndSkill
		// is its end callback, and it calls MustEndSkill on the caster.
		m_Effect = EffectManager.Instance.ShowEffect<GoalEffect>("GoalDefense", bo.Position, string.Empty, null, EndSkill, m_Player.m_MyColor, m_EfficacyValueToInt);
		if (m_Effect == null)
			return;
		// Each hit on the guard calls SendSKill, which records the prebuilt replay entry.
		m_Effect.m_HitAction = SendSKill;
		m_Effect.rotation = bo.rotation;
	}

	private void SendSKill()
	{
		m_Player.AddReplaySkillData(CollisionObjectType.None, m_SendDamageID);
	}

	private void EndSkill()
	{
		m_Player.MustEndSkill();
	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		base.EndSkill(targetObjs);

		// The effect is ended only if EffectManager still lists it as active.
		if (m_Effect == null || !EffectManager.Instance.ActiveObjects.Contains(m_Effect))
			return;

		m_Effect.EndEffect();
		m_Effect = null;
	}

	public override void CreateJsonArrayData(JSONArray node)
	{
		// Writes "color_protectCount" only while an effect exists; for example, color 1 with 2
		// guards left gives "1_2".
		if(m_Effect!=null)
			node.Add(new JSONData(string.Format("{0}_{1}", (int)m_Player.m_MyColor, m_Effect.ProtectCount)));
	}

	public override void DecodeJsonArrayData(params object[] args)
	{
		if (args.Length == 0)
			return;
		JSONNode node = JSONNode.Parse((string)args[0]);
		if (node == null)
			return;

		var data = Utility.GetSplit(node[0].Value, '_');
		int myColor = Convert.ToInt32(data[0]);
		int protectCount = Convert.ToInt32(data[1]);

		var goalList = BaseMode.m_Ground.GoalPosts;
		// Color 0 selects goal post 1 and any other color selects post 0. The guard is rebuilt
		// there with the saved remaining count.
		var target = goalList[myColor == 0 ? 1 : 0];
		m_Effect = EffectManager.Instance.ShowEffect<GoalEffect>("GoalDefense", target.Position, string.Empty, null, EndSkill, m_Player.m_MyColor, m_EfficacyValueToInt);
		if (m_Effect == null)
			return;
		m_Effect.m_HitAction = SendSKill;
		m_Effect.rotation = target.rotation;
		m_Effect.SetCount(protectCount);
		Debug.LogFormat("<b><color=yellow>숲수호신 가드횟수 {0}</color></b>", protectCount);

	}
}

/// <summary>
/// 날리기 발동체
/// </summary>
public class SkillBallSpin : SkillEfficacy
{
	public SkillBallSpin() : base() { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is CookieBallBase)) return;

		(bo as CookieBallBase).BallStrongShootAnimation();
	}
}

public class SkillFixPosition : SkillEfficacy
{
	private List<BaseObject> m_ObjList;

	public SkillFixPosition() : base(false)
	{
		m_ObjList = new List<BaseObject>();
	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		// Only players and balls can be pinned, and an object in ball-change form is skipped.
		if (!(bo is Player || bo is Ball))
			return;

		if (bo.IsChangeBall)
			return;

		if (!m_ObjList.Contains(bo))
		{
			// Freezes both position axes and rotation; EndSkill sets constraints to None, so every
			// constraint is removed on release, not only these.
			bo.rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY;
			m_ObjList.Add(bo);
		}
	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		for (int i = 0; i < m_ObjList.Count; ++i)
		{
			m_ObjList[i].rigidbody2D.constraints = RigidbodyConstraints2D.None;
		}

		m_ObjList.Clear();
	}

	public override void CreateJsonArrayData(JSONArray node)
	{
		Utility.EncodingJsonDataList(m_ObjList, node);
	}

	public override void DecodeJsonArrayData(params object[] args)
	{
		if (args.Length == 0)
			return;

		Utility.DecodingJsonDataList(m_ObjList, (string)args[0], p=>p.rigidbody2D.constraints = RigidbodyConstraints2D.None);
	}
}

/// <summary>
/// 다음턴에 입는 체력의 퍼센트만큼 회복
/// </summary>
public class SkillRevetHP : SkillEfficacy
{
	private Dictionary<Player, int> m_HPDic;

	public SkillRevetHP() : base(false)
	{
		m_HPDic = new Dictionary<Player, int>();
	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var player = bo as Player;
		// Stores the part of current Stamina given back at EndSkill. Example: Stamina 200 and
		// value 30 give calcDamage = 200 * 70 / 100 = 140, so 60 is stored and later added.
		var calcDamage = player.Stamina * (100.0f - m_EfficacyValue) / 100.0f;

		// The entry is added only when Utility.CheckDictionary returns true for this player.
		if (Utility.CheckDictionary(player, m_HPDic))
		{
			m_HPDic.Add(player, player.Stamina - (int)calcDamage);
		}
	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		var enumerator = m_HPDic.GetEnumerator();

		while (enumerator.MoveNext())
		{
			var data = enumerator.Current;

			// Dead players get nothing back; the rest receive their stored amount and a
			// CheckIdleCondition condition.
			if (data.Key.isDead) continue;

			data.Key.AddStamina(data.Value);
			data.Key.AddCondition(PlayerConditon.CheckIdleCondition);
		}

		m_HPDic.Clear();
	}

	public override void CreateJsonArrayData(JSONArray node)
	{
		if (m_HPDic.Count == 0)
			return;

		var enumerator = m_HPDic.GetEnumerator();
		var sb = new System.Text.StringBuilder();

		while (enumerator.MoveNext())
		{
			var data = enumerator.Current;
			// Writes one JSON element per player as userIdx_objectId_value; the builder is emptied
			// after each element so entries stay separate.
			sb.Append(data.Key.UserIdx).Append('_').Append(data.Key.ObjectID).Append('_').Append(enumerator.Current.Value);
			node.Add(new JSONData(sb.ToString()));
			sb.Length = 0;
		}
	}

	public override void DecodeJsonArrayData(params object[] args)
	{
		if (args.Length == 0)
			return;
		JSONNode node = JSONNode.Parse((string)args[0]);
		if (node == null)
			return;

		// Unlike the joined formats above, every element of the array is read, one per player.
		for (int i = 0; i < node.Count; ++i)
		{
			var data = Utility.GetSplit(node[i].Value, '_');
			ulong userId = Convert.ToUInt64(data[0]);
            ushort objectId = Convert.ToUInt16(data[1]);
			int value = Convert.ToInt32(data[2]);

			var player = BaseMode.FindCookie(objectId, userId);

			if (player != null && !m_HPDic.ContainsKey(player))
			{
				m_HPDic.Add(player, value);
			}
		}
	}
}

/// <summary> 발동체에 맞으면 체력을 회복하는 스킬 </summary>
public class SkillVampire : SkillEfficacy
{
	public SkillVampire() : base() { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var collisionType = CollisionObjectType.Drain;

		var player = bo as Player;
		Debug.Log(" wnrdmf do" + player.name);
		// Passes the target's whole current Stamina with the caster as source and
		// CollisionObjectType.Drain; SubStamina decides what is actually taken and given.
		player.SubStamina(player.Stamina, m_Player, eSkillHit.none, 1f, collisionType, true);
	}
}

public class SkillChangeState : SkillEfficacy
{
	private List<Player> m_ObjList;
	private List<PlayerConditon> m_ConditionList;

	public SkillChangeState()
		: base(false) { }

	public override void Init(Player player, ushort id, float efficacyVariable, skillstartinfo start_info, skilltargetinfo target_info, SkillDefine.BaseSkillController controller)
	{
		base.Init(player, id, efficacyVariable, start_info, target_info, controller);
		Utility.NewList(ref m_ObjList);
		Utility.NewList(ref m_ConditionList);
	}

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var player = bo as Player;

		if (player.isDead) return;

		if (containCollisionDic(player)) return;

		Type type = null;

		// An efficacy value outside the bounds of PlayerStateTypes gives a null type passed to
		// ChangeState.
		if (PlayerStateBase.PlayerStateTypes.Length > m_EfficacyValueToInt)
		{
			type = PlayerStateBase.PlayerStateTypes[m_EfficacyValueToInt];
		}

		player.ChangeState(type);
		m_ObjList.Add(player);
	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		base.EndSkill(targetObjs);

		for (int i = 0; i < m_ObjList.Count; i++)
		{
			// Every affected player is returned to the state type at index 0, whatever state they
			// held before.
			m_ObjList[i].ChangeState(PlayerStateBase.PlayerStateTypes[0]);
		}

		m_ObjList.Clear();
		ClearCollisionDic();
	}

	public override void CreateJsonArrayData(JSONArray node)
	{
		Utility.EncodingJsonDataList(m_ObjList, node);
		Debug.LogFormat("<color=yellow>SkillChangeState: {0}</color>", node.ToString());
	}

	public override void DecodeJsonArrayData(params object[] args)
	{
		if (args.Length == 0)
			return;

		// Restored players are put back into the same state type that ApplySkillEffect chose,
		// using the same bounds check.
		Utility.DecodingJsonDataList(m_ObjList, (string)args[0],
			p=>
			{
				Type type = null;

				if (PlayerStateBase.PlayerStateTypes.Length > m_EfficacyValueToInt)
				{
					type = PlayerStateBase.PlayerStateTypes[m_EfficacyValueToInt];
				}

				p.ChangeState(type);
			});

	}
}

/// <summary> 발동체가 부활시켜주는 발동체 </summary>
public class SkillRevival : SkillEfficacy
{
	private Player m_revivalPlayer;

	public SkillRevival() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var player = bo as Player;

		if (!player.isDead) return;

		// Only one pending player is held; a second dead target before Revival runs replaces the
		// first.
		m_revivalPlayer = player;

		// Revival is not called directly; it is handed with the integer efficacy value to
		// SkillTimeEvent.Create, and the cookie is registered as reviving at once.
		SkillTimeEvent.Create(this.Revival, (int)m_EfficacyValue, 0.3f);

		BaseMode.AddReviveCookie(m_revivalPlayer.ObjectID);
	}

	public void Revival(int value = 100)
	{
		// Clearing the reference after reviving makes later calls do nothing.
		if (null != m_revivalPlayer)
		{
			m_revivalPlayer.Revival(value);
			m_revivalPlayer = null;
		}
	}
}

/// <summary> 자신외 부활시켜주는 발동체 </summary>
public class SkillSelfRevival : SkillEfficacy
{
	public SkillSelfRevival() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var player = bo as Player;

		if (!player.isDead) return;

		player.Revival((int)m_EfficacyValue);
	}
}

/// <summary> 프랑켄은 1회에 한에 부활시켜주는 발동체 </summary>
public class SkillSelfRevivalfranken : SkillEfficacy
{
	public SkillSelfRevivalfranken() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var player = bo as Player;

		if (!player.isDead) return;

		// Revives only a player that has never been revived.
		if (0 < player.RevivalCount) return;

		player.Revival((int)m_EfficacyValue);

		BaseMode.AddReviveCookie(player.ObjectID);
	}

	public override bool IsActiveNow()
	{
		// The right side is checked only when RevivalCount is 0, so DeathTurnCount is incremented
		// only then. The comparison uses the value before the increment, so the result is true on
		// the call that finds it equal to 1.
		return (m_Player.RevivalCount == 0 && 1 == m_Player.DeathTurnCount++) ? true : false;
	}
}

/// <summary> 미이라는 (2+n)턴에 한에 부활시켜주는 발동체 </summary>
public class SkillSelfRevivalmiira : SkillEfficacy
{
	public SkillSelfRevivalmiira() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		if (!(bo is Player)) return;

		var player = bo as Player;

		if (!player.isDead) return;

		// The wait grows with each revival: 2 turns before the first, 4 before the second and 6
		// before the third. The caster's DeathTurnCount is compared with the target's
		// RevivalCount.
		if (m_Player.DeathTurnCount < player.RevivalCount * 2 + 2) return;

		m_Player.DeathTurnCount = 0;

		// Revival health drops by the efficacy value for each earlier revival. Example: value 30
		// with RevivalCount 1 gives 100 - 60 = 40; with RevivalCount 4 it gives -50, which is
		// raised to 1.
		int HPper = 100 - (int)m_EfficacyValue * (player.RevivalCount + 1);

		if (HPper <= 0)
		{
			HPper = 1;
		}

		player.Revival(HPper);

		BaseMode.AddReviveCookie(player.ObjectID);
	}

	public override bool IsActiveNow()
	{
		// DeathTurnCount is incremented on every call, and the value before the increment is
		// compared with the threshold.
		return m_Player.RevivalCount * 2 + 2 <= m_Player.DeathTurnCount++ ? true : false;
	}
}

/// <summary> 포션딜러의 Hit시에 체력 회복하는 스킬 </summary>
public class SkillPotiongoblinHitHeal : SkillEfficacy
{
	public SkillPotiongoblinHitHeal() : base(false) { }

	public override void ApplySkillEffect(BaseObject bo)
	{
		Player player = null;
		if (!(bo is Player)) return;

		player = bo as Player;
		if (player.isDead) return;
		if (containCollisionDic(player)) return;

		// 날라가는 이펙트만 적용
		string effectName = "fx_potiongoblin";
		var effectObj = EffectManager.Instance.ShowEffect(effectName, player.transform.position, null, player.m_MyColor);
		// The effect is started only if the shown object carries a SkillArrowEffect.
		var effect = (effectObj as PoolObject).gameObject.GetComponent<SkillArrowEffect>();
		if (null != effect)
			effect.StartAction(0, m_EfficacyValueToInt, player);

		// A throw already playing is left alone, so the Complete handler is not subscribed twice.
		if (m_Player.SpineAnimator.AnimationName != "throw")
		{
			// The name is cleared first so that setting "throw" afterwards counts as a change and
			// the animation restarts.
			m_Player.SpineAnimator.AnimationName = null;
			m_Player.SpineAnimator.state.Complete += AnimationComplete_main;
			m_Player.SpineAnimator.loop = false;
			m_Player.SpineAnimator.AnimationName = "throw";
		}
	}

	private void AnimationComplete_main(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		m_Player.SpineAnimator.AnimationName = null;
		// Unsubscribes itself, so later animation completions do not reset the caster to idle
		// again.
		m_Player.SpineAnimator.state.Complete -= AnimationComplete_main;

		m_Player.SpineAnimator.loop = true;
		m_Player.SpineAnimator.AnimationName = "idle";
	}

	public override void EndSkill(List<BaseObject> targetObjs)
	{
		ClearCollisionDic();
	}
}
