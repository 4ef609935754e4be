/*
 * Uses the same per-frame scheme as the bed parts, for four outer parts (m_RU, m_LU, m_RD, m_LD)
 * plus three soil parts. When the ObjectManager reports the piece fixed, Update takes a DIRECTION
 * from MapController for its map id and object type and sets each part per case. For DOWN_ALL,
 * NON_LEFT_UP, NON_RIGH_UP and ALL it also asks MapController.IsSameObjectTypeUnder whether to
 * show m_SoilCenter. AllEnable and AllDisable touch only the four outer parts, so every caller
 * sets the soil parts itself. Unfixed pieces show all outer parts and no soil.
 */
using UnityEngine;

/// <summary>
/// 花壇フェンス
/// </summary>
public class FlowerBedConnectFence : MonoBehaviour
{
    /// <summary>
    /// The seven Transforms are Inspector-assigned and used only for their active flag; every
    /// branch of Update writes all seven, so none may be left unassigned.
    /// </summary>
    [SerializeField]
    private Transform	m_RU;
	[SerializeField]
	private Transform	m_LU;
	[SerializeField]
	private Transform	m_RD;
	[SerializeField]
	private Transform	m_LD;
	[SerializeField]
	private Transform	m_SoilRD;
	[SerializeField]
	private Transform	m_SoilLD;
	[SerializeField]
	private Transform	m_SoilCenter;
	/// <summary>
	/// Found in Awake on the same GameObject; supplies IsFixed, m_MapId and m_ObjectType to every
	/// Update.
	/// </summary>
	private ObjectManager	m_ObjectManager;
	/// <summary>
	/// Set to the direction just applied at the end of each Update, or to NONE when unfixed.
	/// </summary>
	private DIRECTION		m_CachedDirection;
	
	void Awake()
	{
		m_ObjectManager = GetComponent< ObjectManager >();
	}
	
