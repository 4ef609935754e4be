/*
 * Runs the fishing tutorial: repair the broken fishing point, receive a rod and bait, cast, summon
 * a cat and fight a fish. Static flags set by the On* hooks from fishing code are polled in Update
 * for the current Progress, which follows StateList order. Camera tracking and disabled touch
 * begun in FOCUS_CAT last until the cat arrives.
 */
using UnityEngine;

public class Tutorial_LetsFishing : TutorialBase2<Tutorial_LetsFishing>
{
	public enum StateList
	{
		SPEECH17,
		WAIT_TAP_BROKEN_FISH_POINT,
		WAIT_REPAIR_BROKEN_FISH_POINT,
		SPEECH18,
		HOW_TO_DIALOG,
		WAIT_TAP_FISH_POINT,
		WAIT_TAP_BAIT,
		WAIT_SUMMON_CAT,
		FOCUS_CAT,
		FIGHT_FISH_DIALOG,
		WAIT_TAP_SEA
	}

	/// <summary>
	/// Static, so these flags are shared by all instances and only set to true in this class.
	/// </summary>
	private static bool HasTappedBrokenFishPoint = false;

	private static bool HasTappedFishPoint;

	private static bool HasTappedBait;

	private static bool HasSummonedCat;

	private static bool HasArrivedCat;

	private static bool HasTappedSea;

	public void SPEECH17()
	{
		Speech(Tutorial.SpeechCatType.AKINDO, 17);
	}

	public void WAIT_TAP_BROKEN_FISH_POINT()
	{
		SaveProgress();
		Transform transform = GameObject.Find("Game").transform.FindChild("FishingPointLocater/BrokenFishingPoint");
		GameCamera.Move(transform.position);
		Vector3 position = new Vector3(0f, 3f, -1f);
		line.ActiveGameArrow(position, transform);
	}

	public void WAIT_REPAIR_BROKEN_FISH_POINT()
	{
		SaveProgress();
	}

	public void SPEECH18()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 18);
	}

	public void HOW_TO_DIALOG()
	{
		OpenDialog("FISHINGTUTORIALTITLE1", "FISHINGTUTORIALCOMMENT1", line.Controller.m_animeHowToFishingPrefab, "Tutorial_HowToFishing");
	}

	public void WAIT_TAP_FISH_POINT()
	{
		SaveProgress();
		Transform transform = GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint");
		// The camera centres 7.5 units left of and 3 units above the point, and the arrow sits at
		// a matching offset.
		Vector3 position = transform.position + new Vector3(-7.5f, 3f, 0f);
		GameCamera.Move(position);
		Vector3 position2 = new Vector3(-7f, 3.5f, -1f);
		line.ActiveGameArrow(position2, transform);
	}

	public void WAIT_TAP_BAIT()
	{
		Vector3 position = new Vector3(0f, 110f, -5f);
		// The arrow points 110 UI units above the first bait slot in the fishing popup; the tap is
		// reported through OnTapBait.
		line.ActiveUIArrow(position, GameObject.Find("UI").transform.FindChild("FishingPopUp/SizeLocater/FISHBAIT1"));
	}

	public void WAIT_SUMMON_CAT()
	{
	}

	public void FOCUS_CAT()
	{
		// With no cat at the fishing point, the focus step is skipped rather than tracking
		// nothing.
		Character cat = FishingController.sInstance.m_FishingPoint.cat;
		if (cat != null)
		{
			GameCamera.StartTracking(cat.transform, Vector2.zero);
			TouchController.m_TouchableFlag = false;
		}
		else
		{
			NextTutorial(0f);
		}
	}

	public void FIGHT_FISH_DIALOG()
	{
		OpenDialog("FISHINGBATTLETUTORIALTITLE1", string.Empty, line.Controller.m_animeFightFishPrefab, "Tutorial_FightFish", false);
	}

	public void WAIT_TAP_SEA()
	{
		Transform transform = GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint/SeaCollider");
		Vector3 position = new Vector3(0f, 2f, -1f);
		line.ActiveGameArrow(position, transform);
	}

	protected override void Update()
	{
		base.Update();
		switch (Progress)
		{
		case 1:
			// Tapping is not required if the point is already extended, e.g. on resume after the
			// repair.
			if (HasTappedBrokenFishPoint || FishingController.sInstance.HasExtended())
			{
				NextTutorial(0f);
			}
			break;
		case 2:
			if (FishingController.sInstance.HasExtended())
			{
				NextTutorial(0f);
				// Grants the tutorial rod, buying it first if the rod list has no entry under its
				// name, marks it tapped and equips it, then adds the tutorial bait count.
				if (!FishingController.sInstance.m_RodList.ContainsKey(FishingController.sInstance.m_TutorialParam.PresentRod.ToString()))
				{
					FishingController.BuyRod(FishingController.sInstance.m_TutorialParam.PresentRod.ToString());
				}
				FishingController.sInstance.m_RodList[FishingController.sInstance.m_TutorialParam.PresentRod.ToString()].hasTapped = true;
				FishingController.EquipRod(FishingController.sInstance.m_TutorialParam.PresentRod);
				PlayerController.AddItemCount(FishingController.sInstance.m_TutorialParam.PresentBait, FishingController.sInstance.m_TutorialParam.PresentBaitNum);
			}
			break;
		case 5:
			if (HasTappedFishPoint)
			{
				NextTutorial(0f);
			}
			break;
		case 6:
			if (HasTappedBait)
			{
				NextTutorial(0f);
			}
			break;
		case 7:
			if (HasSummonedCat)
			{
				NextTutorial(0f);
			}
			break;
		case 8:
			if (HasArrivedCat)
			{
				// Restores touch and ends the tracking started in FOCUS_CAT.
				TouchController.m_TouchableFlag = true;
				GameCamera.StopTracking();
				NextTutorial(0f);
			}
			break;
		case 10:
			if (HasTappedSea)
			{
				NextTutorial(0f);
			}
			break;
		}
	}

	public static void OnTapBrokenFishPoint()
	{
		HasTappedBrokenFishPoint = true;
	}

	public static void OnTapFishPoint()
	{
		HasTappedFishPoint = true;
	}

	public static void OnTapBait()
	{
		HasTappedBait = true;
	}

	public static void OnSummonedCat()
	{
		HasSummonedCat = true;
	}

	public static void OnArrivedCat()
	{
		HasArrivedCat = true;
	}

	public static void OnTapSea()
	{
		HasTappedSea = true;
	}
}
