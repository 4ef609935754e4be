/// <summary>
/// 機能 (釣り・探検など) が使えるか。サーバの機能ノートで有効/無効を受け取り、セーブデータに覚える。
/// ノートに無い機能は使える。
/// </summary>
public class FunctionController : Singleton<FunctionController>
{
	/// <summary>
	/// Keyed by the FunctionType name with an enabled flag as the value; a function with no key
	/// counts as unlocked.
	/// </summary>
	public FunctionNoteSaveModel m_FunctionNoteSaveData = new FunctionNoteSaveModel();

	protected override void Initialize()
	{
	}

	public bool IsFunctionUnlocked(FunctionType functionType)
	{
		bool isEnable;
		// The lookup uses the enum's name, so a server functionKey only has an effect if it
		// matches FunctionType.ToString() exactly.
		if (m_FunctionNoteSaveData.data.TryGetValue(functionType.ToString(), out isEnable)) {
			return isEnable;
		}
		return true;
	}

	// 自分の島のセーブデータを読んだ後: サーバから機能ノートを取り直す
	public void OnSaveDataLoaded()
	{
		WebRequest.sInstance.GetFunctionNote(OnFunctionNoteLoaded, OnFunctionNoteFailed);
	}

	// 友達の島: 読んだ島の機能ノートのまま
	public void OnFriendSaveDataLoaded()
	{
		FunctionCheckState.m_HasServerParamLoaded = true;
	}

	private void OnFunctionNoteLoaded(FunctionNoteRecvModel result)
	{
		if (result.elements != null) {
			foreach (FunctionNoteElementModel element in result.elements) {
				// Server entries add or overwrite by key, and keys the server leaves out keep
				// their stored value, so a function disabled earlier stays disabled until a note
				// lists it again.
				m_FunctionNoteSaveData.data[element.functionKey] = element.isEnable;
			}
		}
		// The success, failure and friend-island paths all set this flag, so a wait on it ends in
		// each case.
		FunctionCheckState.m_HasServerParamLoaded = true;
	}

	// 取れなかった時は覚えているノートのまま進む
	private void OnFunctionNoteFailed()
	{
		FunctionCheckState.m_HasServerParamLoaded = true;
	}
}
