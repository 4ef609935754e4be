// The error codes that the game server answers (BaseModel.GetErrorCode parses error[0] into this).
// No error is 0 under every name the files use; the others are grouped by the API they come from.
public enum ErrorCode
{
    NON_ERROR = 0,
    NONE = NON_ERROR,
    Ok = NON_ERROR,
    Success = NON_ERROR,
    SUCCESS = NON_ERROR,

    ERR_UNKNOWN = 1,

    ERR_USER_ALREADY_REGISTRY = 100,
    ERR_USERAGE_INVALID_BIRTH = 110,

    ERR_GOLD_LACK_GOLD = 200,

    ERR_FRIEND_ALREADY_FOLLOW = 300,
    ERR_FRIEND_CAN_NOT_APPLY_OVER_MY_FOLLOW_MAX_COUNT = 301,

    ERR_FRIENDISLAND_ALREADY_REGISTERED = 400,
    ERR_FRIENDISLAND_LACK_GOLD = 401,
    ERR_FRIENDISLAND_ALREADY_LIKE = 402,

    ERR_SNS_TWITTER_ALREADY_DEPOSIT = 500,
    ERR_SNS_TWITTER_OUT_OF_TERM = 501,
}
