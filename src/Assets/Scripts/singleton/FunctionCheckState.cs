/// <summary>
/// 機能ノートをサーバから受け取り終えたか (FunctionController が立て、BootController が待つ)。
/// </summary>
public static class FunctionCheckState
{
	public static bool m_HasServerParamLoaded = false;
}
