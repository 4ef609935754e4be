/*
 * Lays out the order shop for the current shop level and switches it between the tutorial view and
 * the open shop. SetShop picks the level and shows or hides the shop sprite, collider, background,
 * mat and decoration parts. It then places them from per-level tables and rebuilds the sprite from
 * one of three texture names. During the tutorial it spawns one waiting shop cat under m_dummyMap;
 * once the shop opens, that cat walks to the counter and m_Cat stays hidden.
 */
using UnityEngine;

public class OrderShopPositionManager : MonoBehaviour
{
    public static OrderShopPositionManager sInstance;

    public exSprite m_ThisSprite;

    /// <summary>
    /// Three texture names, each shared by two levels: 0–1, 2–3 and 4–5.
    /// </summary>
    public string[] m_TextureName = new string[ 3 ];
    public exCollisionHelper m_CollisionHelper;

    public Transform m_Bg;
    public Transform m_Cat;
    public exSprite m_Mat;
    public GameObject[] m_OptionParts = new GameObject[ 6 ];

    public GameObject m_TutorialCover;

    /// <summary>
    /// Per-level tables indexed 0 to 5, read by the switch in SetShop.
    /// </summary>
    private Vector3[] m_ShopBgPosition = new Vector3[ 6 ] 
    {
        new Vector3( 2.0f, 3.3f, 0.2f ),    //ずるずるゲーム
        new Vector3( 2.0f, 3.3f, 0.2f ),    //ずるずるお面
        new Vector3( 2.0f, 3.3f, 0.2f ),    //ちっくんずほうし
        new Vector3( 2.0f, 3.3f, 0.2f ),    //パズルレストラン
        new Vector3( 2.0f, 3.3f, 0.2f ),    //メイドカゴ
        new Vector3( 2.0f, 3.3f, 0.2f )     //ジュマジ
    };

    private Vector3[] m_ShopCatPosition = new Vector3[ 6 ]
    {
        new Vector3( 2.15f, 2.6f, 0.1f ),   //ずるずるゲーム
        new Vector3( 2.15f, 2.6f, 0.1f ),   //ずるずるお面
        new Vector3( 2.15f, 2.75f, 0.1f ),  //ちっくんずほうし
        new Vector3( 2.15f, 2.75f, 0.1f ),  //パズルレストラン
        new Vector3( 2.15f, 2.75f, 0.1f ),  //メイドカゴ
        new Vector3( 2.15f, 2.75f, 0.1f )   //ジュマジ
    };

    private Vector3[] m_ShopMatPosition = new Vector3[ 6 ]
    {
        new Vector3( 3.4f, 0.1f, -1.5f ),   //ずるずるゲーム
        new Vector3( 3.4f, 0.1f, -1.5f ),   //ずるずるお面
        new Vector3( 3.4f, 0.1f, -1.5f ),   //ちっくんずほうし
        new Vector3( 3.4f, 0.1f, -1.5f ),   //パズルレストラン
        new Vector3( 3.4f, 0.1f, -1.5f ),   //メイドカゴ
        new Vector3( 3.4f, 0.1f, -1.5f )    //ジュマジ
    };

    /// <summary>
    /// Mat colour for each level; the last two levels share a colour.
    /// </summary>
    private Color[] m_ShopMatColor = new Color[]
    {
        new Color( 0.41f, 0.89f, 0.79f, 1.0f ),
        new Color( 1.0f, 0.416f, 0.133f, 1.0f ),
        new Color( 0.96f, 0.65f, 0.06f, 1.0f ),
        new Color( 0.431f, 1.0f, 1.0f, 1.0f ),
        new Color( 0.94f, 0.25f, 0.02f, 1.0f ),
        new Color( 0.94f, 0.25f, 0.02f, 1.0f )
    };

    private void Awake()
    {
        // Registers this object as the static instance; if several wake, the last one is kept.
        sInstance = this;
		Vector3 auth = transform.localPosition;
		// Places m_dummyMap at the negation of this object's local position.
		m_dummyMap.localPosition = -auth;
    }

    public MeshCollider m_Collider;

    public GameObject m_waitCharaPrefab;
	public Transform m_dummyMap;

    private Character m_waitChara;	
	private Vector3 m_counterPosition;
	
	/// <summary>
	/// Creates the waiting shop cat, parents it to m_dummyMap, and records the counter spot as this
	/// object's local position plus the level-0 cat offset. SetShop later sends the cat to that
	/// spot.
	/// </summary>
	void _SetWaitShopCat()
	{
        var catObj = (GameObject)Instantiate(m_waitCharaPrefab);
        m_waitChara = catObj.GetComponent<Character>();
        m_waitChara.SetStartState(CharacterState.ShopCat, null);
        m_waitChara.transform.parent = m_dummyMap;
        m_waitChara.SetPositionByMapID(193);
        m_waitChara.SetOption(CharaOption.Apron);
        m_counterPosition = this.transform.localPosition + m_ShopCatPosition[0];
    }

    private void Update()
    {
    }

    public void GladShopCat()
    {
        // Does nothing when no waiting cat was created.
        if( m_waitChara )
        {
            m_waitChara.PlayLoopAnime(CharaAnime.GladMute);
        }
	}

