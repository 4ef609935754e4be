using UnityEngine;

public class TouchAssist : MonoBehaviour 
{

    public TouchAssist()
    {

    }

	// Use this for initialization
	void Start () 
	{
		Camera cameraTarget = null;
		Camera own = null;
		
		if (TouchController.sInstance != null)
		{
			cameraTarget = TouchController.sInstance.m_GameCamera;
		}
		own = GetComponent<Camera>();
		// The zoom is copied once at start and later changes are not followed. Skipped when either
		// camera is absent.
		if( cameraTarget != null && own != null )
		{
			own.orthographicSize = cameraTarget.orthographicSize;
		}
	}
	
	// Update is called once per frame
	void Update () {}
}
