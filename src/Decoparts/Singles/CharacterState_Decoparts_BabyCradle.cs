/*
 * Runs a cat through a cradle: it walks in, sits, starts sleeping, then rocks with the cradle
 * under a small spring-like simulation until the sleep time runs out or an abort is requested. It
 * then lets the swing die down and walks back out. The cradle angle and the cat's rotation and
 * position are updated together each frame, so the cat stays in the basket.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ゆりかご（乗り込んで揺られながら眠り、降りる）
/// </summary>
public class CharacterState_Decoparts_BabyCradle : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_BabyCradle(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_BabyCradle)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Clears any tilt left on both cat and cradle when the state ends mid-swing.
		SetRotate(0f);
		((BabyCradle)decoparts).SetCradleRotate(0f);
		((BabyCradle)decoparts).Finish();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		BabyCradle.RoutineParam routineParam = (BabyCradle.RoutineParam)param_;
		BabyCradle cradle = (BabyCradle)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, cradle.sitStartTiming);

		//乗り込む
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		SetDirection(false);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, cradle.sitTime);
		yield return null;

		playing = true;
		SetDirection(true);
		Vector3 sleepPosition = basePosition + routineParam.sleepPoint;
		SetPosition(sleepPosition);
		PlayAnimeAsync(CharaAnime.SleepChairBegin);
		yield return null;
		animeManager.Play(CharaAnime.Sleeping);

		//眠っている間は揺れ、起きるときは揺れが収まるまで待つ（揺れの中心は swingOffset だけ上）
		float sleepTime = Random.Range(cradle.minSleepTime, cradle.maxSleepTime);
		Vector3 pivot = new Vector3(0f, cradle.swingOffset, 0f);
		float t = 0f;
		float angle = 0f;
		float swingSpeed = cradle.firstSwingSpeed;
		while (true) {
			float dt = Time.deltaTime;
			// f always pushes back toward angle 0. At exactly 0 it is positive, which starts the
			// first swing.
			float f = (angle > 0f) ? -cradle.swingAccele : cradle.swingAccele;
			// While sleeping, swingCofficient scales f when f points the same way as swingSpeed.
			// While waking, it scales f when f opposes swingSpeed.
			if (t < sleepTime && !RequestingAbort()) {
				if (f * swingSpeed > 0f) {
					f *= cradle.swingCofficient;
				}
			} else {
				if (f * swingSpeed < 0f) {
					f *= cradle.swingCofficient;
				}
				// Exits only once both speed and angle are below 1 in magnitude, so waking waits
				// for the swing to settle.
				if (Mathf.Abs(swingSpeed) < 1f && Mathf.Abs(angle) < 1f) {
					break;
				}
			}
			swingSpeed = Mathf.Clamp(swingSpeed + f * dt, -cradle.maxSwingSpeed, cradle.maxSwingSpeed);
			angle = Mathf.Clamp(angle + swingSpeed * dt, -cradle.maxSwingAngle, cradle.maxSwingAngle);

			cradle.SetCradleRotate(angle);
			// Mirrored when the cradle is turned, so the cat tilts the same way as the drawn
			// cradle.
			float charaAngle = decoparts.IsTurned() ? -angle : angle;
			SetRotate(charaAngle);
			// Rotates the cat around a pivot swingOffset above the sleep point. At angle 0 the
			// rotated pivot equals pivot, so the result is exactly sleepPosition.
			SetPosition(sleepPosition + pivot - Quaternion.AngleAxis(charaAngle, Vector3.forward) * pivot);
			t += dt;
			yield return null;
		}
		// Snaps back to level and to the sleep point, because the loop ends with small nonzero
		// values.
		cradle.SetCradleRotate(0f);
		SetRotate(0f);
		SetPosition(sleepPosition);

		PlayAnimeAsync(CharaAnime.SleepChairEnd);
		yield return null;
		playing = false;

		//降りる
		SetDirection(false);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, middlePosition, cradle.sitTime);
		yield return null;
		GotoWalkLiner(fromPosition);
		yield return null;
	}
}
