/*
 * Runs a visitor at an EatBesideTable. The routine caches positions and the food from the param,
 * runs _MainAction, then walks back to the entry point. _MainAction either eats at once when
 * isEatMode is set, or waits at the stay point until the meat slot named by nextIndex is no longer
 * eaten. It then switches the shared param into eat mode, moves its mask to nextUseMask and loops
 * into the eating branch; with isAngryMode the visitor leaves angry instead. Every food clip has a
 * "___turn" variant chosen by TurnFlag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// ベンチ横の食事台で食事ステートクラス
/// </summary>
public class CharacterState_Decoparts_EatBesideTable : CharacterState_DecopartsBase
{
	//------------------------------------------------------------------------
	//	メンバ変数
	//------------------------------------------------------------------------
	/// <summary>
	/// 装飾物
	/// </summary>
	EatBesideTable		m_Deco;
	/// <summary>
	/// _MainAction changes this param object (isEatMode, useMask), so Finish later receives the
	/// updated mask.
	/// </summary>
	EatBesideTable.RoutineParam	m_Param;			// パラメータ

	Vector3		m_BasePos;			// 装飾物基準座標
	Vector3		m_EntryPos;			// 入場座標
	Vector3		m_EatPos;
	Vector3		m_StayPos;

	int				m_Index;
	EatBesideTable.Food	m_Food;
	/// <summary>
	/// Taken from the param; its TurnFlag selects the mirrored "___turn" food clips.
	/// </summary>
	ObjectManager	m_ObjManager;

	//------------------------------------------------------------------------
	// コンストラクタ
	//------------------------------------------------------------------------
	public CharacterState_Decoparts_EatBesideTable( Character chara, CharacterAnimeManager anime )
		:base( chara, anime, CharacterState.Decoparts_EatBesideTable )
	{
	}

	//-------------------------------------------------------------------------
	//	移動開始前ルーチン
	//-------------------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );

		playing = false;
		animeManager.SetActiveShadow( true );

		if( m_Deco != null ) {
			m_Deco.Finish( m_Param.useMask );
		}
		if( m_Food != null ) {
			// Replays the food's appear clip and shows its shadow, so the food is displayed whole
			// again; OnFinished does the same.
			m_Food.animation.Play( ( m_ObjManager.TurnFlag ? ( m_Food.AppearAnimName + "___turn" ) : m_Food.AppearAnimName ) );
			m_Food.shadow.SetActive( true );
		}

		yield return null;
	}

	//------------------------------------------------------------------------
	//	終了時の後処理
	//------------------------------------------------------------------------
	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow( true );
		if( m_Deco != null ) {
			m_Deco.Finish( m_Param.useMask );
		}
		if( m_Food != null ) {
			m_Food.animation.Play( ( m_ObjManager.TurnFlag ? ( m_Food.AppearAnimName + "___turn" ) : m_Food.AppearAnimName ) );
			m_Food.shadow.SetActive( true );
		}
	}

	//-------------------------------------------------------------------------
	//	任意装飾物ステートルーチン
	//-------------------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// パラメータキャスト
		m_Deco			= (EatBesideTable)decoparts;
		m_Param			= (EatBesideTable.RoutineParam)param_;
		m_BasePos		= decoparts.transform.localPosition;
		m_EntryPos		= m_BasePos + m_Param.entryPoint;
		m_EatPos		= m_BasePos + m_Param.eatPoint;
		m_StayPos		= m_BasePos + m_Param.stayPoint;
		m_Index			= m_Param.index;
		m_Food			= ( m_Param.food );
		m_ObjManager	= m_Param.objManager;


		//	--------移動
		playing = true;
		// playing is true only while _MainAction runs, and the walk back to the entry point
		// follows it.
		RunAsyncAndBlockedResume( _MainAction() );
		yield return null;
		playing = false;
		// 連鎖的に退場開始
		GotoWalkLinerNoNormalize( m_EntryPos );
		yield return null;
	}

	IEnumerator _MainAction() {
		// メインループ
		while( !RequestingAbort() )
		{
			// The eat branch and the angry case end the loop with break. Otherwise the branch
			// falls through to the next pass, which takes the eat branch because isEatMode has
			// just been set.
			if( m_Param.isEatMode ) {
				//「普通」だった場合で「食事ありモード+１つ目のスプライトの場合」か「食事モード＋普通の抜け穴」のときに実行される
				GotoRunningLinerNoNormalize( m_EatPos );
				yield return null;
				//食べる
				SetDirection( false );
				// エサ無くなりそう訪問者「2秒待つ」
				PlayAnimeAsync( CharaAnime.Wait );
				yield return null;
				// 食べているフレームが0からだったり、止まっているフレームから再生されたりしないように対処
				m_Food.animation.Stop();

				// Holds the wait for 2 seconds before the food's first eat clip starts.
				WaitForSecond( 2f );
				yield return null;

				// 食べているスプライトを再生(影は隠す)
				m_Food.shadow.SetActive( false );
				// 食べる
				m_Food.animation.Play( ( m_ObjManager.TurnFlag ? ( m_Food.EatAnimNames[ 0 ] + "___turn" ) : m_Food.EatAnimNames[ 0 ] ) );
				// EatAnimNames must have at least four entries. Stages 0 to 3 each pair a food
				// clip with the EatFood animation, followed by a pause of minEatInterval to
				// maxEatInterval seconds that an abort can cut short.
				PlayAnimeAsync( CharaAnime.EatFood );
				yield return null;
				PlayLoop( CharaAnime.EatFoodWait );
				WaitForSecondWithRequestingAbort( Random.Range( m_Param.minEatInterval, m_Param.maxEatInterval ) );
				yield return null;

				// 食べているスプライトを再生
				m_Food.animation.Play( ( m_ObjManager.TurnFlag ? ( m_Food.EatAnimNames[ 1 ] + "___turn" ) : m_Food.EatAnimNames[ 1 ] ) );
				PlayAnimeAsync( CharaAnime.EatFood );
				yield return null;
				PlayLoop( CharaAnime.EatFoodWait );
				WaitForSecondWithRequestingAbort( Random.Range( m_Param.minEatInterval, m_Param.maxEatInterval ) );
				yield return null;

				// 食べているスプライトを再生
				m_Food.animation.Play( ( m_ObjManager.TurnFlag ? ( m_Food.EatAnimNames[ 2 ] + "___turn" ) : m_Food.EatAnimNames[ 2 ] ) );
				PlayAnimeAsync( CharaAnime.EatFood );
				yield return null;
				PlayLoop( CharaAnime.EatFoodWait );
				WaitForSecondWithRequestingAbort( Random.Range( m_Param.minEatInterval, m_Param.maxEatInterval ) );
				yield return null;

				// 食べているスプライトを再生
				m_Food.animation.Play( ( m_ObjManager.TurnFlag ? ( m_Food.EatAnimNames[ 3 ] + "___turn" ) : m_Food.EatAnimNames[ 3 ] ) );
				PlayAnimeAsync( CharaAnime.EatFood );
				yield return null;
				PlayLoop( CharaAnime.EatFoodWait );
				WaitForSecondWithRequestingAbort( Random.Range( m_Param.minEatInterval, m_Param.maxEatInterval ) );
				yield return null;

				// 食べ終わったスプライトを再生(影を表示する)
				m_Food.animation.Play( ( m_ObjManager.TurnFlag ? ( m_Food.VanishAnimName + "___turn" ) : m_Food.VanishAnimName ) );
				// The vanish clip leaves the food eaten; the visitor waits one more random
				// interval, then plays FarmCare and leaves the loop.
				PlayLoop( CharaAnime.Wait );
				WaitForSecondWithRequestingAbort( Random.Range( m_Param.minEatInterval, m_Param.maxEatInterval ) );
				yield return null;
				PlayAnimeAsync( CharaAnime.FarmCare );
				yield return null;
				break;
			}
			else {
				//---------待ち座標まで向かうモーション
				KeepGotoNoNormalize( m_StayPos );
				yield return null;

				//----------待機モーション
				SetDirection( false );
				character.SetFront();
				PlayAnimeAsync( CharaAnime.Wait );
				yield return null;

				//-----「食事ありモード」じゃなく「食事台の前に待機中」もしくは「普通に次へ進めるフラグ」が立ってないうちは待機する
				//「次へ進む」無しのときにリストの越える方向のインデックスのバニーがある場合は待たされる
				if( m_Param.nextIndex == 0 ) {
					// Keeps playing Wait while the slot at nextIndex reports eaten; a nextIndex
					// other than 0 or 1 skips this wait.
					while( m_Deco.IsMeat0Eaten() ) {
						PlayAnimeAsync( CharaAnime.Wait );
						yield return null;
					}
				}
				else if( m_Param.nextIndex == 1 ) {
					while( m_Deco.IsMeat1Eaten() ) {
						PlayAnimeAsync( CharaAnime.Wait );
						yield return null;
					}
				}

				//訪問者「怒る」（食事のたり無さ)
				if( m_Param.isAngryMode ) {
					yield return null;
					// In angry mode the visitor plays Glad and then Angry, and leaves without
					// eating.
					PlayAnimeAsync( CharaAnime.Glad, 2 );
					yield return null;
					PlayAnimeAsync( CharaAnime.Angry );
					yield return null;
					break;
				}

				yield return null;

				// 食べながら移動できるように切り替える前に 0.5秒 待つ
				yield return new WaitForSeconds( 0.5f );

				//食事モードに遷移する
				m_Param.isEatMode = true;
				//次へ進むか？のフラグを立てる
				m_Deco.ChangeUseMask( m_Param.useMask, m_Param.nextUseMask );
				// Keeps the param's useMask in step with the mask just handed to ChangeUseMask, so
				// Finish releases the new one.
				m_Param.useMask = m_Param.nextUseMask;
			}
		}
		yield return null;
	}

}//class CharacterState_Decoparts_EatBesideTable
