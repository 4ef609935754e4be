/*
 * Plays a character's visit to a SandBox decoration. The character walks to the entry point and
 * jumps along an arc into the action point, possibly tumbling. It then runs each action listed in
 * routineParam.actionType in order. It leaves by a jump, or by a glad sequence when jumpMoveFlag
 * is set. During the jump the shadow is faded at both ends, hidden mid-air and slid from start to
 * landing point. The SandBox component emits dust on tumbling, landing, hammer frames and glad
 * frames. playing stays true from the first jump until the routine ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_SandBox : CharacterState_DecopartsBase
{
	private SandBox.RoutineParam routineParam;
	
	public CharacterState_Decoparts_SandBox (Character chara, CharacterAnimeManager anime)
		: base (chara, anime, CharacterState.Decoparts_SandBox) {}

	public override void OnFinished ()
	{
		base.OnFinished ();

		RestoreShadow ();

		// decopartsを作った上で、強制的に終了シーケンスを入れる。
		if (this.decoparts != null)
		{
			((SandBox)this.decoparts).Finish (this.routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine (System.Object param_, bool resumed)
	{
		// 情報取得
		this.routineParam = (SandBox.RoutineParam)param_;
		
		SandBox SandBox = this.decoparts.GetComponent<SandBox> ();
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 entryPosition = this.decoparts.transform.localPosition + this.routineParam.entryPoint;
		Vector3 jumpPosition = this.decoparts.transform.localPosition + this.routineParam.actionPoint;

		// 着地地点でのシャドー処理
		Transform shadowTransform = this.animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite> ();
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		Vector3 beginShadow = character.transform.position + CharacterStateBase.DEFAULT_SHADOW_LOCALPOSITION;
		// The shadow's end is its start moved by the jump's displacement. Entry (0,0,0) to action
		// (3,1,0) shifts it by (3,1,0).
		Vector3 endShadow = beginShadow - entryPosition + jumpPosition;
		// The int overload of Random.Range yields 1 to 98. A ProbabilityWillTumble of 30 tumbles
		// on 1 to 29, which is 29 chances in 98.
		bool TumbleFlag = UnityEngine.Random.Range (1, 99) < routineParam.ProbabilityWillTumble;

		bool isAlreadyEmitParticle = false;
		bool isTumble = false;

		// 歩いた後にアクション領域に着地する動作入ります
		KeepGotoNoNormalize (entryPosition);
		yield return null;

		playing = true;
		character.Direction = ((entryPosition.x < jumpPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.BACK);
		// The loop below waits until Jump1 has stopped playing before the arc begins.
		animeManager.Play (CharaAnime.Jump1);

		// 移動モーションを一旦待ち受ける
		while (animeManager.IsPlaying ()) {
			yield return null;
		}

		// ベジェ移動を組んでアクション地点に飛ぶ
		Bezier2 bezier = generateBezier (entryPosition, jumpPosition, TumbleFlag ? 0.35f : 2f);
		animeManager.Play (CharaAnime.Jump2);
		// A tumble uses a lower arc, 0.35 against 2, and a fixed 1.1 second flight instead of one
		// play of Jump2.
		float totalTime = TumbleFlag ? 1.1f : this.animeManager.GetAnimeLength (CharaAnime.Jump2);
		float t = 0f;
		// t advances after the yield, so the first frame places the character at a = 0, the entry
		// point.
		while (t <= totalTime) {
			float a = Mathf.Clamp01 (t / totalTime);
			SetPosition (bezier.GetPointAtTime (a));

			// 着地地点でのシャドー処理
			bool active = false;
			// The shadow shows only in the first and last fifth of the flight. Alpha falls from 1
			// to 0 over a 0 to 0.2 and rises again after 0.8; a = 0.9 gives (0.9 - 0.8) / 0.2 =
			// 0.5.
			if (a < 0.2f) {
				active = true;
				sprite.color = new Color (1.0f, 1.0f, 1.0f, 1.0f - a / 0.2f);
			} else if (a > 0.8f) {
				active = true;
				sprite.color = new Color (1.0f, 1.0f, 1.0f, (a - 1.0f + 0.2f) / 0.2f);
			} else {
				active = false;
			}
			// SetActive is called only when visibility changes, tracked in shadowActived.
			if (shadowActived != active) {
				shadowActived = active;
				shadowTransform.gameObject.SetActive (active);
			}
			shadowTransform.position = Vector3.Lerp (beginShadow, endShadow, a);

			// 転ぶならアニメ再生
			if (!isTumble && a > 0.3f && TumbleFlag) {
				// These two flags make the tumble animation start once past 30 percent of the
				// flight and the dust burst fire once past 60 percent.
				isTumble = true;
				this.animeManager.Play (CharaAnime.Tumble1);
			}

			// 転ぶならパーティクルを出す
			if (!isAlreadyEmitParticle && a > 0.6f && TumbleFlag) {
				isAlreadyEmitParticle = true;
				SandBox.EmitDustParticle (SandBox.DustMode.Tumble, entryPosition.x < jumpPosition.x);
			}

			yield return null;
			t += Time.deltaTime;
		}

		// A tumble lands with Tumble2. Otherwise Jump3 plays, with a landing dust burst unless
		// jumpMoveFlag is set.
		if (TumbleFlag) {
			animeManager.Play (CharaAnime.Tumble2);
		} else {
			if(!routineParam.jumpMoveFlag)
			{
				SandBox.EmitDustParticle (SandBox.DustMode.None, entryPosition.x < jumpPosition.x);
			}
			animeManager.Play (CharaAnime.Jump3);
		}
		while (animeManager.IsPlaying ()) {
			yield return null;
		}
		RestoreShadow ();

		character.Direction = ((entryPosition.x < jumpPosition.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT) | Character.DIRECTION.FRONT);
		
		// アクションが指定された分回る
		for (int index = 0; index < routineParam.actionType.Length; index++) {
			// どのアクションが存在するか
			switch (routineParam.actionType [index]) {
				// Glad and Build each run three repetitions. An action type with no case here is
				// passed over.
				case SandBox.ActionType.Glad:
					// 喜びアクションを複数回実行する
					RunAsyncAndBlockedResume (_GladAnimation (3, entryPosition, jumpPosition));
					yield return null;
					break;
				case SandBox.ActionType.Look:
					RunAsyncAndBlockedResume (_LookingAnimation ());
					yield return null;
					break;
				case SandBox.ActionType.Play:
					RunAsyncAndBlockedResume (_KumadeAnimation ());
					yield return null;
					break;
				case SandBox.ActionType.Build:
					RunAsyncAndBlockedResume (_BuildingAnimation (3, entryPosition, jumpPosition));
					yield return null;
					break;
				case SandBox.ActionType.Sleep:
					RunAsyncAndBlockedResume (_SleepingAnimation ());
					yield return null;
					break;
				case SandBox.ActionType.JumpMove:
					RunAsyncAndBlockedResume (_JumpAroundAnimation (basePosition));
					yield return null;
					break;
			}
		}

		// 正面を向いてから飛んで出る
		SetLookDirectionLR (entryPosition);
		// With jumpMoveFlag the character leaves through a glad sequence without dust instead of
		// jumping back to the entry point.
		if (!routineParam.jumpMoveFlag) {
			Jump (entryPosition, 2f, true, true);
			yield return null;
		} else {
			RunAsyncAndBlockedResume (_GladAnimation (3, entryPosition, jumpPosition, false));
			yield return null;
		}
		playing = false;
	}

	// アクション処理
	Bezier2 generateBezier (Vector3 from, Vector3 to, float jumpHeight) {
		// The control point is the midpoint raised by jumpHeight times Character.JumpVector.
		return new Bezier2 (from, (from + to) * 0.5f + Character.JumpVector * jumpHeight, to);
	}

	// くまで引くアニメーション
	private IEnumerator _KumadeAnimation ()
	{
		animeManager.Play (CharaAnime.Crouch);
		WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (0.3f, 0.8f));
		yield return null;
		
		float totalTime = 0.0f;
		// The bound is drawn afresh between minActionTime and maxActionTime at every check.
		// totalTime counts frame time across both gathering phases.
		while (totalTime < UnityEngine.Random.Range (routineParam.minActionTime, routineParam.maxActionTime)) {
			// The int overload of Random.Range gives 1 to 3 repeats, and the wait covers that many
			// plays of Gathering.
			int repeatNum = UnityEngine.Random.Range (1, 4);
			animeManager.Play (CharaAnime.Gathering, repeatNum);
			for (float t = 0f; t <= animeManager.GetAnimeLength (CharaAnime.Gathering) * repeatNum; t += Time.deltaTime) {
				totalTime += Time.deltaTime;
				yield return null;
			}
			animeManager.Play (CharaAnime.GatheringFast, 3);
			// Waits for three plays of GatheringFast plus 0.1 seconds.
			for (float t = 0f; t <= animeManager.GetAnimeLength (CharaAnime.GatheringFast) * 3f + 0.1f; t += Time.deltaTime) {
				totalTime += Time.deltaTime;
				yield return null;
			}
		}
		animeManager.Play (CharaAnime.FarmCare);
		for (float t = 0f; t <= animeManager.GetAnimeLength (CharaAnime.FarmCare); t += Time.deltaTime) {
			totalTime += Time.deltaTime;
			yield return null;
		}
	}
	
	private IEnumerator _LookingAnimation ()
	{
		animeManager.PlayLoop (CharaAnime.Crouch);
		// Crouches for a random time between minActionTime and two seconds more.
		WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (routineParam.minActionTime, routineParam.minActionTime + 2f));
		yield return null;
	}

	private IEnumerator _SleepingAnimation ()
	{
		animeManager.Play (CharaAnime.SleepBegin);
		for (float t = 0f; t <= animeManager.GetAnimeLength (CharaAnime.SleepBegin); t += Time.deltaTime) {
			yield return null;
		}
		
		animeManager.Play (CharaAnime.Sleeping);
		// Int arguments give 3 or 4 whole seconds of sleep.
		WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (3, 5));
		yield return null;
		
		animeManager.Play (CharaAnime.SleepEnd);
		for (float t = 0f; t <= animeManager.GetAnimeLength (CharaAnime.SleepEnd); t += Time.deltaTime) {
			yield return null;
		}
	}
	
	private IEnumerator _BuildingAnimation (int MaxGladCount, Vector3 entryPosition, Vector3 jumpPosition)
	{
		SandBox SandBox = this.decoparts.GetComponent<SandBox> ();
		int count = 0;
		// Plays HammerNoTool MaxGladCount times, waiting out each play.
		while (count < MaxGladCount) {
			
			animeManager.Play (CharaAnime.HammerNoTool);
			
			exSpriteAnimation anime = animeManager.exSpriteAnime;
			while (animeManager.IsPlaying ()) {
				// Dust fires on every game frame that shows animation frame 2, 5, 8 and so on. One
				// animation frame lasting several game frames emits several times.
				if (anime.GetCurFrameIndex () % 3 == 2) {
					SandBox.EmitDustParticle (SandBox.DustMode.Build, entryPosition.x < jumpPosition.x);
				}
				yield return null;
			}
			
			count++;
			yield return null;
		}
	}

	private IEnumerator _GladAnimation (int MaxGladCount, Vector3 entryPosition, Vector3 jumpPosition, bool WithParticle = true)
	{
		SandBox SandBox = this.decoparts.GetComponent<SandBox> ();
		animeManager.Play (CharaAnime.Wait);
		// Waits 0.5 to 1.5 seconds before MaxGladCount plays of GladMute.
		WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (0.5f, 1.5f));
		yield return null;
		
		int count = 0;
		while (count < MaxGladCount) {
			
			animeManager.Play (CharaAnime.GladMute);
			
			exSpriteAnimation anime = animeManager.exSpriteAnime;
			while (animeManager.IsPlaying ()) {
				// Dust fires on animation frame 6 of each play, for every game frame it is shown,
				// unless WithParticle is false.
				if (anime.GetCurFrameIndex () == 6 && WithParticle) {
					SandBox.EmitDustParticle (SandBox.DustMode.Glad, entryPosition.x < jumpPosition.x);
				}
				yield return null;
			}
			
			count++;
			yield return null;
		}
	}

	private IEnumerator _JumpAroundAnimation (Vector3 basePosition)
	{
		for(int i = 0; i < routineParam.JumpingPoints.Length; i++)
		{
			// The first half of the points, rounded down, are jumped facing back and the rest
			// facing front. Five points give i 0 and 1 back and 2 to 4 front.
			if(routineParam.JumpingPoints.Length / 2 <= i)
			{
				character.SetFront ();
			}else
			{
				character.SetBack ();
			}
			// JumpingPoints are offsets from the decoration's local position, and each jump is 1.5
			// high.
			PlayJumpMotionAsync (routineParam.JumpingPoints[i] + basePosition, CharacterStateBase.DEFAULT_JUMP_SPEED, 1.5f);
			yield return null;
		}
	}
}
