/*
 * Tire decopart used by one character at a time. Its four entries pair into two routes: entries 0
 * and 1 jump via jumpPoint to each other, and entries 2 and 3 run along runningPoint to the
 * opposite end. IsUsable also refuses a character whose last used decopart is this tire when
 * GameController.GetDiffTime of that use is under 10.
 */
using UnityEngine;
using System;


public class Tire : DecopartsManager
{
	[SerializeField]
	public	Vector3[]	entryPoint;
	[SerializeField]
	public	Vector3[]	runningPoint;
	[SerializeField]
	public	Vector3		jumpPoint;
	private	bool		busy;


	[Serializable]
	public class RoutineParam
	{
		public Vector3		entryPoint	;	// エントリー地点		（相対）
		public Vector3[]	runningPath	;	// 走行経路	（配列で指定、floorに相対）（null可能）
		public Vector3		jumpPoint	;	// ジャンプ地点（相対）
		public Vector3		endPoint	;	// 最終出口地点		（相対）
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoint );
	}

	public override bool IsBusy()
	{
		return busy;
	}
	
	public override bool IsAllBusy()
	{
		return IsBusy();
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}
	
	public void Finish()
	{
		busy = false;
	}


	// 使用可能か調べ、可能の場合使用開始する
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if(chara.LastUseDecoparts == this && GameController.GetDiffTime(chara.LastUseDecopartsTime) < 10)
		{
			return null;
		}
		
		if ( busy )
		{
			// 一つだけ
			return null;
		}

		// The character's offset is turned here, so the raw entryPoint values are compared against
		// it directly.
		Vector3 currentPoint = RevisionTurn( chara.transform.localPosition - transform.localPosition );

		for ( int i = 0; i < entryPoint.Length; i++ )
		{
			Vector3 currentEntryPoint = entryPoint[i];
			if ( (currentEntryPoint - currentPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				// 遠すぎる
				continue;
			}
			
			RoutineParam ap			= new RoutineParam();
			ap.entryPoint			= TransformPoint( currentEntryPoint );
			// Traced pairing: i=0 ends at entryPoint[1], i=1 at entryPoint[0], i=2 at
			// entryPoint[3], and i=3 at entryPoint[2], with the running path reversed so it is
			// walked from the other end.
			if(i < 2)
			{
				ap.runningPath		= null;
				ap.jumpPoint		= TransformPoint( jumpPoint );
				ap.endPoint			= TransformPoint( entryPoint[1-i] );
			}
			else
			{
				ap.runningPath		= TransformPoint( runningPoint );
				if(i == 3)
				{
					Array.Reverse(ap.runningPath);
				}
				ap.endPoint			= TransformPoint( entryPoint[5-i] );
			}
			
			busy = true;
			return CreateParam( CharacterState.Decoparts_Tire, ap );
		}
		
		return null;
	}

}
