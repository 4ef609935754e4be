// Stands in for the ex2D sprite plug-in: a sprite showing one element of an atlas; dynamic atlases "load" at once.
using System;
using UnityEngine;

public class exSprite : exSpriteBase
{
	public exAtlas atlas;
	public int index = -1;
	public bool dynamicAtlasAutoLoad = true;
	public bool loadAsync;
	bool m_Loaded;

	exAtlas.Element element { get { return atlas != null && index >= 0 && index < atlas.elements.Count ? atlas.elements[index] : null; } }
	public string textureName { get { return element != null ? element.name : ""; } }
	public string textureGUID { get { return element != null ? element.guid : ""; } }

	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset = true)
	{
		this.atlas = atlas;
		this.index = index;
		m_Loaded = dynamicAtlasAutoLoad;
		if (element != null) { width = element.width; height = element.height; }
	}

	public void SetSprite(exAtlas atlas, string guid, bool useTextureOffset = true)
	{
		SetSprite(atlas, atlas.elements.FindIndex(e => e.guid == guid), useTextureOffset);
	}

	public bool IsDynamicAtlas() { return atlas != null && atlas.dynamic; }
	public void LoadDynamicSprite() { m_Loaded = true; }
	public void LoadDynamicSprite<T>(T priority) where T : Enum { m_Loaded = true; }
	public void SetDynamicSpritePriority() { }
	public bool IsLoadComplete() { return m_Loaded || !IsDynamicAtlas(); }
	public void CancelLoad() { m_Loaded = false; }
	public void OnPreRender() { }
}
