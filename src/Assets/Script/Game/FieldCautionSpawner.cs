/*
 * Spawns caution text objects from the prefab that Start reads from TouchController.sInstance.
 * Each object is parented to the hit object, and its text, color, icon count and world position
 * are passed on to its FieldText.
 */
using UnityEngine;

public class FieldCautionSpawner : MonoBehaviour {

	private GameObject m_FieldCautionText;

	// Use this for initialization
	void Start () {
		m_FieldCautionText = TouchController.sInstance.m_FieldCautionText;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void CreateFieldCaution(Transform hitObj, string text, Color color, int iconCount)
	{
		GameObject item = (GameObject)Instantiate(m_FieldCautionText);
		item.transform.parent = hitObj;
		// Local z of -1 sets the text one unit along the parent's negative z axis, and the world
		// position that results is what SetParam receives.
		item.transform.localPosition = new Vector3(0f, 0f, -1f);
		item.GetComponent<FieldText>().SetParam(text, color, iconCount, (item.transform.position));
	}
	
	public void CreateFieldCaution(Transform hitObj, string text, Color color, int iconCount, Vector3 textPos)
	{
		GameObject item = (GameObject)Instantiate(m_FieldCautionText);
		item.transform.parent = hitObj;
		item.transform.position = textPos;
		item.GetComponent<FieldText>().SetParam(text, color, iconCount, textPos);
	}
}
