/*
 * Swaps the skeleton skin of ball-type targets to a team-coloured stone skin, plays the activation
 * animation and then a looping idle, and puts back the plain skin when the skill ends. Each
 * reskinned object is kept in m_Ball. EndSkill walks and clears that list, and the replay methods
 * write and read it as '#'-joined 'user_object' pairs. When the skill is applied or ended, a
 * Player is reskinned through its Other_Animation skeleton and any other object through
 * SpineAnimator.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Spine;

public class SkillChangeBallSkin : SkillEfficacy{ 
	/// <summary>
	/// Format strings per skin: the stone entry takes the caster's colour through {0}, while
	/// ball_none is its own enum name with no placeholder.
	/// </summary>
	Dictionary<Ball_skin, string> m_SkinName;

	/// <summary>
	/// Objects reskinned so far, kept so EndSkill can restore them and replays can name them.
	/// </summary>
	List<BaseObject> m_Ball;

	/// <summary>
	/// Passing false skips the turn check, so every client reskins locally.
	/// </summary>
	public SkillChangeBallSkin() : base(false){
		Utility.NewList(ref m_Ball);
		m_SkinName = new Dictionary<Ball_skin, string>();
		m_SkinName.Add(Ball_skin.ball_none, Ball_skin.ball_none.ToString());
		m_SkinName.Add(Ball_skin.ball_stone, "ball_stone_{0}");
	}

	public override void ApplySkillEffect(BaseObject bo){
		// Selection goes by the object's layer mapping to the Ball collision type, not by its
		// class.
		if(!BaseMode.CheckCollisionObjectType(bo.LayerNum, CollisionObjectType.Ball))
			return;

		SkeletonAnimation skeletonAni = null;

		if(bo is Player)
			skeletonAni = (bo as Player).Other_Animation;
		else
			skeletonAni = bo.SpineAnimator;

		// The efficacy value is cast to a Ball_skin; CompleteAnimation switches to looping idle
		// once activate_skill finishes.
		SetSkeletonDataAsset(skeletonAni, (Ball_skin)m_EfficacyValueToInt, BallAniamtion.activate_skill, CompleteAnimation);
		m_Ball.Add(bo);
	}

	public override void EndSkill(List<BaseObject> targetObjs){
		// The base per-target ending runs first; then every tracked object, whatever targetObjs
		// holds, goes back to ball_none with a non-looping idle.
		base.EndSkill(targetObjs);
		for(int i = 0; i < m_Ball.Count; i++){
			BaseObject ball = m_Ball[i];

			SkeletonAnimation skeletonAni = null;
			if(ball is Player)
				skeletonAni = (ball as Player).Other_Animation;
			else
				skeletonAni = ball.SpineAnimator;

			SetSkeletonDataAsset(skeletonAni, Ball_skin.ball_none, BallAniamtion.idle);
		}
		m_Ball.Clear();
	}

	void SetSkeletonDataAsset(SkeletonAnimation ball, Ball_skin skin_name, BallAniamtion animation_name, AnimationState.CompleteDelegate _action = null){

		// The skin only changes when CheckDictionary returns false for this key; the animation
		// plays either way.
		if(!Utility.CheckDictionary(skin_name, m_SkinName))
			Utility.ChangeSpineSkin(ball, string.Format(m_SkinName[skin_name], m_Player.m_MyColor));

		Utility.PlayAnimation(ball, animation_name.ToString(), false, _action);
	}

	void CompleteAnimation(AnimationState state, int trackIndex, int loopCount){
		// Removing itself first means later completions on the same state do not reset the track
		// again; the idle then loops on the same track.
		state.Complete -= CompleteAnimation;
		state.SetAnimation(trackIndex, BallAniamtion.idle.ToString(), true);
	}

	#region new ReplaySystem
	public override void CreateJsonArrayData(SimpleJSON.JSONArray node){

		// With no reskinned objects nothing is added, so the node gets no entry.
		if(m_Ball.Count == 0)
			return;

		StringBuilder ball_str = new StringBuilder();
		foreach(var item in m_Ball){
			if(ball_str.Length > 0)
				ball_str.Append("#");

			if(item is Player){
				var p = item as Player;
				// Players are written as UserIdx_ObjectID and other balls as 0_ObjectID, e.g.
				// '5_2#0_1'; a zero user index is read back as the shared BaseMode.m_Ball.
				ball_str.Append(p.UserIdx).Append('_').Append(p.ObjectID);
			}else{
				var ball = item as Ball;
				ball_str.Append(0).Append('_').Append(ball.ObjectID);
			}
		}
		node.Add(new SimpleJSON.JSONData(ball_str.ToString()));
	}

	public override void DecodeJsonArrayData(params object[] args){

		if(args.Length == 0)
			return;

		// args[0] is the sub-array text that SkillController placed after '^'; its first element
		// is the '#'-joined list.
		SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse((string)args[0]);

		if(node == null)
			return;

		string[] ball_arry = Utility.GetSplit(node[0].Value, '#');

		if(ball_arry == null)
			return;

		for(int i = 0 ; i < ball_arry.Length ; i++){
			string[] balls = Utility.GetSplit(ball_arry[i], '_');

			// Each entry splits on '_': '5_2' looks up cookie 2 of user 5, while '0_1' takes the
			// shared ball.
			ulong _user_idx		= Convert.ToUInt64(balls[0]);
			ushort _object_id	= Convert.ToUInt16(balls[1]);

			SkeletonAnimation skeletonAni = null;
			if(_user_idx != 0){
				var ball = BaseMode.FindCookie(_object_id, _user_idx);
				if(ball != null && !m_Ball.Contains(ball))
					m_Ball.Add(ball);
				if(ball != null)
					skeletonAni = ball.Other_Animation;
			}else{
				if(!m_Ball.Contains(BaseMode.m_Ball))
					m_Ball.Add(BaseMode.m_Ball);
				skeletonAni = BaseMode.m_Ball.SpineAnimator;
			}
			// On replay the stone skin is used whatever the efficacy value was, and idle loops at
			// once without the activation animation.
			if(skeletonAni != null && Utility.ChangeSpineSkin(skeletonAni, string.Format(m_SkinName[Ball_skin.ball_stone], m_Player.m_MyColor))){
				Utility.PlayAnimation(skeletonAni, BallAniamtion.idle.ToString(), true);
			}
		}
	}
	#endregion
}
