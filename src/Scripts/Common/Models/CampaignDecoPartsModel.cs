/*
 * Wraps one int id used by the campaign item lists.
 */
using System;

[Serializable]
public class CampaignDecoPartsModel
{
	public int id;
}
