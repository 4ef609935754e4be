/*
 * Shows a floating field message with a text and at most one of a lock, coin or ruby icon. It
 * rises from a start point to a point higher up, fading out near the end, and destroys itself
 * after three seconds. SetParam places it and picks the icon; Update drives the motion every
 * frame. Start plays a sound when the icon type is lock.
 */
using UnityEngine;

/// <summary>
/// フィールド上表示メッセージ
/// </summary>
public class FieldText : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_Offset = new Vector3(0, 1, 0);
	[SerializeField]
	private TextMeshHelper m_Text;
	[SerializeField]
	private exSprite m_LockIcon;
	[SerializeField]
	private exSprite m_CoinIcon;
	[SerializeField]
	private exSprite m_RubyIcon;
	private float m_DeltaTime = 0;
	private Vector3 m_FirstPos = new Vector3(0, 0, -40.0f);
	private Vector3 m_LastPos = new Vector3(0, 3, -40.0f);

	public enum IconType { LOCK = 1, COIN = 2, RUBY = 3, }
	private IconType m_IconType;


	private void Start()
	{
		if (m_IconType == IconType.LOCK)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Seeding, -1);
		}
	}
	private void Update()
	{
		Animate();
	}

	public void SetParam(string text, Color color, FieldText.IconType iconType, Vector3 pos)
	{
		SetParam(text, color, (int)iconType, pos);
	}

	public void SetParam(string text, Color color, int iconType, Vector3 pos)
	{
		m_Text.Color = color;
		m_Text.SetText(text);
		m_LockIcon.gameObject.SetActive(iconType == 1);
		m_CoinIcon.gameObject.SetActive(iconType == 2);
		m_RubyIcon.gameObject.SetActive(iconType == 3);
		m_IconType = (IconType)iconType;
		// The start point is the given position pushed 100 units along negative z.
		m_FirstPos = pos + new Vector3(0, 0, -100);
		// The rise is 3 units times the object's x scale; for example, a scale of 2 gives a rise
		// of 6 units.
		m_LastPos = new Vector3(m_FirstPos.x, m_FirstPos.y + 3.0f * transform.localScale.x, m_FirstPos.z);
		// Only coin and ruby messages are shifted by m_Offset, and both ends of the path move by
		// the same amount.
		if (m_IconType == IconType.COIN || m_IconType == IconType.RUBY)
		{
			m_FirstPos += m_Offset;
			m_LastPos += m_Offset;
		}
		transform.position = m_FirstPos;
	}

	private void Animate()
	{
		// Progress grows by a third of the frame time, so it reaches 1 after about 3 seconds.
		m_DeltaTime += Time.deltaTime / 3f;
		transform.position = Vector3.Lerp(m_FirstPos, m_LastPos, m_DeltaTime);
		if (m_DeltaTime > 0.7f)
		{
			// Alpha falls from 1 at progress 0.7 to 0 at progress 0.9. For example, at progress
			// 0.8 the alpha is 1 - 0.1/0.2 = 0.5.
			float a = 1 - (m_DeltaTime - 0.7f) / 0.2f;
			m_Text.SetAlpha(a);
			m_LockIcon.color = new Color(1, 1, 1, a);
			m_CoinIcon.color = new Color(1, 1, 1, a);
			m_RubyIcon.color = new Color(1, 1, 1, a);
		}
		// The object is removed once progress passes 1, about 3 seconds after it starts.
		if (m_DeltaTime > 1f)
		{
			Destroy(gameObject);
		}
	}
}
