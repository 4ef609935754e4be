/// <summary>
/// サーバーのエラーを持つ応答モデル
/// </summary>
public interface IErrorResponseModel {
	bool IsError();

	string GetErrorNumber();
}
