/*
 * Wraps the game server's HTTP API in a single MonoBehaviour. Nearly every public method builds
 * form parameters with HTTP.MakePostParams2 and passes them, an endpoint path, a success delegate
 * and a failure delegate to Singleton<HTTPRequest2>.I.RequestAPI. Success delegates branch on the
 * response model's GetErrorCode(): NON_ERROR updates shared game state (user id, ruby balance,
 * present box, friend island detail, event present counts) or hands the model to a caller
 * callback, while other codes mostly open UIController's network error dialog. Every method sets
 * the shared m_VisibleConnectingPanel field before its request, and most callbacks set it back to
 * true. Spending ruby is a two-step chain: CheckRuby posts to /gold/check and, on success,
 * UpdateServerRuby posts to /gold/use. Deferred dialogs (login bonus, news, no connection) are
 * opened by coroutines that poll every frame until touch, dialog and boot state allow it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ex2D;
using UnityEngine;

/// <summary>
/// The public methods fall into three groups. Some requests change state, and their responses
/// update PlayerController, dialogs or controllers. Some queries hand the typed model to
/// caller-supplied delegates. The send*ActionLog and similar log calls use responses only to
/// restore m_VisibleConnectingPanel.
/// </summary>
public class WebRequest : MonoBehaviour
{
    /// <summary>
    /// Set to true by CreateUserData when the server returns a positive user id, or when it reports
    /// that the user is already registered. Nothing in this class sets it back to false.
    /// </summary>
    public bool m_CreateFlag;

    /// <summary>
    /// Static flag set to true at the start of every CheckRuby call, before the network check. No
    /// method in this class clears it.
    /// </summary>
    public static bool m_CheckingRubyFlag;

    /// <summary>
    /// Overwritten with NetworkNative.getUniqueDeviceId() by both user-create methods and sent as
    /// the "d" parameter of /user/create.
    /// </summary>
    private string deviceId = string.Empty;

    private string Request = "Request";

    private List<string> errorMessages = new List<string>();

    /// <summary>
    /// A single field shared by every request, so each call overwrites the value chosen by the
    /// previous one. Methods either force it to true, force it to false (CanInvite,
    /// EnabledSerialCodeButton, GetAdvancedStatus, CheckAdvancedAccount), or copy the connect
    /// panel's current activeSelf. Most callbacks then put it back to true.
    /// </summary>
    public bool m_VisibleConnectingPanel = true;

    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance awoke last. Callbacks and coroutines
    /// in this class also reach GetPresentList through it.
    /// </summary>
    public static WebRequest sInstance = null;

    private void Awake()
    {
        sInstance = this;
    }

    private void Start()
    {
    }

    /// <summary>
    /// Fetches the user record (ruby updated without sound) and then the present list. Both
    /// requests pass no callbacks, so this fires them and forgets them.
    /// </summary>
    public void WebRequestStart()
    {
        GetUserData(null, null, false);
        GetPresentList(null, null);
    }

    /// <summary>
    /// Checks only the device's reachability state, not whether the server answers: any value other
    /// than NotReachable counts as online. When offline, it starts SetErrorDialog with the same
    /// type string and returns false, so callers such as CheckRuby, UseRuby and GetPurchaseItemList
    /// skip their request.
    /// </summary>
    public bool IsNetwork(string type)
    {
        bool flag = Application.internetReachability != NetworkReachability.NotReachable;
        if (!flag)
        {
            StartCoroutine(SetErrorDialog(type));
        }
        return flag;
    }

    /// <summary>
    /// Waits until the topmost dialog is in a settled state, then opens the no-connection dialog
    /// for type. It also calls TouchController.PurchaseRubyFailure, so a pending ruby purchase is
    /// rolled back on the touch side.
    /// </summary>
    private IEnumerator SetErrorDialog(string type)
    {
        while (true)
        {
            // In a Unity coroutine, yielding a plain value resumes execution on the next frame, so
            // the dialog state below is polled once per frame.
            yield return 10;
            // With no dialog on top, the message can be shown immediately.
            if (Singleton<DialogManager>.I.ForefrontPanel == null)
            {
                UIController.OpenNetworkNoConnection(type);
                TouchController.sInstance.PurchaseRubyFailure();
                break;
            }
            // Only the NONE, OPENED and FINISH_CLOSE states end the wait. Any other panel state
            // keeps looping, so the no-connection dialog is never stacked onto a panel that is
            // still opening or closing.
            switch (Singleton<DialogManager>.I.ForefrontPanel.GetState())
            {
                case PanelState.NONE:
                case PanelState.OPENED:
                case PanelState.FINISH_CLOSE:
                    UIController.OpenNetworkNoConnection(type);
                    TouchController.sInstance.PurchaseRubyFailure();
                    yield break;
            }
        }
    }

    /// <summary>
    /// Registers this device with the server and stores the returned user id. It forces the
    /// connecting panel visible and reports both server and transport failures through the network
    /// error dialog.
    /// </summary>
    public void CreateUserData()
    {
        m_VisibleConnectingPanel = true;
        deviceId = NetworkNative.getUniqueDeviceId();
        // Install-referrer attribution is optional. With no referrer, or with null fields, each
        // value falls back to an empty string, so all three keys are always posted.
        UserFromAttributeData installReferrer = Native.GetInstallReferrer();
        string parameter = string.Empty;
        string parameter2 = string.Empty;
        string parameter3 = string.Empty;
        if (installReferrer != null)
        {
            parameter = ((installReferrer.fromAffiliate != null) ? installReferrer.fromAffiliate : string.Empty);
            parameter3 = ((installReferrer.fromCode != null) ? installReferrer.fromCode : string.Empty);
            parameter2 = ((installReferrer.fromParam != null) ? installReferrer.fromParam : string.Empty);
        }
        // Key mapping: "a" carries fromAffiliate, "c" carries fromCode and "p" carries fromParam,
        // despite the local variable numbering. "agreement" is always sent as "1".
        Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/create", HTTP.MakePostParams2("agreement", "1", "d", deviceId, "a", parameter, "c", parameter3, "p", parameter2), delegate (UserMyModel result)
        {
            switch (result.GetErrorCode())
            {
                case ErrorCode.NON_ERROR:
                    // A NON_ERROR reply without a my object, or with an id of 0 or less, changes
                    // nothing and shows no dialog. In that case m_CreateFlag stays false.
                    if (result.my != null && result.my.id > 0)
                    {
                        PlayerController.SetUserId(result.my.id);
                        // The success preference is stored before the install event is published,
                        // so a later launch can tell that creation has already completed.
                        PrefsAccessor.SetUserCreateSccess(true);
                        m_CreateFlag = true;
                        Native.PublishInstallToFacebook();
                    }
                    break;
                // An already-registered device still counts as created. The stored user id is left
                // untouched.
                case ErrorCode.ERR_USER_ALREADY_REGISTRY:
                    m_CreateFlag = true;
                    break;
                default:
                    UIController.OpenNetworkErrorDialog(result.error, null);
                    break;
            }
        }, delegate
        {
            // Transport failure: generic error dialog with a null message. m_CreateFlag is not
            // set.
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Sends the same /user/create request as CreateUserData, but leaves m_VisibleConnectingPanel,
    /// m_CreateFlag and the success preference unchanged. It passes no transport-failure handler.
    /// </summary>
    public void CreateUserDataSub()
    {
        deviceId = NetworkNative.getUniqueDeviceId();
        UserFromAttributeData installReferrer = Native.GetInstallReferrer();
        string parameter = string.Empty;
        string parameter2 = string.Empty;
        string parameter3 = string.Empty;
        if (installReferrer != null)
        {
            parameter = ((installReferrer.fromAffiliate != null) ? installReferrer.fromAffiliate : string.Empty);
            parameter3 = ((installReferrer.fromCode != null) ? installReferrer.fromCode : string.Empty);
            parameter2 = ((installReferrer.fromParam != null) ? installReferrer.fromParam : string.Empty);
        }
        Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/create", HTTP.MakePostParams2("agreement", "1", "d", deviceId, "a", parameter, "c", parameter3, "p", parameter2), delegate (UserMyModel result)
        {
            switch (result.GetErrorCode())
            {
                case ErrorCode.NON_ERROR:
                    if (result.my != null && result.my.id > 0)
                    {
                        // The balance from the create response is applied without sound before the
                        // user id is stored.
                        PlayerController.UpdateRuby(result.my.gold, false);
                        PlayerController.SetUserId(result.my.id);
                        Native.PublishInstallToFacebook();
                    }
                    break;
                case ErrorCode.ERR_USER_ALREADY_REGISTRY:
                    // Already-registered replies are ignored here: no flag and no dialog.
                    break;
                default:
                    UIController.OpenNetworkErrorDialog(result.error, null);
                    break;
            }
        }, null);
    }

    /// <summary>
    /// Uploads level, experience and money from PlayerController.sInstance as decimal strings.
    /// Nothing is sent while a friend island is being viewed, so the visited island's state is not
    /// saved as the player's own.
    /// </summary>
    public void SaveUserParamater()
    {
        if (FriendIslandController.In())
        {
            return;
        }
        // The flag follows whatever the connect panel currently shows, and the callbacks restore
        // it to true whatever the outcome.
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/save/param", HTTP.MakePostParams2("lv", PlayerController.sInstance.m_Level.ToString(), "exp", PlayerController.sInstance.m_Experience.ToString(), "money", PlayerController.sInstance.m_Money.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void SaveUserField()
    {
        // Serialised map items. A null result is logged and no request is sent, so an empty map is
        // never uploaded in place of real data.
        string mapItemParamsToString = MapController.GetMapItemParamsToString();
        if (mapItemParamsToString != null)
        {
            m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
            Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/save/field", HTTP.MakePostParams2("field", mapItemParamsToString), delegate
            {
                m_VisibleConnectingPanel = true;
            }, delegate
            {
                // Transport failure only logs. The caller is not notified.
                Debug.LogError("Request Error");
                m_VisibleConnectingPanel = true;
            });
        }
        else
        {
            Debug.LogError("Map Data Is Null");
        }
    }

    /// <summary>
    /// First step of a backup: fetches a BackupModel whose seed the caller needs before calling
    /// SaveBackup. successAct is required and must be non-null; falidAct is optional.
    /// </summary>
    public void SaveBackupPre(Action<BackupModel> successAct, Action falidAct)
    {
        // During an advanced backup the flag is true even when the connect panel is currently
        // hidden.
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf || GameController.InAdvancedBackup;
        Singleton<HTTPRequest2>.I.RequestAPI<BackupModel>("/save/backuppre", delegate (BackupModel result)
        {
            m_VisibleConnectingPanel = true;
            // A reply without a seed is only logged. Neither callback runs, so the caller never
            // learns the result.
            if (result.seed == null)
            {
                Debug.LogError("SaveBackup pre. seed is null");
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            Debug.LogError("SaveBackup pre. Request Error");
            m_VisibleConnectingPanel = true;
            // Transport failure calls falidAct only when one was supplied.
            if (falidAct != null)
            {
                falidAct();
            }
        });
    }

    /// <summary>
    /// Second backup step: posts the serialised data as "data", the hash as "s" and the advanced
    /// flag as "isAdvancedBackup". The response body is ignored.
    /// </summary>
    public void SaveBackup(string jsonData, string hash, int isAdvancedBackup)
    {
        // Both strings are mandatory. A null in either is logged with both values and nothing is
        // sent.
        if (jsonData == null || hash == null)
        {
            Debug.LogError("SaveBackup: any parameter is null. hash=" + hash + ", jsonData=" + jsonData);
            return;
        }
        string parameter = "data";
        string value = jsonData;
        string parameter2 = "s";
        string value2 = hash;
        string parameter3 = "isAdvancedBackup";
        // isAdvancedBackup is sent as its decimal text, for example 1 becomes "1".
        Singleton<HTTPRequest2>.I.RequestAPI<BackupModel>("/save/backup", HTTP.MakePostParams2(parameter, value, parameter2, value2, parameter3, isAdvancedBackup.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            Debug.LogError("SaveBackup. Request Error");
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Asks the server, through /gold/check, whether amount ruby may be spent for type. type must
    /// parse as a UseRubyType member. On success, it routes the result to the shop dialog, the ruby
    /// dialog or TouchController, then calls UpdateServerRuby so that /gold/use records the spend.
    /// On a shortage it shows the caution dialog with the missing count.
    /// </summary>
    public void CheckRuby(string type, string amount, ItemList itemName = ItemList.NONE, bool skipAll = false)
    {
        m_VisibleConnectingPanel = true;
        m_CheckingRubyFlag = true;
        // Offline: IsNetwork has already queued the no-connection dialog, and only the else branch
        // at the end runs.
        if (IsNetwork("Ruby"))
        {
            string empty = string.Empty;
            // Only real items are named. With ItemList.NONE the "itemName" parameter is sent as an
            // empty string; otherwise the item's Japanese display string is looked up by enum
            // name.
            if (itemName != ItemList.NONE)
            {
                empty = GameString.GetJpString(itemName.ToString());
            }
            Singleton<HTTPRequest2>.I.RequestAPI<CheckRubyModel>("/gold/check", HTTP.MakePostParams2("type", type, "amount", amount, "itemName", empty), delegate (CheckRubyModel result)
            {
                switch (result.GetErrorCode())
                {
                    case ErrorCode.NON_ERROR:
                        // The type is parsed as a UseRubyType and compared with raw values 13 and
                        // 16. For those two types, with no error on the result, the else branch
                        // hands completion to TouchController. For every other type, or when
                        // result.IsError() is true, the dialog branches below run.
                        if (((int)Enum.Parse(typeof(UseRubyType), type) != 13 && (int)Enum.Parse(typeof(UseRubyType), type) != 16) || result.IsError())
                        {
                            // Animal and fishing-rod purchases report back to the shop dialog. All
                            // other types go through UseRubyDialog, which first receives the
                            // skip-time and facility-count action logs and then the result.
                            if (ComvertUseRubyType(type) == UseRubyType.buy_animal || ComvertUseRubyType(type) == UseRubyType.buy_fishingrod)
                            {
                                UIController.GetDialog<ShopDialog>("DialogSHOP").UseRubyResult(itemName);
                            }
                            else
                            {
                                UIController.GetDialog<UseRubyDialog>("DialogUseRuby").SendSkipTImeActionLog(skipAll, amount);
                                UIController.GetDialog<UseRubyDialog>("DialogUseRuby").SendAddFacilityCountActionLog(amount);
                                UIController.GetDialog<UseRubyDialog>("DialogUseRuby").UseRubyResult(skipAll);
                            }
                        }
                        else
                        {
                            // The touch controller completes the placement-style purchase itself.
                            TouchController.sInstance.PurchaseRubyResult();
                        }
                        // The local autosave is scheduled and the page view is tracked before the
                        // server is told to deduct. UpdateServerRuby then issues a second request
                        // with the same type and amount.
                        AutoSave.SaveWhenNextFrame();
                        if (itemName != ItemList.NONE)
                        {
                            Native.TrackPageView("/USERUBY/" + itemName.ToString());
                        }
                        UpdateServerRuby(type, amount, itemName);
                        break;
                    // Shortage: LostRuby is the price minus the server balance. For example, a
                    // useRubyCount of 50 and gold of 30 show 20 missing.
                    case ErrorCode.ERR_GOLD_LACK_GOLD:
                        {
                            Dictionary<string, int> type3 = new Dictionary<string, int>
                    {
                        {
                            "LostRuby",
                            result.useRubyCount - result.my.gold
                        }
                    };
                            UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, type3, null);
                            // Clears the ruby dialog's double-touch guard so the player can try
                            // again.
                            UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
                            // Only these two purchase types have touch-side state that must be
                            // undone on a shortage.
                            if (ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts || ComvertUseRubyType(type) == UseRubyType.extend_animalbox)
                            {
                                TouchController.sInstance.PurchaseRubyFailure();
                            }
                            break;
                        }
                    default:
                        // Any other server error passes -1 to PlayerController.UpdateRuby without
                        // sound, before the error dialog opens.
                        PlayerController.UpdateRuby(-1, false);
                        UIController.OpenNetworkErrorDialog(result.error, null);
                        UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
                        if (ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts)
                        {
                            TouchController.sInstance.PurchaseRubyFailure();
                        }
                        break;
                }
            }, delegate
            {
                // Transport failure: generic error dialog plus the same reset, and a rollback for
                // decoparts purchases only.
                UIController.OpenNetworkErrorDialog(null, null);
                UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
                if (ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts)
                {
                    TouchController.sInstance.PurchaseRubyFailure();
                }
            });
        }
        else
        {
            // Offline path: only the double-touch guard is reset, because IsNetwork already
            // handles the message.
            UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
        }
    }

    /// <summary>
    /// Enum.Parse accepts either a member name or a numeric string and throws ArgumentException for
    /// anything else. The int cast round-trip yields the same enum value. Each call parses again.
    /// </summary>
    private UseRubyType ComvertUseRubyType(string type)
    {
        return (UseRubyType)(int)Enum.Parse(typeof(UseRubyType), type);
    }

    /// <summary>
    /// Second step of a ruby spend: posts to /gold/use with the same type and amount, plus the
    /// localised item name under the lowercase key "itemname". Only a NON_ERROR reply moves the
    /// local balance, with sound.
    /// </summary>
    public void UpdateServerRuby(string type, string amount, ItemList itemName = ItemList.NONE)
    {
        string empty = string.Empty;
        if (itemName != ItemList.NONE)
        {
            empty = GameString.GetJpString(itemName.ToString());
        }
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<UseRubyModel>("/gold/use", HTTP.MakePostParams2("type", type, "amount", amount, "itemname", empty), delegate (UseRubyModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode == ErrorCode.NON_ERROR)
            {
                PlayerController.UpdateRuby(result.useRuby.my.gold, true);
            }
            // The double-touch guard is released on every server reply and on transport failure,
            // so the ruby dialog never stays locked after this request.
            UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
        }, delegate
        {
            UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
        });
    }

    /// <summary>
    /// A one-step spend that posts straight to /gold/use without the /gold/check step that
    /// CheckRuby performs first. When offline it does nothing beyond IsNetwork's queued dialog.
    /// </summary>
    public void UseRuby(string type, string amount)
    {
        m_VisibleConnectingPanel = true;
        if (IsNetwork("Ruby"))
        {
            Singleton<HTTPRequest2>.I.RequestAPI<UseRubyModel>("/gold/use", HTTP.MakePostParams2("type", type, "amount", amount), delegate (UseRubyModel result)
            {
                switch (result.GetErrorCode())
                {
                    case ErrorCode.NON_ERROR:
                        // Only decoparts purchases without an error flag go to TouchController.
                        // Every other successful spend, including an erroring decoparts one, is
                        // reported to UseRubyDialog with skipAll false.
                        if (ComvertUseRubyType(type) == UseRubyType.shopitem_decoparts && !result.IsError())
                        {
                            TouchController.sInstance.PurchaseRubyResult();
                        }
                        else
                        {
                            UIController.GetDialog<UseRubyDialog>("DialogUseRuby").UseRubyResult(false);
                        }
                        AutoSave.SaveWhenNextFrame();
                        break;
                    case ErrorCode.ERR_GOLD_LACK_GOLD:
                        {
                            // Here the shortage numbers come from the nested useRuby object. For
                            // example, a count of 12 with gold of 5 gives LostRuby 7.
                            Dictionary<string, int> type2 = new Dictionary<string, int>
                    {
                        {
                            "LostRuby",
                            result.useRuby.useRubyCount - result.useRuby.my.gold
                        }
                    };
                            UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, type2, null);
                            break;
                        }
                    default:
                        PlayerController.UpdateRuby(-1, false);
                        UIController.OpenNetworkErrorDialog(result.error, null);
                        break;
                }
                // This reset runs after every server reply. A transport failure only shows the
                // dialog and leaves the guard set.
                UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
            }, delegate
            {
                UIController.OpenNetworkErrorDialog(null, null);
            });
        }
    }

    /// <summary>
    /// Reads the player's record from /user/my and copies its gold into PlayerController. sound
    /// selects whether the balance update plays feedback. Both callbacks are optional.
    /// </summary>
    public void GetUserData(Action<UserMyModel> successAct = null, Action failedAct = null, bool sound = false)
    {
        // The flag copies the connect panel's state so that this background refresh does not
        // change what is showing. Both outcomes restore it to true.
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/my", delegate (UserMyModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                // A server error shows its message and then calls failedAct. A transport failure
                // calls failedAct without any dialog.
                UIController.OpenNetworkErrorDialog(result.error, null);
                if (failedAct != null)
                {
                    failedAct();
                }
            }
            else
            {
                // The balance is only logged in non-release builds.
                if (!Property.release)
                {
                    Debug.Log("result.my.gold:" + result.my.gold);
                }
                PlayerController.UpdateRuby(result.my.gold, sound);
                if (successAct != null)
                {
                    successAct(result);
                }
            }
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
            if (failedAct != null)
            {
                failedAct();
            }
        });
    }

    /// <summary>
    /// Fetches user settings. successAct must be non-null. failedAct is handed directly to
    /// RequestAPI as the transport-failure handler, so a server error shows the dialog but does not
    /// call failedAct.
    /// </summary>
    public void GetUserSetting(Action<UserSettingModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<UserSettingModel>("/usersetting/my", delegate (UserSettingModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                Debug.Log("result:" + result);
                successAct(result);
            }
        }, failedAct);
    }

    /// <summary>
    /// Same pattern as GetUserSetting for the player's age record: server errors show a dialog
    /// only, and transport failures go to failedAct.
    /// </summary>
    public void GetUserAge(Action<UserAgeMyModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<UserAgeMyModel>("/userage/my", delegate (UserAgeMyModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                Debug.Log("result:" + result);
                successAct(result);
            }
        }, failedAct);
    }

    /// <summary>
    /// Asks the server to lift the age-based purchase limit. failedAct runs on both server errors
    /// and transport failure, and is invoked without a null check on the server-error path.
    /// </summary>
    public void UnlockPurchaseLimit(Action successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<EmptyModel>("/userage/unlocklimit", delegate (EmptyModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
                failedAct();
            }
            else
            {
                successAct();
            }
        }, failedAct);
    }

    /// <summary>
    /// Fetches rockstar parameters without looking at the error code, so successAct receives every
    /// server reply, error or not. Both callbacks are required.
    /// </summary>
    public void GetRockstarParam(Action<RockstarMasterModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<RockstarMasterModel>("/rockstar/getparameter", delegate (RockstarMasterModel result)
        {
            successAct(result);
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            failedAct();
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Claims the item for rock rockId. Server errors only show a dialog; failedAct runs only on
    /// transport failure.
    /// </summary>
    public void GetRockstarItem(int rockId, Action<RockstarGetItemModel> successAct, Action failedAct)
    {
        Debug.Log("WebRequest:GetRockstarItem:" + rockId);
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<RockstarGetItemModel>("/rockstar/getitem", HTTP.MakePostParams2("rock", rockId.ToString()), delegate (RockstarGetItemModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                Debug.Log("result:" + result);
                successAct(result);
            }
        }, failedAct);
    }

    /// <summary>
    /// Requests the catfood item for the friend island currently being visited; the target is the
    /// visited friend's user id from FriendIslandController. A server error shows a dialog without
    /// calling failedAct. A transport failure shows a dialog and then calls failedAct if present.
    /// </summary>
    public void GetCatfoodItem(Action<CatfoodGetItemModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<CatfoodGetItemModel>("/catfood/getitem", HTTP.MakePostParams2("targetUser", FriendIslandController.GetFriendUserId().ToString()), delegate (CatfoodGetItemModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                Debug.Log("itemtype:" + result.type);
                Debug.Log("count:" + result.count);
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            if (failedAct != null)
            {
                failedAct();
            }
        });
    }

    /// <summary>
    /// Same flow as GetCatfoodItem for the flower-seed item on the visited friend's island.
    /// </summary>
    public void GetFlowerSeedItem(Action<FlowerSeedGetItemModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FlowerSeedGetItemModel>("/flower/getitem", HTTP.MakePostParams2("targetUser", FriendIslandController.GetFriendUserId().ToString()), delegate (FlowerSeedGetItemModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                Debug.Log("itemtype:" + result.type);
                Debug.Log("count:" + result.count);
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            if (failedAct != null)
            {
                failedAct();
            }
        });
    }

    /// <summary>
    /// Same flow as GetCatfoodItem for the event item on the visited friend's island.
    /// </summary>
    public void GetFunassyiItem(Action<FunassyiGetItemModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FunassyiGetItemModel>("/event/getfunassyiitem", HTTP.MakePostParams2("targetUser", FriendIslandController.GetFriendUserId().ToString()), delegate (FunassyiGetItemModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                Debug.Log("itemtype:" + result.type);
                Debug.Log("count:" + result.count);
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            if (failedAct != null)
            {
                failedAct();
            }
        });
    }

    /// <summary>
    /// Deposits the reward of achievement id. A reply that is not deposited but already deposited
    /// is only logged and still reaches successAct, so the caller must check isDeposit itself.
    /// </summary>
    public void DepositAchievemntReward(int id, Action<DepositAchievementModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<DepositAchievementModel>("/achievement/deposit", HTTP.MakePostParams2("id", id.ToString()), delegate (DepositAchievementModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
                if (failedAct != null)
                {
                    failedAct();
                }
            }
            else
            {
                if (!result.isDeposit && result.alreadyDeposit)
                {
                    Debug.Log("already deposit!");
                }
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            if (failedAct != null)
            {
                failedAct();
            }
        });
    }

    /// <summary>
    /// Sends the birthday as year, month and a fixed day of 01. No zero padding is applied, so a
    /// single-digit month produces a one-digit month field.
    /// </summary>
    public void UpdateUserAge(int birthYear, int birthMonth, Action<UserAgeUpdateBirthdayModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        string text = birthYear + "-" + birthMonth + "-01";
        Singleton<HTTPRequest2>.I.RequestAPI<UserAgeUpdateBirthdayModel>("/userage/updatebirthday", HTTP.MakePostParams2("birthday", text), delegate (UserAgeUpdateBirthdayModel result)
        {
            switch (result.GetErrorCode())
            {
                case ErrorCode.NON_ERROR:
                    successAct(result);
                    break;
                // An invalid birthday shows the localised tutorial age message rather than the
                // generic error dialog, and successAct is not called.
                case ErrorCode.ERR_USERAGE_INVALID_BIRTH:
                    UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("TUTORIAL_AGE_ERROR", false, true), null, null, false);
                    break;
                default:
                    UIController.OpenNetworkErrorDialog(result.error, null);
                    break;
            }
        }, failedAct);
    }

    /// <summary>
    /// Loads the purchasable ruby packs. When offline, no request is made and neither callback
    /// runs; only IsNetwork's dialog appears.
    /// </summary>
    public void GetPurchaseItemList(Action<PurchaseItemListModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        if (IsNetwork("Ruby"))
        {
            Singleton<HTTPRequest2>.I.RequestAPI<PurchaseItemListModel>("/gold/purchaseitemlist", delegate (PurchaseItemListModel result)
            {
                ErrorCode errorCode = result.GetErrorCode();
                if (errorCode != ErrorCode.NON_ERROR)
                {
                    UIController.OpenNetworkErrorDialog(result.error, null);
                }
                else
                {
                    Debug.Log("result:" + result);
                    successAct(result);
                }
            }, failedAct);
        }
    }

    /// <summary>
    /// Uploads a free-form log only for a sample of users: those whose id modulo 100 equals 2. For
    /// example, id 1302 gives 2 and is sent, while id 1303 gives 3 and returns early.
    /// </summary>
    public void sendLogData(string logData)
    {
        int iD = PlayerController.GetUserId();
        int num = iD % 100;
        if (num != 2)
        {
            return;
        }
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/log/save", HTTP.MakePostParams2("logData", logData), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendUserLevelUpActionLog()
    {
        // Reads the current level at call time, so call this after the level has changed.
        int level = PlayerController.GetLevel();
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/userlevelup", HTTP.MakePostParams2("level", level.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendGetMoneyActionLog(int money, string getMoneyType, string eventType = "none")
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        // eventType defaults to "none" when the caller has no event context.
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/getmoney", HTTP.MakePostParams2("money", money.ToString(), "getMoneyType", getMoneyType, "eventType", eventType), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendUseMoneyActionLog(int money, string useMoneyType)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/usemoney", HTTP.MakePostParams2("money", money.ToString(), "useMoneyType", useMoneyType), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendPushStartActionLog()
    {
        // Unlike the other log calls, this one leaves m_VisibleConnectingPanel as it is, and both
        // callbacks do nothing.
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/pushstart", delegate
        {
        }, delegate
        {
        });
    }

    public void sendGoBackgroundActionLog(int sessionTime)
    {
        // sessionTime is sent as its decimal text.
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/gobackground", HTTP.MakePostParams2("sessionTime", sessionTime.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendViewFriendIslandActionLog(int targetUserId, int fireworksType)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/viewfriendisland", HTTP.MakePostParams2("targetUserId", targetUserId.ToString(), "fireworksType", fireworksType.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendRockStarActionLog(int itemId, int count)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/rockstardeposit", HTTP.MakePostParams2("itemId", itemId.ToString(), "count", count.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendSkiptimeActionLog(string itemType, string itemName, string facility, int count, string useRuby)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        // The item type is sent under the key "type", and count as decimal text.
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/skiptimeitem", HTTP.MakePostParams2("type", itemType, "itemName", itemName, "facility", facility, "count", count.ToString(), "useRuby", useRuby), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendAddFacillityCountActionLog(string facility, int facilityCount, string useRuby)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/addfacilitycount", HTTP.MakePostParams2("facility", facility, "facilityCount", facilityCount.ToString(), "useRuby", useRuby), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendPlayFishingActionLog(bool isWin, string fishName, string rodName, string lureName, long playTime, int fishingLevel)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        // The win flag is encoded as "1" or "0", and playTime is a long written as decimal text.
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/playfishing", HTTP.MakePostParams2("result", isWin ? "1" : "0", "fish", fishName, "rod", rodName, "lure", lureName, "playTime", playTime.ToString(), "fishingLevel", fishingLevel.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendFishingLevelUpActionLog(int level)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/fishinglevelup", HTTP.MakePostParams2("level", level.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendGetEventCurrencyActionLog(int eventId, int count)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/geteventcurrency", HTTP.MakePostParams2("eventId", eventId.ToString(), "count", count.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendUseEventCurrencyActionLog(int eventId, int itemId, int count, int totalCount)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/useeventcurrency", HTTP.MakePostParams2("eventId", eventId.ToString(), "itemId", itemId.ToString(), "count", count.ToString(), "totalCount", totalCount.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendTapButterflyActionLog(int itemId, int count)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapbutterfly", HTTP.MakePostParams2("itemId", itemId.ToString(), "count", count.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendTapMoleActionLog(int itemId, int count)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapmole", HTTP.MakePostParams2("itemId", itemId.ToString(), "count", count.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Encodes each item as "(itemId,count)" using the enum's integer value, joined by commas
    /// without a trailing one. For example, items with values 5 and 7 and counts 3 and 1 give
    /// "(5,3),(7,1)"; an empty list gives an empty string.
    /// </summary>
    public void sendTapBigMoleActionLog(List<Pair<ItemList, int>> getItems, int tapCount)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < getItems.Count; i++)
        {
            stringBuilder.Append("(").Append((int)getItems[i].Key).Append(",")
                .Append(getItems[i].Value)
                .Append(")");
            // A comma follows every entry except the last.
            if (i != getItems.Count - 1)
            {
                stringBuilder.Append(",");
            }
        }
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapbigmole", HTTP.MakePostParams2("getItems", stringBuilder.ToString(), "tapCount", tapCount.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    public void sendTapCrabActionLog(int itemId, int count)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapcrab", HTTP.MakePostParams2("itemId", itemId.ToString(), "count", count.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Same "(id,count)" encoding as sendTapBigMoleActionLog, posted to the big-crab endpoint with
    /// the tap count.
    /// </summary>
    public void sendTapBigCrabActionLog(List<Pair<ItemList, int>> getItems, int tapCount)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < getItems.Count; i++)
        {
            stringBuilder.Append("(").Append((int)getItems[i].Key).Append(",")
                .Append(getItems[i].Value)
                .Append(")");
            if (i != getItems.Count - 1)
            {
                stringBuilder.Append(",");
            }
        }
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/tapbigcrab", HTTP.MakePostParams2("getItems", stringBuilder.ToString(), "tapCount", tapCount.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Same encoding for the items earned from an order, sent under "getItems" with no other
    /// parameter.
    /// </summary>
    public void sendGetItemByOrderActionLog(List<Pair<ItemList, int>> getItems)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < getItems.Count; i++)
        {
            stringBuilder.Append("(").Append((int)getItems[i].Key).Append(",")
                .Append(getItems[i].Value)
                .Append(")");
            if (i != getItems.Count - 1)
            {
                stringBuilder.Append(",");
            }
        }
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/getitembyorder", HTTP.MakePostParams2("getItems", stringBuilder.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Same "(id,count)" encoding, applied to seed counts and sent under "seedCounts".
    /// </summary>
    public void SendSeedCountsActionLog(List<Pair<ItemList, int>> seeds)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < seeds.Count; i++)
        {
            stringBuilder.Append("(").Append((int)seeds[i].Key).Append(",")
                .Append(seeds[i].Value)
                .Append(")");
            if (i != seeds.Count - 1)
            {
                stringBuilder.Append(",");
            }
        }
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/seedcounts", HTTP.MakePostParams2("seedCounts", stringBuilder.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Adds ruby on the server and, on success, applies the returned balance with sound.
    /// oneTimeLimit is sent as "1" or "0". Transport failure has no handler.
    /// </summary>
    public void AddRuby(string amount, bool oneTimeLimit)
    {
        string parameter = oneTimeLimit ? "1" : "0";
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/gold/add", HTTP.MakePostParams2("amount", amount, "oneTimeLimit", parameter), delegate (UserMyModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                PlayerController.UpdateRuby(result.my.gold, true);
            }
        }, null);
    }

    /// <summary>
    /// Fetches the login-bonus list, or the latest news id when no bonus is added, and defers the
    /// matching dialog to a coroutine. debug is forwarded as-is. isResume decides whether a
    /// transport failure is reported to the player.
    /// </summary>
    public void StartLoginBonus(string debug, bool isResume)
    {
        // Skipped entirely while a friend island is shown, so no bonus dialog can appear there.
        if (FriendIslandController.In())
        {
            return;
        }
        // The tutorial is held while news or bonus handling is pending. Each path below either
        // clears this flag or leaves that to a coroutine.
        TutorialLine.StopTutorialByNews = true;
        // This can run before the UI exists; in that case the connecting panel is kept hidden.
        if (UIController.sInstance != null)
        {
            m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        }
        else
        {
            m_VisibleConnectingPanel = false;
        }
        Singleton<HTTPRequest2>.I.RequestAPI<LoginBonusModel>("/loginBonus/list", HTTP.MakePostParams2("debug", debug), delegate (LoginBonusModel result)
        {
            // isAdd is checked before the error code, so a reply with isAdd false always goes to
            // the news path, even if it carries an error.
            if (result.isAdd)
            {
                ErrorCode errorCode = result.GetErrorCode();
                if (errorCode != ErrorCode.NON_ERROR)
                {
                    // On an error, both tutorial flags are released before the dialog opens, so
                    // the tutorial is not left blocked.
                    TutorialLine.StopTutorial = false;
                    TutorialLine.StopTutorialByNews = false;
                    UIController.OpenNetworkErrorDialog(result.error, null);
                }
                else
                {
                    StartCoroutine(OpenLogInBonus(result));
                }
            }
            else
            {
                // With no bonus, the news coroutine decides whether to clear StopTutorialByNews;
                // StopTutorial is released here.
                StartCoroutine(OpenNewsDialog(result.latestNewsId));
                TutorialLine.StopTutorial = false;
            }
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            // On first launch, a failure is reported once the screen is idle. On resume, the
            // failure is silent and the tutorial is simply unblocked.
            if (!isResume)
            {
                StartCoroutine(OpenNetworkNoConnection("LoginBonus"));
            }
            else
            {
                TutorialLine.StopTutorial = false;
                TutorialLine.StopTutorialByNews = false;
            }
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Refreshes the present box. It sends the ids already accepted locally, so the server can
    /// exclude them, and loads the reply into PresentBoxDialog. It returns without a request on a
    /// friend island or before UIController exists.
    /// </summary>
    public void GetPresentList(Action<PresentListModel> successAct = null, Action failedAct = null)
    {
        if (FriendIslandController.In())
        {
            return;
        }
        if (UIController.sInstance == null)
        {
            return;
        }
        m_VisibleConnectingPanel = true;
        string empty = string.Empty;
        // Builds a comma list and trims the trailing comma. For example, ids 4 and 9 give "4,9,"
        // and then "4,9"; with no ids the parameter is an empty string.
        foreach (int presentId in PlayerController.GetPresentIds())
        {
            empty = empty + presentId + ",";
        }
        empty = empty.TrimEnd(',');
        Singleton<HTTPRequest2>.I.RequestAPI<PresentListModel>("/present/list", HTTP.MakePostParams2("acceptedIds", empty), delegate (PresentListModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                // The present data is set before the info, and both are set before successAct, so
                // the callback sees a filled dialog.
                UIController.GetDialog<PresentBoxDialog>("DialogPresentBox").SetPresentData(result, false);
                UIController.GetDialog<PresentBoxDialog>("DialogPresentBox").SetPresentInfo(result);
                if (successAct != null)
                {
                    successAct(result);
                }
            }
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            if (failedAct != null)
            {
                failedAct();
            }
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Accepts the presents listed in ids, a caller-built string. successAct runs only on
    /// NON_ERROR; errors of both kinds only open the error dialog.
    /// </summary>
    public void AcceptPresent(string ids, Action<PresentListModel> successAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<PresentListModel>("/present/accept", HTTP.MakePostParams2("ids", ids), delegate (PresentListModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Redeems a serial code for a campaign. On success, a non-null server message opens an OK
    /// dialog whose close action is failureAct, while successAct runs immediately. A server error
    /// calls neither callback; a transport failure shows the error dialog and calls failureAct.
    /// </summary>
    public void InputSerialCode(int campaignId, string serialCode, Action successAct, Action failureAct)
    {
        m_VisibleConnectingPanel = true;
        Debug.Log("campaignId:" + campaignId + " serialCode:" + serialCode);
        Singleton<HTTPRequest2>.I.RequestAPI<PresentListModel>("/serial/input", HTTP.MakePostParams2("id", campaignId.ToString(), "code", serialCode), delegate (PresentListModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                if (result.message != null)
                {
                    UIController.OpenOkDialogStartCoroutine(string.Empty, result.message, failureAct, null, true);
                }
                successAct();
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            failureAct();
        });
    }

    /// <summary>
    /// Quickly approves the target user as a friend of friendType. successAct runs only on
    /// NON_ERROR.
    /// </summary>
    public void FriendQuickPermit(int targetUserId, int friendType, Action<FriendQuickPermitModel> successAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendQuickPermitModel>("/friend/quickpermit", HTTP.MakePostParams2("targetUserId", targetUserId.ToString(), "friendType", friendType.ToString()), delegate (FriendQuickPermitModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Registers the player's location and hash for nearby-friend matching. onSuccess runs after
    /// any server reply, including error codes (after their dialog), but not after a transport
    /// failure.
    /// </summary>
    public void createGeoHash(double lat, double lon, string hash, Action<GeoCreateFriendModel> onSuccess = null)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<GeoCreateFriendModel>("/geo/createfriend", HTTP.MakePostParams2("lat", lat.ToString(), "lon", lon.ToString(), "hash", hash), delegate (GeoCreateFriendModel result)
        {
            if (result.GetErrorCode() == ErrorCode.NON_ERROR)
            {
                if (result.success)
                {
                    Debug.Log("(success)/geo/createfriend");
                }
                else
                {
                    Debug.Log("createGeoHash faild");
                }
            }
            else
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            // Callers must check the error code and result.success themselves, because this
            // delegate receives failures too.
            if (onSuccess != null)
            {
                onSuccess(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Searches for users near the given location and hash, logging each match when userList is
    /// present. Like createGeoHash, onSuccess receives every server reply.
    /// </summary>
    public void searchGeoHash(double lat, double lon, string hash, Action<GeoSearchFriendModel> onSuccess = null)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<GeoSearchFriendModel>("/geo/searchfriend", HTTP.MakePostParams2("lat", lat.ToString(), "lon", lon.ToString(), "hash", hash), delegate (GeoSearchFriendModel result)
        {
            if (result.GetErrorCode() == ErrorCode.NON_ERROR)
            {
                if (result.userList != null)
                {
                    foreach (FriendListInfoModel user in result.userList)
                    {
                        Debug.Log("<Color=#00ffff>userId:" + user.friendDetail.userId + " name:" + user.friendDetail.name + " level:" + user.friendDetail.lv + "</Color>");
                    }
                }
                else
                {
                    Debug.Log("user not found!");
                }
            }
            else
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            if (onSuccess != null)
            {
                onSuccess(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Removes a friend. failedAct is called, without a null check, only for server errors; a
    /// transport failure just shows the dialog.
    /// </summary>
    public void FriendRemove(int targetUserId, Action<FriendRemoveModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendRemoveModel>("/friend/remove", HTTP.MakePostParams2("targetUserId", targetUserId.ToString()), delegate (FriendRemoveModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
                failedAct();
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Fetches the player's invite status. Only NON_ERROR reaches successAct.
    /// </summary>
    public void GetFriendInviteInfo(Action<FriendInviteInfoModel> successAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendInviteInfoModel>("/invite/status", delegate (FriendInviteInfoModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Fetches a one-time pass for inviting. Only NON_ERROR reaches successAct.
    /// </summary>
    public void GetOneTimePassInfo(Action<OneTimePassInfoModel> successAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<OneTimePassInfoModel>("/invite/getonetimepass", delegate (OneTimePassInfoModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Follows targetUserId. On a server error, errorFailedAct sees the model before the dialog
    /// opens; on a transport failure, failedAct runs before the dialog. Both are optional.
    /// </summary>
    public void FriendFollow(int targetUserId, Action<FriendFollowModel> successAct, Action<FriendFollowModel> errorFailedAct = null, Action failedAct = null)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendFollowModel>("/friend/follow", HTTP.MakePostParams2("targetUserId", targetUserId.ToString()), delegate (FriendFollowModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                if (errorFailedAct != null)
                {
                    errorFailedAct(result);
                }
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            if (failedAct != null)
            {
                failedAct();
            }
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Mirror of FriendFollow for the unfollow endpoint, with the same callback order.
    /// </summary>
    public void FriendUnfollow(int targetUserId, Action<FriendUnfollowModel> successAct, Action<FriendUnfollowModel> errorFailedAct = null, Action failedAct = null)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendUnfollowModel>("/friend/unfollow", HTTP.MakePostParams2("targetUserId", targetUserId.ToString()), delegate (FriendUnfollowModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                if (errorFailedAct != null)
                {
                    errorFailedAct(result);
                }
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            if (failedAct != null)
            {
                failedAct();
            }
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Mirror of FriendFollow for the force-follow endpoint, with the same callback order.
    /// </summary>
    public void FriendForceFollow(int targetUserId, Action<FriendFollowModel> successAct, Action<FriendFollowModel> errorFailedAct = null, Action failedAct = null)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendFollowModel>("/friend/forcefollow", HTTP.MakePostParams2("targetUserId", targetUserId.ToString()), delegate (FriendFollowModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                if (errorFailedAct != null)
                {
                    errorFailedAct(result);
                }
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            if (failedAct != null)
            {
                failedAct();
            }
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Loads the follow list. The two levels default to -1, which is sent as the text "-1" when the
    /// caller does not supply them. failedAct runs after the error dialog on both failure kinds.
    /// </summary>
    public void GetFriendFollowList(Action<FriendFollowListModel> successAct, Action failedAct, int shopLevel = -1, int extendFieldLevel = -1)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendFollowListModel>("/friend/followlist", HTTP.MakePostParams2("shopLevel", shopLevel.ToString(), "extendFieldLevel", extendFieldLevel.ToString()), delegate (FriendFollowListModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
                if (failedAct != null)
                {
                    failedAct();
                }
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            if (failedAct != null)
            {
                failedAct();
            }
        });
    }

    /// <summary>
    /// Pages through followers with offset and limit, sent as text; otherwise the same flow as
    /// GetFriendFollowList.
    /// </summary>
    public void GetFriendFollowerList(int offset, int limit, Action<FriendFollowerListModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendFollowerListModel>("/friend/followerlist", HTTP.MakePostParams2("offset", offset.ToString(), "limit", limit.ToString()), delegate (FriendFollowerListModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
                if (failedAct != null)
                {
                    failedAct();
                }
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            if (failedAct != null)
            {
                failedAct();
            }
        });
    }

    /// <summary>
    /// Loads up to limit recommended users, with the same error flow as GetFriendFollowList.
    /// </summary>
    public void GetRecommendUserList(int limit, Action<RecommendUserListModel> successAct, Action failedAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<RecommendUserListModel>("/recommenduser/list", HTTP.MakePostParams2("limit", limit.ToString()), delegate (RecommendUserListModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
                if (failedAct != null)
                {
                    failedAct();
                }
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            if (failedAct != null)
            {
                failedAct();
            }
        });
    }

    /// <summary>
    /// Redeems an invite code. NON_ERROR, already-following and follow-limit replies all count as a
    /// successful invite: each stores the friend id on the invite dialog, shows the message dialog
    /// with failureAct as its close action, and calls successAct.
    /// </summary>
    public void FriendInvite(string inviteCode, Action successAct, Action failureAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendInviteModel>("/friend/invite", HTTP.MakePostParams2("inviteCode", inviteCode), delegate (FriendInviteModel result)
        {
            switch (result.GetErrorCode())
            {
                case ErrorCode.NON_ERROR:
                    // On plain success, the message dialog and friend id are only set when the
                    // server sent a message; successAct runs either way.
                    if (result.message != null)
                    {
                        // The invite dialog is found by GameObject name each time; the friend id
                        // is set only when the component is present.
                        InviteDialogManager inviteDialog = GameObject.Find("DialogInvite").GetComponent<InviteDialogManager>();
                        if (inviteDialog != null)
                        {
                            inviteDialog.SetFriendUserid(result.FriendUserId);
                        }
                        UIController.OpenInviteDialogStartCoroutine("DialogErrorMessage", result.message, failureAct, null, true);
                    }
                    successAct();
                    break;
                case ErrorCode.ERR_FRIEND_ALREADY_FOLLOW:
                    {
                        Debug.Log("Invite is Ok, but Already followed");
                        InviteDialogManager inviteDialog = GameObject.Find("DialogInvite").GetComponent<InviteDialogManager>();
                        if (inviteDialog != null)
                        {
                            inviteDialog.SetFriendUserid(result.FriendUserId);
                        }
                        UIController.OpenInviteDialogStartCoroutine("DialogErrorMessage", result.message, failureAct, null, true);
                        successAct();
                        break;
                    }
                case ErrorCode.ERR_FRIEND_CAN_NOT_APPLY_OVER_MY_FOLLOW_MAX_COUNT:
                    {
                        Debug.Log("Invite is Ok, but too much favarite islands");
                        InviteDialogManager inviteDialog = GameObject.Find("DialogInvite").GetComponent<InviteDialogManager>();
                        if (inviteDialog != null)
                        {
                            inviteDialog.SetFriendUserid(result.FriendUserId);
                        }
                        UIController.OpenInviteDialogStartCoroutine("DialogErrorMessage", result.message, failureAct, null, true);
                        successAct();
                        break;
                    }
                default:
                    // Any other code counts as a bad invite code: the error dialog opens and
                    // failureAct runs.
                    Debug.Log("Invite Code Error");
                    UIController.OpenNetworkErrorDialog(result.error, null);
                    failureAct();
                    break;
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            failureAct();
        });
    }

    /// <summary>
    /// Simpler invite redemption. A server error shows the dialog only. Success shows an optional
    /// message dialog whose close action is failureAct, then calls successAct.
    /// </summary>
    public void FriendEasyInvite(string inviteCode, Action successAct, Action failureAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendInviteModel>("/friend/easyinvite", HTTP.MakePostParams2("inviteCode", inviteCode), delegate (FriendInviteModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                if (result.message != null)
                {
                    UIController.OpenOkDialogStartCoroutine(string.Empty, result.message, failureAct, null, true);
                }
                successAct();
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
            failureAct();
        });
    }

    /// <summary>
    /// Fetches the invite incentive. Only NON_ERROR reaches successAct.
    /// </summary>
    public void GetInviteIncentive(string inviteCode, Action<FriendInviteInfoModel> successAct)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<FriendInviteInfoModel>("/friend/getinviteincentive", delegate (FriendInviteInfoModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                successAct(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Silent check, with the connecting panel hidden: successAct runs only when the server replies
    /// NON_ERROR with canInvite true. Errors and transport failures show nothing.
    /// </summary>
    public void CanInvite(Action successAct)
    {
        m_VisibleConnectingPanel = false;
        Singleton<HTTPRequest2>.I.RequestAPI<CanInviteInfoModel>("/invite/caninvite", delegate (CanInviteInfoModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                Debug.Log("dekinaiyo");
            }
            else if (result.canInvite)
            {
                successAct();
            }
        }, delegate
        {
        });
    }

    /// <summary>
    /// Silent check of whether the serial-code button should be shown: successAct runs only for a
    /// NON_ERROR reply with isEnabled true. Every other outcome is ignored.
    /// </summary>
    public void EnabledSerialCodeButton(Action successAct)
    {
        m_VisibleConnectingPanel = false;
        Singleton<HTTPRequest2>.I.RequestAPI<SerialButtonEnabledModel>("/serial/enabledbutton", delegate (SerialButtonEnabledModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                Debug.Log("Serial Code Input Button is Disabled");
            }
            else if (result.isEnabled)
            {
                successAct();
            }
        }, delegate
        {
        });
    }

    /// <summary>
    /// Calls a debug endpoint; both callbacks are empty, so the result is discarded.
    /// </summary>
    public void ErrorCookie()
    {
        Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/debug/errorcookie", delegate
        {
        }, delegate
        {
        });
    }

    /// <summary>
    /// Queries the advanced-account status with the connecting panel hidden. isOpen controls
    /// whether errors are shown. onSuccessd is optional and runs only on NON_ERROR.
    /// </summary>
    public void GetAdvancedStatus(Action<AdvancedModel> onSuccessd = null, bool isOpen = true)
    {
        m_VisibleConnectingPanel = false;
        Singleton<HTTPRequest2>.I.RequestAPI<AdvancedModel>("/advanced/checkstatus", delegate (AdvancedModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                if (isOpen)
                {
                    UIController.OpenNetworkErrorDialog(result.error, null);
                }
                m_VisibleConnectingPanel = true;
            }
            else
            {
                m_VisibleConnectingPanel = true;
                if (onSuccessd != null)
                {
                    onSuccessd(result);
                }
            }
            // Each server reply, error or not, ends by explicitly hiding the connect panel.
            UIController.SetNetworkConnectPanel(false);
        }, delegate
        {
            // On transport failure, the dialog, log, flag reset and panel hide all happen only
            // when isOpen is true.
            if (isOpen)
            {
                UIController.OpenNetworkErrorDialog(null, null);
                Debug.LogError("SaveBackup. Request Error");
                m_VisibleConnectingPanel = true;
                UIController.SetNetworkConnectPanel(false);
            }
        });
    }

    /// <summary>
    /// Checks the advanced account status. The flag returns to true on success and transport
    /// failure, but stays false after a server error, which only shows the dialog.
    /// </summary>
    public void CheckAdvancedAccount(Action<RegisterModel> successd)
    {
        m_VisibleConnectingPanel = false;
        Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>("/advanced/checkrecommendstatus", delegate (RegisterModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                m_VisibleConnectingPanel = true;
                if (successd != null)
                {
                    successd(result);
                }
            }
        }, delegate
        {
            Debug.LogError("SaveBackup. Request Error");
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Posts the current password, the new password and its confirmation. On success, a localised
    /// confirmation opens through a coroutine started on this object; errors of both kinds open the
    /// error dialog.
    /// </summary>
    public void ChangeAdvancedPassWord(string oldpassword, string newpassword, string renewpassword)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<AdvancedModel>("/advanced/changepassword", HTTP.MakePostParams2("currentPassword", oldpassword, "newPassword", newpassword, "newPasswordConfirm", renewpassword), delegate (AdvancedModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
            else
            {
                StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_PASSWORD_CHANGE_SUCCESS", false, true), null, null, false));
            }
        }, delegate
        {
            Debug.LogError("SaveBackup. Request Error");
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Loads the player's own friend-island record. onFailed is attached as the error dialog's
    /// close action, so it runs only after the player dismisses the dialog. With isBackground true,
    /// both failure kinds are ignored and neither callback runs.
    /// </summary>
    public void GetMyIsland(Action<FriendMyIslandModel> onSuccess, Action onFailed, bool isBackground = false)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FriendMyIslandModel>("/friendisland/myisland", delegate (FriendMyIslandModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                if (!isBackground)
                {
                    UIController.OpenNetworkErrorDialog(result.error, onFailed);
                }
            }
            else
            {
                Debug.Log("success");
                onSuccess(result);
            }
        }, delegate
        {
            if (!isBackground)
            {
                UIController.OpenNetworkErrorDialog(null, onFailed);
            }
        });
    }

    /// <summary>
    /// Creates the player's friend island with a name and the two levels, all passed as strings.
    /// </summary>
    public void SetIslandName(string name, string shopLevel, string extendFieldLevel)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FriendIslandCreateModel>("/friendisland/create", HTTP.MakePostParams2("name", name, "shopLevel", shopLevel, "extendFieldLevel", extendFieldLevel), delegate (FriendIslandCreateModel result)
        {
            switch (result.GetErrorCode())
            {
                case ErrorCode.NON_ERROR:
                    if (result.success)
                    {
                        // On success, the name dialog's success coroutine runs and the present
                        // list is refreshed.
                        StartCoroutine(UpdateIslandNameDialog.OnSuccessUpdateIslandName());
                        sInstance.GetPresentList(null, null);
                    }
                    else
                    {
                        UIController.OpenNetworkErrorDialog(null, null);
                    }
                    break;
                // An island that is already registered is treated as done once the error dialog
                // closes: the same success coroutine runs from its close action.
                case ErrorCode.ERR_FRIENDISLAND_ALREADY_REGISTERED:
                    UIController.OpenNetworkErrorDialog(result.error, delegate
                    {
                        StartCoroutine(UpdateIslandNameDialog.OnSuccessUpdateIslandName());
                    });
                    break;
                default:
                    UIController.OpenNetworkErrorDialog(result.error, null);
                    break;
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Buys an island decoration of decoType. rubyCount is the caller's price and is used only to
    /// compute the shortfall message.
    /// </summary>
    public void SetIslandDeco(int decoType, string time, int rubyCount)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FriendSetIslandDecoModel>("/friendisland/setislanddeco", HTTP.MakePostParams2("islandDecoType", decoType.ToString()), delegate (FriendSetIslandDecoModel result)
        {
            switch (result.GetErrorCode())
            {
                case ErrorCode.NON_ERROR:
                    StartCoroutine(PreviewIslandDeco.OnSuccessSetIslandDeco());
                    if (result.my != null)
                    {
                        // On success, the balance is updated with sound only when the reply
                        // includes the user record.
                        PlayerController.UpdateRuby(result.my.gold, true);
                    }
                    break;
                case ErrorCode.ERR_FRIENDISLAND_LACK_GOLD:
                    {
                        // Shortage: LostRuby is the price minus the server balance. For example, a
                        // rubyCount of 40 with gold of 25 shows 15 missing.
                        Dictionary<string, int> type = new Dictionary<string, int>
                    {
                        {
                            "LostRuby",
                            rubyCount - result.my.gold
                        }
                    };
                        UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_RUBY, type, null);
                        UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
                        break;
                    }
                default:
                    // Other errors run the preview's failure coroutine after the dialog is
                    // dismissed.
                    UIController.OpenNetworkErrorDialog(result.error, delegate
                    {
                        StartCoroutine(PreviewIslandDeco.OnFailedSetIslandDeco());
                    });
                    break;
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Renames the friend island. On success, the same name-dialog success coroutine runs as for
    /// creation.
    /// </summary>
    public void ChangeIslandName(string name)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FriendChangeNameModel>("/friendisland/changename", HTTP.MakePostParams2("name", name), delegate (FriendChangeNameModel result)
        {
            if (result.GetErrorCode() == ErrorCode.NON_ERROR)
            {
                StartCoroutine(UpdateIslandNameDialog.OnSuccessUpdateIslandName());
            }
            else
            {
                UIController.OpenNetworkErrorDialog(result.error, null);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Likes the visited friend's island and stores the returned island detail in
    /// FriendIslandController before onSuccess runs.
    /// </summary>
    public void AddLikeCount(int friendUserId, Action onSuccess = null)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FriendAddLikeCountModel>("/friendisland/addlike", HTTP.MakePostParams2("friendUserId", friendUserId.ToString()), delegate (FriendAddLikeCountModel result)
        {
            switch (result.GetErrorCode())
            {
                case ErrorCode.NON_ERROR:
                    FriendIslandController.SetFriendIslandDetail(result.friendIsland.friendDetail);
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                    break;
                case ErrorCode.ERR_FRIENDISLAND_ALREADY_LIKE:
                    // The daily-limit case shows a caution text next to the like button, at a
                    // fixed offset and colour, instead of an error dialog.
                    TouchController.sInstance.CreateUICaution(UIController.sInstance.m_LikeButton.transform, GameString.GetString("LIKE_LIMIT_NYANKO_TEXT", false, true), new Color(0.11f, 0.32f, 0.36f, 1f), new Vector3(-70f, 50f, 0f));
                    break;
                default:
                    UIController.OpenNetworkErrorDialog(result.error, null);
                    break;
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, null);
        });
    }

    /// <summary>
    /// Loads another user's island. onFailed is the error dialog's close action for both failure
    /// kinds.
    /// </summary>
    public void GetFriendIslandData(int friendUserId, Action<FriendIslandFromUserIdModel> onSuccess, Action onFailed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FriendIslandFromUserIdModel>("/friendisland/getfriendislandinformation", HTTP.MakePostParams2("friendUserId", friendUserId.ToString()), delegate (FriendIslandFromUserIdModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                UIController.OpenNetworkErrorDialog(result.error, onFailed);
            }
            else
            {
                Debug.Log("success");
                onSuccess(result);
            }
        }, delegate
        {
            UIController.OpenNetworkErrorDialog(null, onFailed);
        });
    }

    /// <summary>
    /// Reports the three achievement states of a fish record as text. Failures call onFailed with
    /// no dialog; both callbacks are required.
    /// </summary>
    public void setFishingAchievement(int fishId, FishingModel.FishRecord record, Action<FishingAchievementModel> onSuccess, Action onFailed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FishingAchievementModel>("/fishing/getachieve", HTTP.MakePostParams2("fishId", fishId.ToString(), "achieve1", record.achieve1_state.ToString(), "achieve2", record.achieve2_state.ToString(), "achieve3", record.achieve3_state.ToString()), delegate (FishingAchievementModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                onFailed();
            }
            else
            {
                // When the server reports accepted rewards, the present list is refreshed before
                // onSuccess runs.
                if (result.acceptCount > 0)
                {
                    GetPresentList(null, null);
                }
                onSuccess(result);
            }
        }, delegate
        {
            onFailed();
        });
    }

    /// <summary>
    /// Posts fishing-event progress for event version versionId. On failure of either kind,
    /// onFailed runs first, then the given dialog closes, and the error dialog opens only after the
    /// close finishes.
    /// </summary>
    public void setFishingEventParameters(DialogBase dialog, int versionId, int length, int count, Action<FishingEventModel> onSuccess, Action onFailed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FishingEventModel>("/fishing/seteventparam", HTTP.MakePostParams2("version", versionId.ToString(), "length", length.ToString(), "count", count.ToString()), delegate (FishingEventModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                onFailed();
                UIController.CloseDialog(dialog.name, delegate
                {
                    UIController.OpenNetworkErrorDialog(result.error, null);
                });
            }
            else
            {
                if (onSuccess != null)
                {
                    onSuccess(result);
                }
                // On success, the local event number is synced and present counts are compared. If
                // the server has granted more presents than stored locally, the present list is
                // refreshed and the local count is raised. For example, a stored count of 2
                // against a server count of 3 refreshes and stores 3, while equal counts do
                // nothing.
                FishingController.CheckFishingEventNumber(result.versionId);
                int getPresentNum = FishingController.GetGetPresentNum();
                if (getPresentNum < result.alreadyGotPresentNum)
                {
                    sInstance.GetPresentList(null, null);
                    FishingController.UpdateGetPresentNum(result.alreadyGotPresentNum);
                }
            }
        }, delegate
        {
            onFailed();
            UIController.CloseDialog(dialog.name, delegate
            {
                UIController.OpenNetworkErrorDialog(null, null);
            });
        });
    }

    /// <summary>
    /// Same flow as setFishingEventParameters for the flower-point event. The local present count
    /// lives in FlowerPointEventController's save data and is only ever raised to the server's
    /// value.
    /// </summary>
    public void setFlowerPointEventParameters(DialogBase dialog, string key, int point, int count, Action<FlowerPointEventRecvModel> onSuccess, Action onFailed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FlowerPointEventRecvModel>("/flower/seteventparam", HTTP.MakePostParams2("key", key, "point", point.ToString(), "count", count.ToString()), delegate (FlowerPointEventRecvModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                onFailed();
                UIController.CloseDialog(dialog.name, delegate
                {
                    UIController.OpenNetworkErrorDialog(result.error, null);
                });
            }
            else
            {
                if (onSuccess != null)
                {
                    onSuccess(result);
                }
                if (FlowerPointEventController.I.m_SaveData.presentNum < result.alreadyGotPresentNum)
                {
                    sInstance.GetPresentList(null, null);
                    FlowerPointEventController.I.m_SaveData.presentNum = result.alreadyGotPresentNum;
                }
            }
        }, delegate
        {
            onFailed();
            UIController.CloseDialog(dialog.name, delegate
            {
                UIController.OpenNetworkErrorDialog(null, null);
            });
        });
    }

    /// <summary>
    /// Same flow as setFlowerPointEventParameters for the explorer-point event, using
    /// ExplorerPointEventController's save data.
    /// </summary>
    public void setExplorerPointEventParameters(DialogBase dialog, string key, int point, int count, Action<ExplorerPointEventRecvModel> onSuccess, Action onFailed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<ExplorerPointEventRecvModel>("/explorer/seteventparam", HTTP.MakePostParams2("key", key, "point", point.ToString(), "count", count.ToString()), delegate (ExplorerPointEventRecvModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                onFailed();
                UIController.CloseDialog(dialog.name, delegate
                {
                    UIController.OpenNetworkErrorDialog(result.error, null);
                });
            }
            else
            {
                if (onSuccess != null)
                {
                    onSuccess(result);
                }
                if (ExplorerPointEventController.I.m_SaveData.presentNum < result.alreadyGotPresentNum)
                {
                    sInstance.GetPresentList(null, null);
                    ExplorerPointEventController.I.m_SaveData.presentNum = result.alreadyGotPresentNum;
                }
            }
        }, delegate
        {
            onFailed();
            UIController.CloseDialog(dialog.name, delegate
            {
                UIController.OpenNetworkErrorDialog(null, null);
            });
        });
    }

    /// <summary>
    /// Claims the SNS deposit reward. No dialogs are shown here; each outcome maps to a callback.
    /// </summary>
    public void TwitterDeposit(Action<TwitterDepositModel> successAct, Action alreadyDepositAct, Action failedAct = null)
    {
        m_VisibleConnectingPanel = true;
        Singleton<HTTPRequest2>.I.RequestAPI<TwitterDepositModel>("/sns/twitterdeposit", delegate (TwitterDepositModel result)
        {
            switch (result.GetErrorCode())
            {
                case ErrorCode.NON_ERROR:
                    successAct(result);
                    break;
                // Already-deposited and out-of-term replies both go to alreadyDepositAct, which
                // must be non-null.
                case ErrorCode.ERR_SNS_TWITTER_ALREADY_DEPOSIT:
                    alreadyDepositAct();
                    break;
                case ErrorCode.ERR_SNS_TWITTER_OUT_OF_TERM:
                    alreadyDepositAct();
                    break;
                default:
                    if (failedAct != null)
                    {
                        failedAct();
                    }
                    break;
            }
        }, delegate
        {
            if (failedAct != null)
            {
                failedAct();
            }
        });
    }

    public void FacebookReward()
    {
        // The reply is only written to the error log. There is no transport-failure handler.
        Singleton<HTTPRequest2>.I.RequestAPI<FacebookRewardModel>("/facebook/facebookreward", delegate (FacebookRewardModel result)
        {
            Debug.LogError(result);
        }, null);
    }

    /// <summary>
    /// Fetches the function note. onFailed is required and runs on both failure kinds; onSuccess is
    /// optional.
    /// </summary>
    public void GetFunctionNote(Action<FunctionNoteRecvModel> onSuccess, Action onFailed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<FunctionNoteRecvModel>("/function/getfunctionnote", delegate (FunctionNoteRecvModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                onFailed();
                Debug.Log("@@@ WebRequest Failed. " + result.error);
            }
            else if (onSuccess != null)
            {
                onSuccess(result);
            }
        }, delegate
        {
            onFailed();
            Debug.Log("@@@ WebRequest Failed");
        });
    }

    /// <summary>
    /// Same flow as GetFunctionNote for the tutorial-skip note.
    /// </summary>
    public void GetTutorialSkipNote(Action<TutorialSkipNoteRecvModel> onSuccess, Action onFailed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<TutorialSkipNoteRecvModel>("/tutorialskip/getskipnote", delegate (TutorialSkipNoteRecvModel result)
        {
            ErrorCode errorCode = result.GetErrorCode();
            if (errorCode != ErrorCode.NON_ERROR)
            {
                onFailed();
                Debug.Log("@@@ WebRequest Failed. " + result.error);
            }
            else if (onSuccess != null)
            {
                onSuccess(result);
            }
        }, delegate
        {
            onFailed();
            Debug.Log("@@@ WebRequest Failed");
        });
    }

    /// <summary>
    /// Polls every frame until the player is not touching, touch is enabled, no dialog is on top,
    /// the boot scene has finished, and no friend island is shown. It then opens the login-bonus
    /// dialog once and ends.
    /// </summary>
    public IEnumerator OpenLogInBonus(LoginBonusModel result)
    {
        while (true)
        {
            if (!TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && BootController.QuitBootScene && !FriendIslandController.In())
            {
                UIController.GetDialog<LoginBonusDialog>("DialogLoginBonus").m_LoginBonusModel = result;
                // The model is placed on the dialog before it opens, and the present list is
                // refreshed alongside it.
                sInstance.GetPresentList(null, null);
                UIController.OpenDialog("DialogLoginBonus", null);
                if (result.my != null)
                {
                    PlayerController.UpdateRuby(result.my.gold, true);
                }
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Uses the same idle-screen gate as OpenLogInBonus, without the friend-island check, and then
    /// shows the no-connection dialog for type.
    /// </summary>
    public IEnumerator OpenNetworkNoConnection(string type)
    {
        while (true)
        {
            if (!TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && BootController.QuitBootScene)
            {
                UIController.OpenNetworkNoConnection(type);
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Lets code outside this class start the news coroutine on this object.
    /// </summary>
    public void OpenNewsDialogCoroutine(int newsId)
    {
        StartCoroutine(OpenNewsDialog(newsId));
    }

    public IEnumerator OpenNewsDialog(int newsId)
    {
        while (true)
        {
            if (!FriendIslandController.In() && !TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null && BootController.QuitBootScene && !FriendIslandController.In())
            {
                // News appears only when newsId is newer than the stored id and the player is past
                // level 1. For example, a stored id of 5, newsId 7 and level 3 store 7 and open
                // the dialog; at level 1 the dialog is skipped and the tutorial hold is released.
                if (newsId > PlayerController.GetLatestNewsId() && PlayerController.GetLevel() > 1)
                {
                    // The id is stored before the dialog opens, so the same news is not shown
                    // twice.
                    PlayerController.SetLatestNewsId(newsId);
                    UIController.sInstance.OpenNewsDialog();
                }
                else
                {
                    TutorialLine.StopTutorialByNews = false;
                }
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Encodes items as "(key,count)" pairs in the dictionary's enumeration order. Here the key is
    /// concatenated as the enum's name, not its integer value as in the tap logs.
    /// </summary>
    public void sendExplorerActionLog(Dictionary<ItemList, int> getItems, ItemList useItem, int amount, int rubyCount)
    {
        ItemList[] array = new ItemList[getItems.Keys.Count];
        getItems.Keys.CopyTo(array, 0);
        string text = string.Empty;
        for (int i = 0; i < array.Count(); i++)
        {
            string text2 = text;
            // For example, two entries give "(A,2),(B,5)", where A and B are the ItemList member
            // names; an empty dictionary gives an empty string.
            text = text2 + "(" + array[i] + "," + getItems[array[i]] + ")";
            if (i != array.Count() - 1)
            {
                text += ",";
            }
        }
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/playexploring", HTTP.MakePostParams2("getItems", text, "useTool", useItem.ToString(), "toolAmount", amount.ToString(), "rubyCount", rubyCount.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Same "(name,count)" encoding as sendExplorerActionLog, posted with the event point total.
    /// </summary>
    public void sendExplorerPointEventActionLog(Dictionary<ItemList, int> getItems, int point)
    {
        ItemList[] array = new ItemList[getItems.Keys.Count];
        getItems.Keys.CopyTo(array, 0);
        string text = string.Empty;
        for (int i = 0; i < array.Count(); i++)
        {
            string text2 = text;
            text = text2 + "(" + array[i] + "," + getItems[array[i]] + ")";
            if (i != array.Count() - 1)
            {
                text += ",";
            }
        }
        Singleton<HTTPRequest2>.I.RequestAPI<LogModel>("/actionlog/explorerpointevent", HTTP.MakePostParams2("point", point.ToString(), "getItems", text), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }

    /// <summary>
    /// Runs only after the "SearchSeed" tutorial has ended. It then pairs each flower seed from
    /// FlowerBedSettingsUtil with the player's current count.
    /// </summary>
    public void SendSeedCounts()
    {
        if (!TutorialController.IsTutorialEnd("SearchSeed"))
        {
            return;
        }
        List<Pair<ItemList, int>> list = new List<Pair<ItemList, int>>();
        foreach (ItemList flowerSeed in FlowerBedSettingsUtil.I.FlowerSeedList)
        {
            list.Add(new Pair<ItemList, int>(flowerSeed, PlayerController.GetItemCount(flowerSeed)));
        }
    }

    /// <summary>
    /// Reports an event-currency change (item, amount and running total) to the event status
    /// endpoint.
    /// </summary>
    public void SendEventCurrencyStatus(int eventId, int itemId, int count, int totalCount)
    {
        m_VisibleConnectingPanel = UIController.sInstance.m_NetworkConnectPanel.activeSelf;
        Singleton<HTTPRequest2>.I.RequestAPI<EventCurrencyStatusModel>("/event/eventcurrencystatus", HTTP.MakePostParams2("eventId", eventId.ToString(), "itemId", itemId.ToString(), "count", count.ToString(), "totalCount", totalCount.ToString()), delegate
        {
            m_VisibleConnectingPanel = true;
        }, delegate
        {
            m_VisibleConnectingPanel = true;
        });
    }
}
