/*
 * Holds one enabled flag, defaulting to false, on BaseModel.
 */
using System;

[Serializable]
public class SerialButtonEnabledModel : BaseModel<SerialButtonEnabledModel>
{
	public bool isEnabled;
}
