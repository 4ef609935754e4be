/*
 * Response holding a single seed string used for backup.
 */
using System;

[Serializable]
public class BackupModel : BaseModel<BackupModel> {
	public string seed;
}
