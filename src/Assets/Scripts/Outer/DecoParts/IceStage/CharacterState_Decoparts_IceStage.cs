/*
 * Runs one audience member of the ice stage as a coroutine state. The state takes a viewing slot
 * from the stage, walks to it, and then loops. In the loop it plays reactions that the stage
 * pushes in through Action, cheers when a performer enters, and cheers at random intervals during
 * a performance. The loop ends on an abort request, a performer abort or Quit. The character may
 * show disappointment, then walks to the nearest entry point, and OnFinished returns the slot to
 * the stage.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// アイスステージの観客（並んで演技を見て、歓声を上げ、終われば帰る）
/// </summary>
public class CharacterState_Decoparts_IceStage : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set when the routine starts, so OnFinished can skip releasing when the routine never ran.
	/// </summary>
	IceStage stage;
	IceStage.Visitor visitor;
	/// <summary>
	/// Reaction queued by Action and consumed once the visitor stands at its slot.
	/// </summary>
	IceStage.VisitorAction action = IceStage.VisitorAction.None;
	/// <summary>
	/// GameController time after which the queued reaction is too old to play.
	/// </summary>
	long period;
	bool quit;

	public CharacterState_Decoparts_IceStage(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_IceStage)
	{
	}

	public override void OnFinished()
	{
		playing = false;
		if (stage != null) {
			// Returns the viewing slot so another visitor can take it.
			stage.ReleaseVisitor(visitor);
		}
		SetNormalizePosition();
		base.OnFinished();
	}

	public void Action(IceStage.VisitorAction action_, long period_ = -1)
	{
		if (period_ == -1) {
			// With no deadline given, the reaction stays valid for GetAfterTime(0.5f) from now.
			period_ = GameController.GetAfterTime(0.5f);
		}
		action = action_;
		period = period_;
	}

	public void Quit()
	{
		quit = true;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		stage = (IceStage)decoparts;

		visitor = stage.AssignVisitor(character, this);
		if (visitor == null) {
			// 見る場所がない子は帰る
			PlayAnimeAsync(CharaAnime.Angry, false);		yield return null;
			QuitCurrentState();								yield return null;
		}

		// Random delay before the next spontaneous cheer, re-rolled after each cheer.
		float actionInterval = Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
		playing = true;

		while (!RequestingAbort() && !stage.IsPerformerAbort() && !quit) {
			Vector3 target = stage.GetVisitorPosition(visitor);
			// A squared distance under 0.001 (about 0.03 units) counts as having arrived.
			if ((target - GetPosition()).sqrMagnitude < 0.001f) {	// 着いているので見る
				if (action != IceStage.VisitorAction.None) {
					if (GameController.GetNowTime() < period) {
						RunAsyncAndBlockedResume(_Action());		yield return null;
					}
					// Cleared whether or not it played, so a reaction that arrived late is
					// dropped.
					action = IceStage.VisitorAction.None;
				} else if (stage.EntryPerformer) {					// 出演者の入場時は歓声
					stage.PlayCheerSE();
					// Integer Random.Range excludes the upper bound, so the cheer repeats 1 to 3
					// times.
					PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(1, 4), false);	yield return null;
				} else {
					actionInterval -= Time.deltaTime;
					// The countdown keeps running between performances, so the first cheer can
					// come as soon as one starts.
					if (stage.NowPerformance && actionInterval < 0) {
						actionInterval = Random.Range(stage.minVisitorActionInterval, stage.maxVisitorActionInterval);
						PlayAnimeAsync(CharaAnime.GladMute2, false);	yield return null;
						PlayLoop(CharaAnime.Wait);
					}
				}
				// A short random pause staggers the visitors so they do not react in lockstep.
				WaitAsync(Random.Range(0.1f, 0.4f));				yield return null;
			} else {
				// The slot position is re-read every loop, so a slot that moves is followed.
				GotoRunningLinerNoNormalize(target, false, 1.0f);	yield return null;
				SetLookDirection(stage.GetLookPoint());
				animeManager.PlayLoop(CharaAnime.Wait);
			}
		}

		playing = false;

		if (stage.IsPerformerAbort()) {
			// Values 0–79 out of 0–99, so 80 % of visitors look heartbroken and the rest angry.
			if (Random.Range(0, 100) < 80) {
				PlayAnimeAsync(CharaAnime.Heartbroken, 8, false);	yield return null;
			} else {
				PlayAnimeAsync(CharaAnime.Angry, false);			yield return null;
			}
		}

		// 近い入口から帰る
		Vector3 exitPoint = stage.TransformPoint(Util.GetNearPoint(stage.RevisionTurn(GetPosition() - stage.transform.localPosition), stage.entryPoints));
		GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);				yield return null;
	}

	IEnumerator _Action()
	{
		switch (action) {
		case IceStage.VisitorAction.Glad:
			// Plays the glad animation 2 or 3 times.
			PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(2, 4), false);	yield return null;
			break;
		case IceStage.VisitorAction.AngryOrHeartBroken:
			PlayAngryOrHeartBrokenAnimeAsync();						yield return null;
			break;
		}
		PlayLoop(CharaAnime.Wait);
	}
}
