/*
 * On Start, replaces this object's mesh UVs with the full 0..1 square, which needs a four-vertex
 * mesh in bottom-left, bottom-right, top-left, top-right order.
 */
using System;
using UnityEngine;

public class HalfTexture : MonoBehaviour 
{
	public Camera m_MainCamera;


	// Use this for initialization
	void Start () 
	{
		Half();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	private void Half () 
	{
		MeshFilter filter = transform.gameObject.GetComponent<MeshFilter>();
		
		Vector2[] uv = new Vector2[4]{
			new Vector2(0, 0),new Vector2(1, 0),
			new Vector2(0, 1),new Vector2(1, 1),
		};
		filter.mesh.uv = uv;
	}

	/// <summary>
	/// On a left click, casts a ray from m_MainCamera and fetches the MeshFilter of whatever it
	/// hits.
	/// </summary>
	private void check() 
	{
		if (Input.GetMouseButtonDown(0)) 
		{
			Vector2 position = Input.mousePosition;
			Ray ray = m_MainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) 
			{
				MeshFilter filter = hit.transform.GetComponent<MeshFilter>();
			}
		}
	}
}
