/*
 * Plain serializable data shapes for age handling: a user's agreement flag and birthday, a date
 * string with its timezone fields, and an age band's community and charge limits.
 */
using System;

[Serializable]
public class UserAgeModel {

    public int agreement;
    public DateTimeModel birthday;
}

[Serializable]
public class DateTimeModel {
    public string date;
    public int timezone_type;
    public string timezone;
}

[Serializable]
public class AgeLimitModel {
    public string name;
    public int fromAge;
    public int toAge;
    public bool community;
    public bool charge;
    public int chargeLimit;
}
