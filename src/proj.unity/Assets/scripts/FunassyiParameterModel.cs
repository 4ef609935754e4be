/*
 * Holds the live Funassyi drop and mole parameters as static fields, each starting from the
 * matching FunassyiSettings value and replaced when SetServerFunassyiParameters receives a server
 * model. The server path copies scalar values directly and turns each server list into DropPerItem
 * entries through _SetDropPerItemList, which also clears IsEnable when a list is missing. IsEnable
 * records whether the last server load succeeded. Every call to SetServerFunassyiParameters ends
 * by clearing the FunassyiSettings cache, so later reads see the new values. All of this state is
 * static and shared by every reader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フナッシー変動パラメータクラス
/// </summary>
[System.Serializable]
public class FunassyiParameterModel
{

	#region 変動パラメータ初期化
	/// <summary>
	/// フナッシーの変動パラメータが有効か
	/// </summary>
	private static bool m_IsEnable = false;
	/// <summary>
	/// フナッシーの変動パラメータが有効か
	/// </summary>
	public static bool IsEnable
	{
		get
		{
			return (m_IsEnable);
		}
		set
		{
			m_IsEnable = value;
		}
	}

	/// <summary>
	/// - 変動パラメータ.PEARTREE_BEAR_PEARFUNASSYI_RATE -
	/// 数珠玉の木の木のぼりクマの段階1、2で落ちるフナッシー玉の入手確率
	/// </summary>
	public static float PEARTREE_BEAR_PEARFUNASSYI_RATE = FunassyiSettings.PEARTREE_BEAR_PEARFUNASSYI_RATE;


	/// <summary>
	/// - 変動パラメータ.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE -
	/// 数珠玉の木の木のぼりクマの段階1、2で落ちるフナッシー玉の種類と確率(千分率)
	/// </summary>
	public static List<DropPerItem> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIMOLE_APPER_RATE -
	/// フナッシーもぐらがもぐる確率(パーセンテージ)
	/// </summary>
	public static float FUNASSYIMOLE_APPER_RATE = FunassyiSettings.FUNASSYIMOLE_APPER_RATE;


	/// <summary>
	/// - 変動パラメータ.MAX_FUNASSYIMOLE_COUNT -
	/// フナッシーもぐらが一度にもぐるフナッシーもぐらの最大数
	/// </summary>
	public static int MAX_FUNASSYIMOLE_COUNT = FunassyiSettings.MAX_FUNASSYIMOLE_COUNT;


	/// <summary>
	/// - 変動パラメータ.MAX_FUNASSYIMOLE_COUNT_IN_TERM -
	/// フナッシーもぐらがある期間(変動パラメータ.FUNASSYIMOLE_TERM_OF_MIN)の間に
	/// フナッシーもぐらがもぐってくる回数の最大値
	/// </summary>
	public static int MAX_FUNASSYIMOLE_COUNT_IN_TERM = FunassyiSettings.MAX_FUNASSYIMOLE_COUNT_IN_TERM;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIMOLE_REAPPER_TIME -
	/// フナッシーもぐらが出現できなく(もぐるのにかかる時間)している時間(sec)
	/// </summary>
	public static int FUNASSYIMOLE_REAPPER_TIME = FunassyiSettings.FUNASSYIMOLE_REAPPER_TIME;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE -
	/// 数珠玉もぐらからドロップするフナッシー玉の入手確率(パーセンテージ)
	/// </summary>
	public static float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE = FunassyiSettings.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE -
	/// 数珠玉もぐらからドロップするフナッシー玉の種類と確率(千分率)
	/// </summary>
	public static List<DropPerItem> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIBIGMOLE_APPER_RATE -
	/// フナッシー大もぐら(ゴールデンフナッシーもぐら)が出現する確率(パーセンテージ)
	/// </summary>
	public static float FUNASSYIBIGMOLE_APPER_RATE = FunassyiSettings.FUNASSYIBIGMOLE_APPER_RATE;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO -
	/// フナッシー大もぐらからドロップするフナッシー玉の確率補正比率
	/// </summary>
	public static int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO = FunassyiSettings.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIBIGMOLE_MAX_COUNT -
	/// フナッシー大もぐらのから玉が最大で何回獲得されたらフナッシー大もぐらが終了するか
	/// </summary>
	public static int FUNASSYIBIGMOLE_MAX_COUNT = FunassyiSettings.FUNASSYIBIGMOLE_MAX_COUNT;
	

	/// <summary>
	/// - 変動パラメータ.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE -
	/// フナッシー大もぐらからドロップするフナッシー玉の種類と確率(千分率)
	/// </summary>
	public static List<DropPerItem> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;


	/// <summary>
	/// - 変動パラメータ.ORDER_PEARFUNASSYI_RATE -
	/// 依頼のアイテムにフナッシー玉を要求するか
	/// </summary>
	public static float ORDER_PEARFUNASSYI_RATE = FunassyiSettings.ORDER_PEARFUNASSYI_RATE;


	/// <summary>
	/// - 変動パラメータ.ORDER_PEARFUNASSYI_TYPE_RATE -
	/// フナッシー玉の入手確率と増減量
	/// </summary>
	public static List<DropPerItem> ORDER_PEARFUNASSYI_TYPE_RATE = FunassyiSettings.ORDER_PEARFUNASSYI_TYPE_RATE;
	#endregion

	#region DL取得のパラメータ初期化
	/// <summary>
	/// サーバーのパラメータを設定する
	/// </summary>
	public static void SetServerFunassyiParameters(ServerParameterModel param = null)
	{
		// A null model leaves every field at its current value, either the settings default or an
		// earlier server load, and only marks the parameters as not enabled.
		if(param == null)
		{
			Debug.LogError ("SetFunassyiParameters FAILURE");
			IsEnable = false;
		}
		else
		{
			Debug.Log ("SetFunassyiParameters SUCCESS");
			// IsEnable is set before the lists are converted because _SetDropPerItemList sets it
			// back to false when a server list is null. IsEnable therefore stays true only when
			// all four lists arrive.
			IsEnable = true;

			PEARTREE_BEAR_PEARFUNASSYI_RATE = param.PEARTREE_BEAR_PEARFUNASSYI_RATE;
			// A null server list stores null here rather than keeping the previous list, so code
			// that reads the list fields must allow for null after a partial load.
			PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE = _SetDropPerItemList (param.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE);
			FUNASSYIMOLE_APPER_RATE = param.FUNASSYIMOLE_APPER_RATE;
			MAX_FUNASSYIMOLE_COUNT = param.MAX_FUNASSYIMOLE_COUNT;
			MAX_FUNASSYIMOLE_COUNT_IN_TERM = param.MAX_FUNASSYIMOLE_COUNT_IN_TERM;
			FUNASSYIMOLE_REAPPER_TIME = param.FUNASSYIMOLE_REAPPER_TIME;
			FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE = param.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;
			FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE = _SetDropPerItemList (param.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE);
			FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO = param.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;
			FUNASSYIBIGMOLE_MAX_COUNT = param.FUNASSYIBIGMOLE_MAX_COUNT;
			FUNASSYIBIGMOLE_APPER_RATE = param.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_RATE;
			FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE = _SetDropPerItemList (param.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE);
			ORDER_PEARFUNASSYI_RATE = param.ORDER_PEARFUNASSYI_RATE;
			ORDER_PEARFUNASSYI_TYPE_RATE = _SetDropPerItemList (param.ORDER_PEARFUNASSYI_TYPE_RATE);
		}

		//データが更新されたらそれに伴ってパラメータキャッシュをクリアしておくー
		FunassyiSettings.I.ClearCache();
	}

	/// <summary>
	/// サーバーからのDropPerItemModelをDropPerItemに変換する
	/// </summary>
	public static List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param)
	{
		
		// Each server entry becomes one DropPerItem: per and quantity are copied as they are, and
		// the item id is resolved to an ItemList value. An empty server list gives an empty,
		// non-null result.
		List<DropPerItem> DropPerItemList = new List<DropPerItem>(); 

		if(param != null)
		{
			foreach(DropPerItemModel model in param)
			{
				DropPerItem item = new DropPerItem();

				item.Per = model.per;
				item.Item = ItemUtility.GetItemListById(model.item);
				item.Qua = model.quantity;

				DropPerItemList.Add (item);
			}

			return DropPerItemList;
		}
		else
		{
			// A missing list disables the whole parameter set through the shared flag, not just
			// this one list, and the method then returns null.
			m_IsEnable = false;
			Debug.Log ("Parameter Not Found");
		}

		return null;
	}


	#endregion DL取得のパラメータ初期化
}
