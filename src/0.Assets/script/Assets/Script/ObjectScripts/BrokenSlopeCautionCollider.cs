/*
 * Gives the slope's caution text and icon count by player level. Below m_UnlockLevel, for example
 * level 35 under 40, it returns FIELDCAUTION0 filled with the level and a count of 1. Otherwise it
 * returns FIELDCAUTION2 and -1.
 */
using UnityEngine;

public class BrokenSlopeCautionCollider : MonoBehaviour
{

	[SerializeField]
	private int m_UnlockLevel = 40;

	public string GetCautionText()
	{
		if (m_UnlockLevel <= PlayerController.sInstance.m_Level)
		{
			return GameString.GetString("FIELDCAUTION2");
		}
		return string.Format(GameString.GetString("FIELDCAUTION0"), m_UnlockLevel);
	}

	public int GetCautionIconCount()
	{
		if (m_UnlockLevel <= PlayerController.sInstance.m_Level)
		{
			return -1;
		}
		return 1;
	}
}
