/*
 * Drives a character through one seat at a table decoration: it walks to the seat's start point,
 * sits, and then either sits for a random time or, when param.teaPourFlag is set, plays a tea
 * scene chosen by seat index. After that it stands and leaves for the entry point.
 * DecopartsRoutine caches the table and its RoutineParam in fields, and OnFinished and
 * OnDecopartsMoving later pass them back to table.Finish. Each action call is followed by a yield
 * return null, so the sequence moves on over later frames. The shadow is switched off while seated
 * and switched back on by whichever path ends the stay.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// House表面座る
/// </summary>
public class CharacterState_Decoparts_Table : CharacterState_DecopartsBase
{
    /// <summary>
    /// Number of seats ResetTable walks over; the seat indices 0 to 3 match the param.index cases
    /// in DecopartsRoutine.
    /// </summary>
    const int SEATCOUNT = 4;

    /// <summary>
    /// Set from decoparts at the start of DecopartsRoutine and null until then, which is why
    /// OnFinished checks it before calling Finish.
    /// </summary>
    private Table table;
    private Table.RoutineParam param;

    public CharacterState_Decoparts_Table(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Table)
    {
    }

    /// <summary>
    /// Runs when the state ends: it releases the seat through table.Finish and turns the shadow
    /// back on, which the tea branches leave switched off.
    /// </summary>
    public override void OnFinished()
    {
        if (table != null)
        {
            table.Finish(param);
        }
        animeManager.SetActiveShadow(true);
        RestoreShadow();

        base.OnFinished();
    }

    //外部で移動を行うことになっても、不自然にならないよう調整
    protected override IEnumerator OnDecopartsMoving()
    {
        // This method has no yield of its own, so its body runs as soon as it is called, not when
        // the returned enumerator is iterated, and table and param must already be set by
        // DecopartsRoutine. When tea was poured, every seat's cup goes back to its default
        // animation before the seat is released.
        if (param.teaPourFlag)
        {
          ResetTable();
        }
        animeManager.SetActiveShadow(true);
        RestoreShadow();
        table.Finish(param);

        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// Plays the default tea animation on each of the SEATCOUNT seats, indices 0 through 3.
    /// </summary>
    public void ResetTable()
    {
      for (int i = 0; i < SEATCOUNT; i++)
        {
            table.PlayTeaAnimationDefault(i);
        }
    }    

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        param = (Table.RoutineParam)param_;
        table = (Table)decoparts;

        //移動位置に移動して、アニメーションに入る
        KeepGotoNoNormalize(param.sitStartPoint);
        yield return null;

        //参加者に対して向きを調整
        character.Direction = character.GetDirectionByVector(param.sitStartPoint - param.sitPoint);

        // Facing on the line above comes from the vector pointing from the seat back to
        // sitStartPoint; the sit-down then moves the character onto sitPoint over
        // table.sittingTime.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, param.sitPoint, table.sittingTime);
        yield return null;

        //長めに座る

        SetLookDirection(param.lookPoint);
        //デコパーツ座っている最中は影出さない
        animeManager.SetActiveShadow(false);        
        //紅茶が注がれたモードからのみ入る処理
        if (param.teaPourFlag)
        {
            //1階の右側のキャラのみ、特殊演出を行う
            switch (param.index)
            {
                // Seats 0 and 1 play only their own cup animation around a random sit; seats 2 and
                // 3 also drive the teapot, seat 2 through the L teapot calls and seat 3 through
                // the R ones.
                case 0:
                case 1:
                    PlayLoop(CharaAnime.Sit2);
                    //注ぎたての紅茶Animationの再生
                    table.PlayTeaAnimationBegin(param.index);
                    // Float Random.Range includes both ends, so the sit lasts anywhere from
                    // table.minSitTime to table.maxSitTime seconds.
                    float seatSitTime = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
                    WaitForSecondWithRequestingAbort(seatSitTime);
                    yield return null;

                    SetLookDirection(param.sitStartPoint);
                    PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
                    yield return null;

                    // The cup plays its end animation as the character heads back to the entry
                    // point.
                    GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
                    table.PlayTeaAnimationEnd(param.index);
                    yield return null;
                    break;
                case 2:
                    PlayLoop(CharaAnime.Sit2);
                    WaitForSecondWithRequestingAbort(1f);
                    yield return null;

                    //ティーポットAnimationの再生
                    animeManager.Play(CharaAnime.TeaPourBegin);
                    // The pour is staged in three steps, begin, middle and end, each paired with
                    // the matching character animation and separated by waits: 0.25 s, then 3 s of
                    // pouring for this seat, then 0.25 s.
                    table.PlayTeapotBeginAnimationL();
                    yield return null;

                    WaitForSecondWithRequestingAbort(0.25f);
                    yield return null;

                    //ティーポットAnimationの再生
                    animeManager.Play(CharaAnime.TeaPourMiddle);
                    table.PlayTeapotMiddleAnimationL();
                    //注ぎたての紅茶Animationの再生
                    table.PlayTeaAnimationBegin(param.index);
                    yield return null;

                    WaitForSecondWithRequestingAbort(3f);
                    yield return null;

                    //ティーポットAnimationの再生
                    animeManager.Play(CharaAnime.TeaPourEnd);
                    table.PlayTeapotEndAnimationL();
                    yield return null;

                    WaitForSecondWithRequestingAbort(0.25f);
                    yield return null;

                    do
                    {
                        // Integer Random.Range excludes its upper bound, so ra is 0 to 99 and ra >
                        // 25 picks a shake 74 times in 100; the shake repeats 1 to 4 times, since
                        // Range(1, 5) also excludes 5.
                        var ra = UnityEngine.Random.Range(0, 100);
                        if (ra > 25)
                        {
                            int repeat = UnityEngine.Random.Range(1, 5);
                            PlayAnimeAsync(CharaAnime.SitShake, repeat);
                            yield return null;
                        }
                        else
                        {
                            PlayLoop(CharaAnime.Sit2);
                            // Plain sitting between shakes lasts 2 to 10 seconds.
                            float sitTime = UnityEngine.Random.Range(2f, 10f);
                            WaitForSecondWithRequestingAbort(sitTime);
                            yield return null;
                        }
                    } while (UnityEngine.Random.Range(0, 100) > 10 && RequestingAbort() == false);

                    // The loop above runs at least once and goes on while a fresh roll of 0 to 99
                    // is above 10, 89 chances in 100, so each pass ends it about 11 times in 100;
                    // an abort request also ends it. A last random sit follows before standing.
                    PlayLoop(CharaAnime.Sit2);
                    float lastSitTime = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
                    WaitForSecondWithRequestingAbort(lastSitTime);
                    yield return null;

                    SetLookDirection(param.sitStartPoint);
                    PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
                    yield return null;

                    GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
                    table.PlayTeaAnimationEnd(param.index);
                    yield return null;
                    break;
                case 3:
                    PlayLoop(CharaAnime.Sit2);
                    WaitForSecondWithRequestingAbort(1f);
                    yield return null;

                    //ティーポットAnimationの再生
                    animeManager.Play(CharaAnime.TeaPourBegin);                    
                    // Same sequence as seat 2, but with the R teapot calls and a 2 s pour instead
                    // of 3 s.
                    table.PlayTeapotBeginAnimationR();
                    yield return null;

                    WaitForSecondWithRequestingAbort(0.25f);
                    yield return null;

                    //ティーポットAnimationの再生
                    animeManager.Play(CharaAnime.TeaPourMiddle);
                    table.PlayTeapotMiddleAnimationR();
                    //注ぎたての紅茶Animationの再生
                    table.PlayTeaAnimationBegin(param.index);
                    yield return null;

                    WaitForSecondWithRequestingAbort(2f);
                    yield return null;

                    //ティーポットAnimationの再生
                    animeManager.Play(CharaAnime.TeaPourEnd);
                    table.PlayTeapotEndAnimationR();
                    yield return null;

                    WaitForSecondWithRequestingAbort(0.25f);
                    yield return null;

                    do 
                    {
                        var ra = UnityEngine.Random.Range(0, 100);
                        if (ra > 25)
                        {
                            int repeat = UnityEngine.Random.Range(1, 5);
                            PlayAnimeAsync(CharaAnime.SitShake, repeat);
                            yield return null;
                        }
                        else {
                            PlayLoop(CharaAnime.Sit2);
                            float sitTime = UnityEngine.Random.Range(2f, 10f);
                            WaitForSecondWithRequestingAbort(sitTime);
                            yield return null;
                        }

                    } while (UnityEngine.Random.Range(0, 100) > 10 && RequestingAbort() == false);

                    PlayLoop(CharaAnime.Sit2);
                    float lastSitTime2 = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
                    WaitForSecondWithRequestingAbort(lastSitTime2);
                    yield return null;

                    SetLookDirection(param.sitStartPoint);
                    PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
                    yield return null;

                    GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
                    table.PlayTeaAnimationEnd(param.index);
                    yield return null;
                    break;
            }
        }
        else
        {
            // Without poured tea, the stay is a single random sit between minSitTime and
            // maxSitTime.
            PlayLoop(CharaAnime.Sit2);
            float sitTime = UnityEngine.Random.Range(table.minSitTime, table.maxSitTime);
            WaitForSecondWithRequestingAbort(sitTime);
            yield return null;

            //座った位置に向けて帰る
            SetLookDirection(param.sitStartPoint);
            PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitStartPoint, table.sittingTime);
            yield return null;

            // Only this branch turns the shadow back on before walking off; the tea branches leave
            // that to OnFinished or OnDecopartsMoving.
            animeManager.SetActiveShadow(true);
            GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
            yield return null;
        }
    }
}
