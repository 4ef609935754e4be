/*
 * Runs an ice stage that gathers nearby free-walking cats as performers and an audience, then
 * plays randomly picked performances in an endless loop. Start launches the _Routine coroutine. It
 * waits until objManager reports fixed, summons performers to waiting points and visitors to the
 * stage, and starts the performance once every performer reports Wait. It then cheers, sends
 * everyone away unless there is an encore, and picks the next performance. Characters join through
 * AssignPerformer and AssignVisitor, which use shared slot state. nextPerformance is set while
 * gathering and nowPerformance while a show runs; AssignPerformer refuses new performers while
 * nowPerformance is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IceStage : DecopartsManager
{

	[SerializeField]
	public float minVisitorActionInterval = 3f;
	[SerializeField]
	public float maxVisitorActionInterval = 5f;
	[SerializeField]
	public int tumbleProb = 40;
	[SerializeField]
	public int wipeoutProb = 50;

	[SerializeField]
	public GameObject[] particles;

	[SerializeField]
	private int maxVisitor = 28;

	[SerializeField]
	private Vector3 lookPoint;
	[SerializeField]
	private Vector3 visitorsCenter;
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public VisitorDefine[] visitorDefines;
	[SerializeField]
	public Vector3[] performerWaitingPoint;
	[SerializeField]
	public Route[] perfomerInRoute;
	[SerializeField]
	public Route[] perfomerOutRoute;
	[SerializeField]
	public Vector3[] perfomerLastPoint;
	[SerializeField]
	public Vector3[] perfomerRepeatRoute;
	[SerializeField]
	public GameObject[] micstands;
	[SerializeField]
	public Vector3 micstandOffset;
	[SerializeField]
	private float summonPerfoermerInterval = 1;

	private List<Performer> performers = new List<Performer>();
	/// <summary>
	/// Holds unassigned slot nodes; together with visitorList it has one node per wait point of the
	/// current visitorDefines entry, so a newcomer always takes an existing free slot.
	/// </summary>
	private LinkedList<Visitor> freeVisitorList = new LinkedList<Visitor>(); //新入りを考慮
	private LinkedList<Visitor> visitorList = new LinkedList<Visitor>();
	/// <summary>
	/// World-space copies of lookPoint and visitorsCenter, recomputed by _ResetPoints whenever the
	/// stage moves or turns.
	/// </summary>
	private Vector3 lookPointOnGame;
	private Vector3 visitorCenterOnGame;
	private bool effectEnd;

	#region クラス定義
	[Serializable]
	public class Route
	{
		public RoutePoint[] routes;
	}

	[Serializable]
	public class RoutePoint
	{
		public Vector3 routePosition;
		public bool isjumpMove;
	}

	[Serializable]
	public class VisitorDefine
	{
		public Vector3[] waitPoints;
		[NonSerialized, HideInInspector]
		public Vector3[] waitPointsOnGame;
	}

	[Serializable]
	public class RoutineParam
	{
		public Visitor visitor;
	}

	[Serializable]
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
		public List<PerformerAction> wipeoutFirstActions;
		public List<PerformerAction> wipeoutLoopActions;
		public List<PerformerAction> wipeoutLastActions;

		public bool enabledBgm;
		public SoundManager.SE playBGM;
		public bool isSnowing;
		public bool[] singer;
		public bool[] micstandEnable;
	}

	public class Performer
	{
		public CharacterState_Decoparts_IceStagePerfomer state;
		public Character chara;
		public int index;
	}

	[Serializable]
	public class PerformerAction : ICloneable
	{
		public CharaAnime anime;
		public bool left;
		public bool withJump;
		public float a,q;

		public bool withMove;
		public Vector3 moveTo;
		public int loopCount = 1;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	public class Visitor
	{
		public LinkedListNode<Visitor> node;

		public int index;

		public Character chara;
		public CharacterState_Decoparts_IceStage state;

	}

	private class VisitorCompare : Comparer<Visitor>
	{
		public override int Compare(Visitor x, Visitor y)
		{
			return x.index - y.index;
		}
	}

	public class PerformerParam
	{
		public Vector3 point;
	}

	public enum VisitorAction
	{
		None,
		Glad,
		AngryOrHeartBroken,
	}

	#endregion

	[SerializeField]
	public Performance[] performances;
	private List<Performance> shufflePerfomances;
	private int selectedPerformance;
	private Performance nextPerformance;
	private Performance nowPerformance;
	public bool EntryPerformer;
	private int visitorDefineIndex;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return false;
	}

	public override bool IsAllBusy()
	{
		return false;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return false;
	}

	/// <summary>
	/// Only true when no performer is registered.
	/// </summary>
	public override bool IsAnimationEnable()
	{
		return performers.Count <= 0;
	}

	protected override void Awake()
	{
		base.Awake();
		_ResetPoints();
		shufflePerfomances = new List<Performance>(performances);
		// Setting the cursor to the list length makes the first _GetRandomPerformance call shuffle
		// before it picks.
		selectedPerformance = shufflePerfomances.Count;

		//micstand検索
		for (int i = 0; i < micstands.Length; ++i) {
			Transform obj = transform.FindChild("micstand"+i);
			micstands[i] = obj.gameObject;
			obj.localScale = Vector3.zero;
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
		foreach (VisitorDefine def in visitorDefines)
		{
			Vector3[] points = def.waitPoints;
			// The world array is only reallocated when too short, so it can be longer than
			// waitPoints after a smaller define is reused.
			if (def.waitPointsOnGame == null || def.waitPointsOnGame.Length < points.Length)
			{
				def.waitPointsOnGame = new Vector3[points.Length];
			}
			Vector3[] dest = def.waitPointsOnGame;
			for (int i = 0; i < points.Length;++i )
			{
				var p = points[i];
				// Nudges z by height, e.g. a point at y = 2 gets z raised by 0.002, so higher
				// points sit slightly deeper.
				p.z += p.y * 0.001f;
				dest[i] = TransformPoint(p);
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

	void Start()
	{
		StartCoroutine(_Routine());
	}

	/// <summary>
	/// Shows the stand for the performer's slot when the current performance enables it. It returns
	/// null when the index is outside micstands or micstandEnable, and otherwise returns the stand.
	/// An enabled stand that is already shown, or a disabled one, is returned unchanged.
	/// </summary>
	public GameObject SetActiveMicstand( Performer performer )
	{
		int index=performer.index;
		if (micstands.Length <= index) {
			return null;
		}
		GameObject target = micstands[index];
		if (nowPerformance != null && nowPerformance.micstandEnable.Length <= index) {
			return null;
		}
		bool isEnable = nowPerformance != null ? nowPerformance.micstandEnable[index] : false;
		// Visibility is read from scale: 0 after Awake or a hide, larger once the show animation
		// has grown it.
		bool currentEnable = target.transform.localScale.x > 0.01f; //eqlかもしれない

		if (currentEnable == isEnable) { return target; }

		if (isEnable) {
			// The stand is placed at the performer's start point plus micstandOffset, corrected
			// for the stage's turn.
			target.transform.localPosition = RevisionTurn(nowPerformance.startPoint[index] + micstandOffset);
			target.animation.Play("MicstandShow");
		}
		return target;
	}

	public void SetInactiveMicstand( GameObject micstand )
	{
		if (micstand == null) { return; }
		Animation anim = micstand.animation;
		bool isPlayingShow = anim.IsPlaying("MicstandShow");
		// A stand that is still growing in its show animation also counts as visible, so it can be
		// hidden mid-animation.
		bool currentEnable = micstand.transform.localScale.x > 0.01f || isPlayingShow; //eqlかもしれない
		if (currentEnable) {
			anim.Play("MicstandHide");
		}
	}

	private IEnumerator _Routine()
	{
		var performance = _SetNextPerformance();
		for(;;) {
			// Nothing happens while the stage is not fixed in place.
			while(objManager == null || objManager.IsFixed() == false)
			{
				yield return null;
			}

			while (visitorList.Count == 0 && performers.Count == 0) {
				yield return null;
			}

			// The gathering phase lasts until the stage holds as many performers as the
			// performance has start points and all of them report Wait.
			while (performers.Count < performance.startPoint.Length || !_IsAllWait()) {
				// If every performer and visitor leaves while gathering, a new performance is
				// drawn and the gathering starts over.
				if (visitorList.Count == 0 && performers.Count == 0) {
					performance = _SetNextPerformance();
					goto NEXT_PERFORMANCE;
				}

				float summonInterval = 0;
				for (int n = 0; n < 3; ++n) { _SummonPerformer(); yield return new WaitForSeconds(2); }// 最初の投稿者は少し開けて3匹呼び出す。2,4,6秒
				_SummonVisitor(); //最初は先に観客だけ出す

				// After the first three summons, another summon fires each time the accumulated
				// frame time passes summonPerfoermerInterval. The remainder is kept, e.g. with
				// interval 1, an accumulated 1.02 summons once and leaves 0.02.
				while (performers.Count < performance.startPoint.Length || !_IsAllWait()) {
					if (visitorList.Count == 0 && performers.Count == 0) {
						performance = _SetNextPerformance();
						goto NEXT_PERFORMANCE;
					}

					if (summonInterval > summonPerfoermerInterval) {
						_SummonPerformer();
						summonInterval -= summonPerfoermerInterval;
					}
					summonInterval += Time.deltaTime;
					yield return null;
				}

				//最初にゴテゴテいる人が待つ処理
				float wait = 8;
				// Gives characters still walking to the stage up to 8 seconds to arrive before the
				// gathering condition is checked again.
				while (GetGotoDecopartsChara() > 0 && wait > 0f)
				{
					wait -= Time.deltaTime;
					yield return null;
				}
			}

			nextPerformance = null;
			nowPerformance = performance;
			_StartPerformance( performance );
			_SummonVisitor(); // 本番からは普通にまとめて

			CharacterState_Decoparts_IceStagePerfomer.ad performanceState = CharacterState_Decoparts_IceStagePerfomer.ad.Done;
			// Copies the states now so the later QuitState wait still covers performers that call
			// ReleasePerformer meanwhile.
			var performerStates = performers.Select(performer => performer.state).ToList(); //performerが消えてもステートはあるように
			// An abort only happens when there was an audience at the start and all of it has
			// since left; a show that began without visitors keeps running.
			bool existVisitor = visitorList.Count > 0;
			// Polls each frame while every performer reports Done.
			while (_IsAll(performanceState)) {
				if (existVisitor && visitorList.Count == 0) {
					_AbortPerformance();
					break;
				}
				yield return null;
			}

			// アンコール
			bool encore = UnityEngine.Random.Range(0, 100) < 70;
			if (encore) {
				_EncorePerformer();
			}

			// Cheering lasts 6 to 8 seconds, with a cheer sound attempt and a Glad action sent
			// every frame, and stops early if the stage is no longer fixed.
			if (!IsPerformerAbort() && objManager.IsFixed()){
				float gladTime = UnityEngine.Random.Range(6f, 8f);
				float t = 0;
				while (t < gladTime && objManager.IsFixed()) {
					PlayCheerSE();
					ActionVisitor(VisitorAction.Glad, 0.5f);
					yield return null;
					t += Time.deltaTime;
				}
			}

			// With an encore the visitors are not sent away and the loop goes straight on to the
			// next performance.
			if (!encore) {
				_ExitVisitor();
				while (!performerStates.All(state => state.QuitState)) {
					yield return null;
				}
			}
			nowPerformance = null;
			performance = _SetNextPerformance();
NEXT_PERFORMANCE:
			;
		}
	}

	private Performance _SetNextPerformance()
	{
		return nextPerformance = _GetRandomPerformance();
	}

	public void PlayIceStageBGM()
	{
		if (nowPerformance == null || nowPerformance.enabledBgm == false) { return; }
		bgm = nowPerformance.playBGM;
		PlayBGM();
	}

	public void StopIceStageBGM()
	{
		if (nowPerformance == null || nowPerformance.enabledBgm == false) { return; }
		StopBGM();
	}

	public void PlayCheerSE()
	{
		if (objManager.IsFixed() == false || visitorList.Count==0) { return; }
		// One of five cat voices is picked at random and is only started if that same sound is not
		// already playing, so the per-frame calls during cheering do not stack it.
		SoundManager.SE[] cheerSeList = { 
			SoundManager.SE.CatVoice1, SoundManager.SE.CatVoice2, 
			SoundManager.SE.CatVoice3, SoundManager.SE.CatVoice4, 
			SoundManager.SE.CatVoice5 };
		SoundManager.SE select = cheerSeList[UnityEngine.Random.Range(0, cheerSeList.Length)];
		SoundManager sm = SoundManager.GetInstance();
		if (sm.IsPlayingSE(select) == false) { sm.Play(select, -1); }
	}

	public void startEffectInterval(float t = 3f){
		StartCoroutine (EnableEffectInterval(t));
	}

	public void endEffectInterval(){
		effectEnd = true;
	}

	/// <summary>
	/// Emits once every t seconds until endEffectInterval sets the flag. The flag is shared, so one
	/// endEffectInterval call ends every running loop after its current wait.
	/// </summary>
	IEnumerator EnableEffectInterval (float t) {
		effectEnd = false;
		while(!effectEnd){
			startEffect ();
			yield return new WaitForSeconds (t);
		}
	}

	void startEffect(){
		foreach (GameObject objectParticle in particles) {
			ParticleEmitter objParticle = objectParticle.GetComponent<ParticleEmitter>();
			if (objParticle != null) {
				objParticle.emit = true;
				// Each burst turns emission off again after 3 seconds; with t below 3, bursts
				// overlap and emission stays on.
				StartCoroutine (ParticleWait (objParticle));
			}
		}
	}

	private IEnumerator ParticleWait(ParticleEmitter particle) {
		yield return new WaitForSeconds(3);
		particle.emit = false;
	}

	/// <summary>
	/// Shuffle-bag pick: each performance is used once per pass. With three performances, indices
	/// 0, 1 and 2 are returned, and then the list is reshuffled and the cursor reset.
	/// </summary>
	private Performance _GetRandomPerformance()
	{
		if (shufflePerfomances.Count <= selectedPerformance) {
			ArrayUtility_.Shuffle<Performance>(shufflePerfomances);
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
		foreach (Performer performer in performers) {
			performer.state.Encore();
		}
	}

	public Performer AssignPerformer(Character chara, CharacterState_Decoparts_IceStagePerfomer state)
	{
		if (nowPerformance != null) {
			return null;
		}
		// Refused once the waiting performance already has a performer for each start point.
		if (nextPerformance == null || nextPerformance.startPoint.Length <= performers.Count) {
			return null;
		}

		Performer newPerformer = new Performer();
		newPerformer.state = state;
		newPerformer.chara = chara;
		// The index is the performer's position in the list and selects its waiting point, start
		// point, micstand and singer flag.
		newPerformer.index = performers.Count;
		performers.Add(newPerformer);
		return newPerformer;
	}

	public void NotifyLeave(CharacterState_Decoparts_IceStagePerfomer state)
	{
		foreach (Performer performer in performers) {
			if (performer.state != state) {
				performer.state.NotifyLeave(state);
			}
		}
	}

	public void ReleasePerformer(Performer performer)
	{
		performers.Remove(performer);
		// Renumbers the rest so indices stay contiguous, e.g. removing index 1 of three performers
		// turns the old index 2 into 1.
		for (int i = 0; i < performers.Count; ++i) {
			performers[i].index = i;
		}
	}

	private void _StartPerformance( Performance performance )
	{
		foreach (Performer performer in performers) {
			performer.state.StartPerformance(performance);
		}
		EntryPerformer = true;
	}

	private void _AbortPerformance()
	{
		foreach (Performer performer in performers) {
			performer.state.AbortPerformance = true;
		}
	}

	public bool IsPerformerAbort()
	{
		if (nowPerformance == null) { return false; }
		// True when any registered performer has been told to abort; always false outside a
		// performance.
		return performers.Any(perfoermer => perfoermer.state.AbortPerformance);
	}

	public bool IsAllStandby()
	{
		return _IsAll(CharacterState_Decoparts_IceStagePerfomer.ad.Done | CharacterState_Decoparts_IceStagePerfomer.ad.Wait);
	}

	private bool _IsAllWait()
	{
		return _IsAll(CharacterState_Decoparts_IceStagePerfomer.ad.Wait);
	}

	private bool _Any( CharacterState_Decoparts_IceStagePerfomer.ad state)
	{
		if (performers.Count == 0) {
			return false;
		}
		return performers.Any(performer => performer.state.PerformerState == state);
	}

	private bool _IsAll( CharacterState_Decoparts_IceStagePerfomer.ad state )
	{
		if( performers.Count == 0 ){
			return false;
		}
		// States are bit flags, so a mask such as Done | Wait matches either state. An empty
		// performer list counts as false, which keeps _Routine gathering.
		return performers.All(performer => (performer.state.PerformerState & state) != 0);
	}

	public Vector3 GetPerformerWaitPoint(Performer performer)
	{
		return TransformPoint(performerWaitingPoint[performer.index]);
	}

	public bool FullPerformer(Performer performer)
	{
		if( nextPerformance == null ){return false;}
		// True for a performer whose index has no start point in the waiting performance; false
		// when nothing is waiting.
		return nextPerformance.startPoint.Length <= performer.index;
	}

	public bool IsSinger(Performer performer)
	{
		if (nowPerformance == null || nowPerformance.singer==null || nowPerformance.singer.Length <= performer.index) {
			return false;
		}
		return nowPerformance.singer[performer.index];
	}

	private void ActionVisitor(VisitorAction action, float period)
	{
		// The delay is converted once, so every visitor receives the same target time.
		long afterTime = GameController.GetAfterTime(period);
		foreach (Visitor visitor in visitorList) {
			if (visitor.state != null) {
				visitor.state.Action(action, afterTime);
			}
		}
	}

	private LinkedListNode<Visitor> _CreateVisitor(int index)
	{
		Visitor vis = new Visitor();
		vis.index = index;
		vis.node = new LinkedListNode<Visitor>(vis);
		return vis.node;
	}

	/// <summary>
	/// Makes the slot nodes match the current define's wait point count. When the free and assigned
	/// nodes together are fewer than the points, new free nodes with the following indices are
	/// appended. Otherwise the assigned visitors are renumbered compactly in their old order and
	/// the free list is rebuilt. For example, shrinking to 6 points with visitors at 1, 5, 7 and 9
	/// gives them 0 to 3, with free slots 4 and 5.
	/// </summary>
	private void _ResetVisitorIndex()
	{
		int visitorMax = visitorDefines[visitorDefineIndex].waitPoints.Length;
		int currentAssign = visitorList.Count + freeVisitorList.Count;

		if (currentAssign == visitorMax) { return; }

		// 追加
		if( currentAssign < visitorMax ){
			for (int i = currentAssign; i < visitorMax;++i ){
				freeVisitorList.AddLast(_CreateVisitor(i));
			}
		}
		// 次のビジターリストに変更
		else{
			Visitor[] array = new Visitor[visitorList.Count];
			int index = 0;
			foreach (Visitor visitor in visitorList) {
				array[index++] = visitor;
			}
			System.Array.Sort(array, new VisitorCompare());
			for (int i = 0; i < array.Length; ++i) {
				array[i].index = i;
			}
			freeVisitorList.Clear();
			for (int i = array.Length; i < visitorMax; ++i) {
				freeVisitorList.AddLast(_CreateVisitor(i));
			}
		}
	}

	public Visitor AssignVisitor(Character chara, CharacterState_Decoparts_IceStage state)
	{
		int visitorCount = visitorList.Count;

		if (maxVisitor <= visitorCount) { return null; }

		// The first visitor always restarts from the first define with freshly sized slots.
		if (visitorCount == 0) {
			visitorDefineIndex = 0;
			_ResetVisitorIndex();
		}
		// visitorDifinesのindexを変更
		else {
			_ResizeVisitor();
		}

		// Takes the front free slot; released slots go to the back, so they are reused after the
		// others.
		LinkedListNode<Visitor> node = freeVisitorList.First;
		freeVisitorList.RemoveFirst();
		visitorList.AddLast(node);
		node.Value.chara = chara;
		node.Value.state = state;
		return node.Value;
	}

	public void ReleaseVisitor(Visitor visitor)
	{
		if (visitor != null) {
			LinkedListNode<Visitor> node = visitor.node;
			visitor.state = null;
			visitor.chara = null;
			visitorList.Remove(node);
			freeVisitorList.AddLast(node);
			_ResizeVisitor(); // visitorDefinesのindexを変更;
		}
	}

	private void _ResizeVisitor()
	{
		int visitorCount = visitorList.Count;
		int prevDefinesIndex = visitorDefineIndex;

		// 減らす
		if (nowPerformance == null) {
			// Steps back to smaller defines only between performances, while the previous define
			// still has a point for every current visitor.
			while (visitorDefineIndex > 0 && visitorCount <= visitorDefines[visitorDefineIndex - 1].waitPoints.Length) {
				visitorDefineIndex--;
			}
		}

		// 増やす
		while (visitorDefines[visitorDefineIndex].waitPoints.Length <= visitorCount && visitorCount < maxVisitor) {
			visitorDefineIndex++;
		}

		if (prevDefinesIndex != visitorDefineIndex) {
			_ResetVisitorIndex();
		}
	}

	public void _ExitVisitor()
	{
		foreach (Visitor visitor in visitorList) {
			visitor.state.Quit();
		}
	}

	public Vector3 GetVisitorPosition(Visitor visitor)
	{
		// Indexes the current define's world points, so the result can change whenever
		// _ResizeVisitor switches defines.
		return visitorDefines[visitorDefineIndex].waitPointsOnGame[visitor.index];
	}

	private void _SummonVisitor()
	{
		if (visitorList.Count >= maxVisitor) {
			return;
		}

		// Asks for up to maxVisitor nearby free-walking cats, excluding every cat already seated
		// or performing, and sends each one towards the stage without a target point.
		var visitorCandidates = CatController.GetNearFreeWalkCat(
			transform.localPosition,
			maxVisitor,
			visitorList.Select(visitor => visitor.chara).Union(performers.Select(performer => performer.chara)).ToArray(),
					true);
		foreach (var chara in visitorCandidates) {
			chara.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(objManager), false);
		}
	}

	private void _SummonPerformer()
	{
		if (IsMaxPerformer() || objManager == null || objManager.IsFixed() == false) {
			return;
		}
		// An int Range of 2 to 4 asks for 2 or 3 candidates.
		var performerCandidates = CatController.GetNearFreeWalkCat(
			transform.localPosition,
			UnityEngine.Random.Range(2, 4),
			visitorList.Select(visitor => visitor.chara).Union(performers.Select(performer => performer.chara)).ToArray(),
					true);

		// ステージ人が全員いる場合は観客呼び出しに変更
		if (performerCandidates.Length <= 0) {
			if (performers.Count >= nextPerformance.startPoint.Length) { return; }
			// When no free cat is near, current audience members become the candidates instead.
			performerCandidates = visitorList.Select(visitor => visitor.chara).ToArray(); //ステージがいない場合は観客から適当に呼ぶ
			if (performerCandidates.Length <= 0) { return; }
		}

		int currentPerformerCount = performers.Count;
		// Sends only as many as still needed, e.g. with 4 start points, 1 performer and 3
		// candidates, all 3 go to waiting points 1 to 3.
		int maxPerformer = Mathf.Max(0, Mathf.Min(performerCandidates.Length, nextPerformance.startPoint.Length - currentPerformerCount));
		for (int i = 0; i < maxPerformer; ++i) {
			Vector3 targetPoint = RevisionTurn(performerWaitingPoint[i+currentPerformerCount]);
			performerCandidates[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(objManager, targetPoint), false);
		}
		if (visitorList.Count < maxVisitor) {
			// Leftover candidates are sent towards the stage as audience while there is room.
			for (int i = maxPerformer; i < performerCandidates.Length; ++i) {
				performerCandidates[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(objManager), false);
			}
		}
	}

	private bool IsMaxPerformer()
	{
		// With no performance waiting, summoning counts as full and does nothing.
		if( nextPerformance == null ){return true;}
		return performers.Count >= nextPerformance.startPoint.Length;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy()) {
			return null;
		}
		// Only characters that are walking to the stage, or have no state at all, may be assigned.
		if (chara.CurrentState != null && chara.CurrentState.State != CharacterState.GotoDecoparts) {
			return null;
		}
			
		// Positions are compared in the stage's local frame after the turn correction.
		Vector3 charaPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		Vector3[][] positionArray = { performerWaitingPoint, entryPoints};
		CharacterState[] stateArray = { CharacterState.Decoparts_IceStagePerfomer,CharacterState.Decoparts_IceStage };
		// Performer waiting points are tried first, then entry points. The first point within
		// ENTRY_DISTANCE_LIMIT_SQR decides between the performer state and the audience state.
		for (int i = 0; i < positionArray.Length; ++i) {
			if (positionArray[i] == null) { continue; }
			foreach (var pos in positionArray[i]) {
				if ((pos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }
				RoutineParam state = new RoutineParam();
				return CreateParam(stateArray[i], state);
			}
		}
		return null;
	}
}
