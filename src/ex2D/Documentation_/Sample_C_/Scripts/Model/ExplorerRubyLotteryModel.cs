/*
 * Ruby lottery result: whether it won and how many rubies.
 */
using System;

[Serializable]
public class ExplorerRubyLotteryModel : BaseModel<ExplorerRubyLotteryModel> {
	public bool IS_WIN;
	public int RUBY_COUNT;
}
