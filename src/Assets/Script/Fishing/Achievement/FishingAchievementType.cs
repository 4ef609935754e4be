// 魚の実績の種類 (FISHING_ACHIEVE_1..4 の順)。NONEは実績なし
public enum FishingAchievementType
{
	NONE,
	SCALE,
	COUNT,
	ROD,
	NOMISS,
}
