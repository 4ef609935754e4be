/*
 * Drives the event board. Each frame Update shows or hides the sign, images, collider, particle
 * and hand together, using the same event checks as the balloon. The particle follows
 * m_IsParticleEnable, which EnableAchieveAction sets and DisableAchieveAction clears. The hand
 * follows EventObjectsController's saved flag. Tapping centres the camera, clears the hand, the
 * balloon and the achievement effect, posts the explorer-point save data and opens the event news
 * dialog.
 */
using UnityEngine;

public class EventBoard : MonoBehaviour
{
	private const string ANIMATION_NAME = "EventBoardLoop";

	private Vector3 m_DefaultPosition = Vector3.zero;
	private Vector3 m_DefaultScale = Vector3.one;
	

	#region SerializedField
	[SerializeField]
	private GameObject m_EventBoardSprites;

	[SerializeField]
	private GameObject m_SignBoard;

	[SerializeField]
	private GameObject m_Images;

	[SerializeField]
	private GameObject m_Collider;

	[SerializeField]
	private GameObject m_Particle;

	[SerializeField]
	private GameObject m_Hand;
	#endregion SerializedField

	#region private フィールド
	/// <summary>
	/// This flag is kept apart from the particle's active state because DisableAll turns the
	/// particle off on every hidden frame, and EnabledAll restores it from this flag.
	/// </summary>
	private bool m_IsParticleEnable = false;
	#endregion


	// Update is called once per frame
	void Update()
	{
		if (FriendIslandController.In () || !EventController.IS_EVENT_BOARD_ENABLE ||
		   	(!EventController.IsFlowerPointEventBoardEnable() && !EventController.IsExplorerPointEventBoardEnable()))
		{
			DisableAll();
		}
		else
		{
			EnabledAll();
		}
	}

	/// <summary>
	/// アイテム達成時の処理（キラキラ＆アニメーション再生）
	/// ※不必要な処理が多い様に思います
	/// </summary>
	public void EnableAchieveAction()
	{	
		m_IsParticleEnable = true;
		m_Particle.SetActive(true);
		// Plays through the legacy Animation component on this object.
		animation.Play(ANIMATION_NAME);
	}
	/// <summary>
	/// BoardをTapしたときの処理
	/// </summary>
	public void TapAction()
	{
		GameCamera.Move(transform.position);

		EventObjectsController.I.DisableBoardHand();
		EventObjectsController.I.HideBalloon();
		DisableAchieveAction();

		// ExplorerPointEventControllerの値取ってくる
		ExplorerPointEventSaveModel saveData = ExplorerPointEventController.I.m_SaveData;
		Debug.Log("@@@ Key : " + saveData.key + " Point : " + saveData.point + " Count : " + saveData.count);

		// UMにPOST
		EventNewsDialog dialog = UIController.GetDialog<EventNewsDialog>("DialogEventNews");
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

	/// <summary>
	/// アイテム達成時の処理をなかったことにする
	/// </summary>
	public void DisableAchieveAction()
	{
		m_IsParticleEnable = false;
		m_Particle.SetActive(false);
		animation.Stop(ANIMATION_NAME);
		// The sprites' local position and scale are set back to zero and one, so the board rests
		// at its default pose once the loop animation stops.
		m_EventBoardSprites.transform.localPosition = m_DefaultPosition;
		m_EventBoardSprites.transform.localScale = m_DefaultScale;
	}

	#region EventBoardオブジェクトの表示非表示処理
	private void EnabledAll()
	{
		m_SignBoard.SetActive(true);
		m_Images.SetActive(true);
		m_Collider.SetActive(true);
		m_Particle.SetActive(m_IsParticleEnable);
		// Once DisableBoardHand clears the saved flag, the hand stays hidden even while the board
		// is shown.
		m_Hand.SetActive(EventObjectsController.I.IsBoardHandEnable());
	}

	private void DisableAll()
	{
		m_SignBoard.SetActive(false);
		m_Images.SetActive(false);
		m_Collider.SetActive(false);
		m_Particle.SetActive(false);
		m_Hand.SetActive(false);
	}
	#endregion
}
