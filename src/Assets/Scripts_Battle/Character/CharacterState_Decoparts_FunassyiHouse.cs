/*
 * Moves a character through a decorative house as a scripted visit. The character walks to an
 * action point and may play a random reaction. The door opens, and the character is lerped to a
 * threshold point and then to a stay point inside the house. It sits for a random number of stay
 * animations, then leaves by the same path and plays a random exit animation. `defaultPosition` is
 * captured when the routine starts and restored in `OnDecopartsMoving`; each door opening is
 * preceded by `RequestLockAnimation(true)` and a wait on `IsAnimating`.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FunassyiHouse : CharacterState_DecopartsBase
{
  /// <summary>
  /// Captured from GetPosition at the start of DecopartsRoutine and written back in
  /// OnDecopartsMoving when the house is moved.
  /// </summary>
  private Vector3 defaultPosition = Vector3.zero;
  /// <summary>
  /// Looked up from the character's "Shadow" child in DecopartsRoutine; OnFinished resets its color
  /// to opaque white.
  /// </summary>
  private exSprite m_Shadow = null;

  private object m_Param;


  public CharacterState_Decoparts_FunassyiHouse(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_FunassyiHouse)
  {
  }

  /// <summary>
  /// Runs the base cleanup, then lets the house finish its own state when a deco part is attached.
  /// </summary>
  public override void OnFinished()
  {
    base.OnFinished();
    if (decoparts != null)
    {
      ((FunassyiHouse)decoparts).Finish();
    }

    if (m_Shadow != null)
      m_Shadow.color = new Color(1, 1, 1, 1);
  }

  /// <summary>
  /// Puts the character back at the position captured before the visit and resets the house's
  /// scale, rotation and door, then runs the base moving routine and blocks until it resumes.
  /// </summary>
  protected override IEnumerator OnDecopartsMoving()
  {
    SetPosition(defaultPosition);

    if (decoparts != null)
    {
      decoparts.transform.localScale = Vector3.one;
      decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
      ((FunassyiHouse)decoparts).ResetDoor();
    }

    RunAsyncAndBlockedResume(base.OnDecopartsMoving());
    yield return null;
  }

  protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
  {
    m_Param = param_;

    m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

    var routineParam = (FunassyiHouse.RoutineParam)param_;

    var funassyiHouse = (FunassyiHouse)decoparts;

    // Read before any movement, so a later move of the house can return the character here.
    defaultPosition = GetPosition();

    // 表示位置
    var entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
    // 行動位置
    var actionPosition = decoparts.transform.localPosition + routineParam.actionPoint;

    // 次の移動中間位置（穴が空，いなくなる）
    Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
    // 扉の中で待機する位置
    Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;



    // Routine points are offsets from the house's local position, e.g. house at (2,0,0) plus an
    // entryPoint of (-1,0,0) gives an entry position of (1,0,0).
    KeepGotoNoNormalize(actionPosition);
    yield return null;
    // 行動位置に到達するまで待つ

    // リアクション
    bool isAction = UnityEngine.Random.value < routineParam.actionRate;
    // Random.value lies in [0,1], so an actionRate of 0.3 takes the reaction branch about 30% of
    // the time.
    if (isAction)
    {
      // Combines a horizontal flag with DIR_UP; an entry point left of the action point gives
      // DIR_LEFT.
      Character.DIRECTION entryDirection = (entryPosition.x < actionPosition.x ? Character.DIRECTION.DIR_LEFT : Character.DIRECTION.DIR_RIGHT) | Character.DIRECTION.DIR_UP;
      character.Direction = entryDirection;
      animeManager.Play(CharaAnime.Wait);
      yield return new WaitForSeconds(1.5f);

      /// リアクションalpha 少しまってみる.
      UpdateCharacterDivision(false);

      // The integer overload excludes the max, so the index is 0 to 9: 0–2 plays Surprise (30%),
      // 7, 8 and 9 each 10%, and 3–6 fall to Glad (40%).
      int randomIndex = Random.Range(0, 10);
      switch (randomIndex)
      {
        case 0:
        case 1:
        case 2:
          // びっくり.
          PlayAnimeAsync(CharaAnime.Surprise);
          yield return null;
          break;
        case 7: //ジャンプ
          PlayAnimeAsync(CharaAnime.FunassyiJumpNyanko);
          yield return null;
          break;
        case 8: //捻転
          PlayAnimeAsync(CharaAnime.FunassyiPoseNyanko);
          yield return null;
          break;
        case 9: //ヘッドバンキング
          PlayAnimeAsync(CharaAnime.FunassyiHeadBangingNyanko);
          yield return null;
          break;
        default:
          PlayAnimeAsync(CharaAnime.Glad);
          yield return null;
          break;
      }

      UpdateCharacterDivision(true);
      animeManager.Play(CharaAnime.Wait);
      yield return new WaitForSeconds(0.5f);
      // Both branches lock the house and wait for its current animation to end before the door
      // opens.
      funassyiHouse.RequestLockAnimation(true);
      while(funassyiHouse.IsAnimating())
      {
        yield return null;
      }
    }
    else
    {
      UpdateCharacterDivision(true);

      animeManager.Play(CharaAnime.Wait);
      yield return new WaitForSeconds(0.5f);
      funassyiHouse.RequestLockAnimation(true);
      while(funassyiHouse.IsAnimating())
      {
        yield return null;
      }
    }


    // 入り口が開く
    funassyiHouse.OpenDoor();

    // 中間地点まで移動
    animeManager.Play(CharaAnime.Run);
    {
      var now = 0.0f;
      var limit = routineParam.thresholdPointReachTime;
      // On the last frame now/limit can pass 1, but Vector3.Lerp clamps t, so the character stops
      // exactly on the target; a limit of 0 skips the loop without setting a position.
      while (now < limit)
      {
        now += Time.deltaTime;
        var position = Vector3.Lerp(actionPosition, thresholdPosition, now / limit);
        SetPosition(position);
        yield return null;
      }
    }
    yield return null;

    // 入ったよ音
    funassyiHouse.PlaySE();

    // 中で待機する位置まで移動
    animeManager.Play(CharaAnime.Run);
    {
      var now = 0.0f;
      var limit = routineParam.stayPointReachTime;
      while (now < limit)
      {
        now += Time.deltaTime;
        var position = Vector3.Lerp(thresholdPosition, stayPosition, now / limit);
        // While inside, depth is pinned to a fixed offset from the house's z instead of being
        // lerped.
        position.z = decoparts.transform.localPosition.z + (0.09f);
        SetPosition(position);
        yield return null;
      }
    }
    yield return null;
    // 入り口が閉じる
    funassyiHouse.CloseDoor();
    funassyiHouse.RequestLockAnimation(false);


    // True only while the character is seated inside, between the door closing and the exit
    // request.
    playing = true;

    // 中で待機中
    animeManager.Play(CharaAnime.Sit);
    // 着座みたいな
    Vector3 sitDownPosition = character.transform.localPosition;
    // Nudged 0.1 forward while seated; the same amount is taken back before leaving.
    sitDownPosition = sitDownPosition + (Vector3.forward * 0.1f);
    SetPosition(sitDownPosition);

    // キャラクター着座
    UpdateCharacterDivision(false);

    // タップ反応
    RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
    yield return null;

    // The integer range excludes maxStayCount, so a range of 2..5 yields 2 to 4 loops, and an
    // abort request ends the loop early.
    int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
    while (stayCount > 0 && !RequestingAbort())
    {
      // 待機アニメーション
      RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
      yield return null;
      stayCount--;
    }

    // 退室要請.
    funassyiHouse.RequestLockAnimation(true);
    //アニメーションが終わるまで待機
    while(funassyiHouse.IsAnimating() || !funassyiHouse.CanExitRoom())
    {
      yield return null;
    }

    Vector3 sitUpPosition = character.transform.localPosition;
    sitUpPosition = sitUpPosition + (Vector3.back * 0.1f);
    SetPosition(sitUpPosition);

    playing = false;


    // 次の移動開始

    /// 扉の中で待機する位置から移動
    // 入り口が開く
    funassyiHouse.OpenDoor();

    // 中間地点まで移動
    animeManager.Play(CharaAnime.Run);
    {
      var now = 0.0f;
      var limit = routineParam.stayPointReachTime;
      while (now < limit)
      {
        now += Time.deltaTime;
        var position = Vector3.Lerp(stayPosition, thresholdPosition, now / limit);
        // Same z pinning as on the way in, so depth stays fixed until the character is back at the
        // threshold.
        position.z = decoparts.transform.localPosition.z + (0.09f);
        SetPosition(position);
        yield return null;
      }
    }
    yield return null;

    SetNormalizePosition();

    // 出口に向かって移動
    animeManager.Play(CharaAnime.Run);
    {
      var now = 0.0f;
      var limit = routineParam.thresholdPointReachTime;
      while (now < limit)
      {
        now += Time.deltaTime;
        var position = Vector3.Lerp(thresholdPosition, entryPosition, now / limit);
        SetPosition(position);
        yield return null;
      }
    }
    yield return null;

    // 入り口が閉じる
    funassyiHouse.CloseDoor();
    funassyiHouse.RequestLockAnimation(false);

    // 行動終了、退場

    int exitAnimeIndex = Random.Range(0, 4);
    switch (exitAnimeIndex)
    {
      case 0:
        PlayAnimeAsync(CharaAnime.Glad);
        yield return null;
        break;
      case 1:
        PlayAnimeAsync(CharaAnime.FarmCare);
        yield return null;
        break;
      case 2:
        PlayAnimeAsync(CharaAnime.Tumble);
        yield return null;
        PlayAnimeAsync(CharaAnime.Surprise);
        yield return null;
        break;
    }
  }

  /// <summary>
  /// Plays the house's tap animation, then holds for animTime plus one extra second.
  /// </summary>
  protected IEnumerator _FirstStayAnimation(float animTime)
  {
    var FunassyiHouse = (FunassyiHouse)decoparts;

    var now = 0.0f;
    var limit = animTime;

    // 家のタップアニメ
    FunassyiHouse.PlayTapAnimation();

    while (now < limit)
    {
      now += Time.deltaTime;
      yield return null;
    }

    yield return new WaitForSeconds(1.0f);
  }

  /// <summary>
  /// Plays the house animation, then holds for animTime plus a random 0.1–0.5 second gap.
  /// </summary>
  protected IEnumerator _StayAnimation(float animTime)
  {
    /// animTimeに合わせて家を振るわせる...。
    var FunassyiHouse = (FunassyiHouse)decoparts;

    var now = 0.0f;
    var limit = animTime;

    // 家のタップアニメ
    FunassyiHouse.PlayAnimation();

    while (now < limit)
    {
      now += Time.deltaTime;
      yield return null;
    }

    yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
  }

  /// <summary>
  /// True shows the back with the side following TurnFlag (left when set); false shows the front
  /// with the opposite side.
  /// </summary>
  private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
    if (IsEnteringRoom)
    {
      character.SetBack();

      // 左向き
      if (objManager.TurnFlag)
      {
        character.SetLeft();
      }
      // 右向き
      else
      {
        character.SetRight();
      }
    }
    else
    {
      character.SetFront();

      // 左向き
      if (objManager.TurnFlag)
      {
        character.SetRight();
      }
      // 右向き
      else
      {
        character.SetLeft();
      }
    }
  }
}
