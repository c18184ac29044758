/*
 * Collects static helpers used across the game: time and currency formatting through the language
 * table, Unix time and MD5, string splitting and type conversion, construction by reflection,
 * coroutines for fades, timers, moves and animator waits, Spine helpers, and SimpleJSON encoding
 * and decoding. GetSplit, the JSON decoders and the dictionary readers all go through ConvertText,
 * which falls back to ConvertEnum and turns failures into default values. The coroutine helpers
 * only build IEnumerators, so a caller must start them, for example through
 * StartCoroutineWithGameManager.
 */
using SimpleJSON;
using Spine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 스크립트 유틸모음
/// </summary>
public static class Utility
{
    /// <summary>
    /// Shows the label at index only when value is positive, and writes the value into it. An index
    /// past the array end changes nothing and returns false. The return value tells whether the
    /// label became visible, so value 0 hides the label and returns false.
    /// </summary>
    public static bool SetNewCount(UILabel[] NewCountLabel, int index, int value)
    {
        bool exist = false;

        if (index < NewCountLabel.Length)
        {
            exist = value > 0;
            NewCountLabel[index].gameObject.SetActive(exist);
            NewCountLabel[index].text = value.ToString();
        }

        return exist;
    }

    //재화
    public static string castCashRest(object _num)
    {
        // Groups thousands and keeps up to two decimals, so 1234567.5 becomes "1,234,567.5" with
        // the current culture's separators.
        return string.Format("{0:#,##0.##}", _num);
    }
    //00:00:00 형식의 시간
    public static string castTimeRest(float _num, bool is_millisecond)
    {
        // Splits seconds into minutes and seconds, and scales the fractional part by 100 into a
        // third field that only the is_millisecond format shows. For 125.5 the fields are 2, 5 and
        // 50, giving "02:05:50", or "02:05" without the flag. Minutes are not wrapped at 60.
        return string.Format(is_millisecond ? "{0:00}:{1:00}:{2:00}" : "{0:00}:{1:00}", Mathf.FloorToInt(_num / 60), Mathf.FloorToInt(_num % 60), (_num - Mathf.FloorToInt(_num)) * 100);
    }

    public static string castTimeRest(long _num, bool is_μs = true)
    {
        // When is_μs is set, the input is divided by 10,000,000 to whole seconds and the remainder
        // is dropped. The Minute, Sec and Language helpers below repeat this step.
        if (is_μs)
        {
            _num /= 10000000;
        }

        // Hours are not wrapped, so 3725 seconds gives "01:02:05" and 90000 seconds gives
        // "25:00:00".
        return string.Format("{0:00}:{1:00}:{2:00}", (_num / 3600), (_num / 60) % 60, (_num % 60));
    }

    public static string castTimeRestMinute(long _num, bool is_μs = true)
    {
        if (is_μs)
        {
            _num /= 10000000;
        }

        // Hours are dropped and only the minutes within the hour and the seconds are shown, so
        // 3725 seconds gives "02:05".
        return string.Format("{0:00}:{1:00}", (_num / 60) % 60, (_num % 60));
    }

    public static string castTimeRestSec(long _num, bool is_μs = true)
    {
        if (is_μs)
        {
            _num /= 10000000;
        }

        // Shows the seconds within the minute followed by the localized "sec" word, so 125 seconds
        // gives "05" plus that word.
        return string.Format("{0:00}{1}", (_num % 60), Singleton<DataManager>.Instance.GetLanguage("sec"));
    }

    public static string castTimeRestLanguage(long _num, bool is_μs = true)
    {
        if (is_μs)
        {
            _num /= 10000000;
        }

        // The localized "date_time" format receives the unwrapped hours as {0} and the minutes
        // within the hour as {1}.
        return string.Format(Singleton<DataManager>.Instance.GetLanguage("date_time" /*시간 분*/), _num / 3600, (_num / 60) % 60);
    }
    public static string castOnlyDayRestLanguage(long _num, bool is_μs = true)
    {
        if (is_μs)
        {
            _num /= 10000000;
        }
        string back_data;
        // Picks the largest unit present. One or more whole days shows only the day count; at
        // least a minute shows hours wrapped at 24 and minutes; anything less shows seconds. For
        // example, 90000 seconds gives 1 plus the "day" word, and 3700 seconds gives hours 1 and
        // minutes 1.
        if ((_num / 86400) != 0)
            back_data = string.Format("{0}{1}", (_num / 86400), Singleton<DataManager>.Instance.GetLanguage("day"));
        else
        if ((_num / 60) != 0)
            back_data = string.Format(Singleton<DataManager>.Instance.GetLanguage("date_time" /*시간 분*/), ((_num / 3600) % 24), (_num / 60) % 60);
        else
            back_data = string.Format("{0} {1}", (_num % 60), Singleton<DataManager>.Instance.GetLanguage("sec"));
        return back_data;
    }

