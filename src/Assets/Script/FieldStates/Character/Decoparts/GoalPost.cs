/*
 * Lets one cat at a time use the goal post: IsUsable checks the cat is near the single turned
 * entry point, marks the post used and packs the turned points and the reach time for the state in
 * changeState. Every busy and animation check returns m_Used, so Finish must clear it when the
 * routine ends.
 */
using UnityEngine;

/// <summary>
/// ゴールポスト（猫が走り込んで転がり、出ていく）
/// </summary>
public class GoalPost : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 exitPoint;
		public float thresholdPointReachTime;
	}

	[SerializeField]
	Vector3 m_EntryPoint;

	[SerializeField]
	Vector3 m_ThresholdPoint;

	[SerializeField]
	Vector3 m_StayPoint;

	[SerializeField]
	Vector3 m_ExitPoint;

	/// <summary>
	/// Copied as is; it is the only param value not passed through RevisionTurn.
	/// </summary>
	[SerializeField]
	float m_ThresholdPointReachTime = 0.8f;

	/// <summary>
	/// Serialized, so a prefab can send the cat to another state with the same parameters.
	/// </summary>
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_GoalPost;

	bool m_Used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(new[] { m_EntryPoint }); }
	public override bool IsBusy() { return m_Used; }
	public override bool IsAllBusy() { return m_Used; }
	public override bool IsBusyByEntryPoint(int i) { return m_Used; }
	public override bool IsPlayingAnimation() { return m_Used; }

	protected override void Awake()
	{
		base.Awake();
		m_Used = false;
	}

	public void Finish()
	{
		m_Used = false;
	}

	protected override Param IsUsable(Character chara)
	{
		if (m_Used)
		{
			return null;
		}

		var toChara = chara.transform.localPosition - this.transform.localPosition;
		var entry = RevisionTurn(m_EntryPoint);
		// Squared comparison, e.g. an offset of 1 in x and 1 in y measures 2 before it is checked
		// against the limit.
		if ((entry - toChara).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}

		m_Used = true;

		var param = new RoutineParam();
		param.entryPoint = entry;
		param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
		param.stayPoint = RevisionTurn(m_StayPoint);
		param.exitPoint = RevisionTurn(m_ExitPoint);
		param.thresholdPointReachTime = m_ThresholdPointReachTime;
		return CreateParam(changeState, param);
	}
}
