using UnityEngine;

namespace Didaccino
{
    /// <summary>
    /// Result codes as the server returns them. The numbers are shared with the server, so
    /// renumbering or reusing one changes how replies are read. No member has value 0, so an unset
    /// or default field matches none of them.
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// Success is 1, not 0. The sign alone does not mean success: STATUS_BLOCKED_USER (2) and
        /// SYSTEM_ERROR (9999) are positive too.
        /// </summary>
        STATUS_OK = 1,                                          //정상적으로 처리됨

        STATUS_BLOCKED_USER = 2,                                //차단 된 사용자

        /// <summary>
        /// Server failures run without gaps from -1 down to -76. A new server code takes the next
        /// free number, -77, which keeps the -9000 block clear.
        /// </summary>
        STATUS_CHECK_SERVER = -1,                           //서버 체크 실패
        STATUS_VERSION_ERROR = -2,                          //버전 실패
        STATUS_PARAMS_ERROR = -3,                           //파라메터 부족
        STATUS_INVALID_PUB_ID = -4,                         //잘못된 타입의 퍼블리셔 아이디를 사용 하였습니다.
        STATUS_INVALID_ACESS_TOKEN = -5,                    //잘못된 엑세스 토큰을 사용 하였습니다.
        STATUS_INVALID_SHARD_ID = -6,                       //잘못된 샤드 아이디를 사용 하였습니다.
        STATUS_REFUSE_API = -7,                             //해당 API에 대한 요청을 거절 하였습니다.
        STATUS_CREATE_ACCOUNT_ERROR = -8,                   //계정 생성 실패
        STATUS_CREATE_USER_ERROR = -9,                      //사용자 생성 실패
        STATUS_GET_USER_ERROR = -10,                        //계정정보 획득 실패
        STATUS_DATA_IS_NULL = -11,                          //조건에 해당하는 자료가 존재 하지 않습니다.
        STATUS_DB_ERROR = -12,                              //DB Error
        STATUS_REDIS_EXCEPTION_ERROR = -13,                 //REDIS Exception Error
        STATUS_REDIS_CONNECT_ERROR = -14,                   //REDIS 연결 실패
        STATUS_REDIS_SET_ERROR = -15,                       //REDIS Set Error
        STATUS_REDIS_GET_ERROR = -16,                       //REDIS Get Error
        STATUS_ALREADY_NICK_NAME = -17,                     //사용 중 인 닉네임

        STATUS_OVERLAP_COOKIE_ID_ERROR = -18,               //중복 된 쿠키 ID
        STATUS_INT_COOKIE_ID_ERROR = -19,                   //잘못된 쿠키 ID
        STATUS_COOKIE_COUNT_ERROR = -20,                    //보유하지 않은 쿠키

        STATUS_FORMATION_LEVEL_ERROR = -21,                 //포메이션 레벨 에러
        STATUS_FORMATION_NUM_ERROR = -22,                   //포메이션 개수 초과

        STATUS_PARAMS_VALUE_ERROR = -23,                    //인자 값 에러

        STATUS_OPEN_OVEN_ERROR = -24,                       //오븐 오픈 에러
        STATUS_COOKIE_ID_ERROR = -25,                       //잘못된 쿠키 ID

        STATUS_UPGRADE_COOKIE_MAX_LEVEL_ERROR = -26,        //쿠키 최대 레벨
        STATUS_UPGRADE_COOKIE_COUNT_ERROR = -27,            //보유 하지 않은 개수

        STATUS_GOLD_ERROR = -28,                            //돈이 넘침

        STATUS_MATCHING_REQUEST_ERROR = -29,                //매칭 요청 실패
        STATUS_MAX_COOKIE_COUNT_ERROR = -30,                //제공 하는 쿠키가 부족

        STATUS_MATCHING_CANCEL_ERROR = -31,                 //유저 매칭 상태가 아님

        STATUS_USER_MASK_ERROR = -32,                       //사용자 buffer mask 에러
        STATUS_MATCHING_WAIT = -33,                         //Shard Move 요청

        STATUS_REFRESH_COUNT_OVER = -34,                    //상점 갱신 회수 오버

        STATUS_ADS_NOT_CHARGE = -35,                        //광고 보상 받을 수 없음

        STATUS_REQUEST_MAX = -36,                           //요청 최대치 초과
        STATUS_RECEIVE_MAX = -37,                           //수신 최대치 초과

        STATUS_NOT_FIND_FRIEND = -38,                       //친구 찾을 수 없음
        STATUS_ALREADY_FRIEND = -39,                        //이미 친추
        STATUS_ALREADY_RECEIVE_FRIEND = -40,                //이미 받은 요청
        STATUS_ALREADY_REQUEST_FRIEND = -41,                //이미 요청 상태

        STATUS_INVALID_PACKAGE_NAME = -42,                  //잘못된 패키지 명

