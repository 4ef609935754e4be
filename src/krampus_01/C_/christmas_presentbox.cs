/*
 * Lets characters enter a box deco, one at a time by default. IsUsable admits a character in range
 * while fewer than m_MaxEnteringCount are inside and raises the count. It passes the turned entry,
 * jump, sleep and exit points, the sleep and close time ranges, the rates, and the lid and parent
 * Animation components to the character's state. Finish lowers the count and returns the lid to
 * its default pose.
 */
using UnityEngine;

public class ChristmasPresentBox : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 sleepPoint;
        public Vector3 exitPoint;
        public Animation pumpkinBox_LidAnimation;
        public Animation parentAnimation;

        public float sleepingMinTime;
        public float sleepingMaxTime;
        public float closeMinTime;
        public float closeMaxTime;
        
        public int sleepLibCloseRate;
        public int jumpRate;
    }

    [SerializeField] private Vector3    m_EntryPoint;					// 入る？入ろう？入ってください
    [SerializeField] private Vector3    m_JumpPoint;					// 跳ねるときのお尻（高い）
    [SerializeField] private Vector3    m_SleepPoint;					// プレゼントボックス内で眠っているときのマンドラの位置
    [SerializeField] private Vector3    m_ExitPoint;					// 出るときのお尻（低い）
    [SerializeField] private Animation  PumpkinBox_LidAnimation;		// マンドラが飛び出したあとのふたの挙動
    [SerializeField] private Animation  ParentAnimation;

    [SerializeField] private int        m_MaxEnteringCount   = 1;		// デフォは最大で一匹
    [SerializeField] private float      m_SleepingMinTime    = 30f;		// このくらい寝てるかも(秒)
    [SerializeField] private float      m_SleepingMaxTime    = 60f;		// このくらい寝てるかも(秒)
    /// <summary>
    /// Stored as ints; they become the float closeMinTime and closeMaxTime in RoutineParam.
    /// </summary>
    [SerializeField] private int        m_CloseMinTime       = 10;		// マンドラが指定された時間経ったら閉める
    [SerializeField] private int        m_CloseMaxTime       = 20;		// 最大だとこれだけまつ
    [SerializeField] private int        m_SleepLibCloseRate  = 50;		// これだけの確率でマンドラはボックス内で眠る
    [SerializeField] private int        m_JumpRate           = 50;		// これだけの確率でジャンプしてからボックスに入る

    private int     m_EnteringCount;
    private int     m_LockRequestCount;
    private float   m_LastExitTime;

    /// <summary>
    /// Fixed local position that LidSetDefault restores after each finish.
    /// </summary>
    private readonly Vector3 LidDefaultLocalPosition = new Vector3(0.0f, 1.5f, -0.08f);
	
    /// <summary>
    /// Not serialized, so every box hands out this same state.
    /// </summary>
    private CharacterState changeState = CharacterState.Decoparts_ChristmasPresentBox;

	public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    public override bool IsBusy()
    {
        return (m_EnteringCount > 0);
    }

    public override bool IsAllBusy()
    {
        return (m_EnteringCount >= m_MaxEnteringCount);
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
        // The lid is reset on every finish, whether or not other characters are still counted
        // inside.
        m_EnteringCount--;
        LidSetDefault();
    }

    protected override void Awake()
    {
        base.Awake();

        m_EnteringCount = 0;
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
            // Returns null outright when out of range. The count rises only on success, so a
            // refused character leaves no reservation.
            if ((curEntry - charaLPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) return null;
            // 使用するには遠すぎる次。

            m_EnteringCount++;

            // Points go through RevisionTurn only, relative to the box, like the distance test
            // above.
            ChristmasPresentBox.RoutineParam param		= new ChristmasPresentBox.RoutineParam();

            param.entryPoint = curEntry;  // お客さんが出たり入ったりする地点
            param.jumpPoint = RevisionTurn(m_JumpPoint);
            param.sleepPoint = RevisionTurn(m_SleepPoint);
            param.exitPoint = RevisionTurn(m_ExitPoint);
            param.pumpkinBox_LidAnimation = PumpkinBox_LidAnimation;
            param.sleepingMinTime = m_SleepingMinTime;
            param.sleepingMaxTime = m_SleepingMaxTime;
            param.sleepLibCloseRate = m_SleepLibCloseRate;
            param.jumpRate = m_JumpRate;
            param.closeMinTime = m_CloseMinTime;
            param.closeMaxTime = m_CloseMaxTime;
            param.parentAnimation = ParentAnimation;

            return CreateParam(changeState, param);
        }

        return null;
    }

    public bool IsAnimating()
    {
        return animation.isPlaying;
    }

    public void LidSetDefault()
    {
        // The position is set locally, but the rotation is set in world space to identity.
        PumpkinBox_LidAnimation.transform.localPosition = LidDefaultLocalPosition;
        PumpkinBox_LidAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
    }
}
