/*
 * Base state for a cat playing with a decoration part. Routine records the part with its map id
 * and turn flag, runs the subclass's DecopartsRoutine, then quits the state. A registered
 * interrupt compares the part's current map id, turn flag and fixed status with the recorded
 * values. On the first change it runs OnDecopartsMoving, which makes the cat look surprised and
 * quit. The helpers convert between part-relative and map coordinates and account for the part
 * being flipped.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// デコパーツで遊ぶ状態の基底
/// DecopartsManager.Param を受け取り、派生クラスのDecopartsRoutineを実行する
/// </summary>
public class CharacterState_DecopartsBase : CharacterStateBase
{
    protected DecopartsManager decoparts;
    protected ObjectManager objManager;
    /// <summary>
    /// デコパーツで遊んでいる最中か
    /// </summary>
    protected bool playing;

    /// <summary>
    /// -1 means no ObjectManager was found, which turns the move check off.
    /// </summary>
    private int decopartsMapId = -1;
    private bool decopartsTurn;
    /// <summary>
    /// Latches after the first detected move, so the interrupt fires only once.
    /// </summary>
    private bool decopartsMoving;

    public CharacterState_DecopartsBase(Character chara, CharacterAnimeManager anime, CharacterState state)
        : base(chara, anime, state, CharacterStateType.Play)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
        DefaultTapReaction = TapReactionContext.CreateImmediate(TapReaction);
        RegisterInterrupt(_IsDecopartsMoving, OnDecopartsMoving);
    }

    public override IEnumerator Routine(object param_, bool resumed)
    {
        var param = (DecopartsManager.Param)param_;
        decoparts = param.decoparts;
        objManager = decoparts.GetComponent<ObjectManager>();
        if (objManager != null) {
            decopartsMapId = objManager.m_MapId;
            decopartsTurn = objManager.TurnFlag;
        }

        // The subclass routine runs before the state quits.
        RunAsyncAndBlockedResume(DecopartsRoutine(param.param, resumed));
        yield return null;

        QuitCurrentState();
    }

    public override void OnFinished()
    {
        base.OnFinished();
        playing = false;
        // Records when the cat last used any part, on every finish, including interrupted ones.
        character.LastUseDecopartsTime = GameController.GetNowTime();
    }

    /// <summary>
    /// デコパーツで遊ぶ処理
    /// </summary>
    protected virtual IEnumerator DecopartsRoutine(object param, bool resumed)
    {
        yield break;
    }

    /// <summary>
    /// 遊んでいる最中にデコパーツが動かされた(移動・反転・削除)ときの処理
    /// 驚いて遊ぶのをやめる
    /// </summary>
    protected virtual IEnumerator OnDecopartsMoving()
    {
        playing = false;
        SetRotate(0f);
        character.SetFront();
        PlayAnimeAsync(CharaAnime.Surprise);
        yield return null;

        QuitCurrentState();
    }

    /// <summary>
    /// 遊んでいる最中にタップされたときの反応
    /// </summary>
    protected virtual void TapReaction()
    {
    }

    bool _IsDecopartsMoving()
    {
        if (decopartsMapId == -1 || decopartsMoving) {return false;}
        // Any one of these counts as moved: the part is gone, not fixed on the map, placed at
        // another map id, or flipped.
        decopartsMoving = decoparts == null ||
            !objManager.IsFixed() ||
            objManager.m_MapId != decopartsMapId ||
            objManager.TurnFlag != decopartsTurn;
        return decopartsMoving;
    }

    /// <summary>
    /// デコパーツの向きを基準に左右の向きを設定する
    /// </summary>
    /// <param name="left">反転していないデコパーツで左を向くならtrue</param>
    protected void SetDirection(bool left)
    {
        // XOR with the part's flip: left=true on a turned part makes the cat face right.
        character.SetLeftOrRight(left ^ decoparts.IsTurned());
    }

    /// <summary>
    /// デコパーツからの相対位置を猫の位置に変換する
    /// </summary>
    protected Vector3 TransformPoint(Vector3 p)
    {
        return decoparts.TransformPoint(p);
    }

    protected Vector3[] TransformPoint(Vector3[] p)
    {
        return System.Array.ConvertAll(p, decoparts.TransformPoint);
    }

    /// <summary>
    /// 猫の位置をデコパーツからの相対位置(反転前)に変換する
    /// </summary>
    protected Vector3 InverseTransformPoint(Vector3 p)
    {
        // Subtracts the part position, then undoes the flip with RevisionTurn.
        return decoparts.RevisionTurn(p - decoparts.transform.localPosition);
    }

    /// <summary>
    /// 指定秒待つ。中断要求があれば待つのをやめる
    /// </summary>
    protected void WaitForSecondWithRequestingAbort(float s)
    {
        RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
    }

    private IEnumerator _WaitForSecondWithRequestingAbort(float s)
    {
        // Returns early once an abort is requested.
        while (s > 0f && !RequestingAbort()) {
            s -= Time.deltaTime;
            yield return null;
        }
    }
}
