/*
 * Makes a character hop into the wooden bath at one seat, sit, bounce up and hop out. It records
 * where it started, hides its shadow and takes three arcs: entry to stair, stair to a point above
 * the seat, and seat to exit. Landing spawns two ripple effects and a sound; the character sits
 * for 30 seconds and then leaves. The seat index is released through WoodBath.Finish at the end of
 * the routine, when the bath is moved, and in OnFinished, which also walks the character back
 * toward its start position.
 */
using System.Collections;

public class CharacterState_Decoparts_WoodBath : CharacterState_DecopartsBase
{
	/// <summary>
	/// Captured when the routine begins; it stays zero until then.
	/// </summary>
	UnityEngine.Vector3 defaultPosition = UnityEngine.Vector3.zero;
    /// <summary>
    /// Stays -1 until DecopartsRoutine reads the seat index from the param.
    /// </summary>
    int sitIndex = -1;

    public CharacterState_Decoparts_WoodBath(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_WoodBath)
	{
	}

	public override void OnFinished()
    {
        GotoWalkLiner(defaultPosition);
        base.OnFinished();

        ((WoodBath)decoparts).Finish(sitIndex);
    }

    /// <summary>
    /// When the bath is moved, this runs the base handling, clears the playing state, shows the
    /// shadow again and frees the seat if a bath is still attached.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        this.playing = false;
        this.animeManager.SetActiveShadow(true);

