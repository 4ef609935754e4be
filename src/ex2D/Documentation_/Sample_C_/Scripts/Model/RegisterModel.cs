/*
 * Registration reply: result string, user id and advanced-user recommendation flag.
 */
using System;


[Serializable]
public class RegisterModel : BaseModel<RegisterModel> {
	public string result;
	public int userId;
	public bool isRecommendedAdvancedUser;
}
