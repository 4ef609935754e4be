// Stands in for the ex2D sprite plug-in: keeps a plane's collider sized to it (no collider is resized here).
using UnityEngine;

public class exCollisionHelper : MonoBehaviour
{
	public bool autoResizeCollision = true;
	public bool autoLength;
}
