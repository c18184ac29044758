/*
 * Drives the drag-aim indicator drawn over a Player: StartIndicator binds it to a cookie and shows
 * it, MoveIndicator supplies a target rotation and drag length, and Update eases toward them each
 * frame and calls SetLength to resize the arrow and power circle. SetLength turns the drag into a
 * log-scaled shot length, decides whether the shot is valid, and returns that length to the
 * Player. StopIndicator hides the circle and releases the cookie. ShowArrow and ShowCircle share
 * m_isActive, so length-driven arrow toggles only apply while the circle is shown. The remaining
 * helpers raycast along an aim direction to draw guide lines and place a circle where a cookie
 * would first touch another cookie or a wall.
 */
using System.Collections.Generic;

public class Arrow : BaseMonoBehaviour
{
	/// <summary>
	/// Names used as Spine animation names through ToString in RunCircleAnimation; none is only the
	/// starting value, so the first RunCircleAnimation call always applies an animation.
	/// </summary>
	private enum CircleAnimation : int
	{
		none = 0,
		idle = 1,
		active = 2,
	}
    /// <summary>
    /// One entry of the nearest-first cache that SortingOfDistance builds for DrawAdjustCircle.
    /// </summary>
    public struct PlayerDistance
    {
        public Player player;
        public float distance;
    }

	[UnityEngine.SerializeField]
	public tk2dSlicedSprite m_Head;
	[UnityEngine.SerializeField]
	public tk2dSlicedSprite m_Tail;
	[UnityEngine.SerializeField]
	public SkeletonAnimation m_MaxPow;
	[UnityEngine.SerializeField]
	private UnityEngine.LineRenderer m_SightLine;
	[UnityEngine.SerializeField]
	private UnityEngine.LineRenderer m_BallLine;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_Circle;
	[UnityEngine.SerializeField]
	public UnityEngine.GameObject m_Arrow;

	/// <summary>
	/// Only x is rewritten, per draw, for the sight line's texture tiling; m_ArrowLineTextureScale1
	/// plays the same role for the ball line.
	/// </summary>
	UnityEngine.Vector3 m_ArrowLineTextureScale = new UnityEngine.Vector3(1f, 1f, 1f); 
	UnityEngine.Vector3 m_ArrowLineTextureScale1 = new UnityEngine.Vector3(1f, 1f, 1f);
	private CircleAnimation m_AnimationName;
	float m_MaxDistance;

	[UnityEngine.HideInInspector]
	public float m_BaseLength;

	public bool isActive { get { return m_isActive; } }

	/// <summary>
	/// Cached opponents sorted by distance from m_OriginPlayer; rebuilt only when empty or when a
	/// different player is passed to SortingOfDistance.
	/// </summary>
	List<PlayerDistance> m_PlayerList;
	Player m_OriginPlayer;
	/// <summary>
	/// Set by ShowCircle and by non-length ShowArrow calls; while false, length-driven ShowArrow
	/// calls are ignored.
	/// </summary>
	bool m_isActive;
	bool m_isSkillActive;

	public bool m_isShowing;
	/// <summary>
	/// Lets the first MoveIndicator after StartIndicator snap the current rotation straight to its
	/// target instead of sweeping from 0.
	/// </summary>
	public bool m_isFirstUpdate;
	public float m_PreRot;
	public float m_PostRot;
	public float m_PreLen;
	public float m_PostLen;

	public Player m_CookieObj;
	float m_CurLen;
	float m_CurRot;
	/// <summary>
	/// Interpolation factor for Update's lerps, not a frame time; MoveIndicator resets it to 0.
	/// </summary>
	float m_deltaTime;
	/// <summary>
	/// Tracks whether BaseMode.ShowPlayerCircle was already called during the current stretch of
	/// valid shot lengths, so it fires once per stretch.
	/// </summary>
	bool m_isShowCircle;

