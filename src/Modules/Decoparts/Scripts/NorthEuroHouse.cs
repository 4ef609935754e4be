/*
 * Runs a small house decoration that characters walk into. IsUsable checks that a character is
 * near the single entry point and counts it as entering. It then passes a RoutineParam with the
 * entry, threshold and stay points and timings to CreateParam with changeState, and Finish later
 * counts the character out. The entering count drives IsBusy, IsAllBusy and the lit windows. Door
 * visuals are reference-counted through OpenDoor and CloseDoor, and held lock requests block
 * animation. A static list of every awake house lets GetRandomDecoHouse pick one that has room.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 小屋デコパーツ
/// </summary>
public class NorthEuroHouse : DecopartsManager
{
    //入口位置
    [SerializeField]
    protected Vector3 m_EntryPoint;
    //閾値までの移動位置
    [SerializeField]
    protected Vector3 m_ThresholdPoint;
    //止まった位置
    [SerializeField]
    protected Vector3 m_StayPoint;
    [SerializeField]
    protected CharacterState changeState = CharacterState.Decoparts_NorthEuroHouse;
    //到着までの時間
    [SerializeField]
    protected float m_ThresholdPointReachTime = 0.8f;
    //到着までの時間
    [SerializeField]
    protected float m_StayPointReachTime = 0.8f;
    //休憩している時間
    [SerializeField]
    protected float m_StayAnimTime = 0.8f;
    //同時に感時可能数
    [SerializeField]
    protected int m_MaxEnteringCount = 2;
    //滞在できる最低数
    [SerializeField]
    protected int m_MinStayCount = 3;
    //滞在できる最大数
    [SerializeField]
    protected int m_MaxStayCount = 5;
    [SerializeField]
    protected float m_ExitRoomInterval = 1f;
    [SerializeField]
    protected GameObject m_CloseDoorObject = null;
    [SerializeField]
    protected GameObject m_OpenDoorObject = null;
    [SerializeField]
    protected GameObject m_LightUpWindow = null;
    [SerializeField]
    protected GameObject m_LightDownWindow = null;

    // 侵入部屋数
    protected int m_EnteringCount = 0;
    /// <summary>
    /// Counts OpenDoor calls not yet matched by CloseDoor; the closed door is shown again only when
    /// this returns to zero.
    /// </summary>
    private int m_OpenDoorRequestCount = 0;
    /// <summary>
    /// Held lock requests; while above zero, PlayTapAnimation and PlayAnimation return without
    /// playing.
    /// </summary>
    private int m_LockRequestCount = 0;
    /// <summary>
    /// Time.time of the last exit CanExitRoom allowed; starting at zero, the first call succeeds
    /// once Time.time passes m_ExitRoomInterval.
    /// </summary>
    private float m_LastExitTime = 0;

    /// <summary>
    /// ルーチンパラメータクラス
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;          //入口位置
        public Vector3 thresholdPoint;      //閾値までの移動位置
        public Vector3 stayPoint;           //止まった位置
        public float thresholdPointReachTime; //閾値の到達時間
        public float stayPointReachTime;    //待機位置の到達時間
        public float stayAnimTime;          //待機位置でアニメーション再生する時間
        public int minStayCount;            //最小滞在可能数
        public int maxStayCount;            //最大滞在可能数
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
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
    /// The index is ignored because there is one shared entry, which counts as busy only when the
    /// house is full.
    /// </summary>
    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    /// <summary>
    ///	アニメーション中かどうか
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish()
    {
        // Pairs with the increment in IsUsable; each accepted character must call this once, or
        // IsBusy and the lit windows stay on.
        m_EnteringCount--;
    }

    protected override void Awake()
    {
        base.Awake();
        m_EnteringCount = 0;

        // Registering here and removing in OnDestroy keeps the static list to live houses for
        // GetRandomDecoHouse.
        decoHouses.Add(this);
    }

	private void OnDestroy()
	{
		decoHouses.Remove (this);
	}

    static List<NorthEuroHouse> decoHouses = new List<NorthEuroHouse>();

    /// <summary>
    /// 空きのある小屋をランダムに取得する．（設置済みの小屋のみから抽出する）
    /// </summary>
    public static NorthEuroHouse GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }

        // house != null also drops destroyed Unity objects; only houses whose objManager reports
        // IsFixed and that still have room are candidates.
        var visibleHouses =
            (from house in decoHouses
                where house != null &&
                house.objManager != null &&
                house.objManager.IsFixed() &&
                !house.IsAllBusy()
                select house)
            .ToArray();

        if (visibleHouses.Length <= 0)
        {
            return null;
        }
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to Length
        // - 1 can be chosen.
        return visibleHouses[Random.Range(0, visibleHouses.Length)];
    }

    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy()) return null;

        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
        Vector3 entryPoint = RevisionTurn(m_EntryPoint);
        // The loop body returns on its first pass, so this acts as one check of the single entry
        // point.
        for (int i = 0; i < m_MaxEnteringCount; ++i)
        {
            //距離判定
            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            // The place is reserved before the param is built; Finish releases it.
            m_EnteringCount++;

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
            param.stayPoint = RevisionTurn(m_StayPoint);
            param.thresholdPointReachTime = m_ThresholdPointReachTime;
            param.stayPointReachTime = m_StayPointReachTime;
            param.stayAnimTime = m_StayAnimTime;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;

            return CreateParam(changeState, param);
        }
        return null;
    }

    /// <summary>
    /// Lock requests nest: each true call must be matched by a false call before animations can
    /// play again.
    /// </summary>
    public void RequestLockAnimation(bool isLock)
    {
        if (isLock)
        {
            m_LockRequestCount++;
        } else
        {
            m_LockRequestCount--;
        }
    }

    public void OpenDoor()
    {
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);
        m_OpenDoorRequestCount++;
    }

    public void CloseDoor()
    {
        m_OpenDoorRequestCount--;
        // With two characters inside, the first CloseDoor leaves the count at 1 and the door open;
        // the second brings it to 0 and shows the closed door.
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }
        // Windows are refreshed on every close, lit while IsBusy still reports someone inside.
        ToggleLightUp();
    }

    public void ResetDoor()
    {
        // Drops all outstanding open requests and forces the closed door and unlit windows,
        // whatever the count was.
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);
        if (m_LightDownWindow != null && m_LightUpWindow != null)
        {
            m_LightUpWindow.SetActive(false);
            m_LightDownWindow.SetActive(true);
        }
    }

    public bool CanExitRoom()
    {
        // With m_ExitRoomInterval 1: a call at 10.0 succeeds and records 10.0, one at 10.5 fails,
        // one at 11.2 succeeds. Only a successful call updates the stored time.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    public void PlayTapAnimation()
    {
		if(IsAnimating() || IsLockingAnimation())
		{
			return;
		}

		// Animation.Play in its default mode stops other clips on the same layer, so when both tap
		// clips exist the second call replaces the first.
		if(animation.GetClip("DecopartsTap") != null)
		{
			animation.Play("DecopartsTap");
		}
		if(animation.GetClip("DecopartsTap2") != null)
		{
			animation.Play("DecopartsTap2");
		}
    }

    public virtual void PlayAnimation()
    {
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }

        // Random.Range with ints excludes the upper bound, so with 4 clips num is 0 to 2 and only
        // DecoTreeHouse0 to DecoTreeHouse2 can be played.
        int num = Random.Range(0, animation.GetClipCount() - 1); // ランダムで0～アニメーション数を作る
        animation.Play("DecoTreeHouse" + num);
    }

    public virtual void ToggleLightUp()
    {
        if (m_LightDownWindow != null && m_LightUpWindow != null)
        {
            bool isInside = IsBusy();
            m_LightUpWindow.SetActive(isInside);
            m_LightDownWindow.SetActive(!isInside);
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
