/*
 * Runs a character's visit to the fountain decoration, choosing one of three acts from the routine
 * parameters' actionType. Unlike the other decoration states here, the entry, middle and action
 * points are used as given, not added to the decoration's position. Each act starts after the
 * character has gone to the entry point and ends by moving back to it, either walking or jumping.
 * OnFinished and OnDecopartsMoving restore the shadow and reset the decoration, and OnFinished
 * passes the stored useFlag to the fountain's Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FunassyiFountain : CharacterState_DecopartsBase
{
  FunassyiFountain fountain;
  FunassyiFountain.RoutineParam routineParam;

  public CharacterState_Decoparts_FunassyiFountain(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_FunassyiFountain)
  {

  }

  public override void OnFinished()
  {
    RestoreShadow();

    base.OnFinished();
    if (decoparts != null)
    {
      ((FunassyiFountain)decoparts).Finish(routineParam.useFlag);
    }
  }

  protected override IEnumerator OnDecopartsMoving()
  {
    RestoreShadow();

    if (decoparts != null)
    {
      decoparts.transform.localScale = Vector3.one;
      decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    RunAsyncAndBlockedResume(base.OnDecopartsMoving());
    yield return null;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    routineParam = (FunassyiFountain.RoutineParam)param_;

    fountain = decoparts.GetComponent<FunassyiFountain>();

    Vector3 fromPosition = routineParam.entryPoint;
    Vector3 toPosition = routineParam.actionPoint;
    Vector3 middlePosition = routineParam.middlePoint;

    KeepGotoNoNormalize(fromPosition);
    yield return null;


    playing = true;
    // 大砲のぼり
    if (routineParam.actionType == FunassyiFountain.ActionType.Sit)
    {
      KeepGotoNoNormalize(middlePosition);
      yield return null;

      // This facing is the reverse of a plain comparison, and y uses a 0.3 margin. With from at
      // (0,1) and to at (2,0.8), x gives left, and 1 < 1.1 gives down.
      var sitDirection = (fromPosition.x < toPosition.x ? Character.DIRECTION.DIR_LEFT : Character.DIRECTION.DIR_RIGHT) |
         (fromPosition.y < toPosition.y + 0.3f ? Character.DIRECTION.DIR_DOWN : Character.DIRECTION.DIR_UP);
      character.Direction = sitDirection;
      animeManager.Play(CharaAnime.Sitdown2);


      {
        var now = 0.0f;
        var limit = routineParam.actionTime;
        while (now < limit) {
          now += Time.deltaTime;
          SetPosition(Vector3.Lerp(middlePosition, toPosition, now / limit));
          yield return null;
        }
      }
      animeManager.PlayLoop(CharaAnime.Sit2);
      SetPosition(toPosition);
      // Random.Range with floats can return either bound, so the requested sit time lies from
      // minActionTime to maxActionTime inclusive.
      WaitForSecondWithRequestingAbort(Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
      yield return null;

      SetLookDirection(fromPosition);
      animeManager.Play(CharaAnime.Situp2);
      {
        var now = 0.0f;
        // The move back to the middle point is timed by actionStartTiming, not by actionTime.
        var limit = routineParam.actionStartTiming;
        while (now < limit) {
          now += Time.deltaTime;
          SetPosition(Vector3.Lerp(toPosition, middlePosition, now / limit));
          yield return null;
        }
      }
      SetPosition(middlePosition);
      playing = false;
      GotoWalkLinerNoNormalize(fromPosition);
      yield return null;
    }
    // レインボー
    else if (routineParam.actionType == FunassyiFountain.ActionType.PlayInPool)
    {
      SetLookDirection(toPosition);
      PlayJumpMotionAsync(toPosition);
      yield return null;

      // レインボーエフェクト
      if (routineParam.ripple != null)
      {
        // One pair of ripples is spawned on landing, before the repeat loop adds a pair per play.
        InstantiateRippleBesideNyanko(routineParam.ripple, character.transform.position);
      }

      // リピート再生(３回)
      int MaxJumpCount = 3;
      int count = 0;
      while (count < MaxJumpCount)
      {
        animeManager.Play(CharaAnime.GladMute, null);

        var anime = animeManager.exSpriteAnime;
        
        bool rippleSpawned = false;
        while (animeManager.IsPlaying())
        {
          // 再生中にレインボーエフェクト発射
          if (!rippleSpawned && anime.GetCurFrameIndex() == 6 && routineParam.ripple != null)
          {
            rippleSpawned = true;
            InstantiateRippleBesideNyanko(routineParam.ripple, character.transform.position);
          }
          yield return null;
        }
        yield return null;
        count++;
      }
      SetLookDirection(fromPosition);
      PlayJumpMotionAsync(fromPosition);
      yield return null;
    }
    // ニャンコアニメ
    else
    {
      SetLookDirection(toPosition);
      KeepGotoNoNormalize(toPosition);
      yield return null;

      var now = 0.0f;
      // The elapsed time is read from Time.time, so it includes the time spent inside the awaited
      // animations.
      var limit = Random.Range(routineParam.minPlayTime, routineParam.maxPlayTime);
      var startTime = Time.time;

      while (now < limit && !RequestingAbort())
      {
        // now is updated at the top of each pass, so the limit is checked against the time
        // measured before that pass's animations, and the last pass can run past the limit.
        now = Time.time - startTime;

        // Random.value lies in 0..1, so poseProbability is the chance of a head-bang-then-pose
        // pass. Every other pass is a wait at the raised spot followed by a jump.
        bool isPose = Random.value < routineParam.poseProbability;
        if (isPose)
        {
          PlayAnimeAsync(CharaAnime.FunassyiHeadBangingNyanko);
          yield return null;
          // 背中打ち付けだけだと方向が決められない.../
          PlayAnimeAsync(CharaAnime.FunassyiPoseNyanko);
          yield return null;
        }
        else
        {
          // The character is placed at the action point plus jumpOffset for the wait and the jump.
          SetPosition(toPosition + routineParam.jumpOffset);
          animeManager.Play(CharaAnime.Wait);
          WaitForSecondWithRequestingAbort(0.5f);
          yield return null;
          PlayAnimeAsync(CharaAnime.FunassyiJumpNyanko);
          yield return null;
        }
        yield return null;
      }

      SetLookDirection(fromPosition);
      PlayJumpMotionAsync(fromPosition);
      yield return null;
    }
  }

  void InstantiateRippleBesideNyanko(GameObject rippleeffect, Vector3 nyankoPosition)
  {
    // Makes two copies of the effect and parents them to the decoration. It puts them 0.5 world
    // units left and right of the given position and plays the ripple sound once for the pair.
    GameObject r1 = (GameObject)GameObject.Instantiate(rippleeffect);
    GameObject r2 = (GameObject)GameObject.Instantiate(rippleeffect);

    r1.SetParent(this.decoparts.transform); r2.SetParent(this.decoparts.transform);
    // やや離れた地点に生成.
    r1.transform.position = nyankoPosition + new Vector3(-0.5f, 0, 0);
    r2.transform.position = nyankoPosition + new Vector3(0.5f, 0, 0);

    SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
  }
}
