/*
 * Lets characters use the spa at one of several entry spots, each tracked as one bit of `used`.
 * `IsUsable` claims the first free entry within reach. It hands the character state a
 * `RoutineParam` with that spot's points, an action chosen by its index, and the timing and chance
 * settings. The character later passes its `useFlag` back to `Finish` to free the bit. With
 * `simultaneousUse` off, one character blocks the whole part; the dag and rice props are shown by
 * their play methods and hidden once no bit is left.
 */
using UnityEngine;

/// <summary>
/// 当たった箇所に応じて挙動が変わる
/// </summary>
public class Spa : DecopartsManager
{
	[SerializeField] private bool			simultaneousUse = false;		// 同時使用の有無
	/// <summary>
	/// `entryPoints`, `preactionPoints` and `actionPoints` are read at the same index i in
	/// `IsUsable`, so the latter two need at least as many elements as `entryPoints`.
	/// </summary>
	[SerializeField] public	 Vector3[]		entryPoints = default(Vector3[]);
	[SerializeField] public	 Vector3[]		preactionPoints = default(Vector3[]);
	[SerializeField] public	 Vector3[]		actionPoints = default(Vector3[]);
	[SerializeField] private float      	minSitTime = 5f;
	[SerializeField] private float      	maxSitTime = 10f;
	[SerializeField] private float      	minSleepTime = 5f;
	[SerializeField] private float      	maxSleepTime = 10f;
	[SerializeField] private float      	minEnduranceTime = 0.1f;
	[SerializeField] private float      	maxEnduranceTime = 5f;
	[SerializeField] private float      	dagParsent = 0.06f;
	[SerializeField] private float      	riceParsent = 0.03f;
	[SerializeField] private int      		minTermCount = 2;
	[SerializeField] private int      		maxTermCount = 5;
	[SerializeField] private int      		minJumpCount = 3;
	[SerializeField] private int      		maxJumpCount = 5;
	[SerializeField] public	 float      	standParsent;
	[SerializeField] private GameObject		rippleParticle = default(GameObject);
	[SerializeField] public	 GameObject		dag = default(GameObject);
	[SerializeField] public	 GameObject		rice = default(GameObject);

	[SerializeField] private CharacterState	changeState = CharacterState.Decoparts_Spa;

