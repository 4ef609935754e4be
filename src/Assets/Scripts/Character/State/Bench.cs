/*
 * Picks a seat for a cat through SeatDecoparts.TakeSeat and builds a RoutineParam for it: the
 * turned entry and action points, a random choice between sitting and diving, the timings and the
 * seat's bit in useFlag. Seat occupancy is kept by the base class; this class only reads the
 * returned index.
 */
using UnityEngine;

public class Bench : SeatDecoparts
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

    /// <summary>
    /// One point per seat, indexed like the base entryPoints, so it must cover every index TakeSeat
    /// can return.
    /// </summary>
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

    /// <summary>
    /// とびこんだときの土ぼこり
    /// </summary>
    public void EmmitDustParticle()
    {
        // The dust particle is optional; without one nothing plays.
        if (dustParticle != null) {
            dustParticle.Play();
        }
    }

    protected override Param IsUsable(Character chara)
    {
        int i = TakeSeat(chara);
        // A negative index means no free seat, so no param is built.
        if (i < 0) {
            return null;
        }

        RoutineParam param = new RoutineParam();
        param.entryPoint = RevisionTurn(entryPoints[i]);
        param.actionPoint = RevisionTurn(actionPoints[i]);
        // Random.Range(0, 100) returns 0 to 99, so divePro 30 dives on 30 of 100 rolls; 0 never
        // dives and 100 or more always does.
        param.actionType = Random.Range(0, 100) < divePro ? ActionType.Dive : ActionType.Sit;
        param.actionStartTiming = actionStartTiming;
        // With the defaults a dive takes 0.6 seconds and sitting takes 0.8.
        param.actionTime = param.actionType == ActionType.Dive ? diveTime : sitTime;
        param.action2StartTiming = action2StartTiming;
        param.diveJumpHeight = diveJumpHeight;
        param.diveLandingOffset = RevisionTurn(diveLandingOffset);
        param.minSitTime = minSitTime;
        param.maxSitTime = maxSitTime;
        param.situpTime = situpTime;
        // One bit per seat, e.g. seat 2 gives 4.
        param.useFlag = 1 << i;

        return CreateParam(changeState, param);
    }
}