    public static string castDayRestLanguage(long _num, bool is_μs = true)
    {
        if (is_μs)
        {
            _num /= 10000000;
        }
        string back_data;
        // Uses the same three cases as castOnlyDayRestLanguage, but the day case passes days,
        // hours and minutes to the "date" format; 90060 seconds gives 1, 1 and 1.
        if ((_num / 86400) != 0)
            back_data = string.Format(Singleton<DataManager>.Instance.GetLanguage("date"), _num / 86400, (_num / 3600) % 24, (_num / 60) % 60);
        else
        if ((_num / 60) != 0)
            back_data = string.Format(Singleton<DataManager>.Instance.GetLanguage("date_time" /*시간 분*/), ((_num / 3600) % 24), (_num / 60) % 60);
        else
            back_data = string.Format("{0} {1}", (_num % 60), Singleton<DataManager>.Instance.GetLanguage("sec"));
        return back_data;
    }

    public static string castTimeRestDay(long _num)
    {
        // Takes plain seconds, with no tick conversion, and shows days, hours and minutes, so
        // 90060 gives "01:01:01".
        return string.Format("{0:00}:{1:00}:{2:00}", (_num / 86400), (_num / 3600) % 24, (_num / 60) % 60);
    }

    public static float IntToFloatDivision(float molecule, float denominator)
    {
        return molecule / denominator;
    }

