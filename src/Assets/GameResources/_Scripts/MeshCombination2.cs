/*
 * Two routines that merge the child geometry of this object; nothing calls them from here, since
 * Start and Update are empty. Test1 packs every child MeshRenderer's main texture into one 1024
 * atlas, gives those renderers a single material using it, and squeezes each mesh's UVs into its
 * own packed rectangle. Test2 bakes the meshes of m_Map's direct children into one mesh on this
 * object's MeshFilter, hides the children and applies targetMaterial.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshCombination2 : MonoBehaviour {
	public Material targetMaterial;

	public GameObject m_Map;

	Component[] meshFilters;
	Vector3[] vertices;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Test1() {
		// 結合したいTextureのリスト
		List<Texture2D> textures = new List<Texture2D>();

		// 対象となるオブジェクトから取得したMeshRendererのリスト
		MeshRenderer[] meshRenders = this.gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer rd in meshRenders) {
			Material m = rd.material;
			textures.Add(m.mainTexture as Texture2D);
		}

		// 対象Textureをまとめてアトラスにする
		Texture2D atlas = new Texture2D(1024, 1024);
		// PackTextures returns one Rect per input texture in the same order, in 0–1 atlas space,
		// with zero padding and a 1024 pixel maximum, so rects[i] belongs to meshRenders[i].
		Rect[] rects = atlas.PackTextures(textures.ToArray(), 0, 1024, true);

		// オブジェクトから取得して作成したアトラスを元にまとめたマテリアルを作成
		Material mat = new Material(meshRenders[0].material);
		mat.mainTexture = atlas;

		// RectのリストとTexture名のDictionaryブロックを作成
		Dictionary<string, Rect> rectsDict = new Dictionary<string, Rect>();
		for (int i=0; i<meshRenders.Length; i++){
			// Keyed by texture name, so renderers whose textures share a name share one rectangle,
			// and the later index overwrites the earlier.
			rectsDict[meshRenders[i].material.mainTexture.name] = rects[i];
		}
		// 取得したメッシュの情報にまとめたマテリアルを適応していく
		foreach (MeshRenderer rd in meshRenders){
			// 対象MeshRendererのmaterialから名前をキーに座標情報のRectをDictionaryブロックから取得する
			Rect r = rectsDict[rd.material.mainTexture.name];

			// まとめたマテリアルを適応
			rd.material = mat;

			MeshFilter mf = rd.gameObject.GetComponent<MeshFilter>();
			// MeshFilter.mesh hands back a per-object mesh instance, so rewriting its UVs leaves
			// the shared mesh asset as it was.
			Mesh mesh = mf.mesh;

			// UVを新規配列にする
			Vector2[] tmpUV = new Vector2[mesh.uv.Length];
			for (int i=0; i<tmpUV.Length; i++){
				tmpUV[i] = mesh.uv[i];
			}

			for (int i=0; i<tmpUV.Length; i++){
				// Lerp turns a 0–1 UV into a point inside the rectangle: with xMin 0.5, xMax 0.75
				// and u 0.4 the result is 0.6. Lerp clamps its t, so any u of 1 or more lands on
				// xMax.
				tmpUV[i].x = Mathf.Lerp(r.xMin, r.xMax, tmpUV[i].x % 2);
				tmpUV[i].y = Mathf.Lerp(r.yMin, r.yMax, tmpUV[i].y % 2);
			}

			mesh.uv = tmpUV;

		}

	}

	public void Test2() {

		int meshCount = m_Map.transform.childCount;
        meshFilters = new Component[meshCount];
		for (int i = 0; i < meshCount; i++) {
			meshFilters[i] = m_Map.transform.GetChild(i);
		}

        CombineInstance[] combine = new CombineInstance[meshFilters.Length];
		MeshFilter[] styleList = new MeshFilter[meshFilters.Length];

        for (int i = 0; i < meshFilters.Length; i++)
        {
			styleList[i] = meshFilters[i].GetComponent<MeshFilter>();
			combine[i].mesh = styleList[i].sharedMesh;
            // localToWorldMatrix bakes each child's world position, rotation and scale into the
            // combined vertices.
            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            // Hiding the sources leaves only the combined mesh visible.
            meshFilters[i].gameObject.SetActive(false);
        }
        print(combine.Length);
        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		transform.gameObject.SetActive(true);

		// マテリアル追加
		transform.gameObject.renderer.material = targetMaterial;
		
		print (transform);
	}


}
