/*
 * Flower point event reply: a key and the count of presents already received.
 */
using System;

[Serializable]
public class FlowerPointEventRecvModel : BaseModel<FlowerPointEventRecvModel> {
	public string key;
	public int alreadyGotPresentNum;
}
