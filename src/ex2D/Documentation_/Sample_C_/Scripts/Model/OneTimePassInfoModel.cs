/*
 * One-time pass: invite code, integer lifetime and expiry time as a string.
 */
using System;

[Serializable]
public class OneTimePassInfoModel : BaseModel<OneTimePassInfoModel> {
	public string inviteCode;
	public int lifeTime;
	public string expiredTime;
}
