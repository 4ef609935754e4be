/// <summary>
/// すべり台（雪のすべり台と同じ動きで、すべり台のステートへ）
/// </summary>
public class Slide : SnowSlide2
{
	/// <summary>
	/// Reuses the SnowSlide2 behaviour and changes only the state characters enter.
	/// </summary>
	protected override CharacterState ChangeState { get { return CharacterState.Decoparts_Slide; } }
}
