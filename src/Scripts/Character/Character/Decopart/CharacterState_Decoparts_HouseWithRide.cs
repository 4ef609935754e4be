/*
 * Handles a house decoration that a character can either enter or ride on. DecopartsRoutine stores
 * the house and its RoutineParam in fields and hands off to _StayMode or _RideMode depending on
 * actionType. _StayMode walks in through the door, sits through tap and stay animations, and walks
 * back out. _RideMode hides the shadow, jumps onto the house, walks to a sleep spot and sleeps for
 * a random time, then walks back and jumps down. OnDecopartsMoving and OnFinished use the stored
 * fields to return the character and the house to their starting state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 乗り物乗れるお家の幸せ
/// </summary>
public class CharacterState_Decoparts_HouseWithRide : CharacterState_DecopartsBase
{
	/// <summary>
	/// m_Decoparts and m_Param are assigned in DecopartsRoutine, and OnFinished, OnDecopartsMoving
	/// and both modes read them.
	/// </summary>
	private HouseWithRide					m_Decoparts		= null;
	private HouseWithRide.RoutineParam		m_Param			= null;
	/// <summary>
	/// Taken straight from m_Param.entryPoint, with no house offset added; the character ends here
	/// after either mode and is snapped here when the house is moved.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;

	//--------------------------------------------------
    //  初期化
    //--------------------------------------------------
    /// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
    public CharacterState_Decoparts_HouseWithRide(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_HouseWithRide)
	{
	}

	//--------------------------------------------------
    //  終了
    //--------------------------------------------------
    /// <summary>
	/// ステート終了時イベント
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		// Brings the shadow back, which _RideMode hides.
		RestoreShadow();

		if(m_Decoparts != null)
		{
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	/// <summary>
	/// 小物起動用
	/// </summary>
	/// <returns>The decoparts moving.</returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// Puts the character at the entry point and resets the house's scale, rotation and door
		// before the base handling runs.
		SetPosition(m_EntryPos);

		if(m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			m_Decoparts.ResetDoor();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	//--------------------------------------------------
    //  小物汎用コルーチン
    //--------------------------------------------------
    /// <summary>
	/// 小物ルーチン
	/// </summary>
	/// <returns>The routine.</returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (HouseWithRide)decoparts;
		m_Param = (HouseWithRide.RoutineParam)param_;

		m_EntryPos = m_Param.entryPoint;
		Vector3 thresholdPosition	= decoparts.transform.localPosition + m_Param.thresholdPoint;
		Vector3 stayPosition		= decoparts.transform.localPosition + m_Param.stayPoint;

		// Any actionType other than ENTERING or RIDE ends the routine without doing anything.
		switch(m_Param.actionType)
		{
		case HouseWithRide.ActionType.ENTERING:
			RunAsyncAndBlockedResume(this._StayMode());
			yield return null;
			break;

		case HouseWithRide.ActionType.RIDE:
			RunAsyncAndBlockedResume(this._RideMode());
			yield return null;
			break;
		}
	}

	/// <summary>
	/// 初回待機中アニメ
	/// </summary>
	/// <returns>The stay animation.</returns>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		HouseWithRide decoHouse = (HouseWithRide)decoparts;
		
		float now = 0.0f;
		float limit = animTime;
		
		// Starts the tap animation, waits animTime, then waits one more second.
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
		HouseWithRide decoHouse = (HouseWithRide)decoparts;
		
		float now = 0.0f;
		float limit = animTime;
		
		// Plays the plain animation for animTime, then pauses for a random 0.1 to 0.5 s.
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

	/// <summary>
	/// エントリーモード
	/// </summary>
	/// <returns></returns>
	private IEnumerator _StayMode()
	{
		// This mode uses the param points as they are, with no house offset, the same as
		// m_EntryPos.
		Vector3 thresholdPosition = m_Param.thresholdPoint;
		Vector3 stayPosition = m_Param.stayPoint;
		
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait, null, false);
		
		yield return new WaitForSeconds(0.5f);

		// Locks the house's animation and waits for it to finish before opening the door.
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating()) { yield return null; }
		
		m_Decoparts.OpenDoor();

		{
			GotoRunningLinerNoNormalize(thresholdPosition);
			yield return null;

			GotoRunningLinerNoNormalize(stayPosition);
			yield return null;
		}

		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		
		playing = true;
		
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		
		{
			animeManager.Play(CharaAnime.Sit, null, false);
			Vector3 sitDownPosition = character.transform.localPosition;
			// Moves the character 0.1 forward on z while it sits; the 0.1 back on z at stand-up
			// reverses this.
			sitDownPosition += UnityEngine.Vector3.forward*0.1f;
			SetPosition(sitDownPosition);
		}
	
		UpdateCharacterDivision(false);
	
		RunAsyncAndBlockedResume(this._FirstStayAnimation(m_Param.stayAnimTime));
		yield return null;
	
		// Integer Range leaves out maxStayCount. Abort is checked only between stays.
		int stayCount = UnityEngine.Random.Range(m_Param.minStayCount, m_Param.maxStayCount);
		while(stayCount > 0 && RequestingAbort() == false)
		{
			RunAsyncAndBlockedResume(this._StayAnimation(m_Param.stayAnimTime));
			yield return null;
			stayCount--;
		}
	
		m_Decoparts.RequestLockAnimation(true);
		
		// Waits until the house is idle and also allows leaving.
		while(m_Decoparts.IsAnimating() || m_Decoparts.CanExitRoom() == false) { yield return null; }

		{
			Vector3 sitUpPosition = character.transform.localPosition;
			sitUpPosition += UnityEngine.Vector3.back*0.1f;
			SetPosition(sitUpPosition);
		}
		playing = false;
	
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);
		
		m_Decoparts.OpenDoor();

		{
			GotoRunningLinerNoNormalize(thresholdPosition);
			yield return null;

			GotoRunningLinerNoNormalize(m_EntryPos);
			yield return null;
		}

		// Unlike the chimney house, normalisation happens after both exit legs.
		SetNormalizePosition();
	
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
	
		// There is no case 3, so one roll in four plays no reaction.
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

	private IEnumerator _RideMode()
	{
		Vector3 entryPosition	= m_Param.entryPoint;
		Vector3 landingPosition	= m_Param.landingPoint;
		Vector3 sleepPosition	= m_Param.sleepPoint;

		// The shadow stays hidden for the whole ride; RestoreShadow in OnFinished or
		// OnDecopartsMoving brings it back.
		HideShadow();
		{
			// Arc from the entry point to the landing point, with its control point at the
			// midpoint raised by twice Character.JumpVector.
			Bezier2 bezier = new Bezier2(entryPosition, ((entryPosition + landingPosition) * 0.5f) + (Character.JumpVector * 2.0f), landingPosition);
			
			// Bit 0 is set when the landing point is further along x, and bit 1 when it is higher
			// in y. For example, entry (0,0) and landing (2,1) give 1 | 2 = 3.
			character.Direction = (Character.DIRECTION)((((entryPosition.x < landingPosition.x) ? 1 : 0) << 0) | (((entryPosition.y < landingPosition.y) ? 1 : 0) << 1));
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			
			character.Direction = (Character.DIRECTION)((((entryPosition.x < landingPosition.x) ? 1 : 0) << 0) | (((entryPosition.y < landingPosition.y) ? 1 : 0) << 1));
			animeManager.Play(CharaAnime.Jump2, null, false);
			
			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				{
					float t = 0;
					while(t < limit)
					{
						// Samples the arc before adding time, then snaps to the end of the arc
						// after the loop.
						SetPosition( bezier.GetPointAtTime(t / limit));
						t += UnityEngine.Time.deltaTime;
						yield return null;
					}
				}
			}
			SetPosition( bezier.GetPointAtTime(1.0f));
		}

		PlayAnimeAsync(CharaAnime.HalfSitting);
		yield return null;
		yield return new WaitForSeconds(0.2f);
		
		// Turns the character toward the sleep spot before walking there.
		SetLookDirection(sleepPosition);
		GotoWalkLinerNoNormalize(sleepPosition);
		yield return null;
	
		SetDirection(true);
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Sleeping);
		{
			float t = 0;	// 経過
			// Random float length of sleep, with both ends included. An abort request breaks out
			// early, and SleepEnd still plays.
			float limit = UnityEngine.Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);	// 閾値
			while(t < limit)
			{
				if(RequestingAbort()) { break; }	// 終わるリクエストが入ったら寝続けるのをやめる

				t += UnityEngine.Time.deltaTime;
				yield return null;
			}
		}
	
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		
		SetLookDirection(landingPosition);
		GotoWalkLinerNoNormalize(landingPosition);
		yield return null;
		{
			// Reverse arc from the landing point back to the entry point.
			Bezier2 bezier = new Bezier2(landingPosition, ((landingPosition + entryPosition) * 0.5f) + (Character.JumpVector * 2.0f), entryPosition);
			
			// Both bits are the opposite of the outward jump, so the same example gives 0 on the
			// way back.
			character.Direction = (Character.DIRECTION)((((entryPosition.x < landingPosition.x) ? 0 : 1) << 0) | (((entryPosition.y < landingPosition.y) ? 0 : 1) << 1));
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			
			character.Direction = (Character.DIRECTION)((((entryPosition.x < landingPosition.x) ? 0 : 1) << 0) | (((entryPosition.y < landingPosition.y) ? 0 : 1) << 1));
			animeManager.Play(CharaAnime.Jump2, null, false);

			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				{
					float t = 0;
					while(t < limit)
					{
						SetPosition( bezier.GetPointAtTime(t / limit));
						t += UnityEngine.Time.deltaTime;
						yield return null;
					}
				}
			}
		}
		
		// Places the character exactly on the entry point, because the last sample of the loop can
		// stop short of it.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		yield return null;
	}
}
