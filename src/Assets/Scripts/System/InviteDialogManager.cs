/*
 * Holds the state of an invitation flow, meaning the invited flag, the code while it is typed, the
 * inviter's info model and a friend's user id, for other code to read and write.
 */
using UnityEngine;

public class InviteDialogManager : MonoBehaviour {

    private bool m_IsInvitedFlag = false;
	// CODE入力完了までのCODE保持用
	private string m_InviteCode;

    //招待した人のModel
    private FriendInviteInfoModel m_FriendInviteInfoModel = null;

    /// <summary>
    /// Stays -1 until SetFriendUserid is called.
    /// </summary>
    private int m_FriendUserId = -1;


    /**
     * 招待フラグをsetする。
     * @param  flag  招待フラグ
     **/
    public void setIsInvitedFlag(bool flag)
    {
        m_IsInvitedFlag = flag;
    }

    /**
     * 招待フラグをgetする。
     **/
    public bool getIsInvitedFlag()
    {
        return m_IsInvitedFlag;
    }

    /**
     * FriendInviteInfoModelをsetする。
     * @param model FriendInviteInfoModel
     **/
    public void setFriendInviteInfoModel(FriendInviteInfoModel model)
    {
        m_FriendInviteInfoModel = model;
    }

    /**
     * FriendInviteInfoModelをgetする。
     **/
    public FriendInviteInfoModel getFriendInviteInfoModel()
    {
        return m_FriendInviteInfoModel;
    }

    /// <summary>
    /// Needs the model to be set first; with a maximum of 5 and 2 used, this returns 3.
    /// </summary>
    public int getRestInviteCount()
    {
        return m_FriendInviteInfoModel.maxInviteCount - m_FriendInviteInfoModel.inviteCount;
    }

	#region CODE入力
	public string getInviteCode()
	{
		return m_InviteCode;
	}
	public void setInviteCode(string str)
	{
		m_InviteCode = str;
	}
	#endregion

    /**
     * 招待コードの入力が済んでいるかのフラグを返す。
     * @return  入力済みならtrue
     **/
    public bool IsAlreadyInputSerialCode()
    {
        // Reads the model directly, so a model must already have been set.
        return m_FriendInviteInfoModel.alreadyInvite;
    }

    public void SetFriendUserid(int id)
    {
        this.m_FriendUserId = id;
        Debug.Log("FriendId:" + id);
    }

    public bool GetExistUserIsland()
    {
        // Gives false while no model has been set.
        return m_FriendInviteInfoModel == null ? false : m_FriendInviteInfoModel.existUserIsland;
    }

    public int GetFriendUserId()
    {
        return m_FriendUserId;
    }
} // InviteDialogManager
