/*
 * Maps string keys to Command objects and runs them by key. Callers register commands with Add and
 * later call one of the Execute overloads, which forwards its arguments to the same overload on
 * the stored command. Each base Command overload returns true, so a subclass overrides only the
 * ones its callers use. For a key that is empty or not registered, Execute returns false.
 */
using UnityEngine;
using System.Collections.Generic;

//StringCommandManager 에서 커맨드 패턴을 관리한다
public class Command
{
    public const int SHOP = 2; // LobbyPanel new-count index of the shop badge (0 cookie, 1 social)
    public virtual bool Execute()
    {
        return true;
    }

    public virtual bool Execute(GameObject Item)
    {
        return true;
    }

    public virtual bool Execute(int index, int num)
    {
        return true;
    }

    public virtual bool Execute(int[] NewCount, UILabel[] NewCountLabel, int index, int num)
    {
        return true;
    }
}

public class StringCommandManager : Singleton<StringCommandManager>
{
    Dictionary<string, Command> m_CommandDictionary;

    public StringCommandManager()
    {
        m_CommandDictionary = new Dictionary<string, Command>();
    }

    /// <summary>
    /// Empty keys and null commands are ignored. A key that is already registered gets the new
    /// command in place of the old one.
    /// </summary>
    public void Add(string key, Command cmd)
    {
        if (string.IsNullOrEmpty(key) || cmd == null)
        {
            return;
        }

        if (m_CommandDictionary.ContainsKey(key))
        {
            m_CommandDictionary[key] = cmd;
        }
        else
        {
            m_CommandDictionary.Add(key, cmd);
        }
    }

    public bool Execute(string key)
    {
        if (Check(key))
        {
            return m_CommandDictionary[key].Execute();
        }
        return false;
    }

    public bool Execute(string key, GameObject cluberItem)
    {
        if (Check(key))
        {
            return m_CommandDictionary[key].Execute(cluberItem);
        }
        return false;
    }

    public bool Execute(string key, int index, int num)
    {
        if (Check(key))
        {
            return m_CommandDictionary[key].Execute(index, num);
        }
        return false;
    }

    /// <summary>
    /// Without num, the call passes 1.
    /// </summary>
    public bool Execute(string key, int[] NewCount, UILabel[] NewCountLabel, int index, int num = 1)
    {
        if (Check(key))
        {
            return m_CommandDictionary[key].Execute(NewCount, NewCountLabel, index, num);
        }
        return false;
    }

    public void Remove(string key)
    {
        if (Check(key))
        {
            m_CommandDictionary.Remove(key);
        }
    }

    /// <summary>
    /// True only for a non-empty key that is present in the dictionary.
    /// </summary>
    bool Check(string key)
    {
        if (m_CommandDictionary.Count == 0)
        {
            return false;
        }

        if (string.IsNullOrEmpty(key) == false && m_CommandDictionary.ContainsKey(key))
        {
            return true;
        }
        return false;
    }

    [System.Obsolete("use Clean")]
    public void RemoveAll()
    {
        Clean();
    }

    /// <summary>
    /// Empties the dictionary, runs the system garbage clear, then drops the dictionary reference
    /// itself.
    /// </summary>
    public void Clean()
    {
        m_CommandDictionary.Clear();
        SystemManager.GarbageClear();

        m_CommandDictionary = null;
    }
}
