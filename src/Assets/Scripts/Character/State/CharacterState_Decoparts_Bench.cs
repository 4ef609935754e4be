/*
 * Has a character use a bench by either sitting or diving onto it. It moves to a point partway
 * from entryPoint to actionPoint, then either sits down with a timed slide or jumps along an arc
 * and raises dust on landing. After a random stay it stands up, slides back and walks to the entry
 * point. routineParam is kept in a field so OnFinished can pass its useFlag to the bench's Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Bench
    : CharacterState_DecopartsBase
{
    //----------------------------
    // メンバ変数
    //----------------------------
    /// <summary> デコパーツパラメータ </summary>
    private Bench.RoutineParam routineParam;

    //----------------------------
    // 関数
    //----------------------------
    //! コンストラクタ
    public CharacterState_Decoparts_Bench(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Bench)
    {
    }
    //! 終了処理
    public override void OnFinished()
    {
        // Finish is skipped when decoparts is null; otherwise routineParam must already have been
        // set by DecopartsRoutine.
        base.OnFinished();

        // 使用フラグをおろす
        if (decoparts != null)
        {
            ((Bench)decoparts).Finish(routineParam.useFlag);
        }
    }
    //! デコパーツ演出プロセス
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Bench.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        // GetComponent may find no Bench; only the dust effect depends on it.
        Bench bench = decoparts.GetComponent<Bench>();
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.actionPoint;
        // e.g. actionStartTiming 0.25 stops a quarter of the way from entryPoint to actionPoint.
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

        //////////////////
        //座るまで
        KeepGotoNoNormalize(middlePosition);
        yield return null;

        //動作が"とびこむ"かどうかで処理を分ける
        if (routineParam.actionType == Bench.ActionType.Sit)
        {
            // Picks LEFT when the seat is right of the entry point and RIGHT otherwise, then ORs
            // in FRONT so the character faces forward while sitting.
            Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.FRONT);
            character.Direction = sitDirection;
            animeManager.Play(CharaAnime.Sitdown);
            {
                float t = 0.0f;
                float time = routineParam.actionTime;
                while (t < time)
                {
                    t += Time.deltaTime;
                    // Vector3.Lerp clamps t / time, so an overshoot on the last frame still ends
                    // at toPosition.
                    SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                    yield return null;
                }
            }
            animeManager.PlayLoop(CharaAnime.Sit);
        }
        else if (routineParam.actionType == Bench.ActionType.Dive)
        {
            //ダイヴの場合は、動作が短いので、シークエンスは別扱い
            SetLookDirection(toPosition);
            // The control point is the midpoint of the jump raised by diveJumpHeight times
            // Character.JumpVector.
            Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);
            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;
            animeManager.Play(CharaAnime.Jump2);
            float t = 0.0f;
            float time = routineParam.actionTime;
            bool switchAnime = false;
            while (t < time)
            {
                t += Time.deltaTime;
                float rate = Mathf.Clamp01(t / time);
                // e.g. actionTime 1 and action2StartTiming 0.6 switch to Dive after about 0.6 s.
                if (switchAnime == false && rate > routineParam.action2StartTiming)
                {
                    animeManager.Play(CharaAnime.Dive);
                    switchAnime = true;
                }
                SetPosition(bezier.GetPointAtTime(rate));
                yield return null;
            }
            if (bench != null)
            {
                bench.EmmitDustParticle();
            }
            // After a dive, the stand-up slide below heads to fromPosition plus diveLandingOffset
            // instead of the approach point.
            middlePosition = fromPosition + routineParam.diveLandingOffset;
        }

        // Both actions end exactly on the seat.
        SetPosition(toPosition);

        //////////////////
        //居座る
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
        // The stay lasts a random time from minSitTime to maxSitTime, both ends included for the
        // float range, and can be cut short by an abort.
        yield return null;

        //////////////////
        //降りるまで
        SetLookDirectionLR(fromPosition, false);
        // The stand-up slide lasts situpTime, a separate value from actionTime.
        animeManager.Play(CharaAnime.Situp);
        {
            float t = 0.0f;
            float time = routineParam.situpTime;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
                yield return null;
            }
        }
        SetPosition(middlePosition);
        // Walks back to the entry point from wherever the slide ended.
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
