/*
 * Rescales cookies and balls through SkillFunc.GetAddScale and keeps each one in m_ObjList.
 * EndSkill restores base scale for every object in that list and then empties it. The replay
 * methods write the list as '#'-joined 'UserIdx_ObjectID' entries, and decoding rescales any
 * listed object that is not yet tracked.
 */
using System;
using System.Text;
using System.Collections.Generic;

public class SkillScale : SkillEfficacy {

	float	m_deltaScale;
	List<CookieBallBase>	m_ObjList = new List<CookieBallBase>();

	/// <summary>
	/// Passing false skips the turn check, so every client rescales.
	/// </summary>
	public SkillScale() : base(false){}

	public override void ApplySkillEffect(BaseObject bo){
		if(!(bo is CookieBallBase))
			return;

		CookieBallBase c_bo = bo as CookieBallBase;

		c_bo.SetBodyScale(SkillFunc.GetAddScale(c_bo, m_EfficacyValue));
		m_deltaScale = m_EfficacyValue;
		// The Contains guard keeps each object in the list once.
		if(!m_ObjList.Contains(c_bo))
			m_ObjList.Add(c_bo);
	}

	/// <summary>
	/// Ignores targetObjs and skips the base call, restoring only the objects it rescaled.
	/// </summary>
	public override void EndSkill(List<BaseObject> targetObjs){
		for(int i = 0 ; i < m_ObjList.Count ; i++)
			m_ObjList[i].SetBodyScale(m_ObjList[i].GetBaseScale());

		m_ObjList.Clear();
	}

	#region new ReplaySystem
	/// <summary>
	/// Unlike SkillChangeBallSkin, an entry is written even when the list is empty.
	/// </summary>
	public override void CreateJsonArrayData(SimpleJSON.JSONArray node){
		StringBuilder ball_str = new StringBuilder();
		for(int i = 0 ; i < m_ObjList.Count ; i++){
			var ball = m_ObjList[i];
			if(ball_str.Length > 0)
				ball_str.Append("#");

			ball_str.Append(string.Format("{0}_{1}", ball.UserIdx, ball.ObjectID));
		}
		node.Add(new SimpleJSON.JSONData(ball_str.ToString()));
	}

	public override void DecodeJsonArrayData (params object[] args)
	{
		if(args.Length == 0)
			return;

		SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse((string)args[0]);

		if(node == null)
			return;

		string[] balls = Utility.GetSplit(node[0].Value, '#');

		if(balls == null)
			return;

		for(int i = 0 ; i < balls.Length ; i++){
			string[] parms = Utility.GetSplit(balls[i], '_');
			ulong _user_idx		= Convert.ToUInt64(parms[0]);
			ushort _object_id	= Convert.ToUInt16(parms[1]);

			var bo = BaseMode.FindObject(_object_id, _user_idx);
			// Objects that are not found or are already tracked are skipped.
			if(bo != null && !m_ObjList.Contains(bo)){
				bo.SetBodyScale(SkillFunc.GetAddScale(bo, m_EfficacyValue));
				m_ObjList.Add(bo);
			}
		}
	}
	#endregion
}
