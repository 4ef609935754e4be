/*
 * Takes a character through one use of a sleigh chair part. The character pauses, jumps from a
 * threshold point onto the seat, slides into its sitting spot and sits for a random time. It then
 * jumps back out and may end with a short reaction. Every target point is an offset from the
 * part's local position, read from the routine parameter. DecopartsRoutine records the character's
 * starting position so OnDecopartsMoving can put it back there if the part is moved. OnFinished
 * passes the parameter's use flag back to the part.
 */
using System.Collections;
using UnityEngine;
using ex2D.Math;

/// <summary>
/// そり椅子ステート制御.
/// </summary>
public class CharacterState_Decoparts_SleighChair : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set when the routine starts; OnFinished reads its use flag from here.
    /// </summary>
    private SleighChair.RoutineParam routineParam;
    /// <summary>
    /// Position captured at routine start and restored by OnDecopartsMoving.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_SleighChair(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_SleighChair)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // Turns the shadow back on, because the routine hides it around each jump.
        if (decoparts != null)
        {
            (decoparts as SleighChair).Finish(this.routineParam.useFlag);
            this.animeManager.SetActiveShadow(true);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Returns the character to where it stood before the routine, then resets the part's scale
        // and rotation before the base move handling runs.
        this.SetPosition( this.defaultPosition );

        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        this.animeManager.SetActiveShadow(true);
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = param_ as SleighChair.RoutineParam;
        SleighChair sleighChair = decoparts as SleighChair;
        // The offsets below are added to the part's local position; a part at (5,0,0) with
        // entryPoint (-1,0,0) gives an entry position of (4,0,0).
        this.defaultPosition = this.GetPosition();
        Vector3 basePosition = sleighChair.transform.localPosition;
        Vector3 entryPosition = basePosition + this.routineParam.entryPoint;
        Vector3 thresholdPosition = basePosition + this.routineParam.thresholdPoint;
        Vector3 landingPosition = basePosition + this.routineParam.landingPoint;
        Vector3 stayPosition = basePosition + this.routineParam.stayPoint;

        this.UpdateCharacterDivision(true);

        this.animeManager.Play(CharaAnime.Wait);
        yield return new WaitForSeconds(0.5f);

        // Places the character straight at the threshold and faces it toward the sitting spot,
        // with the shadow hidden for the jump onto the seat.
        this.SetPosition(thresholdPosition);
        this.SetLookDirection(stayPosition);

        this.animeManager.SetActiveShadow(false);

        this.PlayJumpMotionAsync(landingPosition, DEFAULT_JUMP_SPEED, 0.1f);
        yield return null;

        this.animeManager.SetActiveShadow(true);

        this.playing = true;
        // Faces left when the part is turned and right otherwise.
        this.character.Direction = decoparts.IsTurned()? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;

        this.animeManager.Play(CharaAnime.Sitdown);
        float sittingTime = 0.3f;
        // Moves from the landing point to the stay point over 0.3 s; at t = 0.15 the Lerp factor
        // is 0.5, which is halfway.
        for (float t=0f; t<sittingTime; t+=Time.deltaTime)
        {
            this.SetPosition(Vector3.Lerp(landingPosition, stayPosition, t / sittingTime));
            yield return null;
        }
        this.animeManager.PlayLoop(CharaAnime.Sit);

        // The sit time is drawn between the parameter's min and max; the wait can end early when
        // an abort is requested.
        this.WaitForSecondWithRequestingAbort( Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime) );
        yield return null;

        this.playing = false;

        // Leaves by the reverse path: from the landing point back over the threshold, then
        // straight to the entry position.
        this.SetLookDirection(entryPosition);
        this.SetPosition(landingPosition);
        
        this.animeManager.SetActiveShadow(false);
        this.PlayJumpMotionAsync(thresholdPosition, DEFAULT_JUMP_SPEED, 0.1f);
        yield return null;

        this.SetPosition(entryPosition);
        this.animeManager.SetActiveShadow(true);

        // Random.Range(0, 4) yields 0 to 3, and 3 has no case, so one exit in four plays no
        // reaction.
        switch (Random.Range(0, 4))
        {
            case 0:
                this.PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                break;
            case 1:
                this.PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
                break;
            case 2:
                this.PlayAnimeAsync(CharaAnime.Tumble);
                yield return null;
                this.PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
                break;
        }
    }
    /// <summary>
    /// キャラクターの見えかた更新.
    /// </summary>
    /// <param name="IsEnteringRoom">ロボット入室フラグ</param>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // When entering, the character shows its back, with its side set by the manager's
        // TurnFlag. Otherwise it shows its front with the opposite side. This file only calls it
        // with true.
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.TurnFlag)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.TurnFlag)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }
}
