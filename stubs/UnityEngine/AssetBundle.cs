// Stands in for the Unity engine: a bundle of assets; bundles cannot be read here, so a bundle holds no assets but a sound's:
// a bundle named as the game names its sounds (BGM…, SE…, JIN…) holds a blank clip of its name.
namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		static readonly string[] s_Sounds = { "BGM", "SE", "JIN" };
		Object m_MainAsset;

		public Object mainAsset
		{
			get
			{
				if (m_MainAsset == null && System.Array.Exists(s_Sounds, s => name.StartsWith(s) && name.Length > s.Length && (char.IsDigit(name[s.Length]) || name[s.Length] == '_')))
					m_MainAsset = AudioClip.Blank(name);
				return m_MainAsset;
			}
		}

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
