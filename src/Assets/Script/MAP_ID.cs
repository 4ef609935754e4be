using UnityEngine;
using ex2D;

#region MAP_ID
/// <summary>
/// マップ上のユニークID定義。<see cref="PlayData.mMapData"/>で使われている。
/// 0-はセーブデータ依存(物体ID)、マイナス(-)は特殊コードとして使われている。
/// 特殊コードはMAP_IDというEnumのようなクラス内で定義するように。
/// </summary>
public static class MAP_ID
{
  /// <summary>
  /// NONE_TILE shares -1 with NONE, so the two can only be told apart by which data the value came
  /// from.
  /// </summary>
  public const int NONE = -1;
  public const int UNDEVELOPED = -1000;
  public const int CATHOUSE = -1001;
  public const int CATWALK = -1002;
  public const int BRIDGE = -1003;
  public const int RESERVE_REMOVED = -1004;
  /// <summary>
  /// グリッドが消滅して使われなくなったデータに入る値。
  /// </summary>
  public const int NOT_GRID = -1005;

  public const int NONE_TILE = -1;
  public const int NOT_TILE_GRID = -1100;

  /// <summary>
  /// キャラクターが進入禁止エリアを判定するのに使われる関数。
  /// 未開拓・工事中の土地・橋は、配置できるが立ち入れないように出来なければならない。
  /// </summary>
  /// <returns><c>true</c>, if keep out was ised, <c>false</c> otherwise.</returns>
  /// <param name="objectType">Object type.</param>
  public static bool IsKeepOut(int objectType)
  {
    // NONE and the tile codes are not in this list, so an empty cell stays walkable.
    return (objectType == UNDEVELOPED ||
      objectType == CATHOUSE ||
      objectType == CATWALK ||
      objectType == BRIDGE ||
      objectType == RESERVE_REMOVED ||
      objectType == NOT_GRID);
  }
  /// <summary>
  /// システム上の見えないタイル。この上にはものを配置できない。
  /// </summary>
  /// <returns><c>true</c>, if grid was ised, <c>false</c> otherwise.</returns>
  /// <param name="objectType">Object type.</param>
  public static bool IsSystemGrid( int objectType )
  {
    // Every keep-out code also counts as a system grid; the slope item is added on top of them.
    return (IsKeepOut(objectType) || objectType == (int)ItemList.SLOPE);
  }

}
#endregion
