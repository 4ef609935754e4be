/*
 * Shows the rank object matching the shop level, 0 to 5, and hides the rest; it also fills six
 * rank title texts from keys "RANKTITLE1" to "RANKTITLE6".
 */
using UnityEngine;

public class RankObjectManager : MonoBehaviour
{

    public TextMeshHelper RankText1;
    public TextMeshHelper RankText2;
    public TextMeshHelper RankText3;
    public TextMeshHelper RankText4;
    public TextMeshHelper RankText5;
    public TextMeshHelper RankText6;

    public GameObject[] RankObjects = new GameObject[6];

    string m_RankStringKey = "RANKTITLE";
    void Start()
    {

    }
    void Update()
    {

    }

    public void RankObjectUISet()
    {
        //0~5の段位を返す
        int temp_shop_level = ShopLevelController.GetShopLevel();

        // A negative level leaves the objects and texts as they are.
        if (temp_shop_level < 0)
        {
            //一番最初の処理
            return;
        }

        // All objects are hidden first, so only the one for the current level stays on.
        for (int i = 0; i < RankObjects.Length; i++)
        {
            RankObjects[i].gameObject.SetActive(false);
        }
        RankObjects[temp_shop_level].gameObject.SetActive(true);

        RankText1.SetTextByKeyString(m_RankStringKey + 1, true);
        RankText2.SetTextByKeyString(m_RankStringKey + 2, true);
        RankText3.SetTextByKeyString(m_RankStringKey + 3, true);
        RankText4.SetTextByKeyString(m_RankStringKey + 4, true);
        RankText5.SetTextByKeyString(m_RankStringKey + 5, true);
        RankText6.SetTextByKeyString(m_RankStringKey + 6, true);
    }
}
