/*
 * Wraps one int id; the parameterless constructor leaves it 0.
 */
using System;

[Serializable]
public class FlowerBedSettingsServerModel
{
	public FlowerBedSettingsServerModel(){}
	public FlowerBedSettingsServerModel(int id){ this.id = id; }
	
	public int id;
}
