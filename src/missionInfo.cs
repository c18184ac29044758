using SimpleJSON;


public class missionInfo {
    /// <summary>
    /// Has no null check, unlike the other info classes. Star, status and step always start at 0 or
    /// false and are set later by the caller.
    /// </summary>
    public missionInfo( JSONNode node ) {
        id			= node["id"].AsInt;
        title		= node["title"].Value;
        desc		= node["desc"].Value;
        goal_count	= node["goal_count"].AsInt;
        level_reward = node["level_reward"].AsInt;
        jewel_reward = node["jewel_reward"].AsInt;
        category	= node["category"].AsInt;
        next_step	= node["next_step"].AsInt;
        star		= 0;
        status		= 0;

        //nov.19.2014 version 1.9.6
        //스텝업
        //Y면 달성 옆에 새로운게 나오고 다음달성 숨김 왼쪽에서 오른쪽으로 이동
        //N면 클리어 표시 없고 다음달성만 나옴
        step = false;
    }
    public int id {
        get;
        protected set;
    }

    public string title {
        get;
        protected set;
    }

    public string desc {
        get;
        protected set;
    }

    public int goal_count {
        get;
        protected set;
    }

    public int level_reward {
        get;
        protected set;
    }

    public int jewel_reward {
        get;
        protected set;
    }

    public int category {
        get;
        protected set;
    }

    public int next_step {
        get;
        protected set;
    }

    /// <summary>
    /// Not set by the constructor, so it stays 0 until assigned.
    /// </summary>
    public int result {
        get;
        set;
    }
    public int star {
        get;
        set;
    }
    /// <summary>
    /// 0: 진행중 1: 완료했지만 보상 안받음 2: 보상받음
    /// 새로된 (보옥fx)시스템에선 0: 진행중 1: 완료됨(보상받음) (NOV.19.2015에서 step으로 변경됨)
    /// </summary>
    public int status {
        get;
        set;
    }
    /// <summary>
    /// version 1.9.6 달성시 해당레벨보상/ 다음미션 달성 표시 방식이 변경됨 N이면 기존 Y면 변경된 방식
    /// </summary>
    public bool step {
        get;
        set;
    }
}
