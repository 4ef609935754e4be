/*
 * Serializable response bundling the user's age record and age band with payment flags and yen
 * amounts.
 */
using System;

[Serializable]
public class UserAgeMyModel : BaseModel<UserAgeMyModel> {

    public UserAgeModel userAge;
    public AgeLimitModel ageLimit;
    public bool noPayment;
    public int thisMonthYen;
    public bool unlockLimit;
    public int unlockLimitYen;
}
