/*
 * Ruby deposit result: rubies added plus current and prior deposit flags.
 */
using System;


[Serializable]
public class DepositAchievementModel : BaseModel<DepositAchievementModel> {
	public int addRubyNum;

	public bool isDeposit;

	public bool alreadyDeposit;
}
