/*
 * Drives a character at the fountain in one of two ways. SitAround walks in, slides into a sitting
 * pose at the action point, sits for a random time and slides back out. The other way jumps onto
 * the action point, hops three times spawning paired ripple effects, and jumps back. Entry, middle
 * and action points are used as given, not offset by the part's position.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 噴水差し込み専用
/// </summary>
public class CharacterState_Decoparts_Fountain3 : CharacterState_DecopartsBase {
	Fountain3 Fountain3;
	Fountain3.RoutineParam routineParam;

	public CharacterState_Decoparts_Fountain3(Character chara, CharacterAnimeManager anime)
		: base (chara, anime, CharacterState.Decoparts_Fountain3) {
	}

	/// <summary>
	/// Restores the shadow before the base finish, then hands the use flag back to the fountain.
	/// </summary>
	public override void OnFinished() {
		RestoreShadow();
		base.OnFinished();
		if (decoparts != null) {
			((Fountain3)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (decoparts != null)
		{
			// Resets the part's scale and rotation before the base moving step runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		routineParam = (Fountain3.RoutineParam)param_;
		this.Fountain3 = decoparts.GetComponent<Fountain3>();

		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition = routineParam.actionPoint;
		Vector3 middlePosition = routineParam.middlePoint;

		KeepGotoNoNormalize(fromPosition);
		yield return null;

		playing = true;

		// Both kinds first walk to the entry point, which is also where they return at the end.
		if (routineParam.actionType == Fountain3.ActionType.SitAround) {
			KeepGotoNoNormalize(middlePosition);
			yield return null;

			const float MARGIN = 0.3f;

			// The direction is built from two bits: 1 when the entry is not left of the action
			// point, and 2 when the entry is not below it by at least MARGIN. For example, an
			// entry at (1,1) and an action point at (2,0.8) give 0 | 0 = 0, because 1 < 1.1.
			int x = fromPosition.x < toPosition.x ? 0 : 1;
			int y = fromPosition.y < toPosition.y + MARGIN ? 0 : 2;

			Character.DIRECTION sitDirection = (Character.DIRECTION)(x | y);
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown2, null, false);

			// Slides from the middle point to the action point over actionTime while the sit-down
			// animation plays. Vector3.Lerp clamps t past 1, and the exact point is set
			// afterwards.
			float t = 0f;
			float time = routineParam.actionTime;
			while (t < time) {
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}

			this.animeManager.PlayLoop(CharaAnime.Sit2, false);
			SetPosition(toPosition);

			// Sits for a random time between minSitTime and maxSitTime, which an abort request can
			// shorten.
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));

			yield return null;
			SetLookDirection(fromPosition);

			this.animeManager.Play(CharaAnime.Situp2, null, false);
			t = 0f;
			// The slide back uses actionStartTiming as its duration, not actionTime.
			time = routineParam.actionStartTiming;
			while (t < time) {
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
				yield return null;
			}

			SetPosition(middlePosition);
			playing = false;
			GotoWalkLinerNoNormalize(fromPosition);
			yield return null;
		} else {
			SetLookDirection(toPosition);
			PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
			
			if (routineParam.ripple != null){
				this.InstantiateRippleBesideNyanko(routineParam.ripple, this.character.transform.position);
			}
			
			// Each hop plays GladMute fully before the next. rippleSpawned limits each hop to one
			// pair of ripples at frame index 6.
			int MaxJumpCount = 3;

			int count = 0;
			while (count < MaxJumpCount) {

				this.animeManager.Play(CharaAnime.GladMute, null, false);
				exSpriteAnimation anime = animeManager.exSpriteAnime;
				bool rippleSpawned = false;
				while (this.animeManager.IsPlaying()) {
					if (!rippleSpawned && anime.GetCurFrameIndex() == 6 && routineParam.ripple != null) {
						rippleSpawned = true;
						this.InstantiateRippleBesideNyanko(routineParam.ripple, this.character.transform.position);
					}
					yield return null;
				}
				yield return null;
				count++;
			}

			// 噴水ジャンプ終えたら入り口へ戻る
			SetLookDirection(fromPosition);
			PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}
	}

	/// <summary>
	/// Spawns two copies of the ripple under the part, 0.5 left and right of the character, and
	/// plays the ripple sound.
	/// </summary>
	private void InstantiateRippleBesideNyanko(GameObject rippleeffect, Vector3 nyankoPosition) {
		GameObject Ripple = (GameObject)Object.Instantiate(rippleeffect);
		GameObject Ripple2 = (GameObject)Object.Instantiate(rippleeffect);

		Ripple.SetParent(this.decoparts.transform);
		Ripple2.SetParent(this.decoparts.transform);

		Ripple.transform.position = nyankoPosition + new Vector3(-0.5f, 0,0);
		Ripple2.transform.position = nyankoPosition + new Vector3(0.5f, 0, 0);

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
	}
}
