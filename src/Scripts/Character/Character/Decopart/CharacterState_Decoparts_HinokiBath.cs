/*
 * Drives a character through a visit to a wooden bath decoration. DecopartsRoutine builds
 * waypoints from the bath's position and the offsets in its RoutineParam, opens the lid when the
 * character is alone in it, and then picks one of two paths. A lonely visit jumps into the water
 * and splashes for a random number of rounds. A shared visit jumps to the rim, sits for a random
 * time and jumps out again. _JumpTo and _JumpFrom move the character along a curved arc into and
 * out of the bath. OnDecopartsMoving and OnFinished put the shadow and the bath back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ヒノキのお風呂
/// </summary>
public class CharacterState_Decoparts_HinokiBath : CharacterState_DecopartsBase
{
	/// <summary>
	/// Assigned along with routineParam at the start of DecopartsRoutine, then read by _JumpTo,
	/// _JumpFrom and OnDecopartsMoving, so those rely on the routine having started.
	/// </summary>
	private HinokiBath hinoki = null;

	private HinokiBath.RoutineParam routineParam = null;

	/// <summary>
	/// The bath waypoints are filled in by DecopartsRoutine, each as the bath's local position plus
	/// the matching offset in routineParam.
	/// </summary>
	private Vector3 entryPosition = default(Vector3);
	private Vector3 jumpPosition = default(Vector3);
	private Vector3 sitPosition = default(Vector3);
	private Vector3 playPosition = default(Vector3);
	private Vector3 exitPosition = default(Vector3);
	private Vector3 particlePosition = default(Vector3);
	/// <summary>
	/// Where the character stood when the routine began; OnFinished walks the character back to
	/// this point.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	/////////////////////////////////////////////////
	// コンストラクタ
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	public CharacterState_Decoparts_HinokiBath(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_HinokiBath)
	{
	}

	/////////////////////////////////////////////////
	// ステートの制御
	/// <summary>
	/// ステート終了時イベント
	/// </summary>
	public override void OnFinished()
	{	
		// Walks the character back to the spot it left and turns its shadow back on before the
		// base state finishes.
		GotoWalkLiner(defaultPosition);
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		base.OnFinished();
	}

	/// <summary>
	/// 小物起動用
	/// </summary>
	/// <returns>The decoparts moving.</returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		// This method contains no yield, so it is an ordinary method: every statement here runs at
		// once when it is called, and the caller receives a new enumerator from the base method
		// through the return below.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		playing = false;
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		// Closes the lid and ends the bath's effect with the mask setting from routineParam.
		hinoki.PlayLidCloseAnimation(true);
		if(decoparts != null)
			((HinokiBath)decoparts).Finish(routineParam.useMask);

		return base.OnDecopartsMoving();
	}
	
	/// <summary>
	/// 小物ルーチン
	/// </summary>
	/// <returns>The routine.</returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (HinokiBath.RoutineParam)param_;
		hinoki = (HinokiBath)decoparts;

		// Saved before any movement so that OnFinished can return the character here.
		defaultPosition = GetPosition();
		Vector3 basePosition = decoparts.transform.localPosition;

		entryPosition	= basePosition + routineParam.entryPoint;
		jumpPosition	= basePosition + routineParam.jumpPoint;
		sitPosition		= basePosition + routineParam.sitPoint;
		playPosition	= basePosition + routineParam.playPoint;
		exitPosition	= basePosition + routineParam.exitPoint;
		particlePosition = basePosition + routineParam.particlePoint;
		Vector3 offsetPosition = new Vector3(0.0f, 1.0f, 0.0f);

		float playingMinTime = routineParam.playingMinTime;
		float playingMaxTime = routineParam.playingMaxTime;

		float sitMinTime = routineParam.actionMinTime;
		float sitMaxTime = routineParam.actionMaxTime;

		float closeMinTime = routineParam.closeMinTime;
		float closeMaxTime = routineParam.closeMaxTime;

		int jumpRate = routineParam.jumpRate;
		int jumpCountMax = routineParam.jumpCountMax;
		int jumpCountMin = routineParam.jumpCountMin;

		int termCountMax = routineParam.termCountMax;
		int termCountMin = routineParam.termCountMin;

		playing = true;

		// The lid opens only when the character is lonely or catCount is 1. Each lid step first
		// waits for any lid animation already running, playing Wait each frame until it ends.
		if(routineParam.lonely == true || routineParam.catCount == 1)
		{
			// Bit 0 is 0 when entry.x is greater than sit.x and 1 otherwise, and bit 1 is always
			// set. For example, entry.x 2 and sit.x 0 give 0 | 2 = 2.
			character.Direction = (Character.DIRECTION)((((entryPosition.x > sitPosition.x) ? 0 : 1) << 0) | (1 << 1));
			while(hinoki.IsLidAnimation()) 
			{
				PlayAnimeAsync(CharaAnime.Wait);
				yield return null;
			}
			hinoki.PlayLidOpenAnimation();
			routineParam.smog.SetActive(true);
			while(hinoki.IsLidAnimation())
			{
				PlayAnimeAsync(CharaAnime.Wait);
				yield return null;
			}
		}

		if(routineParam.lonely == true)
		{
			// The shadow stays hidden while the character is in the water and comes back in
			// OnFinished or OnDecopartsMoving.
			animeManager.SetActiveShadow(false);

			RunAsyncAndBlockedResume(_JumpTo(playPosition));
			yield return null;

			SetDirection(false);
			character.SetFront();

			SetPosition(playPosition);

			animeManager.Play(CharaAnime.Jump3, null, false);

			while(animeManager.IsPlaying())
			{
				yield return null;
			}

			int term_count = 0;
			// Unity's integer Random.Range leaves out the maximum, so min 2 and max 4 give 2 or 3
			// rounds. Equal bounds return the minimum.
			int term_playCount = UnityEngine.Random.Range(termCountMin, termCountMax);
			// An abort request is checked only between plays, so a GladMute that has started
			// always runs to its end.
			while(term_count < term_playCount && RequestingAbort() == false)
			{
				int count = 0;
				int lastRippleCount = -1;
				int playCount = UnityEngine.Random.Range(jumpCountMin, jumpCountMax);
				while(count < playCount && RequestingAbort() == false)
				{
				
					SetDirection(false);
					character.SetFront();

					animeManager.Play(CharaAnime.GladMute, null, false);
					exSpriteAnimation anime = animeManager.exSpriteAnime;
					while(animeManager.IsPlaying()) {
						
						// Makes one ripple per play when the animation reaches frame 6.
						// lastRippleCount stops a second ripple if frame 6 lasts for more than one
						// update.
						if(anime.GetCurFrameIndex() == 6 && lastRippleCount != count) 
						{
							hinoki.CreateParticle(routineParam.ripple, character.transform.localPosition);
							lastRippleCount = count;
						}
						yield return null;
					}
				
					count++;
					yield return null;
				}

				animeManager.Play(CharaAnime.Wait, null, false);
				while(animeManager.IsPlaying())
				{
					yield return null;
				}

				term_count++;
				yield return null;
				
			}
		
			RunAsyncAndBlockedResume(_JumpFrom(playPosition));
			yield return null;

		}
		else
		{
			animeManager.SetActiveShadow(false);

			RunAsyncAndBlockedResume(_JumpTo(jumpPosition));
			yield return null;

			// Same horizontal bit as the lonely path, but bit 1 is cleared for sitting on the rim.
			Character.DIRECTION sitDirection = (Character.DIRECTION)((((entryPosition.x > sitPosition.x) ? 0 : 1) << 0) | (0 << 1));
			character.Direction = sitDirection;

			PlayAnimeAndMoveAsync(CharaAnime.Sit, sitPosition);
			yield return null;

			// The float overload of Random.Range includes both ends.
			float sitTime = UnityEngine.Random.Range(sitMinTime, sitMaxTime);
			WaitForSecondWithRequestingAbort(sitTime);
			yield return null;


			animeManager.Play(CharaAnime.Situp, null, false);

			float t = 0.0f;
			float sitUpTime = 0.2f;
			// Slides from the seat back up to the jump point over 0.2 s. Lerp clamps once t passes
			// 0.2, and the line after the loop sets the exact end point.
			while(t < sitUpTime)
			{
				t += UnityEngine.Time.deltaTime;
				SetPosition(Vector3.Lerp(sitPosition, jumpPosition, t/sitUpTime));
				yield return null;
			}
			SetPosition(jumpPosition);

			// The exit arc starts one unit above jumpPosition instead of at the rim.
			RunAsyncAndBlockedResume(_JumpFrom(jumpPosition + offsetPosition));
			yield return null;
		}
		yield return null;

		playing = false;
		if(decoparts != null)
		{
			((HinokiBath)decoparts).Finish(routineParam.useMask);
		}

		// Integers 0 to 59 out of 0 to 99 pick the cheer, so it plays 60 times in 100 and FarmCare
		// plays otherwise.
		if(UnityEngine.Random.Range(0, 100) < 60)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 3);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}

		GotoWalkLinerNoNormalize(exitPosition, null, 1.0f);
		yield return null;
	}

	/////////////////////////////////////////////////
	// 個別
	/// <summary>
	/// 入水
	/// </summary>
	/// <returns>The jump to.</returns>
	/// <param name="toPosition">To position.</param>
	IEnumerator _JumpTo(Vector3 toPosition)
	{
		// Quadratic arc from the entry point to the target, with its control point at the midpoint
		// raised by twice Character.JumpVector.
		Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + toPosition) * 0.5f + Character.JumpVector * 2.0f, toPosition);
	
		// Both branches set bit 0 to 1 when entry.x is less than to.x and to 0 when it is greater.
		// They differ only when the x values are equal: a turned bath gives 1 and an unturned bath
		// gives 0.
		if(hinoki.IsTurned()){ 
			character.Direction = (Character.DIRECTION)((((entryPosition.x > toPosition.x) ? 0 : 1) << 0) | (1 << 1));
		} else {
			character.Direction = (Character.DIRECTION)((((entryPosition.x < toPosition.x) ? 1 : 0) << 0) | (1 << 1));
		}
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		// The same direction is set again after Jump1 and before the arc begins.
		if(hinoki.IsTurned()){ 
			character.Direction = (Character.DIRECTION)((((entryPosition.x > toPosition.x) ? 0 : 1) << 0) | (1 << 1));
		} else {
			character.Direction = (Character.DIRECTION)((((entryPosition.x < toPosition.x) ? 1 : 0) << 0) | (1 << 1));
		}

		animeManager.Play(CharaAnime.Jump2, null, false);

		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0.0f;

		// The position is sampled before time is added, so the first frame sits at the start of
		// the arc. The final line after the loop places the character exactly at the end.
		while(now < limit)
		{
			SetPosition(bezier.GetPointAtTime(now / limit));

			now += UnityEngine.Time.deltaTime;

			yield return null;
		}
		SetPosition(bezier.GetPointAtTime(1.0f));
		yield return null;

		if(routineParam.ripple != null) {
			// The ripple appears at the landing spot, using the character's world position.
			hinoki.CreateParticle(routineParam.ripple, character.transform.position);
		}

		PlayAnimeAsync(CharaAnime.HalfSitting);
		yield return null;

		WaitForSecond(0.2f);
		yield return null;
	}

	/// <summary>
	/// 退水
	/// </summary>
	/// <returns>The jump from.</returns>
	/// <param name="fromPosition">From position.</param>
	IEnumerator _JumpFrom(Vector3 fromPosition)
	{
		// Reverse arc from fromPosition back to the entry point, with the same raised control
		// point.
		Bezier2 bezier = new Bezier2(fromPosition, (fromPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f, entryPosition);

		if(hinoki.IsTurned()){ 
			// Bit 1 is cleared here. As in _JumpTo, the two branches agree except when the x
			// values are equal: a turned bath gives 0 and an unturned bath gives 1.
			character.Direction = (Character.DIRECTION)((((entryPosition.x > fromPosition.x) ? 1 : 0) << 0) | (0 << 1));
		} else {
			character.Direction = (Character.DIRECTION)((((entryPosition.x < fromPosition.x) ? 0 : 1) << 0) | (0 << 1));
		}
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;

		//ripple生成
		if(routineParam.ripple != null) {
			// This ripple marks the take-off point, right after Jump1.
			hinoki.CreateParticle(routineParam.ripple, character.transform.position);
		}

		if(hinoki.IsTurned()){ 
			character.Direction = (Character.DIRECTION)((((entryPosition.x > fromPosition.x) ? 1 : 0) << 0) | (0 << 1));
		} else {
			character.Direction = (Character.DIRECTION)((((entryPosition.x < fromPosition.x) ? 0 : 1) << 0) | (0 << 1));
		}

		animeManager.Play(CharaAnime.Jump2, null, false);
		
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0.0f;

		while(now < limit)
		{
			SetPosition(bezier.GetPointAtTime(now / limit));
			
			now += UnityEngine.Time.deltaTime;

			yield return null;
		}
		// Snaps the character to the entry point because the last sample of the loop can stop
		// short of the end of the arc.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}

}
