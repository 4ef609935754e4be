/*
 * One box on the storage shelf: a large item sprite loaded through the dynamic atlas, plus a count
 * label. The box's item comes from its GameObject name at Start, or from the item overload of
 * SetShutterBoxParam. Each LateUpdate tests whether the box is vertically within the UI camera's
 * orthographic size of ShutterParentManager. It then switches its children to match and reveals
 * the sprite once loading finishes. ShutterNormalManager calls SetSpriteScale, SetSpriteOffset and
 * the dictionary overload of SetShutterBoxParam on each box, then sorts the boxes.
 */
using UnityEngine;
using System.Linq;

public class ShutterNormalBoxManager : MonoBehaviour 
{
    public ItemList m_ItemName;
    public TextMeshHelper m_ItemCountText;
    public int m_Count;
    public exSprite m_ItemSpriteBig;

    float inCameraSizeMergin;
    /// <summary>
    /// Half the UI camera's vertical view in world units, read once in Awake.
    /// </summary>
    float inCameraSize;
    bool beforeActive;
    /// <summary>
    /// Cached state from the last child update; the -1 start value forces the first LateUpdate to
    /// apply visibility to the children.
    /// </summary>
    int beforeChildCount = -1;
    
    void Awake()
    {
        Camera cam = UICamera.Get();
        inCameraSize = cam.orthographicSize;
    }

