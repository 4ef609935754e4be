/*
 * Drives a character through a visit to the dome decoration as a coroutine state. The character
 * crawls from an entry point to a middle point and sits down toward an action point. It stays
 * there a random time, sits up back to the middle point, crawls out to an exit point, and then
 * walks back to the entry. Every point is an offset from the dome's local position, read when the
 * routine starts. DecopartsRoutine stores the dome and its parameters in fields, which OnFinished
 * and OnDecopartsMoving read afterwards.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FunassyiDome : CharacterState_DecopartsBase
{
  /// <summary>
  /// Both fields stay null until DecopartsRoutine first runs, so OnDecopartsMoving resets the
  /// dome's transform only after a visit has begun.
  /// </summary>
  FunassyiDome dome;
  FunassyiDome.RoutineParam routineParam;
  public CharacterState_Decoparts_FunassyiDome(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_FunassyiDome)
  {

  }

  public override void OnFinished()
  {
    base.OnFinished();
    if (decoparts != null)
    {
      ((FunassyiDome)decoparts).Finish(routineParam.useFlag);
    }
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    if (dome != null)
    {
      dome.transform.localScale = Vector3.one;
      dome.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    RunAsyncAndBlockedResume(base.OnDecopartsMoving());
    yield return null;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    dome = (FunassyiDome)decoparts;
    routineParam = (FunassyiDome.RoutineParam)param_;

    var basePosition = decoparts.transform.localPosition;

    var fromPosition = basePosition + routineParam.entryPoint;
    var middlePosition = basePosition + routineParam.middlePoint;
    var toPosition = basePosition + routineParam.actionPoint;
    var exitPosition = basePosition + routineParam.exitPoint;


    // 移動１
    {
      // The facing comes from the x of the two points alone; equal x counts as left.
      character.Direction = fromPosition.x < middlePosition.x ? Character.DIRECTION.DIR_RIGHT : Character.DIRECTION.DIR_LEFT;
      animeManager.PlayLoop(CharaAnime.CrawlBack);
      var now = 0.0f;
      var limit = routineParam.crawlTime;
      while (now < limit) {
        now += Time.deltaTime;
        // Vector3.Lerp clamps t to 0..1, so the frame that overshoots the time still lands exactly
        // on the middle point. With crawlTime 1.0 and frames of 0.3 s, t runs 0.3, 0.6, 0.9, then
        // 1.2, which is clamped to 1.
        SetPosition(Vector3.Lerp(fromPosition, middlePosition, now / limit));
        yield return null;
      }
    }

    dome.PlaySE();
    // なでなで
    {
      // Combines a horizontal and a vertical direction flag. For a middle point at (0,0) and an
      // action point at (1,-1), this gives right plus down.
      var sitDirection = (middlePosition.x < toPosition.x ? Character.DIRECTION.DIR_RIGHT : Character.DIRECTION.DIR_LEFT) |
        (middlePosition.y < toPosition.y ? Character.DIRECTION.DIR_UP : Character.DIRECTION.DIR_DOWN);
      character.Direction = sitDirection;
      animeManager.Play(CharaAnime.Sitdown);

      var now = 0.0f;
      var limit = routineParam.actionTime;
      while (now < limit) {
        now += Time.deltaTime;
        SetPosition(Vector3.Lerp(middlePosition, toPosition, now / limit));
        yield return null;
      }
      animeManager.PlayLoop(CharaAnime.Sit);
      SetPosition(toPosition);
      WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
      yield return null;


      SetLookDirectionLR(fromPosition);
      animeManager.Play(CharaAnime.Situp);
      now = 0.0f;
      limit = routineParam.situpTime;
      while (now < limit) {
        now += Time.deltaTime;
        SetPosition(Vector3.Lerp(toPosition, middlePosition, now / limit));
        yield return null;
      }
      SetPosition(middlePosition);
    }

    // 移動２
    {
      animeManager.PlayLoop(CharaAnime.CrawlFront);
      var now = 0.0f;
      var limit = routineParam.crawlTime;
      while (now < limit) {
        now += Time.deltaTime;
        SetPosition(Vector3.Lerp(middlePosition, exitPosition, now / limit));
        yield return null;
      }
      GotoWalkLinerNoNormalize(fromPosition);
      yield return null;
    }


  }

}
