/*
 * Seats a character at the party table. The character walks to a seat start point, slides onto the
 * seat, stays for a random number of sit or shake rounds, slides back, and walks to the entry
 * point. Points are offsets from the table's local position. The parameters are kept in m_Param so
 * that OnFinished and OnDecopartsMoving can pass useMask and isCenter to the table's Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FunassyiPartyTable : CharacterState_DecopartsBase
{
  FunassyiPartyTable.RoutineParam m_Param;

  FunassyiPartyTable m_Decoparts;

  Vector3 m_BasePosition = Vector3.zero;
  Vector3 m_EntryPosition = Vector3.zero;
  Vector3 m_SitPosition = Vector3.zero;
  Vector3 m_SitStartPosition = Vector3.zero;

  public CharacterState_Decoparts_FunassyiPartyTable(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_FunassyiPartyTable)
  {

  }

  public override void OnFinished()
  {
    base.OnFinished();

    RestoreShadow();

    if (decoparts != null)
      ((FunassyiPartyTable)decoparts).Finish(m_Param.useMask,m_Param.isCenter);
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    animeManager.SetActiveShadow(true);

    RestoreShadow();

    if (decoparts != null)
      ((FunassyiPartyTable)decoparts).Finish(m_Param.useMask, m_Param.isCenter);

    // This method has no yield, so its body runs as soon as it is called, and the base enumerator
    // is returned as is.
    return base.OnDecopartsMoving();
  }

  protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
  {
    m_Param = (FunassyiPartyTable.RoutineParam)_param;

    m_BasePosition = decoparts.transform.localPosition;

    m_EntryPosition = m_BasePosition + m_Param.entryPoint;
    m_SitStartPosition = m_BasePosition + m_Param.sitStartPoint;
    m_SitPosition = m_BasePosition + m_Param.sitPoint;

    m_Decoparts = (FunassyiPartyTable)decoparts;

    // テーブル座席先端に移動する
    GotoWalkLinerNoNormalize(m_SitStartPosition);
    yield return null;

    SetDirection(false);

    RunAsyncAndBlockedResume(SitDownAnimation(m_SitStartPosition, m_SitPosition, m_Param.sitSpeedTime));
    yield return null;

    // The shadow stays off while seated and is turned back on after sitting up.
    animeManager.SetActiveShadow(false);

    m_Decoparts.PlaySE();

    while (IsContinuance(m_Param.continuancePercent))
    {
      // Draws a value from 0..99. Below 30 is a timed sit (30%), 30 to 69 a shake with 2 (40%),
      // and 70 to 99 a shake with 4 (30%); each round then ends with the Sit loop and a 2.0 s wait
      // call.
      int percent = UnityEngine.Random.Range(0, 100);

      if (percent < 30)
      {
        animeManager.PlayLoop(CharaAnime.Sit);
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSittingTime, m_Param.maxSittingTime));
        yield return null;
      }
      else if (percent < 70)
      {
        PlayAnimeAsync(CharaAnime.SitShake, 2);
        yield return null;
      }
      else
      {
        PlayAnimeAsync(CharaAnime.SitShake, 4);
        yield return null;
      }

      animeManager.PlayLoop(CharaAnime.Sit);
      WaitForSecondWithRequestingAbort(2.0f);
      yield return null;
    }

    RunAsyncAndBlockedResume(SitUpAnimation(m_SitPosition, m_SitStartPosition, m_Param.sitSpeedTime));
    yield return null;

    animeManager.SetActiveShadow(true);

    GotoWalkLinerNoNormalize(m_EntryPosition);
    yield return null;
  }

  private bool IsContinuance(int percent)
  {
    // Each check continues with chance percent/100 and only then asks about abort. With 80, there
    // are exactly k rounds with probability 0.8^k × 0.2, four on average; 0 gives no rounds, and
    // 100 runs until an abort.
    return UnityEngine.Random.Range(0, 100) < percent && !RequestingAbort();
  }

  private IEnumerator SitDownAnimation(Vector3 fromPos, Vector3 toPos, float limit)
  {
    float now = 0;

    animeManager.Play(CharaAnime.Sitdown);

    while(now < limit)
    {
      now += Time.deltaTime;
      SetPosition(Vector3.Lerp(fromPos, toPos, now / limit));
      yield return null;
    }

    // Lerp clamps, so the last pass already ends on toPos. This snap also covers a limit of zero
    // or less, when the loop never runs.
    SetPosition(toPos);
  }

  private IEnumerator SitUpAnimation(Vector3 fromPos, Vector3 toPos, float limit)
  {
    float now = 0;

    animeManager.Play(CharaAnime.Situp);

    while(now < limit)
    {
      now += Time.deltaTime;
      SetPosition(Vector3.Lerp(fromPos, toPos, now / limit));
      yield return null;
    }

    // Uses the same clamped move and final snap as SitDownAnimation, under the Situp animation.
    SetPosition(toPos);
  }
}
