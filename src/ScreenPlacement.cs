/*
 * Pins a transform to an edge, corner or centre of a camera's view. The chosen horizontal and
 * vertical alignments become viewport fractions, and the camera turns them into a world point. An
 * offset is added to that point before the position is written. Awake places the object once;
 * after that it is placed again every frame in the editor, but during play only when updateAlways
 * is set.
 */
using UnityEngine;

//! 端に固定するスクリプト
[ExecuteInEditMode]
public class ScreenPlacement : MonoBehaviour {
	public Camera m_Camera;
    public enum HORIZONTAL_ALIGN
    {
        NONE,
        SCREEN_LEFT,
        SCREEN_RIGHT,
        SCREEN_CENTER
    }

    public enum VERTICAL_ALIGN
    {
        NONE,
        SCREEN_TOP,
        SCREEN_BOTTOM,
        SCREEN_CENTER
    }

    public HORIZONTAL_ALIGN m_HorizontalState;
    public VERTICAL_ALIGN m_VerticalState;

    //! ポジションから足したい値
    public Vector3 m_ScreenPosition;

	// Cameraの取得をゲームから指定するかどうか
	public bool m_UICameraFlag;
		       
    //! 自動で合わされた座標
    public Vector3 m_DefaultPosition;

    private Vector2 m_ScreenSize;
    private Vector3 m_ViewportPosition;
    private Vector3 m_WorldPosition;

    [SerializeField]
    private bool updateAlways;

	[SerializeField]
	private bool enabledZ = true;

    protected void Awake()
    {
        Reposition();
    }


    //!＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝
    //!＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝
    //!＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝
    // Repositionメソッド
    public void Reposition()
    {
        // These are fractions of the viewport from 0 to 1. An axis left at NONE matches no case
        // and stays 0, so it lands like left or bottom.
        float screen_width_rate = 0f;
        float screen_height_rate = 0f;

        // 横方向
        switch (m_HorizontalState)
        {
            case HORIZONTAL_ALIGN.SCREEN_RIGHT:
                screen_width_rate = 1f;
                break;

            case HORIZONTAL_ALIGN.SCREEN_CENTER:
                screen_width_rate = 0.5f;
                break;

            case HORIZONTAL_ALIGN.SCREEN_LEFT:
                screen_width_rate = 0f;
                break;
        }

        // 縦方向
        switch (m_VerticalState)
        {
            case VERTICAL_ALIGN.SCREEN_TOP:
                screen_height_rate = 1f;
                break;
            
            case VERTICAL_ALIGN.SCREEN_CENTER:
                screen_height_rate = 0.5f;
                break;

            case VERTICAL_ALIGN.SCREEN_BOTTOM:
                screen_height_rate = 0f;
                break;
        }

		// カメラの指定を反映させる
		if (m_Camera == null)
		{             
			if (m_UICameraFlag){
				GameObject cameraObject = GameObject.Find("UICamera");
				m_Camera = cameraObject != null ? cameraObject.GetComponent<Camera>() : null;
				if (m_Camera == null)
				{
					return;
				}           
			}
			else
			{
				Debug.LogError("non camera " + name);
				return;
			}
		}

		// For example, right and top give (1, 1, 0), the top-right corner of the viewport; a z of
		// 0 puts the point at the camera's own depth.
		m_ViewportPosition = new Vector3(screen_width_rate, screen_height_rate, 0f);

		m_WorldPosition = m_Camera.ViewportToWorldPoint(m_ViewportPosition);

		// With enabledZ the depth comes only from the offset's z minus 500, and the world point's
		// z is ignored; otherwise the object keeps its current z.
		if(enabledZ) {
			m_DefaultPosition = new Vector3(m_WorldPosition.x + m_ScreenPosition.x, m_WorldPosition.y + m_ScreenPosition.y, m_ScreenPosition.z - 500);
		} else {
			m_DefaultPosition = new Vector3(m_WorldPosition.x + m_ScreenPosition.x, m_WorldPosition.y + m_ScreenPosition.y, transform.position.z);
		}


        transform.position = m_DefaultPosition;
    }
	//! フレーム更新
    protected void Update()
    {
        // エディタ上、または常時更新指定時は位置を合わせ直す
        if (!Application.isPlaying || updateAlways)
        {
            Reposition();
        }
	}
}
