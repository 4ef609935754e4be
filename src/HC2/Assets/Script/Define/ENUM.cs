using UnityEngine;
using System.Collections.Generic;
public enum ItemListCount{
	/// <summary>
	/// Holds a single integer, which is read by casting N to int.
	/// </summary>
	N = 1360,
};
public enum PanelState
{
    /// <summary>
    /// Values rise in the order a panel goes through: opening steps 1 to 3, OPENED at 4, then
    /// closing steps 5 to 7.
    /// </summary>
    NONE = 0,
	
    START_OPEN = 1,
    OPEN = 2,
    FINISH_OPEN = 3,
	
    OPENED = 4,
	
    START_CLOSE = 5,
    CLOSE = 6,
    FINISH_CLOSE = 7,
};
public enum ItemType{
	//none
	NONE = -1,
	WHEAT = 0,
	CORN = 1,
	CARROT = 2,
};
//! プレゼントタイプ
public enum PresentType
{
	/// <summary>
	/// COIN is 1 here but 2 in PresentItemType, so values cannot be cast from one enum to the
	/// other.
	/// </summary>
	NONE = 0,		//NONE
	COIN = 1,		//コイン
	RUBY = 2,		//ルビー
	MINERAL = 3,	//鉱石アイテム
	DECOPARTS = 4,	//つくるパーツ
};
// ○○アイテムにコピー(プレゼント内アイテムとは別）
public enum PresentItemType
{
	/// <summary>
	/// Numbered on its own; see the note on PresentType.COIN before converting between the two.
	/// </summary>
	NONE			= 0,	//NONE
	SPECIALPRESENT	= 1,	//特別なプレゼント
	COIN			= 2,	//コイン
	DECOPART		= 3,
	PRODUCT			= 4,
}
public enum ShopType{
	NONE = -1,
	
	CROP = 0,//野菜・果物
	/// <summary>
	/// CROPS and DEFAULT are aliases of CROP and share the value 0. Enum.ToString and Enum.GetName
	/// on 0 may return any of the three names, so don't round-trip these through strings.
	/// default(ShopType) is CROP, not NONE.
	/// </summary>
	CROPS = CROP,
	DEFAULT = CROP,
	BUILDING = 1,//施設
	ANIMAL = 2,//動物
	DECORATION = 3,//デコレーション
	SEASON = 4,//季節
	NONSEASON = 5,//季節外
	NYANKO = 6,//ニャンコの便利アイテム
	TREE = 7,		//果樹
	BOX = 8,		//ボックス系
	TOOL = 9,		//道具系
	FISHINGBAIT = 10,		//釣り餌系
	FISHINGROD = 11,		//釣り竿系
	FISH = 12,		//釣り魚系
	ACCESSORIESSET = 13,	// アクセサリーセット
	ACCESSORIES = 14,		// アクセサリー
	READYDECORATION = 15,		//お庭装飾用飾り
	FLOWER = 16,//花壇系
	FLOWERSEED = 17,//花の種系
	JEWELLERY = 18, //宝石系
	MINERAL = 19,   //鉱石系
	EXPLORERTOOL = 20,  //探索用ツール
	MATERIAL = 21,   //つくるに使う素材

	/// <summary>
	/// Implicit value 22, one past MATERIAL. It only counts real types while it stays last and no
	/// value is left unassigned.
	/// </summary>
	MAX,
};
public enum ScrollState{
	NONE =  0,
	/// <summary>
	/// NULL is an alias of NONE (0), so the two cannot be told apart at runtime.
	/// </summary>
	NULL = NONE,
	WIDTH = 1,
	HEIGHT = 2,
}

public enum UseRubyType{
	/// <summary>
	/// NONE is -1, so default(UseRubyType) is skiptime_crops. Values are explicit and not grouped
	/// by kind: skiptime_flowers (19) follows buy_fishingrod (18). A new entry must take an unused
	/// number, 22 or above.
	/// </summary>
	NONE = -1,
	skiptime_crops = 0,
	skiptime_fruit = 1,
	skiptime_animal = 2,
	skiptime_goods = 3,
	skiptime_building = 4,
	skiptime_visitor = 5,
	skiptime_extendfield = 6,
	skiptime_fishingrod = 7,
	skiptime_fishingbait = 8,
	shortage_material = 9,
	shortage_orderitem = 10,
	shortage_tools = 11, 
	shortage_explorertools = 12, 
	shopitem_decoparts = 13,
	buy_money = 14,
	extend_facilitybox = 15,
	extend_animalbox = 16,
	buy_animal = 17,
	buy_fishingrod = 18,
	skiptime_flowers = 19,
	skiptime_explorer = 20,
	skiptime_visitor_event = 21,
}

public enum RodHintType{
	/// <summary>
	/// SHOP is 0 and is the default for an unset hint type.
	/// </summary>
	SHOP = 0,
	RODBOX = 1,
}

public enum TutorialState_{
	/// <summary>
	/// Explicit values 0 to 2, so an unset state reads as NOT_OPEN.
	/// </summary>
	NOT_OPEN = 0,		// まだ開いていない
	PROGRESSED = 1,		// 進行中(次回表示時のフラグ)
	COMPLETED = 2,		// 完了したフラグ
}

