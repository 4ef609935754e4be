/*
 * Gives each cat a seat with its points, a random animation name and timing values. Keeps the
 * shared merry animation and music going while anyone is seated.
 */
using UnityEngine;

/// <summary>
/// メリー（ベッドメリー：音楽と回転の中で遊ぶ・眠る）
/// </summary>
public class Merry : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	sitPoint;
		public string	animName;
		public int		sleepPro;
		public float	minActionTime;
		public float	maxActionTime;
		public int		useMask;
	}

	[SerializeField] Vector3[]	sitPoints;
	[SerializeField] string[]	animNames = { "Merry" };
	[SerializeField] float		minActionTime = 5f;
	[SerializeField] float		maxActionTime = 10f;
	[SerializeField] int		sleepPro = 50;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Merry;

	public void RequestPlayBGM()
	{
		PlayBGM();
	}

	public void PlayMerryAnimation(string animName)
	{
		// Starts the clip only if it is not already playing, so a second cat does not restart it.
		if (!animation.IsPlaying(animName))
			animation.Play(animName);
	}

	/// <summary>
	/// 使用終了通知（誰もいなくなれば止める）
	/// </summary>
	public new void Finish(int useMask)
	{
		base.Finish(useMask);
		// Animation and music stop only when used reaches 0 after base.Finish.
		if (used == 0) {
			animation.Stop();
			StopBGM();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam rp = new RoutineParam();
		rp.entryPoint		= RevisionTurn(entryPoints[i]);
		rp.sitPoint			= RevisionTurn(sitPoints[i]);
		rp.animName			= animNames[Random.Range(0, animNames.Length)];
		rp.sleepPro			= sleepPro;
		rp.minActionTime	= minActionTime;
		rp.maxActionTime	= maxActionTime;
		// One bit per seat, handed back to Finish when the cat is done.
		rp.useMask			= 1 << i;
		return CreateParam(changeState, rp);
	}
}