    /// <summary>
    /// 猫を表示する
    /// </summary>
    public void ActiveCat()
    {
        m_Cat.gameObject.SetActive( true );
    }

    public void SetShop( bool start = false )
    {
		// With start set, a shop past the tutorial uses the maximum level instead of the current
		// one: current 2 and maximum 4 give 4. Level -1 means the tutorial view.
		int shopNum;
		if( start )
		{
			if( ShopLevelController.GetShopLevel() == -1 )
			{
				shopNum = ShopLevelController.GetShopLevel();
			} else {
				shopNum = ShopLevelController.GetMaxShopLevel();
			}
		} else {
        	shopNum = ShopLevelController.GetShopLevel();
		}

		if( shopNum != -1 )
        {
            m_TutorialCover.SetActive( false );
            m_ThisSprite.enabled = true;
            m_Collider.enabled = true;
            m_Bg.gameObject.SetActive( true );
            m_Mat.gameObject.SetActive( true );
            // All decoration parts are hidden first; only the one for the level is turned back on
            // at the end.
            for( int i = 0; i < m_OptionParts.Length; i++ ) {
                m_OptionParts[ i ].gameObject.SetActive( false );
            }

			// A waiting cat left over from the tutorial replaces m_Cat and walks to the counter;
			// each later call repeats that walk.
			if( m_waitChara != null )
            {
				m_Cat.gameObject.SetActive( false );
            	m_waitChara.GoShopCounter( m_counterPosition );
			} else {
            	m_Cat.gameObject.SetActive( true );
			}
        }
        else//チュートリアル中はショップのスプライトだけ表示する
        {
            m_TutorialCover.SetActive( true );
            m_ThisSprite.enabled = false;
            m_Collider.enabled = false;
            m_Bg.gameObject.SetActive( false );
            m_Cat.gameObject.SetActive( false );
            for( int i = 0; i < m_OptionParts.Length; i++ ) {
                m_OptionParts[ i ].gameObject.SetActive( false );
            }
            m_Mat.gameObject.SetActive( false );
			// The waiting cat is created only once, however many times SetShop runs during the
			// tutorial.
			if( m_waitChara == null )
			{
		        _SetWaitShopCat();
			}
        }

        // Tutorial and out-of-range levels stop here, so they keep the previous positions, colour
        // and texture.
        if( shopNum > 6 || shopNum == -1 )
        {//ショップ範囲外
            return;
        }

        string textureName = string.Empty;

        switch( shopNum )
        {
        case 0:
            textureName = m_TextureName[ 0 ];
            m_Bg.transform.localPosition = m_ShopBgPosition[ 0 ];
            m_Cat.transform.localPosition = m_ShopCatPosition[ 0 ];
            m_Mat.transform.localPosition = m_ShopMatPosition[ 0 ];
            m_Mat.color = m_ShopMatColor[ 0 ];
            break;
        case 1:
            textureName = m_TextureName[ 0 ];
            m_Bg.transform.localPosition = m_ShopBgPosition[ 1 ];
            m_Cat.transform.localPosition = m_ShopCatPosition[ 1 ];
            m_Mat.transform.localPosition = m_ShopMatPosition[ 1 ];
            m_Mat.color = m_ShopMatColor[ 1 ];
            break;
        case 2:
            textureName = m_TextureName[ 1 ];
            m_Bg.transform.localPosition =  m_ShopBgPosition[ 2 ];
            m_Cat.transform.localPosition = m_ShopCatPosition[ 2 ];
            m_Mat.transform.localPosition = m_ShopMatPosition[ 2 ];
            m_Mat.color = m_ShopMatColor[ 2 ];
            break;
        case 3:
            textureName = m_TextureName[ 1 ];
            m_Bg.transform.localPosition =  m_ShopBgPosition[ 3 ];
            m_Cat.transform.localPosition = m_ShopCatPosition[ 3 ];
            m_Mat.transform.localPosition = m_ShopMatPosition[ 3 ];
            m_Mat.color = m_ShopMatColor[ 3 ];
            break;
        case 4:
            textureName = m_TextureName[ 2 ];
            m_Bg.transform.localPosition =  m_ShopBgPosition[ 4 ];
            m_Cat.transform.localPosition = m_ShopCatPosition[ 4 ];
            m_Mat.transform.localPosition = m_ShopMatPosition[ 4 ];
            m_Mat.color = m_ShopMatColor[ 4 ];
            break;
        case 5:
            textureName = m_TextureName[ 2 ];
            m_Bg.transform.localPosition =  m_ShopBgPosition[ 5 ];
            m_Cat.transform.localPosition = m_ShopCatPosition[ 5 ];
            m_Mat.transform.localPosition = m_ShopMatPosition[ 5 ];
            m_Mat.color = m_ShopMatColor[ 5 ];
            break;
        }

        // The level number also serves as the index of the decoration part to show.
        m_OptionParts[ shopNum ].gameObject.SetActive( true );

        // 行列を更新する
        ShopLineManager.sInstance.UpformLine();

        // Spriteを再構成する
        m_ThisSprite.SetSprite( m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName( textureName ), false );
        // The collision helper is set to resize itself to the newly set sprite.
        m_CollisionHelper.autoResizeCollision = true;
        m_CollisionHelper.autoLength = true;
    }
}
