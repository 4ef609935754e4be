// Stands in for the Unity engine: layer names and numbers; unknown names get the free layers from 8 on.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string layerName)
		{
			int layer = s_Names.IndexOf(layerName);
			if (layer >= 0 || s_Names.Count >= 32) return layer;
			s_Names.Add(layerName);
			return s_Names.Count - 1;
		}
	}
}
