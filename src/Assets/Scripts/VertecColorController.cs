using UnityEngine;
using System.Linq;

public class VertecColorController : MonoBehaviour
{
    [SerializeField]
    Color m_Color = Color.white;

    Mesh m_Mesh;

    public Color VertexColor { get { return m_Color; } }

    void Awake()
    {
        this.m_Mesh = gameObject.GetComponent<MeshFilter>().mesh;
    }

    void Update()
    {
        this.m_Mesh.colors = Enumerable.Repeat(m_Color, this.m_Mesh.vertexCount).ToArray();
    }
}
