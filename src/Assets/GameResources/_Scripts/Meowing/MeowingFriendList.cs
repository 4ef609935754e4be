using UnityEngine;

public class MeowingFriendList : MonoBehaviour {
	//レベルテキスト.
	[SerializeField] private TextMeshHelper m_Lv;
	//を名前テキスト.
	[SerializeField] private TextMeshHelper m_IslandName;

	//花友達からもらったデータ.
	private FriendListInfoModel m_FriendModel;
	
	/// <summary>
	/// 基本情報の設定.
	/// </summary>
	public void SetParam(FriendListInfoModel model) {
		// Store the model first: InitObject reads friendDetail from it straight away.
		m_FriendModel = model;
		InitObject();

	}

	/// <summary>
	/// オブジェクトの初期化.
	/// </summary>
	private void InitObject() {
		ButtonManager bm = this.GetComponent<ButtonManager>();
		// Button callbacks go to the SearchMeowingDialog found among the parents, so this row must
		// be placed under that dialog.
		bm.CallBackClass = this.gameObject.GetComponentInParents<SearchMeowingDialog>().gameObject;
		//テキストのセット
		m_Lv.SetText(m_FriendModel.friendDetail.lv.ToString());
		m_IslandName.SetText(m_FriendModel.friendDetail.name);
	}

	/// <summary>
	/// Gets the friend model.
	/// </summary>
	/// <value>The friend model.</value>
	public FriendListInfoModel FriendModel {
		get {
			return m_FriendModel;
		}
	}
}
