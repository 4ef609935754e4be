/*
 * On Awake, builds the island icon shown with the fireworks: a copy of the prefab is placed at the
 * locator's origin at 0.6 scale and set up with a dummy island model. The dummy has user ID 0, an
 * empty name and address, level 1, both extension levels at their max constants of 5, and
 * fireworks switched on with type 0 and limit int.MaxValue.
 */
using UnityEngine;

public class Tutorial_Fireworks : MonoBehaviour
{
	//--------------------------------------------------
	//定数
	const int EXTEND_FIELD_MAX_LV = 5;
	const int SHOP_MAX_LV = 5;

	[SerializeField] FriendIslandIcon m_FriendIslandIcon_Prefab;
	[SerializeField] Transform m_IslandIconLocater;

	FriendIslandIcon m_FriendIslandIcon;

	void Awake()
	{
		SetUpIslandIcon();
	}

	//花火チュートリアルで使用する島アイコンの生成
	void SetUpIslandIcon()
	{
		//花火と一緒に上がるアイコンを生成
		m_FriendIslandIcon = (FriendIslandIcon)Object.Instantiate( m_FriendIslandIcon_Prefab );

		//位置調整
		m_FriendIslandIcon.transform.parent = m_IslandIconLocater;
		m_FriendIslandIcon.transform.localPosition = Vector3.zero;
		m_FriendIslandIcon.transform.localScale = new Vector3( 0.6f, 0.6f, 1f );

		//FriendIslandIconの初期化
		m_FriendIslandIcon.Setup(
			null, CreateDummyIsland(),
			true,
			Vector2.one,
			false, true, true
		);

		m_FriendIslandIcon.gameObject.SetActive( true );
	}

	//ダミーの島情報を作成
	FriendListInfoModel CreateDummyIsland()
	{
		FriendListInfoModel dummy = new FriendListInfoModel();

		//詳細情報の初期化
		dummy.friendDetail = new FriendListDetailModel();
		dummy.friendDetail.userId = 0;
		dummy.friendDetail.name = string.Empty;
		dummy.friendDetail.likeCount = 0;
		dummy.friendDetail.lv = 1;
		dummy.friendDetail.extendFieldLv = EXTEND_FIELD_MAX_LV;
		dummy.friendDetail.shopLv = SHOP_MAX_LV;
		dummy.friendDetail.address = string.Empty;

		//花火情報の初期化
		dummy.fireworks = new FireworksInfoModel();
		dummy.fireworks.on = true;
		dummy.fireworks.typeId = 0;
		dummy.fireworks.limit = int.MaxValue;

		return dummy;
	}
}
