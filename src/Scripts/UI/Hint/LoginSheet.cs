using UnityEngine;

public class LoginSheet : MonoBehaviour {
    
    public GameObject m_StarObjectsRoot;
    public GameObject m_SheetBase;
    public TextMesh m_SheetNumber;
    
    public SheetType m_SheetType;

    public Color m_StarColor;
    public Color m_SheetBaseColor;
    public Color m_NumberColor;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// FIRST starts at 0, so FIRST to THIRD map to 0 to 2 and NONE is 3.
    /// </summary>
    public enum SheetType
    {
        FIRST = 0,
        SECOND,
        THIRD,
        NONE,
    }
}
