using UnityEngine;

public class TargetFishManager : MonoBehaviour {

	public enum FishStatus
	{

		/// <summary>
		/// With NONE at -1, ESCAPE is 0. The unassigned static field therefore starts as ESCAPE.
		/// </summary>
		NONE = -1,
		
		ESCAPE,
	}
	 

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		// The static status is shared by every instance. Only ESCAPE acts, and it does so every
		// frame.
		switch (  TargetFishManager.m_FishStatus )
		{
		case FishStatus.ESCAPE:
			Escape( );

			break;
		}
	}


	public static FishStatus  m_FishStatus;


	public void	SetState()
	{
	}

	void Escape()
	{
		gameObject.SetActive(true);

	}



}
