// Stands in for the ex2D sprite plug-in: the plane every sprite is, with its size, anchor, offset and camera; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class exPlane : MonoBehaviour
{
	public enum Anchor { TopLeft, TopCenter, TopRight, MidLeft, MidCenter, MidRight, BotLeft, BotCenter, BotRight }

	public Camera renderCamera;
	public Anchor anchor = Anchor.MidCenter;
	public Vector2 offset;
	public float width;
	public float height;

	public MeshFilter meshFilter { get { return GetComponent<MeshFilter>(); } }
	public exCollisionHelper collisionHelper { get { return GetComponent<exCollisionHelper>(); } }

	public void Commit() { }
}
