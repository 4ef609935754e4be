/*
 * One page of presents with a page number, more-pages flag, present entries, acceptance results
 * and player state. In PresentDetailModel both count and createdAt are strings. PresentAcceptModel
 * lists accepted ids, errors and the next presents.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class PresentListModel : BaseModel<PresentListModel> {
	public int pageNum;
	public bool hasNext;
	public List<PresentDetailModel> list;
	public PresentAcceptModel acceptList;
	public MyModel my;
}

[Serializable]
public class PresentDetailModel {
	public int id;
	public string text;
	public string type;
	public string nm;
	public string count;
	public string createdAt;
}

[Serializable]
public class PresentAcceptModel {
	public List<int> acceptedIds;
	public List<AcceptItemNumModel> typeAcceptedNumMap;
	public List<int> acceptClientIds;
	public List<AcceptItemNumModel> typeAcceptClientNumMap;
	public List<string> errorMap;
	public List<PresentDetailModel> nextPresents;
	public bool hasNext;
}

[Serializable]
public class AcceptItemNumModel {
	/// <summary>
	/// A type/num pair, used where per-type counts arrive as a list instead of a map.
	/// </summary>
	public int type;
	public int num;
}
