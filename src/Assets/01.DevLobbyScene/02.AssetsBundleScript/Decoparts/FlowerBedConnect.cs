/*
 * Chooses, every frame, which of eight child parts of a decoration piece are shown, so the model
 * changes shape with the matching pieces around it on the map. Update asks the ObjectManager found
 * in Awake whether the piece is fixed. If it is, Update gets a DIRECTION value from MapController
 * for the piece's map id and object type, then switches a per-case pattern of the four Long and
 * four Short parts on or off. An unfixed piece always shows all eight parts. AllEnable and
 * AllDisable hold the two uniform patterns used by the NONE, ALL and unfixed paths.
 */
using UnityEngine;

/// <summary>
/// 花壇
/// </summary>
public class FlowerBedConnect : MonoBehaviour
{
    /// <summary>
    /// The eight Transforms are assigned in the Inspector and are only used for their gameObject's
    /// active flag; every branch of Update writes all eight, so none may be left unassigned.
    /// </summary>
    [SerializeField]
    private Transform	m_LongRU;
	[SerializeField]
	private Transform	m_LongLU;
	[SerializeField]
	private Transform	m_LongRD;
	[SerializeField]
	private Transform	m_LongLD;
	[SerializeField]
	private Transform	m_ShortU;
	[SerializeField]
	private Transform	m_ShortR;
	[SerializeField]
	private Transform	m_ShortD;
	[SerializeField]
	private Transform	m_ShortL;
	/// <summary>
	/// Taken from the same GameObject in Awake; Update reads its IsFixed result, m_MapId and
	/// m_ObjectType each frame.
	/// </summary>
	private ObjectManager	m_ObjectManager;
	/// <summary>
	/// Set at the end of each Update to the direction just applied, or to NONE when the piece is
	/// not fixed.
	/// </summary>
	private DIRECTION		m_CachedDirection;
	
	void Awake()
	{
		// Awake runs before the first Update, so this lookup is in place before Update
		// dereferences it; an ObjectManager must sit on the same GameObject.
		m_ObjectManager = GetComponent< ObjectManager >();
	}
	
