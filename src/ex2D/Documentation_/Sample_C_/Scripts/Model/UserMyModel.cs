/*
 * Response model wrapping the current user's own data.
 */
using System;

[Serializable]
public class UserMyModel : BaseModel<UserMyModel> {
	public MyModel my;
}
