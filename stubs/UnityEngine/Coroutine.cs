// Stands in for the Unity engine: a running coroutine, which another coroutine can yield to wait for its end.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Routines = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_Frame;
		internal bool m_YieldedAtEnd, m_Done;
		internal float m_WakeTime;
	}
}
