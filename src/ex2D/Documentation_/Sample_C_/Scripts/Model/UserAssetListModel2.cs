/*
 * Response model holding the list of texture asset bundles to download.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserAssetListModel2 : BaseModel<UserAssetListModel2> {
	public List<AssetBundleModel> downloadTextureList;
}
