/*
 * Lets characters sit on the spring at one of several entry indices, each tracked as one bit of
 * `used`. `IsUsable` claims the first free entry within reach and fills a `RoutineParam` with that
 * index's entry, jump, exit and sit points plus the sit timings. `Finish` clears the bit when the
 * character passes its `useFlag` back. With `simultaneousUse` off, one claim blocks the whole
 * part.
 */
using UnityEngine;

/// <summary>
/// 当たった箇所に応じて挙動が変わる
/// </summary>
public class Spring : DecopartsManager
{
	[SerializeField] private bool			simultaneousUse = false;		// 同時使用の有無
	/// <summary>
	/// `jumpPoints` and `exitPoints` are read for every entry index tried; `sitPoints`, `sitTimes`
	/// and `sitStartTimings` are read at the claimed one.
	/// </summary>
	[SerializeField] public	 Vector3[]		entryPoints = default(Vector3[]);
	[SerializeField] public  Vector3[]		jumpPoints = default(Vector3[]);
	[SerializeField] public  Vector3[]		exitPoints = default(Vector3[]);
	[SerializeField] public	 Vector3[]		sitPoints = default(Vector3[]);
	[SerializeField] private float[]      	sitTimes = default(float[]);
	[SerializeField] private float[]      	sitStartTimings = default(float[]);
	[SerializeField] public	 float      	minSitTime = 5f;
	[SerializeField] public	 float      	maxSitTime = 10f;
	[SerializeField] public  GameObject		springBody = default(GameObject);
	[SerializeField] public  float			angle;
	[SerializeField] public  float			angularSpeed;

	[SerializeField] public	 float			timeScale = 0.5f;
	[SerializeField] public  float			exitAngular = 3.0f;
	[SerializeField] public  float			exitAngularSpeed = 5.0f;
	[SerializeField] public	 float			maxSwingSpeed = 30.0f;
	[SerializeField] public  float			swingAccele = 10.0f;
	[SerializeField] public  float			swingCoefficient = 1.2f;
	[SerializeField] public  float			charaCoefficient = 1.2f;
	[SerializeField] public  float			firstSwingSpeed = 10.0f;
	[SerializeField] public  float			maxSwingAngle = 60.0f;
	[SerializeField] public  float			swingOffset = 1.2f;


	[SerializeField] private CharacterState	changeState = CharacterState.Decoparts_Spring;


	/// <summary>
	/// Bit i is set while entry i is claimed.
	/// </summary>
	private int 							used = 0;


	// entryPointをワールドへ変換
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	// どれか一つが使用中である
	public override bool IsBusy()
	{
		return (used != 0);
	}
	
	// すべて使用中である
	public override bool IsAllBusy()
	{
		// e.g. 2 entries give mask 3 (binary 11); in single-use mode any claim counts as full.
		int ENTRANCE_MASK = (1 << entryPoints.Length) - 1;
		if (simultaneousUse)
		{
			return (used == ENTRANCE_MASK);
		}
		else
		{
			return used != 0;
		}
	}

	// アニメーション中
	public override bool IsPlayingAnimation()
	{
		if (simultaneousUse)
		{
			return IsAllBusy();
		}
		else
		{
			return IsBusy();
		}

	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		if (simultaneousUse)
		{
			// Only this entry's bit is tested; in single-use mode any claim blocks every entry.
			return ((1 << entryPointIndex) & used) != 0;
		}
		else
		{
			return used != 0;
		}
	}


	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	// 上るの終わったよ
	public void Finish(int useFlag)
	{
		// Clears just the given bits; unlike the spa, no other state is reset here.
		used &= ~useFlag;
	}

	// 使用可能か
	protected override Param IsUsable(Character chara)
	{
		// In single-use mode a second character is refused while one is on the spring.
		if (!simultaneousUse && used != 0)
			return null;

		Vector3 basePos = chara.transform.localPosition - transform.localPosition;

		for (int i=0; i<entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			// Converted before the free and distance checks, so both arrays need an element for
			// every entry index.
			Vector3 jumpPoint = RevisionTurn(jumpPoints[i]);
			Vector3 exitPoint = RevisionTurn(exitPoints[i]);


			int   checkBit = 1 << i;
			if ((checkBit & used) != 0) continue;
			if ((entryPoint - basePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			
			// Claimed before returning, so the entry stays taken until `Finish`.
			used |= checkBit;
			RoutineParam routineParam = new RoutineParam();

			bool sit = true;
			// True only when `sitPoints` has an element i and it is not the zero vector.
			bool hasSitPoint = (i < sitPoints.Length && sitPoints[i] != Vector3.zero);
			
			if (hasSitPoint)
			{
				sit = hasSitPoint;
			}
			
			// `sit` starts true and is only ever set to true, so each claimed entry takes this
			// branch and reads `sitStartTimings[i]` and `sitTimes[i]`.
			if (sit)
			{
				routineParam.actionStartTiming = sitStartTimings[i];
				routineParam.actionTime = sitTimes[i];
				// Sit-up time is taken from the same `sitTimes` value as the action time.
				routineParam.situpTime = sitTimes[i];
				routineParam.actionPoint = RevisionTurn(sitPoints[i]);
				routineParam.entryPoint = entryPoint;
				routineParam.jumpPoint = jumpPoint;
				routineParam.exitPoint = exitPoint;

				
				routineParam.actionType = ActionType.Sit;
			}
			
			// The character hands this back to `Finish` to release the entry.
			routineParam.useFlag = checkBit;
			routineParam.minSitTime = minSitTime;
			routineParam.maxSitTime = maxSitTime;
			
			return CreateParam(changeState, routineParam);
		}

		// Reached when every entry is taken or none is within reach.
		return null;
	}

	// 各種パラメータ
	public class RoutineParam
	{
		public Vector3  entryPoint = default(Vector3);
		public Vector3 	jumpPoint = default(Vector3);
		public Vector3  exitPoint = default(Vector3);
		public Vector3 	actionPoint = default(Vector3);
		public ActionType	actionType = default(ActionType);

		public float	actionTime;
		public float	situpTime;
		public float	actionStartTiming;
		/// <summary>
		/// Not set by `IsUsable`, so it stays 0.
		/// </summary>
		public float	action2StartTiming;
		public int   	useFlag;
		public float	minSitTime;
		public float	maxSitTime;
	}
	public enum ActionType
	{
		Sit,
	};

}
