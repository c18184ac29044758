/*
 * Helpers for the AI: a record pairing a Player with one sort key, a goal-point record, and static
 * routines for timing, pull and twist tuning, ray and circle-sweep tests, obstacle checks and team
 * queries. Each obstacle check sweeps the caster's own collider radius from its position with
 * GetObstacleInRay and then reads each hit's layer and name. The team queries walk BaseMode's
 * teams, fill CookieDetail records and sort them with the shared comparers. The Find_ methods
 * combine those lists with isObstacle to choose a shooter and a target.
 */
using System; 
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Pairs a Player and its ObjectID with one sort key: float_v for distance or attack, int_v for
/// stamina, ast for skill type. float_v starts at 1000 and ast at SKIP until set. Each setter reads
/// ObjectID, so a null Player throws.
/// </summary>
public class CookieDetail
{
	public ushort	cookie_id;
	public Player	cookie_obj;

	public int		int_v;
	public float	goal_angle;
	public eAiSkillType	ast = eAiSkillType.SKIP;
	public float	float_v = 1000.0f;

	public CookieDetail()
	{ }
	public float float_value { get{ return float_v; } }
	public int int_value { get{ return int_v; } }

	public void SetCookieValue( Player cookie_obj, float value )
	{
		this.cookie_obj = cookie_obj;
		this.cookie_id = cookie_obj.ObjectID;
		this.float_v = value;
	}

	public void SetCookieAST( Player cookie_obj, eAiSkillType eAST )
	{
		this.cookie_obj = cookie_obj;
		this.cookie_id = cookie_obj.ObjectID;
		this.ast = eAST;
	}

	public void SetCookieValue( Player cookie_obj, int vaue )
	{
		this.cookie_obj = cookie_obj;
		this.cookie_id = cookie_obj.ObjectID;
		this.int_v = vaue;
	}

	public void SetCookieValue( Player cookie_obj, int vaue, float angle )
	{
		this.cookie_obj = cookie_obj;
		this.cookie_id = cookie_obj.ObjectID;
		this.int_v = vaue;
		this.goal_angle = angle;
	}
}

/// <summary>
/// Holds the name, layer and position of a goal point; the goal overload of isObstacle sweeps to
/// ObjectPosition and checks ball hits against ObjectName.
/// </summary>
public class GoalPostForAI
{
	public string	ObjectName;
	public int		ObjectLayer;
	public Vector3	ObjectPosition;

	public GoalPostForAI( string name, int layer, Vector3 pos )
	{
		ObjectName = name;
		ObjectLayer = layer;
		ObjectPosition = pos;
	}
}

//--------------------------------------------------------------------------------------------------
/// <summary>
/// AI에서 사용하는 각종 함수
/// Math 관련함수나 검색 관련 함수들
/// </summary>
//--------------------------------------------------------------------------------------------------
public class AiUtility
{
	/// <summary>
	/// The fraction is dropped, so for non-negative input the result equals floor(_ftime); for
	/// example, 125.7 gives 2*60 + 5 = 125.
	/// </summary>
	public static int FloatTimeToSec( float _ftime )
	{
		int nMinute = Mathf.FloorToInt( _ftime / 60 );

		int nSecond = Mathf.FloorToInt( _ftime % 60 );
		
		return nMinute * 60 + nSecond;
	}

	public static float GetPullSpeed()
	{
		// Integer Random.Range excludes its upper bound, so nSpeed is 1 to 6, each of the six
		// speeds is equally likely, and every value has its own case.
		int nSpeed = UnityEngine.Random.Range( 1, 7 );
		float fSpeed = 3.0f;

		switch( nSpeed )
		{
		case 1:
			fSpeed = 3.0f;
			break;
		case 2:
			fSpeed = 4.5f;
			break;
		case 3:
			fSpeed = 6.0f;
			break;
		case 4:
			fSpeed = 8.0f;
			break;
		case 5:
			fSpeed = 10.0f;
			break;
		case 6:
			fSpeed = 12.0f;
			break;
		}

		return fSpeed;
	}

	/// <summary>
	/// 직선 골을 넣을때 공과 유저쿠키의 거리에 대한 회전 속도 값
	/// </summary>
	/// <param name="fDist"></param>
	/// <returns>회전 속도</returns>
	public static float GetRotateSpeedForStraight( float fDist )
	{
		// Distance bands: over 4 up to 5 gives 2.5, over 5 up to 7 gives 2.0, and over 7 gives
		// 1.7. Distances of 4 or less fall to the final 2.5, so 6.0 gives 2.0 and 3.0 gives 2.5.
		if( fDist > 4.0f && fDist <= 5.0f )
		{
			return 2.5f;
		}
		else if( fDist > 5.0f && fDist <= 7.0f )
		{
			return 2.0f;
		}
		else if( fDist > 7.0f )
		{
			return 1.7f;
		}

		return 2.5f;
	}

