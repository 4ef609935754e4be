using System;
using System.Collections.Generic;

using Nyanko;

/// <summary>
/// JSONをデシリアライズするためのデータモデル基底クラス.
/// </summary>
[Serializable]
public class BaseModel<T> : IErrorResponseModel where T : BaseModel<T> {
	// サーバーでエラーになった場合、これにエラー内容が格納される.
	public List<string> error;

	public List<string> clearCache;

	public string message;

	public Maintenance maintenance;

	public string update;

	public int id;

	public string uhkey;

	public int sd;
	public int serverDate { get { return sd; } }


	/// <summary>
	/// オブジェクトをJsonに変換する.
	/// </summary>
	/// <returns>The object.</returns>
	public string Serialize() {
#if UNITY_ANDROID && !UNITY_EDITOR
		T model = (this as T);
#else
		T model = this as T;
#endif
		return JSONSerializer.Serialize(model);
	}

	/// <summary>
	/// サーバーでエラーが発生しているかどうか.
	/// </summary>
	/// <returns>true: エラーが発生している, false: エラーは発生していない.</returns>
	public bool IsError() {
		return error != null && error.Count > 0;
	}

	/// <summary>
	/// エラーコードの取得.
	/// </summary>
	/// <returns>The error code.</returns>
	public ErrorCode GetErrorCode() {
		if(IsError()) {
			return (ErrorCode)int.Parse(error[0]);
		}
		return ErrorCode.NON_ERROR;
	}

	/// <summary>
	/// エラー番号の取得.
	/// </summary>
	/// <returns>The error number.</returns>
	public string GetErrorNumber() {
		if(IsError()) {
			return error[0];
		}
		return string.Empty;
	}

	/// <summary>
	/// Gets the error message.
	/// </summary>
	/// <returns>The error message.</returns>
	public string GetErrorMessage() {
		if(IsError()) {
			if (error.Count > 1) {
				return error[1];
			} else {
                return GameString.GetString("NETWORK_ERROR_FATAL", false, true);
			}
		}
		return string.Empty;
	}

    /// <summary>
    /// 自動でリトライする必要が無いかどうか.
    /// </summary>
    /// <returns><c>true</c>, if error harmless was ised, <c>false</c> otherwise.</returns>
    public bool IsErrorHarmless() {
        if(!IsError()) {
            //そもそもエラーじゃない.
            return true;
        }

        var enumErrorCode = ErrorCode.ERR_UNKNOWN;
        int errorCode = int.Parse(GetErrorNumber());
        if(Enum.IsDefined(typeof(ErrorCode), errorCode)) {
            enumErrorCode = (ErrorCode)errorCode;
        }

        return APIModelErrorDefinition.IsHarmlessError(enumErrorCode);
    }

    private bool IsKnownError(ErrorCode errorCode) {
        return APIModelErrorDefinition.IsKnownError(GetType(), errorCode);
    }

	/// <summary>
	/// データの保存を行う
	/// </summary>
	public void UpdateCache() {
		ServerDateModel dm = new ServerDateModel(serverDate);
		dm.Updated();

		UpdateCacheImpl();
	}

	protected virtual void UpdateCacheImpl() {}

	public virtual void Remove(int id) {}

}

[Serializable]
public class Maintenance {
	public bool status;
	public string message;
}