public enum QuizType
{
	/// <summary>
	/// Unknown takes 0, so an unset QuizType is Unknown and the real types run from 1 (WhatParts)
	/// to 6 (WhatMake).
	/// </summary>
	Unknown = 0,
	WhatParts,		// どっちのからだでできている
	AnyAnimals,		// どっちのいきもの
	WhatHarvest,	// 収穫できるもの
	WhereMake,		// どっちでつくる
	WhatMaterial,	// つくる食材
	WhatMake,		// 作る物
}

internal enum QuizIncentiveType
{
	/// <summary>
	/// No explicit values, so Exp is 0 and is also the value of an unset field. Specific is 8.
	/// </summary>
	Exp,
	Coin,
	Ax,
	Pickaxe,
	Harvest,
	Tree,
	Artifact,
	DecoParts,
	Specific
}

public static class Tutorial
{
	public enum ButtonType
	{
		/// <summary>
		/// NONE is 0 and is the default for an unset field.
		/// </summary>
		NONE = 0,
		FACILITY_COOK,
		FACILITY_RETURN,
		FACILITY_CLOSE
	};

	public enum BuildingType
	{
		/// <summary>
		/// NONE is 0 and is the default for an unset field.
		/// </summary>
		NONE = 0,
		FACILITY,
	};

	public enum PopupType
	{
		/// <summary>
		/// NONE is -1, so default(PopupType) is HARVEST (0). FLOWERBED is 6 and EXPLORER is 7.
		/// </summary>
		NONE = -1,
		HARVEST,			// 収穫
		FACILITY,			// 作業場
		ANIMAL,				// 家畜小屋
		TREE,				// 果樹
		AX,					// 倒れた木
		PICKAXE,			// 岩
		FLOWERBED,			// 花壇
		EXPLORER,			// 探索
	};

	//説明猫画像の切り替え
	public enum SpeechCatType
	{
		/// <summary>
		/// CAT is 0 and is the default speaker image.
		/// </summary>
		CAT = 0,
		NOBG_CAT,
		AKINDO,

		/// <summary>
		/// Implicit numbering continues after AKINDO (2), so VISITOR_CAT is 3 and FUNASSYI is 6.
		/// </summary>
		VISITOR_CAT,		// 案内する時の猫
		SAILOR_CAT,			// 船長猫（紫）
		SAILOR_CAT_NO_IMG,  // 船長猫テキストオンリー
		FUNASSYI,			// 船長のアシさん
	};
}
/// <summary>
/// Same order and values as Language (MAX_NUM is 4 in both). Casting between the two only works
/// while both lists change together.
/// </summary>
public enum Locale{
	JA = 0,
	EN,
	KR,
	CH,
	MAX_NUM,
};

public enum RequestType
{
	/// <summary>
	/// GENERAL is 0 and is the default for an unset request type.
	/// </summary>
	GENERAL,
	IMAGE,
	ASSETBUNDLE,
}

public enum RequestStatus
{
	/// <summary>
	/// WAIT is 0 and is what an unset status reads as. TIMEOUT (3) is separate from
	/// ERROR_TIMEOUTLIMIT (7), and the error states follow DONE (4).
	/// </summary>
	WAIT,
	INIT,
	CONNECTING,		// 通信中
	TIMEOUT,		
	DONE,			// 正常終了
	ERROR_UNKNOWN,
	ERROR_FATAL,
	ERROR_TIMEOUTLIMIT,
}

public delegate object LoadSpecificElement(Dictionary<string, string> otherElements);
public delegate object LoadSpecificElementSimple(string element);
public delegate void LocalCacheListCallback<T>(List<T> m);
public delegate void LocalCacheOneCallback<T>(T m);
public delegate void OnButtonPressedDelegate(ButtonManager btn);
public delegate void OnButtonTouchedDelegate(ButtonManager btn);
/// <summary>
/// Both WWWAllRequestCompleted delegates can share a name because the generic one differs by
/// type-parameter count. Picking one depends on whether a type argument is given.
/// </summary>
public delegate void WWWAllRequestCompleted(List<WWW> results, ErrorCode error_code, LoadCommand command);
/// <summary>
/// This generic version receives only the results, with no WWW or error code.
/// </summary>
public delegate void WWWAllRequestCompleted<T>(List<T> results);
public delegate void WWWFailed(string errorMessage);
public delegate void WWWFatalHandler();
public delegate void WWWImageResponce(WWW www, byte[] responce);
public delegate void WWWJSONResponce<T>(WWW www, T data);
public delegate void WWWMultiRequestProgress(float progress);
public delegate void WWWProgressChanged(float progress);
public delegate void WWWRequestIndexChanged(int index);
public delegate void WWWResponce(WWW www, byte[] responce);

/// <summary>
/// Kept in step with Locale, value for value.
/// </summary>
public enum Language
{
	JA = 0,
	EN,
	KR,
	CH,
	MAX_NUM,
}

public enum SEClips
{
	ERROR = -1,

