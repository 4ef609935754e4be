/*
 * A coroutine state that registers the cat with its fishing point, runs toward the route point and
 * then straight to the watch position, where it faces offset.direction. Until Abort is called, it
 * plays the glad or glad-pose anime each frame while StartGlad is in effect. Otherwise it keeps
 * turning toward the point's watch point and loops Wait. After Abort it walks back to the route
 * point, and OnFinished unregisters it from the fishing point.
 */
using UnityEngine;
using System.Collections;

// 釣りを見物する猫: 見物位置まで行き、釣り場を眺め、釣れたら喜ぶ
public class CharacterState_WatchFishing : CharacterStateBase
{
	public class WatchFishingInitOffset_t
	{
		public Vector3 position;
		public Vector3 route;
		public Character.DIRECTION direction;
		public FishingPoint fishingPoint;
	}

	private WatchFishingInitOffset_t offset;
	private bool glad;
	private bool superGlad;
	private bool abort;

	public CharacterState_WatchFishing(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.WatchFishing, CharacterStateType.Play)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		offset = (WatchFishingInitOffset_t)param;
		offset.fishingPoint.RegisterWatcher(this);

		GotoRunning(MapController.GetNearMapId(offset.route));
		yield return null;
		GotoRunningLiner(new Vector3[] { offset.route, offset.position });
		yield return null;
		character.Direction = offset.direction;

		while (!abort)
		{
			if (glad)
			{
				PlayAnimeAsync(superGlad ? CharaAnime.GladPose : CharaAnime.Glad);
			}
			else
			{
				SetLookDirectionLR(offset.fishingPoint.GetWatchPoint());
				animeManager.PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}

		GotoWalkLiner(offset.route);
		yield return null;
	}

	public override void OnFinished()
	{
		offset.fishingPoint.UnregisterWatcher(this);
	}

	public void StartGlad(bool super)
	{
		glad = true;
		superGlad = super;
	}

	public void EndGlad()
	{
		glad = false;
	}

	public void Abort()
	{
		abort = true;
	}
}
