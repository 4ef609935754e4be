// Stands in for the Unity engine: the ExecuteInEditMode attribute, which marks code for the editor and changes nothing here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
