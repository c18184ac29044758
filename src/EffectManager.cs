/*
 * Keeps pools of visual effect objects for a match and hands them out by name. LoadInGame collects
 * the skill effect names of both players' decks into m_CharDic, then builds the pools: fixed
 * counts from m_CommonDic, and for each character effect a count from m_FilterDic or a default of
 * 4. ShowEffect and GetEffect pop a pooled instance by name and place it at a position, and the
 * EffectPush overloads return instances to the pool. Names that were never pooled make PopObject
 * return null, so loading has to come first.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManager : PoolManager<EffectManager>
{
	#region EffectList
	/// <summary>
	/// Effect name mapped to how many instances to pre-create; these are pooled regardless of which
	/// decks are in play.
	/// </summary>
	Dictionary<string, int> m_CommonDic = new Dictionary<string, int> {
		{ "cha_fx_shoot", 1},
		{ "cha_fx_shoot_cancel", 1},
		{ "cha_crash_spine_small", 8},
		{ "cha_crash_spine_normal", 8},
		{ "cha_crash_spine_large", 8},
		{ "sp_idle_blue", 4},
		{ "sp_idle_red", 4},
		{ "fx_sp_up_text", 4},
		{ "fx_hp_down_text", 4},
		{ "fx_hp_up_text", 4},
		{ "fx_firecracker", 1},
	};

	/// <summary>
	/// Pool size overrides for deck effects, read in CreateEffect; for example "fx_seonggisa" gets
	/// 6 instances.
	/// </summary>
	Dictionary<string, int> m_FilterDic = new Dictionary<string, int> {
		{ "cha_fx_raiser", 2},
		{ "cha_trail_laser", 1},
		{ "fx_ball_fire_idle", 1},
		{ "fx_batoman", 2},
		{ "fx_necromancy", 1},
		{ "fx_seonggisa", 6},
		{ "fx_showman", 1},
		{ "romumeru_trail", 1},
		{ "sp_skill_boom1", 1},
		{ "sp_skill_boom2", 1},
		{ "fx_sp_mechanic", 2},
		{ "GoalDefense", 2},
		{ "ball_trail_fake", 2},
		{ "fx_potiongoblin", 7},
		{ "fx_spaidoman", 8},
	};
	
	/// <summary>
	/// Filled by LoadInGame with every effect name used by either deck's first skill; the value
	/// stored here is not used as the pool size.
	/// </summary>
	Dictionary<string, int> m_CharDic = new Dictionary<string, int> ();
	#endregion


	#region Create
	public void LoadInGame()
	{
		var data_manager = DataManager.Instance;
		// Index 0 reads the local account's deck and index 1 the other player's deck; a missing
		// deck is skipped.
		for (int user_type = 0; user_type < 2; user_type++) {
			var deck = user_type == 0 ? AccountManager.GetCurrentDeck : BaseMode.m_OtherUserInfo.GetCurrentDeck;
			if (deck == null) {
				continue;
			}
			for (int deck_num = 0; deck_num < deck.CookieIDList.Count; deck_num++) {
				ushort cookie_id = deck.CookieIDList[deck_num];
				var my_data = data_manager.GetCookieData(cookie_id, 1);
				if (my_data == null) {
					continue;
				}
				skillinfo skill_data = data_manager.GetSkillData(my_data.skill01);
				if (skill_data == null) {
					continue;
				}
				string cha_type = "";
				if (!string.IsNullOrEmpty (cha_type) || !m_CharDic.ContainsKey(cha_type))
				{
					m_CharDic.Add(cha_type, 4);
				}
				// Duplicate names across cookies or players are added only once, so a shared
				// effect gets a single pool.
				for (int step = 0; step < skill_data.effect_name.Count; step++)
				{
					if (!m_CharDic.ContainsKey(skill_data.effect_name[step]))
					{
						m_CharDic.Add(skill_data.effect_name[step], 4);
					}
				}
			}
		}
		// The count argument is discarded by the override, which resets it to 0 and returns the
		// number of effects loaded.
		CreatePoolItems (RESOURCETYPE.FX, 4);
	}

	int CreateEffect(Dictionary<string, int> dic, Transform parent, bool is_filter)
	{
		int total_count = 0;
		var enumerator = dic.GetEnumerator();
		while (enumerator.MoveNext()) {
			var count = enumerator.Current.Value;
			if (is_filter) {
				// TryGetValue writes 0 when the name is missing, and that 0 is then replaced by
				// the default of 4.
				m_FilterDic.TryGetValue(enumerator.Current.Key, out count);
				if (count == 0) {
					count = 4;
				}
			}
			var item = SingletonObject<ResourceManager>.Instance.LoadFxEffect(enumerator.Current.Key);
			if (item == null) {
				continue;
			}
			// total_count counts loaded effect names, not instances; an effect that fails to load
			// is skipped and adds nothing.
			AddPoolItems(count, parent, item);
			total_count++;
		}
		return total_count;
	}

	protected override int CreatePoolItems(RESOURCETYPE resource_type, int count = 1, Transform parent = null, string containName = null) 
	{
		count = 0;
		parent = CreateSet (parent);
		count += CreateEffect (m_CommonDic, parent, false);
		count += CreateEffect (m_CharDic, parent, true);
		return count;
	}
	#endregion

	#region Get Effect
	public T ShowEffect<T>(string name, Vector3 pos,  Transform parent, params object[] args) where T : PoolObject
	{
		return ShowEffect<T> (name, pos, null, parent, null, args);
	}

	public T ShowEffect<T>(string name, Vector3 pos, string sound_name = null, Transform parent = null, System.Action endAction = null, params object[] args) where T : PoolObject
	{
		var obj = ShowEffect (name, pos, sound_name, parent, endAction, args);
		// When the popped object is not a T, it is pushed back into the pool and the caller gets
		// null.
		if (obj is T) {
			return obj as T;
		} else {
			Push(obj, true, false, true);//null이 리턴하는 경우가 있으므로 강제로 풀링
		}
		return null;
	}
	
	public PoolObject ShowEffect(string name, Vector3 pos, Transform parent, params object[] args)
	{
		return ShowEffect(name, pos, null, parent, null, args);
	}
	
	public PoolObject ShowEffect(string name, Vector3 pos,  string sound_name = null, Transform parent = null, System.Action endAction = null, params object[] args)
	{
		var effect_go = PopObject(name);
		if (effect_go == null) 
		{
			Debug.Log( name + "effect 가 없다.");
			return null;
		}
		
		var effect = effect_go as EffectBehaviour;
		effect_go.transform.position = pos;
		if (effect) 
		{
			effect.ShowEffectObject(parent, endAction, args);
			effect.PlayFxSound (sound_name);
		} else {
			// A plain PoolObject is reparented and activated only when a parent is given; without
			// a parent it is not activated here.
			if (parent)
			{
				effect_go.transform.parent = parent;
				effect_go.SetActive(true);
			}
		}
		return effect_go;
	}

	public EffectBehaviour GetEffect(string name, Vector3 pos)
	{
		var effect_go = PopObject(name);
		if (effect_go == null) 
		{
			return null;
		}
		EffectBehaviour effect = effect_go as EffectBehaviour;
		effect_go.transform.position = pos;
		return effect;
	}
	#endregion

	public void Pop(string name)
	{
		var go = PopObject (name);
		if (go == null) {
			Debug.Log ("없다");
		}
	}

	public void EffectPush(EffectBehaviour effect)
	{
		// EffectBehaviour instances go back through their own HideEffect rather than calling Push
		// directly.
		effect.HideEffect (false);
	}

	public void EffectPush(PoolObject effect_go)
	{
		var effect = effect_go as EffectBehaviour;
		if (effect) {
			EffectPush(effect);
		} else {
			effect_go.transform.parent = transform;//풀 매니저 밑에 넣어서 활성쪽으로 이동하는 것 방지
			Push(effect_go, true, false, true);
		}
	}

	public void AllHideEffect()
	{
		// Active objects are destroyed, not pooled, so they are gone from the pool after this
		// call.
		for(int i=0; i < ActiveObjects.Count; i++)
		{
			m_AcctiveObjects[i].SetActive(false);
			GameObject.Destroy(m_AcctiveObjects[i].gameObject);
		}

		m_AcctiveObjects.Clear();
	}
}