	/// <summary>
	/// Each value comes from its position in the list, not from the number in its name. Names skip
	/// numbers, so SE008 is 5 and SE171 is 151. Looking a clip up by the digits in its name, or
	/// inserting a name to fill a gap, points at the wrong clip.
	/// </summary>
	SE000 = 0,
	SE001,
	SE002,
	SE003,
	SE004,
	SE008,
	SE009,
	SE010,
	SE011,
	SE012,
	SE013,
	SE016,
	SE017,
	SE018,
	SE019,
	SE020,
	SE021,
	SE023,
	SE024,
	SE025,
	SE026,
	SE031,
	SE033,
	SE038,
	SE042,
	SE043,
	SE044,
	SE045,
	SE046,
	SE048,	// ドゥアルダウ・チャコール
	SE049,	// ドゥアルダウ・白
	SE050,	// ドゥアルダウ・色指定無し
	SE051,	// ビキニギ・チャコール
	SE052,	// ビキニギ・黄色
	SE053,	// ビキニギ・青
	SE054,	// ドゥアルダウ・ブルー
	SE055,	// ドゥアルダウ・ライトグリーン
	SE056,	// ドゥアルダウ・アイスブルー
	SE057,	// イスモ・グリーン
	SE058,	// イスモ・ピンク
	SE059,	// イスモ・ブルー
	SE060,	// ビキニギ・ブルー
	SE061,	// ビキニギ・ピンク
	SE062,	// ビキニギ・グレー
	SE063,	// ルナルカ・ワインレッド
	SE065,	// ルナルカ・イエロー
	SE066,	// ルナルカ・グレー
	SE067,	// ビキニギ・グリーン
	SE068,	// イスモ・ワインレッド
	SE069,	// イスモ・マスダユニ
	SE070,	// ドゥアルダウ・ピンク
	SE071,	// ビキニギ・オレンジ
	SE072,	// ビキニギ・パープル
	SE073,	// 閉幕ルナルカ・イエロー
	SE074,	// 閉幕ルナルカ・グレー
	SE075,	// 閉幕ルナルカ・ワインレッド
	SE076,	// くねくね・紫
	SE077,	// くねくね・ピンク
	SE078,	// くねくね・オレンジ
	SE079,	// ビキニギ・赤
	SE080,	// シャムラッコ・白
	SE081,	// ギコギス・青
	SE082,	// テラダクロ・白
	SE083,	// ドゥアルタウ
	SE084,	// リザミ・オレンジ
	SE085,	// フルペンタ・青
	SE086,	// フルペンタ・黄色
	SE087,	// ジャリタロー
	SE088,	// ボンモナカ・黄色
	SE089,	// イスモ
	SE090,	// リビ
	SE091,	// リザミ・赤
	SE092,	// スリアナ・ライトピンク
	SE093,	// ウーパー
	SE094,	// ウオリー・オレンジ
	SE095,	// ドゥアルタウ・きいろ
	SE096,	// クウ
	SE097,	// ボンモナカ・ピンク
	SE098,	// オーロチ・黄色
	SE099,	// オーロチ・ピンク
	SE100,	// シャムラッコ・ピンク
	SE101,	// フルペンタ・ピンク
	SE102,	// ピンクまんじゅう
	SE103,	// トゥルピン
	SE104,	// ドゥアルダウ・紫
	SE105,	// リビ・ピンク
	SE106,	// オーロチ・グレー
	SE107,	// 鉄の斧
	SE108,	// たじはや大統領
	SE109,	// たじはや大統領 ルナルカ
	SE110,	// ツルハシ
	SE111,	// ハンモック
	SE112,	// 金槌
	SE113,	// 鉱石発見
	SE114,	// 花発見
	SE115,	// 花と仮面
	SE116,	// ルナルカの首輪・紫
	SE117,	// ルナルカの首輪・水色
	SE118,	// ルナルカの首輪・白
	SE119,	// イスモ・オレンジ
	SE120,	// リビ・オレンジ
	SE121,	// 宝石発見
	SE122,
	SE123,  // 仮面発見
	SE124,	// 小判
	SE125,	// 苗木
	SE126,	// 苗木消滅
	SE127,	// ばさってなる
	SE128,	// バルコニーの音
	SE129,	// おひるねまくら
	SE130,	// ルビー
	SE131,	// ハンマー
	SE132,	// ルルホンミドリ
	SE133,
	SE134,	// LevleUPのかけ声
	SE135,	// アクセ購入
	SE136,	// アクセ選択
	SE137,	// ハーブティー
	SE138,
	SE139,	// コンバットバルコニー
	SE140,	// クモの丸焼き
	SE141,	// 回復猫草
	SE142,	// 重猫用ベスト
	SE143,	// オーパーツ
	SE144,	// おみくじ
	SE145,	// 釣り竿
	SE146,	// 探検ナビ
	SE147,	// 土器
	SE148,	// ギコGo
	SE149,	// ギコBiz
	SE150,
	SE151,	// モコソコ帽子
	SE152, //おさんぽ
	SE153,	// 弱った船
	SE154,	// 流木
	SE155,	// 瓦礫
	SE156,	// 毒蛾
	SE157,	// 海図
	SE158,	// 猫メガネ
	SE159,	// ビキニギ・ライムグリーン
	SE160,	// アシカトンガリンスーツ
	SE161,	// ペットボトルアフロ
	SE162,	// 猫人姿変身
	SE163,	// 猫人姿変身 戻り
	SE164,	// クィアーケーキ
	SE165,	// ふわもこコート
	SE166,  // メルロマルク
	SE167,  // ノシノシ
	SE168,  // ほくうんほくう
	SE169,  // 金トロコ
	SE170,  // 船長セット
	SE171,  // 宝石とルビー

