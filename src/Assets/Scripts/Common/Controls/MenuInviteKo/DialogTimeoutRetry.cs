/*
 * A message dialog that breaks a text into lines, shows it with the success object on and the
 * failed object off, and closes from its buttons. SetMessage splits the text on literal
 * backslash-n sequences. When there are none, it can insert line breaks at a fixed width instead.
 * Close and Retry only close this dialog. Any other button also closes DialogInput afterwards, and
 * it opens the LINE matching menu when the DialogInvite manager reports an existing user island. A
 * callback from SetAction runs when closing finishes, before deactivation.
 */
using UnityEngine;

public class DialogTimeoutRetry : DialogBase
{
    //MainTextを入れる枠
    public TextMeshHelper   m_MainText;
	public GameObject m_FAILED;
	public GameObject m_SUCCESS;

	// フレンドキャンペーン用のやつ
	System.Action action=null;

	/// <summary>
	/// Stores the callback that FinishClose runs before the GameObject is deactivated. A new call
	/// overwrites the earlier one.
	/// </summary>
	public void SetAction(System.Action act){
		action = act;
	}

    //表示するメッセージ
    public void SetMessage(string message,bool autoLineFeed=true)
    {
        string formatedTxt=string.Empty;
        // Each two-character sequence of a backslash followed by n becomes a single backslash, and
        // the text is then split on backslashes, so a plain backslash splits too. For example, AB
        // followed by backslash-n and CD yields the parts AB and CD.
        string[] separateTxt = message.Replace("\\n","\\").Split('\\');
        // Fewer than two parts means no separator was found. The message is then either used
        // unchanged or wrapped by AutoLineFeed.
        if(separateTxt.Length<2){
            formatedTxt = autoLineFeed ? AutoLineFeed(message) : message;
        }else{
            for(int i = 0;i<separateTxt.Length;i++)
            {
                // Every part, including the last, gets a trailing newline, so the parts AB and CD
                // become AB, newline, CD, newline.
                formatedTxt+= separateTxt[i] + "\n";
            }
        }
        m_FAILED.SetActive(false);
        // Every message set here turns the success object on and the failed object off.
        m_SUCCESS.SetActive(true);
        m_MainText.SetText(formatedTxt);
    }

    /// <summary>
    /// Inserts a newline after every oneLineCharNum characters of the original text, and the index
    /// also counts the newlines already inserted. With 12 characters per line, loop 1 inserts at
    /// 12, loop 2 at 25 and loop 3 at 38. Because the test is &gt;=, a text whose length is an
    /// exact multiple gets a trailing newline: a 12-character text ends with a newline at index 12.
    /// </summary>
    private string AutoLineFeed(string text){
        int oneLineCharNum = 12;
        int loop = 1;
        string addString = "\n";
        // Any language index other than 0 doubles the width to 24 characters per line.
        if(Property.LanguageIndex!=0){
            oneLineCharNum = oneLineCharNum*2;
        }
        while (true)
        {
            int lineFeedIndex=oneLineCharNum*loop+(loop-1)*addString.Length;
            if(text.Length>=lineFeedIndex){
                text = text.Insert(lineFeedIndex,addString);
            }else{
                break;
            }
            loop++;
        }

        return text;        
    }
    //ボタン
    public override void ButtonReleased(ButtonManager iButton)
    {
        // Close and Retry close only this dialog. Any other button name falls to default and
        // closes both this dialog and DialogInput, chained through close callbacks so they close
        // in order.
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(name);
				break;
            case "RetryButton":
				UIController.CloseDialog(name);
				break;
            default:
		Debug.Log ("Default Close");
		// Checked before closing starts, since a true result also sets
		// LineMatchingMenuDialog.forceSetUserId.
		if (CheckOpenLineMatchingMenu ()) {
		    UIController.CloseDialog(name, () => {
			UIController.CloseDialog ("DialogInput", () => {
			    UIController.OpenDialog ("DialogLineMatchingMenu", null);
			});
		    });

		} else {
		    UIController.CloseDialog(name, () => {
			UIController.CloseDialog ("DialogInput", null);
		    });
		}
		
		break;//常に閉じる
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    //開く前処理
    protected override void StartOpen()
    {
    }

    //リーダーボード等初期化
    public void initComplete()
    {
		
    }

    protected override void Open()
    {

    }

    //開き終わり
    protected override void FinishOpen()
    {
    }

    //開いた
    protected override void Opened()
    {
        //タッチフラグチェック
        CheckTouch();
    }

    //閉じる
    protected override void StartClose()
    {
    }

    protected override void Close()
    {
    }

    //閉じた
    protected override void FinishClose()
    {
        // The action runs while the dialog is still active, and deactivation follows.
        if(action!=null){
            action();
			Debug.Log("act");
        }
		gameObject.SetActive(false);
    }

    //ラインの部屋チェック
    bool CheckOpenLineMatchingMenu()
    {
	bool result;
	// Looks up the DialogInvite object by name in the scene. parent is null when that object has
	// no InviteDialogManager component, and the result is then false.
	InviteDialogManager parent = GameObject.Find ("DialogInvite")
	    .GetComponent<InviteDialogManager> ();
	
	if (parent != null) {
		result = parent.GetExistUserIsland ();
	} else {
		result = false;
	}

	if (result == true) {
		// Sets the static flag before returning true, so the flag is already set when the close
		// callback later opens the LINE matching menu.
		LineMatchingMenuDialog.forceSetUserId = true;
		return true;
	}
	return false;
    }

}
