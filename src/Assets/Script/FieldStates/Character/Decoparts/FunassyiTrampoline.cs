/*
 * Lets one cat at a time use the trampoline: IsUsable claims it when the cat stands near any of
 * the four turned entry points and hands the cat's state a RoutineParam with the turned exit
 * points and jump position. A single use flag answers every busy check, and Finish clears it
 * together with Jumping.
 */
using UnityEngine;


public class FunassyiTrampoline : DecopartsManager
{
	/// <summary>
	/// Offsets relative to the trampoline, passed through RevisionTurn before use; the same list is
	/// reused as the exit points.
	/// </summary>
	[SerializeField] private Vector3[] entryPoint = new Vector3[]{
		new Vector3(1, 0.5f, 0.5f),
		new Vector3(1, -0.5f, -0.5f),
		new Vector3(-1, 0.5f, 0.5f),
		new Vector3(-1, -0.5f, -0.5f),
	};

	[SerializeField] private Vector3 jumpPosition = new Vector3(0, 2, -0.1f);

	[SerializeField] public float param1;
	[SerializeField] public float param2;
	[SerializeField] public float param3;
	[SerializeField] public float param4;
	[SerializeField] public float param5;
	[SerializeField] public float param6;

	[SerializeField] private SoundManager.SE jumpSE = SoundManager.SE.Funassyi01;

	private bool use;
	public bool Jumping;


	public class RoutineParam
	{
		public Vector3[] exitPoint;// 跳び降りる位置。配列で指定。（相対）
		public Vector3 jumpPosition;// ジャンプする時の位置データ
	}


	public void Finish()
	{
		use = false;
		Jumping = false;
	}

	public void PlaySE()
	{
		EL_Singleton<SoundManager>.GetInstance().Play( jumpSE );
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoint );
	}

	public override bool IsBusy()
	{
		return use;
	}

	public override bool IsAllBusy()
	{
		return use;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();

		use = false;
	}

	public override bool IsPlayingAnimation()
	{
		return Jumping;
	}

	// 使用可能か調べ、可能の場合使用開始する
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if ( use )
		{
			return null;
		}

		// Compared in local space as a squared length against ENTRY_DISTANCE_LIMIT_SQR, so no
		// square root is taken.
		Vector3 currentPoint = chara.transform.localPosition - transform.localPosition;

		foreach( Vector3 entry in GetEntryPoints() )
		{
			if ( ( entry - currentPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				// 遠すぎる
				continue;
			}

			// Set before the param is returned, so any later request gets null until Finish.
			use = true;

			RoutineParam ap = new RoutineParam();
			ap.exitPoint			= GetEntryPoints();
			ap.jumpPosition			= RevisionTurn( jumpPosition );

			return CreateParam( CharacterState.Decoparts_FunassyiTrampoline, ap );
		}

		return null;
	}

}
