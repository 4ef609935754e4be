/*
 * Runs a bath decoration that cats enter from several entry points, each tied by index to a jump,
 * sit and exit point. IsUsable reserves the first free entry point within ENTRY_DISTANCE_LIMIT_SQR
 * of the character, marks it in the sits bitmask, raises catCount and passes a RoutineParam to the
 * Decoparts_GoemonBath state through CreateParam. When the bath is empty, a percent roll can give
 * one cat the whole bath alone, with play, jump and interval settings; otherwise the cat takes its
 * own seat. The character side later calls CatRelease and then Finish to give the seat back, and
 * the lid, smog and ripple helpers serve that routine.
 */
using UnityEngine;

public class GoemonBath : DecopartsManager
{
    [SerializeField]
    Vector3[]   m_EntryPoints;
    [SerializeField]
    Vector3[]   m_JumpPoints;
    [SerializeField]
    Vector3[]   m_SitPoints;
    [SerializeField]
    Vector3     m_PlayPoint;
    [SerializeField]
    Vector3[]   m_ExitPoints;
    [SerializeField]
    Vector3     m_ParticlePoint;
    [SerializeField]
    float       m_ActionMinTime = 30.0f;
    [SerializeField]
    float       m_ActionMaxTime = 60.0f;
    [SerializeField]
    float       m_SitTime = 0.8f;
    [SerializeField]
    float       m_SitStartTiming = 0.7f;
    [SerializeField]
    float       m_SideSitTime = 0.8f;
    [SerializeField]
    float       m_SideSitStartTiming = 0.7f;
    [SerializeField]
    float       m_PlayingMinTime = 30.0f;
    [SerializeField]
    float       m_PlayingMaxTime = 60.0f;
    [SerializeField]
    int       m_CloseMinTime  = 10;
    [SerializeField]
    int       m_CloseMaxTime  = 20;

    [SerializeField]
    int       m_JumpRate      = 50;
    [SerializeField]
    int       m_TermCountMin  = 1;
    [SerializeField]
    int       m_TermCountMax  = 4;
    [SerializeField]
    int       m_JumpCountMin  = 3;
    [SerializeField]
    int       m_JumpCountMax  = 3;

    [SerializeField]
    GameObject  m_GoemonLid;
    [SerializeField]
    GameObject  m_GoemonBath;
    [SerializeField]
    GameObject  m_Fire;
    [SerializeField]
    ParticleEmitter m_Smog;

    [SerializeField]
    public GameObject  m_RippleParticle;

    /// <summary>
    /// Bitmask of taken seats, where bit i stands for entry and sit index i. A lone bather sets
    /// every bit through ~0, which keeps IsAllBusy true until that bather's Finish clears them.
    /// </summary>
    int sits = 0;
    /// <summary>
    /// Number of cats reserved by IsUsable and not yet released by CatRelease. Finish closes the
    /// lid only once this is back at zero, and ResetParam zeroes it when the stage reloads.
    /// </summary>
    int catCount = 0;

    CharacterState  changeState = CharacterState.Decoparts_GoemonBath;

    /// <summary>
    /// Lid local position captured in Awake and restored by LidSetDefault.
    /// </summary>
    Vector3         m_LidDefaultPosition;
    Animation       m_LidAnimation;

    string LID_OPEN_ANIM = "GoemonBath_Open";
    string LID_CLOSE_ANIM = "GoemonBath_Close";

    public class RoutineParam
    {
        public Vector3  entryPoint;     //!< 入場座標
        public Vector3  jumpPoint;      //!< ジャンプ座標
        public Vector3  sitPoint;       //!< 浸かる座標
        public Vector3  playPoint;      //!< ひとりで浸かるときの座標
        public Vector3  exitPoint;      //!< 退出座標
        public Vector3  particlePoint;  //!< 煙を出す座標
        public bool     lonely;         //!< ひとりでそうするか
        public float    sitStartTiming; //!< 浸かり始めるタイミング
        public float    sitTime;        //!< 浸かり始めてから他の事をしにいくまでの時間
        public float    actionMinTime;  //!< 行動時間の最小値
        public float    actionMaxTime;  //!< 行動時間の最大値
        public float    playingMinTime; //!< ひとりで浸かる時間の最小値
        public float    playingMaxTime; //!< ひとりで浸かる時間の最大値
        public float    closeMinTime;   //!< ふたが閉じている時間の最小値
        public float    closeMaxTime;   //!< ふたが閉じている時間の最大値
        public int      termCountMin;   //!< いたずら間隔の最小値
        public int      termCountMax;   //!< いたずら間隔の最大値
        public int      jumpCountMin;   //!< ジャンプするための猫の数の最小値
        public int      jumpCountMax;   //!< ジャンプするための猫の数の最大値
        public int      jumpRate;       //!< ジャンプする確率
        public int      catCount;       //!< いたずらする猫が入る数
        public int      index;          //!< 座標番号
        public int      useMask;        //!< 占有フラグ
        public GameObject ripple;       //!< 波紋のパーティクルのモーション
        public GameObject fire;         //!< 火のオブジェ
        public ParticleEmitter smog;    //!< 煙のパーティクルへの参照
    };

