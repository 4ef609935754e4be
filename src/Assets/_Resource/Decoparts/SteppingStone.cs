/*
 * Sends one character at a time across the stones from an entry point to a paired opposite one.
 * `IsUsable` refuses a character that just used this part, or any character while `busy`. It
 * builds a `RoutineParam` from the first entry within reach, the shared jump point and the paired
 * end point, and `Finish` clears `busy`.
 */
using UnityEngine;

/// <summary>
/// 飛び石
/// </summary>
public class SteppingStone : DecopartsManager
{
	[SerializeField] public Vector3[] entryPoint;
	[SerializeField] public Vector3[] runningPoint;
	[SerializeField] public Vector3 jumpPoint;

	[System.Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3[] runningPath;
		public Vector3 jumpPoint;
		public Vector3 endPoint;
	}

	private bool busy;

	// entryPointをワールドへ変換
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoint);
	}

	// どれか一つが使用中である
	public override bool IsBusy()
	{
		return busy;
	}

	// すべて使用中である
	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return IsBusy();
	}





	// 終了通知(チャラが使用)
	public void Finish()
	{
		busy = false;
	}


	// チャラが使用するかどうかのチェック
	protected override Param IsUsable(Character chara)
	{
		// 使用直後だったら起動しない
		if ((this == chara.LastUseDecoparts) && (GameController.GetDiffTime(chara.LastUseDecopartsTime) < 10))
			return null;

		// Only one character at a time; `Finish` clears the flag.
		if (busy)
			return null;
		
		// Here the character's offset is turned instead of each entry point; the raw entry points
		// are compared and the outputs go through `TransformPoint`.
		Vector3 basePos = RevisionTurn( chara.transform.localPosition - transform.localPosition );
		for (int i=0; i<entryPoint.Length; ++i)
		{
			Vector3 runningPos = entryPoint[i];
			
			if ((runningPos - basePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = TransformPoint(runningPos);

			// Pairing: entries 0 and 1 end at each other (1 - i), later ones at 5 - i, e.g. entry
			// 2 ends at 3 and entry 3 at 2.
			if(i < 2)
			{	
				routineParam.runningPath = null;
				routineParam.jumpPoint = TransformPoint(jumpPoint);
				routineParam.endPoint = TransformPoint(entryPoint[1-i]);
			}
			else
			{
				routineParam.runningPath = null;
				routineParam.jumpPoint = TransformPoint(jumpPoint);
				routineParam.endPoint = TransformPoint(entryPoint[5-i]);
			}


			// Marked busy only when a matching entry is found.
			busy = true;
			return CreateParam(CharacterState.Decoparts_SteppingStone, routineParam);
		}

		return null;
	}
	
}
