/*
 * Response naming one asset bundle together with its integer version.
 */
using System;

[Serializable]
public class AssetBundleModel : BaseModel<AssetBundleModel> {
	public string name;
	public int version;
}
