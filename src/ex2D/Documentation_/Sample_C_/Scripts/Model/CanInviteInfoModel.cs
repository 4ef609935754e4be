/*
 * Response with a single flag saying whether inviting is allowed.
 */
using System;

[Serializable]
public class CanInviteInfoModel : BaseModel<CanInviteInfoModel> {
	public bool canInvite;
}