    #region Time 관련
    //현재시간
    public static long UnixTimeNow()
    {
        // Returns seconds since the Unix epoch, truncated toward zero by the long cast.
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    public static long Str2UnixTime(string datetime)
    {
        // A null or empty string yields the current time instead of failing.
        if(string.IsNullOrEmpty(datetime) == true)
        {
            return Utility.UnixTimeNow();
        }
        // Convert.ToDateTime parses with the current culture and throws on text it cannot read.
        // The subtraction compares raw tick counts, so the parsed value's Kind is not taken into
        // account.
        DateTime _BirthDate = Convert.ToDateTime(datetime);
        return (long)(_BirthDate - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
    }

    public static int isBackUser(long prev_last_login_time)
    {
        // A week is 604800 seconds, and integer division counts whole elapsed weeks. The result is
        // 1 only once 7 or more weeks (49 days) have passed since prev_last_login_time, and 0
        // otherwise, including for a time in the future.
        long week = 60 * 60 * 24 * 7;
        long dt = UnixTimeNow() - prev_last_login_time;

        return ((dt / week) < 7) ? 0 : 1;
    }
    #endregion

    #region Md5Sum 관련
    /// <summary>
    /// Hashes the UTF-8 bytes of the input with MD5 and returns the 16-byte digest as 32 lowercase
    /// hex characters. Each byte is padded to two digits, so 0x0A becomes "0a".
    /// </summary>
    public static string Md5Sum(string strToEncrypt)
    {
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
    #endregion

    #region Caching 문자열 처리 함수

    /// <summary>
    /// Strips every "(Clone)" from the object's name, the suffix Unity adds to instantiated copies;
    /// the name is changed in place.
    /// </summary>
    public static void RemoveCloneByName(UnityEngine.Object obj)
    {
        string str = obj.name;
        obj.name = str.Replace("(Clone)", string.Empty);
    }

    #endregion

    /// <summary>
    /// parent + local_scale(X)
    /// </summary>
    /// <param name="child"></param>
    public static void MoveChildObject(this Transform _parnet, Transform child, bool isRot = true, bool isScale = true)
    {
        // Assigning parent keeps the world transform, so localPosition is zeroed afterwards to
        // snap the child to the parent's origin. Scale and rotation are reset only when their
        // flags are set.
        child.parent = _parnet;
        child.localPosition = Vector3.zero;

        if (isScale)
            child.localScale = Vector3.one;

        if (isRot)
            child.localRotation = Quaternion.identity;
    }

    #region Gen Server 관련 스크립트
    /// <summary>
    /// Gen Server 함수
    /// </summary>
    /// <param name="className"></param>
    /// <returns></returns>
    public static System.Object CreateClass(string className)
    {
        // Looks the type up by its full name in the executing assembly only and builds it with its
        // public parameterless constructor. A null or empty name returns null, and
        // Assembly.CreateInstance also returns null when no such type exists.
        if (string.IsNullOrEmpty(className))
        {
            return null;
        }
        System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
        System.Object obj = assembly.CreateInstance(className);
        return obj;
    }
    /// <summary>
    /// Gen Server 함수
    /// </summary>
    /// <param name="className"></param>
    /// <returns></returns>
    public static T CreateClass<T>(string className)
    {
        if (string.IsNullOrEmpty(className))
        {
            return default(T);
        }
        // The result is cast to T, so a null from CreateClass passes through for a reference type
        // T but throws for a value type T.
        return (T)CreateClass(className);
    }
    #endregion

    #region 문자열 obj로 변환
    //문자를 해당 문자에 맞게 obj 로 변환
    public static object ConvertText<T>(string text)
    {
        // Tries the listed primitive types in order and otherwise treats T as an enum. Any
        // exception, whether a format error, an overflow or a non-enum T, is caught and a boxed
        // default(T) is returned, so ConvertText<int>("abc") yields 0.
        try
        {
            var type = typeof(T);
            if (type == typeof(String))
                return text;
            else if (type == typeof(Byte))
                return Convert.ToByte(text);
            else if (type == typeof(int))
                return Convert.ToInt32(text);
            else if (type == typeof(float))
                return Convert.ToSingle(text);
            else if (type == typeof(bool))
                return Convert.ToBoolean(text);
            else if (type == typeof(ushort))
                return Convert.ToUInt16(text);
            else if (type == typeof(ulong))
                return Convert.ToUInt64(text);

            return ConvertEnum<T>(text);
        }
        catch
        {
            return default(T);
        }
    }
    #endregion

    #region 문자열 분리 함수
    /// <summary>
    /// 분리자(,)에 따른 데이터 분리
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="text"></param>
    /// <returns></returns>
    public static List<T> GetSplit<T>(string text, char separator = ',')
    {
        //특수문자 제거
        string[] split = text.Replace("\"", string.Empty).Split(separator);
        if (split.Length < 1)
            return null;

        // Each piece is trimmed, empty pieces are skipped and the rest are converted through
        // ConvertText. As int, "\"1\", 2,,x" gives 1, 2 and 0, because a failed conversion becomes
        // default.
        List<T> list = new List<T>();
        for (int i = 0, max = split.Length; i < max; ++i)
        {
            string trim_text = split[i].Trim();
            if (string.IsNullOrEmpty(trim_text) == true || trim_text.Length < 1)
            {
                continue;
            }
            list.Add((T)Utility.ConvertText<T>(trim_text));
        }
        return list;
    }
    /// <summary>
    /// 분리자(,)에 따른 데이터 분리
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string[] GetSplit(string text, char separator = ',')
    {
        // Unlike the generic overload, null or empty text returns null, and empty pieces are kept
        // after trimming, so "a, ,b" gives "a", "" and "b".
        if (string.IsNullOrEmpty(text) == true)
        {
            return null;
        }
        //특수문자 제거
        string[] split = text.Replace("\"", string.Empty).Split(separator);
        if (split.Length < 1)
            return null;
        int max = split.Length;
        for (int i = 0; i < max; ++i)
        {
            split[i] = split[i].Trim();
        }

        return split;
    }
    #endregion

    #region 문자열을 Enum 으로 변환
    /// <summary>
    /// 문자열을 Enum 값으로 변환
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="text"></param>
    /// <returns></returns>
    public static T ConvertEnum<T>(this string text)
    {
        // Enum.Parse here is case-sensitive and throws on unknown names; it also accepts numeric
        // strings and comma-separated flag names. The method can be called as an extension on
        // string.
        return (T)Enum.Parse(typeof(T), text);
    }
    #endregion

    #region delegate 생성 관련 코드
    /// <summary>
    /// 지정한 애니매이션이 끝났는지 체크합니다.
    /// 애니매이션이 끊나면 그 다음 함수를 실행시켜줍니다.
    /// </summary>
    /// <param name="ani"></param>
    /// <param name="animationName"></param>
    /// <param name="endAction"></param>
    public static IEnumerator CheckStopAnimationEnumerator(Animator ani, string animationName, Action endAction = null, int layer = 0, bool isRealTime = false)
    {
        // Rewinds and starts the state, then waits frame by frame until the layer reports that
        // state as current, since Play takes effect on a later animator update.
        ani.ForceStateNormalizedTime(0);
        ani.Play(animationName);
        while (ani.GetCurrentAnimatorStateInfo(layer).IsName(animationName) == false)
        {
            yield return null;
            continue;
        }

        // The state length is read once, when the state becomes current, and counted in scaled
        // time, or in unscaled time when isRealTime is set. A 1.5 s clip that becomes current at
        // time 10 fires endAction once time passes 11.5.
        float endTime = (isRealTime == true ? Time.unscaledTime : Time.time) + ani.GetCurrentAnimatorStateInfo(layer).length;
        while (endTime > (isRealTime == true ? Time.unscaledTime : Time.time))
        {
            yield return null;
            continue;
        }

        if (endAction != null)
            endAction();
        yield break;
    }
    #endregion

    #region Dictionary 관련
    /// <summary>
    ///  Dictionary 에 추가할 키가 퀄리파이어한지 체크합니다.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="keyValue"></param>
    /// <param name="_dic"></param>
    /// <returns></returns>
    public static bool CheckDictionary(System.Object key, System.Collections.IDictionary dic)
    {
        // Returns true when the key can be added, meaning the dictionary is null or empty or lacks
        // the key. False means the key is already present.
        if (dic == null || dic.Count == 0 || dic.Contains(key) == false)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Dictionary 에 데이터 추가 없으면
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <param name="dic"></param>
    public static void AddDataInDictionary(System.Collections.IDictionary dic, System.Object key, System.Object value)
    {
        // Adds a new key or overwrites the value of an existing one, so a duplicate key never
        // reaches Add.
        if (CheckDictionary(key, dic) == true)
        {
            dic.Add(key, value);
            return;
        }

        dic[key] = value;
    }
    #endregion


    public static void SetSpriteWidth(UIWidget widget, int width)
    {
        // Resizes the widget to the sprite's native pixel size with the aspect unlocked, then
        // locks the aspect on width, so assigning width also sets height from the native ratio.
        widget.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        widget.MakePixelPerfect();
        widget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        widget.width = width;
    }
    public static IEnumerator FlashSprite(UIWidget widget, float speed = 1, Action action = null)
    {
        // Fades alpha to zero at speed per second, runs action while the widget is invisible, then
        // fades back up to 1. With speed 2 each half lasts about half a second.
        while (widget.alpha > 0)
        {
            yield return null;
            widget.alpha -= Time.deltaTime * speed;
        }
        if (action != null)
        {
            action();
        }

        while (widget.alpha < 1)
        {
            yield return null;
            widget.alpha += Time.deltaTime * speed;
        }
    }

    public static IEnumerator FlashSprite(tk2dSprite sprite, float speed = 1, Action action = null, float max_alpha = 1.0f)
    {
        // Works on a local copy of the color and writes it back each frame. Alpha is not clamped,
        // so it may end slightly below 0 or above max_alpha.
        Color color = sprite.color;
        while (color.a > 0)
        {
            yield return null;
            color.a -= Time.deltaTime * speed;
            sprite.color = color;
        }
        if (action != null)
        {
            action();
        }

        while (color.a < max_alpha)
        {
            yield return null;
            color.a += Time.deltaTime * speed;
            sprite.color = color;
        }
    }
    public static IEnumerator ReverseFlashSprite(tk2dSprite sprite, float speed = 1, Action action = null, float max_alpha = 1.0f)
    {
        // Mirrors FlashSprite: fades in to max_alpha first, runs action, then fades out to 0.
        Color color = sprite.color;

        while (color.a < max_alpha)
        {
            yield return null;
            color.a += Time.deltaTime * speed;
            sprite.color = color;
        }

        if (action != null)
        {
            action();
        }

        while (color.a > 0)
        {
            yield return null;
            color.a -= Time.deltaTime * speed;
            sprite.color = color;
        }
    }
    public static IEnumerator TimerEvent(float time, Action action)
    {
        // action runs once, after time seconds of scaled time.
        yield return new WaitForSeconds(time);
        action();
    }
    public static IEnumerator RepeatTimerEvent(float time, Action action)
    {
        // The WaitForSeconds instance is reused on every pass. The loop never ends on its own, so
        // action runs every time seconds until the coroutine is stopped or its owner is disabled.
        WaitForSeconds wait = new WaitForSeconds(time);
        while (true)
        {
            yield return wait;
            action();
        }
    }
    /// <summary>
    /// 해당 GameObject 의 코루틴 작동 함수 호출시 gameObject.activeInHierarchy 에 따라서 코루틴 작동 여부 결정합니다.
    /// </summary>
    /// <param name="en"></param>
    public static void StartCoroutineWithGameManager(IEnumerator en)
    {
        // Starts the coroutine on the GameManager only while its object is active in the
        // hierarchy. Otherwise the enumerator is dropped without running, since Unity does not
        // start coroutines on inactive objects.
        GameManager gameManager = SingletonObject<GameManager>.Instance;
        if (gameManager.gameObject.activeInHierarchy == true)
            gameManager.StartCoroutine(en);
    }

    public static int CompareShopOrder(shopinfo a, shopinfo b)
    {
        // Comparison for List.Sort that orders shopinfo entries by ascending display_order.
        return (a.display_order.CompareTo(b.display_order));
    }

    public static bool NCompare(string src, string cmp)
    {
        // Tells whether cmp begins with src, using culture-aware CompareTo. ("ab", "abc") is true,
        // ("abc", "ab") is false because src is longer, and an empty src is always true.
        int len = src.Length;

        if (len > cmp.Length)
            return false;

        cmp = cmp.Substring(0, len);
        return (src.CompareTo(cmp) == 0);
    }

    //새롭게 리스트 생성
    public static void NewList<T>(ref List<T> list)
    {
        // Creates the list when it is null and otherwise empties the existing instance, so callers
        // keep the same object reference.
        if (list == null)
        {
            list = new List<T>();
        }
        list.Clear();
    }

    //새롭게 딕셔너리 생성
    public static void NewDictionary<K, V>(ref Dictionary<K, V> dic)
    {
        // Works like NewList: creates the dictionary when null, otherwise empties it in place.
        if (dic == null)
        {
            dic = new Dictionary<K, V>();
        }
        dic.Clear();
    }

    public static string GetStringFormat(string _langkey, string _val)
    {
        string format = Singleton<DataManager>.Instance.GetLanguage(_langkey);
        // Returns the literal "Language not found" when either the language entry or the value is
        // null.
        if (format != null && _val != null)
        {
            return string.Format(format, _val);
        }
        return "Language not found";
    }


    public static bool ChangeSpineSkin(SkeletonAnimation spineAnimator, string skin_name)
    {
        //스파인 컴포넌트가 없거나 값이 동일하면 패스
        if (spineAnimator == null || spineAnimator.initialSkinName == skin_name || spineAnimator.skeleton.data.FindSkin(skin_name) == null)
        {
            return false;
        }
        // Only when the skin exists and differs from the current one is it stored as
        // initialSkinName and applied to the live skeleton, returning true. Otherwise nothing
        // changes and the method returns false.
        spineAnimator.initialSkinName = skin_name;
        spineAnimator.skeleton.SetSkin(skin_name);
        return true;
    }

    public static void PlayAnimation(SkeletonAnimation spine, string ani_name, bool loop, Spine.AnimationState.CompleteDelegate _action = null)
    {
        // The complete handler is added before the animation is assigned and is not removed here,
        // so the caller must unsubscribe it, as EffectBehaviour.AnimationComplete does.
        spine.loop = loop;
        if (_action != null)
            spine.state.Complete += _action;
        spine.AnimationName = ani_name;
    }

    public static IEnumerator MoveToPosition(Transform trans, Vector3 end_pos, float totaltime = 1, Action end_action = null)
    {
        // Blends linearly from the starting localPosition to end_pos over totaltime seconds; at
        // cur_time 0.5 with totaltime 1 the object sits halfway. The final assignment snaps
        // exactly to end_pos, and a totaltime of zero or less skips the loop and snaps at once.
        Vector3 start_pos = trans.localPosition;
        float cur_time = 0;
        while (cur_time < totaltime)
        {
            yield return null;
            cur_time += Time.deltaTime;

            trans.localPosition = (start_pos * (totaltime - cur_time) / totaltime) + (end_pos * (cur_time / totaltime));
        }

        trans.localPosition = end_pos;

        if (end_action != null)
        {
            end_action();
        }
    }

    public static string GetAuthority(int authority)
    {
        string _str = string.Empty;

        // MASTER maps to the owner text, and MANAGER and OFFICER map to the "group" format with 1
        // or 2. Every other value falls back to "club_step".
        switch (authority)
        {
            case ((int)CLUB_AUTHORITY.MASTER):
                _str = Singleton<DataManager>.Instance.GetLanguage("club_owner");
                break;
            case ((int)CLUB_AUTHORITY.MANAGER):
                _str = string.Format(Singleton<DataManager>.Instance.GetLanguage("group"), 1);
                break;
            case ((int)CLUB_AUTHORITY.OFFICER):
                _str = string.Format(Singleton<DataManager>.Instance.GetLanguage("group"), 2);
                break;
            default:
                _str = Singleton<DataManager>.Instance.GetLanguage("club_step");
                break;
        }

        return _str;
    }

    public static void ShowCharaterChat(string _key, Transform _transform)
    {
        string ment = Singleton<DataManager>.Instance.GetLanguageText(_key);
        // A null language text shows nothing.
        if (ment != null)
        {
            UIHudMgr.instance.AddShowText(_transform, ment);
        }
    }

    #region Json Decode
    public static T DecodeJsonData<T>(JSONNode node, string key)
    {
        // Converts the string value stored under key through ConvertText, so text that cannot be
        // converted becomes default(T).
        return (T)ConvertText<T>(node[key].Value);
    }
    public static Dictionary<T, V> DecodeJsonDataDictionary<T, V>(JSONNode node, string key)
    {
        // Both overloads take the child node by key or by index and read it as an object.
        // Internal_DecodeJsonDataDictionary logs "not data" and returns null when the node is not
        // an object.
        JSONNode child_node = node[key];
        JSONClass child_class = child_node.AsObject;
        return Internal_DecodeJsonDataDictionary<T, V>(child_class);
    }
    public static Dictionary<T, V> DecodeJsonDataDictionary<T, V>(JSONNode node, int index)
    {
        JSONNode child_node = node[index];
        JSONClass child_class = child_node.AsObject;

        return Internal_DecodeJsonDataDictionary<T, V>(child_class);
    }
    private static Dictionary<T, V> Internal_DecodeJsonDataDictionary<T, V>(JSONClass child_class)
    {
        if (child_class == null)
        {
            Debug.LogError("not data");
            return null;
        }
        Dictionary<T, V> dic = new Dictionary<T, V>();
        var keyCollection = child_class.Keys;
        foreach (string key in keyCollection)
        {
            // Each key is converted to T and its value to V. Keys that convert to the same T, such
            // as two unparsable keys that both become default, keep the last value.
            T t_key = (T)ConvertText<T>(key);
            V t_value = DecodeJsonData<V>(child_class, key);
            if (CheckDictionary(t_key, dic) == true)
                dic.Add(t_key, t_value);
            else
                dic[t_key] = t_value;
        }
        return dic;
    }

    public static Dictionary<T, Dictionary<K, V>> DecodeJsonDataDictionary<T, K, V>(JSONNode node, int index)
    {
        JSONNode child_node = node[index];
        return Internal_DecodeJsonDataDictionary<T, K, V>(child_node);
    }
    private static Dictionary<T, Dictionary<K, V>> Internal_DecodeJsonDataDictionary<T, K, V>(JSONNode child_node)
    {
        JSONClass child_class = child_node.AsObject;
        if (child_class == null)
        {
            Debug.LogError("not data");
            return null;
        }
        Dictionary<T, Dictionary<K, V>> dic = new Dictionary<T, Dictionary<K, V>>();

        var keyCollection = child_class.Keys;
        foreach (string key in keyCollection)
        {
            T t_key = (T)ConvertText<T>(key);
            // The inner object is looked up again by key on child_node, so each nested object
            // becomes its own Dictionary<K, V>, or null when it is not an object.
            Dictionary<K, V> t_value = DecodeJsonDataDictionary<K, V>(child_node, key);
            if (CheckDictionary(t_key, dic) == true)
                dic.Add(t_key, t_value);
            else
                dic[t_key] = t_value;
        }
        return dic;
    }
    #endregion

    #region Json Encoding Dictionary
    public static void EncodingJsonDataDictionary<K, V>(JSONNode node, string key, Dictionary<K, V> dic)
    {
        // Writes every pair as a string key and a string value through ToString, so numbers are
        // stored as text and rely on ConvertText when decoded.
        JSONClass arr = new JSONClass();
        var Enumerator = dic.GetEnumerator();
        while (Enumerator.MoveNext())
        {
            var pair = Enumerator.Current;
            arr.Add(pair.Key.ToString(), new JSONData(pair.Value.ToString()));
        }

        node.Add(key, arr);
    }

    public static void EncodingJsonDataDictionary<K, V, C>(JSONNode node, string key, Dictionary<K, Dictionary<V, C>> dic)
    {
        // Nests one object per outer key, each one filled by the flat overload.
        JSONClass arr = new JSONClass();
        var Enumerator = dic.GetEnumerator();
        while (Enumerator.MoveNext())
        {
            var pair = Enumerator.Current;
            EncodingJsonDataDictionary(arr, pair.Key.ToString(), pair.Value);
        }

        node.Add(key, arr);
    }

    public static void EncodingJsonDataList(List<BaseObject> list, JSONArray arr)
    {
        // Joins each element as "UserIdx_ObjectID" with "#" between them and adds the whole list
        // as a single string entry, so players (5, 1) and (7, 2) give "5_1#7_2". Every element
        // must be a Player, because the as-cast yields null for anything else.
        StringBuilder str = new StringBuilder();

        for (int i = 0; i < list.Count; i++)
        {
            var data = list[i] as Player;
            if (str.Length > 0)
            {
                str.Append("#");
            }

            str.Append(string.Format("{0}_{1}", data.UserIdx, data.ObjectID));
        }

        arr.Add(new JSONData(str.ToString()));
    }

    /// <summary>
    /// data = "Userindex_ObjectID#Userindex_ObjectID....."
    /// </summary>
    /// <param name="list"></param>
    /// <param name="data"></param>
    public static void DecodingJsonDataList(List<BaseObject> list, string data, Action<BaseObject> action = null)
    {
        // Parses data as JSON and splits the node's string value back into "UserIdx_ObjectID"
        // pairs, the reverse of EncodingJsonDataList.
        JSONNode node = JSONNode.Parse(data);
        if (node == null)
        {
            return;
        }

        var deData = node.Value;

        var split_str = GetSplit(deData, '#');
        if (split_str == null)
        {
            return;
        }

        for (int i = 0; i < split_str.Length; i++)
        {
            var split_data = GetSplit(split_str[i], '_');
            // A pair without "_" or with non-numeric parts throws from Convert, and nothing here
            // catches it. FindCookie takes the object id first and the user index second.
            UInt64 userIdx = Convert.ToUInt64(split_data[0]);
            UInt16 objID = Convert.ToUInt16(split_data[1]);
            var player = BaseMode.FindCookie(objID, userIdx);

            // Unknown players and players already in list are skipped, and action runs on each new
            // player before it is added.
            if (player != null && list.Contains(player) == false)
            {
                if (action != null)
                {
                    action(player);
                }
                list.Add(player);
            }
        }
    }

    public static void EncodingJsonDataList(List<Player> list, JSONArray arr)
    {
        // Uses the same format as the BaseObject overload, without the cast.
        StringBuilder str = new StringBuilder();

        for (int i = 0; i < list.Count; i++)
        {
            Player data = list[i];

            if (str.Length > 0)
            {
                str.Append("#");
            }

            str.Append(string.Format("{0}_{1}", data.UserIdx, data.ObjectID));
        }

        arr.Add(new JSONData(str.ToString()));
    }

    /// <summary>
    /// data = "Userindex_ObjectID#Userindex_ObjectID....."
    /// </summary>
    /// <param name="list"></param>
    /// <param name="data"></param>
    public static void DecodingJsonDataList(List<Player> list, string data, Action<Player> action = null)
    {
        // Decodes in the same way as the BaseObject overload and adds Player entries.
        JSONNode node = JSONNode.Parse(data);
        if (node == null)
        {
            return;
        }

        var deData = node.Value;

        var split_str = GetSplit(deData, '#');
        if (split_str == null)
        {
            return;
        }

        for (int i = 0; i < split_str.Length; i++)
        {
            var split_data = GetSplit(split_str[i], '_');
            UInt64 userIdx = Convert.ToUInt64(split_data[0]);
            UInt16 objID = Convert.ToUInt16(split_data[1]);
            var player = BaseMode.FindCookie(objID, userIdx);

            if (player != null && list.Contains(player) == false)
            {
                if (action != null)
                {
                    action(player);
                }

                list.Add(player);
            }
        }
    }
    #endregion
}
