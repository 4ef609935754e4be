using UnityEngine;

/// <summary>
/// 猫の見た目の部位 (頭・目・口・特別) 一つ分。出る確率・性別と、猫本体のアニメーションへの追従。
/// </summary>
public class CatOptionManager : MonoBehaviour
{
	public enum PartType
	{
		HEAD,
		EYE,
		MOUTH,
		SPECIAL,
	}

	public PartType m_OptionType = PartType.HEAD;
	// 選ばれる重み (同じ種類の部位の中で)
	public float m_PartRate = 0f;
	// 0: 両方, 1: オス, 2: メス
	public int m_PartSexType = 0;
	// SPECIAL の部位を表示するか
	public bool m_ViewSpecialFlag = false;

	// 猫本体と同じ名前のアニメーションがあれば再生する
	public void SetAnimation(bool isFront, string animationName)
	{
		exSpriteAnimation anime = GetComponent<exSpriteAnimation>();
		if (anime != null && anime.GetAnimation(animationName) != null) {
			anime.Play(animationName);
		}
	}
}
