/*
 * Controls the fishing-event signboard. Awake registers the single instance. While the campaign
 * flag is off, Update hides every part each frame. SetEnableAchievementObject starts or stops the
 * looping animation and particles. TapAction records the tap and camera flags, refreshes the hand,
 * stops the loop and resets the board. It then sends the event's number, length and count through
 * WebRequest and opens the event news dialog.
 */
using UnityEngine;

/*  
	 * Class overview
	 * イベント時のサインボードのクリックに関するコントローラ
	 * 
	 * <Turn>
	 * 1. サインボードをTapする
	 * 2. カーソルを非表示にし、ゲームのクリックイベントを停止する。
	 * 3. イベントウィンドウを立ち上げる
	 * 4. サインボードのアニメーションを終了する
	 * 
	*/
public class SignboardController : MonoBehaviour
{
	public static SignboardController sInstance;
	private Vector3 defaultPosition = new Vector3(0.0f,0.0f,0.0f);	// キャラ選択サインボードの通常時のpos
	private Vector3 defaultScale = new Vector3(1,1,1);				// キャラ選択サインボードの通常時のscale
	
	
	[SerializeField]
	public GameObject m_Collider;
	[SerializeField]
	public GameObject m_Signboard;
	[SerializeField]
	public GameObject m_Particle;
	[SerializeField]
	public GameObject m_Hand;
	

	// Achievementオブジェクトの表示を知らせる数値
	public int NextAim = 20;
	
	void Awake ()
	{
		// The last SignboardController to run Awake becomes sInstance.
		sInstance = this;
		
	}
	
	void Update()
	{
		// キャンペーンイベント情報を取得
		if(!EventController.IS_FISHING_CAMPAIGN)
		{
			// This runs every frame while the campaign is off, so anything enabled elsewhere is
			// switched off again on the next frame.
			SetEnabledAllChildren(false);
		}
	}
	
	// 配下のレンダリングをON/OFF
	public void SetEnabledAllChildren(bool enabled = true)
	{
		m_Collider.SetActive(enabled);
		m_Signboard.SetActive(enabled);
		SetEnabledParticle(enabled);
		SetHand(enabled);
	}
	
	// Achievement表示用の専用メソッド
	public void SetEnableAchievementObject(bool enabled)
	{
		// 有効にする処理
		if(enabled)
		{
			// パーティクルを吹かせる
			SetEnabledParticle(true);
			
			// Animationを再生
			animation.Play("FishingSignboradLoop");
		}
		// 無効にする処理
		else
		{
			// パーティクルを消す
			SetEnabledParticle(false);
			
			// Animationを停止
			animation.Stop("FishingSignboradLoop");
			
			//看板を元の位置に戻す
			SetSignBoardDefault();
			
		}
	}
	
	public void SetEnabledParticle( bool enabled = true)
	{
		m_Particle.SetActive(enabled);	
	}
	
	public void SetHand(bool enabled = true)
	{
		if(enabled)
		{
			// The hand shows only until finishTutorialTouch is set. A false argument leaves the
			// hand as it is.
			m_Hand.SetActive(!FishingController.GetFishingEventModel().finishTutorialTouch);
		}
	}
	
	public void TapAction()
	{
		// イベントタップフラグを立てる(現在の情報を保存する、初回フラグ)
		FishingController.FinishEventTouchSignBoard();
		
		// カメラ移動が済んでいない時は済んでいる状態にする
		FishingController.FinishEventCameraMove();
		
		#region 手の表示を変更する
		// This runs after the tap is recorded above, so the hand reads the current tutorial flag.
		SetHand(true);
		#endregion	
		
		//Animationをストップさせる
		if(animation.IsPlaying("FishingSignboradLoop"))
		{
			// Stop() with no name stops every animation on the object. Particles are turned off
			// here only if the loop was playing.
			animation.Stop();
			SetEnabledParticle(false);
		}
		
		//看板を元の位置に戻す
		SetSignBoardDefault();
		
		FishingModel.Event fishingEvent = FishingController.GetFishingEventModel();
		Debug.Log("Version:" + fishingEvent.number 
					+ ", length:" + fishingEvent.length 
					+ ", count:" +fishingEvent.count);
		
		#region イベント情報取得処理
		EventNewsDialog eventDialog  = UIController.GetDialog<EventNewsDialog>("DialogEventNews");
		// The length is floored before sending. For example, 12.9 is sent as 12.
		WebRequest.sInstance.setFishingEventParameters( 
				eventDialog,
				fishingEvent.number,
				Mathf.FloorToInt(fishingEvent.length), // 切り捨て
				fishingEvent.count,
				(FishingEventModel result) => //success
				{
					// The web page loads only on success; a failure is only logged.
					eventDialog.EnableLoadWebPage();
					Debug.Log("Success Request");
				},
				() =>//failed
				{
					Debug.Log("Failed Request");
				}
		);
		#endregion
		
		// The dialog opens right away, without waiting for the request's result.
		UIController.sInstance.OpenEventNewsDialog();
	}
	
	
	public void SetSignBoardDefault()
	{
		m_Signboard.transform.localPosition = defaultPosition;
		m_Signboard.transform.localScale = defaultScale;
	}
}