	/// <summary>
	/// The _DL block repeats the base list in the same order, so each X_DL equals X + 152. For
	/// example, SE000_DL is 152 and SE171_DL is 303. A clip added to one block without the matching
	/// entry in the other breaks that offset for every later name.
	/// </summary>
	SE000_DL,	//堅庭ティツ
	SE001_DL,	//花ずきのたろう
	SE002_DL,	// イスキイにー子
	SE003_DL,	//白狼ミドラ
	SE004_DL,	//はづわき姫
	SE008_DL,	//一日のとわり
	SE009_DL,	//来る道ロイフ
	SE010_DL,	//ねこ舌チューマ
	SE011_DL,	//よごれナッキン
	SE012_DL,	//ゲズネパワー
	SE013_DL,	//ビサイード大斗
	SE016_DL,	//猫ごじ
	SE017_DL,	//ベル巻サミ
	SE018_DL,	//ヘズネパワー
	SE019_DL,	//スラちゃん
	SE020_DL,	//アズロン・ビサイード
	SE021_DL,	//アラウヌエア
	SE023_DL,	//タリトース
	SE024_DL,	//爆裂子
	SE025_DL,	//威馳霊夢
	SE026_DL,	//鋭火力
	SE031_DL,	//高架下Ｐ子
	SE033_DL,	//閉駅猫太
	SE038_DL,	//複跡ロロ＝ヘズネ
	SE042_DL,	//脚高ヌアール
	SE043_DL,	//和尚火キムスイ
	SE044_DL,	//くねくね・青
	SE045_DL,	//クワキケンス
	SE046_DL,	//ビーサン
	SE048_DL,	//猫サークルくん2
	SE049_DL,	//猫サークルくん3
	SE050_DL,	//猫サークルくん
	SE051_DL,	//ミヤジ博士
	SE052_DL,	//アシカ
	SE053_DL,	//イルカ
	SE054_DL,	//猫サークルくん4
	SE055_DL,	//猫サークルくん5
	SE056_DL,	//猫サークルくん6
	SE057_DL,	//ウミガメ
	SE058_DL,	//えんぺらー１
	SE059_DL,	//えんぺらー２
	SE060_DL,	//ペンギン
	SE061_DL,	//くじら
	SE062_DL,	//ワニゴン
	SE063_DL,	//猫酔夢３
	SE065_DL,	//猫酔夢３－３
	SE066_DL,	//猫酔夢３－２
	SE067_DL,	//ラッコ
	SE068_DL,	//えんぺらー３
	SE069_DL,	//ヌマガエル
	SE070_DL,	//猫サークルくん7
	SE071_DL,	//オットセイ
	SE072_DL,	//タコ
	SE073_DL,	//猫酔夢３－３ 閉幕
	SE074_DL,	//猫酔夢３－２ 閉幕
	SE075_DL,	//猫酔夢３ 閉幕
	SE076_DL,	//くねくね・紫
	SE077_DL,	//くねくね・ピンク
	SE078_DL,	//くねくね・オレンジ
	SE079_DL,	//ビキニギ・赤
	SE080_DL,	//シャムラッコ
	SE081_DL,	//ギコギス
	SE082_DL,	//猫サークルくん9
	SE083_DL,	//リカガエル
	SE084_DL,	//リカガエル・オレンジ
	SE085_DL,	//夢天狗（フルペンタ）・青
	SE086_DL,	//夢天狗（フルペンタ）・黄色
	SE087_DL,	//猫サークルくん
	SE088_DL,	//ボンボン・黄色
	SE089_DL,	//ニクオ
	SE090_DL,	//ニクオ・オレンジ
	SE091_DL,	//リカガエル・赤
	SE092_DL,	//夢小手（スリアナ）
	SE093_DL,	//ペンギン・ウーパー
	SE094_DL,	//ウオリー
	SE095_DL,	//猫サークルくん12
	SE096_DL,	//へいじ
	SE097_DL,	//ボンボン・ピンク
	SE098_DL,	//装飾屋（オーロチ）・黄色
	SE099_DL,	//装飾屋（オーロチ）・ピンク
	SE100_DL,	//シャムラッコ・ピンク
	SE101_DL,	//夢天狗（フルペンタ）・ピンク
	SE102_DL,	//ピンクまんじゅう
	SE103_DL,	//水母不死（トゥルピン）
	SE104_DL,	//猫サークルくん13
	SE105_DL,	//猫サークルくん10
	SE106_DL,	//猫サークルくん11
	SE107_DL,	// 斧
	SE108_DL,	// たじはや大統領
	SE109_DL,	// たじはや大統領（ルナルカ）
	SE110_DL,	// つるはし
	SE111_DL,	// ハンモック
	SE112_DL,	// 金槌
	SE113_DL,	// 鉱石発見
	SE114_DL,	// 花発見
	SE115_DL,	// 花と仮面
	SE116_DL,	// ルナルカの首輪・紫
	SE117_DL,	// ルナルカの首輪・水色
	SE118_DL,	// ルナルカの首輪・白
	SE119_DL,	//赤エンペラー（赤 イスモ）
	SE120_DL,	//影太郎　赤（オレンジ リビ）
	SE121_DL,	// 宝石発見
	SE122_DL,
	SE123_DL,   // 仮面発見
	SE124_DL,	// 小判
	SE125_DL,	// 苗木
	SE126_DL,	// 苗木消滅
	SE127_DL,	// ばさってなる
	SE128_DL,	// バルコニーの音
	SE129_DL,	// おひるねまくら
	SE130_DL,	// ルビー
	SE131_DL,	// ハンマー
	SE132_DL,	// ルルホンミドリ
	SE133_DL,
	SE134_DL,	// LevleUPのかけ声
	SE135_DL,	// アクセ購入
	SE136_DL,	// アクセ選択
	SE137_DL,	// ハーブティー
	SE138_DL,
	SE139_DL,	// コンバットバルコニー
	SE140_DL,	// クモの丸焼き
	SE141_DL,	// 回復猫草
	SE142_DL,	// 重猫用ベスト
	SE143_DL,	// オーパーツ
	SE144_DL,	// おみくじ
	SE145_DL,	// 釣り竿
	SE146_DL,	// 探検ナビ
	SE147_DL,	// 土器
	SE148_DL,	// ギコGo
	SE149_DL,	// ギコBiz
	SE150_DL,
	SE151_DL,	// モコソコ帽子
	SE152_DL,	//おさんぽ
	SE153_DL,	// 弱った船
	SE154_DL,	// 流木
	SE155_DL,	// 瓦礫
	SE156_DL,	// 毒蛾
	SE157_DL,	// 海図

