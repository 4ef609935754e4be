/*
 * Wraps calls from Unity into the app's Java helper classes through AndroidJavaClass. Each class
 * is named as Property.BundleIdentifier plus a suffix such as .AppHelper, .InAppBillingHelper,
 * .AnalyticsHelper, .CheatAppsChecker or .NetworkHelper; the notification calls use a fixed class
 * name instead. Most methods first check Property.release and, when it is false, return at once
 * with a fixed fallback value, so non-release runs make no Java call there. The googlePlus
 * methods, SetImage, getVersion, FileExists, PostTwitter and ProcessKillCommit have no such check.
 * A few methods do work in C# before or instead of the Java call: parsing the install referrer,
 * building share URLs and saving before quit.
 */
using UnityEngine;
using System;
using System.IO;
using Nyanko;

public static class Native {

	/// <summary>
	/// These are bit flags: checkRootedDevice casts the int from the Java checker to this type, so
	/// several can be set at once and callers test one with a bitwise AND. MASK_NONE means no bit
	/// is set.
	/// </summary>
	[Flags]
	public enum InjusticeKind : uint{
		MASK_NONE = 0x00000000,
		MASK_ROOTED = 0x80000000,
		MASK_JAILBROKEN = 0x40000000,
		MASK_ON_BLUESTACKS = 0x20000000,
		MASK_HAS_SUPERUSER = 0x00000001,
		MASK_HAS_DEVICEFAKER = 0x00000002,
		MASK_HAS_MEMSPECTOR = 0x00000004,
		MASK_HAS_GAMECIH = 0x00000008,
	};

    /// <summary>
    /// getVersion returns this default when the Java call throws; a successful call replaces it,
    /// and it then stays as the fallback for later failures.
    /// </summary>
    private static string versionName = "1.0.0";

	public static void ShowIndicator() {
		if( !Property.release ){ return; }
	}
	/**
	 * 送受信完了
	 */
	public static void HideIndicator() {
		if( !Property.release ){ return; }
	}


