/*
 * Pairs a tool id with weighted mineral ids; mineralWeight starts null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MineralPopRateModel
{
	public int toolId;
	public List<MineralWeightModel> mineralWeight;
}

[Serializable]
public class MineralWeightModel
{
	public int mineralId;
	public int weight;
}
