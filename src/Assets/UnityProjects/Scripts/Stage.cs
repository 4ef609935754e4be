/*
 * Runs a repeating show: a coroutine waits until the object manager is fixed and someone is
 * present, recruits nearby free-walking cats as performers up to the chosen performance's start
 * point count, gathers visitors, starts the show and watches it through encore, cheering and exit.
 * Characters take roles through AssignPerformer and AssignVisitor and give them back through
 * ReleasePerformer and ReleaseVisitor. Visitors live in pooled linked-list nodes whose index
 * selects a wait point in the current VisitorDefine. That define grows or shrinks with the visitor
 * count. Wait points, the look point and the visitor center are cached in game coordinates by
 * _ResetPoints on each position or turn change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Stage : DecopartsManager
{
    [System.Serializable]
    public class VisitorDefine
    {
        public Vector3[] waitPoints;
        /// <summary>
        /// Game-space copy of waitPoints, rebuilt by _ResetPoints; it is not serialized.
        /// </summary>
        [System.NonSerialized][HideInInspector] public Vector3[] waitPointsOnGame;
    }

    [SerializeField] private Vector3 lookPoint;          // 見る座標
    [SerializeField] private Vector3 visitorsCenter;
    [SerializeField] public Vector3[] entryPoints;      // 入場座標一覧
    [SerializeField] public VisitorDefine[] visitorDefines;      // 見物客の定義
    [SerializeField] public Vector3[] performerWaitingPoint;      // 出演者の控室の位置
    [SerializeField] public Vector3[] perfomerInRoute;// 出演者のステージへの入場ルート
    [SerializeField] public Vector3[] perfomerOutRoute;// 出演者のステージからの退場ルート
    [SerializeField] public Vector3[] perfomerLastPoint;// 出演者のステージからの退場ルート
    [SerializeField] public Vector3[] perfomerRepeatRoute;// 出演者のアンコールルート
    [SerializeField] public float minVisitorActionInterval = 3f;
    [SerializeField] public float maxVisitorActionInterval = 5f;
    /// <summary>
    /// Caps visitorList and also stops _ResizeVisitor from stepping to a larger define.
    /// </summary>
    [SerializeField] private int maxVisitor = 28;
    [SerializeField] private float summonPerfoermerInterval = 1f;
    [SerializeField] public GameObject[] micstands;
    [SerializeField]
    public Vector3 micstandOffset;
    private Vector3 lookPointOnGame;
    private Vector3 visitorCenterOnGame;

    private List<Performer> performers = new List<Performer>();
    /// <summary>
    /// Pool of unused visitor nodes; together with visitorList it holds as many nodes as the
    /// current define has wait points.
    /// </summary>
    private LinkedList<Visitor> freeVisitorList = new LinkedList<Visitor>();
    private LinkedList<Visitor> visitorList = new LinkedList<Visitor>();
    /// <summary>
    /// Index into visitorDefines that decides which wait point set visitors use.
    /// </summary>
    private int visitorDefineIndex;

    [SerializeField] public Performance[] performances;
    /// <summary>
    /// Working copy of performances, reshuffled each time selectedPerformance runs past its end.
    /// </summary>
    private List<Performance> shufflePerfomances;
    private int selectedPerformance;
    /// <summary>
    /// Performance being recruited for; set by _SetNextPerformance and cleared when the show
    /// starts.
    /// </summary>
    private Performance nextPerformance;
    private Performance nowPerformance;    // これが非nullの場合はパフォーマンス中
    public bool EntryPerformer;

    // 入り口を取得（オブジェクト管理側から優先度降順で呼ばれます）
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

	public override bool IsBusy() {
		return false;
	}

	public override bool IsAllBusy() {
		return false;
	}

	public override bool IsPlayingAnimation() {
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return false;
	}

    public override bool IsAnimationEnable()
    {
        return performers.Count <= 0;
    }

    protected override void Awake()
    {
        base.Awake();

        // Points are cached first so later lookups read game coordinates. Mic stands are found as
        // children "micstand0", "micstand1", … and scaled to zero, which SetActiveMicstand reads
        // as hidden.
        _ResetPoints();
        shufflePerfomances = new List<Performance>(performances);
        // Starting at Count makes the first _GetRandomPerformance call shuffle.
        selectedPerformance = shufflePerfomances.Count;

        for (var i = 0; i < micstands.Length; i++)
        {
            var trf = transform.Find("micstand" + i);
            micstands[i] = trf.gameObject;
            trf.localScale = Vector3.zero;
        }
    }

    protected override void OnChangePosition()
    {
        _ResetPoints();
    }

    protected override void OnChangeTurn()
    {
        _ResetPoints();
    }

    private void _ResetPoints()
    {
        foreach (var visitor in visitorDefines)
        {
            var waitPoints = visitor.waitPoints;
            if (visitor.waitPointsOnGame == null ||
                visitor.waitPointsOnGame.Length < waitPoints.Length)
            {
                // The array is reused when it is already large enough and replaced only when it is
                // too short.
                visitor.waitPointsOnGame = new Vector3[waitPoints.Length];
            }
            var waitPointsOnGame = visitor.waitPointsOnGame;
            for (var i = 0; i < waitPoints.Length; ++i)
            {
                var waitPoint = waitPoints[i];
                // Each point's z is raised by y × 0.001 before transforming; for example, y = 10
                // adds 0.01 to z.
                waitPoint.z += waitPoint.y * 0.001f;
                waitPointsOnGame[i] = TransformPoint(waitPoint);
            }
        }

        lookPointOnGame = TransformPoint(lookPoint);
        visitorCenterOnGame = TransformPoint(visitorsCenter);
    }

    public Vector3 GetLookPoint()
    {
        return lookPointOnGame;
    }

    public int GetVisitors()
    {
        return visitorList.Count;
    }

    public List<Performer> GetPerformers()
    {
        return performers;
    }

    public bool ExistVisitor()
    {
        return visitorList.Count > 0;
    }

    public Vector3 GetVisitorCenter()
    {
        return visitorCenterOnGame;
    }

	public override void TapAction() {
		if( transform.name == "FUNASSYISTAGE" ) {
			// Random.Range with ints excludes the maximum, so 0..12 picks one of 13 clips evenly.
			switch( UnityEngine.Random.Range(0,13)) {
			case 0:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi01 );
				break;
			case 1:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi02 );
				break;
			case 2:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi03 );
				break;
			case 3:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi04 );
				break;
			case 4:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi05 );
				break;
			case 5:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi06 );
				break;
			case 6:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi07 );
				break;
			case 7:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi08 );
				break;
			case 8:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi09 );
				break;
			case 9:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi10 );
				break;
			case 10:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi11 );
				break;
			case 11:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi12 );
				break;
			case 12:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi13 );
				break;
			}
		}	
	}

	public void PlaySE() {
		if( transform.name == "FUNASSYISTAGE" ) {
			// Picks one of three clips: 01, 11 or 12.
			switch( UnityEngine.Random.Range(0,3)) {
			case 0:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi01 );
				break;
			case 1:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi11 );
				break;
			case 2:
				EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Funassyi12 );
				break;
			}
		}
	}

    private void Start()
    {
        StartCoroutine(_Routine());
    }

    public GameObject SetActiveMicstand(Performer performer)
    {
        var index = performer.index;
        // Returns null when the performer's slot has no mic stand, or when the current
        // performance's micstandEnable array does not cover that slot.
        if (micstands.Length <= index ||
            (nowPerformance != null && nowPerformance.micstandEnable.Length <= index))
        {
            return null;
        }
        var micstand = micstands[index];
        var enabled = (nowPerformance != null ? nowPerformance.micstandEnable[index] : false);
        // A stand counts as shown once its x scale exceeds 0.01.
        var laused = (micstand.transform.localScale.x > 0.01f);
        // Nothing is done when the shown state already matches the wanted one. A shown stand that
        // should be hidden is also left as is here; SetInactiveMicstand hides it.
        if (laused == enabled)
        {
            return micstand;
        }
        if (enabled)
        {
            micstand.transform.localPosition = RevisionTurn(nowPerformance.startPoint[index] + micstandOffset);
            micstand.animation.Play("MicstandShow");
        }
        return micstand;
    }

    public void SetInactiveMicstand(GameObject micstand)
    {
        if (micstand == null)
        {
            return;
        }

        var animation = micstand.animation;
        var isPlayingSow = animation.IsPlaying("MicstandShow");
        // A stand still playing its show animation counts as shown even at tiny scale, so the hide
        // animation starts anyway.
        var laused = (micstand.transform.localScale.x > 0.01f) || isPlayingSow;
        if (laused)
        {
            animation.Play("MicstandHide");
        }
    }

    private IEnumerator _Routine()
    {
        var performance = _SetNextPerformance();
        while (true)
        {
            while (objManager == null || !objManager.IsFixed())
            {
                yield return null;
            }
            // Stays idle until at least one visitor or performer exists.
            while (visitorList.Count == 0 && performers.Count == 0)
            {
                yield return null;
            }

            // 開始待機位置に出演者がいない場合のみロジックに入る
            var restart = false;
            // Recruiting continues until every start point has a performer and all performers are
            // in the Wait state.
            while (performers.Count < performance.startPoint.Length ||
                !_IsAllWait())
            {
                // 見物人か出演者がいなくなった場合はやり直す
                if (visitorList.Count == 0 && performers.Count == 0)
                {
                    // With nobody left, a new performance is picked and the outer loop starts
                    // over.
                    performance = _SetNextPerformance();
                    restart = true;
                    break;
                }
                var summonInterval = 0f;
                // Three performer summons two seconds apart, then a visitor summon.
                for (int i = 0; i < 3; i++)
                {
                    _SummonPerformer();
                    yield return new WaitForSeconds(2.0f);
                }
                _SummonVisitor();
                while (performers.Count < performance.startPoint.Length ||
                !_IsAllWait())
                {
                    // 見物人か出演者がいなくなった場合はやり直す
                    if (visitorList.Count == 0 && performers.Count == 0)
                    {
                        performance = _SetNextPerformance();
                        restart = true;
                        break;
                    }
                    // 出演者の召喚
                    if (summonInterval > summonPerfoermerInterval)
                    {
                        _SummonPerformer();
                        summonInterval -= summonPerfoermerInterval;
                    }
                    // 開始待機位置に出演者が揃ったら抜ける
                    summonInterval += Time.deltaTime;
                    yield return null;
                }
                if (restart)
                {
                    break;
                }
                // とりあえず待機位置にキャラクターが無くなるまで待つ
                var wait = 8f;
                while (GetGotoDecopartsChara() > 0 && wait > 0f)
                {
                    wait -= Time.deltaTime;
                    yield return null;
                }
            }
            if (restart)
            {
                continue;
            }
            // Clearing nextPerformance stops AssignPerformer, FullPerformer and _SummonPerformer
            // from recruiting. A non-null nowPerformance marks the show as running.
            nextPerformance = null;
            nowPerformance = performance;

            // 開始
            _StartPerformance(performance);
            // 見物人召喚
            _SummonVisitor();

            const CharacterState_Decoparts_StagePerfomer.ae
                performanceState
                    = CharacterState_Decoparts_StagePerfomer.ae.Any_PerformanceMask;
            // States are captured before the show, so performers released later are still waited
            // on at the exit step.
            var performerStates = performers
                .Select(performer => performer.state)
                .ToList();
            // The show is aborted only if visitors were present at its start and all of them have
            // since left.
            var existVisitor = visitorList.Count > 0;
            // _IsAll is false for an empty list, so the loop also ends once every performer has
            // been released.
            while (_IsAll(performanceState))
            {
                if (existVisitor && visitorList.Count == 0)
                {
                    _AbortPerformance();
                    break;
                }
                yield return null;
            }

            // Range(0, 100) < 70 gives a 70% chance of an encore.
            var encore = Random.Range(0, 100) < 70;
            if (encore)
            {
                _EncorePerformer();
            }

            if (!IsPerformerAbort() && objManager.IsFixed())
            {
                // Visitors cheer for 6–8 seconds while the manager stays fixed; this is skipped
                // after an abort.
                var gladTime = Random.Range(6f, 8f);
                // 歓声を上げる
                var t = 0f;
                while (t < gladTime && objManager.IsFixed())
                {
                    PlayCheerSE();
                    ActionVisitor(VisitorAction.Glad, 0.5f);
                    yield return null;
                    t += Time.deltaTime;
                }
            }

            if (!encore)
            {
                // 退場
                _ExitVisitor();
                // Without an encore, visitors are told to quit, then the loop waits until every
                // captured performer state reports QuitState.
                while (!performerStates.All(state => state.QuitState))
                {
                    yield return null;
                }
            }

            nowPerformance = null;
            performance = _SetNextPerformance();
        }
    }

    private Performance _SetNextPerformance()
    {
        // The assignment also stores the result in nextPerformance, which reopens recruitment.
        return nextPerformance = _GetRandomPerformance();
    }

    public void PlayStageBGM()
    {
        if (nowPerformance == null || !nowPerformance.enabledBgm)
        {
            return;
        }

        // Sets the inherited bgm field before the base class plays it.
        bgm = nowPerformance.playBGM;
        PlayBGM();
    }

    public void StopStageBGM()
    {
        if (nowPerformance == null || !nowPerformance.enabledBgm)
        {
            return;
        }

        StopBGM();
    }

    public void PlayCheerSE()
    {
        if (!objManager.IsFixed() || visitorList.Count == 0)
        {
            return;
        }

        var cheerSEs = new[] {
            SoundManager.SE.CatVoice1,
            SoundManager.SE.CatVoice2,
            SoundManager.SE.CatVoice3,
            SoundManager.SE.CatVoice4,
            SoundManager.SE.CatVoice5,
        };
        // Picks one of five voices and skips it if that same voice is already playing.
        var se = cheerSEs[Random.Range(0, cheerSEs.Length)];
        var soundManager = EL_Singleton<SoundManager>.GetInstance();
        if (!soundManager.IsPlayingSE(se))
        {
            soundManager.Play(se);
        }
    }

    private Performance _GetRandomPerformance()
    {
        // Each performance is drawn once per pass. With 3 entries the picks are indices 0, 1, 2,
        // then the list is reshuffled.
        if (shufflePerfomances.Count <= selectedPerformance)
        {
            ArrayUtility_.Shuffle(shufflePerfomances);
            selectedPerformance = 0;
        }
        return shufflePerfomances[selectedPerformance++];
    }

    public bool NowPerformance
    {
        get { return nowPerformance != null; }
    }

    private void _EncorePerformer()
    {
        foreach (var performer in performers)
        {
            performer.state.Encore();
        }
    }

    public Performer AssignPerformer(Character chara, CharacterState_Decoparts_StagePerfomer state)
    {
        // Refused while a show runs or once the next performance's start points are filled.
        if (nowPerformance != null)
        {
            return null;
        }
        if (nextPerformance == null ||
            nextPerformance.startPoint.Length <= performers.Count)
        {
            return null;
        }
        var performer = new Performer();
        performer.state = state;
        performer.chara = chara;
        // The list position is the performer's slot; it indexes startPoint, performerWaitingPoint,
        // singer and micstands.
        performer.index = performers.Count;
        performers.Add(performer);
        return performer;
    }

    public void NotifyLeave(CharacterState_Decoparts_StagePerfomer state)
    {
        foreach (var performer in performers)
        {
            if (performer.state != state)
            {
                // Every performer except the one leaving is told about it.
                performer.state.NotifyLeave(state);
            }
        }
    }

    public void ReleasePerformer(Performer performer)
    {
        performers.Remove(performer);
        // Renumbering keeps slots contiguous. Removing slot 1 of 3 moves the former slot 2 to slot
        // 1, which changes its wait point and mic stand.
        for (var i = 0; i < performers.Count; i++)
        {
            performers[i].index = i;
        }
    }

    private void _StartPerformance(Performance performance)
    {
        foreach (var performer in performers)
        {
            performer.state.StartPerformance(performance);
        }
        EntryPerformer = true;
    }

    private void _AbortPerformance()
    {
        foreach (var performer in performers)
        {
            performer.state.AbortPerformance = true;
        }
    }

    /// <summary>
    /// Outside a performance this is false, whatever the state flags hold.
    /// </summary>
    public bool IsPerformerAbort()
    {
        if (nowPerformance == null)
        {
            return false;
        }
        return performers.Any(
            perfoermer => perfoermer.state.AbortPerformance
        );
    }

    public bool IsAllStandby()
    {
        // Bitmask: a performer counts as standing by when its state is either walking to the stage
        // start or waiting there.
        const CharacterState_Decoparts_StagePerfomer.ae
            StandbyState =
                CharacterState_Decoparts_StagePerfomer.ae.Stanby_WalkToStageStart
                | CharacterState_Decoparts_StagePerfomer.ae.Stanby_WaitToPerformance
            ;
        return _IsAll(StandbyState);
    }

    private bool _IsAllWait()
    {
        return _IsAll(CharacterState_Decoparts_StagePerfomer.ae.Wait);
    }

    /// <summary>
    /// Unlike _IsAll, this compares states for equality instead of testing mask bits.
    /// </summary>
    private bool _Any(CharacterState_Decoparts_StagePerfomer.ae state)
    {
        if (performers.Count == 0)
        {
            return false;
        }
        return performers.Any(
            performer => performer.state.PerformerState == state
        );
    }
    /// <summary>
    /// True only when every performer's state shares at least one bit with the mask; false for an
    /// empty list.
    /// </summary>
    private bool _IsAll(CharacterState_Decoparts_StagePerfomer.ae state)
    {
        if (performers.Count == 0)
        {
            return false;
        }
        return performers.All(
            performer => (performer.state.PerformerState & state) != 0
        );
    }

    public Vector3 GetPerformerWaitPoint(Performer performer)
    {
        return TransformPoint(performerWaitingPoint[performer.index]);
    }

    public bool FullPerformer(Performer performer)
    {
        if (nextPerformance == null)
        {
            return false;
        }
        // True when the performer's slot is beyond the start points of the performance being
        // recruited; false when nothing is being recruited.
        return nextPerformance.startPoint.Length <= performer.index;
    }

    public enum VisitorAction
    {
        None,

        Glad,
        AngryOrHeartBroken,
    }

    public bool IsSinger(Performer performer)
    {
        if (nowPerformance == null ||
            nowPerformance.singer == null ||
            nowPerformance.singer.Length <= performer.index)
        {
            return false;
        }
        return nowPerformance.singer[performer.index];
    }

    private void ActionVisitor(VisitorAction action, float period)
    {
        // One target time is computed for all visitors; visitors whose state was cleared by
        // ReleaseVisitor are skipped.
        var afterTime = GameController.GetAfterTime(period);
        foreach (var visitor in visitorList)
        {
            if (visitor.state != null)
            {
                visitor.state.Action(action, afterTime);
            }
        }
    }

    private LinkedListNode<Visitor> _CreateVisitor(int index)
    {
        var visitor = new Visitor();
        visitor.index = index;
        // The visitor keeps its own node so it can move between lists without a search.
        visitor.node = new LinkedListNode<Visitor>(visitor);
        return visitor.node;
    }

    /// <summary>
    /// Brings the pool size to the current define's wait point count. Growing appends free nodes
    /// with the next indices. Shrinking sorts active visitors by index, renumbers them 0..n-1 and
    /// rebuilds the free nodes after them. For example, active indices 1 and 5 with a 4-point
    /// define become 0 and 1, with free nodes 2 and 3.
    /// </summary>
    private void _ResetVisitorIndex()
    {
        var maxCount = visitorDefines[visitorDefineIndex].waitPoints.Length;
        var currentCount = visitorList.Count + freeVisitorList.Count;
        if (currentCount == maxCount)
        {
            return;
        }
        if (currentCount < maxCount)
        {
            for (var i = currentCount; i < maxCount; ++i)
            {
                freeVisitorList.AddLast(_CreateVisitor(i));
            }
        }
        else
        {
            var visitors = new Visitor[visitorList.Count];
            var p = 0;
            foreach (var visitor in visitorList)
            {
                visitors[p++] = visitor;
            }
            System.Array.Sort(
                visitors,
                new VisitorCompare()
            );
            for (var i = 0; i < visitors.Length; ++i)
            {
                visitors[i].index = i;
            }
            freeVisitorList.Clear();
            for (var i = visitors.Length; i < maxCount; ++i)
            {
                freeVisitorList.AddLast(_CreateVisitor(i));
            }
        }
    }

    private class VisitorCompare : System.Collections.Generic.Comparer<Visitor>
    {
        public override int Compare(Visitor x, Visitor y)
        {
            // Indices are small and non-negative, so subtraction gives a correct ordering.
            return x.index - y.index;
        }
    }

    public Visitor AssignVisitor(Character chara, CharacterState_Decoparts_Stage state)
    {
        var visitorCount = visitorList.Count;
        if (maxVisitor <= visitorCount)
        {
            return null;
        }
        // 見物客最大数が増えるように状態を更新する
        if (visitorCount == 0)
        {
            visitorDefineIndex = 0;
            _ResetVisitorIndex();
        }
        else
        {
            _ResizeVisitor();
        }
        // Resizing steps up whenever the current define is full, so a free node is available here.
        // With 4 points and 4 visitors, the next define is taken before the fifth is placed.
        var node = freeVisitorList.First;
        freeVisitorList.RemoveFirst();
        visitorList.AddLast(node);
        node.Value.chara = chara;
        node.Value.state = state;
        return node.Value;
    }

    public void ReleaseVisitor(Visitor visitor)
    {
        if (visitor != null)
        {
            var node = visitor.node;
            visitor.state = null;
            visitor.chara = null;
            visitorList.Remove(node);
            // The node goes back to the free pool, then the define may shrink to match the smaller
            // count.
            freeVisitorList.AddLast(node);
            _ResizeVisitor();
        }
    }

    public class Visitor
    {
        public LinkedListNode<Visitor> node;
        public int index;
        public Character chara;
        public CharacterState_Decoparts_Stage state;
    }

    private void _ResizeVisitor()
    {
        var visitorCount = visitorList.Count;
        var prevVisitorDefineIndex = visitorDefineIndex;
        // Shrinking happens only between shows, so visitor positions do not shift during a
        // performance. The loop steps down while the count still fits the previous define.
        if (nowPerformance == null)
        {
            // ステージ上の見物人で最大人数を減らす
            while (0 < visitorDefineIndex &&
                   visitorCount <= visitorDefines[visitorDefineIndex - 1].waitPoints.Length)
            {
                --visitorDefineIndex;
            }
        }
        // 見物人で最大人数を増やす
        while (visitorDefines[visitorDefineIndex].waitPoints.Length <= visitorCount &&
               visitorCount < maxVisitor)
        {
            ++visitorDefineIndex;
        }
        if (prevVisitorDefineIndex != visitorDefineIndex)
        {
            _ResetVisitorIndex();
        }
    }

    public void _ExitVisitor()
    {
        foreach (var visitor in visitorList)
        {
            visitor.state.Quit();
        }
    }

    public Vector3 GetVisitorPosition(Visitor visitor)
    {
        // The position follows the current define, so it changes when the define changes or the
        // visitor is renumbered.
        return visitorDefines[visitorDefineIndex].waitPointsOnGame[visitor.index];
    }

    private void _SummonVisitor()
    {
        if (visitorList.Count >= maxVisitor)
        {
            return;
        }
        // Existing visitors and performers are excluded so that nobody is recruited twice.
        var exceptCharas = visitorList
            .Select(visitor => visitor.chara)
            .Union(performers.Select(performer => performer.chara));
        var nearCharas = CatController.GetNearFreeWalkCat(
            transform.localPosition,
            64,
            exceptCharas.ToArray(),
            true
        );
        foreach (var chara in nearCharas)
        {
            // No target point is given, so these characters come as plain visitors.
            chara.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(objManager));
        }
    }

    private void _SummonPerformer()
    {
        // 出演者ステートの処理でがんばる
        if (IsMaxPerformer() ||
            objManager == null ||
            !objManager.IsFixed())
        {
            return;
        }

        var exceptCharas = visitorList
            .Select(visitor => visitor.chara)
            .Union(performers.Select(performer => performer.chara));
        var nearCharas = CatController.GetNearFreeWalkCat(
            transform.localPosition,
            UnityEngine.Random.Range(2, 4),
            exceptCharas.ToArray(),
            true
        );
        if (nearCharas.Length <= 0)
        {
            if (performers.Count >= nextPerformance.startPoint.Length)
            {
                return;
            }
            // If no free cat is found while slots remain open, current visitors are taken as
            // performer candidates instead.
            nearCharas = visitorList
                .Select(visitor => visitor.chara)
                .ToArray();
        }
        if (nearCharas.Length <= 0)
        {
            return;
        }

        var performerHeight = performers.Count;
        // Number of candidates sent to performer wait points: the lesser of candidates found and
        // open slots, never below zero. With 3 start points, 1 performer and 3 candidates, 2 go to
        // waiting points 1 and 2.
        var startPoint = Mathf.Max(0, Mathf.Min(nearCharas.Length, nextPerformance.startPoint.Length - performerHeight));
        for (int i = 0; i < startPoint; i++)
        {
            var point = RevisionTurn(performerWaitingPoint[i + performerHeight]);
            nearCharas[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(objManager, point));
        }
        if (visitorList.Count < maxVisitor)
        {
            // Leftover candidates are sent as visitors, but only while the visitor cap is not
            // reached.
            for (int i = startPoint; i < nearCharas.Length; i++)
            {
                nearCharas[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(objManager));
            }
        }
    }

    private bool IsMaxPerformer()
    {
        if (nextPerformance == null)
        {
            return true;
        }
        return performers.Count >= nextPerformance.startPoint.Length;
    }

    [System.Serializable]
    public class Performance
    {
        public string name;
        /// <summary>
        /// Its length sets the number of performer slots; singer and micstandEnable are indexed by
        /// the same slot.
        /// </summary>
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
        public bool[] singer;
        public bool[] micstandEnable;
    }

    public class Performer
    {
        public CharacterState_Decoparts_StagePerfomer state;
        public Character chara;
        public int index;
    }

    [System.Serializable]
    public class PerformerAction : System.ICloneable
    {
        public CharaAnime anime;
        public bool left;
        public int loopCount = 1;

        public object Clone()
        {
            // Shallow copy; the anime reference is shared with the source.
            return MemberwiseClone();
        }
    }

    public class PerformerParam
    {
        public Vector3 point;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }
        // Only characters with no state or on their way to a decoparts are accepted.
        if (chara.CurrentState != null &&
            chara.CurrentState.State != CharacterState.GotoDecoparts)
        {
            return null;
        }
        // 周囲のランダムキャラがエントリーポイントいずれかに収まる座標にいたら実行中にする
        var charPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);
        var entryPoints_all = new[]
        {
            performerWaitingPoint,
            entryPoints,
        };
        var states = new[]
        {
            CharacterState.Decoparts_StagePerfomer,
            CharacterState.Decoparts_Stage,
        };
        // Performer waiting points are checked before visitor entry points. The first point within
        // the distance limit decides whether the character becomes a performer or a visitor.
        for (var i = 0; i < entryPoints_all.Length; ++i)
        {
            if (entryPoints_all[i] == null)
            {
                continue;
            }
            foreach (var entryPoint in entryPoints_all[i])
            {
                if ((entryPoint - charPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                {
                    continue;
                }
                var param = new RoutineParam();
                // The param carries no visitor yet; one is assigned later through AssignVisitor.
                return CreateParam(states[i], param);
            }
        }
        return null;
    }

    [System.Serializable]
    public class RoutineParam
    {
        public Visitor visitor;
    }
}
