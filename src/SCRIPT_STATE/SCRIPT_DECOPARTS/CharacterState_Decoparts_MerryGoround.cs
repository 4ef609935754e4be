/*
 * Rides a character on a MerryGoround horse. DecopartsRoutine asks the ride for a seat with
 * Assign; if it gets none, the character plays angry or heartbroken and stops. With a seat, the
 * character walks the ride's path to the horse and jumps on. Each frame it then copies the horse's
 * character transform and animation until GetOff is called from outside or an abort is requested.
 * Finally it jumps down to the nearest exit point. getOn, read through DoesGetOn, turns true once
 * the character is seated, and Release is called both on getting off and in OnFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_MerryGoround : CharacterState_DecopartsBase
{
    MerryGoround merryGoround;
    MerryGoround.RoutineParam param;
    bool getOff;
    bool getOn;

    public CharacterState_Decoparts_MerryGoround(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_MerryGoround)
    {
    }

    public override void OnFinished()
    {
        this.animeManager.SetActiveShadow(true);
        RestoreShadow();

        if (merryGoround != null)
        {
            merryGoround.Release(this);
        }

        base.OnFinished();

        playing = false;
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        SetRotate(0.0f);

        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// Reads param, so it is only meaningful after Assign has returned a seat.
    /// </summary>
    public MerryGoroundHorse GetHorse()
    {
        return param.horse;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        merryGoround = (MerryGoround)decoparts;
        param = merryGoround.Assign(this);

        if (param != null)
        {
            playing = true;
            // キャラクタの表情を変更する
            this.animeManager.PlayLoop(CharaAnime.Sit2);

            // 乗る準備をする
            RunAsyncAndBlockedResume(_GetOn());
            yield return null;

            // change records that a SitFront pose was seen, so the next SitSide pose gets a 50%
            // chance of the shake-hand variant.
            bool change = false;

            // 同期ポイントまでループ
            while (!getOff && !RequestingAbort())
            {
                // 座標が変わるため、毎フレーム移動する
                CharaTransform trans = param.horse.GetCharaTransform();

                CharaAnime anime = param.horse.GetCharaAnime();
                CharaAnime current = animeManager.CurrentAnime;

                if (change && anime == CharaAnime.SitSide)
                {
                    if(UnityEngine.Random.Range(0, 100) < 50)
                    {
                        anime = CharaAnime.SitSide_ShakeHand;
                    }
                    change = false;
                }

                if (current != anime)
                {
                     // A running shake-hand loop is kept when the horse reports plain SitSide, so
                     // the variant is not replaced on the next frame.
                     if(current == CharaAnime.SitSide_ShakeHand && anime == CharaAnime.SitSide){}
                     else
                     {
                        animeManager.PlayLoop(anime);
                     }
                }

                if (!change && anime == CharaAnime.SitFront)
                {
                    change = true;
                }

                // The horse moves every frame, so its transform is copied and the image refreshed
                // each frame.
                SetTransform(trans);

                animeManager.UpdateImage();

                yield return null;
            }

            // 降りる準備に入る
            RunAsyncAndBlockedResume(_GetOff());
            yield return null;

            // 成功視聴によって表情を切り替える
            if (!RequestingAbort())
            {
                // The int Range excludes 5, so GladMute gets a random value from 2 to 4.
                PlayAnimeAsync(CharaAnime.GladMute, UnityEngine.Random.Range(2, 5));
                yield return null;
            }
            else
            {
                PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }
            playing = false;
        }
        else
        {
            // 成功視聴によって表情を切り替える
            PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;

        }
        yield return null;
    }

    Vector3 _GetHorsePosition()
    {
        // Reads the horse's current character position each time it is called, so callers passed
        // this method follow a moving horse.
        return param.horse.GetCharaTransform().position;
    }

    // 降りる準備をする
    IEnumerator _GetOff()
    {
        this.animeManager.SetActiveShadow(true);
        merryGoround.Release(this);

        Vector3 p = _GetNearExitPoint();
        SetLookDirection(p);

        // The ground jump is given _GetHorsePosition as a delegate and situpOffset, with 0.2 in
        // place of DEFAULT_JUMP_HEIGHT.
        PlayJumpMotionToGroundAsync(p, _GetHorsePosition, merryGoround.situpOffset, DEFAULT_JUMP_SPEED, 0.2f);

        yield return null;
    }

    public void GetOff()
    {
        getOff = true;
    }
    
    // 降りるを取得する
    Vector3 _GetNearExitPoint()
    {
        // 自身の位置(馬起準)
        Vector3 position = decoparts.RevisionTurn(this.param.horse.transform.localPosition);
        // 降る位置(馬起準)
        Vector3 exitPoint = Util.GetNearPoint(position, merryGoround.exitPoints);
        // 降りる座標をワールド座標で返す
        return TransformPoint(exitPoint);
    }

    // 乗る準備する
    IEnumerator _GetOn()
    {
        // 現在地から乗る位置へ移動
        MovePathAsync(merryGoround.GetGetOnPath(param.horse));
        yield return null;

        // 乗るモーションへ移行
        this.animeManager.SetActiveShadow(false);
        // The landing point is the horse position sampled now, plus situpOffset.
        Vector3 p = _GetHorsePosition() + merryGoround.situpOffset;
        SetLookDirection(p);
        PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // Set only after the jump; before that, DoesGetOn reports false.
        getOn = true;
    }

    public bool DoesGetOn { get { return getOn; } }
}
