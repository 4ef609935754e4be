/*
 * Reply with no fields of its own; only BaseModel's fields apply.
 */
using System;

[Serializable]
public class FriendQuickPermitModel : BaseModel<FriendQuickPermitModel> {
}
