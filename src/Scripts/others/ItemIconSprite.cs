/*
 * Shows an item icon on this object's exSprite, with a second optional exSprite layered on top for
 * some items. Each image change cancels any pending load, assigns the image, starts a
 * high-priority load and hides the renderer. Update turns the renderer back on and notifies
 * DynamicSpriteManager once IsLoadComplete reports true. The sprite is scaled to fit inside
 * IconWidth × IconHeight while keeping its aspect ratio, and the option copies that scale. The
 * sprite reference is fetched lazily, so the public setters may run before Start.
 */
using UnityEngine;
using DynamicAtlas;

public class ItemIconSprite : MonoBehaviour {

    // アイテムリストから設定
	[SerializeField] private ItemList Type;
    // サイズを決めて強引に魂込められ説
    [SerializeField] private float IconWidth = 100;
    [SerializeField] private float IconHeight = 100;

    /// <summary>
    /// Null until _SetupSprite2 fetches it from this GameObject; later setup calls return early.
    /// </summary>
    exSprite sprite;

    // optionタイプのアイコンRenderTexture合成付け
    public exSprite option = null;

    /// <summary>
    /// Remembered so that a SetEnabled call made before setup is applied when the sprite is
    /// fetched.
    /// </summary>
    private bool visibility = true;
	/// <summary>
	/// When true, Start skips applying the serialized Type, which keeps an image that code has
	/// already set.
	/// </summary>
	public bool changeFlag = false;

	public void _SetupSprite2()
    {
        if (sprite != null)
        {
            return;
        }
        
        sprite = GetComponent<exSprite>();
        sprite.enabled = visibility;
		sprite.dynamicAtlasAutoLoad = false;
		sprite.loadAsync = true;
    }

    /// <summary>
    /// SpriteやSpriteAnimatorなどコンポーネントをチェック、Spriteにアイテムイメージを設定する
    /// </summary>
    void _SetupSprite()
    {
        _SetupSprite2();
    }

	// Use this for initialization
	void Start () {
		_SetupSprite();
		if (!changeFlag) {
			SetSprite (Type);
		}
        // option texture
		if (sprite != null) {
			// Start applies the async settings again to both sprites, which also covers the option
			// that setup never touches.
			sprite.dynamicAtlasAutoLoad = false;
			sprite.loadAsync = true;
		}
		if (option != null) {
			option.dynamicAtlasAutoLoad = false;
			option.loadAsync = true;
		}
	}

	void Update() {
		// Runs on every frame in which the load reports complete, not only the first, so the
		// notify call repeats.
		if (sprite != null && sprite.IsLoadComplete ()) {
			DynamicSpriteManager.NotifyBlitComplete (sprite);
			sprite.renderer.enabled = true;
		}
		if (option != null && option.IsLoadComplete () ) {
			DynamicSpriteManager.NotifyBlitComplete (option);
			option.renderer.enabled = true;
		}
	}

    /// <summary>
    /// spriteスケール設定
    /// </summary>
    void _SetSpriteScale(Vector2? iconScale)
    {
        if (iconScale != null)
        {
            IconWidth = iconScale.Value.x;
            IconHeight = iconScale.Value.y;
        }
        // A uniform scale of the smaller ratio keeps the whole image inside the box. Example: a
        // 100×100 box and a 200×50 sprite give min(0.5, 2) = 0.5, so the sprite shows at 100×25. A
        // passed scale overwrites the box fields, so it also applies to later calls.
        float s = Mathf.Min(IconWidth / sprite.width, IconHeight / sprite.height);
        sprite.scale = new Vector2(s, s);
    }

    /// <summary>
    /// sprite画像設定
    /// </summary>
    void _SetSpriteImage(ItemList type)
    {
		sprite.CancelLoad ();
        SpriteUtility.SetItemSprite(sprite, type);
		GameController.ColorVariationDeco ( type, sprite );
		sprite.LoadDynamicSprite( ResourceLoader.PRIORITY.HIGH );
		sprite.renderer.enabled = false;
     }
	
    /// <summary>
    /// sprite2画像設定
    /// </summary>
    void _SetSpriteImage2(ItemList type)
    {
		sprite.CancelLoad ();
        SpriteUtility.SetItemSprite2(sprite, type);
		GameController.ColorVariationDeco ( type, sprite );
		sprite.LoadDynamicSprite( ResourceLoader.PRIORITY.HIGH );
		sprite.renderer.enabled = false;
    }

    /// <summary>
    /// sprite名指定で画像設定
    /// </summary>
    void _SetSpriteImageByName(string name)
    {
		sprite.CancelLoad ();
        SpriteUtility.SetSpriteFromName(sprite, name);
		sprite.LoadDynamicSprite( ResourceLoader.PRIORITY.HIGH );
		sprite.renderer.enabled = false;
    }

    public void SetScale(Vector2 scale)
    {
        _SetSpriteScale(scale);
        // SetOption runs again so that the option copies the new sprite.scale.
        if (option != null) SetOption(Type);
    }
    
