/*
 * Sends a character through one visit to a spa decoration. DecopartsRoutine turns the entry,
 * pre-action and action offsets into positions relative to the decoration's local position. If
 * neither the dag nor the rice object is active, it starts one or both of their animations by
 * weighted chance and hands them to _AnimationWait, which switches each to "Spa_common" once its
 * intro clip stops. The character then performs one of four action types (Sleep, Jump, SitBack,
 * SitFront) and walks back to the entry point. In the Jump action it may hop in repeated rounds,
 * and each hop spawns a pair of ripples through InstantiateRippleBesideNyanko. OnFinished restores
 * the shadow and passes routineParam.useFlag to Spa.Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Spa : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept as a field so OnFinished can pass its useFlag on.
	/// </summary>
	Spa.RoutineParam routineParam;
	
	public CharacterState_Decoparts_Spa( Character chara, CharacterAnimeManager anime )
	: base( chara, anime, CharacterState.Decoparts_Spa )
	{
		
	}
    
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if( decoparts != null ) {
			((Spa)decoparts).Finish(routineParam.useFlag);
		}
	}
	
	/// <summary>
	/// Callers pass dag, rice or both. When both are given, it waits until neither intro is playing
	/// and then switches both in the same frame.
	/// </summary>
	IEnumerator _AnimationWait(GameObject dag, GameObject rice)
	{
		if(dag != null && rice == null){
			while( dag.animation.IsPlaying("Spa_dag" ) )
			{
				yield return null;
			}
			dag.animation.Play("Spa_common");
		}else if(dag == null && rice != null){
			while( rice.animation.IsPlaying("Spa_rice") )
			{
				yield return null;
			}
			rice.animation.Play("Spa_common");
		}else{
			while( dag.animation.IsPlaying("Spa_dag") || rice.animation.IsPlaying("Spa_rice") )
			{
				yield return null;
			}
			dag.animation.Play("Spa_common");
			rice.animation.Play("Spa_common");
		}
	}
	
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		routineParam = (Spa.RoutineParam)param_;
		
		Vector3 basePosition = decoparts.transform.localPosition;
		Spa spa = decoparts.GetComponent<Spa>();
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 prePosition = basePosition + routineParam.preactionPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		/*2015_12_18 最初の一度だけアニメーションを再生する*/
		if(!spa.dag.activeSelf && !spa.rice.activeSelf)
		{
			// Random.value is in [0,1], so these weights are fractions. For example, with
			// dagParsent 0.3 and riceParsent 0.3, a roll of 0.2 plays dag only, 0.5 plays rice
			// only and 0.8 plays both.
			float random = UnityEngine.Random.value;
			if(random < routineParam.dagParsent){
				spa.DagAnimationPlay();
				RunAsyncAndBlockedResume(_AnimationWait(spa.dag,null));
			}else if(random < (routineParam.dagParsent + routineParam.riceParsent)){
				spa.RiceAnimationPlay();
				RunAsyncAndBlockedResume(_AnimationWait(null,spa.rice));
			}else{
				spa.DagAnimationPlay();
				spa.RiceAnimationPlay();
				RunAsyncAndBlockedResume(_AnimationWait(spa.dag,spa.rice));
			}
		}
		HideShadow();
		// Sleep walks to the action point, then loops Sleeping for a random number of seconds.
		// Elapsed time is summed from Time.deltaTime and checked against an abort request every
		// frame.
		if (routineParam.actionType == Spa.ActionType.Sleep) {
			GotoWalkLinerNoNormalize (toPosition);
			yield return null;
			SetLookDirection (toPosition);
			PlayAnimeAsync (CharaAnime.SleepBegin);
			yield return null;
			animeManager.PlayLoop (CharaAnime.Sleeping);
			float	t = 0f;
			float	limit = UnityEngine.Random.Range (routineParam.minSleepTime, routineParam.maxSleepTime);
			while (t < limit) {
				if (RequestingAbort ()) {
					break;
				}
				t += Time.deltaTime;
				yield return null;
			}
			PlayAnimeAsync (CharaAnime.SleepEnd);
			yield return null;
		} else if (routineParam.actionType == Spa.ActionType.Jump) {
			SetLookDirection (toPosition);
			PlayJumpMotionAsync (prePosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
			// standParsent is a fraction chance of hop rounds. Otherwise the else branch runs the
			// plain sit sequence.
			if (UnityEngine.Random.value < routineParam.standParsent) {
                int term_count = 0;
                // The int Range excludes its maximum. For example, min 1 and max 3 give 1 or 2
                // rounds, and equal bounds return that value.
                int term_playCount = UnityEngine.Random.Range(routineParam.minTermCount, routineParam.maxTermCount);
                while (term_count < term_playCount && !RequestingAbort())
                {
                    int count = 0;
                    // Holds the hop count that last spawned ripples. Frame index 6 can stay
                    // current for several updates, so comparing with count allows only one ripple
                    // pair per hop.
                    int lastRippleCount = -1;//波紋の重複防止
                    int playCount = UnityEngine.Random.Range(routineParam.minJumpCount, routineParam.maxJumpCount);
                    while (count < playCount && !RequestingAbort())
                    {
                        UnityEngine.Debug.Log("count:" + count);
                        UnityEngine.Debug.Log("playCount:" + playCount);

                        SetDirection(false);
                        character.SetFront();
                        animeManager.Play(CharaAnime.GladMute);

                        exSpriteAnimation exanime = animeManager.exSpriteAnime;
                        while (animeManager.IsPlaying())
                        {
                            if (exanime.GetCurFrameIndex() == 6 && lastRippleCount != count)
                            {
                                InstantiateRippleBesideNyanko(spa, routineParam.ripple,this.character.transform.position);
                                lastRippleCount = count;
                            }
                            yield return null;
                        }
                        count++;
                        yield return null;
                    }
                    // One Wait animation plays out between rounds.
                    animeManager.Play(CharaAnime.Wait);
                    while (animeManager.IsPlaying())
                    {
                        yield return null;
                    }
                    term_count++;
                    yield return null;
                }
			    // After the hops there is an 80% chance to half-sit, sit and stand before jumping
			    // back out.
			    if (UnityEngine.Random.value < 0.8f) {
				    PlayAnimeAsync (CharaAnime.HalfSitting);
				    yield return null;
				    // This wait ignores abort requests, unlike the sit wait two steps later.
				    WaitForSecond (UnityEngine.Random.Range (routineParam.minEnduranceTime, routineParam.maxEnduranceTime));
				    yield return null;
				    // The character snaps to the action point before Sitdown so the sit animation
				    // starts there.
				    SetPosition (toPosition);
				    PlayAnimeAndMoveAsync (CharaAnime.Sitdown, toPosition, animeManager.GetAnimeLength (CharaAnime.Sitdown));
				    yield return null;
				    animeManager.Play (CharaAnime.Sit);
				    WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (routineParam.minSitTime, routineParam.maxSitTime));
				    yield return null;
				    PlayAnimeAndMoveAsync (CharaAnime.Situp, toPosition, animeManager.GetAnimeLength (CharaAnime.Situp));
				    yield return null;
			    }
			    SetLookDirection (fromPosition);
			    PlayJumpMotionAsync (fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			    yield return null;
			} else {
				PlayAnimeAsync (CharaAnime.HalfSitting);
				yield return null;
				WaitForSecond (UnityEngine.Random.Range (routineParam.minEnduranceTime, routineParam.maxEnduranceTime));
				yield return null;
				SetPosition (toPosition);
				PlayAnimeAndMoveAsync (CharaAnime.Sitdown, toPosition, animeManager.GetAnimeLength (CharaAnime.Sitdown));
				yield return null;
				animeManager.Play (CharaAnime.Sit);
				WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (routineParam.minSitTime, routineParam.maxSitTime));
				yield return null;
				PlayAnimeAndMoveAsync (CharaAnime.Situp, toPosition, animeManager.GetAnimeLength (CharaAnime.Situp));
				yield return null;
				SetLookDirection (fromPosition);
				PlayJumpMotionAsync (fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}
		} else if (routineParam.actionType == Spa.ActionType.SitBack) {
			// Faces the decoration's centre for left/right, then forces the back-facing
			// Sitdown2/Sit2/Situp2 set.
			SetLookDirection (decoparts.GetCenter ());
			character.SetBack ();
			SetPosition (toPosition);
			PlayAnimeAndMoveAsync (CharaAnime.Sitdown2, toPosition, animeManager.GetAnimeLength (CharaAnime.Sitdown2));
			yield return null;
			animeManager.Play (CharaAnime.Sit2);
			WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
			PlayAnimeAndMoveAsync (CharaAnime.Situp2, toPosition, animeManager.GetAnimeLength (CharaAnime.Situp2));
			yield return null;
		} else if (routineParam.actionType == Spa.ActionType.SitFront) {
			SetLookDirection (decoparts.GetCenter ());
			character.SetFront ();
			SetPosition (toPosition);
			PlayAnimeAndMoveAsync (CharaAnime.Sitdown, toPosition, animeManager.GetAnimeLength (CharaAnime.Sitdown));
			yield return null;
			animeManager.Play (CharaAnime.Sit);
			WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
			PlayAnimeAndMoveAsync (CharaAnime.Situp, toPosition, animeManager.GetAnimeLength (CharaAnime.Situp));
			yield return null;
		}
		// Every action type ends here, and so does an unmatched one.
		RestoreShadow();
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
	/// <summary>
	/// Creates two copies of the ripple prefab under the decoration, 0.5 units left and right of
	/// the character's world position, and plays the ripple sound once per pair. spa is used only
	/// for the sound.
	/// </summary>
	private void InstantiateRippleBesideNyanko(Spa spa,GameObject rippleeffect,Vector3 nyankoPosition)
	{
		GameObject rippleL = (GameObject)GameObject.Instantiate(rippleeffect);
		GameObject rippleR = (GameObject)GameObject.Instantiate(rippleeffect);
		rippleL.SetParent(decoparts.transform);
		rippleR.SetParent(decoparts.transform);
		rippleL.transform.position = nyankoPosition + new Vector3(-0.5f,0,0);
		rippleR.transform.position = nyankoPosition + new Vector3(0.5f,0,0);
		spa.PlayRippleSound();
	}
}
