/*
 * Sends a character to a cushion part to dive onto it. The character walks partway, jumps along a
 * curve to the landing spot and stays for a random time. It then tumbles and jumps back to the
 * entry point. All points are offsets from the part's local position.
 */
using System.Collections;
using UnityEngine;
using ex2D.Math;


/// <summary>
/// スヌーピークッションパーツステート制御.
/// </summary>
public class CharacterState_Decoparts_SnoopyCushion : CharacterState_DecopartsBase
{
    private SnoopyCushion.RoutineParam routineParam;

    public CharacterState_Decoparts_SnoopyCushion(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_SnoopyCushion)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // Restores the shadow before releasing the part with the parameter's use flag.
        this.RestoreShadow();

        if (decoparts != null)
        {
            (decoparts as SnoopyCushion).Finish(this.routineParam.useFlag);
        }
    }
    
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = (SnoopyCushion.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        var cushion = decoparts.GetComponent<SnoopyCushion>();

        Vector3 fromPosition = basePosition + this.routineParam.entryPoint;
        Vector3 toPosition = basePosition + this.routineParam.actionPoint;
        // Lerp by actionStartTiming: an entry of (0,0,0), an action point of (4,0,0) and a timing
        // of 0.5 give (2,0,0).
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, this.routineParam.actionStartTiming);

        // 座席の手前あたりの位置まで飛距離を延ばす
        this.KeepGotoNoNormalize(middlePosition);
        yield return null;

        //ダイブの着弾ポイント、座席周辺に設定
        this.SetLookDirection(toPosition);
        // A quadratic curve whose control point sits above the midpoint of the dive, raised by
        // diveJumpHeight along Character.JumpVector.
        Bezier2 bezier = new Bezier2( middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * this.routineParam.diveJumpHeight, toPosition);

        this.PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;

        this.animeManager.Play(CharaAnime.Jump2);

        float t=0f;
        float time = this.routineParam.actionTime;
        bool switchAnime = false;
        while ( t < time )
        {
            t += Time.deltaTime;

            // Clamped so the last frame's overshoot stays on the curve. Dive plays once, after a
            // passes action2StartTiming; for example, at 0.6 it plays after 60% of actionTime.
            float a = Mathf.Clamp01( t / time );
            if( !switchAnime && a > this.routineParam.action2StartTiming )
            {
                this.animeManager.Play(CharaAnime.Dive);
                switchAnime = true;
            }

            this.SetPosition( bezier.GetPointAtTime( a ) );

            yield return null;
        }

        // The dust effect is skipped when the part has no cushion component.
        if( cushion != null )
        {
            cushion.EmmitDustParticle();
        }

        this.SetPosition(toPosition);   //pointで指定したvalueで位置を再設定

        this.WaitForSecondWithRequestingAbort( UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime) );
        yield return null;

        this.PlayAnimeAsync(CharaAnime.Tumble2);
        yield return null;

        this.SetLookDirection(fromPosition);
        this.PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
    }
}
