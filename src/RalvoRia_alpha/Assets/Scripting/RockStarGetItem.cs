/*
 * Present item in the game scene. The setters store its item, type and count, and Start shows the
 * item's icon. UIGetItemCreate spawns the matching UI get-effect at the present's on-screen spot,
 * grants products and decoration parts, then destroys the present. For coins it passes the count
 * to the coin animation and grants nothing here.
 */
using UnityEngine;

public class RockStarGetItem : MonoBehaviour {

    private ItemList m_GetItem;     //プレゼントアイテム
    public exSprite m_ItemIcon;     //プレゼントのアイコン
    private PresentItemType m_PresentType;     //プレゼントのタイプ

    //マウス移動量取得用
    private Vector3 m_PrevInputPosition = new Vector3();

    //プレゼントの数
    private int m_PresentCount;

    //アイテムを使用するゲームアニメーション
    public UIGetCoinAnimation m_UIGetCoin;
    public UIGetItemAnimation m_UIGetItem;
    public UIGetRubyAnimation m_UIGetRuby;

    //子の取得
    public GameObject m_GameObjectChild;

    //文字と背景
    public GameObject m_CountBg;
    public TextMeshHelper m_CountText;

    /// <summary>
    /// Start reads m_GetItem, so SetGetItem must run before the first frame, or SetItem must be
    /// called again afterwards.
    /// </summary>
    void Start() {
        this.SetItem();
    }

    void Update() {
    }

    public void SetItem() {
        SpriteUtility.SetItemSprite(this.m_ItemIcon, this.m_GetItem, ItemMaterialType.Default);
        // The count label stays hidden until ActiveCountBg runs.
        m_CountBg.SetActive(false);
    }

    public void SetGetItem(ItemList item) {
        this.m_GetItem = item;
    }

    public void SetPresentType(PresentItemType type) {
        this.m_PresentType = type;
    }

    public void SetPresentCount(int count) {
        this.m_PresentCount = count;
    }

    //エフェクトを生成する
    public void UIGetItemCreate() {
        //設定
        Vector3 ScreenItemPosition = new Vector3();
        Vector3 UncheckPos = new Vector3();
        Vector3 NormalizedPos = new Vector3();
        // effectObj stays null for a type not listed below, and the present is still destroyed
        // after the switch in every case.
        GameObject effectObj = null;
        //プレゼントタイプで分ける
        switch (this.m_PresentType) {
            //コイン
            case PresentItemType.COIN:
                // Instantiate copies the template object, and the copy, not the template, receives
                // the present count.
                effectObj = (GameObject)Instantiate(this.m_UIGetCoin.gameObject);
                UIGetCoinAnimation uigetcoin = effectObj.GetComponent<UIGetCoinAnimation>();
                if (uigetcoin != null) {
                    uigetcoin.m_AddMoneyCount = this.m_PresentCount;
                }
                effectObj.transform.parent = UIController.sInstance.m_CoinIcon.transform;
                // The position goes from the game camera's world space to screen space, then into
                // the UI camera's world space with z set to 0, so the effect starts where the
                // present appears on screen.
                ScreenItemPosition = TouchController.sInstance.m_GameCamera.WorldToScreenPoint(this.m_GameObjectChild.transform.position);
                UncheckPos = TouchController.sInstance.m_UICamera.ScreenToWorldPoint(ScreenItemPosition);
                NormalizedPos = new Vector3(UncheckPos.x, UncheckPos.y, 0.0f);
                effectObj.transform.position = NormalizedPos;
                break;
            //食材
            case PresentItemType.PRODUCT:
                effectObj = (GameObject)Instantiate(this.m_UIGetItem.gameObject);
                UIGetItemAnimation uigetitem = effectObj.GetComponent<UIGetItemAnimation>();
                if (uigetitem != null) {
                    uigetitem.SetItemSprite(this.m_GetItem);
                }
                effectObj.transform.parent = UIController.sInstance.m_ShutterIcon.transform;
                ScreenItemPosition = TouchController.sInstance.m_GameCamera.WorldToScreenPoint(this.m_GameObjectChild.transform.position);
                UncheckPos = TouchController.sInstance.m_UICamera.ScreenToWorldPoint(ScreenItemPosition);
                NormalizedPos = new Vector3(UncheckPos.x, UncheckPos.y, 0.0f);
                effectObj.transform.position = NormalizedPos;
                // One product is added per present, whatever m_PresentCount holds.
                PlayerController.AddItemCount(this.m_GetItem, 1);
                break;
            //コーデパーツ
            case PresentItemType.DECOPART:
                effectObj = (GameObject)Instantiate(this.m_UIGetItem.gameObject);
                UIGetItemAnimation uigetparts = effectObj.GetComponent<UIGetItemAnimation>();
                if (uigetparts != null) {
                    uigetparts.SetItemSprite(this.m_GetItem);
                }
                effectObj.transform.parent = UIController.sInstance.m_ShopIcon.transform;
                ScreenItemPosition = TouchController.sInstance.m_GameCamera.WorldToScreenPoint(this.m_GameObjectChild.transform.position);
                UncheckPos = TouchController.sInstance.m_UICamera.ScreenToWorldPoint(ScreenItemPosition);
                NormalizedPos = new Vector3(UncheckPos.x, UncheckPos.y, 0.0f);
                effectObj.transform.position = NormalizedPos;
                // Decoration parts go to the box item list, one per present.
                PlayerController.AddBoxItemList(this.m_GetItem, 1);
                break;
        }
        //このオブジェクトの削除
        Destroy(this.gameObject);
    }

    public void ActiveCountBg() {
        //お金のときは数を表示する
        if (this.m_PresentType == PresentItemType.COIN) {
            this.m_CountBg.SetActive(true);
            // The label reads "+" and the count, for example "+50".
            this.m_CountText.SetText("+" + this.m_PresentCount);
        }
    }

}
