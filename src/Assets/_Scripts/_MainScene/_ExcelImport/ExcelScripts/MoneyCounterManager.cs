/*
 * Shows the player's money on a text mesh and either sets the new value at once or counts toward
 * it over about one second in Update. The last awakened instance is reachable through sInstance.
 */
using UnityEngine;


// 所持金を表示する箇所
public class MoneyCounterManager : MonoBehaviour
{
	public static MoneyCounterManager sInstance;

	// display money
	private TextMeshHelper m_MoneyFont;

	private bool m_AnimationFlag;
	private int m_LastMoneyCount;
	private int m_TargetMoneyCount;
	private float m_Timer;


	private void Awake()
	{
		sInstance = this;
	}

	// スタート時処理
	private void Start()
	{
		m_MoneyFont = GetComponent<TextMeshHelper>();

		m_LastMoneyCount = PlayerController.GetMoney();
		SetMoneyText(m_LastMoneyCount.ToString());
	}

	// アップデート時処理
	private void Update()
	{
		if (m_AnimationFlag)
		{
			Animate();
		}
	}


	// 表示金アニメーション処理
	private void Animate()
	{
		m_Timer += Time.deltaTime;

		// displayMoney text update
		m_MoneyFont.SetText((m_LastMoneyCount + (int)((m_TargetMoneyCount - m_LastMoneyCount) * m_Timer)).ToString());

		// 1sec end
		if (m_Timer > 1f)
		{
			SetMoneyText(m_TargetMoneyCount.ToString());

			m_LastMoneyCount = m_TargetMoneyCount;
			m_Timer = 0f;
			m_AnimationFlag = false;
		}
	}

	// 表示金設定処理
	public void SetMoney(bool isAnimate=false)
	{
		// When animating, the last shown value remains the start of the count and only the target
		// is replaced.
		m_AnimationFlag = isAnimate;

		if (m_AnimationFlag)
		{
			// 値とテキスト
			m_TargetMoneyCount = PlayerController.GetDummyMoney();
		}
		else
		{
			// 値とテキスト
			m_LastMoneyCount = PlayerController.GetDummyMoney();
			SetMoneyText(m_LastMoneyCount.ToString());
		}
	}

	private void SetMoneyText(string moneyCount)
	{
		// Strings longer than six characters, such as "1000000", get character size 8 instead of
		// 10.
		m_MoneyFont.GetComponent<TextMesh>().characterSize = moneyCount.Length > 6 ? 8 : 10;
		m_MoneyFont.SetText(moneyCount);
	}
}
