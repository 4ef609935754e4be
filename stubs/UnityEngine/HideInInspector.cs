// Stands in for the Unity engine: the HideInInspector attribute, which marks code for the editor and changes nothing here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class HideInInspector : Attribute
	{
	}
}
