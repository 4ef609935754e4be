/*
 * Runs a bell-ringing part whose entry points, per-entry busy checks and usability checks all come
 * from the attached QueueSystem. The part admits one character at a time: AcceptableFromQueue
 * hands out the turn and clears acceptable, Assign marks slot 0 in used, and Finish gives both
 * back. The Play methods start every listed Animation at once, first the "pre_" clips and then the
 * main ones, adding the turn suffix when the part is turned.
 */
using UnityEngine;

/// <summary>
/// 除夜の鐘を打つ動作をさせるクラス
/// </summary>
[RequireComponent(typeof(QueueSystem))]
public class Joyanokane : DecopartsManager
{
    [SerializeField] bool simultaneousUse;
    [SerializeField] public Vector3[] entryPoints;
    [SerializeField] public Vector3[] middlePoints;
    [SerializeField] public Vector3[] actionPoints;
    [SerializeField] public Animation[] animations;

    [SerializeField] CharacterState changeState = CharacterState.Decoparts_Joyanokane;

    QueueSystem queue;
    /// <summary>
    /// Bit mask of assigned slots; Assign only ever sets bit 0.
    /// </summary>
    int used;
    bool acceptable = true;

	public override Vector3[] GetEntryPoints()
    {
        return queue.GetEntryPoints();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return queue.IsBusyByEntryPoint(entryPointIndex);
    }

    public override bool UsedQueueSystem()
    {
        return true;
    }

    protected override Param IsUsable(Character chara)
    {
        return queue.IsUsable(chara);
    }

    public override bool AcceptableFromQueue()
    {
        // A true result also clears acceptable, so later calls return false until Finish runs.
        bool ret = acceptable && !_Full();
        if (ret) { acceptable = false; }
        return ret;
    }

    public override bool IsBusy()
    {
        // Overall busy state is left to the queue, so these checks always report free and idle.
        return false;
    }

    public override bool IsAllBusy()
    {
        return false;
    }

    public override bool IsPlayingAnimation()
    {
        return false;
    }

    protected override void Awake()
    {
        base.Awake();

        queue = GetComponent<QueueSystem>();
        used = 0;
        acceptable = true;
    }

    public void Finish(int useFlag)
    {
        // Reopens acceptance and clears the bits in useFlag, normally the flag returned by Assign.
        acceptable = true;
        used &= ~useFlag;
    }

    bool _Full()
    {
        return used != 0;
    }

    public void PlayAnimationSync()
    {
        for (int i = 0; i < animations.Length; ++i)
        {
            // Each clip name comes from that Animation's default clip, with "___turn" added when
            // the part is turned.
            string anim = animations[i].clip.name;
            if (IsTurned())
            {
                anim += "___turn";
            }

            animations[i].Play(anim);
        }
    }

    public void PlayPreAnimationSync()
    {
        for(int i = 0; i < animations.Length; ++i)
        {
            string anim = animations[i].clip.name;
            // For example, a clip named "bell" becomes "pre_bell", or "pre_bell___turn" when
            // turned.
            anim = "pre_" + anim;
            if (IsTurned())
            {
                anim += "___turn";
            }

            animations[i].Stop(anim);   // 強制停止(2度呼び対策)
            animations[i].Play(anim);
        }
    }

    //============================================================//

    /// <summary>
    /// [2014.4] 実質固定
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public int useFlag;
    }
    public RoutineParam Assign(Character chara)
    {
        RoutineParam ret = new RoutineParam();

        // Always slot 0, so useFlag is 1 and the same set of points is used every time.
        int select = 0;
        int useFlag = 1 << select;
        used |= useFlag;

        // Points are only adjusted for the turn here, not transformed to world space.
        ret.entryPoint = RevisionTurn(entryPoints[select]);
        ret.middlePoint = RevisionTurn(middlePoints[select]);
        ret.actionPoint = RevisionTurn(actionPoints[select]);
        ret.useFlag = useFlag;

        return ret;
    }
}
