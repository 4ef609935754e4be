using UnityEngine;

public class HurtMove : MonoBehaviour 
{

    private float m_DeltaTime;
    private float m_AddTime;
    private float m_AddTimeLimit;
    private bool m_DisableFlag;
    /// <summary>
    /// Public so both can be set in the Inspector.
    /// </summary>
    public Vector3 m_UIStarFirstPos;
    public Transform m_UIGoalObject;



	
	// Use this for initialization
	void Start () 
    {

	}

	
	// Update is called once per frame
	void Update () 
    {



	}

}
