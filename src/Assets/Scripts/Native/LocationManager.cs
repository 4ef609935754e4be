/*
 * Runs one timed location request on Android. StartAcquiringLocation clears the coordinates, sets
 * ACQUIRING and asks the native AppHelper to start updates. It then polls once per second until a
 * callback changes the status or 30 seconds pass, stops updates, and settles on TIME_OUT, FAILED
 * or COMPLETE. The native side reports back through LocationChanged, which parses a JSON payload
 * into Latitude and Longitude and sets COMPLETE, or through LocationUpdateFailed, which sets
 * FAILED. IsCompleted lets another coroutine wait until the status leaves ACQUIRING, and
 * GenerateLocationDataHash turns the current coordinates into an MD5 hex string.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 位置情報を取得するマネージャクラス
/// </summary>
public class LocationManager : Singleton<LocationManager> {
    //タイムアウトになるまでの時間
    private const int time_out_secound = 30;  

    /// <summary>
    /// ステータス
    /// </summary>
    public enum STATUS {
        /// <summary>
        /// NONE is the state before any request and after InitStatus; only ACQUIRING keeps the wait
        /// loops running.
        /// </summary>
        NONE = -1,      //初期化未実行
        ACQUIRING,      //取得中
        TIME_OUT,       //タイムアウト
        FAILED,         //GPS利用場所が利用できない
        COMPLETE        //データ取得終了
    };

    //希望する位置精度（メートル単位）
	const float desiredAccuracyInMeters = 50f;

    //緯度
    [SerializeField]
    double m_Latitude = 0;
    //経度
    [SerializeField]
    double m_Longitude = 0;

    //ステータス
    [SerializeField]
    STATUS m_CurrentStatus = STATUS.NONE;
    
    //初期化
    protected override void Initialize () {
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start () {
        // 廃棄不可に設定
        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// ステータス初期化
    /// </summary>
	public void InitStatus() {
		// Resetting to NONE ends a pending IsCompleted wait at its next one-second check, since
		// that wait only loops while the status is ACQUIRING.
		CurrentStatus = STATUS.NONE;
    }

    /// <summary>
    /// 取得開始
    /// </summary>
    /// <returns>処理に使うIEnumeratorオブジェクト</returns>
    public IEnumerator StartAcquiringLocation() {
		Latitude = 0;
		Longitude = 0;
        
		// データの解析中に変更
		CurrentStatus = STATUS.ACQUIRING;

		// If the user has turned location services off, no native update is started and the
		// coroutine ends at once with FAILED.
		if(!Input.location.isEnabledByUser){
			Debug.LogError("LocationManger\tStatus\tDisable");
			CurrentStatus = STATUS.FAILED;
			yield break;
		}

		// Start service before querying location
		Debug.Log("Location.Start");
		StartLocationUpdate();

		// Wait until service initializes
		int maxWait = time_out_secound;
		// The loop runs at most 30 one-second steps and ends early only when LocationChanged or
		// LocationUpdateFailed moves the status off ACQUIRING. When Property.release is false,
		// StartLocationUpdate makes no native call, so without a callback the full 30 seconds
		// pass.
		while(CurrentStatus == STATUS.ACQUIRING && maxWait > 0){
			yield return new WaitForSeconds(1);
			maxWait--;
		}

		Debug.Log("Location.Stop status:" + Input.location.status);
		// Updates are stopped as soon as the loop ends, before the outcome is decided.
		StopLocationUpdate();
		
		// maxWait below 1 means all 30 waits ran; this check comes before the FAILED check.
		if (maxWait < 1){
			Debug.LogError("LocationManger\tStatus\tTimeOut");
			CurrentStatus = STATUS.TIME_OUT;
			yield break;
		}


		if(CurrentStatus == STATUS.FAILED){
			Debug.LogError("LocationManger\tStatus\tFailed");
			yield break;
		}

		CurrentStatus = STATUS.COMPLETE;
		Debug.Log("Latitude:" + Latitude.ToString() + ", Longitude:" + Longitude.ToString());
	}
    //待機用
    public YieldInstruction IsCompleted() {
        // Returns the Coroutine started on this component so that a caller can yield on it.
        return StartCoroutine(WaitCompleteAcquringLocation());
        
    }
    //動的なデータ切り替えが起こる場合を検知させるため、完了フラグ等は使用しない
    //Instructionに対する完了待ち
    IEnumerator WaitCompleteAcquringLocation(){
        // Polls the shared status each second. If no request is running (NONE, COMPLETE, TIME_OUT
        // or FAILED), the wait ends at once.
        while (CurrentStatus == STATUS.ACQUIRING) {
            yield return new WaitForSeconds(1);
        }
    }

    //ステータス
    public STATUS CurrentStatus {
        get { return this.m_CurrentStatus; }
        private set { this.m_CurrentStatus = value; }
    }
    //緯度
    public double Latitude {
        get { return this.m_Latitude; }
        private set { this.m_Latitude = value; }
    }
    //経度
    public double Longitude {
        get { return this.m_Longitude; }
        private set { this.m_Longitude = value; }
    }


    public string GenerateLocationDataHash() {
        // The two values are joined without a separator before hashing, so 35.5 and 139.7 give the
        // input "35.5139.7"; double.ToString uses the current culture's number format.
        return MD5.GenerateHash(Latitude.ToString() + Longitude.ToString());
    }
    
    /// <summary>
    /// コールバック 位置情報通知
    /// </summary>
    /// <param name="jsonString">送信データ</param>
    public void LocationChanged(string jsonString) {
        // 受信JSON解析
        if (jsonString == null) return;
        LocationDataModel location = Nyanko.JSONSerializer.Deserialize<LocationDataModel>(jsonString);

        // 座標抽出
        double lat = double.Parse(location.lat);
        // double.Parse throws if lat or lon is missing or is not a number in the current culture,
        // and the status then stays as it was.
        double lon = double.Parse(location.lon);
        // 緯度経度設定
        Singleton<LocationManager>.I.Latitude = lat;
        Singleton<LocationManager>.I.Longitude = lon;
        // Setting COMPLETE here is what ends the wait loop in StartAcquiringLocation early.
        Singleton<LocationManager>.I.CurrentStatus = STATUS.COMPLETE;
        
    }

    /// <summary>
    /// コールバック アップデート失敗
    /// </summary>
    /// <param name="jsonString">送信データ</param>
    public void LocationUpdateFailed(string jsonString) {
        // The payload is ignored; FAILED ends the wait loop, and StartAcquiringLocation then
        // reports failure.
        Singleton<LocationManager>.I.CurrentStatus = STATUS.FAILED;
    }

    /// <summary>
    /// 位置情報の取得開始
    /// </summary>
    public static void StartLocationUpdate() {
		// Outside release builds no native call is made.
		if( !Property.release ){ return; }
        //アプリヘルパー取得
        AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (ajc != null) {
            ajc.CallStatic("startLocationUpdate");
        }
	}
    /// <summary>
    /// 位置情報の取得終了
    /// </summary>
    public static void StopLocationUpdate() {
		if( !Property.release ){ return; }
        //アプリヘルパー取得
        AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (ajc != null) {
            ajc.CallStatic("stopLocationUpdate");
        }
    }
}
