/*
 * Plays one rider's turn on a two-seat seesaw. DecopartsRoutine registers the character as a user,
 * may call a free cat over as a partner and walks to the seat start point. If it is alone, it
 * waits a random time and then rides if someone joined or on a 20% roll; otherwise it leaves
 * heartbroken. Riding climbs on and then follows the board every frame through the PlayMode
 * phases. It jumps when both riders stand waiting and this side is up, and it stops on abort,
 * timeout, seven seconds alone or the partner leaving. Mode, jump count and Jumping are public so
 * the shared seesaw can report each rider to the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CharacterState_Decoparts_Seesaw : CharacterState_DecopartsBase
{
	/// <summary>
	/// Riding phases: Sit follows the board seated, Situp stands up once, WaitJump stands on the
	/// board waiting to jump, and Jumped rides the board back down after a jump.
	/// </summary>
	public enum PlayMode
	{
		None,
		Sit,
		Situp,
		WaitJump,
		Jumping,
		Jumped,
	}
	
	public Vector3 GetCharaPosition()
	{
		return this.GetPosition();
	}
	
	Seesaw.RoutineParam routineParam = null;
	Seesaw seesaw = null;
	/// <summary>
	/// Jumps made by this rider. Together with the partner's count, it decides whether the next
	/// jump uses the fixed first-jump speed.
	/// </summary>
	int jumpCount = 0;
	PlayMode mode = PlayMode.None;
	/// <summary>
	/// Reused flag. First it decides whether to ride at all. Inside _Rowed it records that a
	/// partner has been seen. At the end it records whether the ride lasted over a quarter of the
	/// planned time, which picks the closing animation.
	/// </summary>
	bool rowed = false;
	
	///////////////////////////////
	// public

	public CharacterState_Decoparts_Seesaw(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_Seesaw)
	{
	}

	/// <summary>
	/// Undoes the board state on any finish: the shadow is restored, the rotation levelled, and the
	/// seesaw is told this rider got off, stopped using it and finished.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		this.RestoreShadow();
		this.SetRotate(0f);
		if (this.seesaw != null)
		{
			this.seesaw.GetOff(this.routineParam);
			this.seesaw.EndUsed();
			this.seesaw.Finish(this.routineParam);
		}
	}

	///////////////////////////////
	// private

	protected override IEnumerator OnDecopartsMoving()
	{
		this.animeManager.SetActiveShadow(true);
		this.RestoreShadow();
		this.SetRotate(0f);
		// routineParam is still null until the first DecopartsRoutine has run, so the entry point
		// can be applied only after that.
		if (this.routineParam != null)
		{
			this.SetPosition(this.routineParam.entryPoint);
		}
		return base.OnDecopartsMoving();
	}

	private SeesawBoard.CharaTransform _GetTransform()
	{
		return this.seesaw.GetCatTransform(this.routineParam);
	}

	private void _SetDirectionByGetOn()
	{
		this.SetLookDirection(this.seesaw.GetBoardCenter());
	}

	private IEnumerator _GetOn()
	{
		// Waits for the board to come to rest before jumping on, so the target read from the board
		// transform does not move during the jump.
		while (!this.seesaw.IsStoped())
		{
			yield return null;
		}
		SeesawBoard.CharaTransform t = this._GetTransform();
		this.SetLookDirection(t.position);
		// Jumps to the standing spot on this side (board position plus stand offset plus
		// getonOffset). After the jump it faces the board center and sits down while following the
		// board.
		this.PlayJumpMotionAsync(t.position + this.seesaw.GetStandOffset(this.routineParam) + this.seesaw.getonOffset, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		this._SetDirectionByGetOn();
		this.seesaw.GetOn(this, this.routineParam);
		this._PlayAnimeAndTransformOnBoardAsync(CharaAnime.Sitdown2, this.seesaw.GetSitOffset(this.routineParam), null, -1f);
		yield return null;
		yield break;
	}

	private int _GetPartnerJumpCount()
	{
		if (this.seesaw != null)
		{
			return this.seesaw.GetPartnerJumpCount(this.routineParam);
		}
		return 0;
	}

	public int GetJumpCount()
	{
		return this.jumpCount;
	}

	private PlayMode _GetPartnerMode()
	{
		PlayMode result = PlayMode.None;
		if (this.seesaw != null)
		{
			result = this.seesaw.GetPartnerMode(this.routineParam);
		}
		return result;
	}

	public PlayMode GetMode()
	{
		return this.mode;
	}

	private IEnumerator _GetOff()
	{
		// Standing up is needed only from Sit. In WaitJump and Jumped the character is already
		// standing on the board.
		if (this.mode == PlayMode.Sit)
		{
			this._PlayAnimeAndTransformOnBoardAsync(CharaAnime.Situp2, this.seesaw.GetStandOffset(this.routineParam), new float?(0f), -1f);
			yield return null;
		}
		this._PlayJumpMotionFromBoardAsync(this.routineParam.sitStartPoint, DEFAULT_JUMP_SPEED, 1f);
		yield return null;
		yield break;
	}

	public bool Jumping { get; private set; }

	public bool Jumped
	{
		get
		{
			return this.mode == PlayMode.Jumped;
		}
	}

	private IEnumerator _Rowed()
	{
		this.playing = true;
		this.RunAsyncAndBlockedResume(this._GetOn());
		yield return null;
		this.mode = PlayMode.Sit;
		// jumpModeParsent is a percentage. With 30, any roll from 0 to 29 out of 0 to 99 enables
		// jumping, which then starts once the ride time passes 10 seconds.
		bool jumpModeActived = UnityEngine.Random.Range(0, 100) < this.seesaw.jumpModeParsent;
		this.rowed = false;
		float time = 0f;
		float rowedTime = UnityEngine.Random.Range(this.seesaw.minPlayTime, this.seesaw.maxPlayTime);
		float oneTime = 0f;
		bool getoff = false;
		// When the rider is alone on the board, one free cat is called over as a partner.
		if (!this.seesaw.ExistPartner(this.routineParam))
		{
			CatController.GotoFreeCatToDecoparts(this.objManager, false, new int?(1));
		}
		// oneTime caps waiting alone at 7 seconds. time only grows once a partner has appeared,
		// because before that it is reset to zero every frame. If the partner leaves after having
		// ridden, getoff ends the loop on the next check.
		while (!this.RequestingAbort() && time < rowedTime && oneTime < 7f && !getoff)
		{
			float dt = Time.deltaTime;
			if (jumpModeActived && this.mode == PlayMode.Sit && time > 10f)
			{
				this.mode = PlayMode.Situp;
				jumpModeActived = false;
			}
			if (this.seesaw.ExistPartner(this.routineParam))
			{
				this.rowed = true;
			}
			else if (!this.rowed)
			{
				oneTime += dt;
				time = 0f;
			}
			else
			{
				getoff = true;
			}
			SeesawBoard.CharaTransform trans = this._GetTransform();
			if (this.mode == PlayMode.Sit)
			{
				this.SetPosition(trans.position + this.seesaw.GetSitOffset(this.routineParam));
				this.SetRotate(trans.rotate);
				// A partner already standing to jump pulls this rider up too, so that both end up
				// in WaitJump.
				if (this._GetPartnerMode() == PlayMode.WaitJump)
				{
					this.mode = PlayMode.Situp;
				}
			}
			else if (this.mode == PlayMode.Situp)
			{
				this._PlayAnimeAndTransformOnBoardAsync(CharaAnime.Situp2, this.seesaw.GetStandOffset(this.routineParam), new float?(0f), -1f);
				yield return null;
				this.animeManager.PlayLoop(CharaAnime.Wait, false);
				this.mode = PlayMode.WaitJump;
			}
			else if (this.mode == PlayMode.WaitJump)
			{
				this.SetPosition(trans.position + this.seesaw.GetStandOffset(this.routineParam));
				// Both riders must be in WaitJump and this side must be on top before jumping. The
				// shadow is hidden while the character is in the air.
				if (this._GetPartnerMode() == PlayMode.WaitJump && this.seesaw.OnTop(this.routineParam))
				{
					this.animeManager.SetActiveShadow(false);
					this.RunAsyncAndBlockedResume(this._Jump());
					yield return null;
					this.animeManager.SetActiveShadow(true);
					this.mode = PlayMode.Jumped;
				}
			}
			else if (this.mode == PlayMode.Jumped)
			{
				this.SetPosition(trans.position + this.seesaw.GetStandOffset(this.routineParam));
				// After landing, the character rides the board down. Reaching the bottom returns
				// it to WaitJump, with a 40% chance of a glad animation that falls back to Wait
				// unless the state is being aborted.
				if (this.seesaw.OnBottom(this.routineParam))
				{
					this.mode = PlayMode.WaitJump;
					if (UnityEngine.Random.Range(0, 100) < 40)
					{
						this.animeManager.Play(CharaAnime.GladMute2, 2, delegate
						{
							if (!this.RequestingAbort())
							{
								this.animeManager.PlayLoop(CharaAnime.Wait, false);
							}
						});
					}
				}
			}
			time += dt;
			yield return null;
		}
		// A ride counts only if it lasted over a quarter of rowedTime. For example, with rowedTime
		// 20 s, leaving at 4 s gives false and a heartbroken exit.
		this.rowed = (time > rowedTime * 0.25f);
		this.RunAsyncAndBlockedResume(this._GetOff());
		yield return null;
		this.playing = false;
		yield break;
	}

	private IEnumerator _Jump()
	{
		this.Jumping = true;
		Vector3 firstPosition = this.GetPosition();
		// The very first jump of the pair, when neither rider has jumped yet, uses firstJumpSpeed.
		// Later jumps use a random speed between the minimum and maximum.
		bool firstJump = this._GetPartnerJumpCount() == 0 && this.jumpCount == 0;
		this.jumpCount++;
		this.animeManager.Play(CharaAnime.Jump1, delegate
		{
			this.animeManager.PlayLoop(CharaAnime.Jump2, false);
		});
		float height = 0.01f;
		float gravity = this.seesaw.gravity;
		float endHeight = this.seesaw.jumpEndHeight;
		float velocity;
		if (firstJump)
		{
			velocity = this.seesaw.firstJumpSpeed;
		}
		else
		{
			velocity = UnityEngine.Random.Range(this.seesaw.minJumpSpeed, this.seesaw.maxJumpSpeed);
		}
		bool landed = false;
		while (!landed)
		{
			// Each frame is split into 8 substeps, with velocity updated before height. Example:
			// gravity -20 and dt 1/60 give substeps of 1/480 s, each adding about -0.042 to
			// velocity. Landing is when height is at or below jumpEndHeight while falling.
			int partition = 8;
			float dt = Time.deltaTime / partition;
			for (int i = 0; i < partition; i++)
			{
				if (height <= endHeight && velocity < 0f)
				{
					landed = true;
					break;
				}
				velocity += gravity * dt;
				height += velocity * dt;
			}
			if (landed)
			{
				break;
			}
			this.SetPosition(new Vector3(0f, height, 0f) + firstPosition);
			yield return null;
		}
		// The final height is where the landing test hit, so it lies at or just below
		// jumpEndHeight.
		this.SetPosition(new Vector3(0f, height, 0f) + firstPosition);
		this.animeManager.Play(CharaAnime.Jump3, delegate
		{
			if (!this.RequestingAbort())
			{
				this.animeManager.PlayLoop(CharaAnime.Wait, false);
			}
		});
		this.Jumping = false;
		yield break;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.seesaw = (this.decoparts as Seesaw);
		this.routineParam = (Seesaw.RoutineParam)param_;
		this.seesaw.BeginUsed();
		// The first user of a seesaw that no other character is heading to calls one free cat
		// over.
		if (this.seesaw.GetUsedCount() == 1 && this.decoparts.GetGotoDecopartsChara() == 0)
		{
			CatController.GotoFreeCatToDecoparts(this.objManager, false, new int?(1));
		}
		this.KeepGotoNoNormalize(this.routineParam.sitStartPoint);
		yield return null;
		this.rowed = false;
		// A lone rider waits a random time between minWaitTime and maxWaitTime, turning left or
		// right at random roughly every 0.8 s. The wait ends early if someone else starts using
		// the seesaw.
		if (this.seesaw.GetUsedCount() <= 1)
		{
			float time = UnityEngine.Random.Range(this.seesaw.minWaitTime, this.seesaw.maxWaitTime);
			float flipCount = 0f;
			this.animeManager.PlayLoop(CharaAnime.Wait, false);
			this.character.SetFront();
			while (time > 0f && this.seesaw.GetUsedCount() <= 1)
			{
				if (flipCount > 0.8f)
				{
					this.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
					flipCount = 0f;
				}
				float dt = Time.deltaTime;
				flipCount += dt;
				time -= dt;
				yield return null;
			}
			// Rides if a partner arrived. Otherwise it still rides on a 20% roll, and _Rowed then
			// gives up after 7 seconds with no partner.
			this.rowed = (this.seesaw.GetUsedCount() > 1 || UnityEngine.Random.Range(0, 100) < 20);
		}
		else
		{
			this.rowed = true;
		}
		if (this.rowed)
		{
			this.RunAsyncAndBlockedResume(this._Rowed());
			yield return null;
		}
		// Closing animation: heartbroken when there was no ride or it was too short, glad when the
		// ride ended normally, and angry or heartbroken when aborted.
		if (!this.rowed)
		{
			this.PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
			yield return null;
		}
		else if (!this.RequestingAbort())
		{
			this.PlayAnimeAsync(CharaAnime.GladMute, 3, false);
			yield return null;
		}
		else
		{
			this.PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}
		this.GotoRunningOrWalkNoNormalizeIfAbort(this.routineParam.entryPoint);
		yield return null;
		yield break;
	}

	private void _PlayAnimeAndTransformOnBoardAsync(CharaAnime anime, Vector3 toOffset, float? toRotate = null, float time = -1f)
	{
		this.RunAsyncAndBlockedResume(this._PlayAnimeAndTransformOnBoard(anime, toOffset, toRotate, time));
	}

	private IEnumerator _PlayAnimeAndTransformOnBoard(CharaAnime anime, Vector3 toOffset, float? toRotate, float time)
	{
		// A time of -1 means the full length of the animation.
		if (time == -1f)
		{
			time = this.animeManager.GetAnimeLength(anime);
		}
		// The offset is kept relative to the moving board, so the character stays attached to it
		// while lerping from its current offset to toOffset. With toRotate, rotation blends from
		// the board's angle to that fixed angle. Without it, rotation blends from the character's
		// starting angle to the board's angle.
		Vector3 currentPosition = this._GetTransform().position;
		Vector3 fromOffset = this.GetPosition() - currentPosition;
		float currentRotate = this.GetRotate();
		this.animeManager.Play(anime, null, false);
		float t = 0f;
		while (t < time)
		{
			t += Time.deltaTime;
			float a = t / time;
			SeesawBoard.CharaTransform trans = this._GetTransform();
			this.SetPosition(trans.position + Vector3.Lerp(fromOffset, toOffset, a));
			if (toRotate != null)
			{
				this.SetRotate(Mathf.LerpAngle(trans.rotate, toRotate.Value, a));
			}
			else
			{
				this.SetRotate(Mathf.LerpAngle(currentRotate, trans.rotate, a));
			}
			yield return null;
		}
		SeesawBoard.CharaTransform trans2 = this._GetTransform();
		this.SetPosition(trans2.position + toOffset);
		if (toRotate != null)
		{
			this.SetRotate(toRotate.Value);
		}
		else
		{
			this.SetRotate(trans2.rotate);
		}
		yield break;
	}

	private void _PlayJumpMotionFromBoardAsync(Vector3 toPosition, float moveSpeed = 7.2f, float jumpHeight = 1f)
	{
		Vector3 fromPosition = this.GetPosition();
		// The control point lies halfway along and jumpHeight above the higher end. For example,
		// from (0,1,0) to (2,0,0) with height 1 it is (1,2,0).
		Vector3 middlePosition = (fromPosition + toPosition) * 0.5f;
		middlePosition.y = Mathf.Max(fromPosition.y, toPosition.y) + jumpHeight;
		this.RunAsyncAndBlockedResume(this._PlayJumpMotionFromBoard(fromPosition, middlePosition, toPosition, moveSpeed));
	}

	private IEnumerator _PlayJumpMotionFromBoard(Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed)
	{
		Bezier2 path = new Bezier2(fromPosition, middlePosition, toPosition);
		this._PlayAnimeAndTransformOnBoardAsync(CharaAnime.Jump1, Vector3.zero, new float?(0f), -1f);
		yield return null;
		// GetOff is reported to the seesaw only after the take-off animation has played on the
		// board.
		this.seesaw.GetOff(this.routineParam);
		this.SetLookDirection(toPosition);
		this.animeManager.PlayLoop(CharaAnime.Jump2, false);
		// Flight time is the curve length divided by speed. For example, a 3.6-unit arc at 7.2
		// takes 0.5 s.
		float time = path.GetLength() / moveSpeed;
		float invTime = 1f / time;
		float t = 0f;
		Transform shadowTransform = this.animeManager.shadow.transform;
		exSprite sprite = shadowTransform.GetComponent<exSprite>();
		bool shadowActived = shadowTransform.gameObject.activeSelf;
		Vector3 beginShadow = this.character.transform.position + CharacterStateBase.DEFAULT_SHADOW_LOCALPOSITION;
		Vector3 endShadow = beginShadow + toPosition - fromPosition;
		// r is the fraction of the flight used for shadow fading. The shadow fades out over the
		// first 20%, is hidden in between and fades back in over the last 20%; at a = 0.9 its
		// alpha is 0.5. Meanwhile it slides in a straight line from the take-off spot to the
		// landing spot.
		float r = 0.2f;
		while (t < time)
		{
			float a = Mathf.Clamp01(t * invTime);
			bool active;
			if (a < r)
			{
				active = true;
				sprite.color = new Color(1f, 1f, 1f, 1f - a / r);
			}
			else if (a > 1f - r)
			{
				active = true;
				sprite.color = new Color(1f, 1f, 1f, (a - 1f + r) / r);
			}
			else
			{
				active = false;
			}
			if (shadowActived != active)
			{
				shadowActived = active;
				shadowTransform.gameObject.SetActive(active);
			}
			shadowTransform.position = Vector3.Lerp(beginShadow, endShadow, a);
			this.SetPosition(path.GetPointAtTime(a));
			t += Time.deltaTime;
			yield return null;
		}
		// Resets the shadow to full opacity and its default local offset after landing.
		sprite.color = new Color(1f, 1f, 1f, 1f);
		shadowTransform.localPosition = CharacterStateBase.DEFAULT_SHADOW_LOCALPOSITION;
		this.SetPosition(toPosition);
		this.PlayAnimeAsync(CharaAnime.Jump3, false);
		yield return null;
		yield break;
	}
}
