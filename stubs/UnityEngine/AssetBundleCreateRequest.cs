// Stands in for the Unity engine: the making of an AssetBundle from bytes.
namespace UnityEngine
{
	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}
}
