// Stands in for the Unity engine: Mesh, holds vertex data and its bounds.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public Bounds bounds { get; set; }
		public int vertexCount { get { return vertices.Length; } }

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}

		// Joins the meshes into this one, their vertices moved by their matrices (one submesh).
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true)
		{
			// mergeSubMeshes is ignored, and only vertices, uv and triangles are combined, so
			// normals and colors keep their old values, unlike in Unity, which combines those too.
			List<Vector3> verts = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine) {
				if (ci.mesh == null) continue;
				foreach (int i in ci.mesh.triangles) tris.Add(i + verts.Count);
				foreach (Vector3 v in ci.mesh.vertices) verts.Add(ci.transform.MultiplyPoint3x4(v));
				uvs.AddRange(ci.mesh.uv);
			}
			vertices = verts.ToArray();
			uv = uvs.ToArray();
			triangles = tris.ToArray();
			RecalculateBounds();
		}

		public void Optimize() { }
	}
}
