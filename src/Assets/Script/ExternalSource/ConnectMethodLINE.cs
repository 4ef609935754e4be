/*
 * Shows a panel for sharing a friend invitation, built from the player's user id, by posting or
 * copying text. Start takes the id from PlayerController or, when that is zero or less, fetches it
 * from the server. Until the fetch settles, m_TouchOKFlag stays false and Update skips CheckTouch.
 * A successful fetch shows the invite objects and a failed one shows the retry objects. The post
 * and copy buttons both format the same invitation text from the id.
 */
using UnityEngine;

public class ConnectMethodLINE : DialogBase {
#region member
    public GameObject LineObjects;
    public GameObject RetryObjects;
    public GameObject m_LineButton;
    private int m_UserId;
    /// <summary>
    /// Gates touch handling in Update; it turns true once an id is known or the fetch has failed,
    /// and false again while a retry is pending.
    /// </summary>
    private bool m_TouchOKFlag = false;
#endregion

    protected override void Start ()
    {
        base.Start ();

	  	m_UserId = PlayerController.GetUserId();
        
        // A stored id of zero or less counts as missing and triggers a server fetch.
        if( m_UserId <= 0 ){
            GetUserId();
        }
        else{
            m_TouchOKFlag = true;
            LineObjectsUISet();
        }

        Debug.Log(m_UserId);
    }

    protected override void Update()
    {
        base.Update();
        
        if( m_TouchOKFlag ){
            this.CheckTouch();
        }
        
        // The Escape key closes the panel every frame, whatever the state of m_TouchOKFlag.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            this.Close();
        }
    }
    
    public void GetUserId(){
        WebRequest.sInstance.GetUserData(
            delegate(UserMyModel result) {
                SuccessAction(result);
            }, delegate() {
                FailedActtion();
            },false);
    }
    
    public void SuccessAction(UserMyModel result){
        m_UserId = result.my.id;
        
        // Fills PlayerController's id only when it has none, so an existing id is never
        // overwritten by the fetched one.
        if (PlayerController.GetUserId() <= 0)
        {
            PlayerController.SetUserId(m_UserId);
        }
        
        m_TouchOKFlag = true;
        LineObjectsUISet();
    }
    
    public void FailedActtion(){
        m_TouchOKFlag = true;
        RetryObjectsUISet();
    }
    
    public void LineObjectsUISet(){
        Debug.Log("userId:" + m_UserId);
        LineObjects.SetActive(true);
        RetryObjects.SetActive(false);
    }
    
    public void RetryObjectsUISet(){
        LineObjects.SetActive(false);
        RetryObjects.SetActive(true);
    }
    
    public void PostLine(){
        // The localized format string receives the invitation URL built from the user id as
        // argument 0 and a fixed link as argument 1.
        string poststr = string.Format(GameString.GetString("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl(m_UserId.ToString()), "http://s.short-link.example/r/h/e/");
        Debug.Log("poststr:" + poststr);
        
        Native.PostLine(poststr);
    }
    
    protected override void StartOpen(){
        // Passes this panel's z position and -5 to MoveFriendIslandDialog.SetCatPosition;
        // FinishClose undoes this with ResetCatPosition.
        MoveFriendIslandDialog.SetCatPosition(transform.position.z, -5f);
    }
    protected override void FinishClose(){
        MoveFriendIslandDialog.ResetCatPosition();
        this.gameObject.SetActive(false);
    }
    
    public override void ButtonReleased(ButtonManager iButton){
        switch(iButton.name){
        	case "LINEButton":
        		PostLine();
        	    break;
        	
        	case "CopyButton":
        		Debug.Log("copy");

        		string copytext = string.Format(GameString.GetString("FRIEND_ISLAND_LINE_INVITE_TEXT"), LINEMatching.GetInvitationUrl(m_UserId.ToString()), "http://s.short-link.example/r/h/e/");
        		Native.CopyText(copytext);
			    
			    UIController.OpenOkDialogStartCoroutine(string.Empty,GameString.GetString("FRIEND_INVITE_COPY_TEXT"),null,null,false);
        	    break;
        	
        	case "RetryButton":
        		// Touch handling stays off until the new fetch calls back with success or failure.
        		m_TouchOKFlag = false;
        		GetUserId();
        	    break;
        	
        	case "CloseButton":
                UIController.CloseDialog(name, null as System.Action);
        	    break;        
        	    
        }

    }

    public override bool IsMoneyEnable(){
        return false;        
    }

    private void CheckInstallLine()
    {
        // Shows m_LineButton only when Native.checkInstallPackage reports the given package as
        // installed.
        m_LineButton.SetActive(Native.checkInstallPackage("jp.naver.line.android"));
    }
}
