/*
 * Fishing event reply: version id and count of presents already received.
 */
using System;

[Serializable]
public class FishingEventModel : BaseModel<FishingEventModel> {
	public int		versionId;
	public int		alreadyGotPresentNum;
}
