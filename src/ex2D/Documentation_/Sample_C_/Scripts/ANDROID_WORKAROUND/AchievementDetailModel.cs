/*
 * One achievement's id, name, 64-bit current and target counts, and unlock flag.
 */
using System;

[Serializable]
public class AchievementDetailModel  {
	public int		m_ID;
	public string	m_Name;
	public Int64	m_Count;
	public Int64	m_TargetCount;
	public bool		m_HasUnlocked;
}
