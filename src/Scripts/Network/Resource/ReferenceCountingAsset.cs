/*
 * Wraps a loaded object with a reference count kept by AddRef and Release, which ResourceHolder
 * calls. IsZeroRefCount tells the owner when Unload may run. Interlocked keeps increments and
 * decrements from different threads from being lost.
 */
using UnityEngine;
using System.Threading;

/// <summary>
/// 参照数を数えるリソース。参照数が0になるとResourceManagerが解放する。
/// </summary>
public class ReferenceCountingAsset
{
	private Object m_Resource;
	private int m_RefCount;

	public int Version;

	public Object Resource
	{
		get
		{
			AssetBundle bundle = m_Resource as AssetBundle;
			// For an asset bundle with a mainAsset, callers get that asset instead of the bundle.
			return (bundle != null && bundle.mainAsset != null) ? bundle.mainAsset : m_Resource;
		}
	}

	public void SetResource(Object resource)
	{
		m_Resource = resource;
	}

	public void AddRef()
	{
		Interlocked.Increment(ref m_RefCount);
	}

	public void Release()
	{
		Interlocked.Decrement(ref m_RefCount);
	}

	public bool IsZeroRefCount()
	{
		// Uses <= so a count driven below zero still reads as free.
		return m_RefCount <= 0;
	}

	public void Unload()
	{
		AssetBundle bundle = m_Resource as AssetBundle;
		if (bundle != null)
		{
			// Unload(false) frees the bundle but keeps objects already loaded from it.
			bundle.Unload(false);
		}
		m_Resource = null;
	}
}