    public static void CallItemList() {
		if( !Property.release ){ return; }
		AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".InAppBillingHelper");
		ajc.CallStatic("showItemList");
	}

	/// <summary>
	/// 課金。支払い手続き
	/// </summary>
	/// <returns>true 成功 false 失敗</returns>
	public static bool RequestPurchase(string productName, string productId, string currentUrl) {
		// Returns true as soon as the request is handed to Java, since the purchase result is not
		// known here. Outside release it returns false.
		if( !Property.release ){ return false; }
		AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".InAppBillingHelper");
		ajc.CallStatic("requestMarket", productName, productId, currentUrl);
		return true;
	}

	/// <summary>
	/// メッセージボックスを表示する（形式限定）
	/// </summary>
	/// <param name="title">タイトル</param>
	/// <param name="message">メッセージ本文</param>
	/// <param name="positiveButtonCaption">OKボタンの表記</param>
	public static void ShowMessage(string title, string message, string positiveButtonCaption) {
		if( !Property.release ){ return; }
	}
    /// <summary>
    /// ページ送り情報送信
    /// </summary>
    /// <param name="page">ページ名</param>
    public static void TrackPageView( string page ){
		// Page views are sent only when both release and analytics are enabled.
		if( !Property.release || !Property.analytics ){ 
        	return; 
        }
		//アナリティクスヘルパー取得
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AnalyticsHelper" );
        ajc.CallStatic("trackPageView",page);
	}
    
    /// <summary>
    /// ネイティブスクリーンロックモード取得
    /// </summary>
    /// <returns>取得した値（true:ロックあり,false:ロックなし）</returns>
	public static bool getScreenLockMode() {
		// Outside release the lock is reported as on. The Java side answers with a string, and
		// only the exact text "true" counts as locked; setScreenLockMode sends the same two
		// strings.
		if( !Property.release ){ return true; }
		bool re = true;
		//アプリヘルパー取得
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		if( ajc != null ) {
			string str = ajc.CallStatic<string>("getScreenLockMode");
			re = str.Equals("true");
		}
		return re;
	}
	
    /// <summary>
    /// ネイティブスクリーンロックモード設定
    /// </summary>
    /// <param name="flag">スクリーンロックの状態</param>
	public static void setScreenLockMode(bool flag) {
		if( !Property.release ){ return; }
		//アプリヘルパー取得
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		if( ajc != null ) {
			ajc.CallStatic("setScreenLockMode",flag?"true":"false");
		}
	}

	public static int getSoundResume() {
		// Outside release this returns 0; otherwise it returns the Java int as is.
		if( !Property.release ){ return 0; }
		//アプリヘルパー取得
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		if( ajc != null ) {
			return ajc.CallStatic<int>("getSoundResume");
		}
		return 0;
	}
    /// <summary>
    /// 広告が削除されているか
    /// </summary>
    public static bool IsAdsRemoved() {
		// Outside release, ads count as removed; otherwise only a Java result of 1 means removed.
		if( !Property.release ){ return true; }
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		if( ajc != null ) {
			int ret = ajc.CallStatic<int>("isAdsRemoved");
			return ret == 1;
		}
		return false;
	}

    public static void SetShopMenuButton( bool flag )
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        ajc.CallStatic("setShopMode",flag);
    }
	
	//-------------------------------
	// アプリ終了
	//-------------------------------
    /// <summary>
    /// アプリ終了
    /// </summary>
	public static void applicationQuit() {
		if( !Property.release ){
            Debug.Log("quit");
			return;
		}
		// Saving happens only after SaveDataManager reports the load finished, and before the Java
		// quit call; quitting earlier skips the save.
		if (SaveDataManager.GetLoadFinishFlag()) {
			GameController.SaveAll();
		}
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		ajc.CallStatic("quit");
	}

    /// <summary>
    /// 年齢確認ボタンを表示する
    /// </summary>
    public static void agecheck()
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        ajc.CallStatic("agecheck");
    }


	// 改ざんキル
	public static void ProcessKillCommit(){
		// Unlike applicationQuit, this has no release check and saves nothing before quitting.
		Application.Quit();
	}


	// ネイティブ：リファラをアプリ内ブラウザに送るか確認
	public static bool CheckReferrerSendToAppBrowser(){
		if (!Property.release) {
			return false;
		}
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		return ajc.CallStatic<bool>("CheckReferrerSendToAppBrowser");
	}

	// ネイティブ：ブラウザ起動
	public static void BootBrowser(string url){
		if (!Property.release) {
			return;
		}
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		ajc.CallStatic("BootBrowserIntent",url);
	}
	
    /// <summary>
    /// 購入済みのアイテムを復元する
    /// </summary>
    public static void RestorePurchasedItem(bool showErrorDialog)
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".InAppBillingHelper");
        ajc.CallStatic("restorePurchasedItem", showErrorDialog);
    }
	
    /// <summary>
    /// URLリンク
    /// </summary>
    public static void OpenURL(string url)
    {
        if (!Property.release)
        {
            return;
        }

		AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if( ajc != null ) {
            ajc.CallStatic("OpenURL", url);
        }
    }
    
	public static bool checkInstallPackage(string pacakg_name)
	{
		// The Java helper returns 1 for an installed package; any other value, and any non-release
		// call, gives false.
		if(!Property.release){ return false; }
		int ret = 0;
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		if( ajc != null ) {
			ret = ajc.CallStatic<int>("checkInstallPackage", pacakg_name);
		}
		return ret == 1;
	}

	public static InjusticeKind checkRootedDevice(){
		// Outside release no check runs and MASK_NONE is returned.
		if(!Property.release){ return InjusticeKind.MASK_NONE; }
		InjusticeKind ret = InjusticeKind.MASK_NONE;
		
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".CheatAppsChecker" );
		if( ajc != null ) {
			ret = (InjusticeKind)ajc.CallStatic<int>("checkRooted");
		}
		return ret;
	}
	
    public static void CancelAllNotification()
    {
        if (!Property.release) {
            return;
        }
        // The notification calls use this fixed Java class name rather than one built from the
        // bundle identifier.
        AndroidJavaClass ajc = new AndroidJavaClass("jp.brarovik.unity.LocalNotificationPlugin");
        
        if (ajc != null) {
            ajc.CallStatic("CancelAll");
        } else {
            Debug.Log("not to be found:jp.brarovik.unity.LocalNotificationPlugin");
        }
    }
    
    //ローカルプッシュ
    public static void RegisterNotification(int id, string title, string body, int afterSeconds)
    {
        if( !Property.release ){ return; }
        AndroidJavaClass ajc = new AndroidJavaClass("jp.brarovik.unity.LocalNotificationPlugin");
        
        if( ajc != null ) {
            ajc.CallStatic("Register", id, title, body, afterSeconds);
        } else {
            Debug.Log("not to be found:jp.brarovik.unity.LocalNotificationPlugin");
        }       
    }

    /// <summary>
    /// ストアレビュー画面を開く
    /// </summary>
    public static void goReview()
    {
        if (!Property.release)
        {
        	return;
        }
        AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
        if( ajc != null ) {
			ajc.CallStatic("goReview");
        }
    }
    
	/// <summary>
	/// リファラ情報を取得する
	/// </summary>
	/// <returns>リファラ情報。存在しない項目は未設定</returns>
	// 引き継ぎリファラを取得
	// a=affiliateid&p=param&c=code
	public static UserFromAttributeData GetInstallReferrer(){
		// Outside release, all three fields are empty strings.
		if( !Property.release ){ return new UserFromAttributeData(){fromAffiliate=string.Empty,fromCode=string.Empty,fromParam=string.Empty}; }
        
        AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		UserFromAttributeData ret = new UserFromAttributeData();
        string referrer = ajc.CallStatic<string>("GetInstallReferrerAtInstall");
		Debug.Log( "Selected Referrer:" + referrer );
		// The referrer is read as key=value pairs joined by '&'. Only pairs that split into
		// exactly two parts with key a, p or c are kept, and a later duplicate key overwrites an
		// earlier one. For example, "a=12&p=x&z=9" sets fromAffiliate to "12" and fromParam to "x"
		// and leaves fromCode as the new object has it. A value that itself contains '=' splits
		// into three parts and is dropped.
		if( referrer.Contains("=")){
			string[] frs = referrer.Split(new char[]{'&'});
			foreach( string fr in frs ){
				if( fr.Contains("=") ){
					Debug.LogError(fr);
					string[] fstr = fr.Split( new char[]{'='} );
					if( fstr.Length == 2 ){
						if(fstr[0] == "a"){ ret.fromAffiliate = fstr[1]; }
						if(fstr[0] == "p"){ ret.fromParam = fstr[1]; }
						if(fstr[0] == "c"){ ret.fromCode = fstr[1]; }
					}
				}
			}
		}
		return ret;
	}

    /// <summary>
    /// クリップボードにCopy
    /// </summary>
    /// <param name="text">コピーするテキスト</param>
    public static void CopyText(string text){
		if( !Property.release ){ return; }
		Debug.Log("COPY:" + text);
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
        if( ajc != null ) {
			ajc.CallStatic("copyToClipboard", text);
        }else{
        	Debug.Log("not to be found:AppHelper");
        }
	}
	
	public static string PasteText()
	{
		// Outside release an empty string is returned.
		if( !Property.release ){ return string.Empty; }
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		string retStr =string.Empty;
        if( ajc != null ) {
			retStr = ajc.CallStatic<string>("pasteFromClipboard");
			
        }else{
        	Debug.Log("not to be found:AppHelper");
			retStr =string.Empty;
        }
		return retStr;
	}

    /// <summary>
    /// Facebookにインスト発行
    /// </summary>
    public static bool PublishInstallToFacebook() {
		bool ret = false;
		if( !Property.release ){ return false; }
		return ret;
	}

    /// <summary>
    /// Line投稿
    /// </summary>
    /// <param name="message"></param>
    /// <param name="action"></param>
    public static void PostLine( string message, Action action = null )
    {
		string LINE_PACKAGE_NAME = "jp.naver.line.android" ;
		// Nothing happens unless the package check reports the app installed, which never happens
		// outside release. The message is percent-escaped into the msg/text URL, so "a b" becomes
		// "a%20b", and the URL is then opened through OpenURL.
		if (checkInstallPackage (LINE_PACKAGE_NAME)) {
			string urlFormat = "line://msg/text/{0}";
			string url = string.Format(urlFormat, Uri.EscapeDataString(message));
			OpenURL(url);
		}
    }

    public static void PostWhatsApp(string message, Action action = null)
    {
        string WHATSAPP_PACKAGE_NAME = "com.whatsapp";
        if (checkInstallPackage(WHATSAPP_PACKAGE_NAME))
        {
            // Unlike in PostLine, the message is passed to Java unescaped as the URL.
            string url = message;
            OpenWhatsAppURL(url);
        }
    }

    private static void OpenWhatsAppURL(string url)
    {
        if (!Property.release)
        {
            return;
        }
        AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (ajc != null)
        {
            ajc.CallStatic("OpenWhatsAppURL", url);
        }
    }
	
	/// <summary>
	/// SMS起動
	/// </summary>
	/// <param name="Title">題名</param>
	/// <param name="ShowText">SMSに予めテーブルされるテキスト</param>
	/// <param name="Address">空白の場合でも存在する必要がある</param>
	public static void OpenMail(string Title, string ShowText, string Address = "")
	{
		if( !Property.release ){ return; }
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
        if( ajc != null ) {
			ajc.CallStatic("OpenMail", Title, ShowText, Address);
        } else {
        	Debug.Log("not to be found:AppHelper");
        }
	}

    /// <summary>
    /// Twitter投稿
    /// ※Nativeな挙動ではパフォーマンスが非常に悪化し、またUnityのライフサイクルに中断が入り
    /// 復帰に時間がかかりログインが解除などが発生するため、Applications.OpenURLで解決する
    /// </summary>
    /// <param name="message"></param>
    /// <param name="action"></param>
    public static void PostTwitter(string message, Action action = null )
    {
		string urlFormat = "https://twitter.com/intent/tweet?text={0}";
        // With no release check here, the escaped intent URL also opens in non-release runs.
        string url = string.Format(urlFormat, Uri.EscapeDataString(message));
        Application.OpenURL(url);

    }

    /// <summary>
    /// GPS 中断からの復帰用　（位置情報設定を開く）
    /// </summary>
	public static void openLocationSettings(){
        if (!Property.release) {
            return;
        }
        AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (ajc != null) {
            ajc.CallStatic("openLocationSettings");
        }
    }

    /// <summary>
    /// Google＋アカウントログイン
    /// </summary>
    public static void googlePlusLogin()
    {
        AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (ajc != null)
        {
            ajc.CallStatic("googlePlayGamesPluginSignin");
        }
    }

	/// <summary>
	/// Google＋アカウント連携
	/// </summary>
	public static void googlePlusConnect() {
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		if( ajc != null ){
			ajc.CallStatic("googlePlayGamesPluginConnect");
		}
	}

    /// <summary>
    /// 実績表示
    /// </summary>
    public static void googlePlusShowAchievement()
    {
        AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (ajc != null)
        {
            ajc.CallStatic("googlePlayGamesPluginShowAchievementsList");
        }
    }

    /// <summary>
    /// Facebookに報告
    /// </summary>
    public static void postFacebook(
        string link_url,
        string name,
        string description,
        string caption,
        string picture_url
		) {
		if( !Property.release ){ return; }
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier  + ".AppHelper");
        if( ajc != null ) {
            ajc.CallStatic("postFacebookWall", 
				link_url,
				name,
				description,
				caption,
				picture_url
			);
        }
	}
	
    /// <summary>
    /// カメラかギャラリから取得したデータをnativeな処理（クリップポート）に受け渡す
    /// </summary>
    /// <param name="bytedata"></param>
    public static void SetImage(byte[] bytedata) {
        AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper");
        if( ajc != null ) {
            ajc.CallStatic("SetImage",bytedata);
        }        
    }

    /// <summary>
    /// バージョン情報取得
    /// </summary>
    /// <returns>バージョン情報</returns>
	public static string getVersion() {
	    // Any exception is swallowed, and the cached versionName is returned.
	    try {
	        AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".NetworkHelper");
	        if( ajc != null ) {
	            versionName = ajc.CallStatic<string>("getVersionName");
	        }
	    } catch (Exception) {
	        //例外の場合はデフォルト値を返す
	    }
		return versionName;
    }

	public static bool FileExists(string path)
	{
		AndroidJavaClass ajc = new AndroidJavaClass( Property.BundleIdentifier + ".AppHelper" );
		if( ajc != null ) {
			// Only the file name is sent, so "data/levels/a.bytes" is checked as "a.bytes"; this
			// method has no release check.
			bool res = ajc.CallStatic<bool>("AssetsFileExists", Path.GetFileName( path ));
			return res;
		}
		return false;	
	}
}
