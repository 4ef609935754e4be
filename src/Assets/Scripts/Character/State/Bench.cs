using UnityEngine;

public class Bench : DecopartsManager
{
    /// <summary>
    /// 座り方
    /// </summary>
    public enum ActionType
    {
        Sit,
        Dive,
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;          //!< 入場座標
        public Vector3 actionPoint;         //!< 座る座標
        public ActionType actionType;       //!< 座り方
        public float actionStartTiming;     //!< 座り始めるタイミング(入場座標から座る座標への割合)
        public float actionTime;            //!< 座る(とびこむ)動作の時間
        public float action2StartTiming;    //!< とびこみ中にダイヴに切り替えるタイミング
        public float diveJumpHeight;        //!< とびこむ高さ
        public Vector3 diveLandingOffset;   //!< とびこんだ後に降りる位置(入場座標から)
        public float minSitTime;            //!< 居座る時間の最小値
        public float maxSitTime;            //!< 居座る時間の最大値
        public float situpTime;             //!< 降りる時間
        public int useFlag;                 //!< 占有フラグ
    }

    [SerializeField]
    Vector3[] entryPoints;
    [SerializeField]
    Vector3[] actionPoints;
    [SerializeField]
    float actionStartTiming = 0.7f;
    [SerializeField]
    float sitTime = 0.8f;
    [SerializeField]
    float diveTime = 0.6f;
    [SerializeField]
    float action2StartTiming = 0.5f;
    [SerializeField]
    float diveJumpHeight = 1.0f;
    [SerializeField]
    Vector3 diveLandingOffset;
    [SerializeField]
    int divePro = 30;                   // とびこむ確率
    [SerializeField]
    float minSitTime = 5.0f;
    [SerializeField]
    float maxSitTime = 10.0f;
    [SerializeField]
    float situpTime = 0.8f;
    [SerializeField]
    ParticleSystem dustParticle;
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_Bench;

    int used = 0;                       // 占有フラグ

    public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
    public override bool IsBusy() { return used != 0; }
    public override bool IsAllBusy() { int full = ((1 << entryPoints.Length) - 1); return (used & full) == full; }
    public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }
    public override bool IsPlayingAnimation() { return IsAllBusy(); }

    protected override void Awake() { base.Awake(); used = 0; }

    public void Finish(int useFlag)
    {
        used &= ~useFlag;
    }

    /// <summary>
    /// とびこんだときの土ぼこり
    /// </summary>
    public void EmmitDustParticle()
    {
        if (dustParticle != null) {
            dustParticle.Play();
        }
    }

    protected override Param IsUsable(Character chara)
    {
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i) {
            int maskFlg = (1 << i);
            if ((used & maskFlg) != 0) {
                continue;
            }

            Vector3 entryPos = RevisionTurn(entryPoints[i]);
            if ((entryPos - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPos;
            param.actionPoint = RevisionTurn(actionPoints[i]);
            param.actionType = Random.Range(0, 100) < divePro ? ActionType.Dive : ActionType.Sit;
            param.actionStartTiming = actionStartTiming;
            param.actionTime = param.actionType == ActionType.Dive ? diveTime : sitTime;
            param.action2StartTiming = action2StartTiming;
            param.diveJumpHeight = diveJumpHeight;
            param.diveLandingOffset = RevisionTurn(diveLandingOffset);
            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;
            param.situpTime = situpTime;
            param.useFlag = maskFlg;

            used |= maskFlg;

            return CreateParam(changeState, param);
        }

        return null;
    }
}
