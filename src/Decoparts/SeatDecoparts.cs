/*
 * Bit i of used marks entry point i as taken. TakeSeat claims the first free entry within the
 * entry distance of the cat and returns its index. Finish(useFlag) frees one seat and Finish()
 * frees all of them. When OneAtATime is overridden to true, any used bit makes the whole
 * decoration and every entry busy.
 */
using UnityEngine;

/// <summary>
/// 入口ごとに一匹ずつ使うデコパーツの共通部（使用中の入口をビットで持つ）
/// </summary>
public abstract class SeatDecoparts : DecopartsManager
{
	[SerializeField] protected Vector3[] entryPoints;

	protected int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy()
	{
		// With 3 entries the mask is 7; a used value of 5 (seats 0 and 2) is not all busy.
		int mask = (1 << entryPoints.Length) - 1;
		return OneAtATime ? used != 0 : (used & mask) == mask;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return OneAtATime ? used != 0 : (used & (1 << entryPointIndex)) != 0; }

	/// <summary>
	/// 一匹ずつしか使えないか
	/// </summary>
	protected virtual bool OneAtATime { get { return false; } }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	/// <summary>
	/// 使用終了通知
	/// </summary>
	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	/// <summary>
	/// 全員の使用終了
	/// </summary>
	public void Finish()
	{
		used = 0;
	}

	/// <summary>
	/// 空いていて猫に近い入口を使用中にする
	/// </summary>
	/// <returns>入口の番号。使えなければ -1</returns>
	protected int TakeSeat(Character chara)
	{
		if (IsAllBusy())
			return -1;
		// This is the cat's offset from the decoration in local space, compared with each mirrored
		// entry point.
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++) {
			if ((used & (1 << i)) != 0) continue;
			if ((RevisionTurn(entryPoints[i]) - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			// The bit is set before returning, so the seat is reserved before the cat arrives.
			used |= 1 << i;
			return i;
		}
		return -1;
	}
}
