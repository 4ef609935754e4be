/// <summary>
/// A singleton that tracks an explorer point event in m_SaveData: the event key, how many additions
/// were made, the point total and a present counter. ChangeToPoint converts dug ores to points and
/// AddPoint adds them. IsReachToAchievement then tells whether that addition crossed one of the
/// event's target thresholds.
/// </summary>
public class ExplorerPointEventController
{
	private static ExplorerPointEventController m_Instance = null;

	private const int SILVER_POINT		= 1;
	private const int GOLD_POINT		= 2;
	private const int DIAMOND_POINT		= 10;

	private ExplorerPointEventController(){}

	// イベント中のデーター
	public ExplorerPointEventSaveModel m_SaveData	= new ExplorerPointEventSaveModel();

	public static ExplorerPointEventController I
	{
		get { return GetInstance(); }
	}

	private static ExplorerPointEventController GetInstance()
	{
		if(m_Instance == null)
		{
			m_Instance = new ExplorerPointEventController();
		}
		return m_Instance;
	}

	// 新規イベントかのチェック
	public bool IsNewEvent(string key)
	{
		if(string.IsNullOrEmpty(key))
		{
			return false;
		}
		// Any stored key that differs from the given one, including a stored null, marks a new
		// event.
		return m_SaveData.key != key;
	}

	// 初期化
	public void Initialize(string key)
	{
		// keyの更新
		m_SaveData.key			= key;
		// データー初期化
		m_SaveData.count		= 0;
		m_SaveData.point		= 0;
		m_SaveData.presentNum	= 0;
		// イベント有効化
		EventObjectsController.I.EnableBoardAction();
		EventObjectsController.I.ShowBalloon();
	}

	// 点数追加
	public void AddPoint(string key, int point)
	{
		// キーの失効チェック
		if(string.IsNullOrEmpty(key))
		{
			return;
		}

		// count rises by one per call, not per ore.
		m_SaveData.count++;
		m_SaveData.point += point;
	}

	// 今回発掘したものでイベントのプレゼントが貰える条件になったか
	public bool IsReachToAchievement(int point)
	{
		// セーブデーターの点数
		int					currentPoint	= m_SaveData.point;
		// セーブデーターの点数から今回発掘したものの分を引いて直前の点数を出す。
		int					prevPoint		= m_SaveData.point - point;
		int[]				targets			= EventController.EXPLORER_POINT_EVENT.targets;
		// Must run after AddPoint with the same point. For example, with targets 50 and 100, a
		// total of 45 and 12 added: current is 57 and previous is 45, and 45 < 50 <= 57 gives
		// true.
		for(int i=0; i<targets.Length; ++i)
		{
			// 直前の点数がイベントのプレゼントが貰える条件より低く、
			// 今回の点数がイベントのプレゼントが貰える条件より高い場合、
			// この条件に当てはまる
			if(prevPoint < targets[i] && targets[i] <= currentPoint)
			{
				return true;
			}
		}
		return false;
	}

	public int ChangeToPoint(System.Collections.Generic.Dictionary<ItemList, int> ores)
	{
		int		point	= 0;

		// Any item other than the three ores adds nothing; for example, four silver and two gold
		// give 4 + 4 = 8.
		foreach(var key in ores){
			switch(key.Key)
			{
			case ItemList.EXPLORERSILVER:
				point += SILVER_POINT * key.Value;
				break;
			case ItemList.EXPLORERGOLD:
				point += GOLD_POINT * key.Value;
				break;
			case ItemList.EXPLORERDIAMOND:
				point += DIAMOND_POINT * key.Value;
				break;
			default:
				break;
			}
		}
		return point;
	}
}