	SE158_DL,	// 猫メガネ
	SE159_DL,	// ビキニギ・ライムグリーン
	SE160_DL,	// アシカトンガリンスーツ
	SE161_DL,	// ペットボトルアフロ
	SE162_DL,	// 猫人姿変身
	SE163_DL,	// 猫人姿変身 戻り
	SE164_DL,	// クィアーケーキ
	SE165_DL,	// ふわもこコート
	SE166_DL,   // メルロマルク
	SE167_DL,   // ノシノシ
	SE168_DL,   // ほくうんほくう
	SE169_DL,   // 金トロコ
	SE170_DL,   // 船長セット
	SE171_DL,   // 宝石とルビー

	/// <summary>
	/// Count of real clips: 152 base plus 152 _DL gives 304. It must stay last so it stays equal to
	/// the count. ERROR is -1, so it can never clash with a valid index.
	/// </summary>
	MAX_NUM,	//最大数
};
public enum JingleClips{
	ERROR = -1,
	JIN000 = 0,
	JIN001,
	JIN002,
	/// <summary>
	/// As with the sound-effect clips, each _DL entry sits one block after its base entry:
	/// JIN000_DL is 3 and MAX_NUM is 6.
	/// </summary>
	JIN000_DL,
	JIN001_DL,
	JIN002_DL,
	
	MAX_NUM,	//最大数
};



public enum LogType{
	/// <summary>
	/// Values run from 0 (START) to 7 (BUTTON) in declaration order.
	/// </summary>
	START = 0,	//start
	LEVEL,		//level
	EXP,		//exp
	COIN,		//coin
	ORDER,		//action
	CAUTION,		//caution
	TUTORIAL,
	BUTTON,
};

public enum LocalNotificationType {
	/// <summary>
	/// Values run from 0 to 7 in declaration order, so ALL_COMPLETE is 7.
	/// </summary>
	ALL_FARM_COMPLETE = 0,		// 農場完了(麦・とうもろこし・ニンジン)
	LAST_ANIMAL_COMPLETE,		// 家畜や本が休憩終わり
	LAST_TREE_COMPLETE,			// 果樹育成完了

	FACILITY_BUILDING_COMPLETE,	// 施設建造完了
	LAST_FACILITY_COMPLETE,		// 施設製造完了
	
	CREATE_STAR_METEORITE,		// 不思議の隕石
	NO_ACCESS_SOME_DAY,			// 久しぶりに開いた時
	ALL_COMPLETE,				// 全て終了

	
};
public enum TargetCameraType
{
	/// <summary>
	/// Game is 0, so an unset value selects the game camera.
	/// </summary>
	Game = 0,
	UI,
}

public enum OrderItem
{
	/// <summary>
	/// ITEMID is 0 and ITEMNUM is 1.
	/// </summary>
	ITEMID = 0,
	ITEMNUM
}

public enum ScreenShotDialogType
{
	/// <summary>
	/// TweetView is 0 and is the default for an unset field.
	/// </summary>
	TweetView = 0,
	SuccessView,
	AlreadyDepositView,
	FailedView
};

namespace NativeDialogModes
{
public enum eModes
{
	/// <summary>
	/// WEBVIEW_DIALOG_MODE is 0 and is the default for an unset field.
	/// </summary>
	WEBVIEW_DIALOG_MODE = 0,
	FAST_APP_SWITCH_SHARE_DIALOG,
}
}

public enum ItemMaterialType
{
	/// <summary>
	/// Default is 0, so an unset material type is Default.
	/// </summary>
	Default = 0,
	SimpleColor
};

