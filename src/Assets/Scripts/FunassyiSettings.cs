/*
 * Supplies constants, voice-clip picks, revisit timings and drop parameters for one event through
 * a single lazily created instance reached via I. Each rate or count property reads
 * FunassyiParameterModel when its IsEnable is true, and otherwise returns a fixed number or a
 * FunassyiParameterBase list. The four Lot methods turn such a list into a weighted lookup table
 * on first use, cache it and draw one entry at random. ClearCache discards those tables and the
 * term table so later calls rebuild them. A mole counter is kept through PrefsAccessor for each
 * date and six-hour block of the local day.
 */
using System.Collections.Generic;

public class FunassyiSettings {

	private const int EVENT_ID = 1;
	private const string EVENT_NAME = "Funassy";

	public const int MAX_VISITOR_COUNT = 1;
	public const int ENABLE_LEVEL = 27;
	public const int MAX_SKIP_COUT = 12;
	/// <summary>
	/// Base revisit time after a farewell, 65 × 60 = 3900; GetByeByeTime takes SHORT_TIME (5 × 60 =
	/// 300) off it for each skip earned and also uses 300 as its floor.
	/// </summary>
	public const int DEFAULT_REVISIT_TIME_BYEBYE = 60 * 65;
	/// <summary>
	/// Base revisit time after a cleared order, 60 × 60 = 3600; GetClearTime floors it at
	/// MIN_REVISIT_TIME_CLEAR, which is 3.
	/// </summary>
	public const int DEFAULT_REVISIT_TIME_CLEAR = 60 * 60;
	public const int MIN_REVISIT_TIME_BYEBYE = 60 * 5;
	public const int MIN_REVISIT_TIME_CLEAR = 60 * 0 + 3;

	public const int SHORT_TIME = 60 * 5;

	public const float COIN_INCREASE_MAX_RATE = 1.74f;
	public const float COIN_INCREASE_MIN_RATE = 1.74f;

	/// <summary>
	/// Each Lot cache maps keys 0..N-1 to an (item, quantity) pair, with each DropPerItem repeated
	/// Per times; null means not built yet.
	/// </summary>
	private Dictionary<int, Pair<ItemList, int>> m_CachePearTreeBearPearFunassyiLot;
	private Dictionary<int, Pair<ItemList, int>> m_CacheFunassyiMoleDropPearFunassyiLot;
	private Dictionary<int, Pair<ItemList, int>> m_CacheFunassyiBigMoleDropPearFunassyiLot;
	private Dictionary<int, Pair<ItemList, int>> m_CacheOrderPearFunassyiLot;
	private Dictionary<int, string> m_CacheTerm;

	private FunassyiSettings() {
	}

	/// <summary>
	/// Created on the first read of I; the private constructor leaves GetInstance as the only way
	/// to make one.
	/// </summary>
	private static FunassyiSettings m_Instance = null;
	/// <summary>
	/// Seventeen decoration kinds; owning, boxing or placing each distinct one adds one to
	/// GetPearDecoCount, which GetEnableSkipCount caps at MAX_SKIP_COUT (12).
	/// </summary>
	private static readonly HashSet<ItemList> PearDecoparts = new HashSet<ItemList> {
		ItemList.FUNASSYIHOUSE,
		ItemList.FUNASSYIDOME,
		ItemList.FUNASSYISTAGE,
		ItemList.FUNASSYIBALLOON,
		ItemList.FUNASSYIARCH,
		ItemList.FUNASSYIFOUNTAIN,
		ItemList.FUNASSYITABLE,
		ItemList.FUNASSYICHAIR,
		ItemList.FUNASSYITRAMPOLINE,
		ItemList.FUNASSYITRAMPOLINE2,
		ItemList.FUNASSYICUSHION,
		ItemList.FUNASSYIDOLL,
		ItemList.FUNASSYIPEAR2,
		ItemList.FUNASSYIPARTYTABLE,
		ItemList.FUNASSYICLUSH,
		ItemList.FUNASSYICOOL,
		ItemList.FUNASSYISTAND,
	};

	public static FunassyiSettings I {
		get {
			return GetInstance();
		}
	}

	private static FunassyiSettings GetInstance() {
		if (null == m_Instance) {
			m_Instance = new FunassyiSettings();
		}

		return m_Instance;
	}

