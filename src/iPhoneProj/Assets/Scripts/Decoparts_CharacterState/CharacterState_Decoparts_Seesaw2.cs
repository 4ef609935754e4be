/*
 * Drives the character that plays in the middle of a seesaw. After walking to the seat start
 * point, it jumps to the board center and runs back and forth along the board. It keeps running
 * while the seesaw is rowed, or for at least its first 2 seconds, until jump mode starts, and then
 * jumps off. In jump mode it stands watching the jumper, turning to face it and cheering. Finally
 * it plays a glad or care animation, or an angry or heartbroken one if aborted, and returns to the
 * entry point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CharacterState_Decoparts_Seesaw2 : CharacterState_DecopartsBase
{
	///////////////////////////////
	// public

	public CharacterState_Decoparts_Seesaw2(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_Seesaw2)
	{
	}

	Seesaw.RoutineParam routineParam = null;
	Seesaw seesaw = null;
	
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		SetRotate(0.0f);
		
		// アイテム側に強制復帰を呼ぶ
		if( seesaw != null )
		{
			seesaw.Finish(routineParam);
		}
	}

	///////////////////////////////
	// private
	
	private SeesawBoard.CharaTransform _GetTransform()
	{
		return seesaw.GetCatTransform(routineParam);
	}
	
	private IEnumerator _Walking()
	{
		// 板の中心に移動
		Vector3 move = seesaw.GetCenterCharaPosition(0.5f);
		SetLookDirection(move);
		PlayJumpMotionAsync(move);
		yield return null;
		
		// 板の中心に移動してから遊ぶ
		bool turn = true;
		// t is the place along the board from 0 to 1, starting at 0.5 to match the jump target.
		// speed is in board lengths per second, so a speed of 0.5 takes 2 s from end to end.
		float t = 0.5f;
		float speed = UnityEngine.Random.Range(seesaw.minSpeedByCenterChara, seesaw.maxSpeedByCenterChara);
		float time = 2f;
		bool wait = false;
		animeManager.PlayLoop(CharaAnime.Run, false);
		while( ! RequestingAbort() && ( seesaw.IsRowed() || time > 0f ) && ! seesaw.IsJumpeMode() )
		{
			float dt = Time.deltaTime;
			time -= dt;
			if( wait )
			{
				if( ! animeManager.IsPlaying() )
				{
					animeManager.PlayLoop(CharaAnime.Wait, false);
				}
				if( seesaw.IsEdgeAngular() )
				{
					animeManager.PlayLoop(CharaAnime.Run, false);
					wait = false;
				}
			}
			if( ! wait )
			{
				t += (turn ? speed : -speed) * dt;
			}
			
			var beforeWait = wait;
			// At either end, t is clamped and the direction flips. A roll under
			// centerCharaAsyncParsent percent pauses the character there until the board reaches
			// an edge angle.
			if( t < 0f )
			{
				t = 0f;
				turn = true;
				wait = (UnityEngine.Random.Range(0, 100) < seesaw.centerCharaAsyncParsent);
			}
			else if( t > 1f )
			{
				t = 1f;
				turn = false;
				wait = (UnityEngine.Random.Range(0, 100) < seesaw.centerCharaAsyncParsent);
			}
			// Only when a pause begins: 20% of the time the character faces front and plays
			// FarmCare, otherwise it plays Wait.
			if( wait && wait != beforeWait )
			{
				if( UnityEngine.Random.Range(0, 100) < 20 )
				{
					character.SetFront();
					animeManager.Play(CharaAnime.FarmCare);
				}
				else
				{
					animeManager.PlayLoop(CharaAnime.Wait, false);
				}
			}
			
			move = seesaw.GetCenterCharaPosition(t);
			SetLookDirection(move);
			SetPosition(move);
			yield return null;
		}
		SetLookDirection(routineParam.sitStartPoint);
		PlayJumpMotionAsync(routineParam.sitStartPoint);
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Seesaw.RoutineParam)param_;
		seesaw = (decoparts.GetComponent<Seesaw>());
		
		// キャラ配置したところへ移動
		KeepGotoNoNormalize(routineParam.sitStartPoint);
		yield return null;
		
		bool watched = false;
		if( ! RequestingAbort() )
		{
			if ( ! seesaw.IsJumpeMode() )
			{
				// 板の上を歩いて遊ぶ
				RunAsyncAndBlockedResume(_Walking());
				yield return null;
			}

			if ( ! RequestingAbort() && seesaw.IsJumpeMode() )
			{
				// ジャンプを見る
				float time = 2f;
				bool glad = false;
				watched = true;
				while( ! RequestingAbort() && ( seesaw.IsRowed() || time > 0f ) )
				{
					float dt = Time.deltaTime;
					time -= dt;
					Vector3? p = seesaw.GetJumpCharaPosition();
					if( p != null )
					{
						// Faces toward the jumper's side. The front or back choice also flips when
						// the seesaw is turned.
						bool left = p.Value.x < GetPosition().x;
						character.SetLeftOrRight(left);
						character.SetFrontOrBack(left ^ seesaw.IsTurned());
						if( ! glad )
						{
							animeManager.Play(CharaAnime.GladMute2, 2, () => {
								animeManager.PlayLoop(CharaAnime.Wait, false);
							});
						}
						// glad stays set while a jumper is visible, so the cheer starts once per
						// appearance instead of every frame.
						glad = true;
					}
					else
					{
						animeManager.PlayLoop(CharaAnime.Wait, false);
						glad = false;
					}
					yield return null;
				}
			}
		}
		if( ! RequestingAbort() )
		{
			if( watched || UnityEngine.Random.Range (0, 2) == 0 )
			{
				PlayAnimeAsync(CharaAnime.Glad, 3, false);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.FarmCare, false);
			}
			yield return null;
		}
		else
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}
		
		GotoRunningOrWalkNoNormalizeIfAbort(routineParam.entryPoint);
		yield return null;
	}
}
