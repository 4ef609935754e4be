/*
 * Runs a character's visit to a FrenchShop decoration as a coroutine state. DecopartsRoutine
 * stores the decoration, its RoutineParam and the entry point, then picks one of three scripted
 * routines by action type: walking in through the right entrance, walking in through the left
 * entrance, or riding, where the character hops between landing points. The two entering routines
 * hold the decoration's animation lock while the door moves. They keep the shop's light and smog
 * on while the character stays inside, then walk the same door paths back out in reverse.
 * OnDecopartsMoving and OnFinished restore the shadow and reset or finish the decoration through
 * the stored fields.
 */
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_FrenchShop : CharacterState_DecopartsBase {

	/// <summary>
	/// Copied from the param in DecopartsRoutine. OnDecopartsMoving snaps the character back here,
	/// and both entering routines walk back here at the end.
	/// </summary>
	private UnityEngine.Vector3 m_EntryPos = UnityEngine.Vector3.zero;	// 入場位置.
	/// <summary>
	/// Stays null until DecopartsRoutine runs, which is why OnFinished and OnDecopartsMoving check
	/// it before touching the decoration.
	/// </summary>
	private FrenchShop m_Decoparts = null;
	/// <summary>
	/// Assigned in the same step as m_Decoparts, so whenever m_Decoparts is non-null this param is
	/// set too.
	/// </summary>
	private FrenchShop.RoutineParam m_Param = null;

	public CharacterState_Decoparts_FrenchShop( Character chara, CharacterAnimeManager anime ) : base( chara, anime, CharacterState.Decoparts_FrenchShop )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// The riding routine hides the shadow, so it is restored here however the routine ended.
		RestoreShadow();
		if( m_Decoparts != null){
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	/** デコパーツ移動中 */
	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		// When the decoration is moved, the character is put back on its shadow and on the entry
		// point before the base moving routine runs.
		RestoreShadow();
		SetPosition(m_EntryPos);
		if( m_Decoparts != null ){
			// Scale, rotation, door and window are reset so the decoration is not left partway
			// through one of its animations.
			m_Decoparts.transform.localScale = UnityEngine.Vector3.one;
			m_Decoparts.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
			m_Decoparts.ResetDoor();
			m_Decoparts.CloseWindow();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/** デコパーツ演出 */
	protected override System.Collections.IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// The decoration must be a FrenchShop; any other component type makes this cast throw
		// InvalidCastException.
		m_Decoparts = (FrenchShop)decoparts;
		m_Param = (FrenchShop.RoutineParam)param_;
		m_EntryPos = m_Param.entryPoint;
		switch(m_Param.actionType){
			// 侵入！右エントリーからの店舗移動
			case FrenchShop.ActionType.ENTERING_RIGHT:{
				RunAsyncAndBlockedResume(_EnteringRightMode( ));
				yield return null;
			}break;
				
			// 侵入！左エントリーからの店舗移動
			case FrenchShop.ActionType.ENTERING_LEFT:{
				RunAsyncAndBlockedResume(_EnteringLeftMode( ));
				yield return null;
			}break;

			// 騎乗！右='<' 左='>'
			case FrenchShop.ActionType.RIDE_RIGHT:
			// Both riding directions use one routine, because the facing comes from comparing the
			// landing points with the current position.
			case FrenchShop.ActionType.RIDE_LEFT:
			{
				RunAsyncAndBlockedResume(_RigingMode( ));
				yield return null;
			}break;
		}
	}

	/** キャラ運動開始時の分岐方向(左右)の一括変更 */
	private void UpdateCharacterDivision( bool IsEnteringRoom )
	{
		// Entering faces the character away from the camera, turned left when TurnFlag is set and
		// right otherwise; leaving faces it forward with the opposite side. In this file it is
		// only called with true.
		if(IsEnteringRoom == true) {
			character.SetBack();
			if(objManager.TurnFlag == true){
				character.SetLeft();
			}else {
				character.SetRight();
			}
		}else {
			character.SetFront();
			if(objManager.TurnFlag == true){
				character.SetRight();
			}else {
				character.SetLeft();
			}
		}
	}

	/** 侵入！右入口から入ってくる */
	IEnumerator _EnteringRightMode( )
	{
		// The three lists describe the path: outside up to the door, through the doorway, and
		// inside to the standing spot. The doorway and approach lists are walked again in reverse
		// order to leave.
		FrenchShop.EnteringAndToRight param = m_Param.enteringRightParams;
		List<UnityEngine.Vector3> toDoorPositions = param.toDoorPoints;
		List<UnityEngine.Vector3> thresholdPositions = param.thresholdPoints;
		List<UnityEngine.Vector3> toStayPositions = param.toStayPoints;

		// 入り口にまで歩いていく.
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
		yield return null;
		UpdateCharacterDivision(true);	// 方向を変更する
		animeManager.Play(CharaAnime.Wait);
		// A short pause facing the door before the door logic starts.
		yield return new UnityEngine.WaitForSeconds(0.5f);

		// ドアが開いたら入店開始する.
		m_Decoparts.RequestLockAnimation(true);
		// With the lock requested, the door is opened only after any door animation already
		// running has stopped.
		while(m_Decoparts.IsAnimating() == true){	// ドアが動いてる間は待つ
			yield return null;
		}
		m_Decoparts.OpenDoor();
		
		// 入口の開いた部分を通って動く
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray());
		yield return null;

		// 店の中にまで歩いていく
		GotoRunningLinerNoNormalize(toStayPositions.ToArray());
		yield return null;
		// The door closes once the character reaches its spot inside, and only then is the
		// animation lock released.
		m_Decoparts.CloseDoor();

		// ここまで来たら排他区間としてマット魔法を見れない様にしておく.
		m_Decoparts.RequestLockAnimation(false);

		// playing stays true only while the character is inside with the light and smog on; it is
		// cleared again before the way out.
		playing = true;

		// スモックと照明を付ける
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);
		
		float nowTime = 0.0f;
		// The stay length in seconds is ten times a value drawn between the param's counts. For
		// example, min 1 and max 3 give a stay between 10 and 30 seconds.
		float waitTime = UnityEngine.Random.Range( param.minActionCount*10.0f, param.maxActionCount*10.0f );
		float divisionTime = 0.0f;
		// The facing is re-rolled whenever more than one second has gathered in divisionTime.
		float divisionInterval = 1.0f;
		PlayLoop(CharaAnime.Wait);
		// The stay ends when the drawn time runs out or when an abort is requested, whichever
		// comes first.
		while(nowTime < waitTime && RequestingAbort() == false){
			nowTime += UnityEngine.Time.deltaTime;
			divisionTime += UnityEngine.Time.deltaTime;
			if(divisionInterval < divisionTime){
				divisionTime = 0.0f;
				// Random.Range(0,2) returns 0 or 1, so each re-roll is an even coin toss between
				// left and right.
				character.SetLeftOrRight(UnityEngine.Random.Range(0,2) % 2 == 0 );
			}
			yield return null;
		}
		m_Decoparts.RequestLockAnimation(true);
		// Leaving needs both the door animation to have stopped and CanExitRoom to return true.
		while(m_Decoparts.IsAnimating() == true || m_Decoparts.CanExitRoom() == false){	// ドアが動いてる間は待つ
			yield return null;
		}
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		// 入口の開いた部分を通って動く
		m_Decoparts.OpenDoor();
		// The list is reversed so the doorway path is walked from inside to outside.
		thresholdPositions.Reverse();
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray());
		yield return null;

		// 入り口から出たところまで歩いていく.
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
		yield return null;

		// 目的地にまで歩いていく.
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1.0f);
		yield return null;
		// After the free walk back to the entry point, the position is normalized again before the
		// door closes and the lock is released.
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);
		// Random.Range(0,4) returns 0 to 3, and 3 matches no case, so one time in four no closing
		// animation plays.
		switch(UnityEngine.Random.Range(0, 4)){
			// A：アンデッド振り返りモーション
			case 0:{
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
			} break;
				
			// B：農作業モーション
			case 1:{
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			} break;
				
			// C：リボー振り返り
			case 2:{
				// This case plays two animations one after the other.
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
			} break;

		}
	}

	/** 侵入！左入口から入ってくる */
	IEnumerator _EnteringLeftMode( )
	{
		// Same path structure as the right entrance; only the way the character acts while inside
		// differs.
		FrenchShop.EnteringAndToLeft param = m_Param.enteringLeftParams;
		List<UnityEngine.Vector3> toDoorPositions = param.toDoorPoints;
		List<UnityEngine.Vector3> thresholdPositions = param.thresholdPoints;
		List<UnityEngine.Vector3> toStayPositions = param.toStayPoints;
		
		// 入り口にまで歩いていく.
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
		yield return null;
		UpdateCharacterDivision(true);	// 方向を変更する
		animeManager.Play(CharaAnime.Wait);
		yield return new UnityEngine.WaitForSeconds(0.5f);
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() == true){	// ドアが動いてる間は待つ
			yield return null;
		}
		// ドアが開いたら入店開始する.
		m_Decoparts.OpenDoor();

		// 入口の開いた部分を通って動く
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray());
		yield return null;

		// 店の中にまで歩いていく
		GotoRunningLinerNoNormalize(toStayPositions.ToArray());
		yield return null;
		m_Decoparts.CloseDoor();

		// ここまで来たら排他区間としてマット魔法を見れない様にしておく.
		m_Decoparts.RequestLockAnimation(false);

		playing = true;

		// スモックと照明を付ける
		m_Decoparts.SetLight(true);
		m_Decoparts.SetSmog(true);

		float nowTime = 0.0f;
		// Same stay-length rule as the right entrance: ten times a value drawn between the min and
		// max counts, in seconds.
		float waitTime = UnityEngine.Random.Range( param.minActionCount*10.0f, param.maxActionCount*10.0f );
		float actionTime = 0.0f;
		float actionInterval = 0.0f;
		PlayLoop(CharaAnime.Wait);
		while(nowTime < waitTime && RequestingAbort() == false){
			// A new action is drawn only while actionTime is exactly 0: on the first frame and
			// after each reset when the interval has passed.
			if(actionTime == 0.0f){ switch(UnityEngine.Random.Range( 0,3 )){
				// A：回転
				case 0:{
					// The spin loops for six lengths of the FastTurn clip; with a 0.5 s clip that
					// comes to 3 s before a new action is drawn.
					actionInterval = animeManager.GetAnimeLength(CharaAnime.FastTurn) * 6.0f;
					PlayLoop(CharaAnime.FastTurn);
						
				} break;
					
				// B：カーテン捲りモーション
				case 1:{
					actionInterval = animeManager.GetAnimeLength(CharaAnime.GladMute) * 4.0f;
					PlayLoop(CharaAnime.GladMute);
						
				} break;
					
				// C：待機モーション
				case 2:{
					// The idle action has a fixed 2 s interval and does not depend on any clip
					// length.
					actionInterval = 2.0f;
					PlayLoop(CharaAnime.Wait);
						
				} break;
			}}

			nowTime += UnityEngine.Time.deltaTime;
			actionTime += UnityEngine.Time.deltaTime;

			// インターバルが過ぎたら行動可能にしておく
			if(actionInterval < actionTime){
				actionTime = 0.0f;
			}
			yield return null;
		}
		m_Decoparts.RequestLockAnimation(true);
		while(m_Decoparts.IsAnimating() == true || m_Decoparts.CanExitRoom() == false){	// ドアが動いてる間は待つ
			yield return null;
		}
		playing = false;
		m_Decoparts.SetLight(false);
		m_Decoparts.SetSmog(false);

		// 入口の開いた部分を通って動く
		m_Decoparts.OpenDoor();
		thresholdPositions.Reverse();
		GotoRunningLinerNoNormalize(thresholdPositions.ToArray());
		yield return null;

		// 入り口から出たところまで歩いていく.
		toDoorPositions.Reverse();
		GotoRunningLinerNoNormalize(toDoorPositions.ToArray());
		yield return null;

		// 目的地にまで歩いていく.
		GotoRunningLinerNoNormalize(m_EntryPos, false, 1.0f);
		yield return null;
		SetNormalizePosition();
		m_Decoparts.CloseDoor();
		m_Decoparts.RequestLockAnimation(false);

		// As at the right entrance, a roll of 3 plays no closing animation.
		switch(UnityEngine.Random.Range(0, 4)){
			// A：アンデッド振り返りモーション
			case 0:{
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
			} break;
				
			// B：農作業モーション
			case 1:{
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			} break;
				
			// C：リボー振り返り
			case 2:{
				PlayAnimeAsync(CharaAnime.Tumble);
				yield return null;
				PlayAnimeAsync(CharaAnime.Surprise);
				yield return null;
			} break;
		}
	}

	/** 騎乗！地面で立ち止まり作業する */
	IEnumerator _RigingMode( )
	{
		// The jumps end at entryPoint, and the last landing point is used both as the spot to walk
		// back to and as the start of the final jump.
		FrenchShop.Riding param = m_Param.ridingParams;
		UnityEngine.Vector3 entryPosition = m_Param.entryPoint;
		List<UnityEngine.Vector3> landingPositions = param.landingPoints;
		List<UnityEngine.Vector3> runPositions = param.runPoints;

		// Stays hidden for the whole ride; OnFinished or OnDecopartsMoving brings it back.
		HideShadow();

		// 着地点まで「ピョコピョコ」飛ばしてくる
		for(int i = 0; i < landingPositions.Count; ++i){
			UnityEngine.Vector3 landingPosition = landingPositions[i];
			UnityEngine.Vector3 basePosition = GetPosition();
			// A quadratic arc from the current position to the landing point. Its control point is
			// the midpoint raised by twice JumpVector, so hopping from (0,0,0) to (4,0,0) bends
			// around (2,0,0) plus 2×JumpVector.
			Bezier2 bezier = new Bezier2(
				basePosition,
				(basePosition + landingPosition) * 0.5f + Character.JumpVector * 2.0f,
				landingPosition
			);
			// The horizontal part is RIGHT when the target has a larger x, and the vertical part
			// is DOWN when the target has a larger y, so a target up-right in x and larger in y
			// gives RIGHT|DOWN.
			character.Direction = (Character.DIRECTION)( (basePosition.x < landingPosition.x)?Character.DIRECTION.RIGHT:Character.DIRECTION.LEFT) | ((basePosition.y < landingPosition.y)?Character.DIRECTION.DOWN:Character.DIRECTION.UP);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			character.Direction = (Character.DIRECTION)( (basePosition.x < landingPosition.x)?Character.DIRECTION.RIGHT:Character.DIRECTION.LEFT) | ((basePosition.y < landingPosition.y)?Character.DIRECTION.DOWN:Character.DIRECTION.UP);
			animeManager.Play(CharaAnime.Jump2, null);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			// Progress t/limit goes from 0 toward 1 over one length of the Jump2 clip. The loop
			// stops before reaching exactly 1, so the next line places the character on the
			// endpoint.
			for(float t = 0.0f; t < limit; t += UnityEngine.Time.deltaTime){
				SetPosition(bezier.GetPointAtTime(t / limit));
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1.0f));
			PlayAnimeAsync(CharaAnime.HalfSitting);
			yield return null;
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}

		// 左右にちょくちょく歩く
		int count = UnityEngine.Random.Range( param.minActionCount, param.maxActionCount );
		// Integer Random.Range leaves out its maximum: min 2 and max 5 give 2 to 4 passes over
		// runPoints, and equal values give exactly min.
		for(int i = 0; i < count; ++i){
			GotoRunningLinerNoNormalize(runPositions.ToArray());
			yield return null;
		}

		// 一番最後には前を向いて帰転する
		SetLookDirection(landingPositions[landingPositions.Count - 1]);
		GotoWalkLinerNoNormalize(landingPositions[landingPositions.Count - 1]);
		yield return null;

		// 入口にジャンプ移動する
		UnityEngine.Vector3 firstPosition = landingPositions[landingPositions.Count - 1];
		{
			Bezier2 bezier = new Bezier2(
				firstPosition,
				(firstPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f,
				entryPosition
			);
			// The same facing rule as the hops, written with the comparisons the other way round:
			// a smaller entry x gives LEFT and a smaller entry y gives UP.
			character.Direction = (Character.DIRECTION)( (entryPosition.x < firstPosition.x)?Character.DIRECTION.LEFT:Character.DIRECTION.RIGHT) | ((entryPosition.y < firstPosition.y)?Character.DIRECTION.UP:Character.DIRECTION.DOWN);
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			character.Direction = (Character.DIRECTION)( (entryPosition.x < firstPosition.x)?Character.DIRECTION.LEFT:Character.DIRECTION.RIGHT) | ((entryPosition.y < firstPosition.y)?Character.DIRECTION.UP:Character.DIRECTION.DOWN);
			animeManager.Play(CharaAnime.Jump2, null);
			float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
			for(float t = 0.0f; t < limit; t += UnityEngine.Time.deltaTime){
				SetPosition(bezier.GetPointAtTime(t / limit));
				yield return null;
			}
		}
		// Places the character exactly on the entry point, since the arc loop stops just short of
		// its end.
		SetPosition(entryPosition);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		// Random.Range(0,3) gives 0, 1 or 2 dizzy cycles after the landing.
		int dizzyCount = UnityEngine.Random.Range( 0, 3 );
		for(int i = 0; i < dizzyCount; ++i){
			animeManager.Play(CharaAnime.Tumble1, null);
			WaitForSecond(UnityEngine.Random.Range( 1.0f, 2.0f ));
			yield return null;
			PlayAnimeAsync(CharaAnime.Tumble2);
			yield return null;
		}
		yield return null;
	}
}
