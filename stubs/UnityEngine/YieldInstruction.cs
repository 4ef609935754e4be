// Stands in for the Unity engine: what a coroutine can yield to wait.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
