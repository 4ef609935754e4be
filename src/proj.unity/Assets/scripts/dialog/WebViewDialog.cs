/*
 * Shows a web page inside a dialog by creating a new WebViewObject each time the dialog opens and
 * destroying it when closing starts. OpenURL or SetURL stores the address. StartOpen builds the
 * view, sizes it from screen-fraction margins, sets cookies and loads the address. Messages from
 * the page arrive in OnEvent, which can open an external browser or restore purchases.
 */
using System;
using UnityEngine;

/// <summary>
/// Each margin is a fraction of the screen, not a pixel count: StartOpen multiplies left and right
/// by Screen.width and top and bottom by Screen.height.
/// </summary>
[System.Serializable]
public class MarginSet
{
	public  float left;
	public  float top;
	public  float right;
	public  float bottom;
};

public class WebViewDialog: DialogBase {

	public WebViewObject m_WebViewObject = null;

	//	web viewの表示エリア
	public MarginSet m_WebViewViewportLandscape;

	private string m_Url;

	/// <summary>
	/// URL を指定して開く
	/// </summary>
	/// <param name="url"></param>
	public void OpenURL(string url)
	{
		m_Url = url;
		PlayOpenAnimation( "OpenDialog", this );
	}

	public void SetURL(string url)
	{
		m_Url = url;
	}
	/// <summary>
	/// オープンドライバー：初め
	/// アニメーションのリセットまで
	/// </summary>
	protected override void StartOpen()
	{
		GameObject webViewObj = new UnityEngine.GameObject("WebViewObject");
		m_WebViewObject = webViewObj.AddComponent<WebViewObject>();

		m_WebViewObject.Init( OnEvent, "", "", "" );
		// Example: left 0.05 on a 1280-pixel-wide screen gives a 64-pixel left margin, and the
		// cast to int drops any fraction.
		m_WebViewObject.SetMargins(
			(int)( m_WebViewViewportLandscape.left * Screen.width ),
			(int)( m_WebViewViewportLandscape.top * Screen.height ),
			(int)( m_WebViewViewportLandscape.right * Screen.width ),
			(int)( m_WebViewViewportLandscape.bottom * Screen.height ) );
		//	ヘッダーにマネージャが発行するクッキー情報を埋め込む。
		if( CookieManager.HasCookie() )
		{
			m_WebViewObject.SetCookie( HTTP.GetHost(), CookieManager.I.getPtCookieName(), CookieManager.I.GetPtCookieValue() );
		}
		// The native version code is always sent as the X-Apv cookie, while the CookieManager
		// session cookie is set only when one exists.
		m_WebViewObject.SetCookie( HTTP.GetHost(), "X-Apv", NetworkNative.getNativeVersionCode().ToString() );
		m_WebViewObject.LoadURL( HTTP.CreateNonAjaxURL( false, m_Url ) );
		m_WebViewObject.SetVisibility(true);
	}

	private void OnEvent(string msg)
	{
		Debug.Log( "*** WebView OnEvent : " + msg );

		// Page messages put "::" between a command name and its argument, e.g. "OpenURL::<absolute
		// address>". Unknown commands match no case and do nothing.
		string[] splits = msg.Split(new string[]{ "::" }, System.StringSplitOptions.None);
		if(splits.Length == 0)
		{
			return;
		}

		switch(splits[0])
		{
			case "OpenURL":
				if(splits.Length < 2)
				{
					break;
				}
				Uri openUri;
				// Only absolute, non-file addresses reach Application.OpenURL; relative strings
				// and file addresses are logged and dropped.
				if(!Uri.TryCreate(splits[1], UriKind.Absolute, out openUri) || openUri.IsFile)
				{
					Debug.Log("OpenURL ignored:" + splits[1]);
					break;
				}
				Debug.Log("OpenURL:" + splits[1]);
				Application.OpenURL(splits[1]);
				break;
			case "restorePurchasedItem":
				Debug.Log("restorePurchasedItem");
				Native.RestorePurchasedItem(true);
				break;
		}
	}

	/// <summary>
	/// オープンドライバー：オープンアニメーション再生節
	/// </summary>
	protected override void Open()
	{
		}

	/// <summary>
	/// オープンドライバー：オープンアニメーション終了まで節
	/// </summary>
	protected override void FinishOpen()
	{
	}

	/// <summary>
	/// オープンが完了したのでメッセージを送信
	/// </summary>
	protected override void Opened()
	{
		CheckTouch();
	}

	/// <summary>
	/// クローズドライバー：終わり
	/// </summary>
	protected override void StartClose()
	{
		// The null check makes a close without an earlier StartOpen, or a second close, do
		// nothing.
		if( m_WebViewObject != null )
		{
			m_WebViewObject.SetVisibility(false);

			//表示を止めると再度使った時にテクスチャ参照がなくなるので毎回作りなおすためにdestroy.
			UnityEngine.GameObject.Destroy ((UnityEngine.Object)m_WebViewObject);
			UnityEngine.GameObject.Destroy( m_WebViewObject.gameObject );
			m_WebViewObject = null;
		}
	}

	/// <summary>
	/// クローズドライバー：アニメーション終わりまで
	/// </summary>
	protected override void Close()
	{
	}

	/// <summary>
	/// クローズドライバー：クローズアニメーション終了
	/// </summary>
	protected override void FinishClose()
	{
		this.gameObject.SetActive( false );
	}

	/// <summary>
	/// BackButton キー
	/// </summary>
	public void ButtonPressed( ButtonManager iButton )
	{
	}

	/// <summary>
	/// GameObjectはボタン入力可か
	/// </summary>
	/// <returns></returns>
	public override void ButtonReleased( ButtonManager iButton )
	{
		switch(iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog( this.name );
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Do we want to use Asyou
	/// </summary>
	/// <returns></returns>
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
