/*
 * Holds one reference on a ReferenceCountingAsset from construction until the holder is finalized.
 */
using UnityEngine;

/// <summary>
/// リソースを使う間、その参照を一つ持つ
/// </summary>
public class ResourceHolder
{
	private ReferenceCountingAsset m_Asset;

	public ResourceHolder(ReferenceCountingAsset asset)
	{
		m_Asset = asset;
		m_Asset.AddRef();
	}

	~ResourceHolder()
	{
		// Finalizers run at a time the garbage collector picks, so this release can come long
		// after last use.
		m_Asset.Release();
	}

	public Object Resource
	{
		get { return m_Asset.Resource; }
	}
}
