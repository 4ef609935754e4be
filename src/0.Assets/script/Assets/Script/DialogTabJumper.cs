/*
 * A tab button that scrolls a dialog to a target transform and stays dimmed, with its collider
 * disabled, until the player reaches m_UnlockLevel. Update restyles it only when the player level
 * differs from the cached value, so the work happens once per level change.
 */
using UnityEngine;

public class DialogTabJumper : MonoBehaviour
{
	[SerializeField]
	private DialogBase m_TargetDialog;

	[SerializeField]
	private Transform m_TargetTransform;

	[SerializeField]
	private float m_Offset;

	[SerializeField]
	private int m_UnlockLevel;

	[SerializeField]
	private exSprite[] m_Sprites;

	/// <summary>
	/// Alpha is given on a 0–255 scale and divided by 255 when applied, so 125 becomes about 0.49.
	/// </summary>
	[SerializeField]
	private float m_DisableAlpha = 125;

	[SerializeField]
	private float m_EnableAlpha = 255;

	[SerializeField]
	private TextMeshHelper m_Text;

	[SerializeField]
	private BoxCollider m_Collider;

	private int m_CachedCurrentLevel;

	private void Update()
	{
		if (m_CachedCurrentLevel != PlayerController.GetLevel())
		{
			m_CachedCurrentLevel = PlayerController.GetLevel();

			foreach (exSprite sprite in m_Sprites)
			{
				Color cachedColor = sprite.color;
				sprite.color = IsEnableButton() ? new Color(cachedColor.r, cachedColor.g, cachedColor.b, m_EnableAlpha / 255f) : new Color(cachedColor.r, cachedColor.g, cachedColor.b, m_DisableAlpha / 255f);
			}
			Color color = m_Text.Color;
			m_Text.SetColor(IsEnableButton() ?  new Color(color.r, color.g, color.b, 255) : new Color(color.r, color.g, color.b, m_DisableAlpha / 255f));
			m_Collider.enabled = IsEnableButton();
		}
	}

	/// <summary>
	/// This method is private, so it is reached only through a name-based call such as SendMessage.
	/// </summary>
	private void ButtonReleased()
	{
		RequestAutoScroll();
	}

	public void RequestAutoScroll()
	{
		m_TargetDialog.StartAutoScroll(m_TargetTransform.position, m_Offset, () => { });
	}

	private bool IsEnableButton()
	{
		return m_UnlockLevel <= PlayerController.GetLevel();
	}
}
