using System;
using UnityEngine;

/// <summary>
/// A two-button confirmation whose callbacks run only after the close animation has finished.
/// </summary>
public class YesBackDialog: DialogBase {

	[SerializeField]
	private TextMeshHelper m_MainText;
	[SerializeField]
	private TextMeshHelper m_BackText;
	[SerializeField]
	private TextMeshHelper m_YesText;

	/// <summary>
	/// YESボタンが押されたときに実行する処理のコールバック関数
	/// </summary>
	private System.Action actionYes;

	/// <summary>
	/// BACKボタンが押されたときに実行する処理のコールバック関数
	/// </summary>
	private System.Action actionBack;

	/// <summary>
	/// YESボタンが押されたかどうか
	/// </summary>
	private bool isPressedYes = false;

	/// <summary>
	/// メッセージを渡す
	/// </summary>
	/// <param name="message"></param>
	public void SetMessage(string message,string backText,string yesText)
	{
		m_MainText.SetText(message);
		m_BackText.SetText(backText);
		m_YesText.SetText(yesText);
	}


	/// <summary>
	/// YESとNOのアクションを渡す
	/// </summary>
	/// <param name="actYes"></param>
	/// <param name="actBack"></param>
	public void SetAction(System.Action actYes, System.Action actBack)
	{
		actionYes = actYes;
		actionBack = actBack;
	}


	/// <summary>
	/// オープンドライバー：初め
	/// アニメーションのリセットまで
	/// </summary>
	protected override void StartOpen()
	{
		// Resetting here makes a reused dialog fall back to the Back callback unless Yes is
		// pressed again.
		isPressedYes = false;
	}

	/// <summary>
	/// オープンドライバー：オープンアニメーション再生節
	/// </summary>
	protected override void Open()
	{
		// ダイアログのオープンはコントローラー側で行う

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
		this.gameObject.SetActive(false);
		// Callbacks run after the object is deactivated. Any close that did not come through
		// ButtonOK counts as Back, and a null callback is skipped.
		if ((!this.isPressedYes) && this.actionBack != null)
		{
			this.actionBack();
		}
		else if (this.isPressedYes && this.actionYes != null)
		{
			this.actionYes();
		}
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
		switch (iButton.name)
		{
			// YESボタンが押された
			case "ButtonOK":
				// The flag must be set before CloseDialog so that FinishClose picks the Yes
				// callback.
				this.isPressedYes = true;
				UIController.CloseDialog(this.name);
				break;
			// NOボタンが押された
			case "ButtonByeBye":
				UIController.CloseDialog(this.name);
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
