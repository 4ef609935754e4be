/*
 * Runs a house deco that characters enter through one entry point. IsUsable admits a character in
 * range while fewer than m_MaxEnteringCount are inside, raises m_EnteringCount, and hands over the
 * turned threshold and stay points and the timings. Finish lowers the count, turns the light off
 * once the house is empty, and stops the bell. Door visuals are reference counted, and tap and
 * idle animations are blocked while an animation plays or a lock is held. CanExitRoom spaces exits
 * apart, and a static list of live houses lets GetRandomDecoHouse pick one.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class ChurchHouse : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;

		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
	}

	[SerializeField] private Vector3	m_EntryPoint;				// 入口
	[SerializeField] private Vector3	m_ThresholdPoint;			// 入口のちょっと中
	[SerializeField] private Vector3	m_StayPoint;				// 滞在場所の座標
	[SerializeField] private GameObject	m_CloseDoorObject;			// 開く前のドアオブジェクト
	[SerializeField] private GameObject	m_OpenDoorObject;			// 開いた後ドアオブジェクト
	[SerializeField] private GameObject	m_LightOnObject;			// 侵入者が使っているときに表示するオブジェクト
	[SerializeField] private GameObject	m_LightOffObject;			// 侵入者がいない時に表示するオブジェクト
    [SerializeField] public ChurchBell m_BellObject;			// 鐘の動作クラス

	[SerializeField] private float	m_ThresholdPointReachTime   = 0.8f;
	[SerializeField] private float	m_StayPointReachTime		= 0.8f;
	[SerializeField] private float	m_StayAnimTime				= 0.8f;
	[SerializeField] private int	m_MaxEnteringCount			= 2;
	[SerializeField] private int	m_MinStayCount				= 3;
	[SerializeField] private int	m_MaxStayCount				= 5;
	[SerializeField] private float	m_ExitRoomInterval			= 1f;

	private int		m_OpenDoorRequestCount;						// ドアを空けているキャラクターの数
	private int		m_EnteringCount;							// 侵攻しているキャラクター数
	private int		m_LockRequestCount;							// アニメーションを禁止しているか
	private float	m_LastExitTime;								// 最後にアニメーション終了した時間

    /// <summary>
    /// Filled in Awake and emptied in OnDestroy, so it holds every house that has woken and not yet
    /// been destroyed.
    /// </summary>
    private static List<ChurchHouse> decoHouses = new List<ChurchHouse>();

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_ChurchHouse;


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new[] { m_EntryPoint });
		// 通常、入場用のローカル座標を外部提供するためのメソッド
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
		// どこかでもつかったらbusyとする 伝えれるように
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
		// 使用していいっぽいかな？っていうサイン
	}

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
		m_EnteringCount--;
		// SetLight(false) only switches the light off once the count has reached zero.
		SetLight(false);

		if (m_EnteringCount < 1 && m_BellObject != null)	// マンドラ二匹目が入ってきてまもなく一匹目が帰ったりでホーンがバグらないように
		{
			m_BellObject.StopSE();
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_EnteringCount = 0;

		decoHouses.Add(this);
	}
    
	public void DingDong()
	{
		if (m_BellObject != null)
		{
            m_BellObject.StartSwinging();
		}
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static ChurchHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) return null;

		// Leaves out destroyed entries, houses without an objManager, houses that are not fixed
		// yet, and houses at capacity.
		ChurchHouse[] usableHouses = decoHouses.Where(house =>
		{
			if (house == null || house.objManager == null) return false;
			if (!house.objManager.IsFixed()) return false;
			return (!house.IsAllBusy());
		}).ToArray();
		if (usableHouses.Length <= 0) return null;

        return usableHouses[Random.Range(0, usableHouses.Length)];
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy()) return null;

		Vector3 charaLPos = chara.transform.localPosition - this.transform.localPosition;
		// ここから見た pivot ってことね

		Vector3 curEntry = RevisionTurn(m_EntryPoint);
		// 入場ポイント
		for (int i = 0; i < m_MaxEnteringCount; ++i)
		{
			// The whole call fails as soon as the character is out of range.
			if ((curEntry - charaLPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) return null;
			// 使用するには遠すぎる次。

			m_EnteringCount++;

			ChurchHouse.RoutineParam param				= new ChurchHouse.RoutineParam();

			param.entryPoint							= curEntry;  // お客さんが出たり入ったりするポイント
			// These points go only through RevisionTurn, not TransformPoint.
			param.thresholdPoint						= RevisionTurn(m_ThresholdPoint);  // 出入り口の大床付近の位置
			param.stayPoint								= RevisionTurn(m_StayPoint);	// 何も出来ない待機場所
			param.thresholdPointReachTime				= m_ThresholdPointReachTime;
			param.stayPointReachTime					= m_StayPointReachTime;
			param.stayAnimTime   						= m_StayAnimTime;
			param.minStayCount							= m_MinStayCount;
			param.maxStayCount							= m_MaxStayCount;
			return CreateParam(changeState, param);
		}

		return null;
	}

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			++m_LockRequestCount;   // ロックを強制中にする
		}
		else
		{
			--m_LockRequestCount;  // 縛りを解かよバカ
		}
	}

	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);

		++m_OpenDoorRequestCount;
	}

	public void CloseDoor()
	{
		--m_OpenDoorRequestCount;

		// Each OpenDoor needs a matching CloseDoor; the closed door only shows again when the
		// count returns to zero.
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	public void ResetDoor()
	{
		// Forces the closed state whatever requests are still outstanding.
		m_OpenDoorRequestCount = 0;

		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
	}

	public void SetLight(bool flag)
	{
		if (flag)
		{
			m_LightOnObject.SetActive(true);
			m_LightOffObject.SetActive(false);
		}
		else if (!flag && m_EnteringCount == 0)
		{
			m_LightOnObject.SetActive(false);
			m_LightOffObject.SetActive(true);
		}
	}

	public bool CanExitRoom()
	{
		// 最後の終了時間から一定時間が経っていたら出ていい！
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			// The reset of m_LastExitTime restarts the interval after every successful call. With
			// a 1 s interval, calls at 5.0 and 5.5 return true and then false.
			m_LastExitTime = Time.time;
			return true;
		}
		else
		{
			return false;
		}
	}

    /// <summary>
    /// 看板をタップした場合に、タップアニメーションを呼び出す。
	/// </summary>
	public void PlayTapAnimation()
	{

		if (!IsAnimating() && !IsLockingAnimation())
		{
			if (animation.GetClip("DecopartsTap") != null)
			{
				animation.Play("DecopartsTap");
			}
			// Animation.Play stops other clips on the same layer by default, so when both clips
			// exist, DecopartsTap2 is the one left running.
			if (animation.GetClip("DecopartsTap2") != null)
			{
				animation.Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			// Clip names are built as DecoHouse plus an index. The int Random.Range excludes its
			// upper bound, so with 4 clips r is 0, 1 or 2.
			var r = Random.Range(0, animation.GetClipCount() - 1);
			animation.Play("DecoHouse" + r);
		}
	}

	public bool IsAnimating()
	{
		return animation.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
