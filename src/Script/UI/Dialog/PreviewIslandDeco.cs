/*
 * Preview and purchase dialog for an island decoration. SetIndex, SetUp and SetAction supply the
 * data, and SetUp writes price, duration and name key into static fields. The OK button sends the
 * server request, and the static coroutines OnSuccessSetIslandDeco and OnFailedSetIslandDeco later
 * read those static fields without an instance. Success deducts the price, updates the player's
 * island fireworks model and closes the dialog by NAME_TAG. FinishClose then runs the yes or no
 * callback, depending on isPressedYes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreviewIslandDeco : DialogBase
{
	/// <summary>
	/// Must equal the dialog object's name: Update compares the front dialog against it, and the
	/// static callbacks close the dialog by it.
	/// </summary>
	private const string NAME_TAG = "DialogPreviewIslandDeco";

	[SerializeField]
	private Transform m_DecoLocater;
	[SerializeField]
	private TextMeshHelper m_NameText;
	[SerializeField]
	private TextMeshHelper m_PriceText;
	[SerializeField]
	private TextMeshHelper m_TimeText;
	[SerializeField]
	private TextMeshHelper m_NotesText;
	[SerializeField]
	private TextMeshHelper m_EffectText;
	[SerializeField]
	private Transform m_CoinObject;
	/// <summary>
	/// Coin icon positions indexed by the price's digit count minus one, 13 units apart, covering
	/// prices of 1 to 7 digits.
	/// </summary>
	private Vector3[] m_CoinIconPosition = new Vector3[7]{ 
		new Vector3(-210, 196, -10), 
		new Vector3(-223, 196, -10),
		new Vector3(-236, 196, -10),
		new Vector3(-249, 196, -10), 
		new Vector3(-262, 196, -10), 
		new Vector3(-275, 196, -10), 
		new Vector3(-288, 196, -10) };

	/// <summary>
	/// Static so the static coroutines can read them; any later SetIndex or SetUp overwrites them
	/// for every instance.
	/// </summary>
	private static int m_Index;
	private static int m_Price;
	private static int m_TimeMin;
	private static string m_DecoNameKey;
	private int m_DecoTimeSec;
	private System.Action actionYes;
	private System.Action actionNo;
	private bool isPressedYes;
	private GameObject m_DecoObject;
	private bool m_IsFocusing;


	/// <summary>
	/// 編集したデコ情報をセットする
	/// </summary>
	/// <param name="index">デコの番号</param>
	public void SetIndex(int index)
	{
		m_Index = index;
	}


	/// <summary>
	/// 花火情報をセットする.
	/// </summary>
	public void SetUp(IslandDecoShopList.InnerClass param)
	{
		m_Price = param.Price;
		// Duration is sent in seconds, so 5 minutes becomes 300.
		m_DecoTimeSec = param.TimeMin * 60;
		m_DecoNameKey = param.NameKey;

		// デコレーション
		SetDecoration(param.DecoPrefabName);

		// 花火名.
		SetName(GameString.GetString(param.NameKey));

		// 料金.
		SetPrice(param.Price);

		// コインアイコン
		SetCoinIcon(param.Price);

		// 時間.
		SetTime(param.TimeMin);
	}

	public void SetAction (System.Action actYes, System.Action actNo)
	{
		this.actionYes = actYes;
		this.actionNo = actNo;
	}


	/// <summary>
	/// デコを配置する
	/// </summary>
	/// <param name="name">デコの名前</param>
	private void SetDecoration(string name)
	{
		// Instantiates the first firework prefab whose name matches; with no match, no object is
		// created.
		var decoratePrefabs = FriendIslandController.GetFireworkPrefabs();
		foreach(var prefab in decoratePrefabs)
		{
			if(prefab.name == name)
			{
				m_DecoObject = Object.Instantiate(prefab) as GameObject;
				// サイズを変える
				m_DecoObject.layer = LayerMask.NameToLayer("Nyanko UI");
				m_DecoObject.transform.parent = m_DecoLocater;
				m_DecoObject.transform.localPosition = new Vector3(0, 0, -1);
                m_DecoObject.transform.localScale = new Vector3(1,1,1);

				var fireworks = m_DecoObject.GetComponent<Fireworks>();
				if(fireworks != null)
				{
					fireworks.SetReviewMode();
				}

				break;
			}
		}
	}

	/// <summary>
	/// デコ名をセットする
	/// </summary>
	/// <param name="text">デコ名</param>
	private void SetName(string text)
	{
		m_NameText.text = text;
	}

	/// <summary>
	/// 金額をセットする
	/// </summary>
	/// <param name="price">金額</param>
	private void SetPrice(int price)
	{
		m_PriceText.text = "<color='#ffa500ff'><size='35'>" + price.ToString() + "</size></color> " + GameString.GetString("FRIEND_ISLAND_DECOSHOP_PURCHASE");
	}

	private void SetCoinIcon(int price)
	{
		// The digit count picks the slot: price 1500 has 4 digits and uses index 3 (x -249). For a
		// LanguageIndex other than 0 the icon moves 46 further left, to -295.
		int index = price.ToString().Length;

		if(Property.LanguageIndex != 0)
		{
			var pos = m_CoinIconPosition[index - 1];
			pos.x = pos.x - 46;
			m_CoinObject.localPosition = pos;
		}
		else
		{
			m_CoinObject.localPosition = m_CoinIconPosition[index - 1];
		}
	}

	/// <summary>
	/// デコが稼働する時間をセットする
	/// </summary>
	/// <param name="min">デコが稼働する時間</param>
	private void SetTime(int min)
	{
		m_TimeMin = min;
		m_TimeText.text = "<size='35'>" + min.ToString() + "</size>" + GameString.GetString("MINUTES2");// 分表示
	}

	private void SetNotes()
	{
		m_NotesText.text = GameString.GetString("FRIEND_ISLAND_DECOSHOP_CAUTION0");
	}

	protected override void StartOpen ()
	{
		// Cleared on each open so FinishClose runs the no callback unless OK was pressed.
		isPressedYes = false;

		// On a friend's island the ruby count shows placeholder text while user data is requested
		// again.
		if(FriendIslandController.In())
		{
			UIController.sInstance.RubyCount.SetText("---");
			WebRequest.sInstance.GetUserData( null, null );
		}

		SetNotes();

		if(m_EffectText != null)
		{
			m_EffectText.text = GameString.GetString("EFFECT_TIME");// 効果時間
		}
	}

	protected override void Open()
	{	
	}

	protected override void FinishOpen()
	{	
	}

	protected override void Opened()
	{
		this.CheckTouch();
	}

	protected override void StartClose()
	{
		// The preview instance is destroyed as closing starts.
		GameObject.Destroy( m_DecoObject );
	}

	protected override void Close()
	{
	}
	
	protected override void FinishClose()
	{
		gameObject.SetActive(false);

		// Callbacks run only after the object has been deactivated.
		if( !isPressedYes && actionNo != null ) {
			actionNo();
		} else if( isPressedYes && actionYes != null ) {
			actionYes();
		}

		return;
		
	}

	protected override void Update() {


		base.Update();


		// 離れて戻ってくると呼ばれる.
		if( !m_IsFocusing && Singleton<DialogManager>.I.ForefrontPanel.name == NAME_TAG ){
			m_IsFocusing = true;
			OnResume();
		}

		// 前面のダイアログ or NULL.
		if( Singleton<DialogManager>.I.ForefrontPanel == null || 
			Singleton<DialogManager>.I.ForefrontPanel.name == null ||
			Singleton<DialogManager>.I.ForefrontPanel.name != NAME_TAG ){
			m_IsFocusing = false;
		}
	}

	void OnResume() {
	}

	#region IButtonEmitter
	public void ButtonPressed(ButtonManager iButton) {

	}
	
	public override void ButtonReleased(ButtonManager iButton) {
		switch(iButton.name) {
			case "ButtonOK":

				isPressedYes = true;

				// Only the request is sent here; the money is deducted in OnSuccessSetIslandDeco.
				if (m_Price <= PlayerController.GetMoney())
				{
					WebRequest.sInstance.SetIslandDeco(m_Index, m_DecoTimeSec.ToString(), 0);
				}
				else
				{
					// The shortfall is shown as a positive amount: money 300 against price 500
					// gives 200.
					int lostMoney = PlayerController.GetMoney() - m_Price;
					var infoArg = new Dictionary<string, int>();
					infoArg.Add("LostMoney", Mathf.Abs(lostMoney));
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, infoArg);
				}
				break;

			case "ButtonByeBye":
					isPressedYes = false;
					UIController.CloseDialog(this.name);
				break;
		}
	}

	#endregion

	/// <summary>
	/// After a short wait, applies the purchase from the static fields: the price comes off both
	/// money counters, and the fireworks model is switched on with the deco index and a limit in
	/// seconds.
	/// </summary>
	public static IEnumerator OnSuccessSetIslandDeco()
	{
		yield return new WaitForSeconds(0.01f);

		// お金を減らす
		PlayerController.AddMoney(m_Price * -1);
		PlayerController.AddDummyMoney(m_Price * -1, true);

		// ログ
		WebRequest.sInstance.sendUseMoneyActionLog( m_Price, "Deco_" + m_DecoNameKey );

		var fireworksModel = FriendIslandController.GetMyIslandFireworks();
		if(fireworksModel != null)
		{
			// データの更新
			fireworksModel.on = true;
			fireworksModel.typeId = m_Index;
			fireworksModel.limit = (m_TimeMin * 60);

			var icon = MoveFriendIslandDialog.GetMyIsland();
			if(icon != null)
			{
				icon.SetFireworks(fireworksModel);
			}
		}

		UIController.CloseDialog(NAME_TAG);
	}

	/// <summary>
	/// Closes without changing money.
	/// </summary>
	public static IEnumerator OnFailedSetIslandDeco()
	{
		yield return new WaitForSeconds(0.01f);
		UIController.CloseDialog(NAME_TAG);
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}
}
