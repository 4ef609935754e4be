// Stands in for the ex2D sprite plug-in: what every sprite holds besides its plane (scale, shear, colour).
using UnityEngine;

public class exSpriteBase : exPlane
{
	public Vector2 scale = Vector2.one;
	public Vector2 shear;
	public Color color = Color.white;

	public void HFlip() { scale.x = -scale.x; }
}