namespace Message
{
	// ※協力プレイの自動マッチを実装する場合は
	// 追加のエラーコードを忘れないようにご注意ください。
	/// エラーコードまとめ enum構文
	public enum ErrorCode_msg
	{
		/// 未定義エラー(処理は続行OK)
		ERR_UNKNOWN = 0,
		/// サーバメンテナンス中(ダイアログ表示)
		ERR_MAINTENANCE,
		/// 強制アップデート命令(ダイアログ表示)
		ERR_UPDATE_FORCE,
		/// バンユーザ判定(ダイアログ表示)
		ERR_BAN_USER,
		/// 退会済みユーザ(ダイアログ表示)
		ERR_RESIGNED_USER,
		/// 名前が長すぎる
		ERR_CHARA_NAME_TOO_LONG,
		/// 不正なフェイス値
		ERR_CHARA_INVALID_FACE_VALUE,
		/// キャラクター未所持
		ERR_CHARA_NOT_OWN_CHARA,
		/// 無効な武器値
		ERR_CHARA_INVALID_EQUIPMENT_POSITION,
		/// キャラコスト超過
		ERR_CHARA_EQUIPMENT_COST_OVER,
		/// 装備器未所持
		ERR_CHARA_NOT_OWN_EQUIPMENT,
		/// 他のキャラに装備済み
		ERR_CHARA_EQUIPMENT_ALREADY_OTHER_CHARA_ATTACHED,
		/// 装備できない性別
		ERR_CHARA_INVALID_EQUIPMENT_GENDER,
		/// 所持アクション不足
		ERR_GOLD_LACK_GOLD,
		/// 所持上限までアクションがいっぱい
		ERR_GOLD_ALREADY_FULL_ACTION,
		/// アクションボックスがいっぱい
		ERR_GOLD_BOX_IS_MAX,
		/// 所持アクション不足
		ERR_GOLD_CHARA_IS_MAX,
		/// アクションは満タンです
		ERR_GOLD_ALREADY_ENOUGH_ACTION,
		/// 装備器が存在しない
		ERR_EQUIPMENT_NOT_EXIST,
		/// 装備器が未所持
		ERR_EQUIPMENT_NOT_OWN,
		/// 装備器が最大レベル
		ERR_EQUIPMENT_COMPO_OVER_COUNT,
		/// 装備器ベースが存在しない
		ERR_EQUIPMENT_COMPO_BASE_IS_NOT_FOUND,
		/// 装備器ベースが未所持
		ERR_EQUIPMENT_COMPO_BASE_IS_NOT_OWN_BASE,
		/// 装備器素材が存在しない
		ERR_EQUIPMENT_COMPO_MATERIAL_NOT_FOUND,
		/// 装備器素材が未所持
		ERR_EQUIPMENT_COMPO_MATERIAL_IS_NOT_OWN,
		/// 装備器素材違い
		ERR_EQUIPMENT_COMPO_NOT_SAME_MATERIAL,
		/// 装備器素材がお気に入り済み
		ERR_EQUIPMENT_COMPO_MATERIAL_IS_FAVORITE,
		/// 装備器素材が他キャラに装備済み
		ERR_EQUIPMENT_COMPO_OTHER_CHARA_ATTACHED,
		/// アクション不足
		ERR_EQUIPMENT_COMPO_LACK_MONEY,
		/// 装備器素材が最大レベル
		ERR_EQUIPMENT_COMPO_NOT_MAX_LEVEL,
		/// 装備器必要数変数0.0.4
		ERR_EQUIPMENT_COMPO_MATERIAL_NOT_ENOUGH,
		/// 進化することができない装備器
		ERR_EQUIPMENT_COMPO_CANNOT_EVOLVE_EQUIPMENT,
		/// 売却上限アイテムです
		 ERR_EQUIPMENT_SELL_OVER_COUNT ,
		/// 売却が許可されていない装備品です
		 ERR_EQUIPMENT_SELL_EQUIPMENT_IS_FAVORITE ,
		/// 装備中の装備品は売却できません
		 ERR_EQUIPMENT_SELL_CHARA_ATTACHED ,
		/// 自分を友達にすることは出来ません。
		ERR_FRIEND_CANNOT_FOLLOW_MYSELF,
		/// 存在しないプレイヤ
		ERR_FRIEND_NOT_EXIST_USER,
		/// 既にフォロー済み
		ERR_FRIEND_ALREADY_FOLLOW,
		/// フレンド人数オーバー
		ERR_FRIEND_OVER_FOLLOW_COUNT,
		/// フレンド未登録
		ERR_FRIEND_NOT_FOLLOW,
		/// 招待コードが所持しているコードと異なっています。
		ERR_FRIEND_EMPTY_CODE ,
		/// フォロワー人数が上限を超えている 
		FRIEND_CANNOT_FOLLOW_OVER_FOLLOWER,
		/// 招待コードが不正なためフォロー出来ない
		ERR_FRIEND_NOT_EXIST_INVITE_CODE,
		