	/// <summary>
	/// Must run before Update uses m_CookieObj, since Update dereferences it whenever m_isShowing
	/// is true.
	/// </summary>
	public void StartIndicator(byte type, Player cookie_obj)
	{
		m_CookieObj = cookie_obj;
		Position = m_CookieObj.Position;

		m_PostRot = 0;		
		m_PostLen = 0;
		m_CurRot = 0;
		m_CurLen = 0;
		
		m_isShowing = true;
		m_isFirstUpdate = false;

		ShowCircle(true);
		ShowArrow(true);

		// With a length of 0, log2(1) × 2 gives 0, so the arrow starts at its shortest.
		SetLength(cookie_obj, 0);

		// Types above 3 pick the skill arrow sprite, e.g. type 4 is active and type 3 is not.
		SetSkillActive(type > 3);
	}
	public void MoveIndicator(float post_rot, float post_len)
	{
		if(!m_isFirstUpdate)
		{
			m_isFirstUpdate = true;
			m_CurRot = post_rot;
		}

		m_PostRot = post_rot;		
		m_PostLen = post_len;
		m_PreRot = m_CurRot;
		m_PreLen = m_CurLen;
        
		// Takes the short way round: from 350 to 10 the gap is 340, so PostRot becomes 370 and the
		// lerp runs 350→370 instead of sweeping back through 180.
		if (UnityEngine.Mathf.Abs(m_PreRot - m_PostRot) > 180f)
        {
            if (m_PreRot < m_PostRot)
                m_PreRot += 360f;
            else
                m_PostRot += 360f;
        }

		// Restarts the ease from the current rotation and length toward the new targets.
		m_deltaTime = 0f;
	}
	public void StopIndicator(bool can_shoot)
	{
		ShowCircle(false);	

		m_CurRot = 0;
		m_CurLen = 0;
		m_isShowing = false;

		// ChangeConditionIdle runs only when a cookie is bound and the caller reports the shot can
		// go ahead.
		if(m_CookieObj != null && can_shoot)
		{
			m_CookieObj.ChangeConditionIdle();
		}		
		m_CookieObj = null;
		m_isShowing = false;
	}

	void Update()
	{
		if(m_isShowing)
		{
			// Mathf.Lerp clamps its factor to 0..1, so once m_deltaTime passes 1 the values stay
			// on the targets.
			m_CurRot = UnityEngine.Mathf.Lerp(m_PreRot, m_PostRot, m_deltaTime);
			m_CurLen = UnityEngine.Mathf.Lerp(m_PreLen, m_PostLen, m_deltaTime);
			m_Arrow.transform.localEulerAngles = UnityEngine.Vector3.forward * (m_CurRot + 180f);
			// The returned log-scaled length, not the raw drag, is what the cookie receives.
			float passLen = SetLength(m_CookieObj, m_CurLen);
			m_CookieObj.IndicatorAni(passLen);
			// At 3.5 per unscaled second the ease completes in about 0.29 s, and it keeps running
			// while time scale is 0.
			m_deltaTime += UnityEngine.Time.unscaledDeltaTime * 3.5f;
		}	
	}

	void Awake()
	{
		// Lines start empty; m_PlayerList must exist before OnTurnStartEvent clears it.
		m_SightLine.positionCount = 0;
		m_BallLine.positionCount = 0;

		m_PlayerList = new List<PlayerDistance>();
	}
	
	public void OnTurnStartEvent()
	{
		// Clearing the cache and m_OriginPlayer forces SortingOfDistance to recompute distances on
		// the next turn.
		ShowCircle(false);

		m_PlayerList.Clear();
		m_OriginPlayer = null;
	}

