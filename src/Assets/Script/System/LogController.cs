using UnityEngine;
using ex2D;

public class LogController : MonoBehaviour
{
	private const int log_send_count = 100;
	// ログAPIに渡すコメント部分
	private const string logcomment = "SAVEDATALOG";


	public static LogController I;
	private int Count;

	void Start( )
	{
		I = this;
	}

	public static string GetUnixTime()
	{
		System.DateTime dateTime = System.DateTime.Now.ToUniversalTime();
		// Formatted by DateTime.ToString, so the text follows the current culture rather than
		// being a count of seconds.
		return dateTime.ToString();
	}

	/// <summary>
	/// 日時情報が不要なログ.
	/// </summary>
	/// <returns>The log data json.</returns>
	/// <param name="type">Type.</param>
	/// <param name="param">Parameter.</param>
	/// <param name="count">Count.</param>
	/// <param name="detail">Detail.</param>
	public static string GenerateLogDataJson(int type, int param, int count = 0, string detail = "", string actedAt = null)
	{
		int unixTime = 0;
		if ( !string.IsNullOrEmpty(actedAt) )
		{
			// Whole seconds since 1970-01-01 UTC, truncated to int; e.g. an actedAt of 00:01:40
			// UTC on that date gives 100.
			unixTime = (int)(System.DateTime.Parse(actedAt).ToUniversalTime () - new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds;
		}

		string logJson = "{"+
						"\"userId\":"+PlayerController.GetUserId()+","+
						"\"type\":"+type+", "+
						"\"param\":"+param+", "+
						"\"count\":"+count+", "+
						"\"detail\":"+"\""+detail+"\", "+
					 	"\"actedAt\":"+unixTime+
						"}";

		return logJson;
	}

	public enum LOGTYPE { ADCLICK = (int)LogType.BUTTON + 1 }
	public enum LogTableType { Click = (int)LogType.BUTTON }
	public enum LogFromType { None }
	public enum LogToType { None }

	public static string GenerateLogDataJson(LOGTYPE type, int param, int count, string detail)
	{
		return GenerateLogDataJson((int)type, param, count, detail);
	}

	public static string GenerateLogDataJson(LogTableType table, LogFromType from, LogToType to, string detail)
	{
		// from and to fill the param and count fields.
		return GenerateLogDataJson((int)table, (int)from, (int)to, detail);
	}

	/// <summary>
	/// 日時情報が不要なログ.
	/// </summary>
	/// <returns>The log data json.</returns>
	/// <param name="param">Parameter.</param>
	/// <param name="count">Count.</param>
	/// <param name="detail">Detail.</param>
	public void SendCoinLogData(int param, int count, string detail, string actedAt)
	{
		string logJson;
		detail += "/AllGetCoin:"+PlayerController.GetAllGetMoney()+"/AllUseCoin:"+PlayerController.GetAllUseMoney();
		// The type is the literal 3, and the brackets make the record a one-element JSON array.
		logJson = "["+ GenerateLogDataJson(3, param, count, detail, actedAt) +"]";
		Debug.Log( "SendLogCoin:"+logJson );
		WebRequest.sInstance.sendLogData( logJson );
	}
}
