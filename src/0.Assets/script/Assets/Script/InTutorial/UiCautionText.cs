/*
 * A floating caption that SetParam places and colours. It then rises by 100 times its x scale over
 * three seconds, fades near the end and destroys itself.
 */
using UnityEngine;

public class UICautionText : MonoBehaviour
{

	public TextMeshHelper m_TextMeshHelper = null;
	private Vector3 m_FirstPos = new Vector3(0.0f, 0.0f, -40.0f);
	private Vector3 m_LastPos = new Vector3(0.0f, 3.0f, -40.0f);
	private float m_DeltaTime = 0.0f;

	private void Start()
	{
		m_TextMeshHelper = GetComponent<TextMeshHelper>();
	}

	private void Update()
	{
		Animate();
	}

	// パラメータの設定
	public void SetParam( string text, Color color, Vector3 pos )
	{
		// Needs m_TextMeshHelper already set, either from the Inspector or by Start. The start
		// point is moved 100 units along negative z.
		m_TextMeshHelper.Color = color;
		m_TextMeshHelper.SetText(text);
		m_FirstPos = pos + new Vector3( 0, 0, -100.0f );
		transform.position = m_FirstPos;
		m_LastPos = new Vector3( m_FirstPos.x, m_FirstPos.y + 100.0f * transform.localScale.x , m_FirstPos.z );
	}

	// アニメーション処理
	private void Animate()
	{
		m_DeltaTime += Time.deltaTime / 3.0f;
		transform.position = Vector3.Lerp( m_FirstPos, m_LastPos, m_DeltaTime );

		if (m_DeltaTime > 0.7f)
		{
			// Alpha falls from 1 at 0.7 to 0 at 0.9, so it is 0.5 at 0.8. The object is destroyed
			// once the value passes 1.
			float a = 1.0f - (m_DeltaTime - 0.7f) / 0.2f;
			m_TextMeshHelper.SetAlpha(a);
		}

		if (m_DeltaTime > 1.0f)
		{
			Destroy(gameObject);
		}
	}
}
