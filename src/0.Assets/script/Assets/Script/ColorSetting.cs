/*
 * Holds a color and a root object set in the Inspector, with no behaviour of its own.
 */
using UnityEngine;

public class ColorSetting : MonoBehaviour
{
	public Color m_color;
	public GameObject m_RootObject;
}
