/*
 * Sends a character into a house decoration with a chimney, keeps it seated inside while the house
 * animates, and then brings it back out. DecopartsRoutine locks the house's animation and waits
 * for it to go idle before opening the door. It runs the character along straight lines from the
 * entry point to the threshold and on to a stay point, then closes the door and turns on the light
 * and smoke. While seated, the character plays a tap animation and then a random number of stay
 * animations. The exit repeats the same steps in reverse. OnDecopartsMoving and OnFinished return
 * the character and the house to their starting state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 煙出るお家の幸せ
/// </summary>
public class CharacterState_Decoparts_HouseWithChimney : CharacterState_DecopartsBase
{
	/// <summary>
	/// Position of the character when the routine began; OnDecopartsMoving puts the character back
	/// here.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	/////////////////////////////////////////////////
	// コンストラクタ
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	public CharacterState_Decoparts_HouseWithChimney(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_HouseWithChimney)
	{
	}
	
	/////////////////////////////////////////////////
	// ステートの制御
	/// <summary>
	/// ステート終了時イベント
	/// </summary>
	public override void OnFinished()
	{
		// The base state finishes first, and then the house ends its effect if one is attached.
		base.OnFinished();

		if(decoparts != null)
		{
			HouseWithChimney decoparts_ = (HouseWithChimney)decoparts;
			decoparts_.Finish();
		}
	}

	/// <summary>
	/// 小物起動用
	/// </summary>
	/// <returns>The decoparts moving.</returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		// Snaps the character back to the start and restores the house's scale and rotation before
		// the base handling runs.
		SetPosition(defaultPosition);

		if(decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		HouseWithChimney routine_ = (HouseWithChimney)decoparts;
		routine_.ResetDoor();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	/// <summary>
	/// 小物ルーチン
	/// </summary>
	/// <returns>The routine.</returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		HouseWithChimney.RoutineParam routineParam = (HouseWithChimney.RoutineParam)param_;
		HouseWithChimney decoHouse = (HouseWithChimney)decoparts;
		
		defaultPosition = GetPosition();
		// All three points are offsets from the house's local position.
		Vector3 entryPosition		= decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition	= decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition		= decoparts.transform.localPosition + routineParam.stayPoint;

		// Faces the character toward the door while it enters; see UpdateCharacterDivision.
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait, null, false);

		yield return new WaitForSeconds(0.5f);
		
		// Animation is locked and any running animation must finish before the door opens, so the
		// door never opens in the middle of a house animation.
		decoHouse.RequestLockAnimation(true);
		while(decoHouse.IsAnimating()) { yield return null; }
		
		decoHouse.OpenDoor();
		
		{//	移動（入り口
			animeManager.Play(CharaAnime.Run, null, false);
			
			float now = 0.0f;
			float limit = routineParam.thresholdPointReachTime;
			// Time is added before the lerp, so the last frame reaches a fraction of 1 or more,
			// and Lerp clamps that to the target. A limit of 0 or less skips the loop and leaves
			// the character where it is.
			while(now < limit)
			{
				now += UnityEngine.Time.deltaTime;
				
				Vector3 position = UnityEngine.Vector3.Lerp(entryPosition, thresholdPosition, (now / limit));
				SetPosition(position);
				
				yield return null;
			}
		}
		yield return null;
		
		{// 移動（窯の前
			animeManager.Play(CharaAnime.Run, null, false);
			
			float now = 0.0f;
			float limit = routineParam.stayPointReachTime;
			while(now < limit)
			{
				now += UnityEngine.Time.deltaTime;
				
				Vector3 position = UnityEngine.Vector3.Lerp(thresholdPosition, stayPosition, (now / limit));
				SetPosition(position);
				
				yield return null;
			}
		}
		yield return null;
		
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);
		
		// playing is true only from here until the character stands up.
		playing = true;
		
		decoHouse.SetLight(true);
		decoHouse.SetSmog(true);
		
		{// 座る
			animeManager.Play(CharaAnime.Sit, null, false);
			Vector3 sitDownPosition = character.transform.localPosition;
			// Moves the character 0.1 forward on z while it sits; the 0.1 back on z at stand-up
			// reverses this.
			sitDownPosition += UnityEngine.Vector3.forward*0.1f;
			SetPosition(sitDownPosition);
		}
		
		UpdateCharacterDivision(false);
		
		RunAsyncAndBlockedResume(this._FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;
		
		// Integer Range leaves out maxStayCount, so min 1 and max 3 give 1 or 2 stays. Abort is
		// checked only between stays.
		int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
		while(stayCount > 0 && RequestingAbort() == false)
		{
			RunAsyncAndBlockedResume(this._StayAnimation(routineParam.stayAnimTime));
			yield return null;
			stayCount--;
		}
		
		decoHouse.RequestLockAnimation(true);
		
		// Waits until the house is idle and also allows leaving.
		while(decoHouse.IsAnimating() || decoHouse.CanExitRoom() == false) { yield return null; }
		
		{// 立つ
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += UnityEngine.Vector3.back*0.1f;
			SetPosition(sitUpPosition);
		}
		playing = false;

		decoHouse.SetLight(false);
		decoHouse.SetSmog(false);
		
		decoHouse.OpenDoor();

		{// 移動（窯の前
			animeManager.Play(CharaAnime.Run, null, false);
			
			float now = 0.0f;
			float limit = routineParam.stayPointReachTime;
			while(now < limit)
			{
				now += UnityEngine.Time.deltaTime;
				
				Vector3 position = UnityEngine.Vector3.Lerp(stayPosition, thresholdPosition, (now / limit));
				SetPosition(position);
				
				yield return null;
			}
		}
		yield return null;

		// Normalisation happens between the two exit legs, after the stay point and before the
		// threshold.
		SetNormalizePosition();

		{// 移動（入り口
			animeManager.Play(CharaAnime.Run, null, false);
			
			float now = 0.0f;
			float limit = routineParam.thresholdPointReachTime;
			while(now < limit)
			{
				now += UnityEngine.Time.deltaTime;
				
				Vector3 position = UnityEngine.Vector3.Lerp(thresholdPosition, entryPosition, (now / limit));
				SetPosition(position);
				
				yield return null;
			}
		}
		yield return null;
		
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(false);

		// Values 0 to 3 can come up, but there is no case 3, so one time in four the character
		// plays no reaction.
		switch(UnityEngine.Random.Range(0, 4))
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

	/////////////////////////////////////////////////
	// 個別
	/// <summary>
	/// 初回待機中アニメ
	/// </summary>
	/// <returns>The stay animation.</returns>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		HouseWithChimney decoHouse = (HouseWithChimney)decoparts;
		
		float now = 0.0f;
		float limit = animTime;
		
		// Starts the house's tap animation, waits animTime, then waits one more fixed second.
		decoHouse.PlayTapAnimation();
		while(now < limit)
		{
			now += UnityEngine.Time.deltaTime;
			yield return null;
		}
		
		yield return new WaitForSeconds(1.0f);
	}
	
	/// <summary>
	/// 待機中アニメ
	/// </summary>
	/// <returns>The stay animation.</returns>
	protected IEnumerator _StayAnimation(float animTime)
	{
		HouseWithChimney decoHouse = (HouseWithChimney)decoparts;
		
		float now = 0.0f;
		float limit = animTime;
		
		// Like _FirstStayAnimation, but it plays the plain animation and adds a random pause of
		// 0.1 to 0.5 s.
		decoHouse.PlayAnimation();
		while(now < limit)
		{
			now += UnityEngine.Time.deltaTime;
			yield return null;
		}
		
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering shows the character's back, on the left when TurnFlag is set and on the right
	/// otherwise. Leaving shows its front, on the opposite side.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if(IsEnteringRoom)
		{
			character.SetBack();

			if(objManager.TurnFlag) character.SetLeft();
			else					character.SetRight();
		}
		else
		{
			character.SetFront();

			if(objManager.TurnFlag) character.SetRight();
			else					character.SetLeft();
		}
	}
}
