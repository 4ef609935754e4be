/// <summary>
/// ハロウィンの家2（DecoHouse と同じく出入りし、中にいる間は明かりを灯す）
/// </summary>
public class HalloweenHouse2 : DecoHouse
{
	HalloweenHouse2()
	{
		// Characters that enter this house switch to the HalloweenHouse2 state instead of the
		// DecoHouse default.
		changeState = CharacterState.Decoparts_HalloweenHouse2;
	}

	public void SetLight(bool on)
	{
		// Does nothing unless both window objects are assigned; otherwise exactly one is shown.
		if (m_LightDownWindow != null && m_LightUpWindow != null) {
			m_LightUpWindow.SetActive(on);
			m_LightDownWindow.SetActive(!on);
		}
	}
}
