/*
 * Static read-only tuning values for the flower bed feature: unlock levels, order chances, seed
 * drop chances and drop tables for moles and crabs, butterfly timing and counts, flower pop rates
 * and material tables. Most getters re-check FlowerBedSettingsModel.IsEnable on every read. When
 * it is true they return the Model value; otherwise they return a FlowerBedSettingsBase value or a
 * literal written in this class. The unlock levels, cat count and order rate are fixed literals,
 * and BUTTERFLY_TERM_OF_MIN and the two material tables always come from FlowerBedSettingsBase. No
 * state is kept here, so a change to IsEnable shows on the next read.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlowerBedSettings {

    /// <summary>
    /// 花壇が解放されるワールドレベル
    /// GetMapLevel
    /// </summary>
    public static int FLOWERBED_UNLOCK_LV
    {
        // Fixed literal that FlowerBedSettingsModel cannot override. It repeats the value 25 used
        // by ORDER_UNLOCK_MIN_LEVEL below, so changing one does not change the other.
        get
        {
            return 25;
        }
    }
    /// <summary>
    /// Orderを受注するワールドレベル下限
    /// GetMapLevel
    /// </summary>
    public static int ORDER_UNLOCK_MIN_LEVEL
    {
        get
        {
            return 25;
        }
    }

    /// <summary>
    /// Orderを受注する猫レベル上限
    /// GetLevel
    /// </summary>
    public static int ORDER_UNLOCK_MAX_LEVEL    
    {
        get
        {
            return 31;
        }
    }
    
    /// <summary>
    /// Orderを同時に何匹まで開放するか
    /// </summary>
    public static int ORDER_MAX_CAT_COUNT
    {
        get
        {
            return 1;
        }
    }

    /// <summary>
    /// Orderの発生確率
    /// 0f~1
    /// </summary>
    public static float ORDER_RATE
    {
        get
        {
            return 0.1f;
        }
    }

    /// <summary>
    /// When the Model is off this falls back to the literal 0.05f, not to a FlowerBedSettingsBase
    /// value as the seed and drop lists below do. When the Model is on, its value is returned with
    /// no range clamp.
    /// </summary>
    public static float ORDER_SEED_RATE
    {
        get
		{
			if(FlowerBedSettingsModel.IsEnable)
			{
				return FlowerBedSettingsModel.ORDER_SEED_RATE;
			}

			return 0.05f;
		}
    }

    /// <summary>
    /// SeedのTypeの確率
    /// </summary>
    public static List<DropPerItem> ORDER_SEED_TYPE_RATE
    {
        // No list is built here: the getter only picks the source. A null or empty list from the
        // Model is therefore passed on as is while IsEnable is true.
        get
        {
			if(FlowerBedSettingsModel.IsEnable)
			{
				return FlowerBedSettingsModel.ORDER_SEED_TYPE_RATE;
			}

			return FlowerBedSettingsBase.ORDER_SEED_TYPE_RATE;
        }
    }

    /// <summary>
    /// 通常もぐらが種を落とす確率
    /// </summary>
    public static float NORMAL_MOLE_SEED_RATE
    {
        get
        {
			if(FlowerBedSettingsModel.IsEnable)
			{
				return FlowerBedSettingsModel.NORMAL_MOLE_SEED_RATE;
			}

			return FlowerBedSettingsBase.NORMAL_MOLE_SEED_RATE;
        }
    }

	/// <summary>
	/// The mole and crab drop tables switch source as a whole with IsEnable. Model entries are
	/// never merged with Base entries.
	/// </summary>
	public static List<DropPerItem> NORMAL_MOLE_PARAM {	get	{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.NORMAL_MOLE_PARAM : FlowerBedSettingsBase.NORMAL_MOLE_PARAM;	}}

	/// <summary>
	/// 大もぐらが種を落とす確率
	/// </summary>
	public static int	BIG_MOLE_SEED_RATIO	{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.BIG_MOLE_SEED_RATIO	: 10;}}

	/// <summary>
	/// Big mole values fall back to literals (ratio 10 above, max count 1) rather than to
	/// FlowerBedSettingsBase. They are ints, while the normal mole rate is a float.
	/// </summary>
	public static int	BIG_MOLE_MAX_COUNT	{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.BIG_MOLE_MAX_COUNT	: 1;}}

	public static List<DropPerItem> BIG_MOLE_PARAM {get {return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.BIG_MOLE_PARAM : FlowerBedSettingsBase.BIG_MOLE_PARAM;}}

	/// <summary>
	/// 通常カニが種を落とす確率
	/// </summary>
	public static float	NORMAL_CRAB_SEED_RATE	{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.NORMAL_CRAB_SEED_RATE : FlowerBedSettingsBase.NORMAL_CRAB_SEED_RATE;}}
	public static List<DropPerItem> NORMAL_CRAB_PARAM {	get	{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.NORMAL_CRAB_PARAM : FlowerBedSettingsBase.NORMAL_CRAB_PARAM;	}}

	/// <summary>
	/// 大カニが種を落とす確率
	/// </summary>
	public static int	BIG_CRAB_SEED_RATIO	{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.BIG_CRAB_SEED_RATIO : 10;}}

	/// <summary>
	/// Same fallbacks as the big mole: ratio 10 and max count 1 when the Model is off.
	/// </summary>
	public static int	BIG_CRAB_MAX_COUNT	{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.BIG_CRAB_MAX_COUNT : 1;}}

	public static List<DropPerItem> BIG_CRAB_PARAM {get {return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.BIG_CRAB_PARAM : FlowerBedSettingsBase.BIG_CRAB_PARAM;}}

	/// <summary>
	/// 蝶が出現する確率
	/// </summary>
	public static float BUTTERFLY_APPER_RATE	{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.BUTTERFLY_APPER_RATE :FlowerBedSettingsBase.BUTTERFLY_APPER_RATE;}}
	public static List<DropPerItem> NORMAL_BUTTERFLY_PARAM {	get	{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.NORMAL_BUTTERFLY_PARAM : FlowerBedSettingsBase.NORMAL_BUTTERFLY_PARAM;	}}

	/// <summary>
	/// 蝶の出現最小周期
	/// </summary>
	public static int BUTTERFLY_TERM_OF_MIN		{get{return FlowerBedSettingsBase.BUTTERFLY_TERM_OF_MIN;}}

	/// <summary>
	/// 蝶イベントがもぐらと種を出現させる数
	/// </summary>
	public static int BUTTERFLY_APPER_SEED_COUNT	{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.BUTTERFLY_APPER_SEED_COUNT : FlowerBedSettingsBase.BUTTERFLY_APPER_SEED_COUNT;}}

	/// <summary>
	/// 同時に出現する最大の蝶の数
	/// </summary>
	public static int MAX_BUTTERFLY_COUNT		{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.MAX_BUTTERFLY_COUNT : FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT;}}
	public static int MAX_BUTTERFLY_COUNT_IN_TERM	{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.MAX_BUTTERFLY_COUNT_IN_TERM : FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT_IN_TERM;}}

	/// <summary>
	/// 蝶の再出現時間
	/// </summary>
	public static int BUTTERFLY_REAPPER_TIME		{get{return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.BUTTERFLY_REAPPER_TIME : FlowerBedSettingsBase.BUTTERFLY_REAPPER_TIME;}}

	/// <summary>
	/// 摘み取った花が出現するもぐらの確率
	/// </summary>
	public static Dictionary<ItemList, Dictionary<ItemList, int>> FLOWER_POP_RATE {get { return FlowerBedSettingsModel.IsEnable ? FlowerBedSettingsModel.FLOWER_POP_RATE :FlowerBedSettingsBase.FLOWER_POP_RATE; } }

	/// <summary>
	/// 花／花壇素材の必要数
	/// </summary>
	public static Dictionary <ItemList,FlowerBedSettingsBase.FlowerMaterial>			FLOWER_MATERIAL {get{ return FlowerBedSettingsBase.FLOWER_MATERIAL;}}
	
	/// <summary>
	/// 花屋発生物／花壇発生物の発生数
	/// </summary>
	public static Dictionary <ItemList,List<FlowerBedSettingsBase.GoodsMaterial>>	FLORIST_GOODS_MATERIAL {get{ return FlowerBedSettingsBase.FLORIST_GOODS_MATERIAL;}}

}