	/// <summary>
	/// Same as SetLength, except validity compares the length with the collider radius times body
	/// scale instead of asking isShootCancel, and the power circle scale also includes the distance
	/// rate.
	/// </summary>
	public float SetLength_ForAi(Player p, float current_distance)
	{
		// Log scale: a drag of 6 gives log2(1 + 3) × 2 = 4, a drag of 2 gives 2.
		float tmp_len = m_BaseLength = UnityEngine.Mathf.Log((1f + current_distance / 2.0f), 2.0f) * 2f;
		bool canShoot = tmp_len >= (p.collider2D.radius * p.GetBodyScale().x);

		ShowArrow(canShoot, true);
		
		// On the first valid frame it returns early, so the sprites and circle are not resized
		// until the next call.
		if (!m_isShowCircle && canShoot)
		{
			m_isShowCircle = true;
			BaseMode.ShowPlayerCircle();

			return tmp_len;
		}
		else if (m_isShowCircle && !canShoot)
		{
			m_isShowCircle = false;
		}
		
		float rate = current_distance / StaticData.MaxArrow100Len;
		if (rate >= 1)
			rate = 1;
		
		float arrowLen = StaticData.MaxArrow100Len * rate * 100f;
		float CircleScale = StaticData.MaxArrowCircleScale * rate;

		// power × Power_coe / 3, clamped to 0.7..1; power 2 with coefficient 1 gives 0.667, raised
		// to 0.7.
		float kickoffForce = p.m_CookieInfo.power * p.Power_coe * 10f / 30f;
		if (kickoffForce < 0.7f)
			kickoffForce = 0.7f;
		if (kickoffForce >= 1f)
			kickoffForce = 1f;
		SetDimensions(m_Head, arrowLen * kickoffForce);
		SetDimensions(m_Tail, arrowLen * kickoffForce);
		// SetPow multiplies by MaxArrowCircleScale again, so the scale here is that constant
		// squared times rate times kickoffForce.
		SetPow(CircleScale * kickoffForce);

		RunCircleAnimation(StaticData.MaxArrow100Len <= current_distance);
		return tmp_len;
	}

	public float SetLength(Player p, float current_distance)
	{
		float tmp_len = m_BaseLength = UnityEngine.Mathf.Log((1f + current_distance / 2.0f), 2.0f) * 2f;
		// Validity is decided by the Player; the arrow hides when the shot would be cancelled.
		bool canShoot = p.isShootCancel(tmp_len) == false;

		ShowArrow(canShoot, true);
		
		if (!m_isShowCircle && canShoot)
		{
			m_isShowCircle = true;
			BaseMode.ShowPlayerCircle();
			return tmp_len;
		}
		else if (m_isShowCircle && !canShoot)
		{
			m_isShowCircle = false;
		}
		
		// The rate caps at 1, so arrowLen equals the drag × 100 up to the maximum: with
		// MaxArrow100Len 5, a drag of 2 gives 200 and a drag of 8 gives 500.
		float rate = current_distance / StaticData.MaxArrow100Len;
		if (rate >= 1)
			rate = 1;
		
		float arrowLen = StaticData.MaxArrow100Len * rate * 100f;

		float kickoffForce = p.m_CookieInfo.power * p.Power_coe * 10f / 30f;
		if (kickoffForce < 0.7f)
			kickoffForce = 0.7f;
		if (kickoffForce >= 1f)
			kickoffForce = 1f;
		SetDimensions(m_Head, arrowLen * kickoffForce);
		SetDimensions(m_Tail, arrowLen * kickoffForce);
		// Unlike the AI path, the circle scale here ignores distance and only follows
		// kickoffForce.
		SetPow(kickoffForce);

		// The circle switches to its active animation once the drag reaches MaxArrow100Len.
		RunCircleAnimation(StaticData.MaxArrow100Len <= current_distance);
		return tmp_len;
	}

	/// <summary>
	/// Length-driven calls (isLenEvent true) only hide or reveal the arrow while the indicator is
	/// active and never change m_isActive; other calls also record the new state.
	/// </summary>
	public void ShowArrow(bool isShow, bool isLenEvent = false)
	{
		if (isLenEvent && !m_isActive)
			return;

		if (m_Arrow.activeInHierarchy != isShow)
		{
			m_Arrow.SetActive(isShow);
		}

		if (!isLenEvent)
			m_isActive = isShow;
	}

