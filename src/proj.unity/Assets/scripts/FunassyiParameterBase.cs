using System.Collections.Generic;

/// <summary>
/// フナッシー変動パラメータベース
/// </summary>
public static class FunassyiParameterBase
{
	/// <summary>
	/// - 変動パラメータ.PEARTREE_BEAR_PEARFUNASSYI_RATE -
	/// 数珠玉の木の木のぼりクマの段階1、2で落ちるフナッシー玉の入手確率
	/// </summary>
	public const float PEARTREE_BEAR_PEARFUNASSYI_RATE = 0.0f;


	/// <summary>
	/// - 変動パラメータ.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE -
	/// 数珠玉の木の木のぼりクマの段階1、2で落ちるフナッシー玉の種類と確率(千分率)
	/// </summary>
	public static List<DropPerItem> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE =
	new List<DropPerItem>()
	{
		// 文字列	フナッシー玉種類		量
		new DropPerItem(641, ItemList.PEARFUNASSYI,	000),

		new DropPerItem(180, ItemList.PEARFUNASSYI,	000),
		new DropPerItem(090, ItemList.PEARFUNASSYI,	000),
		new DropPerItem(045, ItemList.PEARFUNASSYI,	000),

		new DropPerItem(023, ItemList.PEARFUNASSYI, 000),
		new DropPerItem(011, ItemList.PEARFUNASSYI,	000),

		new DropPerItem(006, ItemList.PEARFUNASSYI,	000),
		new DropPerItem(003, ItemList.PEARFUNASSYI,	000),
		new DropPerItem(001, ItemList.PEARFUNASSYI,	000),
	};


	/// <summary>
	/// - 変動パラメータ.FUNASSYIMOLE_APPER_RATE -
	/// フナッシーもぐらがもぐる確率が入れ替えられる確率 (パーセンテージ)
	/// </summary>
	public const float FUNASSYIMOLE_APPER_RATE= 0.0f;

	/// <summary>
	/// - 変動パラメータ.FUNASSYIMOLE_TERM_OF_MIN -
	/// フナッシーもぐらがパーセンテージに従いフナッシーもぐらを出し、ある期間（何分）の間ゲームをしていると
	/// もぐらが次もぐれるようになる期間
	/// </summary>
	public const int FUNASSYIMOLE_TERM_OF_MIN = 360;

	/// <summary>
	/// - 変動パラメータ.MAX_FUNASSYIMOLE_COUNT -
	/// フナッシーもぐらが一度にもぐるフナッシーもぐらの最大数
	/// </summary>
	public const int MAX_FUNASSYIMOLE_COUNT = 1;

	/// <summary>
	/// - 変動パラメータ.MAX_FUNASSYIMOLE_COUNT_IN_TERM -
	/// フナッシーもぐらがある期間(変動パラメータ.FUNASSYIMOLE_TERM_OF_MIN)の間に
	/// フナッシーもぐらがもぐってくる回数の最大値
	/// </summary>
	public const int MAX_FUNASSYIMOLE_COUNT_IN_TERM= 3;

	/// <summary>
	/// - 変動パラメータ.FUNASSYIMOLE_REAPPER_TIME -
	/// フナッシーもぐらが出現できなく(もぐるのにかかる時間)している時間
	/// </summary>
	public const int FUNASSYIMOLE_REAPPER_TIME= 3 * 60;

	/// <summary>
	/// - 変動パラメータ.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE -
	/// 数珠玉もぐらからドロップするフナッシー玉の入手確率
	/// </summary>
	public const float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE = 0.1f;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE -
	/// 数珠玉もぐらからドロップするフナッシー玉の種類と確率(千分率)
	/// </summary>
	public static List<DropPerItem> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE =
	new List<DropPerItem>()
	{
		// 文字列	フナッシー玉種類			量
		new DropPerItem(001, ItemList.PEARFUNASSYI,	001), // 6
	};


	/// <summary>
	/// - 変動パラメータ.FUNASSYIBIGMOLE_APPER_RATE -
	/// フナッシー大もぐら(ゴールデンフナッシーもぐら)が出現する確率
	/// </summary>
	public const float FUNASSYIBIGMOLE_APPER_RATE = 0.0f;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO -
	/// フナッシー大もぐらからドロップするフナッシー玉の確率補正比率
	/// </summary>
	public const int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO = 10;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIBIGMOLE_MAX_COUNT -
	/// フナッシー大もぐらのから玉が最大で何回獲得されたらフナッシー大もぐらが終了するか
	/// </summary>
	public const int FUNASSYIBIGMOLE_MAX_COUNT = 5;


	/// <summary>
	/// - 変動パラメータ.ORDER_PEARFUNASSYI_RATE -
	/// 依頼のアイテムにフナッシー玉を要求するか
	/// </summary>
	public const float ORDER_PEARFUNASSYI_RATE = 1.0f;


	/// <summary>
	/// - 変動パラメータ.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE -
	/// フナッシー大もぐらからドロップするフナッシー玉の種類と確率(千分率)
	/// </summary>
	public static List<DropPerItem> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE =
	new List<DropPerItem>()
	{
		// 文字列	フナッシー玉種類			量
		new DropPerItem(001, ItemList.PEARFUNASSYI,	001), // 6
	};


	/// <summary>
	/// - 変動パラメータ.ORDER_PEARFUNASSYI_TYPE_RATE -
	/// フナッシー玉の入手確率と増減量
	/// </summary>
	public static List<DropPerItem> ORDER_PEARFUNASSYI_TYPE_RATE =
	new List<DropPerItem>()
	{
		// 文字列	 フナッシー玉種類 量
		new DropPerItem(005, ItemList.PEARFUNASSYI,  009), // 1
		new DropPerItem(010, ItemList.PEARFUNASSYI,  010), // 2
		new DropPerItem(015, ItemList.PEARFUNASSYI,  012), // 3
		new DropPerItem(010, ItemList.PEARFUNASSYI,  014), // 4
		new DropPerItem(020, ItemList.PEARFUNASSYI,  015), // 5
		new DropPerItem(010, ItemList.PEARFUNASSYI,  016), // 6
		new DropPerItem(015, ItemList.PEARFUNASSYI,  018), // 7
		new DropPerItem(010, ItemList.PEARFUNASSYI,  019), // 8
		new DropPerItem(005, ItemList.PEARFUNASSYI,  020), // 9
	};
}
