/*
 * Builds, in the editor too, a skinned grid mesh from an atlas sprite with a chain of bones so a
 * rod can bend. SetMesh makes the mesh, bone weights, bone chain and a tip object, and Awake
 * forces it once. Later SetMesh calls do nothing unless forced while a mesh exists. SetBend
 * spreads a bend angle over the bones, and GetTopPointTransform exposes the tip.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RodAnimeSprite : MonoBehaviour {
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

	[SerializeField]
	private Vector3 topOffset;

    [SerializeField]
    private Color color = Color.white;

    [SerializeField]
    private Vector3 scale = Vector3.one;

    /// <summary>
    /// float.MinValue marks "never set", so the first real bend always applies.
    /// </summary>
    private float beforeBend = float.MinValue;

    private Transform top;
    private Transform[] bones;

    void Awake() {
        this.SetMesh(true);
    }

    // Acceptor
    public Transform GetTopPointTransform() {
        return top;
    }

    /// <summary>
    /// 曲げ量を取得
    /// </summary>
    /// <returns>曲げ量</returns>
    public float GetBend() {
        return this.beforeBend;
    }

    /// <summary>
    /// 曲げ量を設定
    /// </summary>
    /// <param name="bend">曲げ量</param>
    public void SetBend(float bend) {
        if (this.bones == null || this.bones.Length <= 1) {
            return; // 存在しない
        }
        if (bend == this.beforeBend) {
            return; // 変更無し        
        }
        int n = this.bones.Length;
        // The bend is split evenly and set as absolute z rotations, so repeated calls don't add
        // up. Because each bone is a child of the previous one, the turns accumulate along the
        // chain: a bend of 30 with 5 bones turns each joint 6 degrees and the tip 30 in total.
        float t = bend / n;
        for (int i = 0; i < n; ++i) {
            // 各ジョイントを回転させる
            this.bones[i].localRotation = Quaternion.Euler(0, 0, t);
        }

        this.beforeBend = bend;
    }

    public void SetMesh(bool force = false) {
        SkinnedMeshRenderer mr = this.gameObject.GetComponent<SkinnedMeshRenderer>() as SkinnedMeshRenderer;
        if (mr == null) {
            mr = this.gameObject.AddComponent<SkinnedMeshRenderer>() as SkinnedMeshRenderer;
        }

        // 生成済みなら、とくに初期化が必要な時以外はなにもしない
        if (atlas == null || ((mr.sharedMesh != null) && (force == false))) {
            return;
        }

        // atlasがわかってるが、SpriteInfoを使用した方が早いらしいので、そっちでコード組んでおきました
        SpriteUtility.SpriteInfo info = SpriteUtility.SearchAtlas(textureName);

        if (info != null) {
            // A match from SearchAtlas replaces the serialized atlas, but a serialized atlas is
            // still needed, since null returns above.
            atlas = info.atlas;
        }

        int index = atlas.GetIndexByName(textureName);
        // An unknown texture name leaves the mesh unbuilt.
        if (index < 0) {
            return;
        }

        Rect rect = atlas.elements[index].coords;

        // 平面用のメッシュを生成する
        Mesh mesh = new Mesh();
        // A grid of cells has one more vertex per side: widthPartition 1 and heightPartition 4
        // give 2 * 5 = 10 vertices and 1 * 4 * 2 * 3 = 24 indices.
        int len = (this.widthPartition + 1) * (this.heightPartition + 1);
        Vector3[] vertices = new Vector3[len];
        Vector3[] normals = new Vector3[len];
        Vector2[] uvs = new Vector2[len];
        Color32[] colors = new Color32[len];
        BoneWeight[] weights = new BoneWeight[vertices.Length];

        Vector3 size = Vector3.Scale(new Vector3(rect.width, rect.height, 1), this.scale);

        // 頂点情報を定義する
        for (int hp = 0, i = 0; hp <= this.heightPartition; ++hp) {
            float yRate = (float)hp / this.heightPartition;
            for (int wp = 0; wp <= this.widthPartition; ++wp, ++i) {
                // x runs from -0.5 to 0.5 so the mesh is centered sideways, while y runs from 0 to
                // 1 so it grows up from the pivot; the UV adds 0.5 back to x.
                float xRate = ((float)wp / this.widthPartition) - 0.5f;
                vertices[i] = Vector3.Scale(new Vector3(xRate, yRate, 0), size);
                normals[i] = Vector3.back;
                colors[i] = this.color;
                uvs[i] = new Vector2(Mathf.Lerp(rect.xMin, rect.xMax, xRate + 0.5f), Mathf.Lerp(rect.yMin, rect.yMax, yRate));

                BoneWeight wgt = new BoneWeight();
                // Each vertex blends the two bones nearest its height. With 5 bones and yRate 0.3,
                // bone is 1.2, so bones 1 and 2 get weights 0.8 and 0.2; a whole number puts all
                // weight on one bone.
                float bone = yRate * (boneCount - 1);
                int a = Mathf.FloorToInt(bone);
                int b = Mathf.CeilToInt(bone);
                wgt.boneIndex0 = a;
                wgt.boneIndex1 = b;
                if (a != b) {
                    wgt.weight0 = b - bone;
                    wgt.weight1 = bone - a;
                }
                else {
                    wgt.weight0 = 1;
                    wgt.weight1 = 0;
                }
                weights[i] = wgt;
            }
        }

        // サイズ分のインデックスを定義
        int[] triangles = new int[this.widthPartition * this.heightPartition * 2 * 3];
        for (int hp = 0, n = 0; hp < this.heightPartition; ++hp) {
            for (int wp = 0; wp < this.widthPartition; ++wp) {
                // i0 and i1 are the cell's bottom corners and i2 and i3 the top ones, giving
                // triangles i0-i1-i3 and i0-i3-i2.
                int i0 = wp + hp * (this.widthPartition + 1);
                int i1 = i0 + 1;
                int i2 = i0 + (this.widthPartition + 1);
                int i3 = i2 + 1;
                triangles[n + 0] = i0;
                triangles[n + 1] = i1;
                triangles[n + 2] = i3;
                triangles[n + 3] = i0;
                triangles[n + 4] = i3;
                triangles[n + 5] = i2;
                n += 6;
            }
        }

        // 生成した頂点情報をセットする
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.colors32 = colors;
        mesh.uv = uvs;
        mesh.boneWeights = weights;
        mesh.triangles = triangles;
        mesh.Optimize();
        mesh.RecalculateBounds();

        mr.sharedMesh = mesh;
        mr.sharedMaterial = this.atlas.material;

        // 子を消す
        foreach (Transform t in this.transform) {
            // The previous bone chain is removed before a new one is built; DestroyImmediate works
            // in edit mode.
            DestroyImmediate(t.gameObject);
        }

        // ジョイント生成
        Matrix4x4[] bind = new Matrix4x4[boneCount];
        this.bones = new Transform[boneCount];
        Transform parent = this.transform;
        for (int i = 0; i < boneCount; i++) {
            var g = new GameObject();
            g.name = "bone";
            g.transform.parent = parent;
            g.transform.localRotation = Quaternion.identity;
            g.transform.localScale = Vector3.one;
            // Each bone sits size.y / boneCount above its parent, so with size.y 100 and 5 bones
            // they rest at 20, 40, 60, 80 and 100.
            g.transform.localPosition = new Vector3(0, size.y / boneCount, 0);
            parent = g.transform;

            this.bones[i] = g.transform;
            // The bind pose maps the mesh's root space into each bone's rest space.
            bind[i] = g.transform.worldToLocalMatrix * this.transform.localToWorldMatrix;
        }

        {
            var g = new GameObject();
            g.name = "bone";
            g.transform.parent = parent;
            g.transform.localRotation = Quaternion.identity;
			g.transform.localPosition = this.topOffset;
            g.transform.localScale = Vector3.one;
            // The tip sits topOffset past the last bone and is kept out of the skinning bones.
            this.top = g.transform;
        }

        mesh.bindposes = bind;
        mr.bones = this.bones;
        mr.rootBone = this.transform;

        // A MeshFilter must be on the same object.
        this.GetComponent<MeshFilter>().sharedMesh = mesh;
    }
}
