// Stands in for the Unity engine: the SerializeField attribute, which marks code for the editor and changes nothing here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class SerializeField : Attribute
	{
	}
}
