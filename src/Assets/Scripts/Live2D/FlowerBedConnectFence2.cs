/*
 * Every frame, switches the four corner fence pieces and five soil pieces of a flower bed tile on
 * or off so that neighbouring beds of the same type join up. Once the ObjectManager on the same
 * GameObject reports the object as fixed, MapController.GetSameMapIdForDecoparts gives a DIRECTION
 * for its map cell and object type. Each listed case then sets all nine pieces. In the cases where
 * both lower fences are hidden, the centre soil also depends on
 * MapController.IsSameObjectTypeUnder. While the object is not fixed, the tile shows its
 * standalone look.
 */
using UnityEngine;

public class FlowerBedConnectFence2 : MonoBehaviour 
{
	[SerializeField] private Transform m_RU;
	[SerializeField] private Transform m_LU;
	[SerializeField] private Transform m_RD;
	[SerializeField] private Transform m_LD;
	[SerializeField] private Transform m_SoilRD;
	[SerializeField] private Transform m_SoilLD;
	[SerializeField] private Transform m_SoilCenter;
	[SerializeField] private Transform m_SoilRU;
	[SerializeField] private Transform m_SoilLU;

	private ObjectManager	m_ObjectManager;
	private DIRECTION		m_CachedDirection;

	// Use this for initialization
	void Awake () 
	{
		// Update dereferences this every frame with no null check, so an ObjectManager must be on
		// the same GameObject.
		m_ObjectManager	= GetComponent<ObjectManager>();

	}
	
