// Stands in for the Unity engine: GUILayoutOption, a size given to a laid-out control.
namespace UnityEngine
{
	public class GUILayoutOption
	{
	}
}
