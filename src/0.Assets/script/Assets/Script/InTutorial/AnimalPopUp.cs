/*
 * Ties a popup to a DomesticAnimalManager. IsSameObject treats two managers as one animal only
 * when type, id and proper id all match.
 */
using UnityEngine;


/// <summary>
/// DomesticAnimalScript のポップアップを取り扱う（ArrowObj を含む）
/// </summary>
public class AnimalPopUp : MonoBehaviour
{
	public DomesticAnimalManager m_DomesticAnimalManager = null;

	public bool IsSameObject(DomesticAnimalManager manager)
	{
		if (m_DomesticAnimalManager.m_AnimalType == manager.m_AnimalType &&
		    m_DomesticAnimalManager.m_DomesticAnimalId == manager.m_DomesticAnimalId &&
		    m_DomesticAnimalManager.m_DomesticAnimalProperId == manager.m_DomesticAnimalProperId)
		{
			return true;
		}
		return false;
	}
}
