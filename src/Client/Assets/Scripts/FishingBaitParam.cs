/*
 * Keeps the bait parameter rows and resolves them by name: a string is parsed to BaitName and
 * matched by linear search, and a bait maps to the ItemList member of the same name.
 */
using System;
using UnityEngine;
public class FishingBaitParam : DataClassBase
{
  [Serializable]
  public class Param
  {
    /// <summary>
    /// Param name
    /// </summary>
    public BaitName Name;

    public int UnlockLevel;

	public int Coin;

	public int Ruby;

    public int Time;

    public int Summon;

    public int[] Ratio;

    public int SumRatio;
  }

  public Param[] Params;

  public Param GetParamByName(string name)
  {
    BaitName type;
    try
    {
      type = (BaitName)Enum.Parse(typeof(BaitName), name);
    }
    catch (Exception)
    {
      // A string that is not a BaitName member yields null instead of an exception.
      return null;
    }

    foreach (var param in Params)
    {
      if (param.Name == type)
      {
        return param;
      }
    }
    return null;
  }

  public ItemList GetItemList(BaitName name)
  {
    ItemList ret;
    try
    {
      ret = (ItemList)Enum.Parse(typeof(ItemList), name.ToString());
    }
    catch (Exception)
    {
      // A bait with no same-named ItemList member maps to NONE.
      return ItemList.NONE;
    }

    return ret;
  }
}
