/*
 * Rock star settings: maximum star count, an interval, and item entries each with id, count and
 * weight.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class RockstarMasterModel : BaseModel<RockstarMasterModel> {
	public int maxStarNum;
	public int interval;
	public List<RockstarItemModel> itemList;
}

[Serializable]
public class RockstarItemModel {
	public int		id;
	public int		count;
	public int		weight;
}
