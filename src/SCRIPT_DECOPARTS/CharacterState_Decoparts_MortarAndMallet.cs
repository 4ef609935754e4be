/*
 * Pairs two characters at a MortarAndMallet decoration, one pounding with the mallet and one
 * kneading at the mortar. Each character's state assigns itself to the decoration and walks to its
 * action point. It waits in _Wait for the partner that GetPartner links to it, then runs
 * _MainAction. The kneader flags the mallet side once to start. After that, each Kine animation
 * flags the kneader through a frame-0 callback, and the kneader clears its flag and kneads once.
 * The mallet side sets quit when its pound count runs out, and either side sets abort when
 * stopped. The partner reads both flags to end its loop and to choose a glad or an angry ending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_MortarAndMallet : CharacterState_DecopartsBase
{
    MortarAndMallet mam;
    MortarAndMallet.RoutineParam param;
    /// <summary>
    /// Set when this side leaves the loop on an abort request; the partner reads it to pick the
    /// angry or heartbroken ending.
    /// </summary>
    bool abort;
    /// <summary>
    /// Set by the mallet side when its pound count drops below zero; the partner's loop stops once
    /// it sees it.
    /// </summary>
    bool quit;
    /// <summary>
    /// Raised only by the partner through _KickPartnerAnime; the kneader clears it after each wait
    /// so every knead needs a new pound.
    /// </summary>
    bool playAnime;

    public CharacterState_Decoparts_MortarAndMallet(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_MortarAndMallet)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (mam != null)
        {
            // The mallet side hides the shared mallet while pounding, so it is shown again here in
            // case the routine was cut short.
            if(param.type == MortarAndMallet.ActionType.Mallet)
            {
                mam.SetMalletActive(true);
            }

            mam.Release(this, param);
            mam.Finish(param);
        }
    }

    CharacterState_Decoparts_MortarAndMallet _GetPartner()
    {
        return mam.GetPartner(param);
    }

    IEnumerator _Wait()
    {
        this.animeManager.PlayLoop(CharaAnime.Wait);

        // actionTimer starts at 0, so the first frame acts at once; each later action waits
        // waitActionInterval seconds.
        float actionTimer = 0.0f;
        float limit = mam.maxWaitTime;

        while (_GetPartner() == null && !RequestingAbort() && limit > 0.0f)
        {
            float deltaTime = Time.deltaTime;

            actionTimer -= deltaTime;
            limit -= deltaTime;

            if (actionTimer < 0.0f)
            {
                // When GetGotoDecopartsChara is 0, one free cat is sent toward the decorations.
                // Otherwise limit shrinks by half of actionTimer's overshoot below zero; for
                // example, -0.02 trims 0.01 s.
                if (decoparts.GetGotoDecopartsChara() == 0)
                {
                    CatController.GotoFreeCatToDecoparts(objManager, false, 1);
                }
                else
                {
                    // 歩くのをやめる
                    limit += actionTimer * 0.5f;
                }

                character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
                character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
                actionTimer = mam.waitActionInterval;
            }
            
            yield return null;
        }

        // Still no partner here means the wait timed out or was aborted, so the character plays
        // the heartbroken animation.
        if (_GetPartner() == null)
        {
            PlayAnimeAsync(CharaAnime.Heartbroken, 3);
            yield return null;
        }
    }

    // 高さがカーテンより奥になっていないかだけ気を付ける
    void _RevisionZ()
    {
        Vector3 pos = GetPosition();
        float prohibit = decoparts.transform.localPosition.z - objManager.EdgeLength();
        if (pos.z > prohibit)
        {
            pos.z = prohibit - 0.1f;
            SetPosition(pos);
        }
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        param = (MortarAndMallet.RoutineParam)_param;
        mam = (MortarAndMallet)decoparts;

        playing = true;
        // 近付いてくる
        mam.Assign(this, param);


        _RevisionZ();

        // The first of the pair to arrive finds no partner and resets the mochi animation.
        if (_GetPartner() == null)
        {
            mam.PlayAnimeMochiReset();
        }

        KeepGotoNoNormalize(param.actionPoint);
        yield return null;

        // パートナーを探す
        RunAsyncAndBlockedResume(_Wait());
        yield return null;

        // 中止リクエストがないで、かつパートナーがいれば
        if (!RequestingAbort() && _GetPartner() != null)
        {
            RunAsyncAndBlockedResume(_MainAction(param.type));
            yield return null;
        }

        // Gives the slot back before walking to the entry point; OnFinished calls Release and
        // Finish again on exit.
        mam.Release(this, param);

        playing = false;

        _RevisionZ();
        GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
        yield return null;
    }

    void _KickPartnerAnime()
    {
        CharacterState_Decoparts_MortarAndMallet partner = _GetPartner();
        if (partner == null)
        {
            return;
        }

        partner.playAnime = true;
    }

    IEnumerator _MainAction(MortarAndMallet.ActionType type)
    {
        CharacterState_Decoparts_MortarAndMallet partner = null;

        // The mallet side hides the decoration's mallet, holding its own, and waits until the
        // kneader's first flag, the partner leaving, or an abort.
        if(type == MortarAndMallet.ActionType.Mallet)
        {
            this.mam.SetMalletActive(false);

            this.animeManager.PlayLoop(CharaAnime.Wait);

            // 相方側が攻撃できるまで待つ
            while(!this.playAnime && this._GetPartner() != null && !RequestingAbort() )
            {
                yield return null;
            }
        }

        // The kneader's flag lets the mallet side leave the wait above.
        if (type == MortarAndMallet.ActionType.Motar)
        {
            _KickPartnerAnime();
        }

        // 終了時に零からすぐ呼んでくれるようにセットしておく
        var callback = new CharacterAnimeManager.CALLBACK_INFO(0, _KickPartnerAnime);
        CharacterAnimeManager.CALLBACK_INFO[] callbacks = { callback };

        SetLookDirection(mam.GetCenter());
        // The int Range excludes maxActionCount. A count of N gives N+1 pounds: with 5 the pounds
        // run at counts 5 to 0, and the mochi stages change at the 2nd, 4th and 6th pound. A count
        // below 4 skips the first stage.
        int actionCount = UnityEngine.Random.Range(mam.minActionCount, mam.maxActionCount);

        // 相方がいなくなるか、終了条件が加算されたら終了
        while ((partner = _GetPartner()) != null && !partner.quit)
        {
            if (RequestingAbort())
            {
                abort = true;
                break;
            }

            if (type == MortarAndMallet.ActionType.Mallet)
            {
                // どすん
                PlayAnimeAsync(CharaAnime.Kine, callbacks);

                yield return null;

                if (actionCount == 4)
                {
                    mam.PlayAnimeMochi0();
                }

                if (actionCount == 2)
                {
                    mam.PlayAnimeMochi1();
                }

                if (actionCount == 0)
                {
                    mam.PlayAnimeMochi2();
                }

                // Going below zero ends the pounding; quit makes the kneader's loop exit on its
                // next check.
                if (--actionCount < 0)
                {
                    // 添えるもの終わり
                    quit = true;
                    break;
                }
            }
            else
            {
                // こね
                this.animeManager.PlayLoop(CharaAnime.Wait);
               
                while (!playAnime && !RequestingAbort() &&  this._GetPartner() != null)
                {
                    yield return null;
                }

                // Cleared before kneading so that the next knead waits for the next pound's
                // callback.
                this.playAnime = false;

                if (!RequestingAbort() && _GetPartner() != null)
                {
                    PlayAnimeAsync(CharaAnime.Kone);
                    yield return null;
                }
            }
        }

      
        if(type == MortarAndMallet.ActionType.Mallet)
        {
            this.mam.SetMalletActive(true);
        }

        // An abort, a lost partner or an aborted partner gives the angry or heartbroken ending.
        // Otherwise a roll of 0 to 59 out of 0 to 99 (60%) plays glad and the remaining 40% plays
        // FarmCare.
        if (RequestingAbort() || partner == null || partner.abort)
        {
            PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;
        }
        else if (UnityEngine.Random.Range(0, 100) < 60)
        {
            PlayAnimeAsync(CharaAnime.GladMute, 3);
            yield return null;
        }
        else
        {
            PlayAnimeAsync(CharaAnime.FarmCare);
            yield return null;

        }
    }

}
