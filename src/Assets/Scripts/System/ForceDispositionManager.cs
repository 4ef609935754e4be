/*
 * Routes a fixed set of named buildings to preset map cells, handing them out in order as each one
 * is placed. Awake parks the component in tmp, except on a friend's island, where it destroys
 * itself instead. Init then promotes tmp to sInstance and fills the table. Apply advances each
 * entry's counter by the matching grids already on the map and drops finished entries.
 * IsForceDisposition gives out the next cell for an object's name. The component destroys itself
 * when the table empties, when player move mode turns on, or on Quit, and OnDestroy clears
 * sInstance so IsEnded turns true.
 */
using System.Collections.Generic;
using UnityEngine;

// 強制初期配置マネージャ
public class ForceDispositionManager : MonoBehaviour
{
	/// <summary>
	/// Stays null until Init promotes tmp, and is reset by OnDestroy, so every static entry point
	/// treats null as "finished".
	/// </summary>
	private static ForceDispositionManager sInstance = null;
	// 生成までのテンポラリ
	private static ForceDispositionManager tmp = null;
    
	// key = オブジェクト名
	// value = mapid, mapid, ...
	private SortedDictionary<string, int[]> disposition = new SortedDictionary<string, int[]>();

	// End 判定
	public static bool IsEnded
	{
		get { return sInstance == null; }
	}

    //退出時に呼ぶ用
    public static void Quit()
    {
        if(sInstance != null)
        {
            sInstance._Quit();
        }
    }

    public void Awake()
    {
        // フレンド起床で生成のCSを生成するとバグるので、
        // そのパターンだけキャンセルする。
        if(FriendIslandController.In())
        {
            Destroy(this.gameObject);
            sInstance = null;
            tmp = null;
        }
        else
        {
            tmp = this;
        }
    }

	// 手動生成する
	public static void Init(bool quit)
	{
        if(tmp == null)
        {
            return;
        }

        if(quit)
        {
            Destroy(tmp.gameObject);
            return;
        }

        sInstance = tmp;
        
		// 商品アイテムが出る建物は、そのアイテムをあらかじめ置いておく。
		// これは見えないように初期配置の最後に持っていく
		string[] keys = new string[] { "FIELD", "APIARY", "BAKERY", "COWPASTURE", "DAIRY" };
		// Rows pair with keys by position; element 0 is the index of the next cell to hand out
		// (starting at 1) and the rest are map ids, so FIELD has 12 cells and each other key has
		// one.
		int[][] directions = new int[][] {
			new int[] { 1, 12, 13, 42, 43 , 
						10, 11, 40, 41, 
						70, 71
						, 100 , 101},	// 0:配置個数(KEY以降に必要な座標をおく), 1:畑コケ
			new int[] { 1, 258 },						// 0:ベビー
			new int[] { 1, 137 },						// 0:パン
			new int[] { 1, 19 },						// 0:牛乳
			new int[] { 1, 139 },						// 0:おみずの宝箱
		};
		for (int i=0; i<keys.Length; ++i)
		{
			sInstance.disposition.Add(keys[i], directions[i]);
		}
	}

    public void Update()
    {
        if(PlayerController.IsMoveModeActived())
        {
            this._Quit();
        }
    }

    	// 商品アイテムを順序通りに配置する
	public static void Apply()
	{
		if (sInstance == null)
		{
			return;
		}
		MapGridController[] grids = MapController.m_MapGrid;

		// 順序に従うために、map IDで配置する
		List<string> removes = new List<string>();
		
		// mapIDからItemListに変換しておく
		Dictionary<int, int[]> array = new Dictionary<int, int[]>();
		// The arrays stored here are the same objects held in disposition, so the increments below
		// update the table directly.
		foreach (KeyValuePair<string, int[]> pair in sInstance.disposition)
		{
			ItemListParam.InnerClass item;
			if (GameController.TryGetItemByName(pair.Key, out item))
			{
				array[(int)item.ObjectName] = pair.Value;
			}
		}

		foreach (MapGridController grid in grids)
		{
			int objectType = grid.m_ObjectType;

			int[] patterns;
			if (objectType < 0
				|| !array.TryGetValue(objectType, out patterns))
			{
				continue;
			}
			// その建物の配置済み数を進める
            patterns[0]++;
		}

        // 畑コケだけは、見えないところに4つ置く必要がある
        sInstance.disposition["FIELD"][0] -= 4;
        
		// 完了したものを消去していく
		foreach (KeyValuePair<string, int[]> pair in sInstance.disposition)
		{
			int[] patterns = pair.Value;
			// 終わっていればキーを削除
			if (patterns.Length <= patterns[0])
			{
				removes.Add(pair.Key);
			}
		}
		foreach (string key in removes)
		{
			sInstance.disposition.Remove(key);
		}

		// すべて終わっていれば、このスクリプトを消す
		if (sInstance.disposition.Count == 0)
		{
			sInstance._Quit();
		}
	}

	// 指定のオブジェクトの番地を取得する
	// @true 位置が決まった, mapid
	// @false 位置はAPIが決める, 省略
	public static bool IsForceDisposition(ObjectManager obj, out int mapid)
	{
		if (sInstance != null)
		{
			return sInstance._IsForceDisposition(obj, out mapid);
		}
		mapid = -1;
		return false;
	}

	private void OnDestroy()
	{
		sInstance = null;
	}

	// 自殺
	private void _Quit()
	{
		GameObject.Destroy(this.gameObject);
	}

	// mapidを取得する
	// @return mapidが決定している場合はtrue、APIが決める場合はfalse
	private bool _IsForceDisposition(ObjectManager obj, out int mapid)
	{
		int[] PATTERN;
		string NAME = obj.name;
		if (!disposition.TryGetValue(NAME, out PATTERN))
		{
			mapid = -1;
			return false;
		}
		// Takes the current slot and advances it; for BAKERY {1, 137} this gives mapid 137, the
		// counter becomes 2, and the key is then removed because no cells remain.
		int index = PATTERN[0]++;
		mapid = PATTERN[index];

		if (PATTERN.Length <= (index + 1))
		{
			disposition.Remove(NAME);
			if (disposition.Count == 0)
			{
				_Quit();
			}
		}
		return true;
	}
} // ForceDispositionManager
