/*
 * Runs one of two riders on a shared two-seat swing as a coroutine. Outside sleeping mode the
 * rider registers with the board and waits for a partner, calling over nearby free cats. It then
 * sits, and either leaves if no partner came or waits until the partner is also sitting. Both
 * riders integrate the same swing physics, but only the rider with characterIndex 0 writes the
 * board angle and pushes it to the partner through SyncAngle. Seat offsets for sleeping and for
 * index 1 are applied both at sit-down and on every angle update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_BalancoDouble : CharacterState_DecopartsBase
{
	public enum Mode
	{
		Accelerate = 1 << 0,
		Decelerate = 1 << 1,
	}

	/// <summary>
	/// Polled by the partner's routine, which starts swinging only after this is true.
	/// </summary>
	public bool m_IsSitting;
	private BalancoDouble.RoutineParam m_Param;
	private Transform	m_ShadowTransform;
	private Vector3		m_DefaultShadowOffset;
	private BalancoDouble m_Decoparts;
	/// <summary>
	/// Set by TapReaction during the ride and cleared after each frame's physics steps.
	/// </summary>
	private bool		taped;

	public CharacterState_Decoparts_BalancoDouble(Character chara, CharacterAnimeManager anime)
	: base(chara, anime, CharacterState.Decoparts_BalancoDouble)
	{
	}


	/// <summary>
	/// Releases this rider's seat on the board, identified by useMask and characterIndex.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		SetRotate(0);
		if (decoparts != null)
		{
			((BalancoDouble)decoparts).Finish(m_Param.useMask, m_Param.characterIndex);
		}
	}


	/// <summary>
	/// Levels the board with no swing motion and restores rotation and shadow before the base
	/// moving behaviour runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null)
		{
			m_Decoparts.SetBoardAngle(0);
			m_Decoparts.SetParam(0, 0);
		}
		SetRotate(0);
		_RestoreShadowPosition();
		return base.OnDecopartsMoving();
	}


	private void _RestoreShadowPosition()
	{
		if (m_ShadowTransform != null)
		{
			m_ShadowTransform.localPosition = m_DefaultShadowOffset;
			m_ShadowTransform.gameObject.SetActive(true);
		}
	}


	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = ((BalancoDouble)decoparts);
		m_Param = (BalancoDouble.RoutineParam)param_;
		m_ShadowTransform = character.transform.FindChild("Shadow");
		m_DefaultShadowOffset = m_ShadowTransform.localPosition;

		// Outside sleeping mode, _Wait runs until a partner exists, an abort is requested or
		// maxWaitTimeSec passes.
		if (!m_Param.isSleepingMode)
		{
			m_Decoparts.Assign(this, m_Param);
			RunAsyncAndBlockedResume(_Wait(), null, null);
			yield return null;
		}

		// A still board is walked to directly; a moving one is first slowed by the board's
		// Deceleate callback.
		if (m_Decoparts.IsStoped())
		{
			KeepGotoNoNormalize(m_Param.sitStartPoint);
			yield return null;
		}
		else
		{
			SetLookDirection(m_Decoparts.GetCenter());
			animeManager.PlayLoop(CharaAnime.Wait, false);
			bool finished = false;
			m_Decoparts.Deceleate(()=>{ finished = true; });
			while(!finished)
			{
				yield return null;
			}
			GotoRunningLinerNoNormalize(m_Param.sitStartPoint, false);
			yield return null;
		}

		Vector3 sitPosition = m_Decoparts.SetBoardAngle(0).offset;

		// These seat offsets must match the ones in _SetAngle, or the rider would shift when the
		// swing starts posing it.
		if (m_Param.characterIndex == 0 && m_Param.isSleepingMode)
		{	// 寝る分も加算
			sitPosition += m_Decoparts.RevisionTurn(m_Decoparts.view.charaOffsetAddSleep);
		}
		else if (m_Param.characterIndex == 1)
		{	// 座位置を太らせる
			sitPosition += m_Decoparts.RevisionTurn(m_Decoparts.view.charaOffsetAddWeight);
			sitPosition.z += m_Decoparts.view.charaOffsetZAddWeight;
		}

		playing = true;
		SetLookDirection(m_Param.entryPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, m_Param.sitTime);
		yield return null;

		// A sleeping index 0 rider turns to face sideways and settles into a looping sleep
		// animation on the seat.
		if (m_Param.characterIndex == 0 && m_Param.isSleepingMode)
		{
			SetLookDirectionLR(m_Param.entryPoint, true);

			PlayAnimeAsync(CharaAnime.SleepChairBegin, false);
			yield return null;

			PlayLoop(CharaAnime.Sleeping);
		}
		m_IsSitting = true;

		// With no partner after the wait, the rider stands, shows anger or heartbreak, walks back
		// and ends the routine.
		if (!m_Param.isSleepingMode && _GetPartner() == null)
		{	// 相方がいない場合は、はんた～い
			SetLookDirection(m_Param.entryPoint);
			PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Param.sitStartPoint, m_Param.sitTime);
			yield return null;

			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			GotoWalkLinerNoNormalize(m_Param.entryPoint, null);
			yield return null;

			yield break;	// 戻ります
		}

		// Swinging starts only once the partner has finished sitting; a sleeping rider starts at
		// once.
		while (!m_Param.isSleepingMode && (_GetPartner() == null || !_GetPartner().m_IsSitting))
		{	// 相方の用意ができるまでお留守番
			yield return null;
		}
		// ここから相乗りＯＫ

		float angle             = (float)-0.001;
		float maxAngularSpeed   = m_Decoparts.maxAngularSpeed   * Random.Range((float)1.00, (float)1.15);
		float angularSpeed      = m_Decoparts.startAngularSpeed * Random.Range((float)0.80, (float)1.50);
		float angularForce      = m_Decoparts.angularForce      * Random.Range((float)1.00, (float)1.10);
		float acceleForceMultipier = m_Decoparts.acceleForceMultipier * Random.Range((float)1.00, (float)1.20);
		float deceleForceMultipier = m_Decoparts.deceleForceMultipier;

		float exitAngle = m_Decoparts.exitAngular;
		float exitAngularSpeed = m_Decoparts.exitAngularSpeed;

		Mode mode = CharacterState_Decoparts_BalancoDouble.Mode.Accelerate;

		float swingTime = Random.Range(m_Decoparts.minSwingTime, m_Decoparts.maxSwingTime);

		bool angry = false;

		Vector3 beginShadowPosition = Vector3.zero;
		Vector3 endShadowPosition = Vector3.zero;

		// Eight sub-steps per frame with deltaTime scaled by timeScale/8: timeScale 2 at 60 fps
		// gives about 0.0042 s per step.
		int partiion = 8;
		float timeScale = m_Decoparts.timeScale / partiion;

		while (true)
		{
			float dt = Time.deltaTime;
			float realDt = dt;
			dt *= timeScale;

			swingTime -= realDt;
			if (mode == CharacterState_Decoparts_BalancoDouble.Mode.Accelerate)
			{
				// Deceleration begins once the random swing time runs out; abort requests do not
				// end this ride early.
				if (swingTime < 0
					|| swingTime < -10/*何らかの事情で終了してないので、強制復帰*/)
				{
					mode = CharacterState_Decoparts_BalancoDouble.Mode.Decelerate;
				}
			}

			// The ride ends when angle and speed are both under the exit limits; the board is
			// leveled and the rider pauses half a second.
			if (mode == CharacterState_Decoparts_BalancoDouble.Mode.Decelerate
				&& Mathf.Abs(angle) < exitAngle
				&& Mathf.Abs(angularSpeed) < exitAngularSpeed)
			{
				_SetAngle(0);
				yield return new WaitForSeconds(0.5F);
				break;
			}

			{
				bool playVoice = false;
				for (int i = 0; i < partiion; i++)
				{
					angle += angularSpeed * dt;
					// Force points toward angle 0. In Accelerate it is boosted when it pushes
					// along the motion, more after a tap; in Decelerate it is multiplied by
					// deceleForceMultipier when it opposes the motion.
					float s = angle > 0 ? -angularForce : angularForce;
					if ((mode & CharacterState_Decoparts_BalancoDouble.Mode.Accelerate) != 0 && angularSpeed * s > 0)
					{
						if (taped)
						{
							playVoice = true;
							s *= acceleForceMultipier * m_Decoparts.tapCoeff;
						}
						else
						{
							s *= acceleForceMultipier;
						}
					}
					else if ((mode & CharacterState_Decoparts_BalancoDouble.Mode.Decelerate) != 0 && angularSpeed * s < 0)
					{
						s *= deceleForceMultipier;
					}
					angularSpeed += s * dt;
					angularSpeed = Mathf.Clamp(angularSpeed, -maxAngularSpeed, maxAngularSpeed);
				}
				taped = false;
				if (playVoice)
				{
					animeManager.PlayGladSE();
				}
			}

			if (!m_Param.isSleepingMode)
			{
				m_Decoparts.RequestHeartAnimation();
			}

			if (m_Param.characterIndex == 0)
			{	// [WORKAROUND] 元々はA（左）B（右）で実装したから進行方向の最終は左で統一しています。このハンドラは左にしか呼ばれないように細工． 
				// Only index 0 poses itself and its partner; index 1's own integrated angle is
				// used only for its own exit timing.
				_SetAngle(angle);
				if (!m_Param.isSleepingMode && _GetPartner() != null)
				{
					_GetPartner().SyncAngle(angle);
				}
			}
			yield return null;
		}

		playing = false;
		
		_RestoreShadowPosition();

		// After the ride both riders stand back up at sitStartPoint facing the entry point.
		SetLookDirection(m_Param.entryPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Param.sitStartPoint, m_Param.sitTime);
		yield return null;

		if (angry)
		{
			if (Random.Range(0, 100) < 80)
			{
				// 怒る or 失恋
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
		}
		else
		{
			// 楽しかったので、喜ぶ
			PlayAnimeAsync(CharaAnime.Glad, 3, false);
			yield return null;
		}

		// An abort request makes the rider run back instead of walk.
		if (!RequestingAbort())
		{
			//走らない
			GotoWalkLinerNoNormalize(m_Param.entryPoint, null);
		}
		else
		{
			//走る
			GotoRunningLinerNoNormalize(m_Param.entryPoint, false);
		}
		yield return null;
	}


	/// <summary>
	/// Applies the board pose at the given angle plus this rider's seat offset: the sleep offset
	/// for a sleeping index 0 rider, or the weight offset and extra z for index 1, each turned by
	/// RevisionTurn.
	/// </summary>
	private void _SetAngle(float angle)
	{
		BalancoViewDouble.CharaPosition result = m_Decoparts.SetBoardAngle(angle);
		if (m_Param.characterIndex == 0 && m_Param.isSleepingMode)
		{	// 寝る分も加算
			result.offset += m_Decoparts.RevisionTurn(m_Decoparts.view.charaOffsetAddSleep);
		}
		if (m_Param.characterIndex == 1)
		{	// 座位置を太らせる
			result.offset += m_Decoparts.RevisionTurn(m_Decoparts.view.charaOffsetAddWeight);
			result.offset.z += m_Decoparts.view.charaOffsetZAddWeight;
		}
		SetPosition(result.offset);
		SetRotate(result.angle);
	}


	private void _SyncAngle()
	{
		_SetAngle(m_Decoparts.GetBoardAngle());
	}


	protected override void TapReaction()
	{
		if (playing)
		{
			taped = true;
		}
	}


	/// <summary>
	/// actionTimer starts at 0, so the first frame acts at once; then every waitActionInterval
	/// seconds the rider faces a random side and, when GetGotoDecopartsChara returns 0, calls a
	/// free cat. Otherwise the limit shrinks by half the timer's overshoot, e.g. an overshoot of
	/// 0.02 s takes 0.01 s off.
	/// </summary>
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait, false);
		float actionTimer = 0;
		float limit = m_Param.maxWaitTimeSec;
		while (_GetPartner() == null && !RequestingAbort() && limit > 0)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0)
			{
				if (decoparts.GetGotoDecopartsChara() == 0)
				{	// 習性を振らせるように、近くのフリー猫と変わっていく
					CatController.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				else
				{	// 上記を要求中に変わって上記を邪魔しないように短くする
					limit += actionTimer * (float)0.5;
				}
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				actionTimer = m_Param.waitActionInterval;
			}
			yield return null;
		}

		// Timed out or aborted without a partner: the heartbroken animation plays.
		if (_GetPartner() == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
			yield return null;
		}
	}


	/// <summary>
	/// Partner lookup is delegated to the board using this rider's parameters; null means there is
	/// no partner.
	/// </summary>
	private CharacterState_Decoparts_BalancoDouble _GetPartner()
	{ return m_Decoparts.GetPartner(m_Param); }


	/// <summary>
	/// Called by the index 0 rider each frame to pose this rider at the shared angle.
	/// </summary>
	public void SyncAngle(float angle)
	{ _SetAngle(angle); }
}