	/// <summary>
	/// The pattern is recomputed every frame rather than on change, so a neighbour appearing or the
	/// piece becoming unfixed shows up on the next frame without any event.
	/// </summary>
	void Update()
	{
		// Only fixed pieces query the map and take part in joining with neighbours.
		if( m_ObjectManager.IsFixed() ){
			// The lookup is keyed on this piece's map id plus its object type, so the result is
			// computed per type.
			DIRECTION direction = MapController.GetSameMapIdForDecoparts(
				m_ObjectManager.m_MapId,
				m_ObjectManager.m_ObjectType
			);
			// Every listed case writes all eight parts, so the result does not depend on the
			// previous frame; a value not listed here leaves the parts as the last frame set them.
			switch( direction ){
			// セットが無い塊（単発）はそのままのモデルにする
			case DIRECTION.NONE:
				AllEnable();
				break;
			// 上方向に塊がある
			case DIRECTION.LEFT_UP:
				// Single-neighbour cases hide exactly one Long part and keep all four Short parts;
				// for example LEFT_UP hides m_LongLU alone, leaving seven of eight shown.
				m_LongLU.gameObject.SetActive( false );
				m_LongLD.gameObject.SetActive( true );
				m_LongRU.gameObject.SetActive( true );
				m_LongRD.gameObject.SetActive( true );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 下方向に塊がある
			case DIRECTION.LEFT_DOWN:
				m_LongLU.gameObject.SetActive( true );
				m_LongLD.gameObject.SetActive( false );
				m_LongRU.gameObject.SetActive( true );
				m_LongRD.gameObject.SetActive( true );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 右方向に塊がある
			case DIRECTION.RIGHT_UP:
				m_LongLU.gameObject.SetActive( true );
				m_LongLD.gameObject.SetActive( true );
				m_LongRU.gameObject.SetActive( false );
				m_LongRD.gameObject.SetActive( true );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 左方向に塊がある
			case DIRECTION.RIGHT_DOWN:
				m_LongLU.gameObject.SetActive( true );
				m_LongLD.gameObject.SetActive( true );
				m_LongRU.gameObject.SetActive( true );
				m_LongRD.gameObject.SetActive( false );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 上方向と左方向が繋がっている
			case DIRECTION.LEFT_ALL:
				// The _ALL cases hide two Long parts and the Short part sharing their letter:
				// LEFT_ALL hides m_LongLU, m_LongLD and m_ShortL, showing five of eight.
				m_LongLU.gameObject.SetActive( false );
				m_LongLD.gameObject.SetActive( false );
				m_LongRU.gameObject.SetActive( true );
				m_LongRD.gameObject.SetActive( true );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( false );
				break;
			// 上方向と下方向が繋がっている
			case DIRECTION.UP_ALL:
				m_LongLU.gameObject.SetActive( false );
				m_LongLD.gameObject.SetActive( true );
				m_LongRU.gameObject.SetActive( false );
				m_LongRD.gameObject.SetActive( true );
				m_ShortU.gameObject.SetActive( false );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( true );
				break;
			// Hides the same two Long parts as UP_ALL but keeps m_ShortU shown, so the two cases
			// give different models.
			case DIRECTION.LEFT_UP_SYM:
				m_LongLU.gameObject.SetActive( false );
				m_LongLD.gameObject.SetActive( true );
				m_LongRU.gameObject.SetActive( false );
				m_LongRD.gameObject.SetActive( true );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 右方向と左方向が繋がっている
			case DIRECTION.RIGHT_UP_SYM:
				// Hides the pair m_LongLD and m_LongRU while keeping every Short part, six of
				// eight shown.
				m_LongLU.gameObject.SetActive( true );
				m_LongLD.gameObject.SetActive( false );
				m_LongRU.gameObject.SetActive( false );
				m_LongRD.gameObject.SetActive( true );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 右方向と下方向が繋がっている
			case DIRECTION.DOWN_ALL:
				m_LongLU.gameObject.SetActive( true );
				m_LongLD.gameObject.SetActive( false );
				m_LongRU.gameObject.SetActive( true );
				m_LongRD.gameObject.SetActive( false );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( false );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 右方向と左方向が繋がっている
			case DIRECTION.RIGHT_ALL:
				m_LongLU.gameObject.SetActive( true );
				m_LongLD.gameObject.SetActive( true );
				m_LongRU.gameObject.SetActive( false );
				m_LongRD.gameObject.SetActive( false );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( false );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 左上方向のみが繋がっている（左上方向以外が存在しない状態）
			case DIRECTION.NON_LEFT_UP:
				// The NON_ cases show one Long part and the two Short parts that share its
				// letters: here m_LongLU with m_ShortU and m_ShortL, three of eight shown.
				m_LongLU.gameObject.SetActive( true );
				m_LongLD.gameObject.SetActive( false );
				m_LongRU.gameObject.SetActive( false );
				m_LongRD.gameObject.SetActive( false );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( false );
				m_ShortD.gameObject.SetActive( false );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 左下方向のみが繋がっている（左下方向以外が存在しない状態）
			case DIRECTION.NON_LEFT_DOWN:
				m_LongLU.gameObject.SetActive( false );
				m_LongLD.gameObject.SetActive( true );
				m_LongRU.gameObject.SetActive( false );
				m_LongRD.gameObject.SetActive( false );
				m_ShortU.gameObject.SetActive( false );
				m_ShortR.gameObject.SetActive( false );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( true );
				break;
			// 右上方向のみが繋がっている（右上方向以外が存在しない状態）
			case DIRECTION.NON_RIGH_UP:
				m_LongLU.gameObject.SetActive( false );
				m_LongLD.gameObject.SetActive( false );
				m_LongRU.gameObject.SetActive( true );
				m_LongRD.gameObject.SetActive( false );
				m_ShortU.gameObject.SetActive( true );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( false );
				m_ShortL.gameObject.SetActive( false );
				break;
			// 右下方向のみが繋がっている（右下方向以外が存在しない状態）
			case DIRECTION.NON_RIGH_DOWN:
				m_LongLU.gameObject.SetActive( false );
				m_LongLD.gameObject.SetActive( false );
				m_LongRU.gameObject.SetActive( false );
				m_LongRD.gameObject.SetActive( true );
				m_ShortU.gameObject.SetActive( false );
				m_ShortR.gameObject.SetActive( true );
				m_ShortD.gameObject.SetActive( true );
				m_ShortL.gameObject.SetActive( false );
				break;
			// 周りが全部塊になっている
			case DIRECTION.ALL:
				// A fully surrounded piece shows none of these eight children.
				AllDisable();
				break;
			}
			
			m_CachedDirection = direction;
		}
		// 固定されていない場合は無条件でデフォルトモデルにする
		else
		{
			// Unfixed pieces skip the map lookup entirely, always show the full model, and reset
			// the cached value to NONE.
			AllEnable();
			m_CachedDirection = DIRECTION.NONE;
		}
	}
	
	/// <summary>
	/// モデルを全部表示する
	/// </summary>
	private void AllEnable()
	{
		// Sets the same eight parts as each switch case; a part added to the class needs a line
		// here, in AllDisable and in every case.
		m_LongLU.gameObject.SetActive( true );
		m_LongLD.gameObject.SetActive( true );
		m_LongRU.gameObject.SetActive( true );
		m_LongRD.gameObject.SetActive( true );
		m_ShortU.gameObject.SetActive( true );
		m_ShortR.gameObject.SetActive( true );
		m_ShortD.gameObject.SetActive( true );
		m_ShortL.gameObject.SetActive( true );
	}
	
	/// <summary>
	/// モデルを全部非表示にする
	/// </summary>
	private void AllDisable()
	{
		// Used only by the ALL case.
		m_LongLU.gameObject.SetActive( false );
		m_LongLD.gameObject.SetActive( false );
		m_LongRU.gameObject.SetActive( false );
		m_LongRD.gameObject.SetActive( false );
		m_ShortU.gameObject.SetActive( false );
		m_ShortR.gameObject.SetActive( false );
		m_ShortD.gameObject.SetActive( false );
		m_ShortL.gameObject.SetActive( false );
	}
}
