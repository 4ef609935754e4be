/*
 * Shows one friend's island with its name, like count and icon, and lets the player visit or
 * remove that friend. SetUp stores the model and two callbacks in static fields before the dialog
 * opens. StartOpen builds the icon from the model, and Update refreshes the texts from it every
 * frame. Removal asks for confirmation, then sends a server request while buttons are blocked,
 * runs the remove callback and closes after a short delay. FinishClose destroys the icon and
 * clears the model and the visit callback.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// フレンド島の詳細画面
/// </summary>
public class FriendIslandMenuDialog : DialogBase
{
    #region instance

	#region fields

    /// <summary>
    /// These fields are static, so every instance shares them and they persist between openings.
    /// SetUp must run before StartOpen, or no icon is built.
    /// </summary>
    static FriendListInfoModel m_Model;
    static Action m_OnPushedVisit;
    static Action m_OnPushedRemove;
    [SerializeField]
    FriendIslandIcon m_FriendIslandIcon_Prefab;
	[SerializeField]
	Transform m_IslandIconLocater;
    [SerializeField]
    TextMeshHelper m_IslandNameTextHelper;
    [SerializeField]
    TextMeshHelper m_LikeTextHelper;

    FriendIslandIcon m_FriendIslandIcon;

    /// <summary>
    /// Starts at -1, which no real like count matches, so the first Update with a model always
    /// writes the like text. After that, the text is rebuilt only when the count changes.
    /// </summary>
    int m_CachedLikeCount = -1;

    /// <summary>
    /// True while a remove request is in flight. ButtonReleased ignores every button during that
    /// time, and the error callback sets it back to false.
    /// </summary>
    bool m_IsBlockingButton;

	#endregion
	#region methods

	#region MonoBehaviour methods

    protected virtual void Update()
    {
        base.Update();

        // The name is rewritten every frame, and it is blanked when there is no model or no
        // detail.
        if (m_Model == null || m_Model.friendDetail == null)
        {
            m_IslandNameTextHelper.text = string.Empty;
        }
        else
        {
            m_IslandNameTextHelper.text = m_Model.friendDetail.name;
        }

        // The like text is not cleared when the model becomes null, so it keeps the last value
        // shown.
        if (m_Model != null && m_Model.friendDetail != null)
        {
            int likeCount = m_Model.friendDetail.likeCount;
            if (m_CachedLikeCount != likeCount)
            {
                m_CachedLikeCount = likeCount;
                m_LikeTextHelper.text = string.Format(GameString.GetString("FRIEND_ISLAND_POINT_TEXT"), likeCount.ToString());
            }
        }
    }

	#endregion
	#region other methods

	/// <summary>
	/// Sets up.
	/// </summary>
	/// <param name="model">Model.</param>
	/// <param name="onPushedVisit">On pushed visit.</param>
    public static void SetUp(FriendListInfoModel model, Action onPushedVisit, Action onPushedRemove)
    {
        m_Model = model;
        m_OnPushedVisit = onPushedVisit;
        m_OnPushedRemove = onPushedRemove;
    }

	#endregion

    #endregion

    #region DialogBase

	#region Callback

	/// <summary>
	/// ダイアログ開くとき一度だけ呼ばれる
	/// </summary>
	protected override void StartOpen()
	{
        // Reset on each opening so that a block left over from an earlier remove request does not
        // carry over.
        m_IsBlockingButton = false;
        if( m_Model != null )
        {
			SetUpMyIslandIcon();
        }
	}

	/// <summary>
	/// ダイアログ開く直前に呼ばれる
	/// 
	/// PreloadDialog()から呼ばれた場合は復帰時間の調整がされて
	/// DialogBaseのUpdateではIsWaitingMinimumOpenDuration
	/// の値により遷移時間を待ってから本処理に移行する
	/// </summary>
	protected override void Open()
	{
	}

	/// <summary>
	/// ダイアログを開く遷移が終わったあとに呼ばれる
	/// </summary>
	protected override void FinishOpen()
	{
	}

	/// <summary>
	/// ダイアログが完全に開いたあとに呼ばれる
	/// ちゃんと開いてから遷移確認メッセージ見たいなのを出すとき
	/// などに使われてる
	/// </summary>
	protected override void Opened()
	{
		CheckTouch();
	}

	  /// <summary>
	  /// ダイアログが閉じるとき一度だけ呼ばれる
	  /// </summary>
	  protected override void StartClose()
	{
	}

	/// <summary>
	/// ダイアログ閉じる直前に呼ばれる
	/// </summary>
	protected override void Close()
	{
	}

	/// <summary>
	/// ダイアログを開てる処理が終わって Resource ががアンロードされた後に呼ばれる
	/// </summary>
	protected override void FinishClose()
	{
		this.gameObject.SetActive (false);
        if (m_FriendIslandIcon != null)
        {
            // Each opening instantiates a new icon under the locator. Destroying it here keeps
            // only one icon there across openings.
            Destroy(m_FriendIslandIcon.gameObject);
        }

        // Clearing the static model makes Update blank the name, and StartOpen builds no icon
        // until SetUp runs again.
        m_Model = null;
        m_OnPushedVisit = null;
	}
	  
	#endregion
    
	//==================================================
	#region ボタン入力

	  /// <summary>
	  /// ボタンが離された時呼ばれる
	  /// </summary>
	  /// <param name="iButton">I button.</param>
	public override void ButtonReleased( ButtonManager iButton )
	{
        if (!m_IsBlockingButton)
        {
            switch (iButton.name)
            {
                //閉じるボタン
                case "CloseButton":
                    {
                        UIController.CloseDialog(transform.name);
                    }
                    break;

                // The visit callback runs before the close is requested, so it sees this dialog
                // still open.
                case "VisitButton":
                    {
                        if (m_OnPushedVisit != null)
                        {
                            m_OnPushedVisit();
                        }

                        UIController.CloseDialog(transform.name);
                    }
                    break;

                case "RemoveButton":
                    {
						UIController.OpenYesBackDialog(GameString.GetString("FRIEND_REMOVE_ASK"),
                                                       GameString.GetString("FRIEND_REMOVE"),
                                                       GameString.GetString("BACK"),
                                                       () => //yes
                                                       {
                                                            // Blocking starts only once the player confirms. It
                                                            // lasts until the request fails, or, on success,
                                                            // until the next StartOpen.
                                                            m_IsBlockingButton = true;
                                                            // Reads the static model when the player confirms,
                                                            // so it must still be set when this branch runs.
                                                            WebRequest.sInstance.FriendRemove(
                                                                                              m_Model.friendDetail.userId,
                                                                                              (FriendRemoveModel removeMode) =>
                                                                                              {
                                                                                                  if (m_OnPushedRemove != null)
                                                                                                  {
                                                                                                      m_OnPushedRemove();
                                                                                                  }
                                                                                                  // The remove callback runs first. The close then
                                                                                                  // goes through a coroutine that waits before
                                                                                                  // requesting it.
                                                                                                  StartCoroutine(CloseDialog());
                                                                                              },
                                                                                              () => //ERROR CALLBACK
                                                                                              {
                                                                                                  m_IsBlockingButton = false;
                                                                                              });
                                                       },
                                                       () => //no
                                                       {

                                                       }
                                                       );
                    }
                    break;
            }
        }
	}

	/// <summary>
	/// No callback.
	/// </summary>
	/// <returns>The no callback.</returns>
	System.Action OnPushNo()
	{
		return null;
	}

	#endregion

	//==================================================
	#region Coroutine

	/// <summary>
	/// Closes the dialog.
	/// </summary>
	/// <returns>The dialog.</returns>
    IEnumerator CloseDialog()
	{
        // Waits 0.05 seconds of scaled game time before requesting the close.
        yield return new WaitForSeconds(0.05f);
        UIController.CloseDialog(transform.name);
	}

	#endregion

	//==================================================
	#region method

	/// <summary>
	/// Sets up my island icon.
	/// </summary>
	void SetUpMyIslandIcon()
	{
        // The copy is parented to the locator and reset to zero position and unit scale, so it
        // sits at the locator whatever the prefab's own transform is.
        m_FriendIslandIcon = Instantiate(m_FriendIslandIcon_Prefab) as FriendIslandIcon;
		m_FriendIslandIcon.transform.parent = m_IslandIconLocater;
		m_FriendIslandIcon.transform.localPosition = Vector3.zero;
		m_FriendIslandIcon.transform.localScale = Vector3.one;
        m_FriendIslandIcon.SetupIconOnly(m_Model, false);
		m_FriendIslandIcon.gameObject.SetActive(true);
	}

	#endregion
	
	/// <summary>
	/// マネーを使うかどうか
	/// </summary>
	/// <returns><c>false</c>, if money enabled was ised, <c>true</c> otherwise.</returns>
	public override bool IsMoneyEnable()
	{
		return false;
	}
	#endregion
	#endregion
}
