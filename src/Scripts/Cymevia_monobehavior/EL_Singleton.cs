/// <summary>
/// EL 側のシングルトン。振る舞いは Singleton と同じ。
/// </summary>
public abstract class EL_Singleton<T> : Singleton<T> where T : EL_Singleton<T>
{
}
