/*
 * Wall object that holds bounce and attack parameters and can pin players in place. A web-damage
 * skill hit stops a player and freezes its rigidbody, and ReleaseLock frees every pinned player.
 * The pinned list is serialized as one string of UserIdx,ObjectID pairs after the base object
 * data. Init_wall creates the list, so it must run before any hit, encoding or decoding.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class Wall : BaseObject {
	
	[SerializeField] BoxCollider2D m_Border;
	List<Player> m_FreezePlayerList;

	public Wall() {
	}

	protected void Awake() {
		m_MyTarget = SkillTarget.wall;
		m_LayerNum = LayerNumber.WallLayer;
	}

	/// <summary>
	/// The pairs are flattened into one comma list: players (5,3) and (7,1) give "5,3,7,1", and no
	/// players give an empty string.
	/// </summary>
	public SimpleJSON.JSONArray CreateJsonArrayData() {
		var array = new SimpleJSON.JSONArray();
		SetBaseObjectJsonArrayData(array);

		//cookie index
		StringBuilder sb = new StringBuilder();
		for(int i=0; i < m_FreezePlayerList.Count; i++) {
			Player p = m_FreezePlayerList[i];
			if(sb.Length > 0)
				sb.Append(',');
			sb.Append(string.Format("{0},{1}", p.UserIdx, p.ObjectID));
		}

		array.Add(new SimpleJSON.JSONData(sb.ToString()));
		return array;
	}

	public void DecodeJsonArrayData(SimpleJSON.JSONNode node) {
		DecodeBaseObjectJsonArrayData(node);
		// Reads the pair string at index 2. Even entries parse as UserIdx (ulong) and odd entries
		// as ObjectID (ushort); entries that do not resolve to a Player are skipped. Decoded
		// players are only listed, not frozen here.
		var idx_arr = Utility.GetSplit(node[2].Value, ',');
		if(idx_arr == null)
			return;
		for(int i=0; i < idx_arr.Length; i+=2) {
			ulong key = System.Convert.ToUInt64(idx_arr[i]);
			ushort poolID = System.Convert.ToUInt16(idx_arr[i+1]);
			CookieBallBase obj = BaseMode.FindObject(poolID, key);
			if(obj == null || !(obj is Player))
				continue;
			m_FreezePlayerList.Add(obj as Player);
		}
	}

	public void Init_wall(wallinfo info) {
		if(info == null)
			return;
		// sharedMaterial is the physics material asset, so this bounciness reaches every collider
		// that uses it.
		m_Border.sharedMaterial.bounciness = info.bounciness;
		SetParameter();
		m_Attack = info.attack;
		m_EnergyUP = info.energy_up;
		Utility.NewList<Player>(ref m_FreezePlayerList);
	}

	public void SetCollider(float size_x, float size_y, float pos_x, float pos_y, int layer) {
		m_Border.size = new Vector2(size_x, size_y);
		localPosition = new Vector3(pos_x, pos_y, 0);
		gameObject.layer = layer;
	}

	public void ReleaseLock() {
		for(int i=0; i < m_FreezePlayerList.Count; i++) {
			m_FreezePlayerList[i].rigidbody2D.constraints = RigidbodyConstraints2D.None;
		}
		m_FreezePlayerList.Clear();
	}

	/// <summary>
	/// Only cookie_web_damage has an effect, and a null player is ignored.
	/// </summary>
	public override void CollisonSkillHit (Player p, eSkillHit enHit, bool isNone = true) {
		if(enHit == eSkillHit.cookie_web_damage) {
			if(p == null)
				return;
			p.rigidbody2D.velocity = Vector2.zero;
			p.rigidbody2D.constraints = RigidbodyConstraints2D.FreezeAll;
			m_FreezePlayerList.Add(p);
			return;
		}
	}
}
