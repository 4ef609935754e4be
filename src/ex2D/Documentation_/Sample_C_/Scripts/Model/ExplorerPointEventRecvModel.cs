/*
 * Explorer point event reply: a key and the count of presents already received.
 */
using System;

[Serializable]
public class ExplorerPointEventRecvModel : BaseModel<ExplorerPointEventRecvModel> {
	public string key;
	public int alreadyGotPresentNum;
}