	/// <summary>
	/// 회전 속도 값. 유저쿠키와 공사이의 거리
	/// </summary>
	/// <param name="fDist"></param>
	/// <returns>수문장 피하기 각도 차감용</returns>
	public static float GetRotateSpeed( float fDist )
	{
		// Larger distance gives a smaller value: 8 gives 3.0, 6 gives 4.0, 4.5 gives 5.0, and 4 or
		// less gives 7.0.
		if( fDist > 7.0f )
		{
			return 3.0f;
		}
		else if( fDist > 5.0f && fDist <= 7.0f )
		{
			return 4.0f;
		}
		else if( fDist > 4.0f && fDist <= 5.0f )
		{
			return 5.0f;
		}

		return 7.0f;
	}

	public static float GetRotateTime( float fDist )
	{
		// Uses the same bands as GetRotateSpeed: 0.3 above 7, 0.4 above 5, 0.45 above 4, otherwise
		// 0.5.
		if( fDist > 7.0f )
		{
			return 0.3f;
		}
		else if( fDist > 5.0f && fDist <= 7.0f )
		{
			return 0.4f;
		}
		else if( fDist > 4.0f && fDist <= 5.0f )
		{
			return 0.45f;
		}

		return 0.5f;
	}

	public static bool IntersectRay_Sphere( Vector3 center_pos, float radius, Vector3 origin_ray, Vector3 ray )
	{
		Vector3 intersection_pos = Vector3.zero;
		float nearest = -10.0f;
		// The test works relative to the sphere centre. b is the start offset projected on the
		// unit ray, and c is the squared offset length minus radius squared, so c > 0 means the
		// ray starts outside the sphere.
		Vector3 origin = origin_ray - center_pos;
		Vector3 norm_ray = Vector3.Normalize( ray );
		float b = Vector3.Dot( origin, norm_ray ); 
		float c = Vector3.Dot( origin, origin ) - ( radius * radius );
		// A ray that starts outside and points away from the centre (b > 0) can never hit.
		if( ( 0 < c ) && ( 0 < b ) )
		{
			return false; 
		}

		// A negative discriminant means the line passes the sphere. With the centre at the origin,
		// radius 1 and start (3,0,0), ray (-1,0,0) gives b -3, c 8 and discriminant 1, a hit; ray
		// (0,1,0) gives b 0 and discriminant -8, a miss.
		float discriminant = ( b * b ) - c;

		if( discriminant < 0 )
		{
			return false;
		}

		// nearest is the entry distance along the unit ray, clamped to 0 when the start lies
		// inside the sphere.
		nearest = -b - Mathf.Sqrt( discriminant );
		if( nearest < 0 )
		{
			nearest = 0;
		}
		intersection_pos = origin_ray + ( nearest * ray );
		return true;
	}

	public static RaycastHit2D[]	GetObstacleInRay( Vector3 origin_pos, float radius, Vector3 target_pos )
	{
		Vector3 dir = target_pos - origin_pos;
		float distance = dir.magnitude;
		dir.Normalize();

		// CircleCastAll sweeps only as far as the target position, so hits lying beyond the
		// target are not returned. Its results are ordered by distance, which is what the early break at the target
		// relies on.
		RaycastHit2D[] arry_hit = Physics2D.CircleCastAll( origin_pos, radius, dir, distance );
		// An empty sweep yields null rather than an empty array, and every caller here checks for
		// null before looping.
		if( arry_hit.Length == 0 )
		{
			return null;
		}

		return arry_hit;
	}

