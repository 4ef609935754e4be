/*
 * Keeps a shop cat idling in its wait animation, turning it to face the other way at random every
 * two seconds. GoShopCounter pushes a separate routine that runs the cat through three fixed map
 * cells to a spot just below a counter, activates the cat at the shop position manager and
 * destroys the character.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_ShopCat : CharacterStateBase
{
	public CharacterState_ShopCat(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.ShopCat, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		while (true)
		{
			// Flips only while the Wait animation is playing, so other animations are not turned
			// mid-play, with a 50 percent chance per check.
			if (UnityEngine.Random.Range(0, 100) < 50 && animeManager.CurrentAnime == CharaAnime.Wait)
			{
				character.FlipLR();
			}

			yield return new WaitForSeconds(2f);
		}
	}

	public void GoShopCounter(Vector3 counterPosition)
	{
		this.character.PushRoutine(_GoCounter(counterPosition));
	}

	// カウンターに向かうルート・ステートの直接的な呼び出し
	private IEnumerator _GoCounter(Vector3 counterPosition)
	{
		GotoRunningLiner(GetPositionByMapId(223), false);
		yield return null;

		GotoRunningLiner(GetPositionByMapId(221), false);
		yield return null;

		GotoRunningLiner(GetPositionByMapId(191), false);
		yield return null;

		// The final point sits 0.7 below the given counter position.
		GotoRunningLiner(new Vector3[] { counterPosition + new Vector3(0, -0.7f, 0) }, true, false);
		yield return null;

		OrderShopPositionManager.sInstance.ActiveCat();

		// The character is destroyed right after the counter cat is activated.
		character.Destroy();
	}
}