	public string GetEventName() {
		return EVENT_NAME;
	}

	public int GetEventID() {
		return EVENT_ID;
	}

	public SoundManager.SE GetSEOpenOrderDialog() {
		// Random.value falls into four bands of 0.25, giving each clip an equal chance; a value of
		// exactly 1 lands in the last band.
		float rand = UnityEngine.Random.value;
		if (rand < 0.25f) {
			return SoundManager.SE.Funassyi01;
		} else if (rand < 0.50f) {
			return SoundManager.SE.Funassyi07;
		} else if (rand < 0.75f) {
			return SoundManager.SE.Funassyi21;
		} else {
			return SoundManager.SE.Funassyi23;
		}
	}

	public SoundManager.SE GetSEClearOrder() {
		return SoundManager.SE.Funassyi16;
	}

	public SoundManager.SE GetSEByeByeOrder() {
		float rand = UnityEngine.Random.value;
		if (rand < 0.5f) {
			return SoundManager.SE.Funassyi19;
		} else {
			return SoundManager.SE.Funassyi26;
		}
	}

	public SoundManager.SE GetSESkipTime() {
		return SoundManager.SE.Funassyi18;
	}

	public SoundManager.SE GetTapSEInOrderDialog() {
		float rand = UnityEngine.Random.value;
		if (rand < 0.5f) {
			return SoundManager.SE.Funassyi01;
		} else {
			return SoundManager.SE.Funassyi09;
		}
	}

	public SoundManager.SE GetTapSEOutOrderDialog() {
		return SoundManager.SE.Funassyi20;
	}

	public SoundManager.SE GetSEJumping() {
		return SoundManager.SE.Funassyi02;
	}

	public SoundManager.SE GetSEHeadBanging1() {
		return SoundManager.SE.Funassyi01;
	}

	public SoundManager.SE GetSEHeadBanging2() {
		return SoundManager.SE.Funassyi03;
	}

	public int GetByeByeTime() {
		// Worked: with 5 skips, 3900 − 300 × 5 = 2400; with the full 12, 3900 − 3600 = 300, which
		// equals the floor, so the result never drops below 300.
		return UnityEngine.Mathf.Max(DEFAULT_REVISIT_TIME_BYEBYE - SHORT_TIME * this.GetEnableSkipCount(), SHORT_TIME);
	}

	public int GetClearTime() {
		// Worked: with 11 skips, 3600 − 3300 = 300; with 12 the difference is 0 and the floor of 3
		// is returned.
		return UnityEngine.Mathf.Max(DEFAULT_REVISIT_TIME_CLEAR - SHORT_TIME * this.GetEnableSkipCount(), MIN_REVISIT_TIME_CLEAR);
	}

	public int GetEnableSkipCount() {
		return UnityEngine.Mathf.Min(MAX_SKIP_COUT, this.GetPearDecoCount());
	}

	/// <summary>
	/// Walks the set once, so a kind that is held, boxed and placed all at once still adds only
	/// one.
	/// </summary>
	private int GetPearDecoCount() {
		var count = 0;
		foreach (var item in PearDecoparts) {
			if (0 < PlayerController.GetItemCount(item) ||
			    0 < PlayerController.GetCountInBox(item) ||
			    MapController.IsSetUp(item)) {
				count++;
			}
		}

		return count;
	}

	public void ClearCache() {
		// Only nulls the tables; the Lot methods and GetTerm rebuild them on their next call from
		// the parameters current at that moment.
		m_CachePearTreeBearPearFunassyiLot = null;
		m_CacheFunassyiMoleDropPearFunassyiLot = null;
		m_CacheFunassyiBigMoleDropPearFunassyiLot = null;
		m_CacheOrderPearFunassyiLot = null;
		m_CacheTerm = null;
	}

