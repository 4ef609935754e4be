// Stands in for the Unity engine: finding a type by its name and the name of its assembly.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class Types
	{
		public static Type GetType(string typeName, string assemblyName)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if (a.GetName().Name == assemblyName) return a.GetType(typeName);
			return null;
		}
	}
}
