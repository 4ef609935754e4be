/*
 * Tracks open dialogs as a stack plus a single forefront panel, and sets depths so each newer
 * dialog draws in front, with the ruby, coin and event currency counters in front of it. Open
 * saves the current forefront before replacing it. StartOpenDialog then places the new forefront
 * and the background. StartCloseDialog moves the background and counters to the panel underneath,
 * and FinishCloseDialog pops that panel back to forefront. Update keeps searching under the "UI"
 * object for the counter transforms until all three are found, so the null checks skip counter
 * depth changes until then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ダイアログマネージャー
/// </summary>
public class DialogManager : Singleton<DialogManager>
{
	private Transform m_RubyPrefab;
	private Transform m_CoinPrefab;
	private Transform m_EventCurrencyPrefab;

	// スタック前面の手前に表示する石と硬貨の深度
	int MONEY_DEFAULT_Z_ORDER = 490;		// 石と硬貨のデフォルト深さ
	int MONEY_WEIGHT_Z_ORDER = -35;		// 石と硬貨の深さ加算値
	int DIALOG_DEFAULT_Z_ORDER = -600;	// ダイアログのデフォルト深さ
	int DIALOG_WEIGHT_Z_ORDER = -40;		// ダイアログの深さ加算値

	/// <summary>
	/// イベント通貨の深さ
	/// </summary>
	int EVENT_CURRENCY_Z_ORDER;

	/// <summary>
	/// スタック状態を管理するクラス
	/// </summary>
	private Stack<DialogBase> m_StackPanelManager = new Stack<DialogBase>();

	/// <summary>
	/// 最前面のパネルマネージャー
	/// </summary>
	private DialogBase m_ForefrontPanel;

	/// <summary>
	/// Setting this only replaces the forefront reference and leaves the stack untouched.
	/// </summary>
	public DialogBase ForefrontPanel
	{
		get { return m_ForefrontPanel; }
		set { m_ForefrontPanel = value; }
	}

	protected override void Initialize()
	{
		
	}

	void Awake()
	{
	}

	public bool IsForefront( DialogBase manager )
	{
		return manager == m_ForefrontPanel;
	}

	/// <summary>
	/// ダイアログ表示中かを返す
	/// </summary>
	/// <returns>trueでダイアログ表示中/falseで表示していない</returns>
	public bool IsShowingDialog(){
		// A null forefront is the only sign that no dialog is showing; FinishCloseDialog sets it
		// to null when the stack is empty.
		return (m_ForefrontPanel != null);
	}

	public bool HasOpenedDialog( DialogBase manager )
	{
		return m_StackPanelManager.Contains( manager );
	}

	/// <summary>
	/// パネルスタックの状態をクリアすることにより、
	/// 自分でコールしない限り画面は遷移しなくなる
	/// </summary>
	public void ClearStack()
	{
		// The forefront is kept, but with an empty stack FinishCloseDialog has nothing to pop, so
		// closing it reveals no earlier dialog.
		m_StackPanelManager.Clear();
	}

	public void ResetStaticValues()
	{
		// スタック情報をリセットして置かないと、画面上広域に透明オブジェクトが発生するバグがありました
		m_StackPanelManager.Clear();
		m_ForefrontPanel = null;
	}

	/// <summary>
	/// アニメーションの初期化処理
	/// </summary>
	/// <param name="nextOpenPanel">次に開くパネル</param>
	public void Open( DialogBase nextOpenPanel )
	{
		if( m_ForefrontPanel != null )
		{
			// ダイアログスタックが有効な場合は保管する
			if( m_ForefrontPanel.IsPanelStackEnable )
			{
				// The stacked panel comes back as forefront in FinishCloseDialog. A panel with
				// stacking off is not saved; it is only pushed 40 units forward.
				m_StackPanelManager.Push( m_ForefrontPanel );
			}
			else
			{
				// ダイアログスタックが無効なので、エアーダイアログになる
				m_ForefrontPanel.transform.localPosition += Vector3.forward * DIALOG_WEIGHT_Z_ORDER;
			}
		}

		m_ForefrontPanel = nextOpenPanel;
	}

	/// <summary>
	/// アニメーションの初期化処理
	/// </summary>
	/// <param name="nextOpenPanel">次に開くパネル</param>
	public void ReplaceOpen(DialogBase nextOpenPanel)
	{
		// The old forefront is neither pushed nor moved, so closing the new panel does not return
		// to it.
		m_ForefrontPanel = nextOpenPanel;
	}

	/// <summary>
	/// ダイアログ表示時の深度調整処理
	/// オブジェクトの深度を調整してダイアログ表示を確定させる
	/// </summary>
	public void StartOpenDialog( bool isPriceVisible )
	{
		// While the forefront is in tutorial mode, depth, background and counters are all left as
		// they are.
		if (m_ForefrontPanel.m_TutorialFlag == false)
		{
			// Depth grows by -40 for each stacked dialog. With two panels stacked, the forefront
			// goes to z = -600 + 2 * -40 = -680.
			m_ForefrontPanel.transform.position = new Vector3( m_ForefrontPanel.transform.position.x, m_ForefrontPanel.transform.position.y, DIALOG_DEFAULT_Z_ORDER + ( m_StackPanelManager.Count * DIALOG_WEIGHT_Z_ORDER ) );

			// 背景の設定
			BackGroundAnimation.sInstance.Reposition( Singleton<DialogManager>.I.ForefrontPanel );
			BackGroundAnimation.sInstance.ClearColor();
			BackGroundAnimation.sInstance.SetBg( true );

			// 金額の深度調整
			if( isPriceVisible == true && m_RubyPrefab != null && m_CoinPrefab != null )
			{
				// The counters sit 35 units in front of the panel's local z. A panel at -680 puts
				// them at -715.
				m_RubyPrefab.localPosition = new Vector3( m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER );
				m_CoinPrefab.localPosition = new Vector3( m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER );
				if ( EventController.IsFunassyiPearTradeEnable() )
				{
					m_EventCurrencyPrefab.localPosition = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + EVENT_CURRENCY_Z_ORDER);
				}
			}
		}
	}

	/// <summary>
	/// ダイアログ制御
	/// </summary>
	public void StartCloseDialog()
	{
		// チュートリアルの場合は、ダイアログを閉じない
		if (m_ForefrontPanel.m_TutorialFlag == false)
		{
			// Another dialog remains under the closing one, so the background and counters are
			// re-aimed at it instead of being reset.
			if( m_StackPanelManager.Count > 0 )
			{
				DialogBase nextPanel = m_StackPanelManager.Peek();
				BackGroundAnimation.sInstance.Reposition( nextPanel );

				// トップダイアログ表示中なので石と硬貨の位置を調整する
				if( m_RubyPrefab != null && m_CoinPrefab != null )
				{
					Vector3 newRubyPosition = new Vector3( m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER );
					Vector3 newCoinPosition = new Vector3( m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER );
					Vector3 newEventCurrencyPosition = new Vector3( m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER );

					// A Stack enumerates from the most recently pushed panel downward. The
					// counters follow the topmost stacked panel that shows money; if none does,
					// they keep the default depth of 490 set above.
					foreach(DialogBase targetPanel in m_StackPanelManager)
					{
						if(targetPanel.IsMoneyEnable())
						{
							newRubyPosition = new Vector3( m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, targetPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
							newCoinPosition = new Vector3( m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, targetPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
							if (EventController.IsFunassyiPearTradeEnable())
							{
								newEventCurrencyPosition = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, targetPanel.transform.localPosition.z + EVENT_CURRENCY_Z_ORDER);
							}
							break;
						}
					}
					m_RubyPrefab.localPosition = newRubyPosition;
					m_CoinPrefab.localPosition = newCoinPosition;
					if (EventController.IsFunassyiPearTradeEnable())
					{
						m_EventCurrencyPrefab.localPosition = newEventCurrencyPosition;
					}
				}
			}
			else
			{
				// 有効なポップアップが無くなる場合は、石と硬貨を元に戻す（本屋側で設定するとその都度戻すので、ここで常に戻す様にした）

				// 背景の再設定
				BackGroundAnimation.sInstance.ResetPosition();
				// No dialog remains, so the background is hidden and restored to its default
				// position.
				BackGroundAnimation.sInstance.SetBg( false );

				if( m_RubyPrefab != null && m_CoinPrefab != null )
				{
					m_RubyPrefab.localPosition = new Vector3( m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER );
					m_CoinPrefab.localPosition = new Vector3( m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER );
					if (EventController.IsFunassyiPearTradeEnable())
					{
						m_EventCurrencyPrefab.localPosition = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
					}
				}
			}
		}
	}

	/// <summary>
	/// アニメーション終了時の処理
	/// </summary>
	public void FinishCloseDialog()
	{
		// Cleared first, so with an empty stack IsShowingDialog turns false.
		m_ForefrontPanel = null;
		if( m_StackPanelManager.Count > 0 )
		{
			// Touch input is switched off whenever a stacked panel returns to the front.
			TouchController.m_TouchableFlag = false;
			m_ForefrontPanel = m_StackPanelManager.Pop();
			// 指定のダイアログは、Pop時に書く動作を適応しない
			if ( m_ForefrontPanel.name == "DialogLoginBonus" )
			{
				// This panel is matched by its object name and forced straight into the OPENED
				// state.
				m_ForefrontPanel.SetState ( PanelState.OPENED );
			}
		}
	}

	/// <summary>
	/// 金額表示をポップアップ上に表示するかを切り替える
	/// </summary>
	/// <param name="isVisible">true概要を表示する/falseソフト共通のデフォルト深度</param>
	public void RepositionMoneyUI(bool isVisible)
	{
		// プールなどから作成しているので、再調査
		if( m_RubyPrefab == null || m_CoinPrefab == null)
		{
			return;
		}
		if(isVisible)
		{
			// The visible branch reads the forefront's depth, so a forefront must be set when
			// isVisible is true.
			m_RubyPrefab.localPosition = new Vector3( m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER );
			m_CoinPrefab.localPosition = new Vector3( m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER );
			if (EventController.IsFunassyiPearTradeEnable())
			{
				m_EventCurrencyPrefab.localPosition = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, m_ForefrontPanel.transform.localPosition.z + MONEY_WEIGHT_Z_ORDER);
			}
		}
		else
		{
			m_RubyPrefab.localPosition = new Vector3( m_RubyPrefab.localPosition.x, m_RubyPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER );
			m_CoinPrefab.localPosition = new Vector3( m_CoinPrefab.localPosition.x, m_CoinPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER );
			if (EventController.IsFunassyiPearTradeEnable())
			{
				m_EventCurrencyPrefab.localPosition = new Vector3(m_EventCurrencyPrefab.localPosition.x, m_EventCurrencyPrefab.localPosition.y, MONEY_DEFAULT_Z_ORDER);
			}
		}
	}



	int ___StackCount = 0;
	DialogBase[] ___Stack = null;

	void Update()
	{
		// The array snapshot is refreshed only when the stack count changes.
		if ( ___StackCount != m_StackPanelManager.Count )
		{
			___StackCount = m_StackPanelManager.Count;
			___Stack = (DialogBase[])m_StackPanelManager.ToArray ();
		}

		// The lookup runs every frame until all three counter transforms are found under an object
		// named "UI".
		if (m_RubyPrefab == null || m_CoinPrefab == null || m_EventCurrencyPrefab == null)
		{
			GameObject __UI__ = GameObject.Find ( "UI" );
			if ( __UI__ != null )
			{
				m_RubyPrefab = __UI__.transform.Find( "Ruby" ).transform;
				m_CoinPrefab = __UI__.transform.Find( "Money" ).transform;
				m_EventCurrencyPrefab = __UI__.transform.Find("EventCurrency").transform;
			}
		}
	}
}