    public override Vector3[]   GetEntryPoints() { return RevisionTurn(m_EntryPoints); }
    public override bool IsBusy() { return sits != 0; }
    /// <summary>
    /// Example: three sit points give full = 0b111. The lone mask ~0 covers all of it, so a single
    /// lone bather fills the bath.
    /// </summary>
    public override bool IsAllBusy() { int full = ((1 << m_SitPoints.Length) - 1); return (sits & full) == full; }
    public override bool IsBusyByEntryPoint(int entryPointIndex) { return (sits & (1 << entryPointIndex)) != 0; }
    public override bool IsPlayingAnimation() { return IsAllBusy(); }    

    /// <summary>
    /// Clears the caller's seat bits. CatRelease has to run before this, because the lid closes and
    /// the smog stops only if catCount is already zero here. StopLidAnimation runs first because
    /// PlayLidCloseAnimation does nothing while any lid clip is playing.
    /// </summary>
    public void Finish(int useMask)
    {
        sits &= ~useMask;
        if (catCount == 0)
        {
            StopLidAnimation();
            PlayLidCloseAnimation();
            m_Smog.emit = false;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        sits = 0;
        catCount = 0;
        // Must run before any lid helper, since LidSetDefault and the play/stop helpers use these
        // two values.
        m_LidDefaultPosition = m_GoemonLid.transform.localPosition;
        m_LidAnimation = m_GoemonLid.GetComponent<Animation>();
    }
    
    protected override Param    IsUsable( Character chara )
    {
		if( IsAllBusy() )
			return null;

        // Character position relative to this part, in the same space as the turn-adjusted entry
        // points.
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        // Index i also reads m_ExitPoints, m_JumpPoints and m_SitPoints, so those arrays need at
        // least as many elements as m_EntryPoints.
        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            Vector3 entryPos = RevisionTurn( m_EntryPoints[i] );
            Vector3 exitPos = RevisionTurn(m_ExitPoints[i]);
            int maskFlg = (1 << i);

            //!< 座標が使われているか
            if ((sits & maskFlg) != 0) { continue; }

            Vector3 diff = entryPos - pos;
            if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }

            // Counted as soon as a seat is reserved. param.catCount below takes a snapshot of this
            // count; for example, the second cat in gets 2.
            ++catCount;

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPos;
            param.exitPoint = exitPos;

            //!< ひとりで
            if (sits == 0 && UnityEngine.Random.Range(0, 100) < chara.Param.CenterSleepOnWhiteBench)
            {
                // Lone path: it runs only when no seat is taken and the percent roll against
                // CenterSleepOnWhiteBench passed. The cat always sits at the middle sit point.
                // With three points the middle is index 1, so entering at 1 uses the front
                // timings, and entering at 0 or 2 uses the side timings.
                bool front = ((m_SitPoints.Length / 2) == i);
                param.sitStartTiming = front ? m_SitStartTiming : m_SideSitStartTiming;
                param.sitTime = front ? m_SitTime : m_SideSitTime;
                param.sitPoint = RevisionTurn( m_SitPoints[m_SitPoints.Length / 2] );
                // ~0 sets every bit, blocking all other entries until this cat's Finish clears
                // them again.
                param.useMask = ~0;
                param.lonely = true;

                param.playPoint = RevisionTurn(m_PlayPoint);
                param.playingMinTime = m_PlayingMinTime;
                param.playingMaxTime = m_PlayingMaxTime;
                param.jumpRate = m_JumpRate;
                param.jumpCountMin = m_JumpCountMin;
                param.jumpCountMax = m_JumpCountMax;
                param.termCountMin = m_TermCountMin;
                param.termCountMax = m_TermCountMax;
                param.closeMinTime = m_CloseMinTime;
                param.closeMaxTime = m_CloseMaxTime;
            }
            //!< 並んで 
            else
            {
                // Side-by-side path: the cat gets its own seat bit, the jump and sit point of the
                // same index, and the action time range instead of the play and jump settings.
                param.sitStartTiming = m_SitStartTiming;
                param.sitTime = m_SitTime;
                param.jumpPoint = RevisionTurn( m_JumpPoints[i] );
                param.sitPoint = RevisionTurn( m_SitPoints[i] );
                param.particlePoint = m_ParticlePoint;
                param.useMask = maskFlg;
                param.lonely = false;

                param.actionMinTime = m_ActionMinTime;
                param.actionMaxTime = m_ActionMaxTime;
                param.closeMinTime = m_CloseMinTime;
                param.closeMaxTime = m_CloseMaxTime;
            }
            // Ripple prefab, fire and smog are this part's own objects, handed to every cat alike.
            param.ripple = m_RippleParticle;
            param.fire = m_Fire;
            param.smog = m_Smog;
            param.catCount = catCount;
            param.index = i;
            // Reservation happens here, before the state is created. The same mask goes back to
            // Finish.
            sits |= param.useMask;

            return CreateParam(changeState, param);
        }

