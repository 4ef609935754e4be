/*
 * A single shared holder for two load-request delegates that another component fills in. Until
 * they are assigned, calling them throws NullReferenceException.
 */
using System;
using PRIORITY = DynamicAtlas.ResourceLoader.PRIORITY;

/// <summary>
/// ResourceManagerへの読み込み要求の窓口。ResourceManagerSetterが関数をセットする。
/// </summary>
public class ResourceManagerHandler
{
	private static ResourceManagerHandler sInstance = new ResourceManagerHandler();

	public Func<string, int, PRIORITY, Action<ResourceHolder>, Action<bool>, bool> m_RequestLoad;

	public Func<string, PRIORITY, bool> m_SetPriority;

	public static ResourceManagerHandler GetInstance()
	{
		return sInstance;
	}
}
