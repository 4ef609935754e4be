/*
 * Holds the serialized fish table, with a random pick over it and a rarity check on item names.
 * Each InnerClass row carries one fish's size, rarity, bait, fight and achievement settings as
 * public fields.
 */
using System;
using UnityEngine;using System.Collections;/// <summary>
/// 魚リストパラメーター
/// </summary>
public class FishListParam:DataClassBase
{
  [SerializeField]
  private InnerClass[] m_Param;
  
  public InnerClass[] Param {
    get { return this.m_Param; }
  }

  public InnerClass GetRandomFish
  {
    get
    {
      // The int overload of Random.Range excludes its upper bound, so with 5 rows the index is 0
      // to 4; an empty table yields index 0 and throws.
      return m_Param[UnityEngine.Random.Range(0, m_Param.Length)];
    }
  }

  public static bool IsSuperRare( ItemList name )
  {
    switch( name )
    {
    // Only these two item names count as super rare; every other value falls through to false.
    case ItemList.FISHFISHGOLD1:
    case ItemList.FISHFISHGOLD2:
      return true;

    default:
      return false;
    }
  }

  [Serializable]
  public class InnerClass
  {
    public int Id;
    public ItemList Name;
    public int X_Scale;
    public int Y_Scale;
    public int ImageScale;
    public int Exp;
    public ItemList[] ChangeItem;
    public int MinSize;
    public int MaxSize;
    public FishRare Rare;
    public float[] MedalValues;
    public string MoveType;
    public string[] FightTypes;
    public BaitName[] Bait;
    public float MinSpeed;
    public float MaxSpeed;
    public float GaugeDec;
    public float TapA;
    public float TapB;
    public float TapC;
    public float TapBad;
    public float VisionDegree;
    public FishingAchievementType Achieve1;
    public string Achieve1Value;
    public FishingAchievementType Achieve2;
    public string Achieve2Value;
    public FishingAchievementType Achieve3;
    public string Achieve3Value;
    public float DictionarySizeRate;
  }
}
