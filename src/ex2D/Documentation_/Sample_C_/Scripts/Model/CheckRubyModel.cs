/*
 * Response with the player's MyModel and the number of rubies used.
 */
using System;

[Serializable]
public class CheckRubyModel : BaseModel<CheckRubyModel> {
	public MyModel my;
	public int useRubyCount;
}
