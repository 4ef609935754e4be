/*
 * Lets one cat at a time use the pear: IsUsable checks the distance to the single entry point,
 * marks the pear used and copies the turned points, both Animation references, the time ranges and
 * the rates into a RoutineParam for the changeState state. Every busy and animation check returns
 * the used flag, so Finish has to clear it when the routine ends; PlaySE plays the jump sound.
 */
using UnityEngine;

/// <summary>
/// ふなっしーの梨（ふたが開いて中で猫が眠る）
/// </summary>
public class FunassyiPear : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 sleepPoint;
        public Vector3 exitPoint;
        public Animation pumpkinBox_LidAnimation;   // ふたのアニメーション
        public Animation parentAnimation;           // 本体のアニメーション
        public float sleepingMinTime;
        public float sleepingMaxTime;
        public float closeMinTime;
        public float closeMaxTime;
        public int sleepLibCloseRate;               // 眠っている間にふたを閉じる確率
        public int jumpRate;                        // ふたと一緒に飛び出す確率
    }

    [SerializeField]
    Vector3 entryPoint;
    [SerializeField]
    Vector3 jumpPoint;
    [SerializeField]
    Vector3 sleepPoint;
    [SerializeField]
    Vector3 exitPoint;
    [SerializeField]
    Animation lidAnimation;
    [SerializeField]
    float sleepingMinTime = 5f;
    [SerializeField]
    float sleepingMaxTime = 10f;
    [SerializeField]
    float closeMinTime = 3f;
    [SerializeField]
    float closeMaxTime = 5f;
    [SerializeField]
    int sleepLibCloseRate = 50;
    [SerializeField]
    int jumpRate = 30;
    [SerializeField]
    SoundManager.SE jumpSE = SoundManager.SE.Funassyi01;
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_FunassyiPear;

    bool used;

    public override Vector3[] GetEntryPoints() { return RevisionTurn(new[] { entryPoint }); }
    public override bool IsBusy() { return used; }
    public override bool IsAllBusy() { return used; }
    public override bool IsBusyByEntryPoint(int i) { return used; }
    public override bool IsPlayingAnimation() { return used; }

    protected override void Awake()
    {
        base.Awake();
        used = false;
    }

    public void Finish()
    {
        used = false;
    }

    public void PlaySE()
    {
        EL_Singleton<SoundManager>.GetInstance().Play(jumpSE);
    }

    protected override Param IsUsable(Character chara)
    {
        if (used) return null;

        Vector3 toChara = chara.transform.localPosition - transform.localPosition;
        Vector3 entry = RevisionTurn(entryPoint);
        // Squared distance against ENTRY_DISTANCE_LIMIT_SQR; a cat too far away gets null and
        // leaves used unchanged.
        if ((entry - toChara).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) return null;

        // Claimed before the param is built, so no other cat can take the pear until Finish.
        used = true;

        var param = new RoutineParam();
        param.entryPoint = entry;
        param.jumpPoint = RevisionTurn(jumpPoint);
        param.sleepPoint = RevisionTurn(sleepPoint);
        param.exitPoint = RevisionTurn(exitPoint);
        // Animation references are handed over as they are; only positions go through
        // RevisionTurn.
        param.pumpkinBox_LidAnimation = lidAnimation;
        param.parentAnimation = animation;
        // Times and rates are copied as set on the component, with no turning or checks on their
        // ranges.
        param.sleepingMinTime = sleepingMinTime;
        param.sleepingMaxTime = sleepingMaxTime;
        param.closeMinTime = closeMinTime;
        param.closeMaxTime = closeMaxTime;
        param.sleepLibCloseRate = sleepLibCloseRate;
        param.jumpRate = jumpRate;
        return CreateParam(changeState, param);
    }
}
