using UnityEngine;

public class MeshCombination : MonoBehaviour {
	public int MeshNum;

	public MeshFilter[] mesh_Renderer;

	public GameObject m_i;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Grows by one on every Update call, so it counts frames while the component is enabled.
		MeshNum +=1;
	}

}
