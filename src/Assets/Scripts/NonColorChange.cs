using UnityEngine;

public class NonColorChange : MonoBehaviour {
	/// <summary>
	/// Start and Update are empty, so nothing in this class reads m_DefaultColor.
	/// </summary>
	public Color m_DefaultColor = Color.white;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
