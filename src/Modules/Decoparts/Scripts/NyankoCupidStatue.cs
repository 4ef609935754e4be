/*
 * Runs a statue decoration where characters each claim a free entry, wait for a partner and sit
 * together. IsUsable reserves the first free entry in reach by setting its bit in m_UseBit and
 * returns a RoutineParam of that entry's points and timings. The character state then registers
 * with Assign, finds the other seat through GetPartner, and ends with Finish, which clears both
 * bit and seat. Update plays the heart animation while seats 0 and 1 are both filled and stops and
 * hides it otherwise. Statue animations run only while no entry is in use.
 */
using UnityEngine;

//＜ハート＞キューピッド像
public class NyankoCupidStatue : DecopartsManager
{
    //入口位置
    [SerializeField]
    public Vector3[] m_EntryPoints;
    //腰掛位置
    [SerializeField]
    public Vector3[] m_SitFromPoints;
    //腰掛位置
    [SerializeField]
    public Vector3[] m_SitToPoints;
    //退場位置
    [SerializeField]
    public Vector3[] m_ExitPoints;
    //２匹揃うまでの最大待機秒数
    [SerializeField]
    public float m_MaxWaitTimeSec;
    //待機アクションの間隔
    [SerializeField]
    public float m_WaitActionInterval;
    //最小着席時間
    [SerializeField]
    public int m_MinSittingTime;
    //最大着席時間
    [SerializeField]
    public int m_MaxSittingTime;
    //立ち位置->着席位置へ移動する際の時間
    [SerializeField]
    public float m_ToSitTime;
    //着席位置->立ち位置へ移動する際の時間
    [SerializeField]
    public float m_FromSitTime;

    //利用フラグビット
    private int m_UseBit;
    //利用フラグビット全て使用時
    private int m_AllUseBit;

    //ハートアニメーション
    [SerializeField]
    Animation m_HeartAnimation;

    //使用者の管理
    CharacterState_Decoparts_NyankoCupidStatue[] m_AssignedCharacter;

    /// <summary>
    ///	入口位置の取得
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    /// <summary>
    /// 使用しているかどうか
    /// </summary>
    public override bool IsBusy()
    {
        return m_UseBit != 0;
    }

    /// <summary>
    /// 入口が無くなっているかどうか
    /// </summary>
    public override bool IsAllBusy()
    {
        return m_UseBit == m_AllUseBit;
    }

