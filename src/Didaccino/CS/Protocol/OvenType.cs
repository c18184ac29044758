namespace Didaccino.CS.Protocol
{
	/// <summary>
	/// Stored as a byte, so values must stay within 0 to 255. 0 is unassigned.
	/// </summary>
	public enum OvenType : byte
	{
		Free            = 1,    // 프리룸
		League          = 2,    // 리그룸
		MutiOven        = 3,    // 멤버십
		Normal          = 4,    // 일반
		Rare            = 5,    // 레어
		SuperRare       = 6,    // 슈퍼레어
		Event           = 7,    // 이벤트
        Club            = 8,    //  클럽
        Gold            = 9,    // 골드
		// 이하 일회성 오븐타입
        Coupon = 125,      //  쿠폰
	}
}
