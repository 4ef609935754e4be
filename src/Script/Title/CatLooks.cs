/*
 * Describes a cat's appearance as a body color, a flower color and the names of the option parts
 * to show. One constructor stores given values. The other rolls them at random from the
 * CatOptionManager parts under a shop character's option transform, activating the chosen parts as
 * it goes. SetLooks later applies a stored name list to any option hierarchy by showing exactly
 * the named parts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CatLooks
{
  public List<string> m_OptionList;
  public Color m_Color = Color.white;
  public Color m_FlowerColor;
  private static Color[] m_CatColorList = new Color[]{new Color(1.0f, 0.91f, 0.0f, 1.0f), //	YELLOW   #ffe700
                                                  new Color(1.0f, 0.54f, 0.99f, 1.0f), //	PINK     #ff8afb
                                                  new Color(0.0f, 0.78f, 1.0f, 1.0f), //	BLUE     #00c5ff
                                                  new Color(0.62f, 0.53f, 0.30f, 1.0f), //	TIGER    #9e8b4c
                                                  new Color(0.90f, 0.82f, 0.24f, 1.0f), //	CACAO    #e6d13d
                                                  new Color(0.96f, 0.83f, 0.47f, 1.0f), //	CLEAM    #f6d578
                                                  new Color(1.0f, 0.51f, 0.73f, 1.0f), //	ROSE     #ff8bb9
                                                  new Color(1.0f, 0.68f, 0.09f, 1.0f), //	ORANGE   #ffad17
                                                  new Color(0.84f, 1.0f, 0.0f, 1.0f), //	MATCH    #d7ff00
                                                  new Color(0.73f, 0.91f, 1.0f, 1.0f), //	SKY      #baeaff
                                                  new Color(0.69f, 0.63f, 0.95f, 1.0f), //	POURPLE  #b0a0f2
                                                  new Color(1.0f, 0.68f, 0.80f, 1.0f), //	PEACH    #ffadcd
                                                  new Color(0.95f, 1.0f, 0.09f, 1.0f), //	LIME     #f2ff18
                                                  new Color(0.99f, 0.76f, 0.87f, 1.0f), //	LOSE     #fdc1dd
                                                  new Color(0.71f, 0.93f, 1.0f, 1.0f), //	SODA     #b4ecff
                                                  new Color(0.66f, 0.46f, 0.94f, 1.0f), //	LAVENDER #a876ef
                                                  new Color(1.0f, 0.92f, 0.0f, 1.0f), //	CANARY   #ffeb00
                                                 };

  

  private Color[] m_FlowerColorList = new Color[]{new Color(1.0f, 0.298f, 0.349f, 1.0f), //RED
                                                  new Color(0.0f, 0.611f, 1.0f, 1.0f), //BLUE
                                                  new Color(0.808f, 0.565f, 0.961f, 1.0f), //PURUPLE
                                                  new Color(1.0f, 0.537f, 0.745f, 1.0f), //PINK
                                                  new Color(1.0f, 0.816f, 0.086f, 1.0f), //YELLOW
                                                  new Color(1.0f, 0.184f, 0.078f, 1.0f), //RED
                                                 };
  public static Color GetRandomCatColor()
  {
    return m_CatColorList[Random.Range(0, m_CatColorList.Length - 1)];
  }
  
  /// <summary>
  /// Compared with each part's m_PartSexType; a part whose type is 0 fits both.
  /// </summary>
  private enum SEX
  {
    MALE = 1,
    FEMALE = 2,
  };

  //NEW
  
  public CatLooks(Color color, List<string> optionList, Color flowerColor)
  {
    // The list is stored by reference, so later changes to the caller's list show up here.
    m_Color = color;
    m_OptionList = optionList;
    m_FlowerColor = flowerColor;
  }
  
  //client
  public CatLooks(OrderShopCharaManager cat)
  {
    Transform tf = cat.m_OptionList;

    bool isFish = cat.m_IsFishOrder;

    int catcolorRandomIndex = Random.Range(0, m_CatColorList.Length - 1);
    m_Color = m_CatColorList[catcolorRandomIndex];
    m_FlowerColor = m_FlowerColorList[Random.Range(0, m_FlowerColorList.Length - 1)];
    m_OptionList = new List<string>();

    // Every part starts hidden; only the rolls below turn parts back on.
    List<CatOptionManager> compos = new List<CatOptionManager>();
    foreach (Transform child in tf)
    {
      CatOptionManager m = child.GetComponent<CatOptionManager>();
      if (m != null)
      {
        m.gameObject.SetActive(false);
        compos.Add(m);
      }
    }

    string hachimaki = "HACHIMAKI";

    // Integer Random.Range excludes the upper bound, so this is 1 or 2.
    int randSex = Random.Range(1, 3);

    if (isFish == true)
    {
      randSex = (int)SEX.MALE;
    }

    float hRand = Random.value;

    float hRange = 0.0f;
    // Weighted roll: m_PartRate values accumulate, and the first head whose running total exceeds
    // hRand is taken. With rates 0.3 and 0.5 and a roll of 0.6, the first total of 0.3 fails and
    // the second total of 0.8 wins. If all rates sum below the roll, no head is chosen.
    foreach (CatOptionManager m in compos.Where(i => i.m_OptionType == CatOptionManager.PartType.HEAD))
    {
      hRange += m.m_PartRate;

      // Fish orders skip the roll and take HACHIMAKI as soon as the loop reaches it; if there is
      // no such head, the cat gets none.
      if (isFish == true && m.name == hachimaki)
      {
        foreach (GameObject existing in compos.Where(c => c.name == m.name).Select(c => c.gameObject))
        {
          m_OptionList.Add(existing.name);
          existing.SetActive(true);
        }
        break;
      }
      else if (isFish == false && hRand < hRange)
      {
        //女の子のパーツでないならBreakする
        if (m.m_PartSexType != 0 && m.m_PartSexType != randSex)
        {
          // A part of the other sex ends the search here, leaving the head slot empty instead of
          // rolling again.
          break;
        }

        // A flower on the head is tinted with the rolled flower color and brings its FLOWER_INNER
        // parts along.
        if (m.name == "FLOWER_BASE")
        {
          m.GetComponent<exSprite>().color = m_FlowerColor;

          foreach (GameObject existing in compos.Where(c => c.name == m.name || c.name == "FLOWER_INNER").Select(c => c.gameObject))
          {
            m_OptionList.Add(existing.name);
            existing.SetActive(true);
          }
        }
        else
        {
          // Every part sharing the chosen name is shown, and its name is recorded once per match.
          foreach (GameObject existing in compos.Where(c => c.name == m.name).Select(c => c.gameObject))
          {
            m_OptionList.Add(existing.name);
            existing.SetActive(true);
          }
        }
        break;
      }
    }

    float eRand = Random.value;

    float eRange = 0.0f;
    // Eyes use the same weighted roll with a fresh random value. HACHIMAKI is never picked here.
    // The rolled sex also applies to fish orders, where it is always male.
    foreach (CatOptionManager m in compos.Where(i => i.m_OptionType == CatOptionManager.PartType.EYE))
    {
      eRange += m.m_PartRate;
      
      if (eRand < eRange && m.name != hachimaki)
      {
        //女の子のパーツでないならBreakする
        if (m.m_PartSexType != 0 && m.m_PartSexType != randSex)
        {
          break;
        }

        foreach (GameObject existing in compos.Where(c => c.name == m.name).Select(c => c.gameObject))
        {
          m_OptionList.Add(existing.name);
          existing.SetActive(true);
        }
        break;
      }
    }

    float mRand = Random.value;

    float mRange = 0.0f;
    // Mouths follow the eye rules, with their own roll.
    foreach (CatOptionManager m in compos.Where(i => i.m_OptionType == CatOptionManager.PartType.MOUTH))
    {
      mRange += m.m_PartRate;
      
      if (mRand < mRange && m.name != hachimaki)
      {
        //女の子のパーツでないならBreakする
        if (m.m_PartSexType != 0 && m.m_PartSexType != randSex)
        {
          break;
        }

        foreach (GameObject existing in compos.Where(c => c.name == m.name).Select(c => c.gameObject))
        {
          m_OptionList.Add(existing.name);
          existing.SetActive(true);
        }
        break;
      }
    }

    // Special parts stay hidden for now with their flag cleared, but their names still go into
    // m_OptionList, so SetLooks shows them.
    foreach (CatOptionManager m in compos.Where(i => i.m_OptionType == CatOptionManager.PartType.SPECIAL))
    {
      m_OptionList.Add(m.name);
      m.gameObject.SetActive(false);
      m.m_ViewSpecialFlag = false;
    }
  }
  
  /// <summary>
  /// Does nothing when the list is null. Each child with a CatOptionManager is shown exactly when
  /// its name is listed, except MABUTA, which is always hidden. Children without a CatOptionManager
  /// are left as they are.
  /// </summary>
  public void SetLooks(Transform option)
  {
    if (m_OptionList != null)
    {
      foreach (Transform child in option)
      {
        CatOptionManager m = child.GetComponent<CatOptionManager>();
        if (m != null)
        {
          if (m.name != "MABUTA")
          {
            m.gameObject.SetActive(m_OptionList.Contains(m.name));

            // The flower tint is applied whether or not the part ends up shown.
            if (m.name == "FLOWER_BASE")
            {
              m.GetComponent<exSprite>().color = m_FlowerColor;
            }
          }
          else
          {
            child.gameObject.SetActive(false);
          }
        }
      }
    }
  }
}
