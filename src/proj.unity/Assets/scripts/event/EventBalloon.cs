/*
 * Drives the event balloon. Each frame it hides the balloon, its images and its tap collider
 * unless the player is not on a friend's island, an event board is enabled and
 * EventObjectsController reports the balloon as shown. Tapping hides the balloon through that
 * controller, so the next Update deactivates it, then posts the explorer-point save data and opens
 * the event news dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventBalloon : MonoBehaviour
{

	#region SerializedField
	[SerializeField]
	private Transform m_ShopLevelOffset;

	[SerializeField]
	private GameObject m_Balloon;

	[SerializeField]
	private GameObject m_Images;

	[SerializeField]
	private GameObject m_Collider;

	[SerializeField]
	private List<Vector3> m_ShopLevelOffsets;
	#endregion SerializedField

	#region private メンバー変数

	private Vector3 defaultPosition = Vector3.zero;

	private Vector3 defaultScale = Vector3.one;
	#endregion

	#region Monobehaviour

	// Update is called once per frame
	void Update()
	{
		// This check runs before the controller's flag is read, so a disabled event hides a
		// balloon that is still flagged as shown.
		if(FriendIslandController.In() || !EventController.IS_EVENT_BALLOON_ENABLE ||
		   (!EventController.IsFlowerPointEventBoardEnable() && !EventController.IsExplorerPointEventBoardEnable()))
		{
			DisableAll();
			return;
		}

		if ( !EventObjectsController.I.IsBalloonEnable() )
		{
			DisableAll();
		}
		else
		{
			EnabledAll();
		}
	}
	#endregion

	#region タップした時の処理
	/// <summary>
	/// BoardをTapしたときの処理
	/// </summary>
	public void TapAction()
	{
		EventObjectsController.I.HideBalloon();
		EventObjectsController.I.DisableBoardAction();

		// ExplorerPointEventControllerの値取ってくる
		ExplorerPointEventSaveModel saveData = ExplorerPointEventController.I.m_SaveData;
		Debug.Log("@@@ Key : " + saveData.key + " Point : " + saveData.point + " Count : " + saveData.count);

		// UMにPOST
		EventNewsDialog dialog = UIController.GetDialog<EventNewsDialog>("DialogEventNews");
		// The dialog opens right after the request starts, without waiting for it. Only the
		// success callback lets the dialog load its web page; a failed request just logs.
		WebRequest.sInstance.setExplorerPointEventParameters(dialog, saveData.key, saveData.point, saveData.count, 
			(ExplorerPointEventRecvModel result) => {
				// POSTが成功したら,レスポンスをセットしてから,WebViewを表示させる.
				dialog.EnableLoadWebPage();

				// とりあえずDebug.Log
				Debug.Log("Success Request");
			}, () => {
				// POSTが失敗したら,バルーンを消すのみ.
				Debug.Log("Failed Request");
			});

		// 	告知画面は常にきれいな状態で開くので、スタート画面へ戻　
		UIController.sInstance.OpenEventNewsDialog( EventController.EXPLORER_POINT_EVENT.url );
	}
	#endregion タップした時の処理

	#region Balloonオブジェクトの表示非表示処理
	private void EnabledAll()
	{
		m_Balloon.SetActive(true);
		m_Images.SetActive(true);
		m_Collider.SetActive(true);
		// A dummy shop level of -1 leaves the offset unchanged. Any other level indexes
		// m_ShopLevelOffsets, so the list needs an entry for every level that can be returned.
		if (ShopLevelController.GetDummyShopLevel() != -1)
		{
			m_ShopLevelOffset.localPosition = m_ShopLevelOffsets[ShopLevelController.GetDummyShopLevel()];
		}
	}

	private void DisableAll()
	{
		m_Balloon.SetActive(false);
		m_Images.SetActive(false);
		m_Collider.SetActive(false);
	}
	#endregion
}
