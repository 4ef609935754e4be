/*
 * Lets a character climb from one of several entry points up to the top point paired with it.
 * IsUsable hands the absolute top point to the slope state. Every busy query returns false, so any
 * number of characters may climb at once.
 */
using UnityEngine;

/// <summary>
/// 島を広げた時の坂（ねこが坂の上り口から上の地点まで歩いて登る）
/// </summary>
public class Slope : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 point;	// 登った先（絶対位置）
	}

	[SerializeField] Vector3[] entryPoints;	// 上り口
	[SerializeField] Vector3[] points;		// 上り口ごとの登った先

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return false; }
	public override bool IsAllBusy() { return false; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return false; }
	public override bool IsPlayingAnimation() { return false; }

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++) {
			// The character's position is taken relative to the slope and compared with the
			// turn-corrected entry point. Squared distances are used, so the limit is also
			// squared.
			if ((RevisionTurn(entryPoints[i]) - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			RoutineParam param = new RoutineParam();
			// points is indexed in step with entryPoints, so entry i always leads to top point i.
			param.point = TransformPoint(points[i]);
			return CreateParam(CharacterState.Decoparts_Slope, param);
		}
		return null;
	}
}