        STATUS_INVALID_RECEIPT = -43,                       //잘못된 구매 영수증 IOS

        STATUS_INVALID_PRODUCT_ID = -44,                    //잘못된 buy ID

        STATUS_MATCHING_TIMEOUT = -45,                          //매칭 시간 초과 로 인한 실패

        STATUS_BUY_NOT_ITEM = -46,                          //제공 하지 않는 구매 아이템 

        STATUS_ALREADY_COMPLETED_TUTORIAL = -47,            //이미 튜토리얼을 완료 하였습니다

        STATUS_STRING_VALUE_IS_NULL = -48,                  //문자 열이 Null 입니다.

        STATUS_JEWEL_ERROR = -49,                           //보석이 넘침

        STATUS_INVALID_MISSION_ID = -50,                    //잘못된 미션 ID

        STATUS_STRING_VALUE_IS_TOO_LONG = -51,              //문자열이 너무 긺
        STATUS_STRING_VALUE_IS_UNKNOWN = -52,               //금칙어

        STATUS_DUPLICATE_SIGN_IN = -53,                     //중복된 로그인

        STATUS_OFFLINE_PLAYER = -54,                        //상대방 접속 끊김

        STATUS_MATCH_ALREADY = -55,                         //매칭 성사

        STATUS_MATCH_REJECT = -56,                          //매칭 거부

        STATUS_CLUB_NAME_IS_TOO_LONG = -57,                 //클럽 명 글자수가 많음

        STATUS_CLUB_EXPLANATION_IS_TOO_LONG = -58,          //클럽 설명 글자수가 많음

        STATUS_ALREADY_JOIN_CLUB = -59,                     //클럽 정원이 다찼음

        STATUS_JOIN_ROOM_FAIL = -60,                        //방 입장 실패

        STATUS_CLUB_POINT_FAIL = -61,                       //포인트 보유 실패
        STATUS_CLUB_COUNT_FULL = -62,                       //클럽 수 초과
        STATUS_CLUB_INVITE_ERROR = -63,

        STATUS_CLUB_NOT_EXIST = -64,                       //클럽이 존재 하지 않음

        STATUS_ACCOUNT_CHECK_FAILED = -65,                 //계정 검증 실패

        STATUS_VERSION_TO_QA = -66,                        //패치 필요

        STATUS_CLUB_AUTHORITY_ERROR = -67,                 //클럽 권한이 없습니다.

        STATUS_INVALID_ATTEND_TYPE = -68,                  //클럽 가입 승인 설정 값이 유효 하지 않습니다.

        STATUS_CLUB_DELEGATION_LEVEL_ERROR = -69,                   //클럽을 위임 하기엔 레벨이 낮음

        STATUS_INVITE_LEVEL_REQUIREMENT = -70,             //초대할 수 없는 수준입니다.

        STATUS_KICK_CLUB = -71,                            //강퇴 당하여 3시간 동안 클럽 선택 불가

        STATUS_BREAKUP_CLUB = -72,                         //탈퇴 하여 3시간 동안 클럽 선택 불가

        STATUS_EXIST_CLUB_NAME = -73,                      //클럽 명이 중복 됩니다

        STATUS_INVALID_COUPON = -74,                       //쿠폰 코드가 유효 하지 않습니다.
        STATUS_USED_COUPON = -75,                          //쿠폰 코드를 사용 할 수 없습니다

        STATUS_USED_COUPON_ACCOUNT = -76,                          //쿠폰 코드를 사용 할 수 없습니다
        STATUS_FAIL = -77,                                  // generic failure; shown as FAIL_SIGN
        STATUS_MAINTEANCE = -78,                            // maintenance; shown as STATUS_CHECK_SERVER_NOTICE
        #region 로컬 에러
        /// <summary>
        /// Failures raised on the client sit in the -9000 block, well away from the server codes,
        /// so the two ranges do not overlap while server codes stay above -9000.
        /// </summary>
        FACEBOOK_INIT_ERROR = -9000,
        FACEBOOK_CALLAPI_ERROR = -9001,
        FACEBOOK_REQUEST_FRIEND_INIT_ERROR = -9002,
        FACEBOOK_REQUEST_FRIEND_ERROR = -9003,
        FAIL_SIGN = -9004,                                  // client message keys (NetworkManager maps
        STATUS_CHECK_SERVER_NOTICE = -9005,                 // STATUS_FAIL and STATUS_MAINTEANCE to them)
        #endregion
        #region 최종 오류
        /// <summary>
        /// 9999 and -9999 are separate members. Code that handles only one of them lets the other
        /// through unmatched.
        /// </summary>
        SYSTEM_ERROR = 9999,
        /// <summary>
        /// Casting an unlisted number to ErrorType does not fail. It gives an unnamed value, which
        /// is not turned into this member by itself.
        /// </summary>
        STATUS_ERROR_UNKNOWN = -9999                        //알 수 없는 오류
        #endregion

    }
}
