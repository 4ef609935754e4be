/*
 * Runs a character to a point beside a wedding cake and turns it toward a look point. Twice it
 * requests the cake's heart animation for its index while playing Glad, then it walks back to the
 * entry point. OnFinished gives the stored useMask back to the cake.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_WeddingCake2 : CharacterState_DecopartsBase
{
	WeddingCake2.RoutineParam param;

	public CharacterState_Decoparts_WeddingCake2( Character chara, CharacterAnimeManager anime )
		: base(chara, anime, CharacterState.Decoparts_WeddingCake2)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null )
		{
			((WeddingCake2)decoparts).Finish( param.useMask );
		}
	}

	protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
	{
		param = (WeddingCake2.RoutineParam)_param;
		// Every point in the parameters is an offset from the cake's local position, e.g. base
		// (2,0,1) plus entryPoint (-1,0,0) gives (1,0,1).
		Vector3 basePosition  = decoparts.transform.localPosition;

		Vector3 lookPoint   = basePosition + param.lookPoint;
		Vector3 entryPoint  = basePosition + param.entryPoint;
		Vector3 actionPoint = basePosition + param.actionPoint;

		GotoRunningLinerNoNormalize(actionPoint);
		yield return null;

		SetLookDirection( lookPoint );

		animeManager.PlayLoop( CharaAnime.Wait );
		yield return null;

		// The first heart comes after a 0.5 second pause and the second after a 1 second pause,
		// with Wait looping in between.
		yield return new WaitForSeconds( 0.5f );

		( (WeddingCake2)decoparts ).RequestHeartAnimation( param.index );
		PlayAnimeAsync( CharaAnime.Glad, 4 );
		yield return null;

		animeManager.PlayLoop( CharaAnime.Wait );

		yield return new WaitForSeconds( 1f );

		( (WeddingCake2)decoparts ).RequestHeartAnimation( param.index );
		PlayAnimeAsync( CharaAnime.Glad, 4 );
		yield return null;

		base.GotoWalkLiner(entryPoint);
		yield return null;
	}
}
