// The fishing part of the game scene: the fishing point and its broken one, the bait, the fight and the result.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Fishing(SceneBuilder b, GameObject island, GameObject ui)
	{
		GameObject locater = b.Obj("FishingPointLocater", island.transform);
		// The fishing point stands at the sea to the left of the fields.
		locater.transform.position = new Vector3(-37f, -8f, -17f);
		GameObject point = b.Obj("FishingPoint", locater.transform, typeof(FishingPoint));
		b.Obj("Signboard", point.transform, typeof(SignboardController));
		b.Obj("SeaCollider", point.transform);
		b.Obj("RodBox", point.transform, typeof(FishingRodBox));
		// The bait bucket of the fishing point: touching it opens the bait popup.
		GameObject bucket = b.Obj("Bucket", point.transform, typeof(BoxCollider), typeof(ButtonOnGame));
		bucket.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		SceneBuilder.Set(bucket.GetComponent<ButtonOnGame>(), "callbackObject", point);
		SceneBuilder.Set(bucket.GetComponent<ButtonOnGame>(), "method", "TapBucket");
		bucket.GetComponent<ButtonOnGame>().touchType = ButtonOnGame.TouchType.Begin;
		b.Obj("FISHBAITFACTORY", point.transform, typeof(ProcessingFacilityManager), typeof(ObjectManager));
		// Until it is rebuilt, the broken fishing point stands there instead: touching it calls its OnTap.
		GameObject broken = b.Obj("BrokenFishingPoint", locater.transform, typeof(ExtendBuildingObject), typeof(BrokenFishingObject),
			typeof(BoxCollider), typeof(ButtonOnGame));
		broken.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		SceneBuilder.Set(broken.GetComponent<ButtonOnGame>(), "callbackObject", broken);
		SceneBuilder.Set(broken.GetComponent<ButtonOnGame>(), "method", "OnTap");
		broken.GetComponent<ButtonOnGame>().touchType = ButtonOnGame.TouchType.Begin;

		Paths(b, ui.transform, "UIFishingFight/FishGauge/CatIcon", "UIFishingFight/FishGauge/MeterInner",
			"UIFishingFight/FishingExp/FishIcon", "UIFishingResult/Achieve_1", "UIFishingResult/Achieve_2", "UIFishingResult/Achieve_3",
			"UIFishingResult/AchieveDetail_1", "UIFishingResult/AchieveDetail_2", "UIFishingResult/AchieveDetail_3", "UIFishingResult/AchieveText",
			"UIFishingResult/AnimIcon", "UIFishingResult/Bg", "UIFishingResult/ClearText", "UIFishingResult/ClearText_us",
			"UIFishingResult/DetailContents/FishName", "UIFishingResult/DetailContents/Stars", "UIFishingResult/Light", "UIFishingResult/PhotoContents/Get",
			"UIFishingResult/PhotoContents/New", "UIFishingResult/PhotoContents/Photo/Fish", "UIFishingResult/RareLight",
			"UIFishingResult/RecordSizeBaseText/RecordSizeText", "UIFishingResult/ShutterEntryPoint");
		Transform fishingFloat = b.Obj("Float", point.transform, typeof(Float)).transform;
		Paths(b, fishingFloat, "image", "water");
		SceneBuilder.Set(point.GetComponent<FishingPoint>(), "fishingFloat", fishingFloat.GetComponent<Float>());
		GameObject rods = b.Obj("FishingRodPopUp", ui.transform, typeof(FishingRodDialog));
		Paths(b, rods.transform, "Menu/FrontPage", "Menu/DegPage", "Menu/AddPage", "Info/BrokenText", "Info/Count/CounterFont", "Info/EquipButton/Text",
			"Info/RepairButton", "Info/RepairTime/CounterFont", "Info/Status", "Info/TimeMeter/MeterBtm/Count", "Info/TimeMeter/MeterBtm/MeterMid",
			"Info/TimeMeter/ShortTimeBtn/RubyBase/Number");
	}

	static void FishingWired(SceneBuilder b, GameObject island, GameObject ui)
	{
	}
}
