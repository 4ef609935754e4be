/*
 * Plays a character's visit to a coffin decoration as a coroutine. The lid opens and the character
 * jumps in. One of five weighted scenes follows: a lid jump, sleep with the lid open or closed,
 * peeping, or a ghost scare. The character then jumps out along a curve to the exit point. Targets
 * are the coffin's local position plus RoutineParam offsets, and the scene coroutines read fields
 * set at the start of DecopartsRoutine. If the coffin is moved, OnDecopartsMoving stops its
 * animations; OnFinished walks the character back to where it started.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_HalloweenCoffin : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_HalloweenCoffin (Character chara, CharacterAnimeManager anime)
	: base(chara, anime, CharacterState.Decoparts_HalloweenCoffin)
	{
	}

	private HalloweenCoffin.RoutineParam m_Param;
	private HalloweenCoffin m_Decoparts;
	private Animation m_CoffinLib;
	private Animation m_CoffinParent;
	private Animation m_CoffinGhost;
	/// <summary>
	/// Where the character stood when the routine began; OnFinished walks back here and the scare
	/// ending escapes from it.
	/// </summary>
	private Vector3 m_BasePosition = Vector3.zero;
	private Vector3 m_EntryPosition = Vector3.zero;
	private Vector3 m_JumpPosition = Vector3.zero;
	private Vector3 m_SleepPosition = Vector3.zero;
	private Vector3 m_PeepPosition = Vector3.zero;
	private Vector3 m_ExitPosition = Vector3.zero;

	public override void OnFinished()
	{
		GotoWalkLiner (m_BasePosition);
		RestoreShadow();
		base.OnFinished ();
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		RunAsyncAndBlockedResume (base.OnDecopartsMoving());
		playing = false;
		
		// Each animation is stopped only if the routine got far enough to assign it; the shadow,
		// which the jump out turns off, is turned back on.
		if (m_CoffinLib != null) {
			m_CoffinLib.Stop();
		}
		if (m_CoffinParent != null) {
			m_CoffinParent.Stop();
		}
		if (m_CoffinGhost != null) {
			m_CoffinGhost.Stop();
		}
		if (decoparts != null) {
			(decoparts as HalloweenCoffin).Finish();
		}
		
		animeManager.SetActiveShadow(true);
		
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine (object param, bool resumed)
	{
		m_Param = (HalloweenCoffin.RoutineParam)param;
		m_Decoparts = decoparts as HalloweenCoffin;
		// Captured before any movement, so OnFinished and the escape ending return to the
		// pre-visit spot.
		m_BasePosition = GetPosition();
		m_EntryPosition = decoparts.transform.localPosition + m_Param.entryPoint;
		m_JumpPosition = decoparts.transform.localPosition + m_Param.jumpPoint;
		m_SleepPosition = decoparts.transform.localPosition + m_Param.sleepPoint;
		m_PeepPosition = decoparts.transform.localPosition + m_Param.peepPoint;
		m_ExitPosition = decoparts.transform.localPosition + m_Param.exitPoint;
		m_CoffinLib = m_Param.coffinLib;
		m_CoffinParent = m_Param.parent;
		m_CoffinGhost = m_Param.ghost;
		playing = true;
		bool isEscapeEnding = false;

		UpdateCharacterDivision(true);

		m_CoffinLib.Play("CoffinLid_open");
		yield return null;
		
		SetDirection(true);
		character.SetBack();
		PlayJumpMotionAsync(m_JumpPosition);
		yield return null;
		
		// Weighted pick: the roll is compared with running sums of the five rates. With rates 10,
		// 20, 30, 20, 20, a roll of 35 is not under 10 or 30 but is under 60, so the closed-lid
		// sleep is chosen.
		var UnhappyJumpEvent = UnityEngine.Random.Range(0, (m_Param.jumpStateRate + m_Param.openSleepStateRate + m_Param.closeSleepStateRate + m_Param.peepStateRate + m_Param.surpliseStateRate));

		if (UnhappyJumpEvent < m_Param.jumpStateRate) {
			RunAsyncAndBlockedResume(_JumpMode());
		}
		else if (UnhappyJumpEvent < m_Param.jumpStateRate+ m_Param.openSleepStateRate) {
			RunAsyncAndBlockedResume(_OpenSleepMode());
		}
		else if (UnhappyJumpEvent < m_Param.jumpStateRate + m_Param.openSleepStateRate + m_Param.closeSleepStateRate) {
			RunAsyncAndBlockedResume(_CloseSleepMode());
		}
		else if (UnhappyJumpEvent < m_Param.jumpStateRate + m_Param.openSleepStateRate + m_Param.closeSleepStateRate + m_Param.peepStateRate) {
			RunAsyncAndBlockedResume(_PeepMode());
		}
		else if (UnhappyJumpEvent < m_Param.jumpStateRate + m_Param.openSleepStateRate + m_Param.closeSleepStateRate + m_Param.peepStateRate + m_Param.surpliseStateRate) {
			RunAsyncAndBlockedResume(_SurpriseMode());
			// Only the scare scene ends with the character escaping instead of walking to the
			// exit.
			isEscapeEnding = true;
		}
		yield return null;
		
		animeManager.SetActiveShadow(false);
		
		// Quadratic curve from the jump point to the exit, whose control point is their midpoint
		// raised by twice Character.JumpVector, giving the arc of the leap out.
		var bezierA = new Bezier2(
			m_JumpPosition,
			(m_JumpPosition + m_ExitPosition) * 0.5f + Character.JumpVector * 2.0f,
			m_ExitPosition);
		
		SetDirection(false);
		character.SetFront();
		animeManager.Play(CharaAnime.Jump1);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		
		SetDirection(false);
		character.SetFront();
		animeManager.Play(CharaAnime.Jump2);
		// Curve progress follows Jump2's play time: with a 0.5 s clip, 0.25 s in gives t = 0.5,
		// and Clamp01 holds t at 1 if the clip runs past its length.
		var limitA = animeManager.GetAnimeLength(CharaAnime.Jump2);
		var nowA = 0.0f;
		while (animeManager.IsPlaying())
		{
			var t = Mathf.Clamp01(nowA / limitA);
			SetPosition(bezierA.GetPointAtTime(t));
			nowA += Time.deltaTime;
			yield return null;
		}
		// Snaps to the exact exit point, since the last loop frame may stop short of t = 1.
		SetPosition(m_ExitPosition);
		
		SetDirection(false);
		character.SetFront();
		animeManager.Play(CharaAnime.Jump3);
		
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		animeManager.SetActiveShadow(true);
		
		yield return null;
		
		m_CoffinLib.Play("CoffinLid_close");
		playing = false;
		
		// The same teardown as OnDecopartsMoving, reached here when the scene completes.
		if (decoparts != null) {
			(decoparts as HalloweenCoffin).Finish();
		}
		
		if (isEscapeEnding) {
			BackToHomeOrEscape(m_BasePosition, 5);
		}
		else {
			GotoWalkLinerNoNormalize(m_ExitPosition);
		}
		
		yield return null;
	}

	/// <summary>
	/// Scene where the character sleeps under the closed lid, rides the lid's jump, lands, sleeps
	/// again and wakes when the lid reopens.
	/// </summary>
	protected IEnumerator _JumpMode()
	{
		SetPosition(m_SleepPosition);
		SetDirection(true);
		character.SetFront();
		animeManager.Play(CharaAnime.SleepBegin);
		
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		
		animeManager.PlayLoop(CharaAnime.Sleeping, false);
		
		m_CoffinLib.Play("CoffinLid_close");
		while (m_CoffinLib.IsPlaying("CoffinLid_close")) {
			yield return null;
		}
		// Float Random.Range gives 3 to 6 s of sleep with the lid shut before the lid jumps.
		var waitLimit = UnityEngine.Random.Range(3.0f, 6.0f);
		var waitNow = 0.0f;
		while (waitNow < waitLimit) {
			waitNow += Time.deltaTime;
			yield return null;
		}
		
		animeManager.SetActiveShadow(false);
		m_CoffinLib.Play("CoffinLid_jump");
		SetDirection(false);
		character.SetFront();
		animeManager.Play(CharaAnime.Jump2);
		
		bool hasRequestedSleepBegin = false;
		float nyankodefaultpos = character.transform.localPosition.y;	// 目的：猫の男子の高さをデフォルトにセットする。2014.08.13
		float timeJump = 0;
		
		while (m_CoffinLib.IsPlaying("CoffinLid_jump")) {
		
			timeJump += Time.deltaTime;

			// 棺桶から猫が飛び出て行く時の高さを制限出来る様にする
			// 目的：少し身長(3.9f)がデフォルトより高くならないように制限出来る様にする。2014.08.13
			float y = Mathf.Clamp(m_CoffinLib.transform.position.y - 3.5f, nyankodefaultpos, m_CoffinLib.transform.position.y);
			
			Vector3 pos = new Vector3(character.transform.localPosition.x, y, character.transform.localPosition.z);
			SetPosition(pos);
			
			// 棺桶から猫が飛び出て、元に位置に戻ったらスリープへ移行
			// 目的：猫が棺桶から飛んで、もとの位置(y=-4f)に着地したらスリープする。2014.08.13
			if (y == nyankodefaultpos && timeJump > 1.0f) {
		
				SetPosition(m_SleepPosition);
				SetDirection(true);
				character.SetFront();

				if (hasRequestedSleepBegin == false) {
					animeManager.Play(CharaAnime.SleepBegin);
					while (animeManager.IsPlaying()) {
						yield return null;
					}
					hasRequestedSleepBegin = true;
				}
				animeManager.PlayLoop(CharaAnime.Sleeping, false);
			}
			yield return null;
		}
		
		var yointime = UnityEngine.Random.Range(2.0f, 4.0f);
		var yoindeltatime = 0.0f;
		while (yoindeltatime < yointime) {
			yoindeltatime += Time.deltaTime;
			yield return null;
		}
		m_CoffinLib.Play("CoffinLid_open");
		// isPlaying waits for any lid clip, not only the open one.
		while (m_CoffinLib.isPlaying) {
			yield return null;
		}
		
		animeManager.Play(CharaAnime.SleepEnd);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		
		SetDirection(false);
		animeManager.Play(CharaAnime.FarmCare);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		
		yield return null;
	}

	/// <summary>
	/// Sleep with the lid left open while the ghost appears, floats and fades; the float time comes
	/// from closeSleepMinTime..closeSleepMaxTime.
	/// </summary>
	protected IEnumerator _OpenSleepMode()
	{
		SetPosition(m_SleepPosition);
		SetDirection(true);
		character.SetFront();
		animeManager.Play(CharaAnime.SleepBegin);
		
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		
		animeManager.PlayLoop(CharaAnime.Sleeping, false);

		m_CoffinGhost.Play("CoffinGhostAppear");
		while (m_CoffinGhost.IsPlaying("CoffinGhostAppear")) {
			yield return null;
		}
		m_CoffinGhost.Play("CoffinGhostFloat");

		var sleepLimit = UnityEngine.Random.Range(m_Param.closeSleepMinTime, m_Param.closeSleepMaxTime);
		var sleepNow = 0.0f;
		while (sleepNow < sleepLimit) {
			sleepNow += Time.deltaTime;
			yield return null;
		}
		
		// Stop ends the looping float clip before the disappear clip plays.
		m_CoffinGhost.Stop();
		m_CoffinGhost.Play("CoffinGhostDisappear");
		while (m_CoffinGhost.IsPlaying("CoffinGhostDisappear")) {
			yield return null;
		}

		animeManager.Play(CharaAnime.SleepEnd);

		while (animeManager.IsPlaying())
		{
			yield return null;
		}
	}

	/// <summary>
	/// Like the open-lid sleep, but the lid closes and the parent plays its HalloweenCoffin clip
	/// during the ghost's float, which lasts openSleepMinTime..openSleepMaxTime.
	/// </summary>
	protected IEnumerator _CloseSleepMode()
	{
		SetPosition(m_SleepPosition);
		SetDirection(true);
		character.SetFront();
		animeManager.Play(CharaAnime.SleepBegin);

		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		
		animeManager.PlayLoop(CharaAnime.Sleeping, false);
		// The lid close is not waited for, so it runs alongside the ghost's appearance.
		m_CoffinLib.Play("CoffinLid_close");

		m_CoffinParent.Play("HalloweenCoffin");
		m_CoffinGhost.Play("CoffinGhostAppear");
		while (m_CoffinGhost.IsPlaying("CoffinGhostAppear")) {
			yield return null;
		}
		m_CoffinGhost.Play("CoffinGhostFloat");
		
		var sleepLimit = UnityEngine.Random.Range(m_Param.openSleepMinTime, m_Param.openSleepMaxTime);
		var sleepNow = 0.0f;
		while (sleepNow < sleepLimit) {
			sleepNow += Time.deltaTime;
			yield return null;
		}

		m_CoffinGhost.Stop();
		m_CoffinGhost.Play("CoffinGhostDisappear");
		while (m_CoffinGhost.IsPlaying("CoffinGhostDisappear")) {
			yield return null;
		}

		m_CoffinParent.Stop();
		m_CoffinLib.Play("CoffinLid_open");
		// This is an if, not a loop: it yields one frame at most, so SleepEnd can start while the
		// lid is still opening.
		if (m_CoffinLib.IsPlaying("CoffinLid_open")) {
			yield return null;
		}

		animeManager.Play(CharaAnime.SleepEnd);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
	}

	protected IEnumerator _PeepMode()
	{
		SetPosition(m_SleepPosition);
		SetDirection(true);
		character.SetFront();
		animeManager.Play(CharaAnime.SleepBegin);
		
		while (animeManager.IsPlaying())
		{
			yield return null;
		}
		
		// Eyes-open sleeping loop, used only in this scene.
		animeManager.PlayLoop(CharaAnime.SleepingOpenEye, false);
		
		m_CoffinLib.Play("CoffinLid_close");
		while (m_CoffinLib.IsPlaying("CoffinLid_close")) {
			yield return null;
		}
		var waitLimit = UnityEngine.Random.Range(3.0f, 6.0f);
		var waitNow = 0.0f;
		while (waitNow < waitLimit) {
			waitNow += Time.deltaTime;
			yield return null;
		}
		
		var index = 0;
		// With ints, Random.Range(2, 3) excludes 3 and always returns 2, so the lid peeps exactly
		// twice, each time followed by a 2 to 3 s pause.
		while (index < UnityEngine.Random.Range(2, 3)) {
			m_CoffinLib.Play("CoffinLid_peep");
			while (m_CoffinLib.IsPlaying("CoffinLid_peep")) {
				yield return null;
			}

			var intervalLimit = UnityEngine.Random.Range(2.0f, 3.0f);
			var intervalNow = 0.0f;
			while (intervalNow < intervalLimit) {
				intervalNow += Time.deltaTime;
				yield return null;
			}

			index++;
		}
		
		m_CoffinLib.Play("CoffinLid_open");
		while (m_CoffinLib.IsPlaying("CoffinLid_open")) {
			yield return null;
		}
		
		animeManager.Play(CharaAnime.SleepEnd);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Scare scene: the ghost rises, the character turns back and forth, then jumps with a cat
	/// voice before the ghost fades.
	/// </summary>
	protected IEnumerator _SurpriseMode()
	{
		animeManager.PlayLoop(CharaAnime.Crouch, false);

		m_CoffinGhost.Play("CoffinGhostAppear");
		while (m_CoffinGhost.IsPlaying("CoffinGhostAppear")) {
			yield return null;
		}
		m_CoffinGhost.Play("CoffinGhostFloat");

		var index = 0;
		// Two rounds of 0.75 s facing one way and 1 s the other take 3.5 s; with the later 1, 0.5
		// and 1 s waits, 6 s pass before the jump.
		while (index < 2) {
			SetDirection(false);
			var waitLimit = 0.75f;
			var waitNow = 0.0f;
			while (waitNow < waitLimit) {
				waitNow += Time.deltaTime;
				yield return null;
			}
			SetDirection(true);
			waitLimit = 1.0f;
			waitNow = 0.0f;
			while (waitNow < waitLimit) {
				waitNow += Time.deltaTime;
				yield return null;
			}
			index++;
		}

		animeManager.PlayLoop(CharaAnime.Wait, false);

		{
			var waitLimit = 1.0f;
			var waitNow = 0.0f;
			while (waitNow < waitLimit) {
				waitNow += Time.deltaTime;
				yield return null;
			}
		}

		character.SetBack();

		{
			var waitLimit = 0.5f;
			var waitNow = 0.0f;
			while (waitNow < waitLimit) {
				waitNow += Time.deltaTime;
				yield return null;
			}
		}

		m_CoffinGhost.Stop();
		{
			var waitLimit = 1.0f;
			var waitNow = 0.0f;
			while (waitNow < waitLimit) {
				waitNow += Time.deltaTime;
				yield return null;
			}
		}

		SoundManager.GetInstance().Play(SoundManager.SE.CatVoice5, -1);

		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;

		animeManager.Play(CharaAnime.Jump2);
		{
			// Jump2 is held for half its clip length before Jump3 takes over.
			var waitLimit = animeManager.GetAnimeLength(CharaAnime.Jump2) / 2.0f;
			var waitNow = 0.0f;
			while (waitNow < waitLimit) {
				waitNow += Time.deltaTime;
				yield return null;
			}
		}

		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
		
		animeManager.PlayLoop(CharaAnime.Wait, false);

		m_CoffinGhost.Play("CoffinGhostDisappear");
		while (m_CoffinGhost.IsPlaying("CoffinGhostDisappear")) {
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Entering uses the back view, then right or left by objManager.TurnFlag; leaving uses the
	/// front view with the side mirrored. Only the entering branch is called here.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom) {
			character.SetBack();
			if (objManager.TurnFlag) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		} else {
			character.SetFront();
			if (objManager.TurnFlag) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		}
	}
}