	public static float PEARTREE_BEAR_PEARFUNASSYI_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.PEARTREE_BEAR_PEARFUNASSYI_RATE;
			} else {
				return 0f;
			}
		}
	}
	public static List<DropPerItem> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;
			} else {
				return FunassyiParameterBase.PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;
			}
		}
	}

	public static float FUNASSYIMOLE_APPER_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIMOLE_APPER_RATE;
			} else {
				return 0f;
			}
		}
	}
	/// <summary>
	/// Term length in minutes, 6 × 60 = 360, which cuts the day into terms 0 to 3 in GetTerm;
	/// unlike its neighbours it ignores FunassyiParameterModel.
	/// </summary>
	public static int FUNASSYIMOLE_TERM_OF_MIN {
		get {
			return 60 * 6;
		}
	}
	/// <summary>
	/// When the model is disabled these fall back to 1, 3, 60 × 3 = 180 and 0.1, while the appear
	/// rates fall back to 0.
	/// </summary>
	public static int MAX_FUNASSYIMOLE_COUNT {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.MAX_FUNASSYIMOLE_COUNT;
			} else {
				return 1;
			}
		}
	}
	public static int MAX_FUNASSYIMOLE_COUNT_IN_TERM {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.MAX_FUNASSYIMOLE_COUNT_IN_TERM;
			} else {
				return 3;
			}
		}
	}
	public static int FUNASSYIMOLE_REAPPER_TIME {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIMOLE_REAPPER_TIME;
			} else {
				return 60 * 3;
			}
		}
	}
	public static float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;
			} else {
				return 0.1f;
			}
		}
	}
	public static List<DropPerItem> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
			} else {
				return FunassyiParameterBase.FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
			}
		}
	}
	
	public static float FUNASSYIBIGMOLE_APPER_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIBIGMOLE_APPER_RATE;
			} else {
				return 0f;
			}
		}
	}
	public static int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;
			} else {
				return 10;
			}
		}
	}
	public static int FUNASSYIBIGMOLE_MAX_COUNT {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIBIGMOLE_MAX_COUNT;
			} else {
				return 5;
			}
		}
	}
	public static List<DropPerItem> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
			} else {
				return FunassyiParameterBase.FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
			}
		}
	}

	/// <summary>
	/// A fallback of 1 makes the Random.value &lt; rate test in SetPearFunassyi pass unless
	/// Random.value returns exactly 1.
	/// </summary>
	public static float ORDER_PEARFUNASSYI_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.ORDER_PEARFUNASSYI_RATE;
			} else {
				return 1f;
			}
		}
	}

	public static List<DropPerItem> ORDER_PEARFUNASSYI_TYPE_RATE {
		get {
			if (FunassyiParameterModel.IsEnable) {
				return FunassyiParameterModel.ORDER_PEARFUNASSYI_TYPE_RATE;
			} else {
				return FunassyiParameterBase.ORDER_PEARFUNASSYI_TYPE_RATE;
			}
		}
	}



	/// <summary>
	/// Builds the table once, so parameter changes apply only after ClearCache. Worked: A with Per
	/// 3 and Qua 1, then B with Per 1 and Qua 5, gives keys 0–2 → (A, 1) and key 3 → (B, 5). The
	/// integer Random.Range(0, 4) excludes 4, so A comes 3 times in 4. The list must yield at least
	/// one entry, because an empty table makes Random.Range(0, 0) return 0 and the key-0 lookup
	/// throw.
	/// </summary>
	public Pair<ItemList, int> LotPearTreeBearPearFunassyi() {
		if (null == m_CachePearTreeBearPearFunassyiLot) {
			m_CachePearTreeBearPearFunassyiLot = new Dictionary<int, Pair<ItemList, int>>();
            
			int index = 0;
			foreach (DropPerItem item in PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE) {
				for (int i = 0; i < item.Per; i++) {
					m_CachePearTreeBearPearFunassyiLot.Add(index, new Pair<ItemList, int>(item.Item, item.Qua));
					index++;
				}
			}
		}

		return m_CachePearTreeBearPearFunassyiLot[UnityEngine.Random.Range(0, m_CachePearTreeBearPearFunassyiLot.Count)];
	}

	/// <summary>
	/// Same build-once, uniform-draw scheme, fed by the mole drop list.
	/// </summary>
	public Pair<ItemList, int> LotFunassyiMoleDropPearFunassyi() {
		if (null == m_CacheFunassyiMoleDropPearFunassyiLot) {
			m_CacheFunassyiMoleDropPearFunassyiLot = new Dictionary<int, Pair<ItemList, int>>();
            
			int index = 0;
			foreach (DropPerItem item in FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE) {
				for (int i = 0; i < item.Per; i++) {
					m_CacheFunassyiMoleDropPearFunassyiLot.Add(index, new Pair<ItemList, int>(item.Item, item.Qua));
					index++;
				}
			}
		}

		return m_CacheFunassyiMoleDropPearFunassyiLot[UnityEngine.Random.Range(0, m_CacheFunassyiMoleDropPearFunassyiLot.Count)];
	}

	public Pair<ItemList, int> LotFunassyiBigMoleDropPearFunassyi() {
		if (null == m_CacheFunassyiBigMoleDropPearFunassyiLot) {
			m_CacheFunassyiBigMoleDropPearFunassyiLot = new Dictionary<int, Pair<ItemList, int>>();
            
			int index = 0;
			foreach (DropPerItem item in FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE) {
				for (int i = 0; i < item.Per; i++) {
					m_CacheFunassyiBigMoleDropPearFunassyiLot.Add(index, new Pair<ItemList, int>(item.Item, item.Qua));
					index++;
				}
			}
		}

		return m_CacheFunassyiBigMoleDropPearFunassyiLot[UnityEngine.Random.Range(0, m_CacheFunassyiBigMoleDropPearFunassyiLot.Count)];
	}

	/// <summary>
	/// Same scheme, fed by ORDER_PEARFUNASSYI_TYPE_RATE; SetPearFunassyi draws from it.
	/// </summary>
	public Pair<ItemList, int> LotOrderPearFunassyi() {
		if (null == m_CacheOrderPearFunassyiLot) {
			m_CacheOrderPearFunassyiLot = new Dictionary<int, Pair<ItemList, int>>();
            
			int index = 0;
			foreach (DropPerItem item in ORDER_PEARFUNASSYI_TYPE_RATE) {
				for (int i = 0; i < item.Per; i++) {
					m_CacheOrderPearFunassyiLot.Add(index, new Pair<ItemList, int>(item.Item, item.Qua));
					index++;
				}
			}
		}

		return m_CacheOrderPearFunassyiLot[UnityEngine.Random.Range(0, m_CacheOrderPearFunassyiLot.Count)];
	}

	/// <summary>
	/// Returns the current term as a string. Worked: 14:30 is minute 870, and 870 / 360 = 2 in
	/// integer division, so the result is "2"; minutes 0–359 give "0".
	/// </summary>
	private string GetTerm() {
		if (null == m_CacheTerm) {
			m_CacheTerm = new Dictionary<int, string>();
			for (int hour = 0; hour < 24; hour++) {
				for (int min = 0; min < 60; min++) {
					var hourMin = (hour * 60) + min;
					m_CacheTerm.Add(hourMin, (hourMin /  FUNASSYIMOLE_TERM_OF_MIN).ToString());
				}
			}
		}
		
		var now = System.DateTime.Now;
		// "HH" is the 24-hour clock, so the key stays in 0..1439 and always exists in the table.
		int nowHour = int.Parse(now.ToString("HH"));
		int nowMin = int.Parse(now.ToString("mm"));
		
		return m_CacheTerm[(nowHour * 60) + nowMin];
	}

	private string GetDate() {
		var now = System.DateTime.Now;
		return now.ToString("yyyyMMdd");
	}

	public int GetFunassyiMoleDayCount() {
		// The key is the eight-digit date followed by the term digit. When it differs from the
		// stored one, the new date and term are saved and the count is reset to 0 before it is
		// read, so the count belongs to the current term of the current day.
		string key = this.GetDate() + this.GetTerm();
		if (key != PrefsAccessor.GetFunassyiMoleTerm()) {
			PrefsAccessor.SetFunassyiMoleTerm(this.GetDate(), this.GetTerm());
			PrefsAccessor.SetFunassyiMoleCount(0);
		}
		return PrefsAccessor.GetFunassyiMoleCount();
	}

	public void SetFunassyiMoleTermCount(int count) {
		// Runs the same rollover first, so the given count is written under the current term.
		string key = this.GetDate() + this.GetTerm();
		if (key != PrefsAccessor.GetFunassyiMoleTerm()) {
			PrefsAccessor.SetFunassyiMoleTerm(this.GetDate(), this.GetTerm());
			PrefsAccessor.SetFunassyiMoleCount(0);
		}
		PrefsAccessor.SetFunassyiMoleCount(count);
	}
}
