/*
 * Moves a character across a pond decoration in a series of jumps along curves. Every route point
 * in the RoutineParam is an offset added to the decoration's localPosition. After running to the
 * jump start, the character either hops onto a landing point, sits for a random time and hops off
 * to the finish point, or, when isSit is false, hops across three stepping points to the finish
 * point. It then walks to the exit. Each hop has the same three stages, Jump1 take-off, Jump2
 * flight along the curve and Jump3 landing, and the shadow stays hidden from the first flight
 * until the last landing.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_TangledPond : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept as a field so that OnFinished and OnDecopartsMoving can pass its useFlag to Finish once
	/// the routine has set it.
	/// </summary>
	private TangledPond.RoutineParam routineParam;
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_TangledPond(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_TangledPond)
    {
    }

	public override void OnFinished() {
        base.OnFinished();
        // Base cleanup runs first, then the decoration is released if one is assigned.
        if (decoparts != null) { ((TangledPond)decoparts).Finish (routineParam.useFlag); }
	}

    protected override IEnumerator OnDecopartsMoving()
    {
        // Runs the base moving routine first, then clears playing and releases the decoration.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        playing = false;
        if (decoparts != null)
        {
            ((TangledPond)decoparts).Finish(routineParam.useFlag);
        }
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
		routineParam = (TangledPond.RoutineParam)param_;
		TangledPond bigpond = (TangledPond)decoparts;
        defaultPosition = GetPosition();

        // Param points are relative to the decoration, so each becomes a position by adding
        // decoparts.transform.localPosition; jumpPoint must hold at least three entries, since
        // indices 0 to 2 are read.
        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 jumpStartPoint = decoparts.transform.localPosition + routineParam.jumpStartPoint;
		Vector3[] jumpPoint = new Vector3[3] { decoparts.transform.localPosition + routineParam.jumpPoint[0], decoparts.transform.localPosition + routineParam.jumpPoint[1], decoparts.transform.localPosition + routineParam.jumpPoint[2] };
        Vector3 jumpFinishPoint = decoparts.transform.localPosition + routineParam.jumpFinishPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        Vector3 sitPosition = decoparts.transform.localPosition + routineParam.sitPoint;
        Vector3 landingPosition = decoparts.transform.localPosition + routineParam.landingPoint;

        // playing is set before the run to the jump start, and this routine never clears it;
        // OnDecopartsMoving does.
        playing = true;

        // 入口に移動する
		GotoRunningLinerNoNormalize (jumpStartPoint);
		yield return null;

		if (routineParam.isSit)
		{

			//着地点からジャンプさせるためのベジエ曲線を定義する
			Bezier2 bezier = new Bezier2(jumpStartPoint, ((jumpStartPoint + landingPosition) * 0.5f) + (Character.JumpVector * 2f) , landingPosition);
            //じゃんぷぅ
            SetDirection(false);
            // The curve's control point is the midpoint of start and landing raised by twice
            // Character.JumpVector; for a start at (0,0,0), an end at (2,0,0) and a JumpVector of
            // (0,1,0), the control point is (1,2,0). Direction and front view are set again before
            // each jump stage.
            character.SetFront(); // ジャンプ中は絶対正面

            // During take-off the position stays put until Jump1 stops playing.
            animeManager.Play(CharaAnime.Jump1);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

            //移動中のアニメーション。
            SetDirection(false);
            character.SetFront(); // ジャンプ中は絶対正面

            //影は非アクティブにしちゃう
            animeManager.SetActiveShadow(false);

            //ジャンプ2のアニメーション再生準備

            animeManager.Play(CharaAnime.Jump2);

            //時間っての送る
            float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            // Flight progress is elapsed time divided by the Jump2 clip length, clamped to 0..1;
            // with a 0.5 s clip, 0.25 s in samples the curve at 0.5.
            float t = 0;

            //Jump２を指定の時間内に再生し、地面についたら抜ける
            while (animeManager.IsPlaying())
            {
                //Animation中
                float t2 = Mathf.Clamp01(t / time);

                SetPosition(bezier.GetPointAtTime(t2));
                t += Time.deltaTime;
                yield return null;
            }

            //最後にベジエ曲線の終了地点にワープ

            SetPosition(bezier.GetPointAtTime(1));
            // The loop above ends when Jump2 stops playing, which need not be when t reaches the
            // clip length, so the position is first set to the curve's end at 1; then the pond
            // plays its landing and ripple effects.
            bigpond.LandingAnimation();
            bigpond.PlayRipple();

            //はぁ~着地

            SetDirection(false);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump3);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

            //座る

            animeManager.PlayLoop(CharaAnime.Sit);

            //座っている位置に移動
            SetPosition(sitPosition);

            //座る
            float time_sit = UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime);
            // The sit lasts a random minSitTime to maxSitTime seconds and does not check for an
            // abort request.
            float t_sit = 0;
            while (time_sit > t_sit)
            {
                t_sit += Time.deltaTime;
                yield return null;
            }

            //位置を戻す
            SetPosition(landingPosition);

            // After sitting, the character goes back to landingPosition, and a second curve built
            // the same way leads to jumpFinishPoint.
            bezier = new Bezier2(landingPosition, ((landingPosition + jumpFinishPoint) * 0.5f) + (Character.JumpVector * 2f), jumpFinishPoint);

            //じゃんぷぅ
            SetDirection(false);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump1);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

            //着地音
            bigpond.LandingAnimation();
            //移動中のアニメーション。
            SetDirection(false);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump2);

            //時間っての送る
            time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            t = 0;

            //Jump２を指定の時間内に再生し、地面についたら抜ける
            while (animeManager.IsPlaying())
            {
                //Animation中
                float t2 = Mathf.Clamp01(t / time);

                SetPosition(bezier.GetPointAtTime(t2));
                t += Time.deltaTime;
                yield return null;
            }
            //最後にベジエ曲線の終了地点にワープ
            SetPosition(bezier.GetPointAtTime(1f));

            //はぁ~着地

            SetDirection(false);
            character.SetFront(); // ジャンプ中は絶対正面

            //影も再度アクティブにする
            animeManager.SetActiveShadow(true);

            // The shadow comes back just before the final landing, so it stays hidden through the
            // whole seated stay.
            animeManager.Play(CharaAnime.Jump3);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

        }
        else {

            // Without sitting, the character hops from the start to jumpPoint[0], [1] and [2] and
            // then to jumpFinishPoint; each curve uses the same raised-midpoint control point, and
            // facing is set with SetDirection(true) instead of false.
            Bezier2 bezier = new Bezier2(jumpStartPoint , ((jumpStartPoint + jumpPoint[0]) * 0.5f) + (Character.JumpVector * 2f) , jumpPoint[0]);
            //じゃんぷぅ
            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump1);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

            //移動中のアニメーション。
            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            //影は非アクティブにしちゃう
            animeManager.SetActiveShadow(false);

            //ジャンプ2のアニメーション再生準備

            animeManager.Play(CharaAnime.Jump2);

            //時間っての送る
            float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            float t = 0;

            //Jump２を指定の時間内に再生し、地面についたら抜ける
            while (animeManager.IsPlaying())
            {
                //Animation中
                float t2 = Mathf.Clamp01(t / time);

                SetPosition(bezier.GetPointAtTime(t2));
                t += Time.deltaTime;
                yield return null;
            }

            //最後にベジエ曲線の終了地点にワープ
            SetPosition(bezier.GetPointAtTime(1));
            //はぁ~着地

            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump3);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }




            // Second hop; the shadow stays off between hops, because it is hidden only before the
            // first flight and restored only before the last landing.
            bezier = new Bezier2(jumpPoint[0], ((jumpPoint[0] + jumpPoint[1]) * 0.5f) + (Character.JumpVector * 2f), jumpPoint[1]);
            //じゃんぷぅ
            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump1);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

            //移動中のアニメーション。
            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump2);

            //時間っての送る
            time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            t = 0;

            //Jump２を指定の時間内に再生し、地面についたら抜ける
            while (animeManager.IsPlaying())
            {
                //Animation中
                float t2 = Mathf.Clamp01(t / time);

                SetPosition(bezier.GetPointAtTime(t2));
                t += Time.deltaTime;
                yield return null;
            }

            //最後にベジエ曲線の終了地点にワープ
            SetPosition(bezier.GetPointAtTime(1));

            //はぁ~着地

            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump3);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

            // Third hop, from jumpPoint[1] to jumpPoint[2].
            bezier = new Bezier2(jumpPoint[1], ((jumpPoint[1] + jumpPoint[2]) * 0.5f) + (Character.JumpVector * 2f), jumpPoint[2]);
            //じゃんぷぅ
            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump1);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

            //移動中のアニメーション。
            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump2);

            //時間っての送る
            time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            t = 0;

            //Jump２を指定の時間内に再生し、地面についたら抜ける
            while (animeManager.IsPlaying())
            {
                //Animation中
                float t2 = Mathf.Clamp01(t / time);

                SetPosition(bezier.GetPointAtTime(t2));
                t += Time.deltaTime;
                yield return null;
            }

            //最後にベジエ曲線の終了地点にワープ
            SetPosition(bezier.GetPointAtTime(1));

            //はぁ~着地

            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump3);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

            // Last hop, from the final stepping point to jumpFinishPoint, where the shadow is
            // restored before Jump3.
            bezier = new Bezier2(jumpPoint[2], ((jumpPoint[2] + jumpFinishPoint) * 0.5f) + (Character.JumpVector * 2f), jumpFinishPoint);

            //じゃんぷぅ
            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump1);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

            //移動中のアニメーション。
            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            animeManager.Play(CharaAnime.Jump2);

            //時間っての送る
            time = animeManager.GetAnimeLength(CharaAnime.Jump2);
            t = 0;

            //Jump２を指定の時間内に再生し、地面についたら抜ける
            while (animeManager.IsPlaying())
            {
                //Animation中
                float t2 = Mathf.Clamp01(t / time);

                SetPosition(bezier.GetPointAtTime(t2));
                t += Time.deltaTime;
                yield return null;
            }
            //最後にベジエ曲線の終了地点にワープ
            SetPosition(bezier.GetPointAtTime(1f));

            //はぁ~着地

            SetDirection(true);
            character.SetFront(); // ジャンプ中は絶対正面

            //影も再度アクティブにする
            animeManager.SetActiveShadow(true);

            animeManager.Play(CharaAnime.Jump3);

            //ジャンプ1のアニメーションが終わるまで待つ
            while (animeManager.IsPlaying())
            {
                yield return null;
            }

        }

		// No yield follows this call, so the routine ends right after it.
		GotoWalkLinerNoNormalize (exitPosition);
    }
}