	public static bool	isObstacle( CookieBallBase origin_obj, CookieBallBase target_obj )
	{
		float caster_radius = origin_obj.collider2D.radius;

		RaycastHit2D[] arry_hit = GetObstacleInRay( origin_obj.Position, caster_radius, target_obj.Position );
		if( arry_hit == null )
		{
			return false;
		}

		for( int i = 0; i < arry_hit.Length; ++i )
		{
			// Pieces and player balls are identified by the parent object's name, free balls on
			// BallLayer by their own name, and each name is compared with the caster's and
			// target's names.
			int object_layer = arry_hit[i].collider.gameObject.layer;
			if( object_layer == LayerNumber.Player1Layer
				|| object_layer == LayerNumber.Player2Layer
				|| object_layer == LayerNumber.BallPlayer1Layer
				|| object_layer == LayerNumber.BallPlayer2Layer )
			{
				string object_name = arry_hit[i].collider.gameObject.transform.parent.name;

				if( object_name.Equals( origin_obj.name ) )
				{
					continue;
				}
				else if( object_name.Equals( target_obj.name ) )
				{
					break;
				}
				else
				{
					return true;	// 자기 자신이 아니라면 이게 장애물에 감지
				}
			}
			else if( object_layer == LayerNumber.BallLayer )
			{
				// A ball on BallLayer that is neither the caster nor the target does not count as
				// an obstacle, and the scan goes on; hits on any other layer are ignored.
				string object_name = arry_hit[i].collider.gameObject.name;

				if( object_name.Equals( origin_obj.name ) )
				{
					continue;
				}
				else if( object_name.Equals( target_obj.name ) )
				{
					break;
				}
			}
		}

		return false;	// 자기 자신, 목표밖에는 없다! 장애물 아님!!!!
	}

