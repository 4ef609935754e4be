// Stands in for the ex2D sprite plug-in: an atlas, a list of named elements (no texture is packed).
// A blank atlas (art not here: no element given) answers any name asked with a blank element of that name.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : Object
{
	public class Element
	{
		public string name;
		public string guid;
		public Rect coords;
		public float width;
		public float height;
	}

	public List<Element> elements = new List<Element>();
	public Material material;
	public Texture2D touchTexture;
	public bool dynamic;
	[System.NonSerialized] int m_Answered;

	public int GetIndexByName(string name)
	{
		int i = elements.FindIndex(e => e.name == name);
		if (i >= 0 || elements.Count != m_Answered) return i;
		elements.Add(new Element { name = name, guid = name });
		return m_Answered++;
	}

	public Element GetElementByGUID(string guid) { return elements.Find(e => e.guid == guid); }

	public string GetGUIDByName(string name)
	{
		int i = GetIndexByName(name);
		return i < 0 ? null : elements[i].guid;
	}
}