		/// 必要な値が乱れている
		ERR_GACHA_INVALID_TOKEN,
		/// 必要ストーン未所持
		ERR_GACHA_DRAW_LACK_GOLD,
		/// 必要交換アイテム未所持
		ERR_GACHA_DRAW_LACK_MATE,
		/// 結果格納場所がパンパンです
		ERR_GACHA_BOX_OVERFLOW,
		/// 必要なアイテム個数がない
		ERR_ITEM_NOT_ENOUGH,
		/// 存在しないアイテム
		ERR_ITEM_NOT_EXIST,
		/// メッセージが見つからない
		 ERR_MESSAGE_NOT_EXIST_MESSAGE ,
		/// 自分宛でないメッセージ
		ERR_MESSAGE_NOT_MY_MESSAGE,
		/// 削除出来ないメッセージが含まれています。 
		ERR_MESSAGE_PROTECT,
		/// 既に削除済みです。 
		 ERR_MESSAGE_ALREADY_DELETE,
		/// ナイスボックスがパンパンです
		 ERR_MESSAGE_BOX_OVERFLOW,
		/// メッセージ本文が長すぎます。
		 ERR_MESSAGE_BODY_TOO_LONG,
		/// ご意見箱の本文が空
		ERR_OPINION_BOX_EMPTY_BODY,
		/// 所持装備器が存在しない
		 ERR_OUTING_NOT_EXIST_EQUIPMENT,
		/// 所持装備器でない物が含まれている
		 ERR_OUTING_NOT_OWN_EQUIPMENT,
		/// お気に入り装備器が含まれている
		ERR_OUTING_FAVORITE_EQUIPMENT,
		/// 装備キャラが含まれている
		ERR_OUTING_CHARA_ATTACHED,
		/// 散歩のデータが存在しない
		ERR_OUTING_NO_DATA,
		/// 到着予定になっていない
		 ERR_OUTING_NOT_YET_ARRIVED,
		/// モンスターがいない
		ERR_OUTING_NO_MONSTER,
		/// 散歩で見つかったモンスターではない
		 ERR_OUTING_NOT_HAVE_MONSTER,
		/// 入手しなくてはならない武器の登録がありません
		 ERR_QUEST_CANNOT_PLAY_QUEST,
		/// フレンドリストが不正
		 ERR_QUEST_NO_FRIEND_DATA,
		  /// クエスト貸出未所持
		 ERR_QUEST_NOT_OWN_CHARACTER,
		/// クエスト開始アクション不足
		 ERR_QUEST_LACK_ACTION,
		/// クエスト開始ゴールド不足
		 ERR_QUEST_LACK_GOLD,
		/// クエストが不正
		ERR_QUEST_NOT_EXIST_QUEST_DATA,
		/// クエストリザルトクライアント側のアイテムデータが不正
		ERR_QUEST_NO_RESULT_PARAM,
		/// すでにクエストが終了している 
		ERR_QUEST_NOT_SUPPORT_RESULT,
		/// すでにクエストが終了している 
		ERR_QUEST_ALREADY_CLOSE_QUEST,
		/// サポート外のクエストタイプ
		ERR_QUEST_NOT_SUPPORT_PARAM,
		/// ボックスオーバー 
		ERR_QUEST_BOX_OVERFLOW,
		
		/// デバイスIDが空
		 ERR_USER_EMPTY_DEVICE_ID,
		/// 名前が不正
		ERR_USER_INVALID_NAME,
		/// すでに入力済み
		 ERR_USER_ALREADY_EXIST_INVITE_CODE ,
		/// すでに登録済み
		ERR_USER_ALREADY_REGISTRY,
		/// 規定文字数オーバー
		ERR_USER_OVER_APPEAL_COMMENT,
		/// 不正なフェイス値
		ERR_USER_INVALID_FACE_VALUE,
		/// 不正なフェイス値
		ERR_USER_INVALID_EYE_VALUE,
		/// 不正なフェイス値
		ERR_USER_INVALID_INIT_WEAPON_VALUE,
		/// 文字数が足りない 
		 USER_CODE_IS_TOO_SHORT ,
		/// 文字数が超えている 
		 USER_CODE_IS_TOO_LONG ,
		/// ソーシャルで使用できない文字列が使用されている 
		 USER_CODE_HAS_CANNOT_USE_CHARACTER ,
		/// 自分は入力できないコードすでに使用している
		USER_CODE_ALREADY_USED_CODE ,
		
		/// 文字数が足りない
		ERR_USERSETTING_EMPTY_PASSWORD,
		/// 不正なパスワード
		ERR_USERSETTING_INVALID_PASSWORD,
		/// 異なるパスワード
		ERR_USERSETTING_NOT_SAME_PASSWORD,
		/// パスワードがない
		ERR_USERSETTING_INPUT_CURRENT_PASSWORD ,
		/// 異なるパスワード
		ERR_USERSETTING_NOT_SAME_CURRENT_PASSWORD ,
		/// パスワードがない
		ERR_USERSETTING_INPUT_PASSWORD ,
		
		/// IDがない
		 ERR_SERIAL_EMPTY_ID ,
		/// CODEがない
		 ERR_SERIAL_EMPTY_CODE ,
		/// シリアル入力不可の期間
		 SERIAL_NOT_INPUT_PERIOD ,
		/// 規定回数に失敗によりロック中
		 SERIAL_INPUT_LOCK ,
		/// CODEが不正
		 SERIAL_CODE_IS_INVALID ,
		/// 使用済みのCODE
		SERIAL_CODE_IS_ALREADY_USED ,
		
		/// 未入力エラー　SlingshotAccount　メール
		 ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_EMAIL,
		/// 未入力エラー　SlingshotAccount　パスワード
		 ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_PASSWORD ,
		/// バンユーザからの登録
		 ERR_REGISTER_BANNED_USER,
		/// 入力させない登録　昇格ユーザの上書き登録
		 ERR_REGISTER_ALREADY_ADVANCED_USER ,
		/// 文字数オーバー　SlingshotAccount　メール
		 ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_LONG_EMAIL ,
		/// 未入力エラー　SlingshotAccount　確認パスワード
		 ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_CONFIRM_PASSWORD ,
		/// 文字数アンダー　SlingshotAccount　パスワード
		 ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_SHORT_PASSWORD ,
		/// パスワードと確認用パスワードが一致しない
		 ERR_REGISTER_SLINGSHOT_ACCOUNT_DIFFERENT_PASSWORD_CONFIRM_PASSWORD ,
		/// 盗難対策質問種別未選択
		 ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_SELECTED_SECRET_QUESTION_TYPE ,
		/// 盗難対策質問 未入力
		 ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_SECRET_QUESTION_ANSWER ,
		/// 盗難対策質問回答　超過文字数
		 ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_LONG_SECRET_QUESTION_ANSWER ,
		