	/// <summary>
	/// Bit i is set while entry i is claimed; 0 means nobody is using the spa.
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
		// One bit per entry, e.g. 3 entries give (1 << 3) - 1 = 7 (binary 111), so the spa is full
		// only when every entry bit is set; without simultaneous use any single claim already
		// counts as full.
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
			// Only this entry's own bit is tested; in single-use mode any claim blocks every
			// entry.
			return ((1 << entryPointIndex) & used) != 0;
		}
		else
		{
			return used != 0;
		}
	}

	// 波紋を立てる
	public void PlayRippleSound()
	{
		// The ripple sound plays only while the spa's renderer is visible to some camera.
		if ( renderer.isVisible )
		{
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Ripple, -1 );
		}
	}

	/// <summary>
	/// Hides both props; `Finish` calls this once the last user has released its bit.
	/// </summary>
	public void OptionReset()
	{
		dag.SetActive ( false );
		rice.SetActive( false );
	}

	public void DagAnimationPlay()
	{
		// The prop is shown and then played, and stays visible until `OptionReset` runs.
		dag.SetActive ( true );
		dag.animation.Play ( "Spa_dag" );
	}

	public void RiceAnimationPlay()
	{
		rice.SetActive ( true );
		rice.animation.Play ( "Spa_rice" );
	}

	protected override void Awake()
	{
		base.Awake();
		// Cleared after the base setup so every spa starts with all entries free.
		used = 0;
	}

	// 上るの終わったよ
	public void Finish(int useFlag)
	{
		// Clears only the bits passed in, e.g. `used` 0b1010 with `useFlag` 0b0010 leaves 0b1000,
		// so other users keep their entries.
		used &= ~useFlag;

		if ( used == 0 )
		{
			OptionReset();
		}
	}

	// 使用可能か
	protected override Param IsUsable(Character chara)
	{
		// In single-use mode a second character is refused while anyone is on the spa.
		if (!simultaneousUse && used != 0)
			return null;

		// Character offset from the spa in local space, compared below against each turned entry
		// point.
		Vector3 basePos = chara.transform.localPosition - transform.localPosition;

		for (int i=0; i<entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			int   checkBit = 1 << i;
			if ((checkBit & used) != 0) continue;
			// Squared distances are compared, so no square root is needed.
			if ((entryPoint - basePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			
			// The bit is claimed before returning, so the same entry cannot be handed out again
			// until `Finish` clears it.
			used |= checkBit;
			RoutineParam routineParam = new RoutineParam();

			routineParam.actionPoint = RevisionTurn(actionPoints[i]);
			routineParam.preactionPoint = RevisionTurn(preactionPoints[i]);
			routineParam.entryPoint = entryPoint;

			// Action by entry index: 0–2 Jump, 3 Sleep, 4–5 SitBack, 6 and up SitFront; e.g. entry
			// 4 gets `checkBit` 16 and SitBack.
			if(i == 0 || i == 1 || i == 2)
				routineParam.actionType = ActionType.Jump;
			else if( i == 3)
				routineParam.actionType = ActionType.Sleep;
			else if(i == 4 || i == 5)
				routineParam.actionType = ActionType.SitBack;
			else
				routineParam.actionType = ActionType.SitFront;
			
			// The character must hand this value back to `Finish` to free the entry.
			routineParam.useFlag = checkBit;
			routineParam.minSitTime = minSitTime;
			routineParam.maxSitTime = maxSitTime;
			routineParam.minSleepTime = minSleepTime;
			routineParam.maxSleepTime = maxSleepTime;
			routineParam.minEnduranceTime = minEnduranceTime;
			routineParam.maxEnduranceTime = maxEnduranceTime;
			routineParam.minTermCount = minTermCount;
			routineParam.maxTermCount = maxTermCount;
			routineParam.minJumpCount = minJumpCount;
			routineParam.maxJumpCount = maxJumpCount;
			routineParam.dagParsent = dagParsent;
			routineParam.riceParsent = riceParsent;
			routineParam.standParsent = standParsent;
			routineParam.ripple = rippleParticle;
			
			// Only the first free entry in range is used; later entries are not examined.
			return CreateParam(changeState, routineParam);

		}

		// Reached when every entry is taken or none is close enough.
		return null;
	}

	// 各種パラメータ
	public class RoutineParam
	{
		public Vector3  entryPoint		= default(Vector3);
		public Vector3 	preactionPoint	= default(Vector3);
		public Vector3 	actionPoint		= default(Vector3);
		public ActionType	actionType = default(ActionType);

		/// <summary>
		/// `actionTime` through `diveLandingOffset` are not filled by `IsUsable` and keep their
		/// defaults here.
		/// </summary>
		public float	actionTime;
		public float	situpTime;
		public float	actionStartTiming;
		public float	action2StartTiming;
		public float	diveJumpHeight;
		public Vector3	diveLandingOffset;
		public int   	useFlag;
		public float	minSitTime;
		public float	maxSitTime;
		public float      	minSleepTime;
		public float      	maxSleepTime;
		public float      	minEnduranceTime;
		public float      	maxEnduranceTime;
		public float	dagParsent;
		public float	riceParsent;
		public int		minTermCount;
		public int 		maxTermCount;
		public int			minJumpCount;
		public int 		maxJumpCount;
		public float	standParsent;
		public GameObject		ripple;
	}
	public enum ActionType
	{
		SitFront,
		SitBack,
		Jump,
		Sleep
	};

}