	/// <summary>
	/// Passes the flag to the inherited SetActive and mirrors it into m_isActive; showing also
	/// empties both guide lines and restarts the looping idle animation.
	/// </summary>
	public void ShowCircle(bool isShow)
	{
		SetActive(isShow);
		m_isActive = isShow;

		if (isShow)
		{
			m_SightLine.positionCount = 0;
			m_BallLine.positionCount = 0;
			m_MaxPow.state.SetAnimation(0, "idle", true);
		}
	}

	/// <summary>
	/// Only the height changes, so the sliced sprite keeps its width while the arrow stretches.
	/// </summary>
	void SetDimensions(tk2dSlicedSprite sprite, float len)
	{
		var tmepDimensions = sprite.dimensions;
		tmepDimensions.y = len;
		sprite.dimensions = tmepDimensions;
	}

	public void SetPow(float rate)
	{
		m_MaxPow.transform.localScale = 
			UnityEngine.Vector3.one * StaticData.MaxArrowCircleScale * rate;
	}

	public void SetSkillActive(bool isSkillActive)
	{
		// Skips reassigning the sprite when the state is unchanged; the field starts false.
		if (m_isSkillActive == isSkillActive)
			return;

		m_isSkillActive = isSkillActive;
		m_Head.SetSprite(
			m_isSkillActive ? SpriteName.skill_active_arrow : SpriteName.skill_deactive_arrow);
	}

	private void RunCircleAnimation(bool isMax)
	{
		CircleAnimation cname =
			isMax ? CircleAnimation.active : CircleAnimation.idle;

		// Reapplies the animation only on a change between idle and active.
		if (cname == m_AnimationName)
			return;

		m_AnimationName = isMax ? CircleAnimation.active : CircleAnimation.idle;
		m_MaxPow.AnimationName = null;
		m_MaxPow.AnimationName = m_AnimationName.ToString();
		m_MaxPow.loop = true;
	}

