/*
 * Sits a character on a beach chair and lets it sleep. It walks to a point partway toward the seat
 * and slides onto it while sitting down. It then sleeps for a random time at sleepPoint with
 * playing set, slides back and walks to the entry point. Timing values come from the chair itself
 * and positions from RoutineParam offsets.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BeachChair
    : CharacterState_DecopartsBase
{
    //! コンストラクタ
    public CharacterState_Decoparts_BeachChair(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_BeachChair)
    {
    }
    //! 終了処理
    public override void OnFinished()
    {
        // The base teardown runs first, then the chair's Finish; decoparts is cast here without a
        // null check.
        base.OnFinished();
        ((BeachChair)decoparts).Finish();
    }
    //! デコパーツ演出プロセス
    override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        BeachChair.RoutineParam routineParam = (BeachChair.RoutineParam)param_;
        BeachChair chair = (BeachChair)decoparts;
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.sitPoint;
        // sitStartTiming sets where the walk ends; 0.5 stops halfway between entryPoint and
        // sitPoint.
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, chair.sitStartTiming);

        //////////////////
        //座るまで
       GotoWalkLiner(middlePosition);
        yield return null;

        SetDirection(false);
        animeManager.Play(CharaAnime.Sitdown);
        {
            float t = 0.0f;
            float time = chair.sitTime;
            while (t < time)
            {
                t += Time.deltaTime;
                // t / time can pass 1 on the last frame, but Vector3.Lerp clamps it, so the slide
                // ends exactly at toPosition.
                SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                yield return null;
            }
        }

        //////////////////
        //寝る
        playing = true;
        // playing is true only for the sleep part.
        SetDirection(true);
        SetPosition(basePosition + routineParam.sleepPoint);
        // SleepChairBegin, then a sleep lasting a random time from minSleepTime to maxSleepTime
        // (float range, both ends included), then SleepChairEnd.
        PlayAnimeAsync(CharaAnime.SleepChairBegin);
        yield return null;

        //寝る
        PlaySleepingAnimeWithRequestingAbort(UnityEngine.Random.Range(chair.minSleepTime, chair.maxSleepTime));
        yield return null;
        PlayAnimeAsync(CharaAnime.SleepChairEnd);
        yield return null;

        playing = false;
        //////////////////
        //降りるまで
        SetDirection(false);
        animeManager.Play(CharaAnime.Situp);
        {
            float t = 0.0f;
            float time = chair.sitTime;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
                yield return null;
            }
        }
        // Snaps to middlePosition before walking back to fromPosition.
        SetPosition(middlePosition);
        GotoWalkLiner(fromPosition);
        yield return null;
    }
}