		/// グーグルアカウント登録不可
		 REGISTER_GOOGLE_ACCOUNT_CANNOT_CREATE_MSG,
		/// グーグルアカウント検証不可
		 REGISTER_GOOGLE_ACCOUNT_CANNOT_VALID_MSG ,
		/// デバイスIDなし
		 REGISTER_GOOGLE_ACCOUNT_EMPTY_DEVICEID_MSG,
		/// ログイン時　未登録
		 REGISTER_GOOGLE_ACCOUNT_LOGIN_NOT_REGISTERED_GOOGLE_ACCOUNT_MSG ,
		/// ログイン時　入力値未登録
		 REGISTER_GOOGLE_ACCOUNT_LOGIN_GOOGLE_ACCOUNT_OR_PASSWORD_DIFFERENT_MSG,
		/// ログイン時　パスワード未登録
		 REGISTER_GOOGLE_ACCOUNT_LOGIN_NOT_SETTING_PASSWORD_MSG ,
		
		/// ログイン時　メール or パスワード相違
		 REGISTER_SLINGSHOT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD_MSG,
		/// アカウント登録時　登録済み
		 REGISTER_GOOGLE_ACCOUNT_CREATING_ALREADY_REGISTERED_MSG ,
		/// PC or スマホ
		 REGISTER_SLINGSHOT_ACCOUNT_ALREADY_REGISTERED_EMAIL,
		
		/// 現在のパスワードが未入力です
		 ERR_ADVANCED_CHANGE_PASSWORD_NON_CURRENT_PASSWORD,
		/// 新しいパスワードが未入力です
		 ERR_ADVANCED_CHANGE_PASSWORD_NON_NEW_PASSWORD ,
		/// 新しいパスワードの確認が未入力です
		 ERR_ADVANCED_CHANGE_PASSWORD_NON_NEW_PASSWORD_CONFIRM ,
		/// パスワードは規定文字数以上です
		 ERR_ADVANCED_CHANGE_PASSWORD_TOO_SHORT,
		/// パスワードは半角英字(大文字・小文字)および数字を必ず指定してください
		 ERR_ADVANCED_PASSWORD_CHARACTER_TYPE ,
		/// 新しいパスワードと確認用パスワードが異なります
		 ERR_ADVANCED_CHANGE_PASSWORD_DIFFERENT_NEW_PASSWORD_CONFIRM ,
		/// 新旧Pwが同じ値になっています
		 ERR_ADVANCED_CHANGE_PASSWORD_EQUAL_CURRENT_PASSWORD ,
		
		/// パスワード未入力
		 ERR_ADVANCED_GOOGLE_ACCOUNT_NON_PASSWORD ,
		/// 確認パスワード未入力
		 ERR_ADVANCED_ACCOUNT_NON_PASSWORD_CONFIRM ,
		/// パスワードが規定数以下文字
		 ERR_ADVANCED_ACCOUNT_CHANGE_PASSWORD_TOO_SHORT,
		/// パスワードが半角英大英小及び数
		 ERR_ADVANCED_ACCOUNT__PASSWORD_CHARACTER_TYPE ,
		/// 新旧Pwが違う
		 ERR_ADVANCED_ACCOUNT__PASSWORD_CONFIRM_DIFFERENT ,
		/// 盗難対策質問に対しての回答が入力されていない
		 ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER ,
		
		/// 盗難対策質問が未選択
		 ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_SELECTED ,
		
		/// 盗難対策質問の回答が文字数制限を越えている
		ERR_ADVANCED_CHANGE_SECRET_QUESTION_TOO_LONG,
		
		/// 新パスワードが未入力
		 ERR_ADVANCED_GOOGLE_ACCOUNT_CHANGE_PASSWORD_TOO_SHORT ,
		/// 新パスワード確認が未入力
		 ERR_ADVANCED_GOOGLE_ACCOUNT_NON_PASSWORD_CONFIRM ,
		/// 新PwCが半角英大英小及び数
		 ERR_ADVANCED_GOOGLE_ACCOUNT_PASSWORD_CHARACTER_TYPE ,
		/// 新旧パス同じ
		ERR_ADVANCED_GOOGLE_ACCOUNT_PASSWORD_CONFIRM_DIFFERENT ,
		
		/// サーバ一覧で指定したサーバIDが見つかりません
		 ERR_COOP_SEARCH_NOT_FOUND_LOBBY ,
		/// ロビー作成に失敗(プレイ中)
		 ERR_COOP_PLAYING ,
		/// 募集中部屋で他ユーザがボタン押下
		 ERR_COOP_CREATE_ALREADY ,
		/// 募集中部屋で他ユーザがボタン押下
		 ERR_COOP_APPLY_ERR_MY ,
		/// 募集中部屋で他ユーザがボタン押下
		 ERR_COOP_APPLY_ERR_ALREADY ,
		/// 募集中部屋で他ユーザがボタン押下
		 ERR_COOP_APPLY_ERR_ALREADY_PLAYING ,
		/// AP支払い時　他ユーザがボタン押下
		 ERR_COOP_CHECK_NOT_APPLIED ,
		/// 支払不可ボックスオーバー
		ERR_COOP_CHECK_PARTNER_BOX_OVERFLOW ,
		/// 支払不可ボックスオーバー
		ERR_COOP_CHECK_LACK_ACTION ,
		/// 支払い不可ボックスオーバー
		ERR_COOP_CHECK_LACK_PARTNER_ACTION,
		
		/// メンテボタン障害発生中です
		 ERR_COOP_SERVERS_MAINTENANCE ,

		/// 最大数
		MAX_NUM,
	}
}
