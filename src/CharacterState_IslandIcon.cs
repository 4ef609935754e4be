/*
 * Lets a muted character wander over a fixed ring of points, choosing at random each round between
 * moving to the next point, a short sleep, waiting, or cheering. A roll of 0 to 99 is matched
 * against the weight constants in order, so the bands are cumulative. A roll below 30 moves the
 * character, and below 5 it tumbles after the move. 30 to 49 sleeps, 50 to 69 waits and reverses
 * the walking direction, and 70 to 89 cheers. Rolls from 90 to 99 match no branch and the loop
 * rolls again.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CharacterState_IslandIcon : CharacterStateBase
{
	private const int GoMove = 30;
	private const int GoMoveTumple = 5;
	private const int Sleeping = 20;
	private const int Wait = 20;
	private const int Glad = 20;
	private const int Surprof = 0;

	public CharacterState_IslandIcon(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.IslandIcon, CharacterStateType.Free)
	{
		chara.Mute = true;
	}

	public class RoutineParam
	{
		public Vector3[] MovePoint;

		public int BeginPointIndex;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		RoutineParam routineParam = (RoutineParam)param;
		Vector3[] movePoint = routineParam.MovePoint;

		int currentIndex = routineParam.BeginPointIndex;
		SetPosition(movePoint[currentIndex]);

		int moveDirection = 1;
		while (true)
		{
			int random = UnityEngine.Random.Range(0, 100);

			if (random < GoMove)
			{
				Vector3 position = movePoint[currentIndex];

				if (UnityEngine.Random.Range(0, 2) == 0)
				{
					GotoWalkLinerNoNormalize(position, null);
				}
				else
				{
					GotoRunningLinerNoNormalize(position, false);
				}
				// Adding movePoint.Length keeps the index non-negative when moving backwards; with
				// 4 points, index 0 and direction -1 give (0 - 1 + 4) % 4 = 3.
				currentIndex = (currentIndex + moveDirection + movePoint.Length) % movePoint.Length;

				yield return null;

				if (random < GoMoveTumple)
				{
					PlayAnimeAsync(CharaAnime.Tumble);
					yield return null;
				}
			}
			else if (random < GoMove + Sleeping)
			{
				PlayAnimeAsync(CharaAnime.SleepBegin);
				yield return null;

				animeManager.PlayLoop(CharaAnime.Sleeping);
				// The sleeping loop is timed by subtracting frame time, not by animation length.
				float sleepTime = UnityEngine.Random.Range(1f, 3f);
				while (sleepTime > 0f)
				{
					sleepTime -= Time.deltaTime;
					yield return null;
				}

				PlayAnimeAsync(CharaAnime.SleepEnd);
				yield return null;
			}
			else if (random < GoMove + Sleeping + Wait)
			{
				PlayAnimeAsync(CharaAnime.Wait);
				yield return null;

				moveDirection = -moveDirection;
			}
			else if (random < GoMove + Sleeping + Wait + Glad)
			{
				PlayAnimeAsync(CharaAnime.GladMute);
				yield return null;
			}
			else if (random < GoMove + Sleeping + Wait + Glad + Surprof)
			{
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
			}
		}
	}
}
