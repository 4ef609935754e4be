using System;


//花友リスト表示に使うデータ.
[Serializable]
public class FriendListInfoModel {
	//花友/.
	public FriendListDetailModel  friendDetail;
	//花火情報.
	public FireworksInfoModel fireworks;
}

/// <summary>
/// lv and name feed the level and island name texts of each MeowingFriendList row.
/// </summary>
[Serializable]
public class FriendListDetailModel {
	//ユーザID.
	public int userId;
	//島の名前.
	public string name;
	//いいね数.
	public int likeCount;
	//島のレベル.
	public int lv;
	//商店のレベル.
	public int shopLv;
	//拡張フィールド最大レベル.
	public int extendFieldLv;
	//住所.
	public string address;
	
}

[Serializable]
public class FireworksInfoModel {
	//花火のタイプ.
	public int typeId;
	//花火を入れているかどうか.
	public bool on;
	//花火をサーバー送信できる回数.
	public int limit;
}
