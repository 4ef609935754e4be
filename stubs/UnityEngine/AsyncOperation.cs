// Stands in for the Unity engine: a load done in the background, which a coroutine can wait for.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Only 0 or 1 here; Unity reports the progress in between.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
	}
}
