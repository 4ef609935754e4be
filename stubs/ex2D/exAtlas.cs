// Stands in for the ex2D sprite plug-in: an atlas, a list of named elements (no texture is packed).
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

	public int GetIndexByName(string name) { return elements.FindIndex(e => e.name == name); }
	public Element GetElementByGUID(string guid) { return elements.Find(e => e.guid == guid); }

	public string GetGUIDByName(string name)
	{
		int i = GetIndexByName(name);
		return i < 0 ? null : elements[i].guid;
	}
}
