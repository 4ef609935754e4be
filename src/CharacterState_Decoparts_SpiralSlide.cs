/*
 * Moves a character up and down a spiral slide as a step machine held in m_NowState.
 * DecopartsRoutine loops, running the step coroutine for the current state each pass, and each
 * step writes the state that follows. From the starting state the path runs landing points, top 3,
 * top 2 and top 1, a short wait, the slide down, a random celebration, and then ABORT, which ends
 * the loop and sends the character running to exitPoint. OnFinished and OnDecopartsMoving put back
 * the shadow and rotation.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SpiralSlide : CharacterState_DecopartsBase
{
	SpiralSlide.RoutineParam	m_RoutineParam;
	SpiralSlide					m_Decoparts;
	/// <summary>
	/// Written only by the step coroutines and read by DecopartsRoutine after each step.
	/// </summary>
	SpiralSlide.MoveState		m_NowState;
	
	public bool					m_Exit;
	public bool					m_GoReversePath;
	public bool					m_ReverseSuccess;
	
	public CharacterState_Decoparts_SpiralSlide( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_SpiralSlide )
	{
	}
    
	/// <summary>
	/// m_Decoparts is set only when the routine starts, so the slide's Finish is called only after
	/// that.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		SetRotate( 0 );
		if( m_Decoparts != null ) {
			m_Decoparts.Finish();
		}
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate( 0 );
		animeManager.SetActiveShadow( true );
		return base.OnDecopartsMoving();
	}
	
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		m_Decoparts      = (SpiralSlide)decoparts;
		m_RoutineParam   = (SpiralSlide.RoutineParam)param_;
		// Every run starts at the landing points, whatever the value of resumed.
		m_NowState       = SpiralSlide.MoveState.GO_LANDING_POINT;
		
		while(true)
		{
			switch(m_NowState)
			{
				case (SpiralSlide.MoveState.GO_LANDING_POINT):
					RunAsyncAndBlockedResume( _GoLandingPoint() );
					yield return null;
					break;
				case (SpiralSlide.MoveState.WAIT_LANDING_POINT):
					RunAsyncAndBlockedResume( _WaitLandingPoint() );
					yield return null;
					break;
				case (SpiralSlide.MoveState.GO_TOP_POINT_3):
					RunAsyncAndBlockedResume( _GoTopPoint3() );
					yield return null;
					break;
				case (SpiralSlide.MoveState.WAIT_TOP_POINT_3):
					RunAsyncAndBlockedResume( _WaitTopPoint3() );
					yield return null;
					break;
				case (SpiralSlide.MoveState.GO_TOP_POINT_2):
					RunAsyncAndBlockedResume( _GoTopPoint2() );
					yield return null;
					break;
				case (SpiralSlide.MoveState.WAIT_TOP_POINT_2):
					RunAsyncAndBlockedResume( _WaitTopPoint2() );
					yield return null;
					break;
				case (SpiralSlide.MoveState.GO_TOP_POINT_1):
					RunAsyncAndBlockedResume( _GoTopPoint1() );
					yield return null;
					break;
				case (SpiralSlide.MoveState.WAIT_TOP_POINT_1):
					RunAsyncAndBlockedResume( _WaitTopPoint1() );
					yield return null;
					break;
				case (SpiralSlide.MoveState.FINISH):
					RunAsyncAndBlockedResume( _Finish() );
					yield return null;
					break;
				case (SpiralSlide.MoveState.SLIDING):
					RunAsyncAndBlockedResume( _Sliding() );
					yield return null;
					break;
				default:
					UnityEngine.Debug.Log("@@@ In default.");
					yield return null;
					break;
			}
			// Checked after each step, because ABORT has no case of its own. _Finish sets it to
			// end the loop.
			if( m_NowState == SpiralSlide.MoveState.ABORT ) 
			{
				break;
			}
		}
	
		GotoRunningLinerNoNormalize( m_RoutineParam.exitPoint, false );
		yield return null;
	}
	
	IEnumerator _GoLandingPoint()
	{
		// The point list is copied to an array and run through in order.
		GotoRunningLinerNoNormalize( m_RoutineParam.goLandingPoints.ToArray(), false );
		yield return null;
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_3;
		yield return null;
	}
	
	IEnumerator _WaitLandingPoint()
	{
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_3;
		yield return null;
	}
	
	IEnumerator _GoTopPoint3()
	{
		GotoRunningLinerNoNormalize( m_RoutineParam.goTop3Points.ToArray(), false );
		yield return null;
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
	}
	
	IEnumerator _WaitTopPoint3()
	{
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_2;
		yield return null;
	}
	
	IEnumerator _GoTopPoint2()
	{
		GotoRunningLinerNoNormalize( m_RoutineParam.goTop2Points.ToArray(), false );
		yield return null;
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
	}
	
	IEnumerator _WaitTopPoint2()
	{
		m_NowState = SpiralSlide.MoveState.GO_TOP_POINT_1;
		yield return null;
	}
	
	IEnumerator _GoTopPoint1()
	{
		GotoRunningLinerNoNormalize( m_RoutineParam.goTop1Points.ToArray(), false );
		yield return null;
		m_NowState = SpiralSlide.MoveState.WAIT_TOP_POINT_1;
		yield return null;
	}
	
	/// <summary>
	/// Loops the Wait animation for 0.1 s of summed frame time, then moves on to sliding.
	/// </summary>
	IEnumerator _WaitTopPoint1()
	{
		animeManager.PlayLoop( CharaAnime.Wait );
		float waitTime  = 0f;
		float direction = 0f;
		while(waitTime < 0.1f){
			
			waitTime  += Time.deltaTime;
			direction += Time.deltaTime;
			if(1f < direction){
				direction = 0f;
				character.SetLeftOrRight (UnityEngine.Random.Range(0,2) == 0);
				character.SetFrontOrBack ((UnityEngine.Random.Range(0,2) == 0));
			}
			yield return null;
		}
		m_NowState = SpiralSlide.MoveState.SLIDING;
		yield return null;
	}
	
	/// <summary>
	/// Hides the shadow and slides through each route point with Sit2, taking distance divided by
	/// slideSpeed. The logged value is distance / (distance / slideSpeed), which equals slideSpeed.
	/// For example, 4 units at speed 2 takes 2 s and logs 2.
	/// </summary>
	IEnumerator _Sliding()
	{
		HideShadow();
		// のんびり滑るよーん♪
		
		int count = 0;
		foreach( SpiralSlide.Route route in m_RoutineParam.slidingPoints)
		{
			Vector3     fromPosition      = GetPosition();
			Vector3     toPosition        = route.p;
			// Rotation is mirrored when the slide is turned. Facing follows the same XOR rule on
			// reverseLR.
			float       charaRotate       = ( m_Decoparts.IsTurned() ) ? -route.charaRotate : route.charaRotate;
			Character.DIRECTION beforeDirection   = character.Direction;
			character.SetLeftOrRight((( fromPosition.x > toPosition.x ) ^ route.reverseLR ) );
			character.SetFrontOrBack( route.isFront );
				Character.DIRECTION currentDirection  = character.Direction;
				UnityEngine.Debug.Log("@@@ " + count + " " + (((Vector2)(toPosition - fromPosition)).magnitude / (((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed)));
				count++;

				PlayAnimeAndTransformAsync( CharaAnime.Sit2,  toPosition + m_Decoparts.RevisionTurn( m_Decoparts.sitdownOffset ), charaRotate, ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed);
				yield return null;
		}
		m_NowState = SpiralSlide.MoveState.FINISH;
		yield return null;
	}
	
	IEnumerator _Finish()
	{
		// Glad or FarmCare with equal chance, then ABORT.
		switch( Random.Range( 0, 2 ) ) {
		case 0:
			PlayAnimeAsync( CharaAnime.Glad, 3 );
			yield return null;
			break;
		case 1:
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
			break;
		}
		m_NowState = SpiralSlide.MoveState.ABORT;
		yield return null;
	}
}
