/*
 * Seats a character at a three-seat tea table decoration and has the center seat pour tea.
 * DecopartsRoutine turns the param's offsets into positions relative to the table, walks to the
 * sit-start point and slides into the seat. While IsContinuance keeps succeeding it loops random
 * sitting and shaking, then slides out and walks to the entry position. Only the center seat
 * drives the table's pot and tea animations.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_TeaPartyTableForThree : CharacterState_DecopartsBase
{
    TeaPartyTableForThree.RoutineParam m_Param;
    TeaPartyTableForThree m_Decoparts;
    /// <summary>
    /// The decoration's local position, captured at routine start. The other positions are this
    /// plus param offsets; for example, a base of (1,0,0) and a sitPoint of (0,0.5,0) give
    /// (1,0.5,0).
    /// </summary>
    Vector3 m_BasePosition     = Vector3.zero;
    Vector3 m_EntryPosition    = Vector3.zero;
    Vector3 m_SitPosition      = Vector3.zero;
    Vector3 m_SitStartPosition = Vector3.zero;

    public CharacterState_Decoparts_TeaPartyTableForThree (Character chara, CharacterAnimeManager anime)
        : base (chara, anime, CharacterState.Decoparts_TeaPartyTableForThree) {}

    /// <summary>
    /// Passes useMask and isCenter to the table's Finish.
    /// </summary>
    public override void OnFinished () {
        base.OnFinished ();
        if (decoparts != null) {
            ((TeaPartyTableForThree)decoparts).Finish (m_Param.useMask, m_Param.isCenter);
        }
    }

    protected override IEnumerator DecopartsRoutine (object _param, bool resumed) {
        m_Param           = (TeaPartyTableForThree.RoutineParam)_param;
        m_BasePosition    = decoparts.transform.localPosition;
        m_EntryPosition   = m_BasePosition + m_Param.entryPoint;
        m_SitStartPosition= m_BasePosition + m_Param.sitStartPoint;
        m_SitPosition     = m_BasePosition + m_Param.sitPoint;
        m_Decoparts       = (TeaPartyTableForThree)decoparts;
        GotoWalkLinerNoNormalize (m_SitStartPosition);
        yield return null;

        SetDirection (false);

        if (m_Param.isCenter) {
            RunAsyncAndBlockedResume (SitDownAnimation (m_SitStartPosition, m_SitPosition, m_Param.sitSpeedTime));
            yield return null;

            animeManager.PlayLoop (CharaAnime.Sit);
            WaitForSecondWithRequestingAbort (2.0f);
            yield return null;

            // Pouring plays begin, a looping middle held for teaWaitTime, then end. The pot
            // animation starts with begin and stops with end, and the tea animation starts with
            // the middle loop.
            PlayAnimeAsync (CharaAnime.TeaPourBegin);
            m_Decoparts.PotAnimationBegin ();
            yield return null;

            animeManager.PlayLoop (CharaAnime.TeaPourMiddle);
            m_Decoparts.TeaAnimationBegin ();
            yield return null;
            WaitForSecondWithRequestingAbort (m_Param.teaWaitTime);
            yield return null;

            PlayAnimeAsync (CharaAnime.TeaPourEnd);
            m_Decoparts.PotAnimationEnd ();
            yield return null;

            // Each pass rolls 0–99. Below 30 (30%) it sits for a random time between
            // minSittingTime and maxSittingTime, 30–69 (40%) shakes with 2, and 70–99 with 4.
            // Every pass then holds the sit loop for two seconds.
            while (IsContinuance (m_Param.continuancePercent)) {
                int percent = UnityEngine.Random.Range (0, 100);
                if (percent < 30) {
                    animeManager.PlayLoop (CharaAnime.Sit);
                    WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (m_Param.minSittingTime, m_Param.maxSittingTime));
                    yield return null;
                } else if (percent < 70) {
                    PlayAnimeAsync (CharaAnime.SitShake, 2);
                    yield return null;
                } else {
                    PlayAnimeAsync (CharaAnime.SitShake, 4);
                    yield return null;
                }

                animeManager.PlayLoop (CharaAnime.Sit);
                WaitForSecondWithRequestingAbort (2.0f);
                yield return null;
            }
            RunAsyncAndBlockedResume (SitUpAnimation (m_SitPosition, m_SitStartPosition, m_Param.sitSpeedTime));
            yield return null;

            GotoWalkLinerNoNormalize (m_EntryPosition);
            // The tea animation ends as the character walks away, not when pouring ends.
            m_Decoparts.TeaAnimationEnd ();
            yield return null;
        } else {
            RunAsyncAndBlockedResume (SitDownAnimation (m_SitStartPosition, m_SitPosition, m_Param.sitSpeedTime));
            yield return null;


            while (IsContinuance (m_Param.continuancePercent)) {
                int percent = UnityEngine.Random.Range (0, 100);
                if (percent < 30) {
                    animeManager.PlayLoop (CharaAnime.Sit);
                    WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (m_Param.minSittingTime, m_Param.maxSittingTime));
                    yield return null;
                } else if (percent < 70) {
                    PlayAnimeAsync (CharaAnime.SitShake, 2);
                    yield return null;
                } else {
                    PlayAnimeAsync (CharaAnime.SitShake, 4);
                    yield return null;
                }

                animeManager.PlayLoop (CharaAnime.Sit);
                WaitForSecondWithRequestingAbort (2.0f);
                yield return null;
            }
            RunAsyncAndBlockedResume (SitUpAnimation (m_SitPosition, m_SitStartPosition, m_Param.sitSpeedTime));
            yield return null;

            GotoWalkLinerNoNormalize (m_EntryPosition);
            yield return null;
        }
    }

    /// <summary>
    /// Succeeds when the roll is below percent and no abort is requested; with a percent of 60,
    /// rolls 0–59 continue. A percent of 0 or less stops at once.
    /// </summary>
    bool IsContinuance (int percent) {
        return UnityEngine.Random.Range(0, 100) < percent && ! RequestingAbort ();
    }
    /// <summary>
    /// Lerps over limit seconds while Sitdown plays, then places the character at toPos; a limit of
    /// 0 skips the loop.
    /// </summary>
    IEnumerator SitDownAnimation (Vector3 fromPos, Vector3 toPos, float limit) {
        float  now = 0;
        animeManager.Play (CharaAnime.Sitdown);
        while (now < limit) {
            now += Time.deltaTime;
            SetPosition (Vector3.Lerp (fromPos, toPos, now / limit));
            yield return null;
        }

        SetPosition (toPos);
    }

    /// <summary>
    /// Same as SitDownAnimation but plays Situp, and is called with the sit points swapped to slide
    /// back out.
    /// </summary>
    IEnumerator SitUpAnimation (Vector3 fromPos, Vector3 toPos, float limit) {
        float  now = 0;
        animeManager.Play (CharaAnime.Situp);
        while (now < limit) {
            now += Time.deltaTime;
            SetPosition (Vector3.Lerp (fromPos, toPos, now / limit));
            yield return null;
        }
        SetPosition (toPos);
    }
}