        if (decoparts != null)
        {
            (decoparts as WoodBath).Finish(sitIndex);
        }
        yield return null;
    }

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		var routineParam = param_ as WoodBath.RoutineParam;
        sitIndex = routineParam.index;
        WoodBath pool = this.decoparts as WoodBath;

		this.defaultPosition = GetPosition();
		UnityEngine.Vector3 entryPosition= this.decoparts.transform.localPosition + routineParam.entryPoint;
        UnityEngine.Vector3 stairPosition = this.decoparts.transform.localPosition + routineParam.stairPoint;
		// Sits 0.6 above the seat. The second jump lands here, and the bounce after sitting
		// returns to the same height.
		UnityEngine.Vector3 jumpPosition  = this.decoparts.transform.localPosition + routineParam.sitPoint + new UnityEngine.Vector3(0, 0.6f, 0);
        UnityEngine.Vector3 stayPosition = this.decoparts.transform.localPosition + routineParam.sitPoint;
		UnityEngine.Vector3 exitPosition  = this.decoparts.transform.localPosition + routineParam.exitPoint;
        UnityEngine.Vector3 ripplePosition = this.decoparts.transform.localPosition + routineParam.ripplePoint;
        UnityEngine.Vector3 ripplePosition1 = this.decoparts.transform.localPosition + routineParam.ripplePoint1;
        UnityEngine.GameObject rippleeffect = routineParam.ripple;
        // playing stays true and the shadow stays hidden for the whole bath, until the exit jump.
        this.playing = true;
        this.animeManager.SetActiveShadow(false);

		// The control point is the midpoint of the jump raised by two JumpVectors. For a quadratic
		// curve, the point halfway along the path then lies one JumpVector above the straight
		// line.
		var bezier = new Bezier2(entryPosition, (entryPosition+stairPosition)*0.5f + Character.JumpVector*2, stairPosition);
		// Faces right-back when the stair lies to the right of the entry, otherwise left-back.
		Character.DIRECTION EntryDirection = ((entryPosition.x < stairPosition.x) ? Character.DIRECTION.RightBack : Character.DIRECTION.LeftBack);
		character.Direction = EntryDirection;

		// Jump1 is played to completion in place; only Jump2 moves the character along the arc.
		animeManager.Play(CharaAnime.Jump1);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
		
		animeManager.Play(CharaAnime.Jump2);
		float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float t    = 0;
        while (animeManager.IsPlaying())
        {
			// p is sampled before t advances, so the first frame starts exactly at the arc start.
			// Movement lasts only while Jump2 is playing, so p reaches 1 only if the animation
			// runs for at least its reported length.
			float p = UnityEngine.Mathf.Clamp01(t / time);
			this.SetPosition(bezier.GetPointAtTime(p));
            t += UnityEngine.Time.deltaTime;
            yield return null;
        }

		bezier = new Bezier2(stairPosition, (stairPosition+jumpPosition)*0.5f + Character.JumpVector*2, jumpPosition);

		animeManager.Play(CharaAnime.Jump1);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
		
		animeManager.Play(CharaAnime.Jump2);
		time = animeManager.GetAnimeLength(CharaAnime.Jump2);
		t    = 0;
        while (animeManager.IsPlaying())
        {
			float p = UnityEngine.Mathf.Clamp01(t / time);
			this.SetPosition(bezier.GetPointAtTime(p));
            t += UnityEngine.Time.deltaTime;
            yield return null;
        }

        //波紋の設置
        UnityEngine.GameObject ripple;
        // Two ripple instances are parented to the bath and placed at the two ripple points, which
        // are computed from the bath's local position but assigned as world positions.
        ripple = UnityEngine.Object.Instantiate(rippleeffect) as UnityEngine.GameObject;
        UnityEngine.GameObject ripple1;
        ripple1 = UnityEngine.Object.Instantiate(rippleeffect) as UnityEngine.GameObject;
        ripple.SetParent(this.decoparts.transform);
        ripple1.SetParent(this.decoparts.transform);
        ripple.transform.position = ripplePosition;
        ripple1.transform.position = ripplePosition1;
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);

        // Snaps onto the landing point before Jump3, whatever point the arc stopped at.
        SetPosition(jumpPosition);
		animeManager.Play(CharaAnime.Jump3);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }

        this.playing = true;
		Character.DIRECTION SitDirection = Character.DIRECTION.Left;
		// Seat 2 faces the other way from every other seat. For example, with the entry left of
		// the seat, seat 2 faces Right and the others face Left.
		if (sitIndex == 2)
		{
			SitDirection = ((entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		}
		else
		{
			SitDirection = ((entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		}
		character.Direction = SitDirection;
		animeManager.Play(CharaAnime.Sitdown);
		// Holds the character on the seat for a fixed 30 seconds, resetting its position every
		// frame.
		character.transform.position = stayPosition;
        for (float sitElapsed = 0.0f, sitDuration = 30; sitElapsed < sitDuration; )
        {
            sitElapsed += UnityEngine.Time.deltaTime;
			SetPosition(stayPosition);
            yield return null;
        }
		animeManager.PlayLoop(CharaAnime.Sit);
        yield return null;
        //弾力で跳ね上がる表現
        if (sitIndex == 2)
        {
            character.Direction = ((entryPosition.x < jumpPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
        }
		// Pops up to the jump height for the bounce, then stands up and plays FarmCare before
		// leaving.
		this.SetPosition(stayPosition + new UnityEngine.Vector3(0f, 0.6f, 0f));
		animeManager.Play(CharaAnime.Situp);
        yield return null;
		this.PlayAnimeAsync(CharaAnime.FarmCare);
		yield return null;
        this.playing = false;
        yield return null;

        // The exit arc starts from the point above the seat, not from the seat itself.
        bezier = new Bezier2(jumpPosition, (jumpPosition+exitPosition)*0.5f + Character.JumpVector*2, exitPosition);

		animeManager.Play(CharaAnime.Jump1);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
		
		animeManager.Play(CharaAnime.Jump2);
		time = animeManager.GetAnimeLength(CharaAnime.Jump2);
		t = 0;
        while (animeManager.IsPlaying())
        {
			float p = UnityEngine.Mathf.Clamp01(t / time);
			this.SetPosition(bezier.GetPointAtTime(p));
            t += UnityEngine.Time.deltaTime;
            yield return null;
        }

		// Snaps onto the exit point before the landing animation.
		SetPosition(exitPosition);
		animeManager.Play(CharaAnime.Jump3);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }

        yield return null;
        this.playing = false;
        // 終わりの合図
        if(this.decoparts != null) {
            (this.decoparts as WoodBath).Finish(sitIndex);
        }

        this.animeManager.SetActiveShadow(true);
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
	}
}