	public static bool	isObstacleMyTeam( CookieBallBase origin_obj, CookieBallBase target_obj )
	{
		float caster_radius = origin_obj.collider2D.radius;

		RaycastHit2D[] arry_hit = GetObstacleInRay( origin_obj.Position, caster_radius, target_obj.Position );
		if( arry_hit == null )
		{
			return false;	// 장애물이 없으면
		}

		for( int i = 0; i < arry_hit.Length; ++i )
		{
			int object_layer = arry_hit[i].collider.gameObject.layer;

			// Only Player2Layer hits count here. Hits named as the caster or the target are
			// skipped rather than ending the scan, and the first other Player2Layer hit makes the
			// path blocked.
			if( object_layer == LayerNumber.Player2Layer )
			{
				string object_name = arry_hit[i].collider.gameObject.transform.parent.name;

				if( object_name.Equals( origin_obj.name ) || object_name.Equals( target_obj.name ) )
				{
					continue;
				}

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// This overload has no target object to stop at, so any piece or ball hit anywhere along the
	/// sweep up to the target position counts as an obstacle.
	/// </summary>
	public static bool	isObstacle( CookieBallBase origin_obj, Vector3 target_pos )
	{
		float caster_radius = origin_obj.collider2D.radius;

		RaycastHit2D[] arry_hit = GetObstacleInRay( origin_obj.Position, caster_radius, target_pos );
		if( arry_hit == null )
		{
			return false;
		}

		for( int i = 0; i < arry_hit.Length; ++i )
		{
			int object_layer = arry_hit[i].collider.gameObject.layer;
			if( object_layer == LayerNumber.Player1Layer
				|| object_layer == LayerNumber.Player2Layer
				|| object_layer == LayerNumber.BallPlayer1Layer
				|| object_layer == LayerNumber.BallPlayer2Layer )
			{
				string object_name = arry_hit[i].collider.gameObject.transform.parent.name;

				if( object_name.Equals( origin_obj.name ) )
				{
					continue;
				}
				else
				{
					return true;
				}
			}
			else if( object_layer == LayerNumber.BallLayer )
			{
				string object_name = arry_hit[i].collider.gameObject.name;

				if( object_name.Equals( origin_obj.name ) )
				{
					continue;
				}
				else
				{					
					return true;
				}
			}
		}
		
		return false;
	}

		public static bool isObstacle( CookieBallBase origin_obj, GoalPostForAI target_obj )
		{
			float caster_radius = origin_obj.collider2D.radius;
	
			RaycastHit2D[] arry_hit = GetObstacleInRay( origin_obj.Position, caster_radius, target_obj.ObjectPosition );
			if( arry_hit == null )
			{
				return false;
			}
	
			for( int i = 0; i < arry_hit.Length; ++i )
			{
				int object_layer = arry_hit[i].collider.gameObject.layer;
				if( object_layer == LayerNumber.Player1Layer
					|| object_layer == LayerNumber.Player2Layer
					|| object_layer == LayerNumber.BallPlayer1Layer
					|| object_layer == LayerNumber.BallPlayer2Layer )
				{
					string object_name = arry_hit[i].collider.gameObject.transform.parent.name;
	
					if( object_name.Equals( origin_obj.name ) )
					{
						continue;
					}
					else
					{
						return true;
					}
				}
				else if( object_layer == LayerNumber.BallLayer )
				{
					// A ball on BallLayer other than the caster ends the scan in both branches, so
					// the method returns false from there. Only a piece or player-ball hit met
					// earlier makes it true.
					string object_name = arry_hit[i].collider.gameObject.name;
	
					if( object_name.Equals( origin_obj.name ) )
					{
						continue;
					}
					else if( object_name.Equals( target_obj.ObjectName ) )
					{
						break;
					}
					else
					{					
						break;
					}
				}
			}
	
			return false;
		}

	/// <summary>
	/// AI 쿠키에서 유저팀 중 체력이 가장 뎍고, 깨지지 않은 원 Player 를 찾는다.
	/// </summary>
	/// <param name="find_cookie_obj">찾았다면 유저팀의 원</param>
	/// <returns></returns>
	public static bool Find_UserCookie_ByStamina( Player ai_cookie_obj, out Player find_cookie_obj )
	{
		find_cookie_obj = null;

		ushort id = ai_cookie_obj.ObjectID;
		Vector3 pos = ai_cookie_obj.Position;

		Dictionary<ushort, Player> user_dic = BaseMode.GetTeam( false );

		// Candidates come lowest stamina first, so the first one with a clear path from the AI
		// piece is returned. With none reachable, find_cookie_obj stays null and the result is
		// false.
		List<CookieDetail> user_list = Get_Cookie_ByStamina( true );

		for( int i = 0; i < user_list.Count; ++i )
		{
			Player player_obj = user_list[i].cookie_obj;

			if( false == isObstacle( ai_cookie_obj, player_obj ) )
			{
				find_cookie_obj = player_obj;
				return true;
			}
		}

		return false;
	}

	public static bool Find_AiCookie_ByStamina( Player ai_cookie_obj, out Player find_cookie_obj )
	{
		find_cookie_obj = null;

		ushort id = ai_cookie_obj.ObjectID;
		Vector3 pos = ai_cookie_obj.Position;
		
		List<CookieDetail> user_list = Get_Cookie_ByStamina( false );

		// Walks the stamina list from its end, highest stamina first, and skips the caller's own
		// piece.
		for( int i = user_list.Count-1; i >= 0 ; --i )
		{
			Player player_obj = user_list[i].cookie_obj;

			if( ai_cookie_obj == player_obj)
				continue;
			
			if( false == isObstacle( ai_cookie_obj, player_obj ) )
			{
				find_cookie_obj = player_obj;
				return true;
			}
		}
		
		return false;
	}

	public static bool Find_UserCookie_ByRandom( out Player ai_cookie_obj, out Player find_cookie_obj, Player except_cookie_obj = null )
	{
		ai_cookie_obj = null;
		find_cookie_obj = null;

		Dictionary<ushort, Player> user_dic = BaseMode.GetTeam( true );
		Dictionary<ushort, Player> ai_dic = BaseMode.GetTeam( false );

		List<KeyValuePair<Player, Player>> Attackers = new List<KeyValuePair<Player, Player>>();

		// Collects every pair of a live, non-excluded piece from ai_dic (m_CookieInfo.id 10
		// skipped) and a live piece from user_dic with a clear path between them. One pair is then
		// picked uniformly; 3 pairs give n in 0 to 2.
		foreach( KeyValuePair<ushort, Player> item in ai_dic )
		{
			ai_cookie_obj = item.Value;

			if( ai_cookie_obj.isDead )
				continue;

			if( ai_cookie_obj == except_cookie_obj )
				continue;	// 이전 쿠키는 쏘지 못하게 하자! -- 훔치는 대상 때문에

			if( ai_cookie_obj.m_CookieInfo.id == 10 )
				continue;

			foreach( KeyValuePair<ushort, Player> item1 in user_dic )
			{
				Player user_cookie_obj = item1.Value;
				if( user_cookie_obj.isDead )
					continue;

				if( isObstacle( ai_cookie_obj, user_cookie_obj ) )
				{
					continue;
				}

				Attackers.Add( new KeyValuePair<Player, Player>( ai_cookie_obj, user_cookie_obj ) );
			}
		}

		// With no pair the result is false, but ai_cookie_obj may still hold the last piece
		// visited in the loop, so only the return value tells success.
		if( Attackers.Count > 0 )
		{
			int n = UnityEngine.Random.Range( 0, Attackers.Count );
			ai_cookie_obj = Attackers[n].Key;
			find_cookie_obj = Attackers[n].Value;
			return true;
		}

		return false;
	}

	public static ushort IntersectRay_Count( CookieBallBase origin_obj, Vector3 target_pos )
	{
		ushort wRetCount = 0;
		float caster_radius = origin_obj.collider2D.radius;
		RaycastHit2D[] arry_hit = GetObstacleInRay( origin_obj.Position, caster_radius, target_pos );
		if( arry_hit == null )
		{
			return wRetCount;
		}

		for( int i = 0; i < arry_hit.Length; ++i )
		{
			int object_layer = arry_hit[i].collider.gameObject.layer;
			// Counts every Player1Layer or BallPlayer1Layer hit other than the caster up to
			// target_pos. Unlike isObstacle it does not stop at the first hit, and other layers
			// are not counted.
			if( object_layer == LayerNumber.Player1Layer
				|| object_layer == LayerNumber.BallPlayer1Layer )
			{
				string object_name = arry_hit[i].collider.gameObject.transform.parent.name;

				if( object_name.Equals( origin_obj.name ) )
				{
					continue;
				}
				wRetCount++;
			}
		}
		return wRetCount;
	}

	/// <summary>
	/// 해당 포지션으로부터 가까운 쿠키를 찾는다.
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="is_my_cookie"></param>
	/// <returns>가까운 순서대로 정렬된 리스트</returns>
	public static List<CookieDetail> Get_Cookie_ByDistance( Vector3 pos, bool is_my_cookie )
	{
		List<CookieDetail> retList = new List<CookieDetail>();
		CookieDetail cookie_detail = null;
		Dictionary<ushort, Player> dic = BaseMode.GetTeam( is_my_cookie );
		foreach( var item in dic )
		{
			Player player = item.Value;
			// Dead or control-locked pieces are left out, so the list can be shorter than the team
			// or empty.
			if( player.isDead || player.m_isControlLock )
				continue;

			cookie_detail = new CookieDetail();
			float distance = Vector3.Distance( player.Position, pos );
			cookie_detail.SetCookieValue( player, distance );
			retList.Add( cookie_detail );
		}

		// float_v holds the distance and m_SortDistASC puts the nearest first. List.Sort is not
		// stable, so equal distances come in no set order.
		retList.Sort( m_SortDistASC );
		return retList;
	}

	/// <summary>
	/// Each comparer reads the key its query stored. Returning 1 when data1 is smaller puts the
	/// larger attack first, while the ASC comparers put the smaller value first.
	/// </summary>
	static System.Comparison<CookieDetail> m_SortAttackPowerDESC = delegate( CookieDetail data1, CookieDetail data2 )
	{
		if( data1.float_value < data2.float_value )
			return 1;
		else if( data1.float_value > data2.float_value )
			return -1;

		return 0;
	};
	static System.Comparison<CookieDetail> m_SortDistASC = delegate( CookieDetail data1, CookieDetail data2 )
	{
		if( data1.float_value > data2.float_value )
			return 1;
		else if( data1.float_value < data2.float_value )
			return -1;

		return 0;
	};
	/// <summary>
	/// Compares int_v, so records that only set float_v all compare equal here.
	/// </summary>
	static System.Comparison<CookieDetail> m_SortStaminaASC = delegate( CookieDetail data1, CookieDetail data2 )
	{
		if( data1.int_v > data2.int_v )
			return 1;
		else if( data1.int_v < data2.int_v )
			return -1;

		return 0;
	};
	/// <summary>
	/// Orders by the underlying value of eAiSkillType, lowest first.
	/// </summary>
	static System.Comparison<CookieDetail> m_SortSkillTypeASC = delegate( CookieDetail data1, CookieDetail data2 )
	{
		if( data1.ast > data2.ast )
		{
			return 1;
		}
		else if( data1.ast < data2.ast )
		{
			return -1;
		}
		return 0;
	};
	
	/// <summary>
	/// 쿠키중에서 공격력이 높은 순서대로 가져온다
	/// </summary>
	/// <param name="is_my_cookie"></param>
	public static List<CookieDetail> Get_Cookie_ByAttackPower( bool is_my_cookie )
	{
		List<CookieDetail> retList = new List<CookieDetail>();
		Dictionary<ushort, Player> dic = BaseMode.GetTeam( is_my_cookie );
		foreach( var item in dic )
		{
			Player player = item.Value;
			if( player.isDead || player.m_isControlLock )
				continue;

			// Pieces whose m_CookieInfo.id is 10 are left out, as in Find_UserCookie_ByRandom.
			if( player.m_CookieInfo.id == 10 )
				continue;
			CookieDetail cookie_detail = new CookieDetail();
			// Attack is cast to float so it lands in float_v, the field that m_SortAttackPowerDESC
			// reads.
			cookie_detail.SetCookieValue( player, (float)player.m_CookieInfo.attack );
			retList.Add( cookie_detail );
		}

		retList.Sort( m_SortAttackPowerDESC );
		return retList;
	}
	/// <summary>
	/// 스테미나가 뎍은 쿠키부터 들고온다.
	/// </summary>
	/// <param name="is_my_cookie"></param>
	/// <returns></returns>
	static List<CookieDetail> Get_Cookie_ByStamina( bool is_my_cookie = true )
	{		
		var list = new List<CookieDetail>();
		BaseMode.DoActionOfTeam( (player)=>
		{
			if( !player.isDead && !player.m_isControlLock )
			{
				CookieDetail cookie_detail = new CookieDetail();
				// Stamina reaches int_v, the field m_SortStaminaASC sorts on, only when the int
				// overload of SetCookieValue is chosen.
				cookie_detail.SetCookieValue(player, player.Stamina );
				list.Add(cookie_detail);
			}
		}, is_my_cookie );
		
		list.Sort(m_SortStaminaASC);
		return list;
	}

	public static List<CookieDetail> Get_Cookie_ActivateSkill( bool is_my_cookie = false )
	{
		var retList = new List<CookieDetail>();
		BaseMode.DoActionOfTeam( ( player ) =>
		{
			if( player.isActiveSkill && !player.isDead && !player.m_isControlLock )
			{
				// Decide_Skill_Action picks the action by piece id. A SKIP result drops the piece,
				// and the rest are sorted by skill type value ascending.
				eAiSkillType eAST = AiSkillProcess.Decide_Skill_Action( player.ObjectID );
				if( eAST != eAiSkillType.SKIP )
				{
					CookieDetail cookie_detail = new CookieDetail();
					cookie_detail.SetCookieAST( player, eAST );
					retList.Add( cookie_detail );
				}
			}
		}, is_my_cookie );

		retList.Sort( m_SortSkillTypeASC );
		return retList;
	}

	public static bool isActivateSkill( bool is_my_cookie = false )
	{
		int count = 0;
		// Uses the same filter as Get_Cookie_ActivateSkill without asking for an action, so it can
		// be true even when every action would be SKIP.
		BaseMode.DoActionOfTeam( ( player ) =>
		{
			if( player.isActiveSkill && !player.isDead && !player.m_isControlLock )
			{
				count++;
			}
		}, is_my_cookie );
		return count > 0 ? true : false;
	}
	/// <summary>
	/// 팀 전체 사망 쿠키 개수
	/// </summary>
	/// <param name="is_my_cookie"></param>
	/// <returns></returns>
	public static int Get_Cookie_DeadCount( bool is_my_cookie )
	{
		int nCnt = 0;
		// Counts dead pieces only; alive pieces under control lock are not included.
		BaseMode.DoActionOfTeam( ( player ) => { if( player.isDead ) { nCnt++; } }, is_my_cookie );
		return nCnt;
	}


	/// <summary>
	/// 인자로 넘어온 쿠키 리스트를 pos로 부터 각도로 내림차순 정렬한다.
	/// </summary>
	/// <param name="list"></param>
	/// <param name="pos"></param>
	public static void	SortAngleBetweenCookieAndBall( List<Player> list, Vector3 pos )
	{
		Vector3 ball_pos = BaseMode.m_Ball.Position;

		Vector3 pos_dir = pos - ball_pos;
		pos_dir.Normalize();

		// Sorts the given list in place by the angle at the ball between the direction to each
		// piece and the direction to pos, largest angle first. With pos right of the ball, a piece
		// left of it (180°) comes before one right of it (0°).
		list.Sort(
			delegate( Player data1, Player data2 )
			{
				Vector3 data1_dir = data1.Position - ball_pos;
				data1_dir.Normalize();

				Vector3 data2_dir = data2.Position - ball_pos;
				data1_dir.Normalize();

				float data1_to_pos = Vector3.Angle( data1_dir, pos_dir );
				float data2_to_pos = Vector3.Angle( data2_dir, pos_dir );

				if( data1_to_pos < data2_to_pos )
					return 1;
				else if( data1_to_pos > data2_to_pos )
					return -1;

				return 0;
			}
		);
	}

}
