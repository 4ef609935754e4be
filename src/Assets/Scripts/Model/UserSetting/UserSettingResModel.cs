/*
 * Serializable response type that adds no fields to what BaseModel provides.
 */
using System;

[Serializable]
public class UserSettingResModel : BaseModel<UserSettingResModel> {

}
