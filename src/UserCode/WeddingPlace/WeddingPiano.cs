/*
 * Lets a limited number of characters (m_MaxEnteringCount, default 1) claim a piano and play it.
 * IsUsable checks that the character is close enough to the single entry point, counts it in
 * m_EnteringCount and hands it a RoutineParam with the entry, play and exit points passed through
 * RevisionTurn, plus the timing values. Finish undoes that count and stops the piano sound. Every
 * busy query is derived from m_EnteringCount, so each claim made through IsUsable needs a matching
 * Finish, or the piano keeps reporting itself as full.
 */
using UnityEngine;

/// <summary>
/// 教会のピアノ.
/// </summary>
public class WeddingPiano : DecopartsManager {

    /// <summary>
    /// 演奏開始時のポイント
    /// </summary>
    [SerializeField]
    private Vector3 m_EntryPoint;

    /// <summary>
    /// 演奏ポイント.
    /// </summary>
    [SerializeField]
    private Vector3 m_PlayPoint;

    /// <summary>
    /// 演奏終了地点.
    /// </summary>
    [SerializeField]
    private Vector3 m_ExitPoint;

    /// <summary>
    /// 椅子に座っている時間.
    /// </summary>
    [SerializeField]
    private float m_SitTime;

    /// <summary>
    /// 椅子に座るタイミング.
    /// </summary>
    [SerializeField]
    private float m_SitStartTiming;

    /// <summary>
    /// 関数制御用コントローラ.
    /// </summary>
    [SerializeField]
    private ObjectManager m_ObjectManager;

    /// <summary>
    /// 登録されている個数.
    /// </summary>
    private int m_EnteringCount;

    /// <summary>
    /// 最大同時演奏鍵盤キャラ数
    /// </summary>
    [SerializeField]
    private int m_MaxEnteringCount = 1;

    /// <summary>
    /// 演奏が始まってから終わるまでの最小時間.
    /// </summary>
    [SerializeField]
    private float m_MinPlayTime = 30;

    /// <summary>
    /// 演奏が始まってから終わるまでの最大時間.
    /// </summary>
    [SerializeField]
    private float m_MaxPlayTime = 60;

    /// <summary>
    /// Character state requested through CreateParam for every character that IsUsable accepts.
    /// </summary>
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_WeddingPiano;

    /// <summary>
    /// ルーチン用パラメータ.
    /// </summary>
    public class RoutineParam {
        /// <summary>
        /// The entry, play and exit points arrive already passed through RevisionTurn, so they
        /// match the piano's current facing.
        /// </summary>
        public Vector3 entryPoint;
        public Vector3 playPoint;
        public Vector3 exitPoint;
        public ObjectManager objectManager;
        public float minPlayTime;
        public float maxPlayTime;
        public float sitTime;
        public float sitStartTimings;
    };

    /// <summary>
    /// エントリーポイントの取得.
    /// </summary>
    /// <returns>エントリーポイント一覧</returns>
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    /// <summary>
    /// 使用されているか.
    /// </summary>
    /// <returns>使用中</returns>
    public override bool IsBusy() {
        return m_EnteringCount > 0;
    }
    public override bool IsAllBusy() {
        // The piano is full once the count reaches the maximum. With the default maximum of 1, a
        // single player makes it both busy and full.
        return m_EnteringCount >= m_MaxEnteringCount;
    }

    /// <summary>
    /// The index is ignored: there is only one entry point, so it is blocked exactly when the piano
    /// is full.
    /// </summary>
    public override bool IsBusyByEntryPoint(int i) {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    public void Finish() {
        // Decrements but never goes below 0, so an extra Finish call cannot leave a negative count
        // that would let more players in than the maximum.
        m_EnteringCount = (m_EnteringCount < 1) ? 0 : m_EnteringCount - 1;
        // 演奏終了時、BGMをフェードアウトしていく.
        EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(0);
        // SEを止める.
        EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.WEDDINGPIANO);
    }

    protected override void Awake() {
        base.Awake();
        m_EnteringCount = 0;
    }

    protected override Param IsUsable(Character chara) {
        if (IsAllBusy()) {
            return null;
        }

        // Character position relative to the piano, in the same local space as the entry point it
        // is compared against.
        var scale = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entryPoint = RevisionTurn(m_EntryPoint);

        // 演奏している最大数を超えていなかったら.
        if (m_EnteringCount < m_MaxEnteringCount) {
            // Too far from the entry point: the character is rejected without touching the count.
            if ((entryPoint - scale).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                return null;
            }
            // Counted before returning, so a second character checked in the same frame already
            // sees the slot as taken.
            m_EnteringCount++;

            // キャラクターパラメーター設定.
            RoutineParam routineParam = new RoutineParam();
            routineParam.entryPoint = entryPoint;
            routineParam.playPoint = RevisionTurn(m_PlayPoint);
            routineParam.exitPoint = RevisionTurn(m_ExitPoint);
            routineParam.minPlayTime = m_MinPlayTime;
            routineParam.maxPlayTime = m_MaxPlayTime;
            routineParam.sitTime = m_SitTime;
            routineParam.sitStartTimings = m_SitStartTiming;
            routineParam.objectManager = m_ObjectManager;

            return CreateParam(changeState, routineParam);
        }
        return null;
    }

    /// <summary>
    /// キャラクターの演奏モーションが実行されているか.
    /// </summary>
    /// <returns>演奏モーションが実行されているならtrue、違えばfalse</returns>
    public bool IsAnimating() {
        // Reports the legacy Animation component on the piano's own object, not the character's
        // animation.
        return animation.isPlaying;
    }
}
