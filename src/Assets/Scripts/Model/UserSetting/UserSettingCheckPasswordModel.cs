/*
 * Serializable response whose only field of its own is a status string.
 */
using System;

[Serializable]
public class UserSettingCheckPasswordModel : BaseModel<UserSettingCheckPasswordModel> {

    public string status;
}
