/*
 * Coin shop dialog that offers six fixed packs of coins, each priced in rubies. When opening
 * starts, it writes every pack's coin and ruby count into its text slots. A released pack button
 * records a page view, sends a log entry and passes that pack's ruby price and coin amount to the
 * use-ruby dialog. Each frame, Update checks whether this dialog is the forefront panel and calls
 * OnResume once whenever it comes back to the front. When closing finishes, the GameObject is
 * deactivated.
 */
using UnityEngine;

public class AddMoneyDialog : DialogBase
{
	private const int m_MoneyButtonCount = 6;

	/// <summary>
	/// Coin labels are matched to m_CoinCount by index. The array needs six assigned entries
	/// because CountTextSet writes all six.
	/// </summary>
	public TextMeshHelper[] m_CoinCountText = new TextMeshHelper[6];

	public TextMeshHelper[] m_RubyCountText = new TextMeshHelper[6];

	/// <summary>
	/// Pack i gives m_CoinCount[i] coins for m_RubyCount[i] rubies. For example, Button_money03
	/// uses index 2 and offers 105000 coins for 100 rubies.
	/// </summary>
	private int[] m_CoinCount = new int[6] { 10000, 51000, 105000, 220000, 580000, 1000000 };

	private int[] m_RubyCount = new int[6] { 10, 50, 100, 200, 500, 800 };

	public TextMeshHelper m_TitleText;

	/// <summary>
	/// True while the panel named "DialogAddMoney" is in front. It lets Update detect only the
	/// frame on which the dialog becomes forefront.
	/// </summary>
	private bool m_IsFocusing;

	protected override void StartOpen()
	{
		CountTextSet();
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	protected override void Update()
	{
		base.Update();
		// Rising edge: this branch runs only on the first frame this dialog is forefront, so
		// OnResume fires once per return to the front instead of every frame.
		if (!m_IsFocusing && Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.name == "DialogAddMoney")
		{
			m_IsFocusing = true;
			OnResume();
		}
		// Clears the flag whenever no panel or another panel is in front, so the next return to
		// the front triggers OnResume again.
		if (Singleton<DialogManager>.I.ForefrontPanel == null || Singleton<DialogManager>.I.ForefrontPanel.name == null || Singleton<DialogManager>.I.ForefrontPanel.name != "DialogAddMoney")
		{
			m_IsFocusing = false;
		}
	}

	private void OnResume()
	{
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Dispatches on the GameObject name of the released button. Names not listed here do
		// nothing.
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(base.name);
			break;
		case "Button_money01":
			Native.TrackPageView("/CoinShop/item01");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/CoinShop/item01") + "]");
			// The null second argument and the "BuyCoin" key go with the ruby price and coin
			// amount of the first pack.
			UIController.OpenUseRubyDialog(m_RubyCount[0], null, "BuyCoin", m_CoinCount[0]);
			break;
		case "Button_money02":
			Native.TrackPageView("/CoinShop/item02");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/CoinShop/item02") + "]");
			UIController.OpenUseRubyDialog(m_RubyCount[1], null, "BuyCoin", m_CoinCount[1]);
			break;
		case "Button_money03":
			Native.TrackPageView("/CoinShop/item03");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/CoinShop/item03") + "]");
			UIController.OpenUseRubyDialog(m_RubyCount[2], null, "BuyCoin", m_CoinCount[2]);
			break;
		case "Button_money04":
			Native.TrackPageView("/CoinShop/item04");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/CoinShop/item04") + "]");
			UIController.OpenUseRubyDialog(m_RubyCount[3], null, "BuyCoin", m_CoinCount[3]);
			break;
		case "Button_money05":
			Native.TrackPageView("/CoinShop/item05");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/CoinShop/item05") + "]");
			UIController.OpenUseRubyDialog(m_RubyCount[4], null, "BuyCoin", m_CoinCount[4]);
			break;
		case "Button_money06":
			Native.TrackPageView("/CoinShop/item06");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/CoinShop/item06") + "]");
			UIController.OpenUseRubyDialog(m_RubyCount[5], null, "BuyCoin", m_CoinCount[5]);
			break;
		}
	}

	public void CountTextSet()
	{
		// The fixed bound of 6 indexes all four arrays, so each must have at least six elements.
		for (int i = 0; i < 6; i++)
		{
			m_CoinCountText[i].SetText(m_CoinCount[i].ToString());
			m_RubyCountText[i].SetText(m_RubyCount[i].ToString());
		}
		m_TitleText.SetTextByKeyString("COINSHOP");
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