    /// <summary>
    /// スプライト設定
    /// </summary>
    public void SetSprite(ItemList type, Vector2? iconScale = null)
    {
		if (sprite != null) {
			sprite.CancelLoad ();
		}
		if (option != null) {
			option.CancelLoad ();
		}
        _SetupSprite();

        Type = type;
        // NONE skips the image but still scales, and SetOption then hides the option through its
        // default branch.
        if (Type != ItemList.NONE) _SetSpriteImage(type);
        _SetSpriteScale(iconScale);
        if (option != null) SetOption(type);
    }

    public void SetSprite2(ItemList type, Vector2? iconScale = null)
    {
        _SetupSprite();

        Type = type;
        if (Type != ItemList.NONE) _SetSpriteImage2(type);
        _SetSpriteScale(iconScale);
        if (option != null) SetOption(type);
    }

    /// <summary>
    /// スプライト名指定で設定
    /// </summary>
    public void SetImage(string name, Vector2? iconScale = null)
    {
        _SetupSprite();

        // The image comes from a sprite name, so Type is cleared and the option is left as it was.
        Type = ItemList.NONE;
        _SetSpriteImageByName(name);
        _SetSpriteScale(iconScale);
    }

    public void SetImage2(string name, Vector2? iconScale = null)
    {
        _SetupSprite();

        Type = ItemList.NONE;
        _SetSpriteImageByName(name);
        _SetSpriteScale(iconScale);
    }

    /// <summary>
    /// Requires option to be assigned. Listed items activate the option, pick a named frame, start
    /// its load hidden and copy the main scale. Pinwheels go on the back side and the rest go in
    /// front, and HINOKIBATH takes its frame from this object's own atlas. All other items
    /// deactivate the option.
    /// </summary>
    public void SetOption(ItemList item)
    {
        switch (item)
        {
        case ItemList.MUSHROOMHOUSE:
            option.gameObject.SetActive(true);
            option.SetSprite(option.atlas, option.atlas.GetIndexByName("mushHouse_Close"), false);
            option.LoadDynamicSprite( ResourceLoader.PRIORITY.HIGH );
            option.renderer.enabled = false;
            option.scale = sprite.scale;
            SetOptionTransform();
            break;
		case ItemList.HALLOWEENHOUSE:
			option.gameObject.SetActive(true);
			option.SetSprite(option.atlas, option.atlas.GetIndexByName("HALLOWEENHOUSE_Close"), false);
			option.LoadDynamicSprite( ResourceLoader.PRIORITY.HIGH );
			option.renderer.enabled = false;
			option.scale = sprite.scale;
			SetOptionTransform();
			break;
		case ItemList.BRICKHOUSE:
			option.gameObject.SetActive(true);
			option.SetSprite(option.atlas, option.atlas.GetIndexByName("house_brick_close"), false);
			option.LoadDynamicSprite( ResourceLoader.PRIORITY.HIGH );
			option.renderer.enabled = false;
			option.scale = sprite.scale;
			SetOptionTransform();
			break;
        case ItemList.PINWHEELYELLOW:
        case ItemList.PINWHEELORANGE:
        case ItemList.PINWHEELRED:
        case ItemList.PINWHEELPINK:
        case ItemList.PINWHEELLIGHTPINK:
        case ItemList.PINWHEELPURPLE:
        case ItemList.PINWHEELBLUE:
        case ItemList.PINWHEELLIGHTBLUE:
        case ItemList.PINWHEELGREEN:
        case ItemList.PINWHEELWHITE:
            option.gameObject.SetActive(true);
            option.SetSprite(option.atlas, option.atlas.GetIndexByName("pinwheel_00"), false);
            option.LoadDynamicSprite( ResourceLoader.PRIORITY.HIGH );
            option.renderer.enabled = false;
            option.scale = sprite.scale;
            SetOptionTransform(false);
            break;
		case ItemList.HINOKIBATH:
			option.gameObject.SetActive(true);
			exAtlas atlas = this.gameObject.GetComponent<exSprite>().atlas;
			option.SetSprite(atlas, atlas.GetIndexByName("hinokibath_front"), false);
			option.LoadDynamicSprite( ResourceLoader.PRIORITY.HIGH );
			option.renderer.enabled = false;
			option.scale = sprite.scale;
			SetOptionTransform();
			break;
        default:
            option.gameObject.SetActive(false);
            break;
        }
    }

    /// <summary>
    /// スプライト表示ON/OFF設定
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        visibility = enabled;
        if (sprite != null)
        {
            sprite.enabled = visibility;
        }
    }

    public void SetColor(Color c)
    {
        if (sprite != null)
            sprite.color = c;
    }

    /// <summary>
    /// Option転写
    /// </summary>
    void SetOptionTransform(bool isFront=true)
    {
        // Only local z changes, to -0.1 for front or 0.1 for back, so x and y keep their
        // placement.
        Vector3 pos = option.transform.localPosition;
        option.transform.localPosition = new Vector3(pos.x, pos.y, isFront ? -0.1f : 0.1f);
    }

    public void InitColor()
    {
        // Sets up first, so the color reset works even before Start.
        if (sprite == null) _SetupSprite2();
        if (sprite != null) sprite.color = Color.white;
    }
}
