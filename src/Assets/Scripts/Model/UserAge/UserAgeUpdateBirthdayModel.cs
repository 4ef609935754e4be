/*
 * Serializable response carrying the user's age record and age band after a birthday update.
 */
using System;

[Serializable]
public class UserAgeUpdateBirthdayModel : BaseModel<UserAgeUpdateBirthdayModel> {

    public UserAgeModel userAge;
    public AgeLimitModel ageLimit;
}
