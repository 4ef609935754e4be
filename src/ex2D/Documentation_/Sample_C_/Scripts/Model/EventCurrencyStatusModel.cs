/*
 * Event currency status: event id, item id, a count and a total count.
 */
using System;

[Serializable]
public class EventCurrencyStatusModel : BaseModel<EventCurrencyStatusModel> {
	public int eventId;
	public int itemId;
	public int count;
	public int totalCount;
}
