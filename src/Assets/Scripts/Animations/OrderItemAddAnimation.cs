/*
 * Flies an item icon, shown at double scale, from its placed position up to a random local height
 * of 100–200, speeding up as it goes, then hides it, plays the basket sound and destroys it. The
 * static Instantiate sets the icon sprite on a copy of the prefab. An optional wait phase first
 * nudges the icon 20 left and 5 down over 20 frames and makes that the new start point.
 */
using UnityEngine;

public class OrderItemAddAnimation : MonoBehaviour {
	public ItemList m_GrowItem;
	float m_DeltaTime = 0;
	float m_AddTime = 0;
	float m_AddTimeLimit = 0;
	Vector3 m_UIItemFirstPos;
	public Vector3 m_UICropGoalPos;
	bool m_DisableFlag;

	float m_RandomY = 0;
	bool m_WaitAnimationFlag = false;
	float m_AddTime_W = 0;
	
	public static OrderItemAddAnimation Instantiate(OrderItemAddAnimation prefab, ItemList item)
	{
		var p = UnityEngine.Object.Instantiate(prefab) as OrderItemAddAnimation;
		p.GetComponent<ItemIconSprite>().SetSprite(item);
		return p;
	}

	void Start () {
		GetComponent<exSprite>().scale = new Vector2(2f, 2f);
		m_UIItemFirstPos = transform.localPosition;
		m_RandomY = Random.Range(100f , 200f);
		// Overwrites any inspector value of m_UICropGoalPos.
		m_UICropGoalPos = new Vector3(0 , m_RandomY , 0);
		m_AddTime = 0.001f;
		m_AddTimeLimit = 0.02f;
		
		m_WaitAnimationFlag = false;
		m_AddTime_W = 0.05f;
	}
	
	void Update () {
		if (m_WaitAnimationFlag) {
			WaitAnimation ();	
		}
		else {
			ItemAnimation(); /*フラグ立ってなかったらアニメーション*/
		}
	}
	
	public void WaitAnimation () {
		m_DeltaTime += m_AddTime_W;
		
		transform.localPosition = Vector3.Slerp (m_UIItemFirstPos , new Vector3(m_UIItemFirstPos.x - 20f,m_UIItemFirstPos.y - 5f,m_UIItemFirstPos.z)  , m_DeltaTime);
		
		if (m_DeltaTime >= 1f) {
			m_DeltaTime = 0;
			m_WaitAnimationFlag = false;
			m_UIItemFirstPos = transform.localPosition;
		}
	}
	
	public void ItemAnimation () {
		if (m_DeltaTime > 0.1f) {
			// Once progress passes 0.1, the extra step grows 30% per frame from 0.001 until it
			// hits the 0.02 cap, on the twelfth growth frame (0.001 × 1.3^12 ≈ 0.023).
			m_AddTime *= 1.3f;
		}
		if (m_AddTime > m_AddTimeLimit) {
			m_AddTime = m_AddTimeLimit;	
		}
		
		m_DeltaTime += Time.deltaTime + m_AddTime;
		transform.localPosition = Vector3.Slerp (new Vector3 (m_UIItemFirstPos.x, m_UIItemFirstPos.y , m_UICropGoalPos.z) , m_UICropGoalPos , m_DeltaTime);
		
		// m_DisableFlag makes the hide, the sound and the destroy happen only once.
		if (m_DeltaTime > 1f && !m_DisableFlag) {
			m_DisableFlag = true;
			GetComponent<exSprite>().color = Color.clear;
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BasketTap, -1);
			m_DeltaTime = 0;
			DestroyThis ();
		}
	}
	
	void DestroyThis () {
		Destroy (gameObject);
	}

}
