/*
 * Runs the animal-care work state as an endless coroutine. It builds an arc of offsets around the
 * object, sized by its edge length, and runs to one end of the arc. It then walks the arc
 * repeatedly, feeding and wiping at random stops, and rebuilds the path whenever the object
 * reports it has moved. The state ends only through the constructor's interrupt, which plays the
 * glad routine once AllAnimalStateChack returns true.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 作業猫状態：飼育
/// </summary>
public class CharacterState_CareAnimal : CharacterStateBase
{
	DomesticAnimalManager	domestic				= null;
	ObjectManager			objManager				= null;

	/// <summary>
	/// 状態の初期化
	/// </summary>
	public CharacterState_CareAnimal( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.CareAnimal, CharacterStateType.Work )
	{
		RegisterInterrupt( _IsCompleted, GladAndQuitRoutine );
	}
	
	/// <summary>
	/// コルーチン
	/// </summary>
	public override IEnumerator Routine( object param, bool resumed )
	{
		GameObject obj = param as GameObject;
		
		domestic		= obj.GetComponent<DomesticAnimalManager>();
		objManager		= obj.GetComponent<ObjectManager>();

		RegisterMoveTarget( objManager );

		int size = objManager.EdgeLength();
		while( true )
		{
			ResetObjectMoved();
			// Point count is four times the edge length plus 1 for honey, otherwise plus 5; size 2
			// gives 9 or 13 points.
			Vector3[] movePositions = new Vector3[size + size + size + size + ( ( domestic.m_GrowItem == ItemList.HONEY ) ? 1 : 5) ];
			{
				float bx = (float)-size -size +2;
				float ex = -bx;
				float ty = (float)size +size;
				// x runs evenly from bx to -bx, and y rises to ty at the middle and falls back,
				// forming a roof shape. For size 2, bx=-2 and ty=4, so the ends sit at (±2,3) and
				// the middle near (0,4).
				for( int i=0; i<movePositions.Length; ++i )
				{
					float t = (float)i / (float)(movePositions.Length -1);
					float x = Mathf.Lerp( bx, ex, t );
					float y = ty + (( t < 0.5f ) ? x * 0.5f : x * -0.5f );
					movePositions[i] = NormalizePosition( x, y );
				}
			}
			
			if( !resumed )
			{
				Vector3 p = movePositions[movePositions.Length -1];
				GotoRunning( objManager, new Vector3[]{ p, Vector3.Scale( new Vector3(-1,1,1), p ) }, false );
				yield return null;
			}

			Vector3 basePosition = NormalizePosition( objManager.transform.localPosition );
			while( !IsObjectMoved() )
			{
				if( !resumed )
				{
					// 最初餌をあげる
					Feed();
					yield return null;
				}

				// The arc is mirrored in x so the walk starts on the side the cat is already on.
				Vector3 moveScale = (GetPosition().x < objManager.transform.localPosition.x ) ? new Vector3(1,1,1) : new Vector3(-1,1,1);

				// 周回移動開始
				int moveOffsetIndex = 1;
				if( resumed )
				{
					// 復帰時はランダム開始
					moveOffsetIndex = UnityEngine.Random.Range( 1, movePositions.Length );
				}
				for( ; moveOffsetIndex < movePositions.Length; ++moveOffsetIndex )
				{
					// 周回位置取得
					Vector3 offset = Vector3.Scale( movePositions[moveOffsetIndex], moveScale );
					if( !resumed )
					{
						GotoWalkLiner( basePosition + offset );
						yield return null;
					}
					else
					{
						SetPosition( basePosition + offset );
						resumed = false;
					}

					if( IsObjectMoved() )
					{
						break;
					}

					// 中継地点じゃない
					if( Mathf.Abs( moveOffsetIndex - movePositions.Length/2 ) <= 1 )
					{
						// Points within one index of the middle are only walked through; with 13
						// points the middle is 6, so indices 5 to 7 are skipped.
						continue;
					}

					// 中心点から一定距離以上じゃないと飼育しない
					float d = (float)(size +size) / (float)(size -1);
					float r = 0.5f;
					// Non-honey stops near multiples of d are skipped. For size 3, d=3, so |x|
					// values within 0.5 of 0, 3, 6 are passed by.
					if( ( domestic.m_GrowItem != ItemList.HONEY ) && ( Mathf.Abs( offset.x ) + r ) % d < ( r + r ) )
					{
						continue;
					}
					
					//餌やり確率決定
					int per = UnityEngine.Random.Range( 0, 100 );
					int count;
					// per is 0 to 99; if Feed1 were 30 and Feed2 20, values 0 to 29 feed once, 30
					// to 49 feed twice, and the rest not at all.
					if( per < Param.Feed1 )
					{
						count = 1;
					}
					else if( per < Param.Feed1 + Param.Feed2 )
					{
						count = 2;
					}
					else
					{
						count = 0;
					}
					
					for( int c=0; c<count; c++ )
					{
						Feed();
						yield return null;
					}

					// 掃除
					if( UnityEngine.Random.Range( 0, 100 ) < Param.WipeAfterFeed )
					{
						PlayAnimeAsync( CharaAnime.FarmCare );
						yield return null;
					}
				}
			}
		}
	}

	void Feed()
	{
		SetLookDirectionLR( objManager, false );
		if( domestic.m_GrowItem == ItemList.HONEY )
		{
			PlayAnimeAsync( CharaAnime.Watering );
		}
		else
		{
			PlayAnimeAsync( CharaAnime.Food );
		}
	}

	/// <summary>
	/// 完了チェック
	/// </summary>
	bool _IsCompleted()
	{
		return domestic != null ? domestic.AllAnimalStateChack() : false;
	}
}
