/*
 * Drives the settings dialog: sound, notification, stopper and security switches, a back button
 * that moves between sub-pages, and entries for help pages, the present box, serial input,
 * advanced and achievement screens. Each open resets the UI from saved preferences and fires
 * asynchronous requests that reveal the advanced and serial buttons when they answer. The sound
 * and notification switches save to PrefsAccessor at once, while the stopper and security switches
 * also go through server requests. m_PageType records which sub-page the back button returns from,
 * and m_SecurityError links the security switch to the close and back paths, which undo the switch
 * when no password request was confirmed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ConfigDialog : DialogBase {
    /// <summary>
    /// JP-layout switches; the US-suffixed fields below mirror the SE, BGM and push switches for
    /// the other layout, are toggled together with them and never saved on their own.
    /// </summary>
    public OnOffButton m_SEButton;
    public OnOffButton m_BGMButton;
    public OnOffButton m_PushButton;
    public OnOffButton m_StopperButton;
    public OnOffButton m_SecurityButton;
    public OnOffButton m_SEButtonUS;
    public OnOffButton m_BGMButtonUS;
    public OnOffButton m_PushButtonUS;
    
    public GameObject m_BackButton;
    /// <summary>
    /// ResetUI and BackButtonLogic always make exactly one of m_TopGroup and m_TopGroupUS active,
    /// chosen by Property.IsJP().
    /// </summary>
    public GameObject m_TopGroup;
    public GameObject m_TopGroupUS;
    public GameObject m_StopperOnMessage;
    public GameObject m_StopperOffMessage;
    public GameObject m_SecurityGroup;
    public GameObject m_DetailText;
    public GameObject m_InputPasswordGroup;
    public GameObject m_SetPasswordGroup;
    public GameObject m_InputErrorText;
    public GameObject m_SetErrorText;
    public GameObject m_SecurityOnMessage;
    public GameObject m_SecurityOffMessage;
    public GameObject m_PresentBoxButton;
    public GameObject m_PresentBoxButtonUS;
    
    /// <summary>
    /// Text holders for the password pages. Their keyboard callbacks store nothing, so
    /// SaveSecurityStatus reads the text with GetText at the moment the request is sent.
    /// </summary>
    public Keyboard m_NewPassword;
    public Keyboard m_ConfirmPassword;
    public Keyboard m_InputPassword;
    
    /// <summary>
    /// Sub-page currently shown; BackButtonLogic branches on it and ResetUI sets it back to TOP on
    /// every open.
    /// </summary>
    private PageType m_PageType;
    private Keyboard m_CurrentKeyboard;
    
    // 保存前ならtrue 保存後ならfalse ダイアログを閉じる際の処理が分岐
    private bool m_SecurityError;
    
    public GameObject m_SerialButton;
    public GameObject m_AchievementButton;
    public GameObject m_AdvancedButton;
    public GameObject m_AdvancedButtonUS;
    public GameObject m_ParentSprite;
    public GameObject m_TitleSprite;
    
    public void ButtonPressed(ButtonManager iButton) {
    }
    /// <summary>
    /// ResetUI runs first so every panel starts on the top page. The two WebRequest calls answer
    /// later, and their callbacks can only switch buttons on.
    /// </summary>
    protected override void StartOpen(){
        ResetUI();
        WebRequest.sInstance.GetAdvancedStatus(
        	(AdvancedModel advancedModel) => {
                AdvancedButtonCheck(advancedModel);
            },true
        );
        WebRequest.sInstance.EnabledSerialCodeButton(SerialButtonOn);
        
        // For every language other than JP, the parent and title sprites are hidden when assigned;
        // nothing in this class turns them back on.
        if( Property.LanguageIndex != Property.LANGUAGES.JP ){
            if( m_ParentSprite != null ){
                m_ParentSprite.SetActive(false);
            }
            if( m_TitleSprite != null ){
                m_TitleSprite.SetActive(false);
            }
        }
    }
    protected override void Open(){
    }
    protected override void FinishOpen(){
    }
    protected override void Opened(){
        CheckTouch();
    }
    protected override void StartClose(){
    }
    protected override void Close(){
    }
    protected override void FinishClose(){
        this.gameObject.SetActive(false);
    }
    public override void ButtonReleased(ButtonManager iButton) {
        switch (iButton.name) {
            case "BackButton":
                BackButtonLogic();
                break;
            
            case "CloseButton":
                // If the security page was left without a confirmed password request, the switch
                // is flipped back and that restored value is saved before closing.
                if (m_SecurityError) {
                    m_SecurityButton.toggle();
                    PrefsAccessor.SetUseSecurity(m_SecurityButton.m_IsOn);
                }
                UIController.CloseDialog(name, null as Action);
                break;
            
            case "SEButton":
                Native.TrackPageView ("/Config/SE");
                // Both layout variants are toggled so they agree, and the JP button's new value is
                // the one that is saved.
                m_SEButton.toggle();
                m_SEButtonUS.toggle();
                SaveButtonState(m_SEButton);
                break;
            
            case "BGMButton":
                Native.TrackPageView ("/Config/BGM");
                m_BGMButton.toggle();
                m_BGMButtonUS.toggle();
                SaveButtonState(m_BGMButton);
                break;
            
            case "PushButton":
                Native.TrackPageView ("/Config/Notification");
                m_PushButton.toggle();
                m_PushButtonUS.toggle();
                SaveButtonState(m_PushButton);
                break;
            
            case "StopperButton":
                // The new stopper value is saved locally before the server request;
                // SaveStopperStatus flips it back and saves again only when the server answers
                // with an error code.
                m_StopperButton.toggle();
                SaveButtonState(m_StopperButton);
                SaveStopperStatus();
                break;
            
            case "SecurityButton":
                Native.TrackPageView ("/Config/Security");
                // Server-side click logs are sent only inside the game scene, while TrackPageView
                // runs in every scene; the help and present-box entries below follow the same
                // pattern.
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/Security"
                        ) + "]");
                }
                // The switch is flipped here but not saved. Setting m_SecurityError right after
                // means the saved value changes only through SaveButtonState after a successful
                // request, or through the revert on close or back.
                m_SecurityButton.toggle();
                
                // 画面遷移するまでにエラーにするかしないかのフラグを立てる
                m_SecurityError = true;
                // Turning security on leads to the new-password page with the detail text, and
                // turning it off leads to the current-password page; both hide the top groups,
                // show the back button and set m_PageType to SECURITY.
                if (m_SecurityButton.m_IsOn) {
                    m_TopGroup.SetActive(false);
                    m_TopGroupUS.SetActive(false);
                    m_BackButton.SetActive(true);
                    m_SecurityGroup.SetActive(true);
                    m_SecurityOnMessage.SetActive(false);
                    m_SecurityOffMessage.SetActive(false);
                    m_DetailText.SetActive(true);
                    m_InputPasswordGroup.SetActive(false);
                    m_SetPasswordGroup.SetActive(true);
                    m_SetErrorText.SetActive(false);
                    m_PageType = ConfigDialog.PageType.SECURITY;
                } else {
                    m_TopGroup.SetActive(false);
                    m_TopGroupUS.SetActive(false);
                    m_BackButton.SetActive(true);
                    m_SecurityGroup.SetActive(true);
                    m_SecurityOnMessage.SetActive(false);
                    m_SecurityOffMessage.SetActive(false);
                    m_DetailText.SetActive(false);
                    m_SetPasswordGroup.SetActive(false);
                    m_InputPasswordGroup.SetActive(true);
                    m_InputErrorText.SetActive(false);
                    m_PageType = ConfigDialog.PageType.SECURITY;
                }
                // Clears all three password fields so text from an earlier attempt is not sent
                // again.
                InputAreaReset();
                break;
            
            case "NewPassword":
                m_CurrentKeyboard = m_NewPassword.GetComponent<Keyboard>();
                // The callback only clears m_CurrentKeyboard; the typed text stays in the Keyboard
                // component for SaveSecurityStatus.
                m_CurrentKeyboard.Open((result, text) =>
                {
                    if (result == Keyboard.RESULT.SUCCESS)
                    {
                    }
                    m_CurrentKeyboard = null;
                });
                break;
            
            case "ConfirmPassword":
                m_CurrentKeyboard = m_ConfirmPassword.GetComponent<Keyboard>();
                m_CurrentKeyboard.Open((result, text) =>
                {
                    if (result == Keyboard.RESULT.SUCCESS)
                    {
                    }
                    m_CurrentKeyboard = null;
                });
                break;
            
            case "InputPassword":
                m_CurrentKeyboard = m_InputPassword.GetComponent<Keyboard>();
                m_CurrentKeyboard.Open((result, text) =>
                {
                    if (result == Keyboard.RESULT.SUCCESS)
                    {
                    }
                    m_CurrentKeyboard = null;
                });
                break;
            
            // Both confirm buttons share SaveSecurityStatus, which picks the set or reset request
            // from the switch's current state, not from which button was pressed.
            case "OKButton":
                SaveSecurityStatus();
            	break;
        	
            case "SetPasswordButton":
                SaveSecurityStatus();
                break;
            
            case "UseButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/terms"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/terms");
                UIController.OpenWebView ("/help/terms");
                break;
            
            case "RubyButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/termsgold"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/termsgold");
                UIController.OpenWebView ("/help/termsgold");
                break;
            
            case "PrivacyButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/privacy"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/privacy");
                // Unlike the other help entries, which open a relative path in the in-app web
                // view, the privacy policy opens an absolute URL through Native.OpenURL.
                Native.OpenURL ("http://www.game-studio.example/app/privacypolicy/hoshinyan/en.html");
                break;
            
            case "TokuteiButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/commercialtransactions"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/commercialtransactions");
                UIController.OpenWebView ("/help/commercialtransactions");
                break;
            
            case "ShikinButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/paymenthelp"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/paymenthelp");
                UIController.OpenWebView ("/help/paymenthelp");
                break;
            
            case "HelpButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/inquiry"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/inquiry");
                UIController.OpenWebView ("/help/inquiry");
                break;
            
            case "LicenseButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/license"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/license");
                UIController.OpenWebView ("/help/license");
                break;
            
            case "ItemizeButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/havingruby"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/havingruby");
                UIController.OpenWebView ("/help/havingruby");
                break;
            
            case "PresentBoxButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/PresentBoxButton"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/PresentBoxButton");
                // The present box opens only after the list request succeeds; a failure shows the
                // network error dialog instead.
                WebRequest.sInstance.GetPresentList (
                	(PresentListModel result) => {
                        UIController.OpenDialog ("DialogPresentBox", null);
                    },
                	() => {
                        UIController.OpenNetworkErrorDialog(null,null);
                    }
                );
                break;
            
            case "SerialButton":
                if(GameController.IsInGameScene()){
                    WebRequest.sInstance.sendLogData(
                        "[" + LogController.GenerateLogDataJson(
                        LogController.LogTableType.Click, LogController.LogFromType.None
                        , LogController.LogToType.None, "/Config/SerialButton"
                        ) + "]");
                }
                Native.TrackPageView ("/Config/SerialButton");
                UIController.OpenDialog("DialogSerialInput",null);
                break;
            
            case "AdvancedButton":
                UIController.OpenDialog("DialogAdvanced",null);
                break;

            case "AchievementButton":

                // Passes a one-second wait when auto-login is not enabled and no wait otherwise.
                if(! Singleton<GameService>.I.IsAutoLoginEnable())
                {
                    StartCoroutine(_ShowAchievements(1));
                }
                else
                {
                    StartCoroutine(_ShowAchievements(0));
                }
                break;

            default:
                break;
        }
    }

    //実績表示ボタンタップ時にタップ中のスプライトがタップされなくてUIが暗転したままになることがあったので、待って表示
    private IEnumerator _ShowAchievements(float waitTimeSec){
        // Runs as a coroutine on this MonoBehaviour, so deactivating the dialog's GameObject
        // before the wait ends stops ShowAchievements from being called.
        yield return new WaitForSeconds(waitTimeSec);
        Singleton<GameService>.I.ShowAchievements();
    }
    
    /// <summary>
    /// Sends resetstopper when the switch is now off and setstopper when it is now on. On SUCCESS
    /// the top groups give way to the matching on or off message and m_PageType becomes STOPPER, so
    /// the back button can return to the top page. Any other error code toggles the switch back and
    /// saves the restored value. A network failure only opens the error dialog, so the toggled
    /// value stays saved.
    /// </summary>
    private void SaveStopperStatus() {
        if (!m_StopperButton.m_IsOn) {
            Singleton<HTTPRequest2>.I.RequestAPI <UserSettingResModel>(
                "/usersetting/resetstopper",
                delegate(UserSettingResModel result) {
                    if (result.GetErrorCode() == ErrorCode.SUCCESS) {
                        m_TopGroup.SetActive(false);
                        m_TopGroupUS.SetActive(false);
                        m_BackButton.SetActive(true);
                        m_StopperOffMessage.SetActive(true);
                        m_PageType = ConfigDialog.PageType.STOPPER;
                    } else {
                        m_StopperButton.toggle();
                        PrefsAccessor.SetUseStopper(m_StopperButton.m_IsOn);
                    }
                },
                delegate() {
                    UIController.OpenNetworkErrorDialog(null, null);
                }, null, true
            );
        } else {
            Singleton<HTTPRequest2>.I.RequestAPI <UserSettingResModel>(
                "/usersetting/setstopper",
                delegate(UserSettingResModel result) {
                    if (result.GetErrorCode() == ErrorCode.SUCCESS) {
                        m_TopGroup.SetActive(false);
                        m_TopGroupUS.SetActive(false);
                        m_BackButton.SetActive(true);
                        m_StopperOnMessage.SetActive(true);
                        m_PageType = ConfigDialog.PageType.STOPPER;
                    } else {
                        m_StopperButton.toggle();
                        PrefsAccessor.SetUseStopper(m_StopperButton.m_IsOn);
                    }
                },
                delegate() {
                    UIController.OpenNetworkErrorDialog(null, null);
                }, null, true
            );
        }
    }
    
    /// <summary>
    /// Follows the same shape as SaveStopperStatus for the security switch. When the switch is off,
    /// it posts the current password to resetpassword; when it is on, it posts the new and
    /// confirmation passwords to setpassword. A non-SUCCESS code keeps m_SecurityError true and
    /// shows the password error dialog, leaving the page open for another try. SUCCESS clears the
    /// flag, hides the input group, shows the off or on message and saves the switch.
    /// </summary>
    private void SaveSecurityStatus() {
        if (!m_SecurityButton.m_IsOn) {
            Singleton<HTTPRequest2>.I.RequestAPI <UserSettingResModel>(
                "/usersetting/resetpassword",
                HTTP.MakePostParams2("nowpassword",m_InputPassword.GetText()),
                delegate(UserSettingResModel result) {
                    ErrorCode error = result.GetErrorCode();
                    if (error != ErrorCode.SUCCESS ){
                        m_SecurityError = true;
                        StartCoroutine(UIController.OpenOkDialog(
                            string.Empty,
                            GameString.GetString("OPTION_SAFETY_PASSERROR"),
                            null,null,false
                        ));
                        // Returning here leaves the switch unsaved, so a later close or back still
                        // reverts it.
                        return;
                    }
                    m_SecurityError = false;
                    m_InputPasswordGroup.SetActive(false);
                    m_SecurityOnMessage.SetActive(false);
                    m_SecurityOffMessage.SetActive(true);
                    SaveButtonState(m_SecurityButton);
                },
                delegate() {
                    UIController.OpenNetworkErrorDialog(null, null);
                }, null, true
            );
        } else {
            Singleton<HTTPRequest2>.I.RequestAPI <UserSettingResModel>(
                "/usersetting/setpassword",
                HTTP.MakePostParams2(
                    "newpassword",m_NewPassword.GetText(),
                    "confirmpassword",m_ConfirmPassword.GetText()
                ),
                delegate(UserSettingResModel result) {
                    ErrorCode error = result.GetErrorCode();
                    if( error != ErrorCode.SUCCESS ){
                        m_SecurityError = true;
                        StartCoroutine(UIController.OpenOkDialog(
                            string.Empty,
                            GameString.GetString("OPTION_SAFETY_PASSERROR"),
                            null,null,false
                        ));
                        return;
                    }
                    m_SecurityError = false;
                    m_SetPasswordGroup.SetActive(false);
                    m_SecurityOnMessage.SetActive(true);
                    m_SecurityOffMessage.SetActive(false);
                    SaveButtonState(m_SecurityButton);
                },
                delegate() {
                    UIController.OpenNetworkErrorDialog(null, null);
                }, null, true
            );
        }
    }
    
    /// <summary>
    /// Restores the top page on every open: the stopper and security sub-pages are hidden, one top
    /// group is shown per language, and every switch is read back from saved preferences.
    /// </summary>
    private void ResetUI() {
        m_PageType = PageType.TOP;
        m_SecurityError = false;
        m_BackButton.SetActive(false);
        m_StopperOnMessage.SetActive(false);
        m_StopperOffMessage.SetActive(false);
        m_SecurityGroup.SetActive(false);
        m_TopGroup.SetActive(Property.IsJP());
        m_TopGroupUS.SetActive(!Property.IsJP());
        
        SetOnOffButtonBySaveData(m_SEButton);
        SetOnOffButtonBySaveData(m_BGMButton);
        SetOnOffButtonBySaveData(m_PushButton);
        SetOnOffButtonBySaveData(m_SEButtonUS);
        SetOnOffButtonBySaveData(m_BGMButtonUS);
        SetOnOffButtonBySaveData(m_PushButtonUS);
        SetOnOffButtonBySaveData(m_StopperButton);
        SetOnOffButtonBySaveData(m_SecurityButton);
        
        // The present box and achievement buttons are shown only when a UIController instance
        // exists, and hidden otherwise.
        if(UIController.sInstance != null){
            m_PresentBoxButton.SetActive(true);
            m_PresentBoxButtonUS.SetActive(true);
            m_AchievementButton.SetActive(true);
        }else{
            m_PresentBoxButton.SetActive(false);
            m_PresentBoxButtonUS.SetActive(false);
            m_AchievementButton.SetActive(false);
        }
    }
    
    private void InputAreaReset(){
        m_NewPassword.Clear();
        m_ConfirmPassword.Clear();
        m_InputPassword.Clear();
    }

    /// <summary>
    /// Reads the preference that matches the button's m_ButtonType; a type outside the five checked
    /// leaves the button as it was.
    /// </summary>
    private void SetOnOffButtonBySaveData(OnOffButton button) {
        if(button.m_ButtonType == OnOffButton.ButtonType.SE){
            SetOnOffButton(button, PrefsAccessor.GetUseSE());
        }else if (button.m_ButtonType == OnOffButton.ButtonType.BGM){
            SetOnOffButton(button, PrefsAccessor.GetUseBGM());
        }else if (button.m_ButtonType == OnOffButton.ButtonType.PUSH){
            SetOnOffButton(button, PrefsAccessor.GetUsePush());
        }else if (button.m_ButtonType == OnOffButton.ButtonType.SECURITY){
            SetOnOffButton(button, PrefsAccessor.GetUseSecurity());
        }else if (button.m_ButtonType == OnOffButton.ButtonType.STOPPER){
            SetOnOffButton(button, PrefsAccessor.GetUseStopper());
        }
    }
    
    private void SetOnOffButton(OnOffButton button, bool isOn) {
        if (isOn) {
            button.On();
        } else {
            button.Off();
        }
    }
    
    /// <summary>
    /// Writes the button's value to the preference that matches its type; a type outside the five
    /// checked writes nothing.
    /// </summary>
    private void SaveButtonState(OnOffButton button) {
        if (button.m_ButtonType == OnOffButton.ButtonType.SE) {
            PrefsAccessor.SetUseSE(button.m_IsOn);
        }else if (button.m_ButtonType == OnOffButton.ButtonType.BGM){
            PrefsAccessor.SetUseBGM(button.m_IsOn);
            // Called after the BGM preference has been written, so the SoundManager sees the new
            // value.
            EL_Singleton<SoundManager>.GetInstance().BGM_Config_Controll();
        }else if (button.m_ButtonType == OnOffButton.ButtonType.PUSH){
            PrefsAccessor.SetUsePush(button.m_IsOn);
        }else if (button.m_ButtonType == OnOffButton.ButtonType.SECURITY){
            PrefsAccessor.SetUseSecurity(button.m_IsOn);
        }else if (button.m_ButtonType == OnOffButton.ButtonType.STOPPER){
            PrefsAccessor.SetUseStopper(button.m_IsOn);
        }
    }
    
    /// <summary>
    /// STOPPER hides both stopper messages and returns to the top page. SECURITY first reverts an
    /// unconfirmed switch, then clears the flag and returns to the top page. TOP closes the dialog.
    /// NONE matches no branch, so back does nothing.
    /// </summary>
    private void BackButtonLogic() {
        if (m_PageType == PageType.STOPPER) {
            m_StopperOnMessage.SetActive(false);
            m_StopperOffMessage.SetActive(false);
            m_BackButton.SetActive(false);
            m_TopGroup.SetActive(Property.IsJP());
            m_TopGroupUS.SetActive(!Property.IsJP());
        } else if (m_PageType == ConfigDialog.PageType.SECURITY) {
            if (m_SecurityError) {
                m_SecurityButton.toggle();
                PrefsAccessor.SetUseSecurity(m_SecurityButton.m_IsOn);
            }
            m_SecurityError = false;
            m_SecurityGroup.SetActive(false);
            m_BackButton.SetActive(false);
            m_TopGroup.SetActive(Property.IsJP());
            m_TopGroupUS.SetActive(!Property.IsJP());
        } else if (m_PageType == ConfigDialog.PageType.TOP) {
            UIController.CloseDialog(name, null as Action);
        }
    }
    
    public void SerialButtonOn(){
        m_SerialButton.SetActive(true);
    }
    /// <summary>
    /// Shows the advanced buttons unless the model reports isNotOpen. When a guest user is present,
    /// it also stores that user's id as the player's id and marks advanced as set in preferences.
    /// </summary>
    public void AdvancedButtonCheck(AdvancedModel advancedModel){
        if( !advancedModel.isNotOpen ){
            AdvancedButtonOn();
        }
        if( advancedModel.guestUser != null ){
            PlayerController.SetUserId(advancedModel.guestUser.userId);
            PrefsAccessor.SetAdvanced(true);
        }
    }
    public void AdvancedButtonOn(){
        m_AdvancedButton.SetActive(true);
        m_AdvancedButtonUS.SetActive(true);
    }
    public override bool IsMoneyEnable(){
        return false;
    }
    /// <summary>
    /// Values of m_PageType read by BackButtonLogic; this class assigns TOP, STOPPER and SECURITY.
    /// </summary>
    public enum PageType : int {
        TOP = 0,
        STOPPER = 1,
        SECURITY = 2,
        NONE = 3,
    }
}
