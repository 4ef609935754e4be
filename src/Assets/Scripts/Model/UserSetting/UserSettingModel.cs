/*
 * Serializable response with the user's setting strings, a password flag and a result string;
 * SettingModel holds the two setting strings.
 */
using System;

[Serializable]
public class UserSettingModel : BaseModel<UserSettingModel> {

    public SettingModel setting;
    public bool password;

    public string result;
}

[Serializable]
public class SettingModel {
    public string stopper;
    public string safety;
}
