// Stands in for the Unity engine: a bundle of assets; bundles cannot be read here, so it holds none.
namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }

		public Object Load(string name) { return null; }

		public void Unload(bool unloadAllLoadedObjects) { Engine.DestroyNow(this); }

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.assetBundle = new AssetBundle();
			request.m_Done = true;
			return request;
		}
	}
}
