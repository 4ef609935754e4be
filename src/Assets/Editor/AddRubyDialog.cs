/*
 * Ruby shop dialog. On open, it prepares native networking, shows "---" placeholders, fetches the
 * purchasable item list asynchronously and fills six price and amount labels; a failed fetch
 * closes the dialog and shows a network error. A purchase runs through a chain: PurchaseItem
 * fetches the user's age, GetUserSettingModel fetches settings, and CheckAgeLimit decides. An
 * unset age leads to the birth dialog, a no-charge age leads to a child-lock message, and going
 * over the monthly limit leads to a stopper message. Otherwise CheckPassword asks for a password
 * when safety is on and then calls Purchase, which requests the native purchase. Particle emitters
 * under the dialog are switched on at open and off at close.
 */
using UnityEngine;

public class AddRubyDialog : DialogBase
{
	private const int STOPPER_LIMIT_AMOUNT = 10000;

	public static AddRubyDialog sInstance = null;

	/// <summary>
	/// Price labels for items 1 to 6, filled from goldItems[0..5].priceTaxInclude.
	/// </summary>
	public TextMeshHelper m_Item01NedanFont;

	public TextMeshHelper m_Item02NedanFont;

	public TextMeshHelper m_Item03NedanFont;

	public TextMeshHelper m_Item04NedanFont;

	public TextMeshHelper m_Item05NedanFont;

	public TextMeshHelper m_Item06NedanFont;

	/// <summary>
	/// Amount labels for items 1 to 6, filled from goldItems[0..5].goldCount.
	/// </summary>
	public TextMeshHelper m_Item01AmountFont;

	public TextMeshHelper m_Item02AmountFont;

	public TextMeshHelper m_Item03AmountFont;

	public TextMeshHelper m_Item04AmountFont;

	public TextMeshHelper m_Item05AmountFont;

	public TextMeshHelper m_Item06AmountFont;

	public GameObject m_RubyButton;

	public GameObject m_ShikinButton;

	public GameObject m_TokuteiButton;

	public TextMeshHelper m_TitleText;

	/// <summary>
	/// Activated by SetProtectActive once a native purchase request has been accepted.
	/// </summary>
	public GameObject m_PanalProtect2;

	/// <summary>
	/// Null until the item-list callback runs. PurchaseItem refuses to buy while it is null.
	/// </summary>
	private PurchaseItemListModel m_ItemList;

	/// <summary>
	/// Divisor for non-JP prices. It is taken from the first item and replaced by 1 when it is 0,
	/// so the divisions below cannot divide by zero.
	/// </summary>
	private int m_exchangeRate;

	private string m_LoadingText = "---";

	public const string PURCHASE_URL = "jp.brarovik.nyankoprivatechannel/purchase";

	private bool FirstCheck;