    void Start()
    {
        this.m_ItemName = (ItemList)System.Enum.Parse(typeof(ItemList), this.name);

        // The renderer stays off until the asynchronous load completes; _SetChildActive turns it
        // back on.
        this.m_ItemSpriteBig.renderer.enabled = false;
        this.m_ItemSpriteBig.loadAsync = true;
        this.m_ItemSpriteBig.dynamicAtlasAutoLoad = false;
        SpriteUtility.SetItemSprite(this.m_ItemSpriteBig, this.m_ItemName, ItemMaterialType.Default);
        this.m_ItemSpriteBig.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.NOW);
    }

    void LateUpdate()
    {
        _SetChildActive(_IsVisiable());
    }
    
    private void _SetChildActive(bool active)
    {
        if (active)
        {
            // This check runs on every visible frame, outside the cache below, so the sprite
            // appears on the first visible frame after loading ends.
            if (m_ItemSpriteBig.IsLoadComplete())
            {
                m_ItemSpriteBig.renderer.enabled = true;
                DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_ItemSpriteBig);
            }
        }
        
        // Children are revisited only when visibility flips or the child count changes, such as
        // when a child is added.
        if (active == beforeActive && transform.childCount == beforeChildCount)
            return;
        
        beforeActive = active;
        beforeChildCount = transform.childCount;
        foreach (Transform trans in transform)
        {
            GameObject child = trans.gameObject;
            // The XOR is true only when a child's own state differs from the target, so children
            // that already match are not toggled.
            if (child.activeSelf ^ active)
                child.SetActive(active);
        }
    }
    
    private bool _IsVisiable()
    {
        // Only the y offset from the shutter parent counts: with orthographicSize 480, an offset
        // of -300 is visible and -500 is not.
        float viewPos = transform.position.y - ShutterParentManager.sInstance.transform.position.y;
        return Mathf.Abs(viewPos) < this.inCameraSize;
    }

	public void SetShutterBoxParam(ItemList item, int count)
	{
		this.m_Count = count;
		this.m_ItemName = item;

        this.m_ItemSpriteBig.renderer.enabled = false;
        this.m_ItemSpriteBig.loadAsync = true;
        this.m_ItemSpriteBig.dynamicAtlasAutoLoad = false;
        SpriteUtility.SetItemSprite(this.m_ItemSpriteBig, this.m_ItemName, ItemMaterialType.Default);

		// The box is hidden when the count is zero or less.
		gameObject.SetActive (m_Count > 0);
        this.m_ItemCountText.SetText(UIController.GetItemCountText(m_Count));
	}

    public void SetShutterBoxParam(System.Collections.Generic.Dictionary<ItemList, int> sortItems, System.Collections.Generic.Dictionary<ItemList, int> secondSortItems = null)
    {
        // The count is read from the player's stock, not passed in, and m_ItemName must already be
        // set.
        m_Count = PlayerController.GetItemCount(m_ItemName);
        bool inSort = sortItems != null && sortItems.Keys.Contains(m_ItemName);
        bool inSecondSort = secondSortItems != null && secondSortItems.Keys.Contains(m_ItemName);
        // A required item with zero stock stays visible so the player can see it is missing.
        gameObject.SetActive(m_Count > 0 || inSort || inSecondSort);
        // The label turns red when nothing is held, or when the item is in sortItems and fewer are
        // held than required. For example, needing 5 with 3 held gives red, and 5 held gives
        // black. Items found only in secondSortItems are black whenever the count is positive.
        m_ItemCountText.Color = (m_Count > 0 && (!inSort || m_Count >= sortItems[m_ItemName])) ? Color.black : Color.red;
        m_ItemCountText.SetText(UIController.GetItemCountText(m_Count));
    }

    public void SetSpriteScale()
    {
        // If there is no item parameter, the scale is left unchanged.
        ItemListParam.InnerClass item = GameController.GetItemParam(m_ItemName);
        if (item != null)
        {
            // The shop type sets a base scale: 1.2 for tools and crops, 1.5 for fish and 1.8 for
            // everything else.
            switch (item.ShopType)
            {
                case ShopType.TOOL:
                case ShopType.CROP:
                    (m_ItemSpriteBig as exSpriteBase).scale = new Vector2(1.2f, 1.2f);
                    break;
                case ShopType.FISH:
                    (m_ItemSpriteBig as exSpriteBase).scale = new Vector2(1.5f, 1.5f);
                    break;
                default:
                    (m_ItemSpriteBig as exSpriteBase).scale = new Vector2(1.8f, 1.8f);
                    break;
            }

            // スケールをここで
            switch (item.ObjectName)
            {
                // These florist items override the base scale with 1, whatever their shop type.
                case ItemList.FLORISTROSEBLUE:
                case ItemList.FLORISTROSERED:
                case ItemList.FLORISTROSEYELLOW:
                case ItemList.FLORISTROSEWHITE:
                case ItemList.FLORISTROSEPINK:
                case ItemList.FLORISTTULIPRED:
                case ItemList.FLORISTTULIPPINK:
                case ItemList.FLORISTTULIPYELLOW:
                case ItemList.FLORISTTULIPORANGE:
                case ItemList.FLORISTTULIPWHITE:
                case ItemList.FLORISTTULIPPURPLE:
                case ItemList.FLORISTPANSYORANGE:
                case ItemList.FLORISTPANSYRED:
                case ItemList.FLORISTPANSYPURPLE:
                case ItemList.FLORISTPANSYYELLOW:
                case ItemList.FLORISTPANSYWHITE:
                case ItemList.FLORISTVIOLETPURPLE:
                case ItemList.FLORISTVIOLETWHITE:
                case ItemList.FLORISTVIOLETYELLOW:
                case ItemList.FLORISTVIOLETBLUE:
                case ItemList.FLORISTSWEETPEARED:
                case ItemList.FLORISTSWEETPEAWHITE:
                case ItemList.FLORISTSWEETPEAPINK:
                case ItemList.FLORISTSWEETPEAPURPLE:
                case ItemList.FLORISTNARCISSUSWHITE:
                case ItemList.FLORISTNARCISSUSYELLOW:
                case ItemList.FLORISTSEEDSPRINGNORMAL:
                case ItemList.FLORISTSEEDSPRINGGOOD:
                case ItemList.FLORISTSEEDSPRINGBEST:
                    (m_ItemSpriteBig as exSpriteBase).scale = new Vector2(1f, 1f);
                    break;
                // These items override the base scale with 2.
                case ItemList.FLORISTCORONAL:
                case ItemList.FLORISTBOUQUET:
                case ItemList.FLORISTFLOWERPICNICHAMPER:
                case ItemList.FLORISTROSEBOUQUET:
                    (m_ItemSpriteBig as exSpriteBase).scale = new Vector2(2f, 2f);
                    break;
            }
        }
    }

    public void SetSpriteOffset()
    {
        // Only fish are re-anchored bottom-centre and moved 70 units down; the anchor and position
        // of other items are left untouched.
        if (IsShopType(ShopType.FISH))
        {
            m_ItemSpriteBig.anchor = exPlane.Anchor.BotCenter;
            m_ItemSpriteBig.transform.localPosition = new Vector3(0, -70f, -1f);
        }
    }

    private bool IsShopType(ShopType type)
    {
        ItemListParam.InnerClass item = GameController.GetItemParam(m_ItemName);
        return item != null && item.ShopType == type;
    }
}
