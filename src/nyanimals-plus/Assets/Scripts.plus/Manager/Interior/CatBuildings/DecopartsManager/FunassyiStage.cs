/*
 * Runs a stage decoration where nearby cats are gathered as performers and visitors and a randomly
 * chosen performance is played for them. The _Routine coroutine, started from Start, loops
 * forever: it waits until the object manager reports IsFixed, recruits performers and visitors,
 * starts the performance on every performer state, waits for it to end or abort, then runs an
 * encore or sends everyone away. Public Assign and Release methods register and unregister
 * characters. Visitor slots move between two linked lists, and visitorDefines supplies wait-point
 * layouts sized to the crowd. Local points are cached in stage space by _ResetPoints, which reruns
 * on every position or turn change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FunassyiStage : DecopartsManager
{
	/// <summary>
	/// One visitor wait-point layout; _ResizeVisitor picks among these by crowd size, with a larger
	/// visitor count moving to a later layout.
	/// </summary>
	[System.Serializable]
	public class VisitorDefine
	{
		public Vector3[] waitPoints;
		/// <summary>
		/// Holds waitPoints converted through TransformPoint by _ResetPoints; it is not serialized,
		/// so it is rebuilt at runtime.
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public Vector3[] waitPointsOnGame;
	}

	[System.Serializable]
	public class RoutineParam
	{
		public Visitor visitor;
	}

	/// <summary>
	/// A performance description; startPoint.Length is the number of performers it needs, and the
	/// per-performer arrays are indexed by Performer.index.
	/// </summary>
	[System.Serializable]
	public class Performance
	{
		public string name;
		public Vector3[] startPoint;
		public int loopCount;
		public List<PerformerAction> firstActions;
		public List<PerformerAction> loopActions;
		public List<PerformerAction> lastActions;
		public List<PerformerAction> singerFirstActions;
		public List<PerformerAction> singerLoopActions;
		public List<PerformerAction> singerLastActions;
		public bool enabledBgm;
		public SoundManager.SE playBGM;
		/// <summary>
		/// Read by IsSinger, which treats a null or too-short array as "not a singer".
		/// </summary>
		public bool[] singer;
		/// <summary>
		/// Read by SetActiveMicstand, which returns null when this array is shorter than the
		/// performer's index.
		/// </summary>
		public bool[] micstandEnable;
	}

	/// <summary>
	/// Index is the performer's slot in the performers list; ReleasePerformer keeps the indices
	/// 0..Count-1, and the index selects the wait point, start point and micstand.
	/// </summary>
	public class Performer
	{
		public CharacterState_Decoparts_FunassyiStagePerfomer state;
		public Character chara;
		public int index;
	}

	[System.Serializable]
	public class PerformerAction : System.ICloneable
	{
		public CharaAnime anime;
		public bool left;
		public int loopCount = 1;

		/// <summary>
		/// Shallow copy of the three fields.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// Each visitor owns its LinkedListNode, so it can move between freeVisitorList and visitorList
	/// without allocating; index selects a wait point in the current layout.
	/// </summary>
	public class Visitor
	{
		public LinkedListNode<Visitor> node;
		public int index;

		public Character chara;

		public CharacterState_Decoparts_FunassyiStage state;
	}

	private class VisitorCompare : Comparer<Visitor>
	{
		/// <summary>
		/// Orders by ascending index; indices are small and non-negative, so subtraction cannot
		/// overflow.
		/// </summary>
		public override int Compare(Visitor x, Visitor y)
		{
			return x.index - y.index;
		}
	}

	public enum VisitorAction
	{
		None = 0,
		Glad,
		AngryOrHeartBroken,
	}
	//=============================================
	[SerializeField]
	private Vector3 lookPoint;
	/// <summary>
	/// Stage-space copy of lookPoint, refreshed by _ResetPoints.
	/// </summary>
	private Vector3 lookPointOnGame;

	[SerializeField]
	private Vector3 visitorsCenter;
	private Vector3 visitorCenterOnGame;

	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public VisitorDefine[] visitorDefines;

	[SerializeField]
	public Vector3[] performerWaitingPoint;

	[SerializeField]
	public Performance[] performances;
	/// <summary>
	/// Shuffle bag over performances; selectedPerformance is the next position to take, and
	/// reaching Count triggers a reshuffle.
	/// </summary>
	private List<Performance> shufflePerfomances;
	private int selectedPerformance;
	/// <summary>
	/// Chosen but not yet started; recruitment is sized from its startPoint, and it is cleared when
	/// the show starts so no new performer can join.
	/// </summary>
	private Performance nextPerformance;
	/// <summary>
	/// Non-null only while a performance runs; it blocks AssignPerformer and stops the visitor
	/// layout from shrinking.
	/// </summary>
	private Performance nowPerformance;

	/// <summary>
	/// Set true by _StartPerformance; nothing in this class sets it back to false.
	/// </summary>
	public bool EntryPerformer = false;
	
	public class PerformerParam
	{
		public Vector3 point;
	}

	[SerializeField]
	public float minVisitorActionInterval = 3;

	[SerializeField]
	public float maxVisitorActionInterval = 5;

	[SerializeField]
	public Vector3[] perfomerInRoute;
	[SerializeField]
	public Vector3[] perfomerOutRoute;
	[SerializeField]
	public Vector3[] perfomerLastPoint;

	[SerializeField]
	public Vector3[] perfomerRepeatRoute;

	[SerializeField]
	public GameObject[] micstands;

	[SerializeField]
	public Vector3 micstandOffset;

	[SerializeField]
	public GameObject[] lightObjects;

	[SerializeField]
	public float lightUpFrequency;

	[SerializeField]
	protected List<SoundManager.SE> tapSE;

	[SerializeField]
	protected List<SoundManager.SE> actionSE;

	[SerializeField]
	private Renderer objectRenderer;

	[SerializeField]
	private int maxVisitor = 28;

	private List<Performer> performers = new List<Performer>();

	[SerializeField]
	private float summonPerfoermerInterval = 1f;

	/// <summary>
	/// Together these hold one node per wait point of the layout at visitorDefineIndex, after
	/// _ResetVisitorIndex has run.
	/// </summary>
	private LinkedList<Visitor> freeVisitorList = new LinkedList<Visitor>();
	private LinkedList<Visitor> visitorList = new LinkedList<Visitor>();
	int visitorDefineIndex;

	//=========================================================================
	public override Vector3[] GetEntryPoints()
	{
		// Entry points are stored unturned and mirrored by RevisionTurn for the stage's current
		// turn.
		return RevisionTurn(entryPoints);
	}
	//-------------------------------------------------------------------------
	public override bool IsBusy()
	{
		// The busy checks always report false, so the IsAllBusy test in IsUsable never rejects a
		// character.
		return false;
	}
	//-------------------------------------------------------------------------
	public override bool IsAllBusy()
	{
		return false;
	}
	//-------------------------------------------------------------------------
	public override bool IsPlayingAnimation()
	{
		return false;
	}
	//-------------------------------------------------------------------------
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return false;
	}
	//-------------------------------------------------------------------------
	public override bool IsAnimationEnable()
	{
		// Stage animation is allowed only while no performer is registered.
		return performers.Count <= 0;
	}
	//-------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		// Points are cached before Start launches the routine; setting selectedPerformance to
		// Count makes the first pick shuffle the list.
		this._ResetPoints();
		this.shufflePerfomances = new List<Performance>(this.performances);
		this.selectedPerformance = shufflePerfomances.Count;

		// Each slot is replaced by the child named "micstand" plus the index, which must exist,
		// and is scaled to zero; a zero scale is how the other micstand methods recognise a hidden
		// stand.
		for (int i = 0; i < micstands.Length; i++)
		{
			Transform t = transform.FindChild("micstand" + i);
			micstands[i] = t.gameObject;
			t.localScale = Vector3.zero;
		}
	}
	//-------------------------------------------------------------------------
	protected override void OnChangePosition()
	{
		this._ResetPoints();
	}
	//-------------------------------------------------------------------------
	protected override void OnChangeTurn()
	{
		this._ResetPoints();
	}
	//-------------------------------------------------------------------------
	private void _ResetPoints()
	{
		foreach (var define in this.visitorDefines)
		{
			var points = define.waitPoints;
			// The cached array is reused unless it is null or too short.
			if (define.waitPointsOnGame == null || define.waitPointsOnGame.Length < points.Length)
			{
				define.waitPointsOnGame = new Vector3[points.Length];
			}
			var onGames = define.waitPointsOnGame;
			for (int i = 0; i < points.Length; i++)
			{
				var point = points[i];
				// A point at y = 200 gets 0.2 added to z, so higher points end up with a slightly
				// larger z than lower points at the same z.
				point.z += point.y * 0.001f;
				onGames[i] = TransformPoint(point);
			}
		}

		this.lookPointOnGame = TransformPoint(this.lookPoint);
		this.visitorCenterOnGame = TransformPoint(this.visitorsCenter);
	}
	//-------------------------------------------------------------------------
	public Vector3 GetLookPoint()
	{
		return this.lookPointOnGame;
	}
	//-------------------------------------------------------------------------
	public int GetVisitors()
	{
		return this.visitorList.Count;
	}
	//-------------------------------------------------------------------------
	public List<Performer> GetPerformers()
	{
		return this.performers;
	}
	//-------------------------------------------------------------------------
	public bool ExistVisitor()
	{
		return (visitorList.Count > 0);
	}
	//-------------------------------------------------------------------------
	public Vector3 GetVisitorCenter()
	{
		return this.visitorCenterOnGame;
	}
	//-------------------------------------------------------------------------
	public override void TapAction()
	{
		int index = Random.Range(0, this.tapSE.Count);
		SoundManager sm = SoundManager.GetInstance();
		sm.Play(this.tapSE[index]);
	}
	//-------------------------------------------------------------------------
	public void PlaySE()
	{
		int index = Random.Range(0, actionSE.Count);
		// The index is drawn every call, but the sound plays only while the stage renderer is
		// visible to some camera.
		if (objectRenderer.isVisible)
		{
			SoundManager.GetInstance().Play(actionSE[index]);
		}
	}
	//-------------------------------------------------------------------------
	private void Start()
	{
		StartCoroutine(this._Routine());
	}
	//-------------------------------------------------------------------------
	public GameObject SetActiveMicstand(Performer performer)
	{
		int index = performer.index;
		// Returns null when there is no stand for this performer or the running performance has no
		// micstand entry for it.
		if (micstands.Length <= index || (nowPerformance != null && nowPerformance.micstandEnable.Length <= index))
		{
			return null;
		}

		var stand = micstands[index];

		bool enable = nowPerformance != null ? nowPerformance.micstandEnable[index] : false;
		// Scale x above 0.01 is treated as "shown", since Awake zeroes the scale and the show and
		// hide animations change it.
		var isActive = stand.transform.localScale.x > 0.01f;
		// Already in the wanted state; hiding is left to SetInactiveMicstand, so a shown stand
		// that should be hidden is also returned unchanged.
		if (isActive == enable)
		{
			return stand;
		}

		if (enable)
		{
			// The stand is placed at the performer's start point plus the offset, mirrored for the
			// current turn, before the show animation runs.
			stand.transform.localPosition = RevisionTurn(nowPerformance.startPoint[index] + this.micstandOffset);
			stand.animation.Play("MicstandShow");
		}
		return stand;
	}
	//-------------------------------------------------------------------------
	public void SetInactiveMicstand(GameObject micstand)
	{
		if (micstand == null)
		{
			return;
		}

		var anim = micstand.animation;
		var playIn = anim.IsPlaying("MicstandShow");
		// A stand still playing its show animation counts as shown, so the hide animation can
		// interrupt it.
		var isActive = micstand.transform.localScale.x > 0.01f || playIn;
		if (isActive)
		{
			anim.Play("MicstandHide");
		}
	}
	//-------------------------------------------------------------------------
	public void SetActiveLightObject()
	{
		foreach (var obj in lightObjects)
		{
			obj.SetActive(true);
		}
	}
	//-------------------------------------------------------------------------
	public void SetInactiveLightObject()
	{
		foreach (var obj in lightObjects)
		{
			obj.SetActive(false);
		}
	}
	//-------------------------------------------------------------------------
	private IEnumerator _Routine()
	{
		// The performance is chosen before recruiting, because _SummonPerformer and
		// AssignPerformer size recruitment from nextPerformance.
		Performance performance = this._SetNextPerformance();
		while (true)
		{
			while (this.objManager == null || false == this.objManager.IsFixed())
			{
				yield return null;
			}

			//ステージに誰もかまってなかったら誰か来てくれるまで待つ
			while (this.visitorList.Count == 0 && this.performers.Count == 0)
			{
				yield return null;
			}

			bool reset = false;
			// Recruiting lasts until there are as many performers as start points and every one of
			// them is in the Wait state.
			while (this.performers.Count < performance.startPoint.Length || !this._IsAllWait())
			{
				//要求者がいなくなったら次を選んでリセット
				if (this.visitorList.Count == 0 && this.performers.Count == 0)
				{
					performance = this._SetNextPerformance();
					reset = true;
					break;
				}

				// Accumulates frame time for the timed summons below; it is reset on each pass of
				// the outer loop.
				float summonInterval = 0;
				//始めの3人(猫歩きしてるみたいだからもうちょっと早く出す)
				for (int i = 0; i < 3; i++)
				{
					//ひとり召喚する
					this._SummonPerformer();

					//少し待つ
					yield return new WaitForSeconds(2.0f);
				}

				//訪問者を召喚する
				this._SummonVisitor();


				// If the start points fill or the performers reach Wait during the three timed
				// summons above, this inner loop is skipped.
				while (this.performers.Count < performance.startPoint.Length || !this._IsAllWait())
				{
					//要求者がいなくなったら次を選んでリセット
					if (this.visitorList.Count == 0 && this.performers.Count == 0)
					{
						performance = this._SetNextPerformance();
						reset = true;
						break;
					}

					//一定時間ごとに出演者を召喚する
					if (summonInterval > this.summonPerfoermerInterval)
					{
						//ひとり召喚する
						this._SummonPerformer();

						// Subtracting keeps the leftover: with a 1 s interval and 1.02 s
						// accumulated, one performer is summoned and 0.02 s carries over; at most
						// one summon happens per frame.
						summonInterval -= this.summonPerfoermerInterval;
					}

					//待ち時間加算
					summonInterval += Time.deltaTime;


					yield return null;
				}

				// The break only leaves the inner loop, so the reset flag has to be checked again
				// here, and again after the outer loop.
				if (reset)
				{
					break;
				}

				//表演者の到着を待つ。たまにバグって来ない子がいるので最大待ち時間を設ける
				float wait = 8;
				while (this.GetGotoDecopartsChara() > 0 && wait > 0)
				{
					wait -= Time.deltaTime;
					yield return null;
				}
			}

			if (reset)
			{
				continue;
			}

			// With nextPerformance null, AssignPerformer rejects new cats, IsMaxPerformer is true
			// and FullPerformer is false for the whole show.
			this.nextPerformance = null;
			this.nowPerformance = performance;
			//出演者に指示を送る
			this._StartPerformance(performance);

			//状態を切り替えている瞬間に間に合わせ訪問者を最新にしておく
			this._SummonVisitor();



			//パフォーマンス状態となる
			var performanceState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.NowPerformance;
			// The states are captured now, so the exit wait below still sees performers that
			// ReleasePerformer later removes from the list.
			var performerStates = this.performers.Select(performer =>
				{
					return performer.state;

				}).ToList();

			//パフォーマンスが終わるまで待つ
			var existVisitor = this.visitorList.Count > 0;
			// _IsAll is false for an empty list, so the wait also ends once every performer has
			// been released.
			while (this._IsAll(performanceState))
			{
				//見てくれてたお客さんがいなくなったら終わる
				if (existVisitor && this.visitorList.Count == 0)
				{
					this._AbortPerformance();
					break;
				}
				yield return null;
			}

			// Random.Range(0, 100) yields 0..99, so 70 of the 100 values give an encore.
			var encore = Random.Range(0, 100) < 70;
			if (encore)
			{ 
				this._EncorePerformer();
			}

			//演者が途中で他の板に取られたら終わり
			if (false == this.IsPerformerAbort() && this.objManager.IsFixed())
			{
				const float MIN_GLAD_TIME = 6f;
				const float MAX_GLAD_TIME = 8f;
				float gladTime = Random.Range(MIN_GLAD_TIME, MAX_GLAD_TIME);

				float t = 0f;

				while (t < gladTime)
				{
					if (false == this.objManager.IsFixed())
						break;
					this.PlayCheerSE();		//演者と合わせ定期再生
					this.ActionVisitor(VisitorAction.Glad, 0.5f);
					yield return null;

					t += Time.deltaTime;
				}

			}

			// Without an encore the visitors are told to quit, and the loop waits until every
			// captured performer state reports QuitState; with an encore this is skipped and the
			// next performance is chosen at once.
			if (false == encore)
			{
				this._ExitVisitor();

				//出演者の退場を待つ
				while (performerStates.All(state => state.QuitState) == false)
				{
					yield return null;
				}
			}

			this.nowPerformance = null;

			//次の選択肢を選ぶ
			performance = this._SetNextPerformance();
		}
	}
	//-------------------------------------------------------------------------
	private Performance _SetNextPerformance()
	{
		return this.nextPerformance = this._GetRandomPerformance();
	}
	//-------------------------------------------------------------------------
	public void PlayStageBGM()
	{
		// Does nothing unless a performance with BGM is running; otherwise it turns the lights on
		// and passes the performance's track to the base PlayBGM through the bgm field.
		if (this.nowPerformance == null || this.nowPerformance.enabledBgm == false)
		{
			return;
		}
		SetActiveLightObject();


		this.bgm = nowPerformance.playBGM;
		PlayBGM();
	}
	//-------------------------------------------------------------------------
	public void StopStageBGM()
	{
		// Mirror of PlayStageBGM: lights off, a random action sound, then the music stops.
		if (this.nowPerformance == null || this.nowPerformance.enabledBgm == false)
		{
			return;
		}

		SetInactiveLightObject();
		PlaySE();
		StopBGM();
	}
	//-------------------------------------------------------------------------
	public void PlayCheerSE()
	{
		// Silent unless the stage is fixed and at least one visitor is present.
		if (this.objManager.IsFixed() == false)
			return;

		//訪問者がいなかったら音を鳴らさない
		if (this.visitorList.Count == 0)
			return;

		var seNames = new SoundManager.SE[]
		{
			SoundManager.SE.CatVoice1,
			SoundManager.SE.CatVoice2,
			SoundManager.SE.CatVoice3,
			SoundManager.SE.CatVoice4,
			SoundManager.SE.CatVoice5,
		};

		var se = seNames[Random.Range(0, seNames.Length)];

		var sm = SoundManager.GetInstance();
		// Only a replay of the same voice is skipped; a different voice can overlap the one still
		// playing.
		if (sm.IsPlayingSE(se) == false)
		{
			//前の拍手の音が終わってなかったら鳴らさない
			sm.Play(se);
		}
	}
	//-------------------------------------------------------------------------
	private Performance _GetRandomPerformance()
	{
		// Each performance is used once per cycle: with three of them, positions 0, 1 and 2 are
		// taken, and then the list is reshuffled.
		if (this.shufflePerfomances.Count <= this.selectedPerformance)
		{
			ArrayUtility_.Shuffle<Performance>(this.shufflePerfomances);
			this.selectedPerformance = 0;
		}
		return this.shufflePerfomances[this.selectedPerformance++];
	}
	//-------------------------------------------------------------------------
	public bool NowPerformance
	{
		get
		{
			return this.nowPerformance != null;
		}
	}
	//-------------------------------------------------------------------------
	private void _EncorePerformer()
	{
		foreach (var performer in this.performers)
		{
			performer.state.Encore();
		}
	}
	//-------------------------------------------------------------------------
	public Performer AssignPerformer(Character chara, CharacterState_Decoparts_FunassyiStagePerfomer state)
	{
		// Rejected during a show, or when nextPerformance already has a performer for every start
		// point; the new performer's index is the current count.
		if (this.nowPerformance != null)
		{
			return null;
		}

		if (this.nextPerformance == null || this.nextPerformance.startPoint.Length <= this.performers.Count)
		{
			return null;
		}

		var performer = new Performer();
		performer.state = state;
		performer.chara = chara;
		performer.index = performers.Count;
		this.performers.Add(performer);
		return performer;
	}
	//-------------------------------------------------------------------------
	public void NotifyLeave(CharacterState_Decoparts_FunassyiStagePerfomer state)
	{
		// Forwards the leave notice to every other performer state.
		foreach (var obj in this.performers)
		{
			if (obj.state != state)
			{
				obj.state.NotifyLeave(state);
			}
		}
	}
	//-------------------------------------------------------------------------
	public void ReleasePerformer(Performer performer)
	{
		// Renumbers to keep the indices contiguous: removing index 1 from [0, 1, 2] turns the old
		// 2 into 1, which changes that performer's wait point, start point and micstand.
		this.performers.Remove(performer);
		for (int i = 0; i < performers.Count; i++)
		{
			this.performers[i].index = i;
		}
	}
	//-------------------------------------------------------------------------
	private void _StartPerformance(Performance performance)
	{
		foreach (var performer in this.performers)
		{
			performer.state.StartPerformance(performance);
		}

		this.EntryPerformer = true;
	}
	//-------------------------------------------------------------------------
	private void _AbortPerformance()
	{
		foreach (var performer in this.performers)
		{
			performer.state.AbortPerformance = true;
		}
	}
	//-------------------------------------------------------------------------
	public bool IsPerformerAbort()
	{
		// No running performance means nothing to abort.
		if (this.nowPerformance == null)
		{
			return false;
		}

		return this.performers.Any(perfoermer => perfoermer.state.AbortPerformance);
	}
	//-------------------------------------------------------------------------
	public bool IsAllStandby()
	{
		return this._IsAll(CharacterState_Decoparts_FunassyiStagePerfomer.ac.StandBy);
	}
	//-------------------------------------------------------------------------
	private bool _IsAllWait()
	{
		return this._IsAll(CharacterState_Decoparts_FunassyiStagePerfomer.ac.Wait);
	}
	//-------------------------------------------------------------------------
	private bool _Any(CharacterState_Decoparts_FunassyiStagePerfomer.ac state)
	{
		if (this.performers.Count == 0)
		{
			return false;
		}

		// Compares for equality, whereas _IsAll tests flag bits.
		return this.performers.Any(performer => performer.state.PerformerState == state);
	}
	//-------------------------------------------------------------------------
	private bool _IsAll(CharacterState_Decoparts_FunassyiStagePerfomer.ac state)
	{
		if (this.performers.Count == 0)
		{
			return false;
		}

		// Treats the state as flags, so a mask can match any of several states; an empty performer
		// list gives false rather than true.
		return this.performers.All(performer => (performer.state.PerformerState & state) != 0);
	}
	//-------------------------------------------------------------------------
	public Vector3 GetPerformerWaitPoint(Performer performer)
	{
		// The index picks the wait point, converted with TransformPoint.
		return this.TransformPoint(this.performerWaitingPoint[performer.index]);
	}
	//-------------------------------------------------------------------------
	public bool FullPerformer(Performer performer)
	{
		if (this.nextPerformance == null)
		{
			return false;
		}
		// True when the performer's index is past the number of start points the upcoming
		// performance needs.
		return this.nextPerformance.startPoint.Length <= performer.index;
	}
	//-------------------------------------------------------------------------
	public bool IsSinger(Performer performer)
	{
		if (this.nowPerformance == null || this.nowPerformance.singer == null || this.nowPerformance.singer.Length <= performer.index)
		{
			return false;
		}
		return this.nowPerformance.singer[performer.index];
	}
	//-------------------------------------------------------------------------
	private void ActionVisitor(VisitorAction action, float period)
	{
		// One time value is computed from the period and shared by all visitors; visitors without
		// a state are skipped.
		var time = GameController.GetAfterTime(period);
		foreach (var visitor in this.visitorList)
		{
			if (visitor.state != null)
			{
				visitor.state.Action(action, time);
			}
		}
	}
	//-------------------------------------------------------------------------
	#region visitor
	private LinkedListNode<Visitor> _CreateVisitor(int index)
	{
		Visitor visitor = new Visitor();
		visitor.index = index;
		// The node is created once and stays with this visitor for its whole life.
		visitor.node = new LinkedListNode<Visitor>(visitor);
		return visitor.node;
	}
	//-------------------------------------------------------------------------
	private void _ResetVisitorIndex()
	{
		// Makes the total node count match the current layout's wait points; captureCount counts
		// both used and free nodes.
		var length = this.visitorDefines[this.visitorDefineIndex].waitPoints.Length;
		var captureCount = this.visitorList.Count + this.freeVisitorList.Count;
		if (captureCount == length)
		{
			return;
		}

		// Growing assumes the existing indices are 0..captureCount-1: 3 used plus 2 free against 8
		// points adds free nodes 5, 6 and 7.
		if (captureCount < length)
		{
			for (int i = captureCount; i < length; i++)
			{
				this.freeVisitorList.AddLast(this._CreateVisitor(i));
			}
		}
		else
		{
			// Shrinking keeps the order of the active visitors but packs their indices: active
			// indices 2, 7 and 9 against a 5-point layout become 0, 1 and 2, with new free nodes 3
			// and 4.
			var visitors = new Visitor[this.visitorList.Count];
			int i = 0;
			foreach (var visitor in this.visitorList)
			{
				visitors[i++] = visitor;
			}
			System.Array.Sort(visitors, new VisitorCompare());

			for (int j = 0; j < visitors.Length; j++)
			{
				visitors[j].index = j;
			}

			//歯が抜けてるところを預かる
			this.freeVisitorList.Clear();
			for (int j = visitors.Length; j < length; j++)
			{
				this.freeVisitorList.AddLast(this._CreateVisitor(j));
			}
		}
	}
	//-------------------------------------------------------------------------
	public Visitor AssignVisitor(Character chara, CharacterState_Decoparts_FunassyiStage state)
	{
		// Returns null at capacity; the first visitor restarts from layout 0, otherwise
		// _ResizeVisitor first makes sure a free slot exists.
		int count = this.visitorList.Count;
		if (this.maxVisitor <= count)
		{
			return null;
		}

		if (count == 0)
		{
			this.visitorDefineIndex = 0;
			this._ResetVisitorIndex();
		}
		else
		{
			// _ResizeVisitor runs with the count from before this visitor is added, and its <=
			// test guarantees that the layout has more points than that count.
			this._ResizeVisitor();
		}

		var node = this.freeVisitorList.First;
		this.freeVisitorList.RemoveFirst();

		this.visitorList.AddLast(node);

		node.Value.chara = chara;
		node.Value.state = state;

		return node.Value;
	}
	//-------------------------------------------------------------------------
	public void ReleaseVisitor(Visitor visitor)
	{
		if (visitor != null)
		{
			var node = visitor.node;

			// References are dropped before the node returns to the free list; the smaller crowd
			// may then switch to a smaller layout.
			visitor.state = null;
			visitor.chara = null;

			this.visitorList.Remove(node);
			this.freeVisitorList.AddLast(node);

			this._ResizeVisitor();
		}
	}
	//-------------------------------------------------------------------------
	private void _ResizeVisitor()
	{
		var count = this.visitorList.Count;
		var prevIndex = this.visitorDefineIndex;
		// Shrinking happens only between shows, so watching visitors are not moved
		// mid-performance; it steps down while the previous layout still fits the count.
		if (this.nowPerformance == null)
		{
			while (this.visitorDefineIndex > 0 && count <= this.visitorDefines[this.visitorDefineIndex - 1].waitPoints.Length)
			{
				this.visitorDefineIndex--;
			}
		}

		// Grows while the layout has no point beyond the count: with layout sizes 4, 10 and 28 and
		// a count of 4 at layout 0, 4 <= 4 moves to layout 1.
		while (this.visitorDefines[this.visitorDefineIndex].waitPoints.Length <= count && count < this.maxVisitor)
		{
			this.visitorDefineIndex++;
		}

		// Slots are renumbered only when the layout actually changed.
		if (prevIndex != this.visitorDefineIndex)
		{
			this._ResetVisitorIndex();
		}
	}
	//-------------------------------------------------------------------------
	public void _ExitVisitor()
	{
		foreach (var visitor in this.visitorList)
		{
			visitor.state.Quit();
		}
	}
	//-------------------------------------------------------------------------
	public Vector3 GetVisitorPosition(Visitor visitor)
	{
		// The position depends on the current layout, so a visitor's spot moves when
		// _ResizeVisitor switches layouts.
		return this.visitorDefines[this.visitorDefineIndex].waitPointsOnGame[visitor.index];
	}
	#endregion
	//-------------------------------------------------------------------------
	private void _SummonVisitor()
	{

		//訪問者が満員なら招集しない
		if (visitorList.Count >= maxVisitor)
			return;


		// Calls nearby free-walking cats, excluding current visitors and performers, and sends
		// each to the stage without a target point.
		var cats = CatController.GetNearFreeWalkCat(this.transform.localPosition, 64, visitorList.Select(visitor => visitor.chara).Union(this.performers.Select(performer => performer.chara)).ToArray(), true);
		foreach (var cat in cats)
		{
			cat.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(this.objManager));
		}
	}
	//-------------------------------------------------------------------------
	private void _SummonPerformer()
	{
		if (this.IsMaxPerformer())
		{
			return;
		}

		//固定されていなかったら来ない
		if (this.objManager == null || this.objManager.IsFixed() == false)
		{
			return;
		}
		var cats = CatController.GetNearFreeWalkCat(this.transform.localPosition, Random.Range(2, 4), visitorList.Select(visitor => visitor.chara).Union(this.performers.Select(performer => performer.chara)).ToArray(), true);

		// If no free cats were found but performer seats remain, current visitors become the
		// candidates.
		if (cats.Length <= 0)
		{
			//パフォーマーが足りないならいつでも呼ぶ
			if (this.performers.Count < this.nextPerformance.startPoint.Length)
			{
				cats = this.visitorList.Select(visitor => visitor.chara).ToArray();
				if (cats.Length <= 0)
				{
					return;
				}
			}
			else
			{
				return;
			}
		}

		var index = this.performers.Count;
		// Only open seats get a wait point: with 4 start points, 1 performer and 5 cats, count is
		// min(5, 3) = 3, and those three go to wait points 1 to 3.
		var count = Mathf.Max(0, Mathf.Min(cats.Length, this.nextPerformance.startPoint.Length - index));

		for (int i = 0; i < count; i++)
		{
			Vector3? point = RevisionTurn(this.performerWaitingPoint[i + index]);
			cats[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(this.objManager, point));
		}

		// Leftover cats are sent as plain arrivals without a point, but only while visitor room
		// remains.
		if (this.visitorList.Count < this.maxVisitor)
		{
			for (int i = count; i < cats.Length; i++)
			{
				cats[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(this.objManager));
			}
		}

	}
	//-------------------------------------------------------------------------
	private bool IsMaxPerformer()
	{
		// With no upcoming performance there is nothing to recruit for.
		if (this.nextPerformance == null)
		{
			return true;
		}
		return this.performers.Count >= this.nextPerformance.startPoint.Length;
	}
	//-------------------------------------------------------------------------
	protected override Param IsUsable(Character chara)
	{
		if (this.IsAllBusy())
		{
			return null;
		}

		// Only characters with no state or in GotoDecoparts may use the stage.
		if (chara.CurrentState != null && chara.CurrentState.State != CharacterState.GotoDecoparts)
		{
			return null;
		}

		// The character's offset from the stage is unturned and checked against performer wait
		// points first, then entry points; the first point within ENTRY_DISTANCE_LIMIT_SQR decides
		// between the performer state and the visitor state.
		Vector3 pos = this.RevisionTurn(chara.transform.localPosition - this.transform.localPosition);
		Vector3[][] lists = new Vector3[][] { this.performerWaitingPoint, this.entryPoints };
		CharacterState[] states = new CharacterState[] { CharacterState.Decoparts_FunassyiStagePerfomer, CharacterState.Decoparts_FunassyiStage };
		for (int i = 0; i < lists.Length; i++)
		{
			if (lists[i] == null)
			{
				continue;
			}

			foreach (var detectPos in lists[i])
			{
				if ((detectPos - pos).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR)
				{
					continue;
				}

				RoutineParam param = new RoutineParam();
				return this.CreateParam(states[i], param);
			}
		}

		return null;
	}
}
