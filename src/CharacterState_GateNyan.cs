/*
 * Moves a character along a route to its work point beside a building, turns it to a set direction
 * and repeats a work animation until the building reports it has extended. Once that happens it
 * cheers, runs back along a return route and is destroyed. Routine sets m_HasReachedWorkPosition
 * only after the character is in place, and _IsQuit requires it, so the interrupt that starts
 * _GoBack cannot fire while the character is still walking in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_GateNyan : CharacterStateBase
{
	public CharacterState_GateNyan(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.GateNyan, CharacterStateType.Free)
	{
		RegisterInterrupt(_IsQuit, _GoBack);
	}

	/// <summary>
	/// Parameters passed to Routine; extendCharacterId picks which entry of workPoints is this
	/// character's final stop.
	/// </summary>
	public class l
	{
		public ExtendBuildingObject extendBuildingObject;
		public int extendCharacterId;
		public Vector3[] toCheckPoints;
		public Vector3[] workPoints;
		public Vector3[] backCheckPoints;
		public Character.DIRECTION lookDirection;
		public CharaAnime charaAnime;
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_Param = (l)param_;

		SetPosition(CharacterStateBase.NormalizePosition(GetPosition()));

		var path = new List<Vector3>();
		path.AddRange(m_Param.toCheckPoints);
		// The path is every check point followed by one work point, so with three check points and
		// extendCharacterId 1 it is those three points and then workPoints[1].
		path.Add(m_Param.workPoints[m_Param.extendCharacterId]);
		Vector3[] array = path.ToArray();
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = CharacterStateBase.NormalizePosition(array[i]);
		}

		// On resume the character is placed straight at the work point and waits a random time
		// under one second instead of running the path.
		if (resumed)
		{
			SetPosition(array[array.Length - 1]);
			WaitAsync(UnityEngine.Random.value, true);
			yield return null;
		}
		else
		{
			GotoRunningLiner(array, false, false);
			yield return null;
		}

		switch (m_Param.lookDirection)
		{
			case Character.DIRECTION.Back:
				character.SetBack();
				character.SetLeft();
				break;
			case Character.DIRECTION.BackRight:
				character.SetBack();
				character.SetRight();
				break;
			case Character.DIRECTION.Left:
				character.SetFront();
				character.SetLeft();
				break;
			case Character.DIRECTION.Right:
				character.SetFront();
				character.SetRight();
				break;
		}

		m_HasReachedWorkPosition = true;

		// This loop has no exit of its own; the state ends only through the _IsQuit interrupt.
		while (true)
		{
			// The work animation repeats a random 5 to 14 times, because the integer form of
			// Random.Range excludes its upper bound.
			PlayAnimeAsync(m_Param.charaAnime, UnityEngine.Random.Range(5, 15));
			yield return null;

			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
		}
	}

	private bool _IsQuit()
	{
		return m_Param != null && m_Param.extendBuildingObject != null && m_HasReachedWorkPosition && m_Param.extendBuildingObject.HasExtended();
	}

	private IEnumerator _GoBack()
	{
		PlayAnimeAsync(CharaAnime.GladMute, 3);
		yield return null;

		var path = m_Param.backCheckPoints;
		// The points are normalized in place, so the parameter's backCheckPoints array holds the
		// normalized values afterwards.
		for (int i = 0; i < path.Length; i++)
		{
			path[i] = CharacterStateBase.NormalizePosition(path[i]);
		}

		GotoRunningLiner(path, false, false);
		yield return null;

		character.Destroy();
	}

	private bool m_HasReachedWorkPosition;
	private l m_Param;
}
