/*
 * Runs an oden stand decoration where characters take free seats, each entry with a bit in sits.
 * IsUsable reserves the first free entry in reach and returns a RoutineParam with that seat's
 * points, sitting times and the stand's ProcessingFacilityManager. Finish clears the bit with the
 * returned mask. The stand reports itself as animating, blocking its own animation, while every
 * seat is taken or the facility reads as closed.
 */
using UnityEngine;

public class OdenStand : DecopartsManager
{
    [SerializeField]
    private Vector3[] entryPoints;
    [SerializeField]
    private Vector3[] sitPoints;
    [SerializeField]
    private Vector3 sleepPoint;

    private int sits = 0;

    /// <summary>
    /// Raised by IsUsable when the facility looks closed and not cleared here; IsOdenStandClose
    /// recomputes the condition on each call instead.
    /// </summary>
    public bool closeOdenStand = false; // 休業中ならtrueになる

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_OdenStand;

    [SerializeField]
    float sitTime = 0.8f;			//座る時間
    [SerializeField]
    float sitStartTimiing = 0.7f;	//座るアニメーション開始タイミング
    [SerializeField]
    float sideSitTime = 0.8f;		//座る時間
    [SerializeField]
    float sideSitStartTiming = 0.7f;//座るアニメーション開始タイミング
    [SerializeField]
    float minSitTime = 5.0f;
    [SerializeField]
    float maxSitTime = 10.0f;

    public class RoutineParam
    {
        public Vector3 entryPoint;                              //入口位置
        public Vector3 sitPoint;                                //座る位置
        public Vector3 sleepPoint;                              //寝る位置
        public float sitTime;                                   //座る時間
        public float sitStartTiming;                            //座るアニメーション開始タイミング
        public bool sleep;                                      //起きているか寝ているか
        public int useMask;                                     //使用マスク


        public float minActionTime;
        public float maxActionTime;

        public ProcessingFacilityManager facility;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return sits != 0;
    }

    public override bool IsAllBusy()
    {
        // Seats are counted from sitPoints: with 2 seats the mask is 0b11, and the stand is full
        // when both low bits are set.
        int sitsMax = (1 << sitPoints.Length) - 1;
        return (sits & sitsMax) == sitsMax;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Shift binds tighter than &, so this tests the entry's own bit.
        return (sits & 1 << entryPointIndex) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        // おでんスタンド休憩中はアニメーションしない
        if (IsAllBusy() || IsOdenStandClose())
        {
            return true;
        }

        return false;
    }

    // 初期化
    protected override void Awake()
    {
        base.Awake();
        sits = 0; // 要素を全て0に
    }

    public void Finish(int useMask)
    {
        // useMask is the value IsUsable put in the param, so only that seat is freed.
        sits &= ~useMask;
    }

    protected override Param IsUsable(Character chara)
    {
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; i++)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            int b = 1 << i;
            if ((sits & b) != 0)
            {
                continue;
            }
            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // おでんスタンドが休業中の場合
            ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager>();
            if (facility != null)
            {
                // The stand counts as closed when the building-completion flag is set, or when
                // there is no cooking start time and no waiting item; the seat is reserved and a
                // param returned either way.
                if (facility.GetBuildingCompletionFlag() || (facility.m_CookingStartTime == 0 && facility.GetWaitItemList().Count == 0))
                {
                    closeOdenStand = true;
                }
            }

            //ルーチンパラメータを作成し、帰る
            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            param.sitStartTiming = sitStartTimiing;
            param.sitTime = sitTime;
            param.sitPoint = RevisionTurn(sitPoints[i]);
            param.useMask = b;
            param.sleep = false;

            param.minActionTime = minSitTime;
            param.maxActionTime = maxSitTime;

            // Null when the GameObject has no ProcessingFacilityManager.
            param.facility = GetComponent<ProcessingFacilityManager>();

            // Reserved just before returning, so the next call skips this seat until Finish.
            sits |= param.useMask;

            return CreateParam(changeState, param);
        }

        return null;
    }

    public bool IsOdenStandClose()
    {
        ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager>();
        if (facility != null)
        {
            // Same closed condition as in IsUsable.
            if (facility.GetBuildingCompletionFlag() || (facility.m_CookingStartTime == 0 && facility.GetWaitItemList().Count == 0))
            {
                return true;
            }
        }

        return false;
    }
}
