/*
 * Builds a flat grid mesh from one atlas sprite and skins it to a chain of boneCount bones running
 * down its height. Rotating those bones in UpdateBone bends the shape. Setup applies the parent
 * Fish's scale and then forces a rebuild. Accessors such as HeadTransform need SetMesh to have
 * created the bones first.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FishShadowAnimeSprite : MonoBehaviour {
	[SerializeField]
	private exAtlas atlas;
	[SerializeField]
	private string textureName;
	[SerializeField]
	private int widthPartition;
	[SerializeField]
	private int heightPartition;
	[SerializeField]
	private int boneCount = 5;
	private Transform[] bones;
	[SerializeField]
	public float[] boneRotate;
	[SerializeField]
	public List<ScaleList> scales;
	Color localColor = Color.white;
	
	Vector2 scale = new Vector2(1,1);
	
	public Color color{
		get{
			return localColor;
		}
		set{
			_SetColor(value);
		}
	}
	
	/// <summary>
	/// Writes the colour into every vertex of the shared mesh in place. Setting the same colour
	/// again does nothing.
	/// </summary>
	private void _SetColor(Color color){
		if(localColor == color){
			return;
		}
		SkinnedMeshRenderer skinnedMeshRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
		Mesh mesh = skinnedMeshRenderer.sharedMesh;
		Color32[] colors32 = mesh.colors32;
		for(int i = 0; i < colors32.Length; i++){
			colors32[i] = color;
		}
		mesh.colors32 = colors32;
		skinnedMeshRenderer.sharedMesh = mesh;
		localColor = color;
	}
	
	[System.Serializable]
	public class ScaleList {
		[SerializeField]
		public Vector3[] scale;
	}
	
	public void Setup() {
		SetScale();
		SetMesh(true);
	}
	
	/// <summary>
	/// Last bone in the chain, the one furthest down the sprite.
	/// </summary>
	public Transform GetTopPointTransform() {
		return bones[bones.Length - 1];
	}
	
	public void UpdateBone() {
		if(bones == null) {
			return;
		}
		for(int i = 0; i < bones.Length; i++) {
			// Bones beyond the supplied array keep their current rotation.
			if(i < boneRotate.Length) {
				bones[i].localRotation = Quaternion.Euler(0, 0, boneRotate[i]);
			}
		}
	}

	/// <summary>
	/// Maps a row fraction to a height fraction; as the identity, it spaces rows and bones evenly.
	/// </summary>
	private float YAxisFunc(float value){
		return value;
	}

	private float beforeBend = float.MinValue;

	public Transform HeadTransform {
		get {
			return bones[0];
		}
	}
	
	public Transform FishingLinePoint {
		get {
			return bones[1];
		}
	}
	
	public void SetMesh(bool force = false){
		//メッシュレンダラーコンポーネント取得
		var msr = gameObject.GetComponent<SkinnedMeshRenderer>();
		if(msr == null){
			msr = gameObject.AddComponent<SkinnedMeshRenderer>();
		}
		
		// An existing mesh is kept unless force is set. Nothing is built without an atlas or when
		// the texture name is not found.
		if(atlas == null || (msr.sharedMesh != null && !force)) return;
		
		int index = atlas.GetIndexByName(textureName);
		if(index < 0) return;
		
		var uv = atlas.elements[index].coords;
		Mesh mesh = new Mesh();
		
		// Each axis has partitions + 1 vertex columns or rows.
		int partitionCount = (widthPartition + 1) * (heightPartition + 1);
		//座標
		Vector3[] vertices = new Vector3[partitionCount];
		Vector3[] normals = new Vector3[partitionCount];
		Vector2[] uvs = new Vector2[partitionCount];
		Color32[] colors = new Color32[partitionCount];
		BoneWeight[] weights = new BoneWeight[vertices.Length];
		//メッシュデータ
		Vector3 size = new Vector3(uv.width * scale.x, uv.height * scale.y, 1);
		Vector3 adjust = new Vector3(0, +size.y * 0.5f, 0);
		int n = 0;
		for(int i = 0; i <= heightPartition; i++) {
			float hp = YAxisFunc((float)i / heightPartition);
			for (var j = 0; j <= widthPartition; j++)
			{
				float wp = (float) j / widthPartition;
				// The sprite is centred on x and runs from +half height at the top row to -half at
				// the bottom. UV v runs from yMax down to yMin to match.
				vertices[n] = Vector3.Scale(new Vector3(wp-0.5f, -hp, 0), size) + adjust;
				normals[n] = Vector3.back;
				colors[n] = Color.white;
				uvs[n] = new Vector2(Mathf.Lerp(uv.xMin, uv.xMax, wp), Mathf.Lerp(uv.yMax, uv.yMin, hp));
				BoneWeight weight = new BoneWeight();
				// Each vertex is shared between the two nearest bones by height. With 5 bones and
				// hp 0.3, bonePosition is 1.2, giving bone 1 a weight of 0.8 and bone 2 a weight
				// of 0.2.
				float bonePosition = hp * (boneCount - 1);
				int lowerBone = Mathf.FloorToInt(bonePosition);
				int upperBone = Mathf.CeilToInt(bonePosition);
				weight.boneIndex0 = lowerBone;
				weight.boneIndex1 = upperBone;
				if(lowerBone != upperBone){
					weight.weight0 = upperBone - bonePosition;
					weight.weight1 = bonePosition - lowerBone;
				}else{
					weight.weight0 = 1f;
					weight.weight1 = 0f;
				}
				weights[n] = weight;
				n++;
			} 
		}
		int[] triangles = new int [widthPartition * heightPartition * 2 * 3];
		
		int m = 0; n = 0;
		for(int i = 0; i < heightPartition; i++) {
			for (int j = 0; j < widthPartition; j++)
			{
				// aa and ab are the cell's top corners, and ba and bb the corners one row below.
				// Each cell becomes two triangles.
				int aa = j + i * (widthPartition + 1);
				int ab = aa + 1;
				int ba = ((i+1) * (widthPartition + 1)) + j;
				int bb = ba + 1;
				//ポリゴンの貼り合わせ
				triangles[m] = aa;
				triangles[m+1] = ab;
				triangles[m+2] = bb;
				triangles[m+3] = aa;
				triangles[m+4] = bb;
				triangles[m+5] = ba;
				m += 6;
			} 
		}
		
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.colors32 = colors;
		mesh.uv = uvs;
		mesh.boneWeights = weights;
		mesh.triangles = triangles;
		mesh.Optimize();
		mesh.RecalculateBounds();
		
		msr.sharedMesh = mesh;
		msr.sharedMaterial = atlas.material;
		
		// Every existing child is destroyed, including old bones, before the new chain is built.
		foreach(Transform child in transform){
			DestroyImmediate(child.gameObject);
		}
		
		bones = new Transform[boneCount];
		Matrix4x4[] bindPoses = new Matrix4x4[boneCount];
		Transform t = transform;
		
		Quaternion frq = Quaternion.identity;
		float oldY = 0f;
		// Each bone is a child of the previous one, stepped down by size.y/boneCount. The first
		// bone is raised by adjust to sit at the top edge.
		for(int i = 0; i < boneCount; i++)
		{
			var bone = new GameObject();
			bone.name = "bone";
			bone.transform.parent = t;
			bone.transform.localRotation = frq;
			var ty = -Mathf.Lerp(0, size.y, YAxisFunc((float) i/boneCount));
			var tz = new Vector3(0f,ty - oldY,0f);
			if(i == 0){
				tz += adjust;
			}
			oldY = ty;
			bone.transform.localPosition = tz;
			t = bone.transform;
			bones[i] = bone.transform
;			bindPoses[i] = bone.transform.worldToLocalMatrix * transform.localToWorldMatrix;
		}
		
		mesh.bindposes = bindPoses;
		
		msr.bones = bones;
		msr.rootBone = transform;
		//MeshFilterにメッシュを渡して表示できるようにする
		var mf = GetComponent<MeshFilter>();
		mf.sharedMesh = mesh;
	}

	/// <summary>
	/// Keeps the previous scale when the parent has no Fish. SetMesh must run afterwards for the
	/// new scale to show.
	/// </summary>
	public void SetScale() {
		var fish = transform.parent.GetComponent<Fish>();
		if(fish != null) {
			scale = new Vector2((float)fish.m_FishInfo.X_Scale,(float)fish.m_FishInfo.Y_Scale);
		}
	}
	
	public void SetCenterToHead() {
		bones[0].transform.localPosition = Vector3.zero;
	}
}
