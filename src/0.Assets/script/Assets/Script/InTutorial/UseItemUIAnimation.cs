/*
 * Plays a seeding sound, then slides its sprite from local y 100 to 0 while fading it out, and
 * destroys itself.
 */
using UnityEngine;

/// <summary>
/// アイテムが使用中に可視化するアニメーション設定 ( 主にバック系　UI　で使用　... データは保存しないので注意 )
/// </summary>
public class UseItemUIAnimation : MonoBehaviour
{
	private float m_DeltaTime = 0.0f;
	private exSprite m_Sprite;
	private Vector3 m_FirstPos = new Vector3(1.0f, 100.0f, -1.0f);
	private Vector3 m_LastPos = new Vector3(1.0f, 0.0f, -1.0f);

	private void Start()
	{
		m_Sprite = GetComponent<exSprite>();

		//音を出す
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Seeding);
	}

	private void Update()
	{
		Animate();
	}

	// アニメーション処理
	private void Animate()
	{
		// Advances per frame, not per second, so the run takes 34 frames whatever the frame rate.
		m_DeltaTime += 0.03f;
		m_Sprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), m_DeltaTime);
		transform.localPosition = Vector3.Lerp(m_FirstPos, m_LastPos, m_DeltaTime);

		if (m_DeltaTime > 1.0f)
		{
			Destroy(gameObject);
		}
	}
}
