/*
 * Runs a ball-pool decoration that admits characters standing at its entry point and hands each
 * one a routine description. IsUsable checks free capacity and distance, claims a slot, randomly
 * chooses a dive or a jump routine, fills RoutineParam and wraps it with CreateParam under
 * changeState. m_EnteringCount is the shared occupancy that all the busy queries read; each
 * admitted character must later call Finish to free its slot. PlaySE and IsAnimating report on or
 * react to the object's own renderer and animation.
 */
using UnityEngine;

public class BallPool : DecopartsManager
{
    [SerializeField]
    private float m_ThresholdPointReachTime = 0.05f;
    [SerializeField]
    private float m_SitTime = 0.05f;
    [SerializeField]
    private int m_MaxEnteringCount = 1;
    [SerializeField]private int m_JumpCountMAX = 3;
    [SerializeField]private int m_JumpCountMIN = 3;
    [SerializeField]private int m_TermCountMIN = 1;
    [SerializeField]private int m_TermCountMAX = 4;
    [SerializeField]
    private Vector3 m_EntryPoint;
    [SerializeField]
    private Vector3 m_JumpPoint;
    [SerializeField]
    private Vector3 m_ExitPoint;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_BallPool;
    [SerializeField]
    private GameObject m_BallParticle;
    [SerializeField]
    private Vector3 m_ParticlePoint;
    [SerializeField]
    private Vector3 m_JumpPositionHigh;
    [SerializeField]
    private float diveParsent;
    [SerializeField]
    private float diveTime;
    [SerializeField]
    private float diveStartTiming;
    [SerializeField]
    private float diveJumpHeight;
    [SerializeField]
    private float diveAnimeSwitchTiming;
    [SerializeField]
    private float diveSitupTime;
    [SerializeField]
    private Vector3 diveLandingOffset;
    [SerializeField]
    public Vector3 divePoint;
    [SerializeField]
    private float minSitTime = 5.0f;
    [SerializeField]
    private float maxSitTime = 10.0f;

    /// <summary>
    /// Number of characters admitted and not yet finished; the busy checks compare it against
    /// m_MaxEnteringCount.
    /// </summary>
    private int m_EnteringCount;
    private int m_LockRequestCount;
    private float m_LastExitTime;

    /// <summary>
    /// Carries the routine settings to the character; only the fields of the chosen action type are
    /// filled by IsUsable.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 stayPoint;
        public Vector3 exitPoint;
        public float thresholdPointReachTime;
        public float sitTime;
        public float stayPointReachTime;
        public float stayAnimTime;

        public GameObject particle;
        public Vector3 particlePoint;
        public Vector3 jumpPointHigh;

        public int jumpCountMax;
        public int jumpCountMin;

        public int termCountMin;
        public int termCountMax;

        public float actionStartTiming;
        public float action2StartTiming;
        public float diveJumpHeight;
        public Vector3 diveLandingOffset;

        public ActionType actionType;
        public float actionTime;
        public Vector3 actionPoint;
        public float situpTime;

        public float minSitTime;
        public float maxSitTime;
    }

    public enum ActionType{
        Jump,
        Dive,
    }

    public override Vector3[] GetEntryPoints()
    {
        // The single entry point is mirrored the same way as in IsUsable, so callers see where the
        // distance check is measured.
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

    public override bool IsBusyByEntryPoint(int i)
    {
        // There is one shared entry, so the index is ignored and the answer is the overall
        // capacity state.
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish()
    {
        // Pairs with the increment in IsUsable; it has no lower bound, so calling it without a
        // matching admission drives the count below zero.
        m_EnteringCount--;
    }

    protected override void Awake()
    {
        base.Awake();
        m_EnteringCount = 0;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Full pools return null before any distance work; with m_MaxEnteringCount 0 this always
        // happens.
        if (IsAllBusy())
        {
            //空きなし
            return null;
        }

        // キャラクターが入口から離れていたら受付拒否
        var charaPos = chara.transform.localPosition - transform.localPosition;

        // 入口
        var plasticPool = RevisionTurn(m_EntryPoint);

        // 入口にいないなら拒否
        for (int i = 0; i < m_MaxEnteringCount; ++i)
        {
            // 入口と自分が距離が離れているか
            if ((plasticPool - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                // The check uses squared distances, so ENTRY_DISTANCE_LIMIT_SQR is a squared
                // length. charaPos is taken from local positions, so both objects are assumed to
                // share a parent space.
                return null;
            }

            // The slot is claimed before the routine is built, so a concurrent query already sees
            // the pool as busy.
            m_EnteringCount++;

            // diveParsent is a percentage: 30 yields a dive on roughly 30% of admissions, and 0
            // never dives.
            bool doveAct= Random.Range(0.0f,100.0f) < diveParsent;

            var param1 = new RoutineParam();
            param1.entryPoint = plasticPool;
            param1.jumpPoint = RevisionTurn(m_JumpPoint);
            param1.exitPoint = RevisionTurn(m_ExitPoint);
            // Only the dive fields and the shared particle settings are set here; the jump counts
            // stay at their defaults.
            if(doveAct){
                param1.actionStartTiming = diveStartTiming;
                param1.actionTime = diveTime;
                param1.actionPoint = RevisionTurn(divePoint);
                param1.situpTime = diveSitupTime;
                param1.action2StartTiming = diveAnimeSwitchTiming;
                param1.diveJumpHeight = diveJumpHeight;
                param1.diveLandingOffset = diveLandingOffset;
                param1.minSitTime = minSitTime;
                param1.maxSitTime = maxSitTime;
                param1.particle = m_BallParticle;
                param1.particlePoint = m_ParticlePoint;
                param1.actionType = ActionType.Dive;
            }else{
                param1.thresholdPointReachTime = m_ThresholdPointReachTime;
                param1.sitTime = m_SitTime;
                param1.particle = m_BallParticle;
                param1.particlePoint = m_ParticlePoint;
                param1.jumpPointHigh = m_JumpPositionHigh;
                param1.jumpCountMax = m_JumpCountMAX;
                param1.jumpCountMin = m_JumpCountMIN;
                param1.termCountMax = m_TermCountMAX;
                param1.termCountMin = m_TermCountMIN;
                param1.actionType = ActionType.Jump;
            }
            // The loop body returns on its first pass, so at most one slot is claimed per call.
            return CreateParam(changeState, param1);
        }

        // ここにはこない
        return null;
    }

    public bool IsAnimating()
    {
        return animation.isPlaying;
    }

    public void PlaySE()
    {
        bool isVisible = renderer.isVisible;
        // The sound plays only while the renderer is visible to some camera.
        if (isVisible)
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BallPool, -1);
        }
    }
}
