/// <summary>
/// JSONをデシリアライズするためのデータモデル基底クラス.
/// </summary>
public class BaseWebSocketModel<T> : BaseModel<BaseWebSocketModel<T>> {
	
	public string token;
	
	public long timeStamp;
	
	/// <summary>
	/// An integer status, held separately from the inherited error list.
	/// </summary>
	public int status;
	
	public bool isCtrl;
	
	public int msgType;
}
