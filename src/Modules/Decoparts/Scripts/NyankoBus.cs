/*
 * Runs a bus decoration that seats up to m_MaxEnteringCount characters. Entry points, the
 * usability check and per-entry busy state are delegated to a QueueSystem component found in
 * Awake. Assign gives each arrival the lowest free seat bit in used, with that seat's entry,
 * middle, jump and action points; only seat 0 is marked standing. Play turns true when the
 * entering count reaches the maximum. Once CatCount has brought the count back to zero, Finish
 * clears the seat bit, ends Play and reopens the bus. Doors are reference-counted, and animations
 * wait while lock requests are held.
 */
using UnityEngine;

/// <summary>
/// ネコバスデコパーツ
/// </summary>
public class NyankoBus : DecopartsManager
{
    [SerializeField]
    private bool simultaneousUse = false; //同時にデコパーツを扱えるかどうか

    //入口位置
    [SerializeField]
    public Vector3[] entryPoints;
    //移動地点
    [SerializeField]
    public Vector3[] middlePoints;
    //ジャンプ地点
    [SerializeField]
    public Vector3[] jumpPoints;
    //アクション位置
    [SerializeField]
    public Vector3[] actionPoints;

    [SerializeField]
    float m_StartActionTiming = 0.5f;				//アクション開始タイミング
    [SerializeField]
    float m_StayAnimTime = 0.8f;					//待機位置でアニメーション再生する時間
    [SerializeField]
    float m_ExitRoomInterval = 1f;
    [SerializeField]
    float m_ActionTime = 0.1f;
    [SerializeField]
    int m_MinStayCount = 3;							//最小滞在可能数
    [SerializeField]
    int m_MaxStayCount = 3;							//最大滞在可能数
    [SerializeField]
    int m_MaxEnteringCount = 3;						//同時に感時可能匹数
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_NyankoBus;
    [SerializeField]
    GameObject m_CloseDoorObject = null;
    [SerializeField]
    GameObject m_OpenDoorObject = null;

    private int m_OpenDoorRequestCount = 0;
    private int m_EnteringCount = 0;                //侵入部屋数
    private int m_LockRequestCount = 0;
    private float m_LastExitTime = 0;
    /// <summary>
    /// Taken from the same GameObject in Awake; the queue overrides call it without a null check,
    /// so the component must be present.
    /// </summary>
    private QueueSystem queue;

    /// <summary>
    /// ルーチンパラメータクラス
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;          //入口位置
        public Vector3 middlePoint;         //通過位置
        public Vector3 jumpPoint;           //飛んでる位置
        public Vector3 actionPoint;         //繰り返し位置
        public int useFlag;                 //識別フラグ
        public bool standing;               //一番入口側で待つかどうか
        public float stayAnimTime;          //待機位置でアニメーション再生する時間
        public float actionTime;            //アクション時間
        public float actionStartTiming;     //アクション開始タイミング
        public int minStayCount;            //最小滞在可能数
        public int maxStayCount;            //最大滞在可能数
    }

    public override Vector3[] GetEntryPoints()
    {
        return queue.GetEntryPoints();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return queue.IsBusyByEntryPoint(entryPointIndex);
    }

    public override bool UsedQueueSystem()
    {
        return true;
    }

    protected override Param IsUsable(Character chara)
    {
        return queue.IsUsable(chara);
    }

    public override bool AcceptableFromQueue()
    {
        // The queue may hand over a character only while the bus is open and at least one seat bit
        // is free.
        bool flag = acceptable && !_Full();
        return flag;
    }

    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }

    public override bool IsAllBusy()
    {
        return m_EnteringCount >= m_MaxEnteringCount;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish(int useFlag)
    {
        // Clears only this character's seat, e.g. used 0b111 with useFlag 0b010 becomes 0b101; the
        // entering count is left to CatCount.
        used &= ~useFlag;
        // Play and acceptable reset only when the count is already zero, so CatCount(true) for the
        // last leaver must come before its Finish.
        if (m_EnteringCount == 0)
        { //使用解除
            Play = false;
            acceptable = true;
        }
    }
	
	public bool _Full()
	{
		// All seats are taken when the low m_MaxEnteringCount bits are set; with 3 seats the full
		// mask is 0b111 = 7.
		return used == (1 << m_MaxEnteringCount) - 1;
	}

    /// <summary>
    /// Set by Assign when the last seat fills and cleared by Finish once everyone has left.
    /// </summary>
    public bool Play { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        queue = GetComponent<QueueSystem>();
        used = 0;
        m_EnteringCount = 0;
        acceptable = true;
    }

    // 登録
    private int used = 0;

    /// <summary>
    /// Set back to true by Awake and Finish; AcceptableFromQueue refuses characters while it is
    /// false.
    /// </summary>
    private bool acceptable = true;

    public RoutineParam Assign(Character chara)
    {
        RoutineParam param = new RoutineParam();

        // Finds the lowest clear bit: with used = 0b101 the loop stops at i = 1. Callers must make
        // sure a seat is free (see _Full), since i then indexes all four point arrays.
        int i = 0;
        while ((used & (1 << i)) != 0) i++;

        //使用ビット
        int b = 1 << i;
        used |= b;

        if (i == 0)
        {
            param.standing = true;
        } else
        {
            param.standing = false;
        }

        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        m_EnteringCount++;

        param.entryPoint = RevisionTurn(entryPoints[i]);
        param.middlePoint = RevisionTurn(middlePoints[i]);
        param.jumpPoint = RevisionTurn(jumpPoints[i]);
        param.actionPoint = RevisionTurn(actionPoints[i]);
        param.stayAnimTime = m_StayAnimTime;
        param.actionTime = m_ActionTime;
        param.actionStartTiming = m_StartActionTiming;
        param.minStayCount = m_MinStayCount;
        param.maxStayCount = m_MaxStayCount;
        param.useFlag = b;

        // With m_MaxEnteringCount 3, the third Assign brings the count to 3 and starts Play.
        if (m_EnteringCount == m_MaxEnteringCount)
        {
            Play = true;
        }

        return param;
    }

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
        // The closed door is shown again only once every OpenDoor has been matched.
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }
    }

    /// <summary>
    /// exit true counts a character out, false counts one in; Finish relies on this count reaching
    /// zero.
    /// </summary>
    public void CatCount(bool exit)
    {
        if (exit)
            m_EnteringCount--;
        else
            m_EnteringCount++;
    }

    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);
    }

	public void ResetParam()
	{
		m_EnteringCount = 0;
	}

    public bool CanExitRoom()
    {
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

		if(animation.GetClip("DecopartsTap") != null)
		{
			animation.Play("DecopartsTap");
		}
		if(animation.GetClip("DecopartsTap2") != null)
		{
			animation.Play("DecopartsTap2");
		}
    }

    public void PlayAnimation()
    {
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }

        // Random.Range with ints excludes the upper bound, so with 3 clips only DecoHouse0 or
        // DecoHouse1 can be chosen.
        int num = Random.Range(0, animation.GetClipCount() - 1); // ランダムで0～アニメーション数を作る
        animation.Play("DecoHouse" + num);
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
