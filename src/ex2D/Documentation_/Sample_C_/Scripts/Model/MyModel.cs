using System;

/// <summary>
/// 自分のユーザー情報 (ID・ルビー数)
/// </summary>
[Serializable]
public class MyModel {
	public int id;
	public int gold;
}
