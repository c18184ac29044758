/*
 * Holds one event's data, parsed from a JSON node or copied from another tab. Remaining seconds
 * are computed from the end date minus the server time, and UpdateRemainTime counts them down.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using SimpleJSON;

public class EventTab : BaseMonoBehaviour {
    [HideInInspector] public int OrderId;
    [HideInInspector] public string Title_tab;
    [HideInInspector] public string Title;
    [HideInInspector] public string Content;
    [HideInInspector] public string Term;
    [HideInInspector] public DateTime End_date;
    [HideInInspector] public DateTime server_date;
    [HideInInspector] public List<int> RestTime;
    [HideInInspector] public long m_RemainSec;
    [HideInInspector] public int m_EventType;
    [HideInInspector] public ulong m_EventIdx;
    [HideInInspector] public int m_MaxItemCount;


    public void SetInfo(int id, SimpleJSON.JSONNode eventPanel)
    {
        OrderId = id;
        Title_tab = eventPanel["title_tab"].Value;
        Title = eventPanel["title"].Value;
        Content = eventPanel["content"].Value;
        m_EventType = eventPanel["type"].AsInt;
        m_EventIdx = eventPanel["idx"].Asulong;
        Term = eventPanel["term"].Value;
        server_date = eventPanel["server_time"].AsDateTime;
        End_date = eventPanel["end_date"].AsDateTime;
        TimeSpan rest = End_date - server_date;
        // An end of 12:00:00 against a server time of 11:58:30 gives 90; the cast truncates
        // fractions, and a past end date gives a negative value.
        m_RemainSec = (long)rest.TotalSeconds;
    }

	/// <summary>
	/// Copies the fields one by one but leaves RestTime and m_MaxItemCount untouched, and it
	/// recomputes m_RemainSec from the dates instead of copying the counted-down value.
	/// </summary>
	public void SetInfo(int id,  EventTab eventPanel)
    {
        OrderId = id;
        Title_tab = eventPanel.Title_tab;
        Title = eventPanel.Title;
        Content = eventPanel.Content;
        m_EventType = eventPanel.m_EventType;
        m_EventIdx = eventPanel.m_EventIdx;
        Term = eventPanel.Term;
        server_date = eventPanel.server_date;
        End_date = eventPanel.End_date;
        TimeSpan rest = End_date - server_date;
        m_RemainSec = (long)rest.TotalSeconds;
    }

    /// <summary>
    /// Lowers the count by one per call and clamps at zero; the caller sets the pace.
    /// </summary>
    public void UpdateRemainTime()
    {
        m_RemainSec--;
        if (m_RemainSec < 0) m_RemainSec = 0;
    }
}
