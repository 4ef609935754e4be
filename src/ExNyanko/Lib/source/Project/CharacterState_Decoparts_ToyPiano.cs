/*
 * Has a character run to a toy piano, sit facing away and play for as long as the piano's sound
 * effect lasts, then walk back to the entry point. The effect starts with the loop animation while
 * background music is lowered. The music is restored once the piece ends or an abort is requested,
 * and the effect itself is stopped early only on abort. The entry point is kept so OnFinished can
 * walk the character back there.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ToyPiano : CharacterState_DecopartsBase
{
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_ToyPiano(Character chara, CharacterAnimeManager anime)
       : base(chara, anime, CharacterState.Decoparts_ToyPiano)
    {
        // nop
    }

    public override void OnFinished()
    {
        this.GotoWalkLiner(this.defaultPosition);
        this.RestoreShadow();

        base.OnFinished();
        if (this.decoparts != null)
        {
            (this.decoparts as ToyPiano).Finish();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        playing = false;

        if (this.decoparts != null)
        {
            (this.decoparts as ToyPiano).Finish();
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);

        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        ToyPiano.RoutineParam routineParam = (ToyPiano.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        ToyPiano piano = (ToyPiano)this.decoparts;

        var fromPosition = basePosition + routineParam.entryPoint;
        var middlePosition = basePosition + routineParam.middlePoint;
        var toPosition = basePosition + routineParam.playPoint;
        this.defaultPosition = fromPosition;

        this.playing = true;

        ObjectManager objectManager = routineParam.objectManager;

        this.GotoRunningLinerNoNormalize(middlePosition);
        yield return null;

        // 影の位置が変なので消す
        HideShadow();

        UpdateCharacterDivision(true);

        // The side is LEFT when the play point lies at a larger x than the entry point, otherwise
        // RIGHT, and it is combined with BACK by bitwise OR.
        var sitDirection = (Character.DIRECTION)((fromPosition.x < toPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT) | Character.DIRECTION.BACK);
        character.Direction = sitDirection;
        // The character is placed on the play point directly from the middle point rather than
        // moving there.
        SetPosition(toPosition);

        // 座る
        animeManager.Play(CharaAnime.Sit);

        yield return null;

        // 座ったままピアノを演奏する
        animeManager.PlayLoop(CharaAnime.Piano, false);
        EL_Singleton<SoundManager>.GetInstance().Play(piano.GetSE(), -1);
        // Play time is the effect's length when that is positive, otherwise the fixed 29.3 second
        // fallback.
        float maxTime = EL_Singleton<SoundManager>.GetInstance().GetSELength(piano.GetSE()) > 0.0f ?
                        EL_Singleton<SoundManager>.GetInstance().GetSELength(piano.GetSE()) : 29.3f;

        EL_Singleton<SoundManager>.GetInstance().FadeToLowVolumeBGM(1.0f);
        float se_t = 0.0f;

        // Counts the play time up frame by frame; an abort request ends it at once.
        while (se_t < maxTime && ! RequestingAbort())
        {
            se_t += Time.deltaTime;
            yield return null;
        }

        if (RequestingAbort())
        {
            EL_Singleton<SoundManager>.GetInstance().StopSE(piano.GetSE());
        }
        EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(1.0f);

        SetLookDirectionLR(fromPosition, false);

        // Set back to the middle point before walking to the entry point.
        SetPosition(middlePosition);

        // 歩いて戻る
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;

        playing = false;
    }

    // 入退室判定にまつわるものが変な挙動見せるから直す
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            // 入室時
            character.SetBack();

            if (objManager.TurnFlag)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
        else
        {
            // 退室時
            character.SetFront();

            if (objManager.TurnFlag)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }
}
