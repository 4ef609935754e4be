// 魚のレアリティ。エサの出現率 (FishingBaitParam.Ratio) の添字、数値は星の数
public enum FishRare
{
	STAR1,
	STAR2,
	STAR3,
	STAR4,
	STAR5,
}
