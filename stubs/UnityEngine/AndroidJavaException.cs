// Stands in for the Unity engine: an exception thrown by Java code on the device.
using System;

namespace UnityEngine
{
	public sealed class AndroidJavaException : Exception
	{
	}
}
