/*
 * Layout of the saved game. SaveDataModel has one sub-model per game system, and UserModel and
 * MapModel describe the player profile and the island map. Every field is public and set inline,
 * so a newly constructed SaveDataModel has a default object in every sub-model slot rather than
 * null. Times are stored as strings with "0" as the default.
 */
using System;
using System.Collections.Generic;

// 保存するデータ
[Serializable]
public class SaveDataModel {
	public bool quitForceDisposition = false;
	public int version = 0;
	public UserModel user = new UserModel();
	public MapModel map = new MapModel();
	public OrderShopModel ordershop = new OrderShopModel();
	public AkindoShopModel akindoshop = new AkindoShopModel();
	public FieldModel field = new FieldModel();
	public FlowerBedModel flowerBed = new FlowerBedModel();
	public AnimalModel animal = new AnimalModel();
	public AnimalShedModel animalShed = new AnimalShedModel();
	public FacilityModel facility = new FacilityModel();
	public TreeModel tree = new TreeModel();
	public ObjectModel obj = new ObjectModel();
	public RockStarModel rockstar = new RockStarModel();
	public TutorialModel tutorial = new TutorialModel();
	public PresentModel present = new PresentModel();
	public NewsModel news = new NewsModel();
	public FriendIslandModel friendIsland = new FriendIslandModel();
	public FishingModel fishing = new FishingModel();
	public AchievementSaveData achievement = new AchievementSaveData();
	public GameServiceModel gameService = new GameServiceModel();
	public EventCurrencyModel eventCurrency = new EventCurrencyModel();
	public NewEventCurrencyModel newEventCurrency = new NewEventCurrencyModel();
	public FlowerPointEventSaveModel flowerPointEvent = new FlowerPointEventSaveModel();
	public ExplorerPointEventSaveModel explorerPointEvent = new ExplorerPointEventSaveModel();
	public EventObjectsSaveModel eventObjects = new EventObjectsSaveModel();
	public ExplorerModel explorer = new ExplorerModel();
	public FunctionNoteSaveModel functionNote = new FunctionNoteSaveModel();

}

[Serializable]
public class UserModel {
	public int id = 0;
	public int lv = 0;
	public int money = 0;
	public int all_use_money = 0;
	public int all_get_money = 0;
	public int exp = 0;
	public int next_exp = 0;
	public int all_cat = 0;
	public string name = string.Empty;
	/// <summary>
	/// Fixed at 1360 slots indexed by item id, so any index outside 0–1359 throws.
	/// </summary>
	public int[] itemcount = new int[1360]; // アイテム[0]:ルビー/[1]:コイン/[2]:お米
	//更新日付.
	public string delta_time = "0";
	//スタートロック作成時間.
	public string starrock_create_time = "0";
}

[Serializable]
public class MapGridsSaveData {
	public List<int> mapIdAndExtended = new List<int>(); // マップID/拡張フィールドかどうか【※ mapIdAndExtended[index] / 3]で、取得可能】
	public List<int> tilemapIdAndExtended = new List<int>(); //タイルマップID/拡張フィールドかどうか【※ tilemapIdAndExtended[index] / 3]で、取得可能】
	public List<int> type = new List<int>(); // 土:0/花畑:1/柵有り花畑:2/動物小屋:3/施設:0
	public List<int> tiletype = new List<int>(); // 上にあるタイルの種別
}

[Serializable]
public class MapModel
{
	/// <summary>
	/// Starts as an empty array, not null, so it can be iterated before any grid is loaded.
	/// </summary>
	public MapGridController[] grid = new MapGridController[0];
	public List<int> extend_area = new List<int>(); // 拡張フィールドの解放状態.
	/// <summary>
	/// Stored as strings, like the bridge and staircase times below, which default to "0".
	/// </summary>
	public List<string> extend_time = new List<string>();// 拡張フィールドの解放時間.
	public string extend_bridge_time = "0"; //拡張橋の解放時間.
	public string extend_staircase_time = "0";// 拡張階段の解放時間.

	/// <summary>
	/// Created with its own empty lists, so a fresh save carries both grid and grid2.
	/// </summary>
	public MapGridsSaveData grid2 = new MapGridsSaveData();

}
