/*
 * Gate decopart that one character at a time passes through via an entry, a wait point and a
 * matching exit. IsUsable takes the first entry within reach, sets the used flag, and returns the
 * three RevisionTurn-adjusted points for the Decoparts_TileGate state; Finish clears the flag. The
 * door is an Animation whose clip name is built from the GameObject's name. The open coroutine
 * waits until that clip ends, while the close coroutine only starts it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 門
/// </summary>
public class TileGate : DecopartsManager
{

	// 出入り口
	/// <summary>
	/// エントリー地点
	/// </summary>
	[SerializeField]
	private Vector3[] m_EntryPoints;
	
	/// <summary>
	/// ドアの初期位置
	/// </summary>
	[SerializeField]
	private Vector3 m_DoorDefaultPosition = new Vector3( 0.5f, 1.25f, 0.0f );


	/// <summary>
	/// 通過待機地点
	/// </summary>
	[SerializeField]
	private Vector3[] m_WaitPoint;

	/// <summary>
	/// 出口
	/// </summary>
	[SerializeField]
	private Vector3[] m_ExitPoints;

	/// <summary>
	/// 門オブジェクト（回転移動用）
	/// </summary>
	[SerializeField]
	private GameObject m_DoorObject = null;

	/// <summary>
	/// 門の動作クリップ名
	/// </summary>
	private readonly string DOOR_ANIME_NAME = "_Door";
	
	/// <summary>
	/// 開けるアニメーションの詳細（階層回転用）
	/// </summary>
	private readonly string DOOR_OPEN = "_Open";

	/// <summary>
	/// 閉めるアニメーションの詳細（階層回転用）
	/// </summary>
	private readonly string DOOR_CLOSE = "_Close";
	
	/// <summary>
	/// 階層回転用の詳細
	/// </summary>
	private readonly string DOOR_TURN = "___turn";
	
	/// <summary>
	/// 門のオブジェクトアニメーション
	/// </summary>
	[SerializeField]
	private Animation m_DoorAnimation = null;
	
	/// <summary>
	/// Single occupancy flag, true from a successful IsUsable until Finish.
	/// </summary>
	private bool used;
	

	/// <summary>
	/// 入口取得
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );
	}

	public override bool IsBusy()
	{
		return used;
	}

	/// <summary>
	/// 出入口が全てビジー状態か
	/// </summary>
	public override bool IsAllBusy()
	{
		return used;
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		// Reports the door animation, not the occupancy flag.
		return m_DoorAnimation.isPlaying;
	}

	public void Finish()
	{
		used = false;
	}
	
	
	protected override void Awake()
	{
		base.Awake();
		
		used = false;
	}



	// 使用可能か調べ、可能の場合使用開始する
	/// <summary>
	/// 条件チェック
	/// </summary>
	/// <param name="chara">条件をチェックするキャラクター</param>
	/// <returns>Nullの場合使えない</returns>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if ( IsAllBusy() )
		{
			return null;
		}
		
		// Character position relative to the gate, compared against each turned entry point.
		Vector3 entryOffset = chara.transform.localPosition - transform.localPosition;
		// m_WaitPoint and m_ExitPoints are read with the same index i, so each needs at least as
		// many elements as m_EntryPoints.
		for ( int i = 0; i < m_EntryPoints.Length; i++ )
		{
			if ( IsBusyByEntryPoint( i ) )
			{
				continue;
			}
			
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[i] );
			if ( ( entryPoint - entryOffset ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				// 遠すぎる
				continue;
			}
			used = true;
			
			RoutineParam ap = new RoutineParam();
			ap.entryPoint	= entryPoint;
			ap.waitPoint	= RevisionTurn( m_WaitPoint[i] );
			ap.exitPoint	= RevisionTurn( m_ExitPoints[i] );
			
			return CreateParam( CharacterState.Decoparts_TileGate, ap );
		}
		
		return null;
	}

	/// <summary>
	/// 入り口・通過待機・出口の位置データ
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint			;	// エントリー地点
		public Vector3 waitPoint			;	// 通過待機地点
		public Vector3 exitPoint			;	// 出口
	}
	
	/// <summary>
	/// ドアのポジションをリセット
	/// </summary>
	public void ResetDoor()
	{
		// 再生を止める
		m_DoorAnimation.Stop();
		// 移動させる
		m_DoorAnimation.transform.localPosition = RevisionTurn( m_DoorDefaultPosition );
	}
	
	/// <summary>
	/// 扉を開けて、アニメーションが終わるまで待つ処理
	/// </summary>
	/// <returns>コルーチン用インターフェースの戻り値</returns>
	public IEnumerator PlayOpenDoorAnimation()
	{
		// 扉を開く
		string doorAnimationName = base.transform.name + DOOR_ANIME_NAME + DOOR_OPEN;
		// Example: a gate object named Gate gives Gate_Door_Open, or Gate_Door_Open___turn when
		// the object manager's TurnFlag is set.
		if (objManager.TurnFlag)
		{
			doorAnimationName += DOOR_TURN;
		}
		// If any door clip is already playing, no new clip is started, and the loop below only
		// waits while the named clip is playing.
		if( !m_DoorAnimation.isPlaying )
		{
			m_DoorAnimation.Play( doorAnimationName );
			yield return null;
		}
		
		// 開門アニメーション終了まで待機
		while(m_DoorAnimation.IsPlaying( doorAnimationName ) )
		{
			yield return null;
		}
		
		// 開いた瞬間に閉じるアニメーションをしない
		yield return null;
	}

	/// <summary>
	/// 扉を閉めるアニメーションを再生する処理
	/// </summary>
	/// <returns>コルーチン用インターフェースの戻り値</returns>
	public IEnumerator PlayCloseDoorAnimation()
	{
		// Named like the open clip. This coroutine returns after at most two frames and does not
		// wait for the clip to finish.
		string doorAnimationName = base.transform.name + DOOR_ANIME_NAME + DOOR_CLOSE;
		if( objManager.TurnFlag == true )
		{
			doorAnimationName += DOOR_TURN;
		}
		
		if( !m_DoorAnimation.isPlaying )
		{
			m_DoorAnimation.Play( doorAnimationName );
			yield return null;
		}
		
		yield return null;
	}
}
