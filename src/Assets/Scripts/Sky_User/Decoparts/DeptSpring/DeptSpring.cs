/*
 * Lets characters use a spring-animal decoration through the DecopartsManager hooks. Index i
 * across m_EntryPoint, m_MiddlePoint, m_ActionPoint, m_ExitPoint, m_MinActionTime and
 * m_MaxActionTime describes one route, and bit i of sits marks that route as taken. IsUsable
 * claims the first free index, fills a RoutineParam with facing-adjusted points and passes it to
 * CreateParam with changeState. The character releases the route through Finish with the same
 * useMask. The other methods start and stop the parent animation check, the front and back sprite
 * animations and the BGM when asked.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ばね動物コンポーネント
/// </summary>
public class DeptSpring : DecopartsManager {
    /// <summary>
    /// ルートパラメータ
    /// </summary>
    public class RoutineParam
    {
        /// <summary>
        /// These are already passed through RevisionTurn when IsUsable fills them.
        /// </summary>
        public Vector3  entryPoint;
        public Vector3  middlePoint;
        public Vector3  actionPoint;
        public Vector3  exitPoint;
        public float    minActionTime;
        public float    maxActionTime;

        /// <summary>
        /// index is the route index, and useMask is 1 &lt;&lt; index; Finish must receive this mask
        /// to free the route.
        /// </summary>
        public int  index;
        public int  useMask;
    };

    /// <summary>
    /// 開始地点
    /// </summary>
    [SerializeField]
    List<Vector3>   m_EntryPoint;
    /// <summary>
    /// 中間地点
    /// </summary>

    [SerializeField]
    List<Vector3>   m_MiddlePoint;
    /// <summary>
    /// 行動地点
    /// </summary>

    [SerializeField]
    List<Vector3>   m_ActionPoint;
    /// <summary>
    /// 退場地点
    /// </summary>

    [SerializeField]
    List<Vector3>   m_ExitPoint;
    /// <summary>
    /// 待ち時間下限
    /// </summary>
    [SerializeField]
    List<float>     m_MinActionTime;
    /// <summary>
    /// 待ち時間上限
    /// </summary>
    [SerializeField]
    List<float>     m_MaxActionTime;

    /// <summary>
    /// ばねアニメーション
    /// </summary>
    [SerializeField]
    private exSpriteAnimation m_FrontAnimation;
    [SerializeField]
    private exSpriteAnimation m_BackAnimation;
    /// <summary>
    /// Bitmask of routes in use. Bit i is set by IsUsable and cleared by Finish.
    /// </summary>
    private int sits;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_DeptSpring; 

    //--------------------------------------------------
    // 基底クラスの実装
    //--------------------------------------------------
    /// <summary>
    /// 開始位置を取得
    /// </summary>
    /// <returns>開始位置群</returns>
    public override Vector3[]   GetEntryPoints(){
        // Returns facing-adjusted copies of the entry points.
        return RevisionTurn(m_EntryPoint.ToArray());
    }
    /// <summary>
    /// 混雑確認
    /// </summary>
    /// <returns>true:混雑中</returns>
    public override bool        IsBusy(){
        return (sits != 0);
    }
    /// <summary>
    /// 全力確認
    /// </summary>
    /// <returns>true:全力</returns>
    public override bool        IsAllBusy(){
        // The mask size comes from m_ActionPoint.Count. For example, 3 routes give 0b111, and the
        // object is full only when all three bits are set.
        int mask = (1 << m_ActionPoint.Count) - 1;
        return (sits & mask) == mask;
    }
    /// <summary>
    /// 個別に混雑しているかどうか
    /// </summary>
    /// <param name="entryPointIndex">setting.EntryPointsのIndex</param>
    /// <returns>true:対象が混雑中</returns>
    public override bool        IsBusyByEntryPoint(int entryPointIndex) {
        // Tests bit entryPointIndex of sits.
        return (sits & (1 << entryPointIndex)) != 0;
    }
    /// <summary>
    /// The animation counts as playing only while every route is occupied.
    /// </summary>
    public override bool        IsPlayingAnimation() {
        return IsAllBusy();
    }
    /// <summary>
    /// 終了処理
    /// </summary>
    public void Finish( int useMask) {
        // Clears only the given bits, so other routes stay claimed. Clearing a bit that is already
        // clear changes nothing.
        sits &= ~useMask;
    }
    protected override void Awake() {
        base.Awake();

        // Starts with every route free.
        sits = 0;
    }

    //--------------------------------------------------
    // オーバーライド
    //--------------------------------------------------
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        //  利用できるかで分ける
        if (IsAllBusy()) {
            return null;
        }
        Vector3 toObject = chara.transform.localPosition - this.transform.localPosition;
        // Every list must have at least m_EntryPoint.Count elements, because each is indexed by i.
        for (int i = 0; i < m_EntryPoint.Count; i++) {
            Vector3 entry = RevisionTurn(m_EntryPoint[i]);
            Vector3 middle = RevisionTurn(m_MiddlePoint[i]);
            Vector3 action = RevisionTurn(m_ActionPoint[i]);
            Vector3 exit = RevisionTurn(m_ExitPoint[i]);
            int mask = 1 << i;
            // There is no distance check here: the first free index is taken wherever the
            // character stands.
            if ((sits & mask) != 0) {
                continue;
            }
            var routine = new RoutineParam();
            routine.entryPoint = entry;
            routine.middlePoint = middle;
            routine.actionPoint = action;
            routine.exitPoint = exit;
            routine.minActionTime = m_MinActionTime[i];
            routine.maxActionTime = m_MaxActionTime[i];
            routine.index = i;
            routine.useMask = mask;
            // The bit is set before returning, so the next call skips this route.
            sits |= routine.useMask;
            return CreateParam(changeState, routine);
        }
        return null;
    }

    //--------------------------------------------------
    // ばね動物用関数
    //--------------------------------------------------
    /// <summary>
    /// 親のアニメーションが動作中か
    /// </summary>
    /// <returns>動作中か</returns>
    public bool IsAnimating() {
        // Reads the legacy Animation on this object.
        return animation.isPlaying;
    }
    /// <summary>
    /// 子のアニメーションが動作中か
    /// </summary>
    /// <returns>動作中か</returns>
    public bool IsFrontOrBackAnimating() {
        // Only the default clip of each sprite animation is checked.
        return m_FrontAnimation.IsPlaying(m_FrontAnimation.defaultAnimation.name) || m_BackAnimation.IsPlaying(m_BackAnimation.defaultAnimation.name);
    }
    /// <summary>
    /// ジャンプアニメーションを再生する
    /// </summary>
    public void PlaySpriteAnimation() {
        // Both start only when neither is playing, so a jump already running is not restarted.
        if (!IsFrontOrBackAnimating()) {
            m_FrontAnimation.Play(m_FrontAnimation.defaultAnimation.name);
            m_BackAnimation.Play(m_BackAnimation.defaultAnimation.name);
        }
    }
    /// <summary>
    /// ジャンプアニメーションを停止する
    /// </summary>
    public void StopSpriteAnimation() {
        // Both stop only if at least one default clip is playing.
        if (IsFrontOrBackAnimating()) {
            m_FrontAnimation.Stop();
            m_BackAnimation.Stop();
        }
    }
    /// <summary>
    /// BGM再生のリクエスト
    /// </summary>
    public void RequestPlayBGM() {
        PlayBGM();
    }
    /// <summary>
    /// BGM停止のリクエスト
    /// </summary>
    public void RequestStopBGM() {
        StopBGM();
    }
}
