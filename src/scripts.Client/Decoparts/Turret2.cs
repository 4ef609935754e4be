/*
 * Lets one character at a time use a turret decoration and sends up to seven nearby free cats to
 * crowd around it as visitors. IsUsable claims the entry slot by raising m_EnteringCount and hands
 * the character a RoutineParam of turned points and drum timings. Finish releases the slot, clears
 * Playing, removes leftover sound effects and restarts game music if none is playing.
 */
using UnityEngine;

public class Turret2 :DecopartsManager
{
	[SerializeField]
	private Vector3 m_EntryPoint;//進入
	[SerializeField]
	private Vector3 m_DrumPoint;//ドラム
	[SerializeField]
	private Vector3 m_ExitPoint;//出口
	[SerializeField]
	private Vector3[] m_VisitorPoints;//訪問者の行動
	[SerializeField]
	private Vector3[] m_VisitorExitPoints;
	[SerializeField]
	private float m_ThresholdPointReachTime = 0.05f;//接近時間のしきい値
	[SerializeField]
	private float m_DrumTimeMax = 10f;
	[SerializeField]
	private float m_DrumTimeMin = 5f;
	[SerializeField]
	private int m_MaxEnteringCount = 1;//進入口は1つだけなので並列はできない

	/// <summary>
	/// Raised by IsUsable and lowered by Finish. The busy checks compare it with
	/// m_MaxEnteringCount, so each successful IsUsable needs one matching Finish.
	/// </summary>
	private int m_EnteringCount;//進入口にいるキャラ数
	private int m_LockRequestCount;
	private float m_LastExitTime;
	/// <summary>
	/// キャラステータスの変更
	/// </summary>
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Turret2;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 drumPoint;
		public Vector3 stayPoint;
		public Vector3 exitPoint;
		public float thresholdPointReachTime;
		public float drumTimeMax;
		public float drumTimeMin;

		public float stayPointReachTime;
		public float stayAnimTime;
	}
	public class VisitorParam
	{
		public Turret2 turret2;
		public Vector3 offset;
		public Vector3 actionPoint;
		public Vector3 exitPoint;
	}
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[]{m_EntryPoint});
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}
	
	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}
	
	/// <summary>
	/// The index is ignored: with one entry point, every index reports the same state as IsAllBusy.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		//	↑に上がったキャラクターがSEを残すので全消去
		AudioSource[] audioSources = SoundManager.GetInstance().GetComponentsInChildren<AudioSource>();
		foreach( var item in audioSources)
		{
			// Sound objects tied to this part are found by name, which is built from the map id of
			// the ObjectManager on the same object.
			if (item.name == "SE(Clone)_" + GetComponent<ObjectManager>().m_MapId){
				Destroy(item.gameObject);	
			}
		}
		SoundManager.GetInstance().StopSE(GetComponent<ObjectManager>().m_MapId);

		//	BGM が止まっていればここで再開
		if (SoundManager.GetInstance().getCurrentBGM() == null){
			SoundManager.GetInstance().FadeinBGM(1f,BGMClips.BGM_Game_DL);
		}
		

		LeaveVisitor();
		m_EnteringCount -= 1;
	}

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
	}

	public bool Playing{get;private set;}
	public void SummonVisitor(Character player)
	{
		Playing = true;
		// Entries at the same index form one visitor slot, so m_VisitorPoints and
		// m_VisitorExitPoints need at least seven entries each.
		Vector3[] offset = {
			new Vector3(0f,0f),
			new Vector3(2f,1f),
			new Vector3(4f,2f),
			new Vector3(6f,3f),
			new Vector3(-2f,1f),
			new Vector3(-4f,2f),
			new Vector3(-6f,3f),
		};
		Vector3[] actionPoints = {
			m_VisitorPoints[0],
			m_VisitorPoints[1],
			m_VisitorPoints[2],
			m_VisitorPoints[3],
			m_VisitorPoints[4],
			m_VisitorPoints[5],
			m_VisitorPoints[6],
		};
		Vector3[] exitPoints = {
			m_VisitorExitPoints[0],
			m_VisitorExitPoints[1],
			m_VisitorExitPoints[2],
			m_VisitorExitPoints[3],
			m_VisitorExitPoints[4],
			m_VisitorExitPoints[5],
			m_VisitorExitPoints[6],
		};

		int[] randomIndex = new int[offset.Length];
		// Requests one cat per slot, excluding the player; the loop below assumes no more than
		// seven come back.
		var chaas = CatController.GetNearFreeCat(transform.localPosition,randomIndex.Length,new Character[]{player});

		for (int i = 0; i < randomIndex.Length; i++) {
			randomIndex[i] = i;
		}
		// Shuffled indices keep a visitor's three values together: if randomIndex[0] is 3, the
		// first cat gets offset (6,3) with m_VisitorPoints[3] and m_VisitorExitPoints[3].
		ArrayUtility_.Shuffle(randomIndex);

		for (int i = 0; i < chaas.Length; i++)
		{
			VisitorParam p = new VisitorParam();
			p.turret2 = this;
			p.offset = offset[randomIndex[i]];
			p.actionPoint = actionPoints[randomIndex[i]];
			p.exitPoint = exitPoints[randomIndex[i]];
			chaas[i].ChangeState(CharacterState.Decoparts_TurretVisitor2,p);
		}
	}

	public void LeaveVisitor()
	{
		Playing = false;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		
		Vector3 target = chara.transform.localPosition - transform.localPosition;

		var enrey = RevisionTurn(m_EntryPoint);
		// Each pass returns, so the loop makes at most one distance check, against the single
		// entry point.
		for (int i = 0; i < m_MaxEnteringCount; i++)
		{
			
			// Squared distances are compared to avoid a square root, and a character too far from
			// the entry is refused without claiming the slot.
			if ((enrey-target).sqrMagnitude >ENTRY_DISTANCE_LIMIT_SQR)
			{
				return null;
			}
			
			m_EnteringCount += 1;
			
			RoutineParam p = new RoutineParam();
			p.entryPoint = enrey;
			p.drumPoint = RevisionTurn(m_DrumPoint);
			p.exitPoint = RevisionTurn(m_ExitPoint);
			p.thresholdPointReachTime = m_ThresholdPointReachTime;
			p.drumTimeMax = m_DrumTimeMax;
			p.drumTimeMin = m_DrumTimeMin;
			return CreateParam(changeState,p);
		}
		
		return null;
	}
	
	public bool IsAnimating()
	{
		return animation.isPlaying;
	}
}
