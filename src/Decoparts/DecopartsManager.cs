/*
 * Each instance adds itself to the static sAllDecoparts in Awake. Both static lookups first drop
 * destroyed entries and then query the rest. GetUsableDecoparts returns the first fixed decoration
 * whose IsUsable accepts the cat where it stands, and records it on the cat. GetVisitableDecoparts
 * picks at random among fixed, ready, not fully busy decorations that have entry points.
 * Subclasses override IsUsable and the busy checks, and their IsUsable both tests and reserves a
 * place. Positions handed to cats are made with RevisionTurn, which mirrors x when turned, or
 * TransformPoint, which also adds the local position.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// デコパーツ（猫が遊びに来る飾り）の基底
/// 配置物(ObjectManager)と同じGameObjectに付き、猫の入場判定と入場後のステートを決める
/// </summary>
public class DecopartsManager : MonoBehaviour
{
    /// <summary>
    /// 猫がデコパーツで遊ぶときのステートとパラメータ
    /// </summary>
    public class Param
    {
        /// <summary>
        /// The decoration that accepted the cat, so a state can reach it later.
        /// </summary>
        public readonly DecopartsManager decoparts;
        public readonly object param;
        public readonly CharacterState state;

        public Param(DecopartsManager decoparts_, object param_, CharacterState state_)
        {
            decoparts = decoparts_;
            param = param_;
            state = state_;
        }
    }

    /// <summary>
    /// 入場地点と猫の位置の距離の二乗の上限
    /// </summary>
    public const float ENTRY_DISTANCE_LIMIT_SQR = 0.1f;

    /// <summary>
    /// 設置時に呼び寄せる猫の数
    /// </summary>
    [SerializeField]
    public int attracts = 1;

    /// <summary>
    /// タップ時に呼び寄せる猫の数
    /// </summary>
    [SerializeField]
    public int attractsWhenCall = 1;

    /// <summary>
    /// デコパーツ自身が動作中か
    /// </summary>
    public bool Working { get; set; }

    /// <summary>
    /// Null when the GameObject has no ObjectManager. CanUsing, IsReady and IsTurned then return
    /// false, and GetCenter falls back to the local position.
    /// </summary>
    protected ObjectManager objManager;

    /// <summary>
    /// Cats currently heading here. AquireGotoDecoparts and ReleaseGotoDecoparts must be paired,
    /// since nothing keeps the count from going below zero.
    /// </summary>
    private int gotoDecopartsChara;

    private static List<DecopartsManager> sAllDecoparts = new List<DecopartsManager>();

    #region MonoBehaviour methods
    protected virtual void Awake()
    {
        objManager = GetComponent<ObjectManager>();
        // Every instance is registered, including unfixed ones; CanUsing filters those out at
        // lookup time.
        sAllDecoparts.Add(this);
    }

    protected virtual void Update()
    {
    }
    #endregion

    #region Virtual methods
    public virtual Vector3[] GetEntryPoints()
    {
        return new Vector3[0];
    }

    public virtual bool IsBusy()
    {
        return false;
    }

    public virtual bool IsAllBusy()
    {
        // By default a decoration counts as full as soon as anyone uses it.
        return IsBusy();
    }

    public virtual bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }

    public virtual bool IsPlayingAnimation()
    {
        return false;
    }

    public virtual bool IsAnimationEnable()
    {
        return true;
    }

    /// <summary>
    /// タップされたときの動作
    /// </summary>
    public virtual void TapAction()
    {
    }

    /// <summary>
    /// 順番待ち(QueueSystem)を使うか
    /// </summary>
    public virtual bool UsedQueueSystem()
    {
        return false;
    }

    /// <summary>
    /// 順番待ちの先頭の猫を受け入れられるか
    /// </summary>
    public virtual bool AcceptableFromQueue()
    {
        // By default the first cat in the queue is accepted whenever a place is free.
        return !IsAllBusy();
    }

    protected virtual void OnChangeTurn()
    {
    }

    protected virtual void OnChangePosition()
    {
    }

    /// <summary>
    /// 使用可能かどうかを返す
    /// </summary>
    /// <returns>null以外なら使用可能です</returns>
    protected virtual Param IsUsable(Character chara)
    {
        return null;
    }
    #endregion

    protected Param CreateParam(CharacterState state, object param)
    {
        return new Param(this, param, state);
    }

    /// <summary>
    /// 猫が使えるデコパーツか（設置済みで固定されている）
    /// </summary>
    public bool CanUsing()
    {
        return objManager != null && objManager.IsFixed();
    }

    public bool IsReady()
    {
        return objManager != null && objManager.IsReady();
    }

    #region goto decoparts
    public void AquireGotoDecoparts()
    {
        ++gotoDecopartsChara;
    }

    public void ReleaseGotoDecoparts()
    {
        --gotoDecopartsChara;
    }

    /// <summary>
    /// このデコパーツへ向かっている猫の数
    /// </summary>
    public int GetGotoDecopartsChara()
    {
        return gotoDecopartsChara;
    }
    #endregion

    #region position
    public bool IsTurned()
    {
        return objManager != null && objManager.TurnFlag;
    }

    /// <summary>
    /// 反転配置なら左右を反転する
    /// </summary>
    public Vector3 RevisionTurn(Vector3 p)
    {
        if (IsTurned()) {
            // For example, (0.5, 0.2, 0) becomes (-0.5, 0.2, 0) when turned, with y and z
            // unchanged. Vector3 is a struct, so the caller's value is untouched.
            p.x = -p.x;
        }
        return p;
    }

    public Vector3[] RevisionTurn(Vector3[] p)
    {
        return System.Array.ConvertAll(p, RevisionTurn);
    }

    public List<Vector3> RevisionTurn(List<Vector3> p)
    {
        return p.ConvertAll(RevisionTurn);
    }

    /// <summary>
    /// デコパーツからの相対位置を猫の位置に変換する
    /// </summary>
    public Vector3 TransformPoint(Vector3 p)
    {
        // For example, a local position of (2, 1, 0) and p of (0.5, 0, 0) on a turned decoration
        // give (1.5, 1, 0).
        return transform.localPosition + RevisionTurn(p);
    }

    public Vector3[] TransformPoint(Vector3[] points)
    {
        return System.Array.ConvertAll(points, TransformPoint);
    }

    public Vector3[] TransformPoint(List<Vector3> points)
    {
        return TransformPoint(points.ToArray());
    }

    public List<Vector3> TransformPointList(List<Vector3> points)
    {
        return points.ConvertAll(TransformPoint);
    }

    public Vector3 GetCenter()
    {
        return objManager != null ? objManager.GetCenter() : transform.localPosition;
    }
    #endregion

    #region BGM
    /// <summary>
    /// デコパーツが鳴らす曲
    /// </summary>
    [SerializeField]
    protected SoundManager.SE bgm;

    /// <summary>
    /// 島のBGMを下げてデコパーツの曲を鳴らす
    /// </summary>
    protected void PlayBGM()
    {
        // The island BGM fades down over 1 second while the decoration's loop starts; StopBGM
        // undoes both steps.
        SoundManager.GetInstance().FadeToLowVolumeBGM(1f);
        SoundManager.GetInstance().PlayLoop(bgm);
    }

    protected void StopBGM()
    {
        SoundManager.GetInstance().StopSE(bgm);
        SoundManager.GetInstance().FadeToDefaultVolumeBGM(1f);
    }
    #endregion

    /// <summary>
    /// 猫が今いる位置で使えるデコパーツを探す
    /// </summary>
    public static Param GetUsableDecoparts(Character chara)
    {
        // Unity's == null is true for destroyed components, so this drops decorations removed from
        // the scene.
        sAllDecoparts.RemoveAll(d => d == null);
        // The list is in Awake order and the first one that accepts wins. IsUsable reserves a
        // place, so it runs only until a match is found.
        foreach (var decoparts in sAllDecoparts) {
            if (!decoparts.CanUsing()) {continue;}

            var param = decoparts.IsUsable(chara);
            if (param != null) {
                chara.LastUseDecoparts = decoparts;
                return param;
            }
        }
        return null;
    }

    /// <summary>
    /// 猫が遊びに行けるデコパーツを一つ選ぶ
    /// </summary>
    /// <returns>なければnull</returns>
    public static DecopartsManager GetVisitableDecoparts()
    {
        sAllDecoparts.RemoveAll(d => d == null);
        var visitable = sAllDecoparts.FindAll(d => d.CanUsing() && d.IsReady() && !d.IsAllBusy() && d.GetEntryPoints().Length > 0);
        // The int overload excludes its max, so every visitable decoration has an equal chance.
        return visitable.Count > 0 ? visitable[Random.Range(0, visitable.Count)] : null;
    }

    public static void ResetStaticValues()
    {
        // A static list survives scene loads, so it has to be cleared explicitly.
        sAllDecoparts.Clear();
    }

    internal void NotifyChangeTurn()
    {
        OnChangeTurn();
    }

    internal void NotifyChangePosition()
    {
        OnChangePosition();
    }
}
