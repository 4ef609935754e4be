/*
 * Runs one butterfly's life on screen as a per-frame state machine. It fades in at an entry point,
 * then alternates short hovers with cubic Bezier flights between entry points, and finally either
 * fades out or, if touched, flies off toward the exit point. Update dispatches on m_State, and
 * each handler advances the shared m_DeltaTime timer, which is reset to zero at every transition.
 * A touch sets m_IsTouched and moves the state to TOUCH, which hands straight over to END; on a
 * friend island that change waits for a flower-seed web request, and otherwise seeds are granted
 * locally. After END, a coroutine destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButterflyAnimationManager : MonoBehaviour
{
	private const float MIN_MOVE_TIME = 2.0f;//移動時間(最小)
	private const float MAX_MOVE_TIME = 3.0f;//移動時間(最大)
	private const int MIN_MOVE_COUNT = 5;//最低移動回数
	private const float APPER_TIME = 2.0f;//登場の時間
	private const float MIN_HOVERING_TIME = 0f;//静止時間(最小)
	private const float MAX_HOVERING_TIME = 0.2f;//静止時間(最大)
	private const float TOUCH_ACTION_TIME_1 = 1.0f;//タッチ時の行動の時間(rアニメーション１)
	private const float TOUCH_ACTION_TIME_2 = 1.0f;//タッチ時の行動の時間(アニメーション２)
	private const float END_TOUCH_CLEAR_TIME = 1.0f;//撫でた後、クリアするまでの時間
	private const float END_ANIMATE_TIME = 1.5f;//退場の時間
	private const float DESTROY_TIME = 5.0f;//オブジェクト破壊待機時間
	public enum AnimeState
	{
		NONE = -1,
		START = 0,			// 出現アニメーション
		TOUCH,				// 撫でられた後の動き
		WAIT,				// 待機
		MOVE,				// 移動中
		END,				// 消える直前
		WAIT_DESTROY,		// オブジェクトが破壊されるまでの待機時間
	}
	public int m_MapId = 0;// 蝶が最後に触れたマップ
	[SerializeField]
	List<Color> m_WingColorSamples = null;
	[SerializeField]
	List<Transform> m_EntryPoints = null;
	[SerializeField]
	List<Transform> m_TurnPoints = null;// 反転ポイント
	[SerializeField]
	Transform m_ExitEndPoint = null;// 退場ポイント
	[SerializeField]
	Transform m_BaseTransform = null;
	[SerializeField]
	exSprite m_BodySprite = null;
	[SerializeField]
	exSprite m_WingSprite = null;
	[SerializeField]
	FlowerSeed m_FlowerSeedPrefab = null;
	[SerializeField]
	exSpriteAnimation m_MoveAnimation = null;
	[SerializeField]
	BoxCollider m_Collider = null;
	float m_DeltaTime = 0f;
	AnimeState m_State = AnimeState.START;
	Color m_WingColor = Color.white;
	Vector3 m_TurnBasePos = Vector3.zero;
	// タッチ時の状態
	bool m_IsTouched = false;// 触られたフラグ
	int m_MinMoveCount = 0;// 最低移動回数
	int m_MoveCount = 0;// 移動回数
	float m_MoveTime = 0f;// 移動時間
	float m_HoveringTime = 0f;// 静止時間
	Bezier3 m_MoveBezier = null;
	Bezier2 m_TurnToBezier = null;
	Bezier2 m_TurnBackBezier = null;
	// 登場ポイント入れ替え用変数
	static readonly List<int> MOVE_POINTS_INDEX = new List<int>() { 0, 1, 7, 3, 2, 8, 4, 5, 11, 9, 10, 6 };
	int m_MoveIndex = 0;
	// 退場アニメーションパラメータ
	Tween.EasingFunctionVector3 lerpEaseInQuad = Tween.GetEasingFunctionVector3(iTween.EaseType.easeInQuad);
	Vector3 m_ExitStartPoint = Vector3.zero;
	public AnimeState State { get { return m_State; } }
	/// <summary>
	/// 次の登場ポイント取得
	/// </summary>
	/// <returns></returns>
	private int GetMoveIndex()
	{
		// Indexを進める
		m_MoveIndex++;
		// Wraps on the entry-point count and then reads MOVE_POINTS_INDEX, so the result is an
		// entry-point index. For example, with 12 entry points, m_MoveIndex 11 advances to 12,
		// wraps to 0 and returns entry 0.
		if(m_EntryPoints.Count <= m_MoveIndex)
			m_MoveIndex = 0;
		// ポイント取得
		return MOVE_POINTS_INDEX[m_MoveIndex];
	}
	void Awake()
	{
		// 登場ポイント
		m_MoveIndex = UnityEngine.Random.Range(0, MOVE_POINTS_INDEX.Count);
		// The random start index is advanced once by GetMoveIndex before it is used, so the spawn
		// position is a random entry in the visiting order.
		m_BaseTransform.localPosition = m_EntryPoints[GetMoveIndex()].localPosition;
		// 羽の色
		m_WingColor = m_WingColorSamples[Random.Range(0, m_WingColorSamples.Count)];
		// 静止時間
		m_HoveringTime = Random.Range(MIN_HOVERING_TIME, MAX_HOVERING_TIME);
		// スプライト初期化
		m_WingSprite.color = Color.clear;
		// Both sprites start fully transparent, and StartAnimeState fades them in over APPER_TIME.
		m_BodySprite.color = Color.clear;
		// コライダーをON
		m_Collider.enabled = true;
		m_MoveCount = 0;
		// Default minimum number of flights; a SetMinMoveCount call after Awake overrides it.
		m_MinMoveCount = MIN_MOVE_COUNT;
	}
	/// <summary>
	/// 移動最小回数の設定
	/// </summary>
	/// <param name="count"></param>
	public void SetMinMoveCount(int count)
	{
		m_MinMoveCount = count;
	}
	void Update()
	{
		switch(m_State)
		{
			case AnimeState.START:
				StartAnimeState();
				break;
			case AnimeState.WAIT:
				WaitAnimeState();
				break;
			case AnimeState.MOVE:
				MoveAnimeState();
				break;
			case AnimeState.TOUCH:
				TouchAnimeState();
				break;
			case AnimeState.END:
				EndAnimeState();
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// 出現状態時の処理
	/// </summary>
	void StartAnimeState()
	{
		// 徐々に出現
		m_DeltaTime += Time.deltaTime;
		// On the last frame the ratio can exceed 1, but Color.Lerp clamps t, so the colors settle
		// exactly at the wing color and white.
		m_WingSprite.color = Color.Lerp(Color.clear, m_WingColor, m_DeltaTime/APPER_TIME);
		m_BodySprite.color = Color.Lerp(Color.clear, Color.white, m_DeltaTime/APPER_TIME);
		if(APPER_TIME <= m_DeltaTime) {
			m_DeltaTime = 0f;
			m_HoveringTime = Random.Range(MIN_HOVERING_TIME, MAX_HOVERING_TIME);
			m_State = AnimeState.WAIT;
		}
	}
	/// <summary>
	/// 静止状態時の処理
	/// </summary>
	void WaitAnimeState()
	{
		m_DeltaTime += Time.deltaTime;
		if(m_HoveringTime <= m_DeltaTime) {
			m_DeltaTime = 0f;
			// Leaving is possible only after at least m_MinMoveCount flights, and then with a 10%
			// chance per hover, so the number of extra flights is random.
			if(m_MinMoveCount <= m_MoveCount && UnityEngine.Random.value < 0.1f) {
				// 終了
				m_State = AnimeState.END;
				return;
			}
			// 次の動作の開始
			m_MoveCount++;
			m_MoveTime = UnityEngine.Random.Range(MIN_MOVE_TIME, MAX_MOVE_TIME);
			// The curve starts from the current position rather than the previous curve's end,
			// because each flight is cut short before reaching t4; the next three entry points in
			// visiting order become its control and end points.
			var t1 = m_BaseTransform.localPosition;
			var t2 = m_EntryPoints[GetMoveIndex()].localPosition;
			var t3 = m_EntryPoints[GetMoveIndex()].localPosition;
			var t4 = m_EntryPoints[GetMoveIndex()].localPosition;
			m_MoveBezier = new Bezier3(t1, t2, t3, t4);
			// 移動中状態へ
			m_State = AnimeState.MOVE;
		}
	}
	/// <summary>
	/// 移動中状態時の処理
	/// </summary>
	void MoveAnimeState()
	{
		m_DeltaTime += Time.deltaTime;
		Vector3 before = m_BaseTransform.localPosition;
		// Clamping keeps the curve parameter within 0 to 1 even if the timer overshoots
		// m_MoveTime.
		Vector3 to = m_MoveBezier.GetPointAtTime(Mathf.Clamp(m_DeltaTime/m_MoveTime, 0f, 1f));
		// 反転判定
		if(before.x < to.x) {
			m_BodySprite.scale = new Vector2(Mathf.Abs(m_BodySprite.scale.x) * -1, m_BodySprite.scale.y);
			m_WingSprite.scale = new Vector2(Mathf.Abs(m_WingSprite.scale.x) * -1, m_WingSprite.scale.y);
		}
		else
		{
			m_BodySprite.scale = new Vector2(Mathf.Abs(m_BodySprite.scale.x), m_BodySprite.scale.y);
			m_WingSprite.scale = new Vector2(Mathf.Abs(m_WingSprite.scale.x), m_WingSprite.scale.y);
		}
		// 移動処理
		m_BaseTransform.localPosition = to;
		// 行動終了したら、静止状態へ
		if(m_MoveTime*0.8f < m_DeltaTime) {
			m_DeltaTime = 0f;
			m_HoveringTime = UnityEngine.Random.Range(MIN_HOVERING_TIME, MAX_HOVERING_TIME);
			m_State = AnimeState.WAIT;
		}
	}
	/// <summary>
	/// TOUCH lasts a single frame: it resets the timer and moves to END, where the touched branch
	/// plays the exit flight from m_ExitStartPoint.
	/// </summary>
	void TouchAnimeState()
	{
		m_DeltaTime = 0f;
		m_State = AnimeState.END;
	}
	/// <summary>
	/// 破壊前の状態時の処理
	/// </summary>
	void EndAnimeState()
	{
		m_DeltaTime += Time.deltaTime;
		// 撫でられていなければ、消える
		if(!m_IsTouched) {
			// An untouched butterfly fades out in place over END_ANIMATE_TIME, mirroring the
			// fade-in.
			m_WingSprite.color = Color.Lerp(m_WingColor, Color.clear, m_DeltaTime/END_ANIMATE_TIME);
			m_BodySprite.color = Color.Lerp(Color.white, Color.clear, m_DeltaTime/END_ANIMATE_TIME);
		}
		// 撫でられていたら、非表示まで退場アニメーションを再生
		else {
			// 画像の反転処理
			m_BodySprite.scale = new Vector2(Mathf.Abs(m_BodySprite.scale.x), m_BodySprite.scale.y);
			m_WingSprite.scale = new Vector2(Mathf.Abs(m_WingSprite.scale.x), m_WingSprite.scale.y);
			// 移動処理
			m_BaseTransform.localPosition = lerpEaseInQuad(m_ExitStartPoint, m_ExitEndPoint.localPosition, m_DeltaTime/END_ANIMATE_TIME);
		}
		// Switching to WAIT_DESTROY stops Update from running this state again, so the destroy
		// coroutine and the spawn-time record happen only once.
		if(END_ANIMATE_TIME <= m_DeltaTime)
		{
			// 最後に出現した時刻を記録
			AnimalController.sInstance.m_ButterFlyLastSpawnTime = Time.time;
			// オブジェクト破棄処理へ
			StartCoroutine(_WaitDestroy());
			m_State = AnimeState.WAIT_DESTROY;
		}
	}
	/// <summary>
	/// 蝶のタッチ時の動き
	/// </summary>
	public void TouchAnimal()
	{
		// 動作追加済み、もしくは、アニメーションの場合は、反応しない
		if(m_IsTouched || m_State == AnimeState.TOUCH || m_State == AnimeState.END)
			return;
		// 効果音をセットする
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter2);
		// 撫でられたフラグをON
		m_IsTouched = true;
		
		// On a friend island the touch takes effect only after the seed request succeeds. Global
		// touch input is disabled meanwhile and re-enabled on every outcome, including when this
		// object was destroyed before the callback, which Unity's overloaded == reports as this ==
		// null.
		if (FriendIslandController.In())
		{
			TouchController.m_TouchableFlag = false;
			WebRequest.sInstance.GetFlowerSeedItem(result => {
				if (this == null)
				{
					TouchController.m_TouchableFlag = true;
					return;
				}
				// The eased exit flight in EndAnimeState runs from this captured position to
				// m_ExitEndPoint.
				m_ExitStartPoint = m_BaseTransform.localPosition;
				// コライダーをオフ
				m_Collider.enabled = false;
				m_DeltaTime = 0f;
				m_State = AnimeState.TOUCH;
				StartCoroutine(_DelayOpenOkDialog());
				TouchController.m_TouchableFlag = true;
			},
			()=>{
				// On failure the flag is cleared so the butterfly can be touched again; the state
				// is left unchanged, so it keeps flying.
				m_IsTouched = false;
				TouchController.m_TouchableFlag = true;
			});
		}
		else
		{
			// Outside a friend island the rewards are immediate: an ExpStar effect, a seed lottery
			// giving an item and a count, and the seed animation.
			GameController.CreateExpStar(this.gameObject, ItemList.WHEAT);
			var seed = FlowerBedSettingsUtil.I.LotNormalButterfly();

			// 種の獲得アニメーションへ
			StartCoroutine(_AutoGetSeedAnimation(seed));
			// 蝶が来たの日付を記録
			FlowerBedSettingsUtil.I.SetButterflyTermCount(FlowerBedSettingsUtil.I.GetButterflyDayCount() + 1);
			m_ExitStartPoint = m_BaseTransform.localPosition;
			// コライダーをオフ
			m_Collider.enabled = false;
			m_DeltaTime = 0f;
			m_State = AnimeState.TOUCH;
		}
	}
	/// <summary>
	/// オブジェクト破壊待機
	/// </summary>
	/// <returns></returns>
	private IEnumerator _WaitDestroy()
	{
		float deltatime = 0f;
		while(true) {
			deltatime += Time.deltaTime;
			var hasExpStar = false;
			foreach(Transform child in transform) {
				if(child.name == "ExpStar(Clone)") {
					hasExpStar = true;
					break;
				}
			}
			// Checked every frame, the loop ends as soon as no child named "ExpStar(Clone)"
			// remains, or after DESTROY_TIME seconds at the latest.
			if(DESTROY_TIME < deltatime || !hasExpStar)
				break;
			yield return null;
		}
		// 自分破壊
		Destroy(this.gameObject);
		yield return null;
	}
	/// <summary>
	/// 種を獲得した時のアニメーションを再生する
	/// </summary>
	/// <returns></returns>
	private IEnumerator _AutoGetSeedAnimation(Pair<ItemList, int> seed)
	{
		// Spawns one seed object per unit of seed.Value, each carrying an item count of 1, spaced
		// MAX_HOVERING_TIME apart. For example, a Value of 3 gives three seeds over about 0.4 s.
		for(int i = 0; i < seed.Value; ++i)
		{
			var seedObj = Instantiate(m_FlowerSeedPrefab) as FlowerSeed;
			seedObj.transform.parent = GameController.sInstance.m_FlowerSeedBox.transform;
			seedObj.transform.position = transform.position;
			seedObj.transform.localScale = Vector3.one;
			seedObj.gameObject.SetActive(true);
			seedObj.SetItem(seed.Key, 1);
			seedObj.StartToShutterAnimation(seed);
			yield return new WaitForSeconds(MAX_HOVERING_TIME);
		}
	}
	/// <summary>
	/// アイテムゲット時にOKダイアログを開くコルーチン
	/// </summary>
	/// <returns></returns>
	IEnumerator _DelayOpenOkDialog()
	{
		// Waits TOUCH_ACTION_TIME_1 seconds before opening the dialog, so it opens after the touch
		// reaction has started.
		yield return new WaitForSeconds(TOUCH_ACTION_TIME_1);

		UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("FLOWERSEED_GET_TEXT"), null);
	}
}