	void Update()
	{
		// Only fixed pieces query the map; the else branch gives the default model.
		if( m_ObjectManager.IsFixed() ){
			DIRECTION direction = MapController.GetSameMapIdForDecoparts(
				m_ObjectManager.m_MapId,
				m_ObjectManager.m_ObjectType
			);
			// Each listed case writes all seven parts; a value not listed leaves them as the
			// previous frame set them.
			switch( direction ){
			// セットが無い塊（単発）はそのままのモデルにする
			case DIRECTION.NONE:
				// AllEnable covers only the four outer parts, so the soil parts must be switched
				// off here or they would keep whatever an earlier frame showed.
				AllEnable();
				m_SoilLD.gameObject.SetActive( false );
				m_SoilRD.gameObject.SetActive( false );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 上方向に塊がある
			case DIRECTION.LEFT_UP:
				m_LU.gameObject.SetActive( false );
				m_LD.gameObject.SetActive( true );
				m_RU.gameObject.SetActive( true );
				m_RD.gameObject.SetActive( true );
				m_SoilLD.gameObject.SetActive( false );
				m_SoilRD.gameObject.SetActive( false );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 下方向に塊がある
			case DIRECTION.LEFT_DOWN:
				// Hiding m_LD is paired with showing m_SoilLD, and in RIGHT_DOWN hiding m_RD pairs
				// with m_SoilRD; hiding m_LU or m_RU alone (LEFT_UP, RIGHT_UP) shows no soil.
				m_LU.gameObject.SetActive( true );
				m_LD.gameObject.SetActive( false );
				m_RU.gameObject.SetActive( true );
				m_RD.gameObject.SetActive( true );
				m_SoilLD.gameObject.SetActive( true );
				m_SoilRD.gameObject.SetActive( false );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 右方向に塊がある
			case DIRECTION.RIGHT_UP:
				m_LU.gameObject.SetActive( true );
				m_LD.gameObject.SetActive( true );
				m_RU.gameObject.SetActive( false );
				m_RD.gameObject.SetActive( true );
				m_SoilLD.gameObject.SetActive( false );
				m_SoilRD.gameObject.SetActive( false );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 左方向に塊がある
			case DIRECTION.RIGHT_DOWN:
				m_LU.gameObject.SetActive( true );
				m_LD.gameObject.SetActive( true );
				m_RU.gameObject.SetActive( true );
				m_RD.gameObject.SetActive( false );
				m_SoilLD.gameObject.SetActive( false );
				m_SoilRD.gameObject.SetActive( true );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 上方向と左方向が繋がっている
			case DIRECTION.LEFT_ALL:
				m_LU.gameObject.SetActive( false );
				m_LD.gameObject.SetActive( false );
				m_RU.gameObject.SetActive( true );
				m_RD.gameObject.SetActive( true );
				m_SoilLD.gameObject.SetActive( true );
				m_SoilRD.gameObject.SetActive( false );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 上方向と下方向が繋がっている
			case DIRECTION.UP_ALL:
				m_LU.gameObject.SetActive( false );
				m_LD.gameObject.SetActive( true );
				m_RU.gameObject.SetActive( false );
				m_RD.gameObject.SetActive( true );
				m_SoilLD.gameObject.SetActive( false );
				m_SoilRD.gameObject.SetActive( false );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// Same outer pattern as UP_ALL, but shows m_SoilRD where UP_ALL shows no soil.
			case DIRECTION.LEFT_UP_SYM:
				m_LU.gameObject.SetActive( false );
				m_LD.gameObject.SetActive( true );
				m_RU.gameObject.SetActive( false );
				m_RD.gameObject.SetActive( true );
				m_SoilLD.gameObject.SetActive( false );
				m_SoilRD.gameObject.SetActive( true );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 右方向と左方向が繋がっている
			case DIRECTION.RIGHT_UP_SYM:
				m_LU.gameObject.SetActive( true );
				m_LD.gameObject.SetActive( false );
				m_RU.gameObject.SetActive( false );
				m_RD.gameObject.SetActive( true );
				m_SoilLD.gameObject.SetActive( true );
				m_SoilRD.gameObject.SetActive( false );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 右方向と下方向が繋がっている
			case DIRECTION.DOWN_ALL:
				m_LU.gameObject.SetActive( true );
				m_LD.gameObject.SetActive( false );
				m_RU.gameObject.SetActive( true );
				m_RD.gameObject.SetActive( false );
				m_SoilLD.gameObject.SetActive( true );
				m_SoilRD.gameObject.SetActive( true );
				
				// m_SoilCenter depends on a second query with the same map id and type, while both
				// side soils are shown regardless; for example DOWN_ALL with this query false
				// shows only m_LU, m_RU, m_SoilLD and m_SoilRD.
				if( MapController.IsSameObjectTypeUnder(
					m_ObjectManager.m_MapId,
					m_ObjectManager.m_ObjectType ) == true ){
					m_SoilCenter.gameObject.SetActive( true );
				}
				else{
					m_SoilCenter.gameObject.SetActive( false );
				}
				break;
			// 右方向と左方向が繋がっている
			case DIRECTION.RIGHT_ALL:
				m_LU.gameObject.SetActive( true );
				m_LD.gameObject.SetActive( true );
				m_RU.gameObject.SetActive( false );
				m_RD.gameObject.SetActive( false );
				m_SoilLD.gameObject.SetActive( false );
				m_SoilRD.gameObject.SetActive( true );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 左上方向のみが繋がっている（左上方向以外が存在しない状態）
			case DIRECTION.NON_LEFT_UP:
				m_LU.gameObject.SetActive( true );
				m_LD.gameObject.SetActive( false );
				m_RU.gameObject.SetActive( false );
				m_RD.gameObject.SetActive( false );
				m_SoilLD.gameObject.SetActive( true );
				m_SoilRD.gameObject.SetActive( true );
				
				// Same soil rule as DOWN_ALL: both side soils on, the centre soil only when
				// IsSameObjectTypeUnder returns true.
				if( MapController.IsSameObjectTypeUnder(
					m_ObjectManager.m_MapId,
					m_ObjectManager.m_ObjectType ) == true ){
					m_SoilCenter.gameObject.SetActive( true );
				}
				else{
					m_SoilCenter.gameObject.SetActive( false );
				}
				break;
			// 左下方向のみが繋がっている（左下方向以外が存在しない状態）
			case DIRECTION.NON_LEFT_DOWN:
				// Shows only m_LD and m_SoilRD, two of seven parts.
				m_LU.gameObject.SetActive( false );
				m_LD.gameObject.SetActive( true );
				m_RU.gameObject.SetActive( false );
				m_RD.gameObject.SetActive( false );
				m_SoilLD.gameObject.SetActive( false );
				m_SoilRD.gameObject.SetActive( true );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 右上方向のみが繋がっている（右上方向以外が存在しない状態）
			case DIRECTION.NON_RIGH_UP:
				m_LU.gameObject.SetActive( false );
				m_LD.gameObject.SetActive( false );
				m_RU.gameObject.SetActive( true );
				m_RD.gameObject.SetActive( false );
				m_SoilLD.gameObject.SetActive( true );
				m_SoilRD.gameObject.SetActive( true );
				
				if( MapController.IsSameObjectTypeUnder(
					m_ObjectManager.m_MapId,
					m_ObjectManager.m_ObjectType ) == true ){
					m_SoilCenter.gameObject.SetActive( true );
				}
				else{
					m_SoilCenter.gameObject.SetActive( false );
				}
				break;
			// 右下方向のみが繋がっている（右下方向以外が存在しない状態）
			case DIRECTION.NON_RIGH_DOWN:
				// Shows only m_RD and m_SoilLD, two of seven parts.
				m_LU.gameObject.SetActive( false );
				m_LD.gameObject.SetActive( false );
				m_RU.gameObject.SetActive( false );
				m_RD.gameObject.SetActive( true );
				m_SoilLD.gameObject.SetActive( true );
				m_SoilRD.gameObject.SetActive( false );
				m_SoilCenter.gameObject.SetActive( false );
				break;
			// 周りが全部塊になっている
			case DIRECTION.ALL:
				// AllDisable clears only the outer parts; the soils are then set explicitly, so a
				// fully surrounded piece shows soil and no outer parts.
				AllDisable();
				
				m_SoilLD.gameObject.SetActive( true );
				m_SoilRD.gameObject.SetActive( true );
				
				if( MapController.IsSameObjectTypeUnder(
					m_ObjectManager.m_MapId,
					m_ObjectManager.m_ObjectType ) == true ){
					m_SoilCenter.gameObject.SetActive( true );
				}
				else{
					m_SoilCenter.gameObject.SetActive( false );
				}
				break;
			}
			
			m_CachedDirection = direction;
		}
		// 固定されていない場合は無条件でデフォルトモデルにする
		else
		{
			// Unfixed: all four outer parts shown, no soil, no map queries, cached value reset to
			// NONE.
			AllEnable();
			m_SoilLD.gameObject.SetActive( false );
			m_SoilRD.gameObject.SetActive( false );
			m_SoilCenter.gameObject.SetActive( false );
			m_CachedDirection = DIRECTION.NONE;
		}
	}
	
	/// <summary>
	/// モデルを全部表示する
	/// </summary>
	private void AllEnable()
	{
		// Touches only the four outer parts; the soil parts are left to the caller.
		m_LU.gameObject.SetActive( true );
		m_LD.gameObject.SetActive( true );
		m_RU.gameObject.SetActive( true );
		m_RD.gameObject.SetActive( true );
	}
	
	/// <summary>
	/// モデルを全部非表示にする
	/// </summary>
	private void AllDisable()
	{
		m_LU.gameObject.SetActive( false );
		m_LD.gameObject.SetActive( false );
		m_RU.gameObject.SetActive( false );
		m_RD.gameObject.SetActive( false );
	}
}
