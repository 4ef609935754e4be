/*
 * Runs a character through ski lift cycles at the Ski decoration inside one outer loop. It queues
 * at wait points until it holds slot 0 and is ski.waitCharacter, then walks to the boarding
 * points. It rides the lift whose liftPointNum is 10, pinned to it each frame, and then skis down
 * a spur route chosen from the cloth entry with the lowest time. After each run there is a 3 in 10
 * chance to stop; otherwise it walks to entryPoints[0] and queues again. The shared Ski instance
 * holds waitCharacter, which several characters read and write. An abort request or a failed
 * WaitPoint ends the outer loop.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// リフト
/// </summary>
public class CharacterState_Decoparts_Ski : CharacterState_DecopartsBase
{
	private Ski.RoutineParam routineParam;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_Ski( Character chara, CharacterAnimeManager anime )
		: base( chara, anime, CharacterState.Decoparts_Ski )
	{}
		
	/// <summary>
	/// 終了時処理
	/// </summary>
	/// 終了時に毎回呼ばれます。
	public override void OnFinished()
	{
		base.OnFinished();
		
		// 影を復帰
		RestoreShadow();
	}
	
	/// <summary>
	/// デコパーツの場所へ移動開始
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// When the part is moved, Finish is called with the stored useFlag, and the base coroutine
		// is returned directly instead of being run through RunAsyncAndBlockedResume.
		if( decoparts != null )
		{
			Ski ski = (Ski)decoparts;
			ski.Finish( routineParam.useFlag );
		}
		
		return base.OnDecopartsMoving();
	}
	
	/// <summary>
	/// 引数のデコパーツ用のアクションを行う
	/// </summary>
	/// 無事にアクション終了した場合はistateRequestResultはtrue。
	/// 中断しないといけない場合はfalseを設定する。
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (Ski.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		bool abort = false;
		Ski ski = decoparts.GetComponent<Ski>();
		
		
		float actionInterval = 0;

		
		while(true)
		{
			if(RequestingAbort())
			{
				abort = true;
				break;
			}
			
			bool success2 = false;
			// WaitPoint reports through success2 whether this character got a queue position;
			// without one the outer loop ends and the routine finishes.
			Vector3 firstPos = ski.WaitPoint(character, ref success2) + basePosition;
			if(success2)
			{
				GotoRunningLinerNoNormalize(firstPos);
				yield return null;
			}
			if(!success2)
			{
				break;
			}
		
		// Seconds until the next idle glad animation, drawn anywhere from 1 to 10.
		actionInterval = Random.Range(1f, 10f);
		//待機処理
		bool success = false;
		// The character stays in the queue until it is at slot 0 and is also the registered
		// waitCharacter.
		while( ski.WaitPointNumber(character) != 0 || ski.waitCharacter != character)
		{
			if(RequestingAbort())
			{
				abort = true;
				break;
			}
			
			// While WaitCheck holds, the character frees its lift wait entry, asks for a new wait
			// point and runs to it; a failed WaitPoint leaves only this inner loop.
			while(ski.WaitCheck(character))
			{
				if(RequestingAbort())
				{
					abort = true;
					break;
				}
				ski.FreeLiftWaitCharacter(character);
			
				Vector3 pos = ski.WaitPoint(character, ref success) + basePosition;
				if(success)
				{
					GotoRunningLinerNoNormalize(pos);
					yield return null;
				}
				else
				{
					break;
				}
		
				yield return null;
			}
			
			
			actionInterval -= Time.deltaTime;
			
			if(actionInterval <= 0)
			{
				actionInterval = Random.Range(1f, 10f);
				PlayAnimeAsync(CharaAnime.GladMute2);
				yield return null;
			}
			else
			{
				PlayLoop(CharaAnime.Wait);
				yield return null;
			}
			
			// Slot 0 is claimed only while nobody is registered, so the character keeps waiting as
			// long as another one holds waitCharacter.
			if(ski.WaitPointNumber(character) == 0 && ski.waitCharacter == null)
			{
				ski.waitCharacter = character;
			}
			
			yield return null;
		}
		
		if(RequestingAbort())
		{
			abort = true;
			break;
		}
		
		ski.FreeLiftWaitCharacter(character);
			
			//板に近づく
			GotoRunningLinerNoNormalize(routineParam.subridewaitPoint + basePosition);
			yield return null;
			
			GotoRunningLinerNoNormalize(routineParam.ridewaitPoint + basePosition);
			yield return null;
			
			//リフト探し
			SkiLift nearLift = null;
			
			while(nearLift == null)
			{
				// Scans every lift and keeps the last one whose liftPointNum equals 10, retrying
				// each frame until one matches.
				int i = 0;
				while(i < ski.skiLift.Length)
				{
					if(ski.skiLift[i].liftPointNum == 10)
					{
						nearLift = ski.skiLift[i];
					}
					i ++;
				}
			
				PlayLoop(CharaAnime.Wait);
				yield return null;
			}
			
			//リフト待ち
			while(nearLift.busy)
			{
				PlayLoop(CharaAnime.Wait);
				yield return null;
			}
			
			
			// On the first frame of the ride, waitCharacter is set to null, which frees slot 0 for
			// the next queued character.
			bool comeLift = false;
			
			//リフトについて
			while(!nearLift.arrive)
			{
				if(!comeLift)
				{
					ski.waitCharacter = null;
					comeLift = true;
				}
				
				// Each frame the character is pinned to the lift's current position plus
				// sitOffSet; the offset is adjusted by the lift's current liftPointNum and
				// mirrored through RevisionTurn, and the same branches pick the sitting animation
				// and facing.
				Vector3 charaPos = nearLift.transform.localPosition + basePosition;
				
				Vector3 offset = ski.sitOffSet;
				
				
				if(nearLift.liftPointNum == 10)
				{
					offset.x += 0.5f;
					offset.z -= 0.1f;
					
					PlayLoop(CharaAnime.SitSide);
					if(ski.IsTurned())
					{
						character.SetLeft();
					}
					else
					{
						character.SetRight();
					}
				}
				
				if(nearLift.liftPointNum == 11)
				{
					offset.x += 0.5f;
					offset.z -= 0.1f;
					
					PlayLoop(CharaAnime.SitSide);
					if(ski.IsTurned())
					{
						character.SetLeft();
					}
					else
					{
						character.SetRight();
					}
				}
				
				//Abyss1
				if(nearLift.liftPointNum == 12)
				{
					offset.x += 0.4f;
					offset.z += 0.5f;
					PlayLoop(CharaAnime.Sit2);
					if(ski.IsTurned())
					{
						character.SetLeft();
					}
					else
					{
						character.SetRight();
					}
				}
				
				if(nearLift.liftPointNum == 13)
				{
					offset.x += 0.1f;
					offset.y += 0.2f;
					offset.z += 0.2f;
					
					PlayLoop(CharaAnime.SitBack);
					if(ski.IsTurned())
					{
						character.SetLeft();
					}
					else
					{
						character.SetRight();
					}
				}
				
				if(nearLift.liftPointNum == 14)
				{
					offset.x += 0.1f;
					offset.y += 0.2f;
					offset.z += 0.2f;
					
					PlayLoop(CharaAnime.SitBack);
					if(ski.IsTurned())
					{
						character.SetLeft();
					}
					else
					{
						character.SetRight();
					}
				}
				
				
				//Onsen
				if(nearLift.liftPointNum == 15)
				{
					offset.x -= 0.2f;
					offset.y += 0.2f;
					offset.z += 1.5f;
					
					PlayLoop(CharaAnime.Sit2);
					if(ski.IsTurned())
					{
						character.SetRight();
					}
					else
					{
						character.SetLeft();
					}
				}
				
				//FR
				if(nearLift.liftPointNum == 16)
				{
					offset.x -= 0.2f;
					offset.y += 0.2f;
					offset.z += 1.5f;
					
					PlayLoop(CharaAnime.Sit2);
					if(ski.IsTurned())
					{
						character.SetRight();
					}
					else
					{
						character.SetLeft();
					}
				}
				
				//米粒1・2
				if(nearLift.liftPointNum == 0 || nearLift.liftPointNum == 1)
				{
					offset.x -= 0.2f;
					offset.y += 0.2f;
					offset.z += 0.5f;
					
					PlayLoop(CharaAnime.Sit2);
					if(ski.IsTurned())
					{
						character.SetRight();
					}
					else
					{
						character.SetLeft();
					}
				}
				
				//米粒3・4
				if(nearLift.liftPointNum == 2 || nearLift.liftPointNum == 3)
				{
					offset.x -= 0.2f;
					offset.z -= 0.1f;
					
					PlayLoop(CharaAnime.SitSide);
					if(ski.IsTurned())
					{
						character.SetRight();
					}
					else
					{
						character.SetLeft();
					}
				}
				
				//米粒5
				if(nearLift.liftPointNum == 4)
				{
					offset.y -= 0.2f;
					offset.z -= 0.1f;
					
					PlayLoop(CharaAnime.Sit);
					if(ski.IsTurned())
					{
						character.SetRight();
					}
					else
					{
						character.SetLeft();
					}
				}
				
				//米粒6・7
				if(nearLift.liftPointNum == 5 || nearLift.liftPointNum == 6 || nearLift.liftPointNum == 7)
				{
					offset.x += 0.1f;
					offset.z -= 0.1f;
					
					PlayLoop(CharaAnime.SitFront);
					if(ski.IsTurned())
					{
						character.SetBack();
					}
					else
					{
						character.SetFront();
					}
					
				}
				
				
				
				
				charaPos += ski.RevisionTurn(offset);
				SetPosition(charaPos);
				yield return null;
			}
			
			// Once the lift arrives, the character is put at the seat position shifted 5 back
			// along z, the same shift the jump target below uses.
			Vector3 readyPos = nearLift.transform.localPosition + basePosition + ski.sitOffSet;
			
			readyPos.z -= 5;
			SetPosition(readyPos);
			
			//ルート確定
			System.Collections.Generic.List<Ski.ChangeClothInfo> clothList = new System.Collections.Generic.List<Ski.ChangeClothInfo>();
			clothList.Add(ski.changeClothes[0]);
			
			// Keeps every entry tied for the lowest time: with times 3, 1, 1 the first is dropped
			// when a 1 is found, the list ends with both 1 entries, and one of them is picked at
			// random.
			for(int i = 1; i < ski.changeClothes.Length; i ++)
			{
				if(clothList[0].time > ski.changeClothes[i].time)
				{
					clothList.Clear();
					clothList.Add(ski.changeClothes[i]);
				}
				else if(clothList[0].time == ski.changeClothes[i].time)
				{
					clothList.Add(ski.changeClothes[i]);
				}
			}
			
			Ski.ChangeClothInfo clothInfo = null;
			clothInfo = clothList[Random.Range(0, clothList.Count)];
			
			Ski.SpurRouteInfo[] spurPoints = ski.spurRoute01_01;
			// random is 0 to 9: values 6 to 9 (4 in 10) pick route _01 and 1 picks _04 for every
			// Index; for Index 0, 0 picks _02 and 2 to 5 pick _03, while for Index 1 and 2, 2 to 5
			// pick _02 and 0 picks _03; any other Index keeps spurRoute01_01.
			int random = Random.Range(0, 10);
			
			if(clothInfo.Index == 0)
			{
				if(random >= 6 && random <= 9)
				{
					spurPoints = ski.spurRoute01_01;
				}
				
				if(random == 0)
				{
					spurPoints = ski.spurRoute01_02;
				}

				if(random >= 2 && random <= 5)
				{			
					spurPoints = ski.spurRoute01_03;
				}
				
				if(random == 1)
				{
					spurPoints = ski.spurRoute01_04;
				}
				
				
			}
			
			if(clothInfo.Index == 1)
			{
				if(random >= 6 && random <= 9)
				{
					spurPoints = ski.spurRoute02_01;
				}

				if(random >= 2 && random <= 5)
				{
					spurPoints = ski.spurRoute02_02;
				}

				if(random == 0)
				{
					spurPoints = ski.spurRoute02_03;
				}
				
				if(random == 1)
				{
					spurPoints = ski.spurRoute02_04;
				}

			}
			
			if(clothInfo.Index == 2)
			{
				if(random >= 6 && random <= 9)
				{
					spurPoints = ski.spurRoute03_01;
				}
				
				if(random >= 2 && random <= 5)
				{
					spurPoints = ski.spurRoute03_02;
				}
				
				if(random == 0)
				{
					spurPoints = ski.spurRoute03_03;
				}
				
				if(random == 1)
				{
					spurPoints = ski.spurRoute03_04;
				}
			
			}
			
			
			
			// Setting the chosen entry's time to 10 takes it out of the lowest-time group on the
			// next run whenever another entry has a lower time.
			clothInfo.time = 10;
			
			
			// Point 0 of the route is the jump landing, mirrored by RevisionTurn and shifted 5
			// back on z like readyPos; its Anger flag decides the final animation.
			Vector3 jumpPosition = ski.RevisionTurn(spurPoints[0].Point) + basePosition;
			jumpPosition.z -= 5;
			
			PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			
			if(ski.IsTurned())
			{
				character.SetFront();
				character.SetLeft();
			}
			else
			{
				character.SetFront();
				character.SetRight();
			}
			yield return null;
			
			int spurCount = 1;
			bool angerFlag = false;
			
			if(spurPoints[0].Anger == true)
			{
				angerFlag = true;
			}
			
			PlayAnimeAsync(CharaAnime.Glad, 1);
			yield return null;
			
			
			// Points 1 to Length-2 are skied with their own animation and duration, and the last
			// point is reached by a plain run afterwards, so a two-point route has no skiing
			// segments.
			while(spurCount < spurPoints.Length - 1)
			{
				//左向き
				if(spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnLeft || spurPoints[spurCount].AnimeKind == CharaAnime.SkiLeft)
				{
					if(ski.IsTurned())
					{
					character.SetRight();
					}
					else
					{
						character.SetLeft();
					}
				}
				
				//右向き
				if(spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnRight || spurPoints[spurCount].AnimeKind == CharaAnime.SkiRight)
				{
					if(ski.IsTurned())
					{
						character.SetLeft();
					}
					else
					{
						character.SetRight();
					}
				}
				
				// Facing follows the segment's animation kind and is swapped when the decoration
				// is turned, set both before and after this move is queued.
				PlayAnimeAndMoveAsync(spurPoints[spurCount].AnimeKind, ski.RevisionTurn(spurPoints[spurCount].Point) + basePosition, spurPoints[spurCount].TimeLength);
				
				if(spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnLeft || spurPoints[spurCount].AnimeKind == CharaAnime.SkiLeft)
				{
					if(ski.IsTurned())
					{
						character.SetRight();
					}
					else
					{
						character.SetLeft();
					}
				}
				
				if(spurPoints[spurCount].AnimeKind == CharaAnime.SkiTurnRight || spurPoints[spurCount].AnimeKind == CharaAnime.SkiRight)
				{
					if(ski.IsTurned())
					{
						character.SetLeft();
					}
					else
					{
						character.SetRight();
					}
				}
				
				
				if(spurPoints[spurCount].Loop)
				{
					PlayLoop(spurPoints[spurCount].AnimeKind);
				}
				
				yield return null;
				spurCount ++;
			}

			if(angerFlag == false)
			{
				// Random.Range(1, 2) with ints always returns 1.
				PlayAnimeAsync(CharaAnime.Glad, Random.Range(1, 2));
				yield return null;
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Angry, Random.Range(1, 2));
				yield return null;
			}
		
		
		if(RequestingAbort())
		{
			abort = true;
			break;
		}
		
		
		GotoRunningLinerNoNormalize(ski.RevisionTurn(spurPoints[spurPoints.Length - 1].Point) + basePosition);
		yield return null;

		// Values 7 to 9 end the routine, a 3 in 10 chance; otherwise the character returns to the
		// first entry point and the outer loop queues it again.
		if(Random.Range(0, 10) >= 7)
		{
			if(RequestingAbort())
			{
				abort = true;
				break;
			}
			abort = false;
			break;
		}

		GotoRunningLinerNoNormalize(ski.RevisionTurn(ski.entryPoints[0]) + basePosition);
		yield return null;
				
	
		}
	}
}
