/*
 * Fades a shared overlay sprite in or out behind dialogs. One instance is kept as sInstance and
 * starts inactive. SetBg picks the render camera, records the fade direction, activates the object
 * and sets the starting color, after which Update runs Animate until the fade is done. A dark fade
 * goes to half-transparent black and keeps the collider on; a light fade goes to clear and then
 * hides the sprite.
 */
using UnityEngine;

///<summary>
/// 背景Animation :子供ではなく位置調整なので注意
///</summary>
public class BackGroundAnimation : MonoBehaviour
{
    public static BackGroundAnimation sInstance;

    /// <summary>
    /// 背景
    /// </summary>
    [SerializeField]
    private exSpriteBorder m_BackGround;

    private bool m_IsDark;
    private bool m_SetBgFlag;
    private float m_SpeedRate = 2f;
    private float m_AlphaTimer;

    private void Awake()
    {
        // Later instances destroy themselves; the first one hides itself until SetBg activates it.
        if (sInstance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            sInstance = this;
            gameObject.SetActive(false);
        }
    }

	// Use this for initialization
	void Start () 
    {
        GetComponent<MeshRenderer>().enabled = true;
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (m_SetBgFlag)
        {
            Animate();
        }
	}

    /// <summary>
    /// 背景のセット
    /// </summary>
    /// <param name="isDark"></param>
    public void SetBg(bool isDark)
    {
        if (UIController.sInstance != null)
        {
            //Uicamera取得
            m_BackGround.renderCamera = UIController.sInstance.m_UICamera;
        }
        else //nullの時はタイトル用かな
        {
            // Falls back to an object named TitleCamera when there is no UIController; if neither
            // exists, the camera is left as it was.
            GameObject titleCamera = GameObject.Find("TitleCamera");
            if (titleCamera != null)
            {
                m_BackGround.renderCamera = GameObject.Find("TitleCamera").camera;
            }
        }
        m_IsDark = isDark;
        m_SetBgFlag = true;
        m_AlphaTimer = 0f;
        gameObject.SetActive(true);

        if (!m_IsDark)
        {
            //UpliftUIの一段浮いてる演出をリセットしてます
            ResetPosition();
        }
            ResetColor(m_IsDark);
    }

    /// <summary>
    /// 背景の座標設定
    /// Uiの背景部分より手前に表示させることが目的
    /// </summary>
    /// <param name="manager"></param>
    public void Reposition(DialogBase manager)
    {
        // Only z changes: the overlay moves to the dialog's z plus 3.
        m_BackGround.transform.position = new Vector3(m_BackGround.transform.position.x,
        m_BackGround.transform.position.y, manager.transform.position.z + 3);
    }

    /// <summary>
    /// 背景を透明化
    /// </summary>
    public void ClearColor()
    {
        m_BackGround.color = Color.clear;
    }

    public void ResetPosition()
    {
        transform.localPosition = new Vector3(0f, 0f, 440f);
    }
    /// <summary>
    /// 背景の色リセット
    /// </summary>
    private void ResetColor(bool isDark)
    {
       
        // The starting color matches Animate's first frame: alpha 0 before a fade-in and 0.5
        // before a fade-out.
        m_BackGround.color = new Color(0f, 0f, 0f, isDark ? 0 : 0.5f);
    }

    /// <summary>
    /// セット時のアニメーション
    /// </summary>
    private void Animate()
    {
        //アニメーションは常にさせる
        m_AlphaTimer += Time.deltaTime * m_SpeedRate;

        // With m_SpeedRate 2 the fade takes 0.5 s; Color.Lerp clamps, so a timer past 1 gives the
        // end color.
        Color disableColor = m_IsDark ? Color.clear : new Color(0f, 0f, 0f, 0.5f);
        Color enableColor = m_IsDark ? new Color(0f, 0f, 0f, 0.5f) : Color.clear;
        m_BackGround.color = Color.Lerp(disableColor, enableColor, m_AlphaTimer);
        // Dark fades keep the overlay's collider on; light fades turn it off from the first frame.
        m_BackGround.GetComponent<BoxCollider>().enabled = m_IsDark;

        if (m_AlphaTimer >= 1f)
        {
            m_SetBgFlag = false;
            m_AlphaTimer = 0f;
            // At the end, the sprite stays active only for a dark overlay.
            m_BackGround.gameObject.SetActive(m_IsDark);
        }
        else if (m_IsDark)
        {
            m_BackGround.gameObject.SetActive(m_IsDark);
        }
    }
}
