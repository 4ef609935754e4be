/*
 * Checks a catch record against a fish's three achievement slots and gives display text for each
 * slot. Only slots still in the NON state are tested, so a completed slot is never re-tested.
 */
using UnityEngine;

public class FishingAchievement : MonoBehaviour {
	/// <summary>
	/// The record is returned with any newly completed states, so callers should use the returned
	/// value.
	/// </summary>
	public static FishingModel.FishRecord CheckAchievement(FishingModel.FishRecord record, FishListParam.InnerClass fishInfo, ItemList equipRod, int missCount){
		if (record.achieve1_state == (int)FishingModel.FishRecord.AchievementState.NON) {
			record.achieve1_state = _CheckAchievement(record, fishInfo.Achieve1, fishInfo.Achieve1Value, equipRod, missCount);
		}
		if (record.achieve2_state == (int)FishingModel.FishRecord.AchievementState.NON) {
			record.achieve2_state = _CheckAchievement(record, fishInfo.Achieve2, fishInfo.Achieve2Value, equipRod, missCount);
		}
		if (record.achieve3_state == (int)FishingModel.FishRecord.AchievementState.NON) {
			record.achieve3_state = _CheckAchievement(record, fishInfo.Achieve3, fishInfo.Achieve3Value, equipRod, missCount);
		}

		return record;
	}

	/// <summary>
	/// targetValue is text whose meaning depends on type: a size, a count or an item name.
	/// int.Parse and float.Parse throw on malformed text. Unrecognised types and unmet conditions
	/// both give NON.
	/// </summary>
	private static int _CheckAchievement(FishingModel.FishRecord record, FishingAchievementType type, string targetValue, ItemList equipRod, int missCount){
		switch (type) {
		case FishingAchievementType.SCALE:
			if (record.size >= float.Parse(targetValue))
				return (int)FishingModel.FishRecord.AchievementState.COMPLATE;
			break;
		case FishingAchievementType.COUNT:
			if (record.count >= int.Parse(targetValue))
				return (int)FishingModel.FishRecord.AchievementState.COMPLATE;
			break;
		case FishingAchievementType.ROD:
			if (equipRod == GameController.GetItemNameByName(targetValue))
				return (int)FishingModel.FishRecord.AchievementState.COMPLATE;
			break;
		case FishingAchievementType.NOMISS:
			if (missCount == 0)
				return (int)FishingModel.FishRecord.AchievementState.COMPLATE;
			break;
		}

		return (int)FishingModel.FishRecord.AchievementState.NON;
	}

	/// <summary>
	/// Any achieveNum other than 1 or 2 reads slot 3. An unrecognised type falls back to the
	/// question-mark string.
	/// </summary>
	public static string GetAchievementText(ItemList fish, int achieveNum){
		var fishInfo = FishingController.GetFishParam(fish);
		var achieve = (achieveNum == 1) ? fishInfo.Achieve1 : (achieveNum == 2) ? fishInfo.Achieve2 : fishInfo.Achieve3;
		var achieveValue = (achieveNum == 1) ? fishInfo.Achieve1Value : (achieveNum == 2) ? fishInfo.Achieve2Value : fishInfo.Achieve3Value;

		switch (achieve) {
		case FishingAchievementType.SCALE:
			return string.Format(GameString.GetString("FISHING_ACHIEVE_1"), string.Format(GameString.GetString("Centimeter"), achieveValue));
		case FishingAchievementType.COUNT:
			return string.Format(GameString.GetString("FISHING_ACHIEVE_2"), achieveValue);
		case FishingAchievementType.ROD:
			return string.Format(GameString.GetString("FISHING_ACHIEVE_3"), GameString.GetString(achieveValue));
		case FishingAchievementType.NOMISS:
			return GameString.GetString("FISHING_ACHIEVE_4");
		}

		return GameString.GetString("QuestionMark_3");
	}
}
