/// <summary>
/// スヌーピークッション（ダイブして寝転ぶ）
/// </summary>
public class SnoopyCushion : CushionDecoparts
{
	/// <summary>
	/// Serialized so a prefab can send characters to a different state.
	/// </summary>
	[UnityEngine.SerializeField] CharacterState changeState = CharacterState.Decoparts_SnoopyCushion;

	protected override Param IsUsable(Character chara)
	{
		// A negative seat index means the cushion is full.
		int i = TakeSeat(chara);
		if (i < 0)
			return null;
		// The seat index selects the per-seat points that FillParam fills in.
		return CreateParam(changeState, FillParam(new RoutineParam(), i, true));
	}
}
