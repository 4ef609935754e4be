/*
 * Maps response model types to the error codes their callers handle. IsKnownError answers for one
 * model type. IsHarmlessError treats NON_ERROR and any code listed for any model as harmless.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// APIごとに呼び出し側が扱うエラーの定義
/// </summary>
public static class APIModelErrorDefinition {
	// モデルごとの、呼び出し側で処理されるエラー
	private static readonly Dictionary<Type, ErrorCode[]> knownErrors = new Dictionary<Type, ErrorCode[]>() {
		{ typeof(UserMyModel), new ErrorCode[] { ErrorCode.ERR_USER_ALREADY_REGISTRY } },
		{ typeof(CheckRubyModel), new ErrorCode[] { ErrorCode.ERR_GOLD_LACK_GOLD } },
		{ typeof(UseRubyModel), new ErrorCode[] { ErrorCode.ERR_GOLD_LACK_GOLD } },
		{ typeof(FriendAddLikeCountModel), new ErrorCode[] { ErrorCode.ERR_FRIENDISLAND_ALREADY_LIKE } },
		{ typeof(TwitterDepositModel), new ErrorCode[] { ErrorCode.ERR_SNS_TWITTER_ALREADY_DEPOSIT, ErrorCode.ERR_SNS_TWITTER_OUT_OF_TERM } },
	};

	/// <summary>
	/// リトライしても結果が変わらない、ゲーム上の結果としてのエラーかどうか
	/// </summary>
	public static bool IsHarmlessError(ErrorCode errorCode) {
		if (errorCode == ErrorCode.NON_ERROR) {
			return true;
		}
		// Searches every model's list, so ERR_GOLD_LACK_GOLD counts as harmless for any caller.
		foreach (ErrorCode[] codes in knownErrors.Values) {
			if (Array.IndexOf(codes, errorCode) >= 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// そのモデルの呼び出し側が処理するエラーかどうか
	/// </summary>
	public static bool IsKnownError(Type modelType, ErrorCode errorCode) {
		ErrorCode[] codes;
		// An unlisted model type has no known errors, e.g. UserAssetListModel gives false for
		// every code.
		return knownErrors.TryGetValue(modelType, out codes) && Array.IndexOf(codes, errorCode) >= 0;
	}
}
