/*
 * Keeps the game's audio: one looping music source and a pool of effect sources that are child
 * objects, plus the clips each scene needs. Initialize must run first, since it creates the
 * sources, the pool and both clip dictionaries that every other method reads. Then LoadResources
 * or LoadInGame/LoadInTutorialMode fills m_EffectDictionary from a name table. PlayFX takes a
 * pooled source, and the EndSoundCheck coroutine puts it back in the pool when playback ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : SingletonObject<SoundManager> {
	/// <summary>
	/// Names of the lobby effect clips. Only the keys are read; every value is 1.
	/// </summary>
	System.Collections.Generic.Dictionary<string, int> m_LobbyDic = new System.Collections.Generic.Dictionary<string, int>(){
		
		//lobbyscene
        { "fx_lobby_button", 1 }, // 버튼
        { "fx_lobby_popup", 1 }, // 창 열릴때
        { "fx_lobby_popup_down", 1 }, // 창 닫힐때
        { "fx_lobby_open_hero", 1 }, // 영웅쿠키 획득
        { "fx_lobby_open_legend", 1 }, // 전설쿠키 획득
        { "fx_lobby_open_rare", 1 }, // 레어쿠키 획득
        { "fx_lobby_decline_friendship", 1 }, // 우정포인트 차감
        { "fx_lobby_start_friendship", 1 }, // 우정경기 입장
        { "fx_lobby_open_item", 1 }, // 아이템 획득
        { "fx_lobby_get_level", 1 }, // 레벨 표시획득
        { "fx_lobby_get_jewel", 1 }, // 재화 획득 (젬)
        { "fx_lobby_get_coin", 1 }, // 재화 획득2 (동전)
        { "fx_lobby_oven_start", 1 }, // 오븐 시작
        { "fx_lobby_oven_open", 1 }, // 오븐 뚜껑 열기
        { "fx_lobby_get_oven", 1 }, // 오븐아이템 몇개 떨어지고 나서 동전 획득
        { "fx_lobby_levelup", 1 }, // 레벨업
        { "fx_lobby_start", 1 }, // 게임 start
        { "fx_lobby_matched", 1 }, // 상대 발견

		
	};
	/// <summary>
	/// Names of the game effect clips. LoadCookieSound adds more keys at runtime, and they stay
	/// here, so later game loads also load them.
	/// </summary>
	System.Collections.Generic.Dictionary<string, int> m_GameDic = new System.Collections.Generic.Dictionary<string, int>(){
		
		//gamescene
        {"fx_lobby_levelup", 1},
        {"fx_lobby_button", 1},

        {"fx_game_ball", 1},
        {"fx_game_start", 1},
        {"fx_game_end", 1},
        {"fx_game_5sec_timer", 1},
        {"fx_game_10sec_timer", 1},
        {"fx_game_kill_all", 1},
        {"fx_game_kill_tripple", 1},
        {"fx_game_kill_double", 1},

        {"fx_game_goal_01", 1},
        {"fx_game_goal_02", 1},
        {"fx_game_goal_exellent", 1},
        {"fx_game_goal_goodshot", 1},
        {"fx_game_goal_niceshot", 1},
        {"fx_game_goal_wonderful", 1},
        {"fx_game_goal_fail", 1},
        {"fx_game_shoot", 1},
        {"fx_broken_cookie", 1},
        {"fx_extra_time", 1},
        {"fx_game_heal", 1},
        {"fx_game_bomb", 1},
        {"fx_game_surp_raiser", 1},

        {"fx_game_react_critical", 1},
        {"fx_game_react_normal", 1},

        {"fx_Cheer", 1},
        {"fx_emote_angry", 1},
        {"fx_emote_crying", 1},
        {"fx_emote_surprised", 1},
        {"fx_emote_thumb", 1},
		
	};

    /// <summary>
    /// Set by Initialize; when true, PlayBGM plays bgm_lobby_backup whenever bgm_lobby is asked
    /// for.
    /// </summary>
    bool isBackupBgm = false;
	public float BGMVolume { get; protected set; }
	public float FXVolume { get; protected set; }
	System.Collections.Generic.Dictionary<string, UnityEngine.AudioClip> m_BGMDictionary;
	System.Collections.Generic.Dictionary<string, UnityEngine.AudioClip> m_EffectDictionary;

	UnityEngine.AudioSource m_BGMPlayer;
	Queue<AudioSource> m_EffectList;

	public void Initialize() {
		m_BGMDictionary = new Dictionary<string, AudioClip>();
		m_EffectDictionary = new Dictionary<string, AudioClip>();
		// The music source loops by default; PlayBGM resets loop on each new track.
		m_BGMPlayer = gameObject.AddComponent<AudioSource>();
		m_BGMPlayer.loop = true;

		gameObject.AddComponent<AudioListener>();

		m_EffectList = new Queue<AudioSource>();
		// Twenty idle, inactive effect sources are ready at start, so up to twenty effects can
		// play at once before PlayFX has to create more.
		for (int i = 0; i < 20; i++)
		{
			m_EffectList.Enqueue(createFxChild());
		}

		// These are the same PlayerPrefs keys that SetBgmVolume and SetFXVolume write, with 0.6
		// and 1.0 used when nothing has been saved.
		BGMVolume = PlayerPrefs.GetFloat("Sound", 0.6f);
		FXVolume = PlayerPrefs.GetFloat("FXSound", 1.0f);

		string soundName = string.Empty;

		// Before a fixed cutoff day the regular lobby track is preloaded; from that day on the
		// backup track is preloaded instead.
		if(DateTime.Today < DateTime.Parse("2017-12-26"))
		{
			soundName = string.Format("Sound/{0}", BGMType.bgm_lobby);
			isBackupBgm = false;
		}
		else
		{
			soundName = string.Format("Sound/bgm_lobby_backup");
			isBackupBgm = true;
		}
		AudioClip clip = Resources.Load<AudioClip>(soundName);
		// The clip is stored under its own asset name, which is the name PlayBGM later looks up.
		m_BGMDictionary.Add(clip.name, clip);
	}

	public void LoadResources() 
	{
		// Replaces the whole effect dictionary with the lobby set.
		CreateSoundEffect(m_LobbyDic);
	}

    public void LoadInGame()
    {
        DataManager d = Singleton<DataManager>.Instance;

        //쿠키 로드 추가
        for (int i = 0; i < 2; i++)
        {
            // Pass 0 reads the local player's deck and pass 1 the opponent's; a null deck is
            // skipped.
            UserDeck deck = i == 0 ? AccountManager.GetCurrentDeck : BaseMode.m_OtherUserInfo.GetCurrentDeck;
            if (deck == null) continue;

            for (int j = 0; j < deck.CookieIDList.Count; j++)
            {
                ushort cookieID = deck.CookieIDList[j];
                CookieInfo c = d.GetCookieData(cookieID, 1);
                LoadCookieSound(c);
            }
        }
        // Runs after both decks so the cookie-specific names added by LoadCookieSound are loaded
        // along with the fixed game set.
        CreateSoundEffect(m_GameDic);
    }

    public void LoadInTutorialMode(ushort cookie_id)
    {
        CookieInfo c = Singleton<DataManager>.Instance.GetCookieData(cookie_id, 1);
        LoadCookieSound(c);

        CreateSoundEffect(m_GameDic);
    }

    /// <summary>
    /// Adds to m_GameDic the per-cookie clip names, keyed by cookie name, and the per-gender ones,
    /// keyed by gender. The ContainsKey checks matter because two cookies of the same gender, or
    /// the same cookie in both decks, give the same keys, and Dictionary.Add would throw on a
    /// duplicate.
    /// </summary>
    private void LoadCookieSound(CookieInfo cookie_info)
    {
        if (cookie_info == null)
            return;

        if (!m_GameDic.ContainsKey(cookie_info.ef_sound))
            m_GameDic.Add(cookie_info.ef_sound, 1);

        if (!m_GameDic.ContainsKey(cookie_info.ef_shoot_sound))
            m_GameDic.Add(cookie_info.ef_shoot_sound, 1);

        string key = string.Format("cha_sp_start_{0}", cookie_info.name);
        if (!m_GameDic.ContainsKey(key))
            m_GameDic.Add(key, 1);

        key = string.Format("cha_goal_{0}", cookie_info.name);
        if (!m_GameDic.ContainsKey(key))
            m_GameDic.Add(key, 1);

        key = string.Format("cha_cry_{0}", cookie_info.gender);
        if (!m_GameDic.ContainsKey(key))
        {
            m_GameDic.Add(key, 1);
        }

        key = string.Format("fx_game_tap_{0}", cookie_info.gender);
        if (!m_GameDic.ContainsKey(key))
            m_GameDic.Add(key, 1);

        key = string.Format("fx_game_shoot_{0}", cookie_info.gender);
        if (!m_GameDic.ContainsKey(key))
            m_GameDic.Add(key, 1);

        key = string.Format("fx_game_dead_{0}", cookie_info.gender);
        if (!m_GameDic.ContainsKey(key))
            m_GameDic.Add(key, 1);

        key = string.Format("fx_game_crack_{0}", cookie_info.gender);
        if (!m_GameDic.ContainsKey(key))
            m_GameDic.Add(key, 1);
    }

    private void CreateSoundEffect(Dictionary<string, int> dic)
    {
        // Effects loaded for the previous scene, including ones from AddSoundFX, are dropped here.
        m_EffectDictionary.Clear();

        var iter = dic.GetEnumerator();
        while (iter.MoveNext())
        {
            // Names whose clip fails to load are left out of the dictionary, so PlayFX later logs
            // them as not found.
            AudioClip clip = SingletonObject<ResourceManager>.Instance.LoadSoundEffect(iter.Current.Key);
			if(null != clip)
			{
            	if (!m_EffectDictionary.ContainsKey(iter.Current.Key))
                	m_EffectDictionary.Add(iter.Current.Key, clip);
			}
        }
    }

	private AudioSource createFxChild() {
		GameObject child = NGUITools.AddChild(this.gameObject);
		child.SetActive(false);
		AudioSource source = child.AddComponent<AudioSource>();
		return source;
	}

	/// <summary>
	/// Does nothing unless the system BGM flag is 1.
	/// </summary>
	public void PlayBGM(string name, bool loop = true) {
        if (SingletonObject<SystemManager>.Instance.BgmFlag != 1) return;

        if (isBackupBgm && name.Equals("bgm_lobby")) name = "bgm_lobby_backup";

        AudioClip clip = null;
		// If the requested track is already on the source, it only resumes when stopped; volume
		// and the loop argument are not applied in that case.
		if(m_BGMPlayer.clip != null && m_BGMPlayer.clip.name.CompareTo(name) == 0)
		{
			if(!m_BGMPlayer.isPlaying) m_BGMPlayer.Play();
			return;
		}
		else
		{
			// Only the clip preloaded by Initialize sits in m_BGMDictionary; any other name comes
			// from LoadBGM each time it is switched to. The clip is renamed so the name check
			// above matches on the next call.
			if(!m_BGMDictionary.TryGetValue(name, out clip)) {
				clip = SingletonObject<ResourceManager>.Instance.LoadBGM(name);
				clip.name = name;
			}
		}
		m_BGMPlayer.clip = clip;
		m_BGMPlayer.volume = BGMVolume;
		m_BGMPlayer.loop = loop;
		m_BGMPlayer.Play();	
	}

    public void PlayBGM(BGMType type)
    {
        PlayBGM(type.ToString(), true);
    }

	public void StopBGM() {
		m_BGMPlayer.Stop();	
	}

	AudioSource GetReposeFXObject()
	{
		// An empty pool returns null, and PlayFX then makes a new source. That source joins the
		// pool when it finishes, so the pool grows past twenty under heavy use.
		if(m_EffectList.Count == 0)
		{
			return null;
		}

		return m_EffectList.Dequeue();
	}

	public void PlayFX(string name, Action action = null) 
	{
		// Does nothing unless the system SFX flag is 1.
		if(SingletonObject<SystemManager>.Instance.SfxFlag != 1) return;

		AudioClip clip = null;
		if(m_EffectDictionary.TryGetValue(name, out clip) == false)
		{
			if(string.IsNullOrEmpty(name) == false)
				Debug.LogFormat("<color=red>{0} not found</color>", name);
			return;
		}

		var child = GetReposeFXObject();
		if(child == null)
		{
			child = createFxChild();
		}

		// Audio data for a clip that was never loaded or failed to load is loaded again before
		// play.
		if(clip.loadState == AudioDataLoadState.Unloaded || clip.loadState == AudioDataLoadState.Failed)
			clip.LoadAudioData();

		child.gameObject.SetActive(true);
		child.name = name;
		child.clip = clip;
		// Volume is set at start, so SetFXVolume changes only effects started afterwards.
		child.volume = FXVolume;
		child.Play();

		StartCoroutine(EndSoundCheck(child, action));
	}

	/// <summary>
	/// Checks once per frame until the source stops. Then it hides the source, runs the callback,
	/// clears clip and loop, and returns the source to the pool for GetReposeFXObject to hand out
	/// again.
	/// </summary>
	IEnumerator EndSoundCheck(AudioSource audio, Action action = null)
	{
		while(audio.isPlaying)
		{
			yield return null;
		}
		audio.gameObject.SetActive(false);

        if (action != null)
            action();

		audio.clip = null;
		audio.loop = false;

		m_EffectList.Enqueue(audio);
		yield break;
	}

	/// <summary>
	/// Adds one effect outside the scene tables; a name that is already loaded keeps its first
	/// clip.
	/// </summary>
	public void AddSoundFX(string soundName)
	{
        AudioClip clip = SingletonObject<ResourceManager>.Instance.LoadSoundEffect(soundName);
		if (null != clip && !m_EffectDictionary.ContainsKey(soundName)) {
			m_EffectDictionary.Add(soundName, clip);
		}
	}

	public void SetBgmVolume (float v){
		// Music volume applies at once to the playing track and is saved for the next Initialize.
		m_BGMPlayer.volume = v;
		BGMVolume = v;
		PlayerPrefs.SetFloat("Sound", v);
	}

	public void SetFXVolume (float v){
		FXVolume = v;
		PlayerPrefs.SetFloat("FXSound", v);
	}
}
