/*
 * Puts a character in a hammock for a nap. It goes to a point part-way between the entry and the
 * seat, sits and lies down. It then swings in a small spring simulation whose offset moves both
 * the character and the hammock net each frame. The swing continues until the sleep time ends or
 * an abort is requested, and then it settles. The hammock reads BeachChair parameters and calls
 * that component's Finish. The HammockView found on the decoration is cached so that OnFinished
 * and OnDecopartsMoving can return the net to rest.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// ハンモックの制御
/// </summary>
public class CharacterState_Decoparts_Hammock : CharacterState_DecopartsBase
{
	private HammockView	hammock;
	//-----------------------------------------
	//
	// Publicメソッド群
	//
	//-----------------------------------------

	/// <summary>
	/// コンストラクター
	/// </summary>
	/// <param name="chara">キャラクタ</param>
	/// <param name="anime">アニメマネージャ</param>
	public CharacterState_Decoparts_Hammock(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_Hammock)
	{
	}

	/// <summary>
	/// 当該制御での処理終了時の処理
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		_ResetHammock();

		((BeachChair)decoparts).Finish();
	}

	//-----------------------------------------
	//
	// Protected/Privateメソッド群
	//
	//-----------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		_ResetHammock();

		return base.OnDecopartsMoving();
	}
	/// <summary>
	/// hammock stays null until DecopartsRoutine has run, hence the check.
	/// </summary>
	private void _ResetHammock()
	{
		if(hammock!=null){
			hammock.SetHammockNetPositoin(Vector3.zero);
		}
	}
	/// <summary>
	/// お昼寝コントロール
	/// </summary>
	/// <param name="param_">パラメータ</param>
	/// <param name="resumed">レジューム中か</param>
	/// <returns>コルーチン</returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		BeachChair.RoutineParam routineParam = (BeachChair.RoutineParam)param_;
		BeachChair chair = (BeachChair)decoparts;

		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;
		// sitStartTiming is a Lerp factor; for example, 0.5 starts the sit halfway between the
		// entry and the seat point.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, chair.sitStartTiming);
		hammock = decoparts.GetComponent<HammockView>();

		KeepGotoNoNormalize(middlePosition);
		yield return null;

		SetDirection(false);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, chair.sitTime);
		yield return null;

		playing = true;
		SetDirection(true);
		//向き反転のための座標計算の都合・仕方が無いので寝室の前こので移動
		SetPosition(basePosition + routineParam.sleepPoint);
		PlayAnimeAsync(CharaAnime.SleepChairBegin, false);
		yield return null;

		animeManager.Play(CharaAnime.Sleeping);


		float sleepTime = UnityEngine.Random.Range(chair.minSleepTime, chair.maxSleepTime);
		// Applies -45 degrees about Y first, then 30 degrees about X, because the right-hand
		// rotation of a quaternion product acts first.
		Quaternion eyeRotate = Quaternion.Euler(30.0f, 0.0f, 0.0f) * Quaternion.Euler(0, -45, 0);
		Vector3 rotateAxis = new Vector3(1, 0, 0);
		Vector3 charaOffsetBase = GetPosition();

		float t = 0.0f;
		float angle = 0.0f;
		float swingSpeed = chair.firstSwingSpeed;
		while (true)
		{
			Vector3 swingOffset = new Vector3(0, -chair.swingOffset, 0);
			Vector3 swingOffsetBase = eyeRotate * swingOffset;

			float swingAccele = chair.swingAccele;
			float cofficient = chair.swingCofficient;
			float dt = Time.deltaTime;
			// f pulls the angle back toward zero. While napping, the coefficient scales f whenever
			// f points the same way as the swing speed. Once the time is up or an abort is
			// requested, it scales f when f opposes the speed instead. Only that phase can exit,
			// once speed and angle are both under 1.
			float f = (angle > 0.0f) ? -swingAccele : swingAccele;
			if (t < sleepTime && RequestingAbort()==false)
			{
				if (f * swingSpeed > 0.0f)
				{
					f *= cofficient;
				}
			}
			else
			{
				if (f * swingSpeed < 0.0f)
				{
					f *= cofficient;
				}
				if (Mathf.Abs(swingSpeed) < 1.0f && Mathf.Abs(angle) < 1.0f)
				{
					break;
				}
			}
			// Speed is updated before the angle, then both are clamped to their configured maxima.
			swingSpeed += f * dt;
			angle += swingSpeed * dt;
			angle = Mathf.Clamp(angle, -chair.maxSwingAngle, chair.maxSwingAngle);
			swingSpeed = Mathf.Clamp(swingSpeed, -chair.maxSwingSpeed, chair.maxSwingSpeed);

			// The offset is the rotated hanging vector minus its rest value, so an angle of 0
			// gives a zero offset and the character stays at charaOffsetBase. The z component is
			// dropped before the offset is applied to both the character and the net.
			Vector3 offset = eyeRotate * Quaternion.AngleAxis(angle, rotateAxis) * swingOffset - swingOffsetBase;
			offset.z = 0.0f;
			offset = decoparts.RevisionTurn(offset);
			SetPosition(charaOffsetBase + offset);

			hammock.SetHammockNetPositoin(offset);

			t += dt;

			yield return null;
		}

		// After the swing, the character and the net are put back exactly at rest before getting
		// up.
		SetPosition(charaOffsetBase);
		hammock.SetHammockNetPositoin(Vector3.zero);

		PlayAnimeAsync(CharaAnime.SleepChairEnd, false);
		yield return null;
		playing = false;

		SetDirection(false);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, middlePosition, chair.sitTime);
		yield return null;

		GotoWalkLiner(fromPosition);

		yield return null;
	}
}
