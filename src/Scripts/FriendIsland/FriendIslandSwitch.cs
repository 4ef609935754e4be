/*
 * Runs a transition that loads the game scene additively while fetching a friend's island save
 * data, and lets the scene activate only once the fetch path has finished. _Load drives the
 * loading meter, waits for the load and any backup in progress, scatters the shooting stars, fades
 * this object out and destroys it. _SetSaveData requests the island data when a target user id is
 * set and, on each failure, shows a dialog and cancels the move. It then resets static state
 * across many game classes before allowing activation. Materials retained in Awake are released in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

//フレンド島切り替え
public class FriendIslandSwitch : MonoBehaviour {
	[SerializeField]
	private Material[] useMaterials;

	[SerializeField]
	private LoadingMeter loadingMeter;

	[SerializeField]
	private float fadeoutTime = 1.0f;

	[SerializeField]
	private ShootingStarManager shootingStar;

	private AsyncOperation loadOperation;

	/// <summary>
	/// Snapshot of the backup flag taken at Start; _Load waits on the live flag only if this was
	/// set.
	/// </summary>
	private bool inAdbancedBackup;

	private void Awake() {
		TextureManager.Retains(useMaterials);
		loadingMeter.SetMeter(0);
		BootController.QuitBootScene = false;
	}

	private void Start() {
		DialogBase.ResetStaticValues();
		this.loadOperation = Application.LoadLevelAdditiveAsync ("game");
		// Holds activation so the game scene does not start until _SetSaveData finishes.
		this.loadOperation.allowSceneActivation = false;

		FriendIslandController.OnStartLoadIsland();
		inAdbancedBackup = GameController.InAdvancedBackup;

		StartCoroutine (_Load ());
		// Both coroutines run side by side. With activation held, isDone stays false, so _Load's
		// first loop lasts until _SetSaveData releases the scene.
		StartCoroutine (_SetSaveData (FriendIslandController.MoveIslandUserId));
		BackGroundAnimation.sInstance.SetBg (false);
	}

	private IEnumerator _SetSaveData(string userId) {
		string friendIslandSaveData = null;
		bool success = false;

		// An empty user id skips the fetch and goes straight to the reset and activation.
		if(!string.IsNullOrEmpty(userId))
		{
			// 島データ取得
			bool finished = false;
			// When FaildLoad is set, no request is made. The save data stays null, which leads to
			// the FRIEND_ISLAND_DATAFAILED1 dialog and then to the FRIEND_ISLAND_DATAFAILED2
			// dialog.
			if(FriendIslandController.FaildLoad == false)
			{
				// 島データ取得
				Singleton<HTTPRequest2>.I.RequestAPI<FriendIslandGetIslandModel>
				(
					"/friendisland/getfriendisland",
					HTTP.MakePostParams2("id", userId),
					result=>{
					
					ErrorCode resultErrorCode = result.GetErrorCode();
					if(resultErrorCode == ErrorCode.Ok)
					{
						// 成功
						friendIslandSaveData = result.saveData;
						FriendIslandController.IsCatFood = result.isCatfood;
						FriendIslandController.IsButterfly = result.isButterfly;
						FriendIslandController.IsFunassyi = result.isFunassyi;

						UIController.sInstance.SetAlreadyLike(result.alreadyLike);
						UIController.sInstance.SetAlreadyFriend(result.alreadyFriend);
						
						Debug.Log("catfood:" + result.isCatfood);
					}
					else
					{
						// 失敗
						UIController.OpenNetworkErrorDialog(result.error, null);
						
						// 自分の島へ戻り
						FriendIslandController.CancelMoveIsland();
					}
					
					// Set in both the success and error-code branches. In the network-failure
					// callback below it is set only when the error dialog closes.
					finished = true;
				},
				()=>{
					// 失敗
					UIController.OpenNetworkErrorDialog(null,
					delegate(){
						finished = true;
					});

					// 自分の島へ戻り
					FriendIslandController.CancelMoveIsland();
				});
			}
			else
			{
				finished = true;
			}
			
			// 処理が終わるまでループ
			while(finished == false) yield return null;
			yield return null;

			// 処理成功
			if(!String.IsNullOrEmpty(friendIslandSaveData))
			{
				// 島データ書き込み
				int version;
				success = FriendIslandController.SetFriendIslandSaveData(friendIslandSaveData, out version);

				// データバージョンチェック
				if(success && version > Property.SAVE_DATA_VERSION)
				{
					// 失敗            
			        bool onFinished = false;
			        UIController.OpenOkDialogStartCoroutine(
			            null,
			            GameString.GetString("FRIEND_ISLAND_DATAFAILED3"),
			            ()=>{
			                onFinished = true;
			            }
			        );
			        
			        while(!onFinished) yield return null;

					success = false;
				}
			}
			else
			{
				// 失敗            
		        bool onFinished = false;
		        UIController.OpenOkDialogStartCoroutine(
		            null,
		            GameString.GetString("FRIEND_ISLAND_DATAFAILED1"),
		            ()=>{
		                onFinished = true;
		            }
		        );
		        
		        while(!onFinished) yield return null;
			}
			
		  	// ダイアログ待ち
			if(Singleton<DialogManager>.I != null && Singleton<DialogManager>.I.IsShowingDialog())
			{
				// Started without being awaited, so the steps below do not wait for it.
				StartCoroutine(WaitForCloseDialog());
			}

			// 失敗してたら終了
			if(!success)
			{
				// 失敗            
		        bool onFinished = false;
		        UIController.OpenOkDialogStartCoroutine(
		            null,
		            GameString.GetString("FRIEND_ISLAND_DATAFAILED2"),
		            ()=>{
		                onFinished = true;
		            }
		        );
		        
		        while(!onFinished) yield return null;

				// Every failure path ends here after its dialog is dismissed, returning the player
				// to their own island.
				FriendIslandController.CancelMoveIsland();
			}
		}

		// Runs on every path, including an empty user id, just before the scene is allowed to
		// activate.
		_ResetValues();
		
		loadOperation.allowSceneActivation = true;
	}
	
	private IEnumerator WaitForCloseDialog(){
		
		if(Singleton<DialogManager>.I.IsShowingDialog())
		{
			while(Singleton<DialogManager>.I.IsShowingDialog()) yield return null;
			
			yield return null;
		}
	}

	private static void _ResetValues() {
		// 初期化
		Debug.LogError("Reset Values@@@");
		
		DecopartsManager.ResetStaticValues();
		DialogBase.ResetStaticValues();
		Character.ResetStaticValues();
		TutorialBase.ResetStaticValues();
		SpeechManager.ResetStaticValues();
		TutorialLine.ResetStaticValues();
		TouchController.ResetStaticValues();
		DebugMenu.ResetStaticValues();
		TreeManager.ResetStaticValues();
		TextMeshHelper.ResetStaticValues();
		ShopDialog.ResetStaticValues();
		FieldManager.ResetStaticValues();
		ObjectManager.ResetStaticValues();
		GameController.ResetStaticValues();
		UIController.ResetStaticValues();
		FlowerBedManager.ResetStaticValues();

		if(BackGroundAnimation.sInstance != null)
			BackGroundAnimation.sInstance.SetBg(false);
	}

	private IEnumerator _Load() {
		do
		{
			// Adds 0.1 and caps at 0.999, so the meter never shows 100 during loading. At 0.9,
			// where held activation stops progress, the meter shows 0.999, or 99.
			float per = Mathf.Clamp(loadOperation.progress + 0.1f, 0f, 0.999f);
			loadingMeter.SetMeter(per);
			yield return null;
		} while(!loadOperation.isDone);
		
		yield return null;
		loadingMeter.Hide();
		
		if(inAdbancedBackup) {
			while(GameController.InAdvancedBackup) {
				yield return null;
			}
		}

		// 星四散
		this.shootingStar.emit = false;
		this.shootingStar.AllStarTap();

		yield return StartCoroutine(FadeOutBg());

		BootController.QuitBootScene = true;

		// Local notifications are cancelled only when the game is not in the friend island.
		if(FriendIslandController.In() == false)
		{
			LocalNotificationPlugin.CancelAll();
		}

		Destroy (this.gameObject);
	}

	private IEnumerator FadeOutBg() {
		AlphaSetter setter = new AlphaSetter();
		setter.Initialize(this.gameObject);
		float t = 0;
		while(t < fadeoutTime) {
			// Alpha falls linearly from 1 to 0 over fadeoutTime. The loop can stop short of 0, so
			// alpha is forced to 0 afterward.
			float a = Mathf.Clamp01(1f - t/fadeoutTime);
			setter.SetAlpha(a);

			yield return null;
			t += Time.deltaTime;
		}
		setter.SetAlpha(0);
		yield return null;
	}

	private void OnDestroy() {
		// Pairs with the Retains call in Awake.
		TextureManager.Releases(useMaterials);
	}
}
