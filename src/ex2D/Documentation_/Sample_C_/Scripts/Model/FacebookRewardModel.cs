/*
 * Response with no fields beyond those inherited from BaseModel.
 */
using System;

[Serializable]
public class FacebookRewardModel : BaseModel<FacebookRewardModel> { 
	public FacebookRewardModel() {
	}
}
