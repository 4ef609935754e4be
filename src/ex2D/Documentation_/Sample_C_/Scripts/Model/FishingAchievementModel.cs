/*
 * Fishing achievement reply: an accept count plus three achievement values.
 */
using System;

[Serializable]
public class FishingAchievementModel : BaseModel<FishingAchievementModel> {
	public int acceptCount;
	public int achieve1;
	public int achieve2;
	public int achieve3;
}
