/*
 * Pairs a seed id with weighted flower ids; flowerWeight starts null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FlowerPopRateModel
{
	public int seedId;
	public List<FlowerWeightModel> flowerWeight;
}

[Serializable]
public class FlowerWeightModel
{
	public int flowerId;
	public int weight;
}
