/*
 * Response model holding the list of sound asset bundles to download.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserAssetListModel : BaseModel<UserAssetListModel> {
	public List<AssetBundleModel> downloadSoundList;
}
