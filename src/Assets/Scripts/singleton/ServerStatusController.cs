/*
 * Calls the server status API and passes the result through Apply to the explorer, flower bed,
 * FunassyiParameterModel and cat shop lot settings. When the response carries an error code or the
 * request fails, Apply gets null instead. sInstance holds the most recently awakened component.
 */
using UnityEngine;

/// <summary>
/// サーバからイベント・キャンペーンのパラメータを取り、各設定に配る。
/// 取れなかった設定 (null を受けた物) は無効になる。
/// </summary>
public class ServerStatusController : MonoBehaviour
{
	public const string API_PATH = "/server/status";

	public static ServerStatusController sInstance;

	void Awake()
	{
		sInstance = this;
	}

	public void SetServerStatus()
	{
		Singleton<HTTPRequest2>.I.RequestAPI<ServerParameterModel>(API_PATH, delegate(ServerParameterModel result) {
			if (result.GetErrorCode() != ErrorCode.NON_ERROR) {
				Apply(null);
				return;
			}
			// EventController gets parameters only on success; on failure it is left as it was,
			// while the Apply targets are given null.
			EventController.SetServerEventParameters(result);
			Apply(result);
		}, delegate {
			Apply(null);
		});
	}

	private void Apply(ServerParameterModel parameters)
	{
		ExplorerParameterModel.SetServerExplorerParameters(parameters);
		FlowerBedSettingsModel.SetServerFlowerParameters(parameters);
		FunassyiParameterModel.SetServerFunassyiParameters(parameters);
		OrderShopCatManager.SetLotItemList(parameters);
	}
}
