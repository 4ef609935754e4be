/*
 * Response carrying a list of asset name strings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AssetsModel : BaseModel<UserMyModel> {
	public List<string> assets;
}
