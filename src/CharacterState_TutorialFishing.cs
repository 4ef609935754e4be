/*
 * Plays the fishing tutorial: the character runs along a route, sits with the rod, and waits for
 * StartFishing before casting. The cast throws the float at a frame callback, and when the float
 * lands the line changes to its dangling mode. The routine then waits for Reset and starts over.
 * StartFishing and Reset only set flags that Routine polls, and both flags are cleared at the
 * start of each cycle, so calls made before that point in a cycle are discarded.
 */
using System.Collections;

using UnityEngine;

public class CharacterState_TutorialFishing : CharacterStateBase
{
	public CharacterState_TutorialFishing(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.TutorialFishing, CharacterStateType.Free)
	{
	}

	public void Reset()
	{
		reset = true;
	}

	public void StartFishing()
	{
		startFishing = true;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		// The rod, line and float belong to the fishing point and are cached for _ThrowFloat.
		point = (TutorialFishingPoint)param;
		Vector3[] routes = point.Routes;
		rod = point.rod;
		line = point.line;
		fishingFloat = point.fishingFloat;

		while (true)
		{
			// 走る前に非表示wwww
			rod.gameObject.SetActive(false);
			fishingFloat.gameObject.SetActive(false);
			line.gameObject.SetActive(false);

			reset = false;
			startFishing = false;

			SetPosition(routes[0]);
			character.SetBack();
			character.SetLeft();
			GotoRunningLiner(routes, false);
			yield return null;

			character.SetFront();
			character.SetLeft();
			animeManager.PlayLoop(CharaAnime.FishWait);

			point.rod.gameObject.SetActive(true);

			// 糸を垂らす都合上、床に座っている状態で処理する必要がある
			point.rod.Setup(character);

			while (!startFishing) { yield return null; }

			// The float is thrown at point 5 of the FishingStart animation.
			CharacterAnimeManager.CALLBACK_INFO callback = new CharacterAnimeManager.CALLBACK_INFO(5, _ThrowFloat);

			rod.Mode = FishingRod.MODE.SyncObjectAnimation;
			PlayAnimeAsync(CharaAnime.FishingStart, new CharacterAnimeManager.CALLBACK_INFO[] { callback });
			yield return null;

			// 糸の描画位置などの調整
			rod.Mode = FishingRod.MODE.Fixed;
			rod.FixedBend = 0;
			animeManager.PlayLoop(CharaAnime.Fishing);

			// landing is cleared in _ThrowFloat and set by the float's landing callback.
			while (!landing) { yield return null; }
			line.Mode = FishingLine.MODE.Dangle2To1;

			while (!reset) { yield return null; }
		}
	}

	private void _OnLanding()
	{
		landing = true;
	}

	/// <summary>
	/// Resets the float and throws it from the rod tip to the fishing point converted to world
	/// space, then stretches the line from the rod tip to the float.
	/// </summary>
	private void _ThrowFloat()
	{
		fishingFloat.Reset(null);

		landing = false;
		fishingFloat.Throw(rod.GetTopPointTransform().position,
			point.transform.TransformPoint(point.fishingPoint),
			_OnLanding);
		line.Setup(character);
		line.SetBeginPoint(rod.GetTopPointTransform(), Vector3.zero);
		line.SetEndPoint(fishingFloat.transform, Vector3.zero);
		line.gameObject.SetActive(true);
		line.Mode = FishingLine.MODE.Dangle2;
	}

	private bool startFishing;

	private bool reset;

	private FishingLine line;

	private FishingRod rod;

	private Float fishingFloat;

	private TutorialFishingPoint point;

	private bool landing;
}