	protected override void StartOpen()
	{
		// For languages other than JP, hides the three buttons that open help web views. The null
		// checks allow any of them to be unassigned.
		if (Property.LanguageIndex != Property.LANGUAGES.JP)
		{
			if (m_RubyButton != null)
			{
				m_RubyButton.SetActive(value: false);
			}
			if (m_ShikinButton != null)
			{
				m_ShikinButton.SetActive(value: false);
			}
			if (m_TokuteiButton != null)
			{
				m_TokuteiButton.SetActive(value: false);
			}
		}
		// The host and session token are set before the native purchase restore runs.
		NetworkNative.setHost();
		NetworkNative.setSidToken(Singleton<CookieManager>.I.MainToken);
		Native.RestorePurchasedItem(false);
		m_TitleText.SetTextByKeyString("RUBYSHOP");
		m_Item01NedanFont.text = m_LoadingText;
		m_Item02NedanFont.text = m_LoadingText;
		m_Item03NedanFont.text = m_LoadingText;
		m_Item04NedanFont.text = m_LoadingText;
		m_Item05NedanFont.text = m_LoadingText;
		m_Item06NedanFont.text = m_LoadingText;
		m_Item01AmountFont.text = m_LoadingText;
		m_Item02AmountFont.text = m_LoadingText;
		m_Item03AmountFont.text = m_LoadingText;
		m_Item04AmountFont.text = m_LoadingText;
		m_Item05AmountFont.text = m_LoadingText;
		m_Item06AmountFont.text = m_LoadingText;
		// Cleared so that purchases are blocked until the new list arrives.
		m_ItemList = null;
		// The success callback reads goldItems[0] to [5], so the list must contain at least six
		// items.
		WebRequest.sInstance.GetPurchaseItemList(delegate(PurchaseItemListModel result)
		{
			m_ItemList = result;
			if (Property.LanguageIndex == Property.LANGUAGES.JP)
			{
				m_Item01NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[0].priceTaxInclude;
				m_Item02NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[1].priceTaxInclude;
				m_Item03NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[2].priceTaxInclude;
				m_Item04NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[3].priceTaxInclude;
				m_Item05NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[4].priceTaxInclude;
				m_Item06NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[5].priceTaxInclude;
			}
			else
			{
				// Example: priceTaxInclude 1250 with rate 100 gives a label of DENOMINATION + 12,
				// because integer division truncates the remainder.
				m_exchangeRate = m_ItemList.goldItems[0].exchangeRate;
				if (m_exchangeRate == 0)
				{
					m_exchangeRate = 1;
				}
				m_Item01NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[0].priceTaxInclude / m_exchangeRate;
				m_Item02NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[1].priceTaxInclude / m_exchangeRate;
				m_Item03NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[2].priceTaxInclude / m_exchangeRate;
				m_Item04NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[3].priceTaxInclude / m_exchangeRate;
				m_Item05NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[4].priceTaxInclude / m_exchangeRate;
				m_Item06NedanFont.text = GameString.GetString("DENOMINATION") + m_ItemList.goldItems[5].priceTaxInclude / m_exchangeRate;
			}
			m_Item01AmountFont.text = m_ItemList.goldItems[0].goldCount.ToString();
			m_Item02AmountFont.text = m_ItemList.goldItems[1].goldCount.ToString();
			m_Item03AmountFont.text = m_ItemList.goldItems[2].goldCount.ToString();
			m_Item04AmountFont.text = m_ItemList.goldItems[3].goldCount.ToString();
			m_Item05AmountFont.text = m_ItemList.goldItems[4].goldCount.ToString();
			m_Item06AmountFont.text = m_ItemList.goldItems[5].goldCount.ToString();
		}, delegate
		{
			// If the list fetch fails, the dialog closes itself before showing the network error.
			UIController.CloseDialog(base.name);
			UIController.OpenNetworkErrorDialog();
		});
		WebRequest.sInstance.GetUserData();
		Native.RestorePurchasedItem(false);
		// Turns on every particle emitter in the dialog's whole hierarchy.
		SwitchEmmitter(visible: true, base.transform);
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
		SwitchEmmitter(visible: false, base.transform);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Walks all descendants depth-first and sets emit on each ParticleEmitter it finds. Children
	/// without one are still searched.
	/// </summary>
	private void SwitchEmmitter(bool visible, Transform parent)
	{
		foreach (Transform child in parent)
		{
			ParticleEmitter component = child.GetComponent<ParticleEmitter>();
			if (component != null)
			{
				component.emit = visible;
			}
			SwitchEmmitter(visible, child);
		}
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(base.name);
			break;
		case "Button_item01":
			Native.TrackPageView("/RubyShop/item01");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/RubyShop/item01") + "]");
			// The index 0 to 5 selects from goldItems. It is checked against the list count in
			// PurchaseItem.
			PurchaseItem(0);
			break;
		case "Button_item02":
			Native.TrackPageView("/RubyShop/item02");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/RubyShop/item02") + "]");
			PurchaseItem(1);
			break;
		case "Button_item03":
			Native.TrackPageView("/RubyShop/item03");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/RubyShop/item03") + "]");
			PurchaseItem(2);
			break;
		case "Button_item04":
			Native.TrackPageView("/RubyShop/item04");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/RubyShop/item04") + "]");
			PurchaseItem(3);
			break;
		case "Button_item05":
			Native.TrackPageView("/RubyShop/item05");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/RubyShop/item05") + "]");
			PurchaseItem(4);
			break;
		case "Button_item06":
			Native.TrackPageView("/RubyShop/item06");
			WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/RubyShop/item06") + "]");
			PurchaseItem(5);
			break;
		case "TokuteiButton":
			// The log entry is sent only in the game scene, while page-view tracking and the web
			// view always happen.
			if (GameController.IsInGameScene())
			{
				WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/Ruby/commercialtransactions") + "]");
			}
			Native.TrackPageView("/Ruby/commercialtransactions");
			UIController.OpenWebView("/help/commercialtransactions");
			break;
		case "ShikinButton":
			if (GameController.IsInGameScene())
			{
				WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/Ruby/paymenthelp") + "]");
			}
			Native.TrackPageView("/Ruby/paymenthelp");
			UIController.OpenWebView("/help/paymenthelp");
			break;
		case "RubyButton":
			if (GameController.IsInGameScene())
			{
				WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/Ruby/termsgold") + "]");
			}
			Native.TrackPageView("/Ruby/termsgold");
			UIController.OpenWebView("/help/termsgold");
			break;
		}
	}

	public void OpneBirthDialog()
	{
		UIController.OpenDialog("DialogBirth");
	}

	/// <summary>
	/// If the list is not loaded or the index is beyond its count, this only logs. Otherwise it
	/// captures the item model and starts the asynchronous age, then setting, check.
	/// </summary>
	private void PurchaseItem(int itemIndex)
	{
		if (m_ItemList == null || m_ItemList.goldItems == null)
		{
			Debug.Log("ItemList is null");
		}
		else if (m_ItemList.goldItems.Count <= itemIndex)
		{
			Debug.Log("ItemList out of range");
		}
		else
		{
			PurchaseItemModel model = m_ItemList.goldItems[itemIndex];
			// A network failure at this step or the setting step shows the network error dialog
			// and ends the purchase.
			WebRequest.sInstance.GetUserAge(delegate(UserAgeMyModel result)
			{
				GetUserSettingModel(result, model);
			}, delegate
			{
				UIController.OpenNetworkErrorDialog();
			});
		}
	}

	private void GetUserSettingModel(UserAgeMyModel userAge, PurchaseItemModel item)
	{
		WebRequest.sInstance.GetUserSetting(delegate(UserSettingModel result)
		{
			CheckAgeLimit(result, userAge, item);
		}, delegate
		{
			UIController.OpenNetworkErrorDialog();
		});
	}

	private void CheckAgeLimit(UserSettingModel setting, UserAgeMyModel userAge, PurchaseItemModel item)
	{
		if (userAge == null || userAge.ageLimit == null)
		{
			Debug.Log("UserAge is null");
		}
		else if (userAge.ageLimit.name.CompareTo("notset") == 0)
		{
			if (setting.setting.safety.CompareTo("on") == 0)
			{
				Debug.Log("aaa");
				UIController.OpenPasswordDialog(delegate
				{
					OpneBirthDialog();
				});
			}
			else
			{
				OpneBirthDialog();
			}
		}
		else if (!userAge.ageLimit.charge)
		{
			UIController.OpenOkDialogStartCoroutine(GameString.GetString("AGELIMIT_SHOP_TITLE"), GameString.GetString("CHILD_LOCK"));
		}
		else
		{
			// Only a purchase that fits within the monthly limit goes on to the password check.
			if (CheckAgeLimit(userAge, item))
			{
				CheckPassword(setting, item);
			}
		}
	}

	/// <summary>
	/// Returns true when the purchase fits. Otherwise it shows a message, tracks a page view and
	/// returns false. The limit is unlockLimitYen when unlockLimit is set, otherwise
	/// ageLimit.chargeLimit. Example: limit 5000, spent 4000, price 1200 gives 5200 &gt; 5000, so
	/// the purchase is blocked and a remaining 1000 is reported.
	/// </summary>
	private bool CheckAgeLimit(UserAgeMyModel userAge, PurchaseItemModel item)
	{
		int limitYen = ((!userAge.unlockLimit) ? userAge.ageLimit.chargeLimit : userAge.unlockLimitYen);
		// Strict comparison, so a purchase that lands exactly on the limit is allowed.
		if (limitYen < userAge.thisMonthYen + item.priceTaxInclude)
		{
			string text = string.Empty;
			if (Property.LanguageIndex == Property.LANGUAGES.JP)
			{
				text = string.Format(GameString.GetString("STOPPER_SHOP_BODY"), limitYen);
				if (userAge.thisMonthYen < limitYen)
				{
					int remainYen = limitYen - userAge.thisMonthYen;
					text = text + "\n" + string.Format(GameString.GetString("PURCHASE_OVER_BODY"), remainYen);
				}
				else if (limitYen <= userAge.thisMonthYen)
				{
					// Already at or over the limit: a fromAge under 20 gets the teen text,
					// otherwise the adult text.
					text = ((20 > userAge.ageLimit.fromAge) ? (text + "\n" + GameString.GetString("PURCHASE_OVER_BODY_TEEN")) : (text + "\n" + GameString.GetString("PURCHASE_OVER_BODY_ADULT")));
				}
				// A JP adult without an unlock gets the hard protection dialog offering
				// unlockLimitYen, and the method returns before the page-view tracking.
				if (!userAge.unlockLimit && 20 <= userAge.ageLimit.fromAge)
				{
					UIController.OpenHardProtectionDialog(text, userAge.unlockLimitYen);
					return false;
				}
				UIController.OpenOkDialogStartCoroutine(null, text);
			}
			else
			{
				// Yen amounts are divided by m_exchangeRate here. Extra text is appended with no
				// newline, unlike the JP branch.
				text = string.Format(GameString.GetString("STOPPER_SHOP_BODY"), limitYen / m_exchangeRate);
				if (userAge.thisMonthYen < limitYen)
				{
					int remainAmount = (limitYen - userAge.thisMonthYen) / m_exchangeRate;
					text += string.Format(GameString.GetString("PURCHASE_OVER_BODY"), remainAmount);
				}
				else if (limitYen <= userAge.thisMonthYen)
				{
					text = ((20 <= userAge.ageLimit.fromAge) ? (text + GameString.GetString("PURCHASE_OVER_BODY_ADULT")) : (text + GameString.GetString("PURCHASE_OVER_BODY_TEEN")));
				}
				UIController.OpenOkDialogStartCoroutine(null, text, null, null, true);
			}
			// The page path records the month's spending so far and the item price.
			Native.TrackPageView("/UpperLimit/" + userAge.thisMonthYen.ToString() + "/" + item.priceTaxInclude);
			return false;
		}
		return true;
	}

	private void CheckStopper(UserSettingModel model, PurchaseItemModel item, int thisMonthYen)
	{
	}

	private void CheckPassword(UserSettingModel model, PurchaseItemModel item)
	{
		// With safety "on", Purchase runs only from the password dialog's callback.
		if (model.setting.safety.CompareTo("on") == 0)
		{
			UIController.OpenPasswordDialog(delegate
			{
				Purchase(item);
			});
		}
		else
		{
			Purchase(item);
		}
	}

	/// <summary>
	/// Static, so it needs no instance. The first argument is productId with the
	/// "BundleIdentifier." prefix removed; for example, bundle "a.b" and product "a.b.gold1" give
	/// "gold1". Only if RequestPurchase returns true does it look up DialogAddRuby and show its
	/// protection panel, and it does nothing more if that dialog is not found.
	/// </summary>
	public static void Purchase(PurchaseItemModel item)
	{
		string text = item.productId.Replace(Property.BundleIdentifier + ".", string.Empty);
		Debug.Log(text);
		Debug.Log(item.productId);
		Debug.Log(PURCHASE_URL);
		text = item.productId.Replace(Property.BundleIdentifier + ".", string.Empty);
		if (Native.RequestPurchase(text, item.productId, PURCHASE_URL))
		{
			AddRubyDialog dialog = UIController.GetDialog<AddRubyDialog>("DialogAddRuby");
			if (dialog != null)
			{
				dialog.SetProtectActive(value: true);
			}
		}
	}

	public void SetProtectActive(bool value)
	{
		// m_PanalProtect2 must be assigned in the scene.
		m_PanalProtect2.SetActive(value);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
