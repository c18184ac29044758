/*
 * Holds received support cookies and a shop item paired with a buy count.
 * SupportCookieInfo.SetInfo appends each JSON entry's id to listId and groups senders by history
 * index, skipping a nickname already listed under that index. Entries pile up across calls until
 * Reset clears them. UserCookieShop copies a shopinfo's properties and adds buy_count.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class SupportCookieSenderInfo {
	/// <summary>
	/// 보낸사람 닉
	/// </summary>
	public string nick_name;
	/// <summary>
	/// 보낸 쿠키 id
	/// </summary>
	public int cookie_id;
	/// <summary>
	/// 보낸 쿠키 보유수
	/// </summary>
	public int count;
	public SupportCookieSenderInfo( string name, int _cookie_id,int _count ) {
		nick_name = name;
		cookie_id = _cookie_id;
		count = _count;
	}
}
/// <summary>
/// 받은 쿠키
/// </summary>
public class SupportCookieInfo {
	/// <summary>
	/// (누적)쿠키번호
	/// </summary>
	public List<int> listId;
	/// <summary>
	/// (Dictionary)(히스토리번호, 보낸사람 정보 목록)
	/// </summary>
	public Dictionary<ulong,List<SupportCookieSenderInfo>> dic;
	public SupportCookieInfo() {
		listId = new List<int>();
		dic = new Dictionary<ulong,List<SupportCookieSenderInfo>>();
	}
	/// <summary>
	/// Example: two entries with history_idx 7 from the same sender add two ids to listId but only
	/// one sender record under key 7. That record keeps the first entry's cookie_id and count, and
	/// the later entry's values are dropped.
	/// </summary>
	public void SetInfo( JSONNode node ) {
		for( int i = 0 ; i < node.Count ; ++i ) {
			listId.Add( node[i]["id"].AsInt );
			int cookie_id = node[i]["cookie_id"].AsInt;
			int count = node[i]["count"].AsInt;
			ulong history_idx = node[i]["history_idx"].Asulong;
			string sender = node[i]["sender_nick_name"].Value;
			// The key is created on first sight, so the lookup just below always finds a list.
			if( !dic.ContainsKey( history_idx ) ) {
				dic.Add( history_idx , new List<SupportCookieSenderInfo>() );
			}
			if( dic[history_idx].FindIndex( a => a.nick_name == sender ) < 0 ) {
				dic[history_idx].Add( new SupportCookieSenderInfo( sender , cookie_id , count ) );
			}
		}
	}
	/// <summary>
	/// Needed before a reload, since SetInfo only ever appends.
	/// </summary>
	public void Reset() {
		listId.Clear();
		dic.Clear();
	}
	public class senderInfo {
		/// <summary>
		/// 보낸사람 닉
		/// </summary>
		public string nick_name;
		/// <summary>
		/// 보낸 쿠키 보유수
		/// </summary>
		public int count;
		public senderInfo( string name, int _count ) {
			nick_name = name;
			count = _count;
		}
	}
}









public class UserCookieShop : shopinfo {
	public UserCookieShop( shopinfo _info , int count = 0) {
		Init( _info ,count);
	}

	public int buy_count{
		get;
		protected set;
	}

	/// <summary>
	/// Copies the base shopinfo properties one by one from _info and sets buy_count, which SetCount
	/// can later change on its own.
	/// </summary>
	public void Init( shopinfo _info , int count = 0 ) {
		id					= _info.id;
		item_name			= _info.item_name;
		l_grade				= _info.l_grade;
		group_type			= _info.group_type;
		display_order		= _info.display_order;
		item_type			= _info.item_type;
		item_id				= _info.item_id;
		item_amount			= _info.item_amount;
		weight				= _info.weight;
		sell_type			= _info.sell_type;
		sell_price			= _info.sell_price;
		start_date			= _info.start_date;
		end_date			= _info.end_date;
		start_hour			= _info.start_hour;
		duration			= _info.duration;
		interval			= _info.interval;
		priority			= _info.priority;
		display_sprite		= _info.display_sprite;
		show_option			= _info.show_option;
		buy_count				= count;

	}

	public void SetCount( int count ) {
		buy_count = count;
	}
}