    /// <summary>
    /// アニメーション中かどうか
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return m_UseBit == m_AllUseBit;
    }

    /// <summary>
    /// 入口毎に使用しているかどうか
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Shift binds tighter than &, so this tests the entry's own bit: entry 1 is busy when bit
        // 0b10 is set.
        return (1 << entryPointIndex & m_UseBit) != 0;
    }

    /// <summary>
    /// アニメーション可能かどうかをチェック
    /// </summary>
    /// <returns>アニメーション可能かどうか (true:可能、false:不可能)</returns>
    public override bool IsAnimationEnable()
    {
        //どのエリアも使用していない時だけアニメーション可能
        return m_UseBit == 0;
    }

    protected override void Awake()
    {
        base.Awake();

        // One seat per entry point, so the entry array length sets both the seat count and the
        // full mask.
        m_AssignedCharacter = new CharacterState_Decoparts_NyankoCupidStatue[m_EntryPoints.Length];
        // With 2 entry points the full mask is 0b11 = 3, which IsAllBusy and IsPlayingAnimation
        // compare against.
        m_AllUseBit = (1 << m_EntryPoints.Length) - 1;
    }

    /// <summary>
    /// Reads seats 0 and 1 directly every frame, so the statue needs at least two entry points.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        //２匹とも居ていて、ハートアニメーションが再生中でなければ再生
        if (m_AssignedCharacter[0] != null && m_AssignedCharacter[1] != null && !m_HeartAnimation.IsPlaying("NyankoCupidStatueHeart"))
        {
            // The heart object is activated before Play, since an inactive GameObject does not
            // animate.
            m_HeartAnimation.gameObject.SetActive(true);
            m_HeartAnimation.Play();
        }

        if (m_AssignedCharacter[0] == null || m_AssignedCharacter[1] == null)
        {
            if (m_HeartAnimation.IsPlaying("NyankoCupidStatueHeart"))
            {
                m_HeartAnimation.Stop();
                m_HeartAnimation.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// アニメーション終了
    /// </summary>
    public void Finish(RoutineParam param)
    {
        //ビットを下ろす
        m_UseBit &= ~(param.useMask);

        //参加解除
        m_AssignedCharacter[param.characterIndex] = null;
    }

    /// <summary>
    /// アニメーションに参加できるかどうか
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        //既に2匹がアニメーション中なら参加できない
        if (IsAllBusy()) return null;

        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            //使用判定
            int b = 1 << i;
            // Reserved entries are skipped, so no two characters hold the same entry while its bit
            // is set.
            if ((m_UseBit & b) != 0) continue;

            //距離判定
            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
            // Squared lengths avoid a square root; an entry out of reach is skipped and the next
            // one tried.
            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

            //ルーチンパラメータを作成して帰る
            RoutineParam param = new RoutineParam();
            param.characterIndex = i;
            // The points handed to the character go through TransformPoint, while the reach test
            // above uses RevisionTurn offsets.
            param.entryPoint = TransformPoint(m_EntryPoints[i]);
            param.sitFromPoint = TransformPoint(m_SitFromPoints[i]);
            param.sitToPoint = TransformPoint(m_SitToPoints[i]);
            param.exitPoint = TransformPoint(m_ExitPoints[i]);
            param.waitActionInterval = m_WaitActionInterval;
            param.maxWaitTimeSec = m_MaxWaitTimeSec;
            param.minSittingTime = m_MinSittingTime;
            param.maxSittingTime = m_MaxSittingTime;
            param.toSitTime = m_ToSitTime;
            param.fromSitTime = m_FromSitTime;
            // The character passes this mask back to Finish to free exactly this entry.
            param.useMask = b;

            //使用しているビットを立てる
            m_UseBit |= 1 << (i % 32);

            return CreateParam(CharacterState.Decoparts_NyankoCupidStatue, param);
        }
        return null;
    }

    /// <summary>
    /// アニメーションに参加する事の確定
    /// </summary>
    public void Assign(CharacterState_Decoparts_NyankoCupidStatue chara, RoutineParam param)
    {
        // Registration is separate from the reservation in IsUsable; until it happens the seat
        // reads as null to Update and GetPartner.
        m_AssignedCharacter[param.characterIndex] = chara;
    }

    /// <summary>
    /// アニメーションに参加する事をキャンセル
    /// </summary>
    public void Release(CharacterState_Decoparts_NyankoCupidStatue chara, RoutineParam param)
    {
        // Clears the seat only if it still holds this character, so a late Release cannot remove a
        // newer occupant; the entry's bit stays set until Finish.
        if (m_AssignedCharacter[param.characterIndex] == chara)
        {
            m_AssignedCharacter[param.characterIndex] = null;
        }
    }

    /// <summary>
    /// アニメーションを再生となるペアのキャラクタ参照を返す
    /// </summary>
    public CharacterState_Decoparts_NyankoCupidStatue GetPartner(RoutineParam param)
    {
        // 1 - index maps seat 0 to 1 and seat 1 to 0, so pairing covers only the first two seats;
        // null while the partner has not registered.
        return m_AssignedCharacter[1 - param.characterIndex];
    }

    /// <summary>
    /// 猫に渡すルーチンパラメータクラス
    /// </summary>
    [System.Serializable]
    public class RoutineParam
    {
        /// <summary>
        /// Single bit matching characterIndex, e.g. index 1 gives 0b10.
        /// </summary>
        public int useMask;

        public int characterIndex;
        public Vector3 entryPoint;
        public Vector3 sitFromPoint;
        public Vector3 sitToPoint;
        public Vector3 exitPoint;
        public float maxWaitTimeSec;
        public float waitActionInterval;
        public int minSittingTime;
        public int maxSittingTime;
        public float toSitTime;
        public float fromSitTime;
    }
}