	/// <summary>
	/// Casts from a point just behind the cookie's edge (radius + 0.3 against dir) along -dir and
	/// draws the sight line to the first collider hit; the ball line is hidden first and nothing is
	/// drawn on a miss.
	/// </summary>
	public void DrawSightLine(Player player, UnityEngine.Vector3 dir, float radius)
    {
		// 쿠키의 위치
		UnityEngine.Vector3 origin  = player.Position;
		UnityEngine.Vector3 target = origin + ((-1f * dir) * (radius + 0.3f));

		// 공로 넘긴다.
		m_BallLine.gameObject.SetActive(false);

		//ray
		var ray = new UnityEngine.Ray2D(target, -1f*dir);
		UnityEngine.RaycastHit2D hit = UnityEngine.Physics2D.Raycast(ray.origin, ray.direction, UnityEngine.Mathf.Infinity);
		
		if(hit.collider == null)
        {
            return;
        }

		//  HIT!!
		var offset_Length = UnityEngine.Vector3.Distance(target, hit.point) * 5f;

		if (offset_Length >= 80f)
		{
			m_SightLine.positionCount = 3;

			UnityEngine.Vector2 offset = (UnityEngine.Vector2)(target + dir * 0.5f);
			m_SightLine.SetPosition(0, target);
			m_SightLine.SetPosition(1, offset);
			m_SightLine.SetPosition(2, hit.point);
			// The int cast applies before the ×5: a scaled length of 86.5 becomes 86, giving a
			// tiling of 430.
			m_ArrowLineTextureScale.x = (int)offset_Length * 5f;
			m_SightLine.materials[0].mainTextureScale = m_ArrowLineTextureScale;
		}
		else
		{
			m_SightLine.positionCount = 2;

			m_SightLine.SetPosition(0, target);
			m_SightLine.SetPosition(1, hit.point);
			m_ArrowLineTextureScale.x = (int)UnityEngine.Vector3.Distance(target, hit.point) * 5f;
			m_SightLine.materials[0].mainTextureScale = m_ArrowLineTextureScale;
		}
	}
    /// <summary>
    /// Runs only while the sight line is visible and only for wall-layer hits or the collider with
    /// that exact name: it draws the sight line to where the cookie's edge would touch the wall,
    /// then casts the reflected direction and draws the ball line to the next hit.
    /// </summary>
    private void DrawReflectByWall(Player player, UnityEngine.Vector3 dir, UnityEngine.Ray2D ray, UnityEngine.RaycastHit2D hit, float radius)
    {
		if (!m_SightLine.gameObject.activeInHierarchy)
			return;

		// 쿠키의 위치
        UnityEngine.Vector3 origin = player.Position;

		//  충돌 Wall Check
        if (hit.collider.gameObject.layer == LayerNumber.WallLayer
            || hit.collider.name == "img_stage_goal_back")
        {
            //  1. 각도 구하기
            float angle = UnityEngine.Vector2.Dot(dir, hit.normal);
            // The angle between dir and the wall normal, offset by 1.5707964; dividing radius by
            // its sine gives how far back from the hit point along dir the cookie centre stops.
            angle = UnityEngine.Mathf.Acos(angle) - 1.5707964f;
            
            float dis = radius / UnityEngine.Mathf.Sin(angle);
            UnityEngine.Vector2 target = (UnityEngine.Vector2)(((-1) * dir) * dis); 
            target += hit.point;

            m_SightLine.positionCount = 2;
            m_SightLine.SetPosition(0, origin);
            m_SightLine.SetPosition(1, target);
            m_ArrowLineTextureScale.x = (int)UnityEngine.Vector3.Distance(origin, target) * 5f;
            m_SightLine.materials[0].mainTextureScale = new UnityEngine.Vector2(
				m_ArrowLineTextureScale.x, 1f);

            //  2. 반사각 구하기
            UnityEngine.Vector2 reflectDir = UnityEngine.Vector2.Reflect(ray.direction, hit.normal);
			// ray and hit are struct copies, so reusing them here leaves the caller's values
			// unchanged.
			ray.origin = target;
			ray.direction = reflectDir;
			hit = UnityEngine.Physics2D.Raycast(ray.origin, ray.direction);

			if(hit.collider != null)
	        {
				// 충돌 시 공이 나오게끔
				m_BallLine.gameObject.SetActive(true);

				//  CalcDistance
				var len = UnityEngine.Vector3.Distance(target, hit.point) * 5f;
				// Same 80 threshold as DrawSightLine, with the third point 0.5 units along the
				// reflected direction.
				if (len >= 80f)
				{
					m_BallLine.positionCount = 3;

					var offset = (UnityEngine.Vector2)target + ray.direction * 0.5f;
					m_BallLine.SetPosition(0, target);
		            m_BallLine.SetPosition(1, offset);
		            m_BallLine.SetPosition(2, hit.point);
		            m_ArrowLineTextureScale1.x = (int)len * 5f;
		            m_BallLine.materials[0].mainTextureScale = m_ArrowLineTextureScale1;
				}
				else
				{
		            m_BallLine.positionCount = 2;

		            m_BallLine.SetPosition(0, target);
		            m_BallLine.SetPosition(1, hit.point);
		            m_ArrowLineTextureScale1.x = (int)len;
		            m_BallLine.materials[0].mainTextureScale = m_ArrowLineTextureScale1;
				}
			}
        }
    }
    /// <summary>
    /// Like DrawReflectByWall, but it places and scales m_Circle at the contact point and uses the
    /// sight line's third point for the reflected segment instead of the ball line.
    /// </summary>
    private void DrawReflectWall(Player player, UnityEngine.Vector3 dir, UnityEngine.Ray2D ray, UnityEngine.RaycastHit2D hit, float radius)
    {
        // 쿠키의 위치
		UnityEngine.Vector3 origin  = player.Position;

		//  출동 Wall Check
		if (hit.collider.gameObject.layer == LayerNumber.WallLayer)
		{
			//  1. 각도 구하기
	        float angle = UnityEngine.Vector2.Dot(dir, hit.normal);
	        angle = UnityEngine.Mathf.Acos(angle) - 1.5707964f;
	        float dis = radius / UnityEngine.Mathf.Sin(angle);

	        //  2. 각도에 따라 원의크기
	        // 1.3은 이미지 크기에따라 반경 맞추기 위한 공식 
	        float sch = 1.3f * (radius / player.collider2D.radius); 
	        UnityEngine.Vector2 target = (UnityEngine.Vector2)((((-1) * dir)) * dis);
	        target += hit.point ;
			m_Circle.transform.position =  target;
			m_Circle.transform.localScale =  UnityEngine.Vector3.one * sch;

	        m_SightLine.positionCount = 3;
	        m_SightLine.SetPosition(0, origin);
			m_SightLine.SetPosition(1, target);
			m_ArrowLineTextureScale.x = (int)UnityEngine.Vector3.Distance(origin, target) * 5f;
	        m_SightLine.materials[0].mainTextureScale = m_ArrowLineTextureScale;
	        
	        UnityEngine.Vector2 reflectDir = UnityEngine.Vector2.Reflect(ray.direction, hit.normal);
			ray.origin = target;
			ray.direction = reflectDir;
			hit = UnityEngine.Physics2D.Raycast(ray.origin, ray.direction);
            
			if(hit.collider != null)
	        {
	            // The third point is set only when the reflected cast hits something.
	            m_SightLine.SetPosition(2, hit.point);
				m_ArrowLineTextureScale.x = (int)UnityEngine.Vector3.Distance(target, hit.point) * 5f;
	            m_SightLine.materials[0].mainTextureScale = m_ArrowLineTextureScale;
	        }
		}
    }