	// Update is called once per frame
	void Update () 
	{

		// Only a fixed object queries the map. While unfixed, neighbour state is ignored and the
		// else branch draws the standalone look.
		if(m_ObjectManager.IsFixed())
		{

			var direction = MapController.GetSameMapIdForDecoparts(m_ObjectManager.m_MapId,m_ObjectManager.m_ObjectType);

			// There is no default case. A DIRECTION value not listed here changes no piece, so the
			// tile keeps whatever was set on the previous frame.
			switch(direction)
			{
				case DIRECTION.NONE:
				{
					// Produces the same nine states as the unfixed branch: all fences on, and only
					// the two upper soils on.
					AllEnable();

					m_SoilLD.gameObject.SetActive(false);
					m_SoilRD.gameObject.SetActive(false);
					m_SoilRU.gameObject.SetActive(true);
					m_SoilLU.gameObject.SetActive(true);
					m_SoilCenter.gameObject.SetActive(false);

				
				} break;

				// Single-side cases hide the fence piece named by the direction and show only the
				// soil piece on that side. For example, LEFT_UP turns off m_LU and shows only
				// m_SoilLU.
				case DIRECTION.LEFT_UP:
				{
					m_LU.gameObject.SetActive(false);
					m_LD.gameObject.SetActive(true);
					m_RU.gameObject.SetActive(true);
					m_RD.gameObject.SetActive(true);

					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(true);	
					m_SoilLD.gameObject.SetActive(false);
					m_SoilRD.gameObject.SetActive(false);
					m_SoilCenter.gameObject.SetActive(false);
				} break;
				
				
				case DIRECTION.LEFT_DOWN:
				{
					m_LU.gameObject.SetActive(true);
					m_LD.gameObject.SetActive(false);
					m_RU.gameObject.SetActive(true);
					m_RD.gameObject.SetActive(true);
					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(false);	
					m_SoilLD.gameObject.SetActive(true);
					m_SoilRD.gameObject.SetActive(false);
					m_SoilCenter.gameObject.SetActive(false);
				} break;
				
				
				case DIRECTION.RIGHT_UP:
				{
				
					m_LU.gameObject.SetActive(true);
					m_LD.gameObject.SetActive(true);
					m_RU.gameObject.SetActive(false);
					m_RD.gameObject.SetActive(true);
					m_SoilRU.gameObject.SetActive(true);	
					m_SoilLU.gameObject.SetActive(false);	
					m_SoilLD.gameObject.SetActive(false);
					m_SoilRD.gameObject.SetActive(false);
					m_SoilCenter.gameObject.SetActive(false);
				} break;
				
				
				case DIRECTION.RIGHT_DOWN:
				{
					m_LU.gameObject.SetActive(true);
					m_LD.gameObject.SetActive(true);
					m_RU.gameObject.SetActive(true);
					m_RD.gameObject.SetActive(false);
					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(false);	
					m_SoilLD.gameObject.SetActive(false);
					m_SoilRD.gameObject.SetActive(true); 
					m_SoilCenter.gameObject.SetActive(false);
				} break;
				
	
				// Two-side cases hide both fences on the named side. LEFT_ALL turns off m_LU and
				// m_LD; UP_ALL turns off m_LU and m_RU.
				case DIRECTION.LEFT_ALL:
				{
					m_LU.gameObject.SetActive(false);
					m_LD.gameObject.SetActive(false);
					m_RU.gameObject.SetActive(true);
					m_RD.gameObject.SetActive(true);
					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(true);	
					m_SoilLD.gameObject.SetActive(true);
					m_SoilRD.gameObject.SetActive(false);
					m_SoilCenter.gameObject.SetActive(false);
				} break;
				
				
				case DIRECTION.UP_ALL:
				{
					m_LU.gameObject.SetActive(false);
					m_LD.gameObject.SetActive(true);
					m_RU.gameObject.SetActive(false);
					m_RD.gameObject.SetActive(true);
					m_SoilRU.gameObject.SetActive(true);	
					m_SoilLU.gameObject.SetActive(true);	
					m_SoilLD.gameObject.SetActive(false);
					m_SoilRD.gameObject.SetActive(false);
					m_SoilCenter.gameObject.SetActive(false);
				} break;
				
		
				// Diagonal pair: hides m_LU and m_RD and shows m_SoilLU and m_SoilRD. RIGHT_UP_SYM
				// below hides m_LD and m_RU but shows m_SoilLU and m_SoilLD.
				case DIRECTION.LEFT_UP_SYM:
				{
					m_LU.gameObject.SetActive(false);
					m_LD.gameObject.SetActive(true);
					m_RU.gameObject.SetActive(true);
					m_RD.gameObject.SetActive(false);
					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(true);	
					m_SoilLD.gameObject.SetActive(false);
					m_SoilRD.gameObject.SetActive(true);
					m_SoilCenter.gameObject.SetActive(false);
				} break;
				
				
				case DIRECTION.RIGHT_UP_SYM:
				{	
					m_LU.gameObject.SetActive(true);
					m_LD.gameObject.SetActive(false);
					m_RU.gameObject.SetActive(false);
					m_RD.gameObject.SetActive(true);
					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(true);	
					m_SoilLD.gameObject.SetActive(true);
					m_SoilRD.gameObject.SetActive(false);
					m_SoilCenter.gameObject.SetActive(false);
				} break;
				
				// Hides both lower fences and shows all four corner soils. The centre soil appears
				// only if IsSameObjectTypeUnder reports the same type under this cell.
				case DIRECTION.DOWN_ALL:
				{
					m_LU.gameObject.SetActive(true);
					m_LD.gameObject.SetActive(false);
					m_RU.gameObject.SetActive(true);
					m_RD.gameObject.SetActive(false);

					m_SoilRU.gameObject.SetActive(true);	
					m_SoilLU.gameObject.SetActive(true);	
					m_SoilLD.gameObject.SetActive(true);
					m_SoilRD.gameObject.SetActive(true);

					if(MapController.IsSameObjectTypeUnder(m_ObjectManager.m_MapId,m_ObjectManager.m_ObjectType))
					{
						m_SoilCenter.gameObject.SetActive(true);

					}
					else
					{
						m_SoilCenter.gameObject.SetActive(false);
					}
				} break;
				

				case DIRECTION.RIGHT_ALL:	
				{
					m_LU.gameObject.SetActive(true);
					m_LD.gameObject.SetActive(true);
					m_RU.gameObject.SetActive(false);
					m_RD.gameObject.SetActive(false);
					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(true);	
					m_SoilLD.gameObject.SetActive(false);
					m_SoilRD.gameObject.SetActive(true);
					m_SoilCenter.gameObject.SetActive(false);
				} break;
					
				// NON_ cases keep only the fence named after NON_ and hide the other three. For
				// example, NON_LEFT_UP shows just m_LU.
				case DIRECTION.NON_LEFT_UP:
				{
					m_LU.gameObject.SetActive(true);
					m_LD.gameObject.SetActive(false);
					m_RU.gameObject.SetActive(false);
					m_RD.gameObject.SetActive(false);
					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(true);	
					m_SoilLD.gameObject.SetActive(true);
					m_SoilRD.gameObject.SetActive(true);

					// The centre soil is checked here and in NON_RIGH_UP because both lower fences
					// are hidden. NON_LEFT_DOWN and NON_RIGH_DOWN keep one lower fence, and there
					// the centre soil is always off.
					if(MapController.IsSameObjectTypeUnder(m_ObjectManager.m_MapId,m_ObjectManager.m_ObjectType))
					{
						m_SoilCenter.gameObject.SetActive(true);

					}
					else
					{
						m_SoilCenter.gameObject.SetActive(false);
					}
				} break;

				case DIRECTION.NON_LEFT_DOWN:
				{
					m_LU.gameObject.SetActive(false);
					m_LD.gameObject.SetActive(true);
					m_RU.gameObject.SetActive(false);
					m_RD.gameObject.SetActive(false);
					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(false);	
					m_SoilLD.gameObject.SetActive(false);
					m_SoilRD.gameObject.SetActive(true);
					m_SoilCenter.gameObject.SetActive(false);
				} break;


				case DIRECTION.NON_RIGH_UP:
				{
					m_LU.gameObject.SetActive(false);
					m_LD.gameObject.SetActive(false);
					m_RU.gameObject.SetActive(true);
					m_RD.gameObject.SetActive(false);

					m_SoilRU.gameObject.SetActive(true);	
					m_SoilLU.gameObject.SetActive(false);	
					m_SoilLD.gameObject.SetActive(true);
					m_SoilRD.gameObject.SetActive(true);

					if(MapController.IsSameObjectTypeUnder(m_ObjectManager.m_MapId,m_ObjectManager.m_ObjectType))
					{
						m_SoilCenter.gameObject.SetActive(true);

					}
					else
					{
						m_SoilCenter.gameObject.SetActive(false);
					}
				} break;
				

				case DIRECTION.NON_RIGH_DOWN:
				{
					m_LU.gameObject.SetActive(false);
					m_LD.gameObject.SetActive(false);
					m_RU.gameObject.SetActive(false);
					m_RD.gameObject.SetActive(true);

					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(false);	
					m_SoilLD.gameObject.SetActive(true);
					m_SoilRD.gameObject.SetActive(false);
					m_SoilCenter.gameObject.SetActive(false);
				} break;
				
				

				// Surrounded tile: no fences, lower soils on and upper soils off. The centre soil
				// is again decided by IsSameObjectTypeUnder.
				case DIRECTION.ALL:
				{
				
					AllDisable();
						
						
					m_SoilLD.gameObject.SetActive(true);
					m_SoilRD.gameObject.SetActive(true);

					m_SoilRU.gameObject.SetActive(false);	
					m_SoilLU.gameObject.SetActive(false);
					if(MapController.IsSameObjectTypeUnder(m_ObjectManager.m_MapId,m_ObjectManager.m_ObjectType))
					{
						m_SoilCenter.gameObject.SetActive(true);

					}
					else
					{
						m_SoilCenter.gameObject.SetActive(false);
					}
				} break;
				
				
			}

			m_CachedDirection = direction;

		}
	    else
	    {
	    	// Standalone look, drawn every frame while the object is not fixed. It matches the
	    	// NONE case and resets m_CachedDirection to NONE.
	    	AllEnable();
	    		
	    	m_SoilLD.gameObject.SetActive(false);
	    	m_SoilRD.gameObject.SetActive(false);
	    	m_SoilRU.gameObject.SetActive(true);
	    	m_SoilLU.gameObject.SetActive(true);

			m_SoilCenter.gameObject.SetActive(false);

			m_CachedDirection = DIRECTION.NONE;
	    }
	}

	/// <summary>
	/// Touches only the four fence pieces; callers set the soil pieces themselves.
	/// </summary>
	private void AllEnable()
	{
		m_LU.gameObject.SetActive(true);	
		m_LD.gameObject.SetActive(true);	
		m_RU.gameObject.SetActive(true);	
		m_RD.gameObject.SetActive(true);	
	}


	/// <summary>
	/// Called only by the ALL case. Like AllEnable, it leaves the soil pieces to the caller.
	/// </summary>
	private void AllDisable()
	{
		m_LU.gameObject.SetActive(false);	
		m_LD.gameObject.SetActive(false);	
		m_RU.gameObject.SetActive(false);	
		m_RD.gameObject.SetActive(false);	
	}
}
