/*
 * Merges the meshes of each direct child of m_Map into one mesh on this object, hides those
 * children, and draws the merged mesh with targetMaterial. Start runs the merge once when the
 * object starts.
 */
using UnityEngine;

public class BgManager : MonoBehaviour
{
	public GameObject	m_Map;

	public Material	targetMaterial;

	private Component[] meshFilters;

	private Vector3[] vertices;
	
	// Use this for initialization
	void Start ()
	{
		BgSet ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void BgSet()
	{
		int num = m_Map.transform.childCount;
				meshFilters = new Component[num];
				for (int i = 0; i < num; i++) {
						meshFilters [i] = m_Map.transform.GetChild (i);
				}
		
				CombineInstance[] combine = new CombineInstance[meshFilters.Length];
      
      MeshFilter[] mf = new MeshFilter[meshFilters.Length];
		
		// Each child must have a MeshFilter, or the next line throws. The world matrix keeps every
		// piece where it stood in the scene.
		for (int i = 0; i < meshFilters.Length; i++) {
          mf[i] = meshFilters [i].GetComponent<MeshFilter> ();
					combine [i].mesh = mf[i].sharedMesh;
					combine [i].transform = meshFilters [i].transform.localToWorldMatrix;
					meshFilters [i].gameObject.SetActive(false);
				}
				
				print (combine.Length);
				
				transform.GetComponent<MeshFilter>().mesh = new Mesh();
				transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true);
				
				transform.gameObject.SetActive(true);
				transform.gameObject.renderer.material = targetMaterial;
	}
}