    /// <summary>
    /// Returns the point on the line from origin to target split in proportion radius1 : radius2;
    /// with distance 10 and equal radii it is 5 units from origin.
    /// </summary>
    private UnityEngine.Vector3 GetPointBetweenCircle(float distance, 
        UnityEngine.Vector3 origin, float radius1, UnityEngine.Vector3 target, float radius2)
    {
        UnityEngine.Vector3 newDir = (target - origin).normalized;
        distance *= radius1 / (radius1 + radius2);
        return origin + newDir * distance;
    }

    /// <summary>
    /// Rotates the direction from target to P about z by acos(radius2 / length) degrees and returns
    /// the point radius1 + radius2 from target; with length 2 and radius2 1 the rotation is 60°.
    /// </summary>
    private UnityEngine.Vector3 GetPointOuterCircle(UnityEngine.Vector3 P,
        float radius1, UnityEngine.Vector3 target, float radius2, bool right = true)
    {
        float length = UnityEngine.Vector3.Distance(target, P);
        float angle = UnityEngine.Mathf.Acos(radius2 / length) * UnityEngine.Mathf.Rad2Deg;

        UnityEngine.Vector3 newDir = (P - target).normalized;
        UnityEngine.Quaternion rot = UnityEngine.Quaternion.Euler(
            0, 0, right ? angle : (-1f * angle));
        newDir = rot * newDir;
        return target + newDir * (radius1 + radius2);
    }

