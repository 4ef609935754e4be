using System.Collections;

/// <summary>
/// タップ反応の文脈
/// あるルーチン処理の中断時にタップしたときの挙動を指定できる
/// </summary>
public class TapReactionContext
{
	/// <summary>
	/// 即時にタップ反応をおこなうデリゲート
	/// </summary>
	public delegate void ImmediateTapReactionDelegate();
	/// <summary>
	/// ルーチンでタップ反応をおこなうデリゲート
	/// </summary>
	public delegate IEnumerator RoutineDelegate();

	/// <summary>
	/// 即時にタップ反応をおこなうデリゲート
	/// </summary>
	/// 実行開始時点だけでタップ後の演出をおこない、ルーチンは再開しない
	public readonly ImmediateTapReactionDelegate ImmediateTapReaction;
	/// <summary>
	/// ルーチンでタップ反応をおこなうデリゲート
	/// ルーチンはスタックに積まれるので、既存のルーチンタップ反応は使用されない
	/// </summary>
	public readonly RoutineDelegate Routine;

	/// <summary>
	/// Each factory sets exactly one delegate and leaves the other null; TapReaction checks
	/// ImmediateTapReaction first.
	/// </summary>
	private TapReactionContext(ImmediateTapReactionDelegate immediate)
	{
		ImmediateTapReaction = immediate;
	}
	
	private TapReactionContext(RoutineDelegate routine)
	{
		Routine = routine;
	}
	
	/// <summary>
	/// 即時タップ反応用のコンテキスト
	/// </summary>
	/// <param name="immediate">即時にタップ反応をおこなうデリゲート</param>
	/// <returns>タップ反応</returns>
	public static TapReactionContext CreateImmediate(ImmediateTapReactionDelegate immediate)
	{
		return new TapReactionContext(immediate);
	}
	
	/// <summary>
	/// ルーチンタップ反応用のコンテキスト
	/// </summary>
	/// <param name="routine">ルーチンタップ反応</param>
	/// <returns>タップ反応</returns>
	public static TapReactionContext CreateRoutine(RoutineDelegate routine)
	{
		return new TapReactionContext(routine);
	}
}
