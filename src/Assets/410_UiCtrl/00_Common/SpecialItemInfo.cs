using UnityEngine;

/// <summary>
/// Empty component with no start or per-frame behaviour.
/// </summary>
public class SpecialItemInfo : MonoBehaviour
{
	/// <summary>
	/// Use for initialization
	/// </summary>
	void Start()
	{
	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
	}
}