    /// <summary>
    /// Ray–circle test: s is how far along dir the target projects, h is its perpendicular
    /// distance, and contact happens when h does not exceed radius1 + radius2.
    /// </summary>
    private UnityEngine.Vector3 GetPointAdjustCircle(float distance, 
        UnityEngine.Vector3 dir, UnityEngine.Vector3 origin, float radius1, 
        UnityEngine.Vector3 target, float radius2, out bool is_collision)
    {
        UnityEngine.Vector3 newDir = (target - origin).normalized;
        float angle = UnityEngine.Vector2.Angle(newDir, dir.normalized);
        // A target at 90° or more is beside or behind the aim, so no contact is reported.
        if (90f <= angle)
        {
            is_collision = false;
            return origin + dir * 1f;
        }
        angle *= UnityEngine.Mathf.Deg2Rad;
		
        float h = distance * UnityEngine.Mathf.Sin(angle);
        float s = distance * UnityEngine.Mathf.Cos(angle);
		
        float r = radius1 + radius2;
        // Example: distance 5 straight ahead gives h 0 and s 5; with radii summing to 2, v is 2
        // and the contact centre is 3 along dir, assuming dir is unit length.
        float v = UnityEngine.Mathf.Sqrt((r * r) - (h * h));
		// When h exceeds r the root of a negative number is NaN, which marks a miss.
		if (!double.IsNaN(v))
        {
            is_collision = true;
            return origin + dir * (s - v);
        }
        is_collision = false;
        return origin + dir * (s);
    }

	/// <summary>
	/// Collects every living cookie except the given one from BaseMode.m_PlayerCookieDic with its
	/// distance from that player, nearest first.
	/// </summary>
	private void SortingOfDistance(Player player)
    {
        //  정렬은 플레이어의 위치를 기준으로
        UnityEngine.Vector3 origin = player.Position;

        // Distances are fixed when the cache is built; they refresh only after OnTurnStartEvent
        // clears the list or a different player is passed.
        if (m_PlayerList.Count == 0 || m_OriginPlayer != player)
        {
            m_PlayerList.Clear();

            m_OriginPlayer = player;
            //  리스트의 모든 플레이어 정보 & 거리 계산
            foreach (var obj in BaseMode.m_PlayerCookieDic)
            {
                foreach (var item in obj.Value)
                {
                    Player curPlayer = item.Value;

                    //  충돌 계산은 자기 쿠키 제외, 
                    if (player == curPlayer || curPlayer.isDead)
                        continue;

                    PlayerDistance pinfo = new PlayerDistance();
                    pinfo.player = curPlayer;
                    var newPos = curPlayer.Position;
                    pinfo.distance = UnityEngine.Vector3.Distance(origin, newPos);
                    m_PlayerList.Add(pinfo);
                }
            }

            //  거리에 따라 짧은 순으로 정렬
            m_PlayerList.Sort((PlayerDistance a, PlayerDistance b) =>
            {
                if (a.distance < b.distance)
                    return -1;
                if (a.distance > b.distance)
                    return 1;
                return 0;
            });
        }
    }
    /// <summary>
    /// Walks the cached opponents nearest first and draws the circle and sight line at the first
    /// contact found, returning whether any contact exists.
    /// </summary>
    private bool DrawAdjustCircle(Player player, UnityEngine.Vector3 dir, float radius)
    {
        bool is_collision = false;

        //  쿠키의 위치
        UnityEngine.Vector3 origin = player.Position;

        //  짧은 거리 리스트부터
        for (int i = 0; i < m_PlayerList.Count; ++i)
        {
            float degree = 1.3f * (radius / player.collider2D.radius);
            Player nextPlayer = m_PlayerList[i].player;
            float distance = m_PlayerList[i].distance;
            var newPos = nextPlayer.Position;
            // The given player's collider radius is used as radius2 for every target, and the loop
            // stops at the first contact, which is the nearest candidate by centre distance.
            UnityEngine.Vector3 target = GetPointAdjustCircle(distance, dir, origin, radius, newPos, 
				player.collider2D.radius, out is_collision);

            if (is_collision)
            {
                //  그리기
                m_Circle.transform.position = target;
                m_Circle.transform.localScale =  UnityEngine.Vector3.one * degree;
                if (m_Circle.activeInHierarchy == false)
                    m_Circle.SetActive(true);

                m_SightLine.positionCount = 2;
                m_SightLine.SetPosition(0, origin);
                m_SightLine.SetPosition(1, target);
                break;
            }
        }
        //  충돌 못 했다면 원 지우기
        if (is_collision == false && m_Circle.activeInHierarchy)
            m_Circle.SetActive(false);

        return is_collision;
    }
}