        return null;
    }


    /// <summary>
    /// アニメーション動作中か
    /// </summary>
    public bool IsAnimating()
    {
        // Checks this object's own Animation component, not the lid's.
        return animation.isPlaying;
    }

    /// <summary>
    /// ふたのアクションが動いているか
    /// </summary>
    public bool IsLidAnimation()
    {
        return m_LidAnimation.isPlaying;
    }

    /// <summary>
    /// ふたのデフォルト設定
    /// </summary>
    public void LidSetDefault()
    {
        // Restores the local position saved in Awake and resets the world rotation to identity.
        m_GoemonLid.transform.localPosition = m_LidDefaultPosition;
        m_GoemonLid.transform.rotation = Quaternion.Euler(Vector3.zero);
    }

    /// <summary>
    /// ふたのアクション開始
    /// </summary>
    public void PlayLidOpenAnimation()
    {
        // Ignored while any lid clip is running, so an open never cuts into a close; call
        // StopLidAnimation first to force it.
        if (m_LidAnimation.isPlaying == false)
        {
            m_LidAnimation.Play(LID_OPEN_ANIM);
        }
    }

    /// <summary>
    /// ふたのアクション開始
    /// </summary>
    public void PlayLidCloseAnimation()
    {
        if (m_LidAnimation.isPlaying == false)
        {
            m_LidAnimation.Play(LID_CLOSE_ANIM);
        }
    }

    /// <summary>
    /// ふたのアクション停止
    /// </summary>
    public void StopLidAnimation()
    {
        if (m_LidAnimation.isPlaying)
        {
            m_LidAnimation.Stop();
        }
    }

    /// <summary>
    /// Must pair with one reservation made in IsUsable, since Finish relies on the count reaching
    /// zero.
    /// </summary>
    public void CatRelease()
    {
        --catCount;
    }

    /// <summary>
    /// パーティクルを出す
    /// </summary>
    public void CreateParticle(GameObject particle, Vector3 pos)
    {
        // When the bath is not on screen, nothing happens at all, sound included.
        if (!m_GoemonBath.renderer.isVisible)
        {
            return;
        }

        GameObject particleObj = (GameObject)Object.Instantiate(particle);
		particleObj.SetParent(transform);
        // World position is set first, then the local z is forced to -0.01 while local x and y
        // keep their converted values.
        particleObj.transform.position = pos;
        Vector3 part = particleObj.transform.localPosition;
        particleObj.transform.localPosition = new Vector3(part.x, part.y, -0.01f);

        particleObj.SetActive(true);
        
        SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
    }

    /// <summary>
    /// ステージ再読み込み時の共有リソースのリセット
    /// </summary>
    public void ResetParam()
    {
        // Only the count is cleared; seat bits in sits stay as they are.
        catCount = 0;
    }
}
