/*
 * Plays a ride on a CoffeeCup decoration. DecopartsRoutine asks the decoration to Assign a slot;
 * with no slot (null) the character shows an angry or heartbroken animation and quits. With a slot
 * it walks the get-on path, shrinks to charaScaleInCup and jumps into its Cup. _Sit then follows
 * the cup's reported position and animation each frame until an abort or GetOff. A normal exit
 * jumps out and walks off, sometimes tumbling. An aborted exit jumps straight to the nearest exit
 * point. OnFinished releases the slot, leaves the cup and restores scale and shadow.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CoffeeCup : CharacterState_DecopartsBase
{
	private CoffeeCup.RoutineParam param;

	private CoffeeCup coffeecup;

	private Cup cup;

	private bool getoff;

	/// <summary>
	/// Becomes true only once the jump into the cup has landed; reset to false at each routine
	/// start.
	/// </summary>
	public bool DoesGetOn
	{
		get;
		private set;
	}

	public CharacterState_Decoparts_CoffeeCup(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_CoffeeCup)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		this.playing = false;
		this._ResetCharaSize();
		if (this.coffeecup != null)
		{
			this.coffeecup.Release(this.param);
		}
		if (this.cup != null)
		{
			this.cup.Leave(this.param);
		}
		this.RestoreShadow();
	}

	private void _ResetCharaSize()
	{
		this.character.transform.localScale = Vector3.one;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.DoesGetOn = false;
		this.coffeecup = (CoffeeCup)this.decoparts;
		// Assign returns null when the character gets no slot; the routine handles that case by
		// quitting the state.
		this.param = this.coffeecup.Assign(this);
		if (this.param == null)
		{
			this.PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			this.QuitCurrentState();
			yield break;
		}
		this.cup = this.param.cup;
		this.playing = true;
		RunAsyncAndBlockedResume(this._GetOn(), null, null);
		yield return null;
		RunAsyncAndBlockedResume(this._Sit(), null, null);
		yield return null;
		if (!this.RequestingAbort())
		{
			RunAsyncAndBlockedResume(this._GetOff(), null, null);
			yield return null;
			this.coffeecup.Release(this.param);
		}
		else
		{
			this.coffeecup.Release(this.param);
			this._ResetCharaSize();
			// On abort, the jump target and start are delegates, so both the nearest exit and the
			// cup position are re-read as the jump runs.
			this.PlayJumpMotionToGroundAsync(new CharacterStateBase.GetBasePositionDelegate(this._GetExitPoint), new CharacterStateBase.GetBasePositionDelegate(this._GetPositionOnCup), new Vector3(0f, 0.5f, 0f), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}
		yield break;
	}

	public void GetOff()
	{
		// Ends the _Sit loop on its next frame check, which lets _GetOff run.
		this.getoff = true;
	}

	private IEnumerator _GetOn()
	{
		this.MovePathAsync(this.coffeecup.GetGetOnPath(this.param), 0.7f);
		yield return null;
		this.cup.Enter(this.param);
		this.character.transform.localScale = Vector3.one * this.coffeecup.charaScaleInCup;
		Cup.CharaInfo info = this.cup.GetCharaInfo(this.param);
		this.SetLookDirection(info.position);
		Vector3 p = info.position;
		// Landing is pulled toward the cup centre and raised 0.3 units.
		p = this._RevisionToCupCenter(p) + new Vector3(0f, 0.3f, 0f);
		this.PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, 1.5f);
		yield return null;
		this.DoesGetOn = true;
		yield break;
	}

	private Vector3 _RevisionToCupCenter(Vector3 p)
	{
		// Z is zeroed so the 0.2-unit nudge is only in x and y; if p already sits on the centre,
		// normalizing the zero vector gives zero and no nudge.
		Vector3 normalized = this.cup.GetCupCenter() - p;
		normalized.z = 0f;
		p += normalized.normalized * 0.2f;
		return p;
	}

	private IEnumerator _Tumble()
	{
		this.animeManager.Play(CharaAnime.Tumble1, null, false);
		this.WaitForSecond(UnityEngine.Random.Range(1f, 2f));
		yield return null;
		this.PlayAnimeAsync(CharaAnime.Tumble2, false);
		yield return null;
		yield break;
	}

	private IEnumerator _GetOff()
	{
		MovePath path = this.coffeecup.GetGetOffPath(this.param);
		this.WaitForSecond(UnityEngine.Random.Range(0f, 1f));
		yield return null;
		this.SetLookDirection(path.points[0].position);
		this._ResetCharaSize();
		Vector3 p = this._RevisionToCupCenter(this.GetPosition()) + new Vector3(0f, 0.3f, 0f);
		this.SetPosition(p);
		this.PlayJumpMotionAsync(path.points[0].position, DEFAULT_JUMP_SPEED, 1.5f);
		yield return null;
		this.cup.Leave(this.param);
		// A cup spinning at |velocity| 120 or more makes the exit dizzy.
		bool tumble = Mathf.Abs(this.cup.velocity) >= 120f;
		// When tumble is set, either roll can trigger a tumble; otherwise only the 20 roll can.
		if ((tumble && Util.Percent(70)) || Util.Percent(20))
		{
			RunAsyncAndBlockedResume(this._Tumble(), null, null);
			yield return null;
		}
		if (!this.RequestingAbort())
		{
			this.PlayAnimeAsync(CharaAnime.GladMute, UnityEngine.Random.Range(3, 5), false);
			yield return null;
		}
		// Dizzy walk is used unless the 10 roll passes; the plain get-off path is used otherwise.
		if (tumble && !Util.Percent(10))
		{
			foreach (MovePath.Point it in path.points)
			{
				Vector3 to = it.position;
				for (;;)
				{
					Vector3 current = this.GetPosition();
					Vector3 move = to - current;
					float length = move.magnitude;
					if (length < 0.01f)
					{
						break;
					}
					// Each step is at most 1 unit: 3 units away gives a 1-unit step, and 0.5 away
					// covers the full distance. The loop ends within 0.01 units of the point.
					Vector3 next = current + move * Mathf.Min(1f, 1f / length);
					this.GotoRunningLinerNoNormalize(next, false, 1f);
					yield return null;
					if (Util.Percent(30))
					{
						RunAsyncAndBlockedResume(this._Tumble(), null, null);
						yield return null;
					}
				}
			}
		}
		else
		{
			this.MovePathAsync(path, 0.7f);
			yield return null;
		}
		yield break;
	}

	private IEnumerator _Sit()
	{
		bool handshake = this.cup.HandshakeEnable;
		bool judgedChangeAnime = false;
		while (!this.RequestingAbort() && !this.getoff)
		{
			Cup.CharaInfo info = this.cup.GetCharaInfo(this.param);
			Vector3 p = info.position;
			CharaAnime anime = info.anime;
			CharaAnime current = this.animeManager.CurrentAnime;
			// Handshake applies only while the slot's animation is SitSide_WithoutTail and the
			// decoration is working. The roll against handShakePersent2 (0–99 below it) happens
			// once per such stretch, and judgedChangeAnime resets when the stretch ends.
			if (handshake && anime == CharaAnime.SitSide_WithoutTail && this.decoparts.Working)
			{
				if (!judgedChangeAnime)
				{
					if (UnityEngine.Random.Range(0, 100) < this.coffeecup.handShakePersent2)
					{
						current = CharaAnime.SitSide_ShakeHandWithoutTail;
					}
					judgedChangeAnime = true;
				}
				// After the switch, CurrentAnime reads back as the handshake animation on later
				// frames, so it keeps playing.
				if (current == CharaAnime.SitSide_ShakeHandWithoutTail)
				{
					anime = CharaAnime.SitSide_ShakeHandWithoutTail;
				}
			}
			else
			{
				judgedChangeAnime = false;
			}
			this.PlayLoop(anime);
			this.SetPosition(p);
			this.SetLookDirection(this.cup.GetCupCenter());
			this.animeManager.UpdateImage();
			yield return null;
		}
		yield break;
	}

	private Vector3 _GetExitPoint()
	{
		// The nearest exit point is chosen in local space, then converted back.
		return this.TransformPoint(Util.GetNearPoint(this.InverseTransformPoint(this.GetPosition()), this.coffeecup.exitPoints));
	}

	private Vector3 _GetPositionOnCup()
	{
		return this.cup.GetCharaInfo(this.param).position;
	}
}
