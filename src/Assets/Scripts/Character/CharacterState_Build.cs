/*
 * Runs the building work state. Unless resumed, the cat runs to a pair of cells near the object
 * and yields. If the facility is still building, the cat stops there and, on a fresh start only,
 * is set as the facility's building cat. An immediate interrupt plays the glad-and-quit routine
 * once building ends.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 作業猫状態：かっこうをする
/// </summary>
public class CharacterState_Build : CharacterStateBase
{
	ProcessingFacilityManager	facility = null;
	ObjectManager				objManager = null;

	/// <summary>
	/// 状態の初期化
	/// </summary>
	public CharacterState_Build( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Build, CharacterStateType.Work )
	{
		chara.IsCheckInterruptInInactive = true;

		RegisterInterruptImmediateAction( _IsCompleted, _GladAndQuit );
	}
	
	/// <summary>
	/// コルーチン
	/// </summary>
	public override IEnumerator Routine( object param, bool resumed )
	{
		GameObject obj = param as GameObject;
		
		facility		= obj.GetComponent<ProcessingFacilityManager>();
		objManager		= obj.GetComponent<ObjectManager>();

		int size = objManager.EdgeLength();

		RegisterMoveTarget( objManager );

		if( !resumed )
		{
			// The two targets scale with the object's edge length; for size 3 the offsets are
			// (-2,2) and (-1,3).
			GotoRunning( objManager, new Vector2Int[]{ new Vector2Int(-size +1, size-1), new Vector2Int(-size +2, size) }, false );
			yield return null;
		}

		if( facility.IsBuilding )
		{
			character.Stop();

			if( !resumed )
			{
				facility.SetBuildingCat();
			}
		}

		yield return null;
	}
	
	/// <summary>
	/// 強制中断
	/// </summary>
	void _GladAndQuit()
	{
		if( character.IsStop() )
		{
			// A stopped cat is snapped onto the object's map cell and restarted before the
			// glad-and-quit routine.
			SetPosition( GetPositionByMapId( objManager.m_MapId ) );

			character.Restart();
		}

		GladAndQuit();
	}

	/// <summary>
	/// 完了チェック
	/// </summary>
	bool _IsCompleted()
	{
		// Stays false until Routine has set the facility, so the interrupt cannot fire early.
		return facility != null ? !facility.IsBuilding : false;
	}
}
