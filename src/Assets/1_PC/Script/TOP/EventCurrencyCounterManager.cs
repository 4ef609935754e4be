/*
 * Displays an event currency count on the attached text mesh, either set at once or counted up
 * over about one second. Update advances the count animation while it is flagged. While the
 * campaign flag is on, Update also rewrites the text every frame from the event controller.
 */
using UnityEngine;

/// <summary>
/// イベント通貨の数を表示させる処理
/// </summary>
public class EventCurrencyCounterManager : MonoBehaviour
{
	public static EventCurrencyCounterManager sInstance;

	private TextMeshHelper m_CurrencyCount;

	private bool m_AnimationFlag = false;	//アニメーションするかどうかのフラグ

	/// <summary>
	/// 表示用通貨ID
	/// </summary>
	public enum EventId : int
	{
		NONE = 0,
		SNOOPYCOIN,
		PEARFUNASSYI,
	}

	void Awake()
	{
		sInstance = this;
	}

	void Start()
	{
		m_CurrencyCount = GetComponent<TextMeshHelper>();
	}

	void Update()
	{
		if(m_AnimationFlag)
		{
			Animate();
		}

		// This runs after Animate in the same frame, so during the campaign the animated value is
		// replaced by the stored amount.
		if ( sInstance != null && EventController.IS_SNOOPY_COIN_CAMPAIGN )
		{
			SetEventCurrencyText( EventController.GetEventCurrency( EventController.TICKET_EVENT_ID ).ToString() );
		}
	}

	/// <summary>
	/// カウントのアニメーション
	/// </summary>
	int m_LastCurrencyCount = 0;
	int m_TargetCurrencyCount = 0;
	float m_Timer = 0;
	void Animate()
	{
		// Linear count-up over one second. From 100 to 200, a timer of 0.5 shows 150. Once the
		// timer passes 1 the target is written exactly and becomes the new starting value.
		m_Timer += Time.deltaTime;
		m_CurrencyCount.SetText( ( m_LastCurrencyCount + (int)( ( m_TargetCurrencyCount - m_LastCurrencyCount ) * m_Timer ) ).ToString() );
		if( m_Timer > 1f )
		{
			SetEventCurrencyText( m_TargetCurrencyCount.ToString() );
			m_LastCurrencyCount = m_TargetCurrencyCount;
			m_Timer = 0;
			m_AnimationFlag = false;
		}
	}

	/// <summary>
	/// 表示する通貨を指定する
	/// </summary>
	/// <param name="id">通貨ID</param>
	/// <param name="isAnimate">数値変更時にアニメーションするか</param>
	public void SetEventCurrency( int id, bool isAnimate = false )
	{
		// Ids other than the two listed still set the flag but change no values.
		m_AnimationFlag = isAnimate;

		switch(id)
		{
			case (int)EventId.SNOOPYCOIN:
				if(m_AnimationFlag)
				{
					// The animated path only sets the target. The count-up starts from the last
					// value shown.
					m_TargetCurrencyCount = EventController.GetEventCurrency( id );
				}
				else
				{
					m_LastCurrencyCount = EventController.GetEventCurrency( id );
					SetEventCurrencyText( m_LastCurrencyCount.ToString() );
				}
				break;
			case (int)EventId.PEARFUNASSYI:
				if(m_AnimationFlag)
				{
					m_TargetCurrencyCount = PlayerController.GetItemCount( ItemList.PEARFUNASSYI );
				}
				else
				{
					m_LastCurrencyCount = PlayerController.GetItemCount( ItemList.PEARFUNASSYI );
					SetEventCurrencyText( m_LastCurrencyCount.ToString() );
				}
				break;
		}
	}

	/// <summary>
	/// 表示する通貨数を文字列で指定する
	/// </summary>
	/// <param name="count">セットする通貨数</param>
	public void SetEventCurrencyText(string count)
	{
		if( m_CurrencyCount != null )
		{
			// Strings longer than six characters, such as "1234567", get character size 8 so they
			// fit; shorter ones use 10.
			m_CurrencyCount.GetComponent<TextMesh>().characterSize = count.Length > 6 ? 8 : 10;
			m_CurrencyCount.SetText( count );
		}
	}
}
