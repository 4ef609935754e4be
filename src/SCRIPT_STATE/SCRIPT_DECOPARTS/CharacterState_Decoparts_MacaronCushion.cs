/*
 * Plays a character's visit to a MacaronCushion. The character walks to a point part-way between
 * the entry and action points. Depending on actionType it reaches the action point by sitting
 * down, by jumping, or by diving along a curve. It stays for a random time, slides back and walks
 * out to the entry point. routineParam is set at routine start and read by OnFinished, which
 * restores the shadow and passes useFlag to the cushion's Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_MacaronCushion : CharacterState_DecopartsBase
{
    MacaronCushion.RoutineParam routineParam;

    public CharacterState_Decoparts_MacaronCushion(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_MacaronCushion)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        RestoreShadow();

        if (decoparts != null)
        {
            ((MacaronCushion)decoparts).Finish(routineParam.useFlag);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (MacaronCushion.RoutineParam)param_;

        Vector3 basePosition = decoparts.transform.localPosition;
        MacaronCushion macaron = decoparts.GetComponent<MacaronCushion>();

        // 動作前後の座標を作成
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.actionPoint;
        // actionStartTiming is a Lerp fraction: 0 is the entry point and 1 is the action point, so
        // 0.25 stops the walk a quarter of the way in.
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);

        KeepGotoNoNormalize(middlePosition);
        yield return null;

        // 動作開始
        // 座って眠る
        if (routineParam.actionType == MacaronCushion.ActionType.Sit)
        {
            // 座るモーションに突入
            Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
            this.character.Direction = sitDirection;
            this.animeManager.Play(CharaAnime.Sitdown);

            // 遷移
            {
                float t = 0.0f;
                float time = routineParam.actionTime;

                while (t < time)
                {
                    t += Time.deltaTime;
                    this.SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                    yield return null;
                }
            }

            this.animeManager.PlayLoop(CharaAnime.Sit);
        }

        // ジャンプ
        else if (routineParam.actionType == MacaronCushion.ActionType.Jump)
        {

            {
                // ジャンプモーションで設定座標に移動
                PlayJumpMotionAsync(basePosition + routineParam.jumpPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                yield return null;

                // 前を向く
                SetDirection(true);

                // 座るモーションに突入
                Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
                this.character.Direction = sitDirection;

                // 設定座標まで移動
                PlayAnimeAndMoveAsync(CharaAnime.Sitdown, basePosition + routineParam.actionPoint);
                yield return null;
            }
        }

        // ダイブ
        else if (routineParam.actionType == MacaronCushion.ActionType.Dive)
        {
            SetLookDirection(toPosition);

            // The middle control point sits halfway between start and end, lifted by
            // diveJumpHeight along JumpVector to give the dive its arc.
            Bezier2 bezier = new Bezier2(
                 middlePosition,
                 (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight,
                 toPosition
                 );

            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;
            this.animeManager.Play(CharaAnime.Jump2);

            // 遷移
            {
                float t = 0.0f;
                float time = routineParam.actionTime;
                bool switchAnime = false;

                while (t < time)
                {
                    t += Time.deltaTime;

                    // point is clamped to 0 to 1 so the last frame lands on the end of the curve.
                    // The Dive pose starts once point passes action2StartTiming; with 0.6, that
                    // happens after 60% of actionTime.
                    float point = Mathf.Clamp01(t / time);
                    if (!switchAnime && point > routineParam.action2StartTiming)
                    {
                        this.animeManager.Play(CharaAnime.Dive);
                        switchAnime = true;
                    }

                    this.SetPosition(bezier.GetPointAtTime(point));
                    yield return null;
                }
            }

            // macaron comes from GetComponent and may be null, in which case no dust is emitted.
            if (macaron != null)
            {
                macaron.EmmitDustParticle();
            }

            // After a dive, getting up ends at entryPoint plus diveLandingOffset instead of at the
            // middle point.
            middlePosition = fromPosition + routineParam.diveLandingOffset;
        }

        // Snaps onto the exact action point for every branch, including any action type not
        // matched above.
        this.SetPosition(toPosition);

        // 眠る
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
        yield return null;

        // もぞもぞ
        SetLookDirectionLR(fromPosition, false);
        this.animeManager.Play(CharaAnime.Situp);

        {
            float t = 0.0f;
            float time = routineParam.situpTime;

            while (t < time)
            {
                t += Time.deltaTime;
                this.SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
                yield return null;
            }
        }

        this.SetPosition(middlePosition);

        // 元の位置に移動
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
