/*
 * Runs the timed land-extension job for one signboard area. Each signboard owns five consecutive
 * extend IDs (signboard × 5 + 0..4), and a static list shared by every instance records which IDs
 * are finished. StartExtend charges the price from the tables indexed by GetNextExtendId, stores
 * the start time and spawns worker cats through a coroutine. Update then polls LoopExtend until
 * the elapsed time exceeds the table duration, and FinishExtend (also reached through SkipTime)
 * records the ID, updates achievements and calls ResetExtendField. ResetExtendField opens the map
 * area and refreshes bushes and the sign, whose position is offset from the one captured in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExtendFieldManager : MonoBehaviour
{
    /// <summary>
    /// Highest bush index SetVisibleBush scans, inclusive; the per-ID tables below hold 35 entries,
    /// indices 0 to 34.
    /// </summary>
    private const int EXTEND_MAX_ID = 35;
    /// <summary>
    /// Extend IDs per signboard: signboard s owns IDs s*5 to s*5+4, e.g. signboard 2 owns 10 to 14.
    /// </summary>
    private const int EXTEND_MAX_NUM = 5;
    /// <summary>
    /// How many of a signboard's slots must finish before its sign hides: this value for signboards
    /// 0, 2 and 5, the next one for all others.
    /// </summary>
    private const int BUSH_LEFT_LINE_NUM = 5;
    private const int BUSH_RIGHT_LINE_NUM = 4;
    private const int HEIGHT_RIVER_LAND = 3;
    /// <summary>
    /// Walk-point counts GetLandHeight returns per signboard; signboard 4 gets none of these and
    /// falls to 0.
    /// </summary>
    private const int HEIGHT_1ST_LAND = 12;
    private const int HEIGHT_2ND_LAND = 15;
    private const int HEIGHT_3RD_LAND = 24;
    /// <summary>
    /// Slots of signboard 4: ID 20 is the bridge and ID 21 the staircase, used to index the level
    /// table and to decide when each counts as complete.
    /// </summary>
    private const int BRIDGE_INDEX = 20;
    private const int STAIRCASE_INDEX = 21;

    /// <summary>
    /// Price per extend ID, indexed by GetNextExtendId; e.g. signboard 1 with nothing finished
    /// reads entry 5, which is 5000.
    /// </summary>
    private int[] m_PriceList =
    {
        1000, 10000, 50000, 200000, 400000,
        5000, 30000, 100000, 300000, 500000,
        600000, 800000, 1000000, 2000000, 3000000,
        700000, 900000, 1500000, 2500000, 3000000,
        500000, 3000000, 1, 1, 1,
        1000000, 2000000, 3000000, 4000000, 5000000,
        1500000, 2500000, 3500000, 4500000, 1
    };
    
    /// <summary>
    /// Work duration per extend ID, compared against GameController.GetDiffTime of the start time,
    /// so it shares that method's units.
    /// </summary>
    private long[] m_TimeList =
    {
        60, 600, 3600, 21600, 64800,
        120, 1800, 10800, 43200, 86400,
        93600, 108000, 122400, 136800, 151200,
        100800, 115200, 129600, 144000, 158400,
        86400, 151200, 60, 60, 60,
        122400, 136800, 151200, 165600, 180000,
        129600, 144000, 158400, 172800, 187200
    };
    
    /// <summary>
    /// Player level needed per extend ID; GetUnlockLevel reads entries 20 and 21 directly for the
    /// bridge and staircase.
    /// </summary>
    private int[] m_LevelList =
    {
        10, 10, 10, 10, 10,
        10, 10, 10, 10, 10,
        30, 30, 30, 30, 30,
        30, 30, 30, 30, 30,
        20, 40, 999, 999, 999,
        40, 40, 40, 40, 40,
        40, 40, 40, 40, 40
    };

    // そのエリアが解放された際の出現ポイント
    private int[] m_WalkStartPointList =
    {
        8, 6, 4, 2, 0,
        21, 23, 25, 27, 29,
        398, 396, 394, 392, 390,
        411, 413, 415, 417, 419,
        3350, 3350, 3350, 3350, 3350,
        938, 936, 934, 932, 930, 
        951, 953, 955, 957, 959 
    };

    // 橋を新設したときのパーティクル発生場所
    private int[] m_BridgeMapId = { 374, 375, 404, 405, 434, 435 };

    // ネコの色
    private Color[] m_CatColor =
    {
        new Color( 1f, 0.91f, 0f, 1f ),
        new Color( 1f, 0.54f, 0.99f, 1f ),
        new Color( 0f, 0.78f, 1f, 1f ),
        new Color( 0.62f, 0.53f, 0.3f, 1f ),
        new Color( 0.9f, 0.82f, 0.24f, 1f ),
        new Color( 0.96f, 0.83f, 0.47f, 1f ),
        new Color( 1f, 0.51f, 0.73f, 1f ),
        new Color( 1f, 0.68f, 0.09f, 1f ),
        new Color( 0.84f, 1f, 0f, 1f ),
        new Color( 0.73f, 0.91f, 1f, 1f ),
        new Color( 0.69f, 0.63f, 0.95f, 1f ),
        new Color( 1f, 0.68f, 0.8f, 1f ),
        new Color( 0.95f, 1f, 0.09f, 1f ),
        new Color( 0.99f, 0.76f, 0.87f, 1f ),
        new Color( 0.71f, 0.93f, 1f, 1f ),
        new Color( 0.66f, 0.46f, 0.94f, 1f ),
        new Color( 1f, 0.92f, 0f, 1f )
    };

    public int m_CreateCount;
    /// <summary>
    /// Selects which five extend IDs this instance handles and which MapController.OpenArea method
    /// ResetExtendField calls; with value 4 the object name picks bridge or staircase.
    /// </summary>
    public int m_SignboardId;                     // 看板ID
    /// <summary>
    /// Set by Start, SetExtendStartTime and StartExtend, cleared by FinishExtend; while true,
    /// Update polls for completion.
    /// </summary>
    public bool m_IsExtending;                  // 増築中かどうか

    /// <summary>
    /// Optional: when unassigned, cats receive Vector3.zero as their turn position.
    /// </summary>
    public Transform m_TurnPoint;               // キャラクターが折り返す位置

    /// <summary>
    /// Extend IDs counted as cliff tops by GetExtendedCliffTop for the EXTEND_CLIFF_TOP
    /// achievement.
    /// </summary>
    private static int[]                            m_CliffTopExtendID = { 21, 25, 26, 27, 28, 29, 30, 31, 32, 33 };
    /// <summary>
    /// Static, so one list of finished extend IDs is shared by every manager instance; entries are
    /// appended in completion order, which matters because GetNextExtendId uses the last matching
    /// entry.
    /// </summary>
    public static List<int>                         m_ExtendedFieldIds = new List<int>();
    /// <summary>
    /// Local spawn position for worker cats; for the bridge and staircase only the first two cats
    /// use it (see _GetBeginPosition).
    /// </summary>
    public static readonly UnityEngine.Vector3      m_ExtendCharaCreatePoint = new Vector3( 5f, -40f, -40f);
    public static readonly Vector3                  m_BridgeCharaCreatePoint = new Vector3( 30f, -16f, -16f);
    public static readonly Vector3                  m_StaircaseCharaCreatePoint = new Vector3( 64f, 1f, 1f);

    // ネコ
    public GameObject m_ExtendCharacter;
    // 増築完了時に表示するエフェクト
    public GameObject m_ExtendParticle;
    // 橋が壊れた時のエフェクト
    public GameObject m_BrokenBridge;
    // 橋が完成した時のエフェクト
    public GameObject m_CompleteBridge;

    /// <summary>
    /// Time the current job began, as returned by GameController.GetNowTime; 0 means no job is
    /// running.
    /// </summary>
    private long m_ExtendStartTime;
    /// <summary>
    /// Captured once in Awake so SetVisibleKanban offsets the sign from a fixed origin instead of
    /// accumulating shifts over repeated calls.
    /// </summary>
    private Vector3 m_ThisDefaultPosition;
    public int m_CliffTopCount;


    /// <summary>
    /// オブジェクト初期化時処理。
    /// </summary>
    ///
    private void Awake()
    {
        m_ThisDefaultPosition = transform.localPosition;
    }

    /// <summary>
    /// 開始時処理。
    /// </summary>
    ///
    private void Start()
    {
        // 中断中データの取得
        if( m_ExtendStartTime != 0 )
        {
            // Restores the flag when a start time was set before Start ran, so Update keeps
            // checking for completion.
            m_IsExtending = true;
        }
    }

    /// <summary>
    /// 更新時処理。
    /// </summary>
    ///
    private void Update()
    {
        // 島に居るとき
        if( FriendIslandController.In() ){
            // No completion check runs while FriendIslandController.In() is true; since the start
            // time is kept, an overdue job finishes on the first frame after this stops returning
            // true.
            return;
        }

        // 増築中の場合
        if( m_IsExtending )
        {
            LoopExtend();
        }
    }

    /// <summary>
    /// 増築ダイアログを開く処理。
    /// </summary>
    ///
    public void SetExtendParam()
    {
        if( GetNextExtendId() >= 0 )
        {
            UIController.OpenExtendFieldDialog(this);
        } else {
            Debug.Log("allOpen");
        }
    }

    /// <summary>
    /// 全て増築されているかの確認。
    /// </summary>
    ///
    public bool HasAllExtended()
    {
        bool isAllOpened = true;
        // Checks each of the five IDs s*5..s*5+4 in the shared list; e.g. signboard 1 needs 5, 6,
        // 7, 8 and 9 all present.
        for( int i = 0; i < EXTEND_MAX_NUM; ++i )
        {
            if( !m_ExtendedFieldIds.Contains( m_SignboardId * EXTEND_MAX_NUM + i ) ){
                isAllOpened = false;
                break;
            }
        }
        return isAllOpened;
    }

    /// <summary>
    /// 増築開始時間取得処理。
    /// </summary>
    ///
    public long GetExtendStartTime()
    {
        return m_ExtendStartTime;
    }

    /// <summary>
    /// 増築開始時間設定処理。
    /// </summary>
    ///
    public void SetExtendStartTime( long val )
    {
        m_ExtendStartTime = val;
        // A value of 0 means idle; any other value resumes the job, respawning cats with resume
        // set so they appear at once and enter the ExtendCat state through Resume.
        m_IsExtending = ( val != 0 );
        if( m_IsExtending )
        {
            StartGatenyanRoutine( true ); // 増築中の場合はネコを再開させる
        }
    }

    /// <summary>
    /// 値段取得処理。
    /// </summary>
    ///
    public int GetPrice()
    {
        return m_PriceList[GetNextExtendId()];
    }

    /// <summary>
    /// 作業時間取得。
    /// </summary>
    ///
    public long GetExtendTime()
    {
        return m_TimeList[GetNextExtendId()];
    }

    /// <summary>
    ///  増築終了までの残時間を求める
    /// </summary>
    ///
    public int GetExtendLimit()
    {
        // 経過時間がマイナスの場合は0に補正
        if( GameController.GetDiffTime(m_ExtendStartTime) < 0 )
        {
            // 完了時間設定
            m_ExtendStartTime = GameController.GetNowTime();
        }
        // Negative elapsed time means the clock now reads earlier than the stored start;
        // restarting from now yields the full duration. Otherwise e.g. duration 600 with 100
        // elapsed gives 500, and an overdue job gives a negative value.
        return (int)( GetExtendTime() - GameController.GetDiffTime(m_ExtendStartTime) );
    }

    /// <summary>
    /// 増築条件を解放するレベルを取得する
    /// </summary>
    ///
    public int GetUnlockLevel()
    {
        // The bridge and staircase share signboard 4, so their level comes from fixed entries 20
        // (level 20) and 21 (level 40) rather than from the next ID.
        if( IsBridge() )
        {
            return m_LevelList[BRIDGE_INDEX];
        }
        if( IsStaircase() )
        {
            return m_LevelList[STAIRCASE_INDEX];
        }
        return m_LevelList[GetNextExtendId()];
    }

    /// <summary>
    /// ネコが Walk するポイントリストを取得する
    /// </summary>
    ///
    public List<int> GetGatenyanWalkPointList()
    {
        var list = new List<int>();
        // Builds one map ID per unit of land height, stepping 30 from the slot's start point:
        // signboard 0 with nothing finished starts at 8 and gives 38, 68, up to 368 (12 points).
        // Signboard 4 has height 0, so its list is empty.
        for (int i = 1; i <= GetLandHeight(); ++i)
        {
            list.Add(m_WalkStartPointList[GetNextExtendId()] + (i * 30));
        }
        return list;
    }

    /// <summary>
    /// エリアごとの土地の高さを返す
    /// </summary>
    ///
    int GetLandHeight()
    {
        // Signboards 0 and 1 give 12, 2 and 3 give 15, 5 and 6 give 24; anything else, including
        // 4, gives 0.
        switch(m_SignboardId)
        {
            case 0:
            case 1:
                return HEIGHT_1ST_LAND;
            case 2:
            case 3:
                return HEIGHT_2ND_LAND;
            case 5:
            case 6:
                return HEIGHT_3RD_LAND;
            default:
                return 0;
            }
    }


    /// <summary>
    /// 次の増築場所の id を取得する
    /// </summary>
    ///
    public int GetNextExtendId()
    {
        // 現在設定されている値の大きいExtendIDを取得するようにする
        var num = m_SignboardId * EXTEND_MAX_NUM;
        // Takes the last matching entry in list order, plus one: signboard 2 with finished IDs 10
        // and 11 gives 12, with none gives 10. Once all five are finished the result is the next
        // signboard's first ID, e.g. 15.
        foreach( int i in m_ExtendedFieldIds )
        {
            if( m_SignboardId == ( i / EXTEND_MAX_NUM ) )
            {
                num = i + 1;
            }
        }
        return num;
    }

    /// <summary>
    /// BrokenBridgeBaseを既に増築しているかを確認する
    /// </summary>
    ///
    public bool HasOpenedBridge()
    {
        return HasExtended( BRIDGE_INDEX );
    }

    /// <summary>
    /// BrokenStaircaseBaseを既に増築しているかを確認する
    /// </summary>
    ///
    public bool HasOpenedStaircase()
    {
        return HasExtended( STAIRCASE_INDEX );
    }

    /// <summary>
    /// 指定した FieldID を増築済みかを取得する
    /// </summary>
    ///
    public static bool IsExtendNum( int num )
    {
        // Static counterpart of HasExtended, usable without an instance.
        return m_ExtendedFieldIds.Any(c => c == num);
    }

    ///<summary>
    ///現在解放している断崖の数を返す
    ///</summary>
    public static int GetExtendedCliffTop()
    {
        // Intersect removes duplicates, so each cliff-top ID counts at most once however often it
        // appears in the list.
        return m_ExtendedFieldIds.Intersect( m_CliffTopExtendID ).Count();
    }


    /// <summary>
    /// 増築作業を開始する
    /// </summary>
    ///
    public bool StartExtend()
    {
        // お金が足りない
        if( PlayerController.GetMoney() < GetPrice() )
        {
            // The dialog receives the shortfall, e.g. price 10000 with 3000 held passes 7000.
            var opt = new Dictionary<string,int>(){ {"LostMoney" , (GetPrice() - PlayerController.GetMoney() ) } };
            UIController.OpenCautionDialog(
                CautionDialog.CautionType.SHORTAGE_MONEY,
                opt);
            return false;
        }

        // Only when AddMoney reports success is the dummy balance charged, the use logged and the
        // job started; otherwise false is returned and no job starts.
        if( PlayerController.AddMoney( -GetPrice() ) )
        {
            PlayerController.AddDummyMoney( -GetPrice() , true );
            if( GetPrice() != 0 )
            {
                // Log送信
                WebRequest.sInstance.sendUseMoneyActionLog( GetPrice(), "ExtendField" );
            }

            // 開始時間設定
            m_ExtendStartTime = GameController.GetNowTime();
            // 増築
            m_IsExtending = true;
            // Passing false spawns the cats one per second into their start state.
            StartGatenyanRoutine( false ); // ネコ生成開始

            return true;
        }
        return false;
    }

    /// <summary>
    /// 作られるネコの数を返す
    /// </summary>
    ///
    int GetGatenyanCount()
    {
        // Signboard 4 always gets four cats, since its walk list is empty; other signboards use
        // half the walk points, e.g. 12 gives 6, 15 gives 7, 24 gives 12.
        if( m_SignboardId == 4 ) // Bridge
        {
            return 4;
        }
        return GetGatenyanWalkPointList().Count / 2;
    }

    Vector3 _GetBeginPosition(int charaIndex) {
        // Cats with index 2 and above start from the bridge or staircase point; the first two, and
        // all cats in other areas, use the common extend point.
        if (IsBridge() && 2 <= charaIndex) {
            return m_BridgeCharaCreatePoint;
        } else if (IsStaircase() && 2 <= charaIndex) {
            return m_StaircaseCharaCreatePoint;
        } else {
            return m_ExtendCharaCreatePoint;
        }
    }

    /// <summary>
    /// ネコ生成コルーチンの開始
    /// </summary>
    void StartGatenyanRoutine( bool resume )
    {
        // All arguments are evaluated now, so the coroutine works from this snapshot of the next
        // ID and walk list, and every cat receives the same list instance.
        var walkPointList = GetGatenyanWalkPointList();
        var turnPosition = m_TurnPoint != null ? m_TurnPoint.position : Vector3.zero;

        // コルーチン開始
        StartCoroutine(_GatenyanRoutine(
            GetGatenyanCount(), 
            GetNextExtendId(),
            m_SignboardId,
            turnPosition,
            walkPointList,
            resume));
    }

    System.Collections.IEnumerator _GatenyanRoutine(
        int catCount,
        int fieldId,
        int signboardId,
        Vector3 turnPosition,
        List<int> walkPointList,
        bool resume)
    {
        // ゆっくり表示させる
        for (int charaId=0; charaId < catCount; ++charaId) {
            // A fresh job waits one second before each cat, the first included; a resumed job
            // spawns them all in the same frame.
            if (!resume) { yield return new WaitForSeconds(1.0f); }

            // 位置
            var pos = _GetBeginPosition(charaId);

            // ネコパラメータ
            CharacterState_ExtendCat.f param = new CharacterState_ExtendCat.f();
            param.extendFieldManager = this;
            param.fieldId = fieldId;
            param.signboardId = signboardId;
            param.extendCharacterId = charaId;
            param.walkPointList = walkPointList;
            param.turnPoint = turnPosition;

            // ネコ生成
            GameObject ins = Instantiate(m_ExtendCharacter) as GameObject;
            // An instance without a Character component stays in the scene but gets no position,
            // colour or state.
            var character = ins.GetComponent<Character>();
            if (character != null) {
                // Parented under the game object so the local position set below is in that
                // object's space.
                character.transform.parent = GameController.sInstance.m_Game.transform;
                character.RandomMoveSpped = false;
                character.transform.localPosition = pos;
                var sprite = character.GetComponent<exSprite>();

                if( sprite != null ) {
                    // The integer overload of Random.Range excludes the maximum, so any index of
                    // the palette can be picked.
                    int random = UnityEngine.Random.Range(0, m_CatColor.Length);
                    sprite.color = m_CatColor[random];
                }


                if (!resume) {
                    character.SetStartState(CharacterState.ExtendCat, param);
                } else {
                    character.Resume(CharacterState.ExtendCat, param);
                }
            }
        }
    }

    /// <summary>
    /// 自分が BridgeのBrokenBridgeBaseかどうかを調べる
    /// </summary>
    ///
    public bool IsBridge()
    {
        // Two objects can share signboard 4; the GameObject name decides which one is the bridge.
        return m_SignboardId == 4 && name == "BrokenBridgeBase";
    }
    
    /// <summary>
    /// 自分が StaircaseのBrokenStaircaseBaseかどうかを調べる
    /// </summary>
    ///
    public bool IsStaircase()
    {
        return m_SignboardId == 4 && name == "BrokenStaircaseBase";
    }
    
    /// <summary>
    /// 残り時間の取得
    /// </summary>
    public int GetDiffTime()
    {
        // Returns -1 when idle; while running, the result turns negative once the job is overdue
        // but not yet finished by Update.
        if( m_IsExtending )
        {
            return (int)( GetExtendTime() - GameController.GetDiffTime(m_ExtendStartTime) );
        } else {
            return -1;
        }
    }

    /// <summary>
    /// 時間スキップ
    /// </summary>
    public void SkipTime()
    {
        // Finishes at once without checking the elapsed time.
        FinishExtend();
    }

    public void SendSkipTimeActionLog( bool isSkipAll, string useRuby )
    {
        int skipcount = 1;

        // Call this before FinishExtend or SkipTime: finishing advances GetNextExtendId, so the
        // logged index would then be the following slot.
        int ExtendFieldindex = GetNextExtendId();

        WebRequest.sInstance.sendSkiptimeActionLog(
            UseRubyType.skiptime_extendfield.ToString(),
            ExtendFieldindex.ToString(),
            string.Empty,
            skipcount,
            useRuby );
    }


    /// <summary>
    /// 増築完了の確認処理。
    /// </summary>
    ///
    private void LoopExtend()
    {
        // Strictly greater: with duration 60 the job finishes only once more than 60 has elapsed.
        if( GameController.GetDiffTime( m_ExtendStartTime ) > GetExtendTime() )
        {
            FinishExtend();
        }
    }

    /// <summary>
    /// 増築の完了処理
    /// </summary>
    ///
    public void FinishExtend()
    {
        // エフェクトの再生
        ShowFinishParticle();

        // 開拓後の島を保存
        m_ExtendedFieldIds.Add( GetNextExtendId() );

        // アチーブメント更新
        AchievementController.sInstance.Overwrite( "EXTEND_ISLAND_GROUND", m_ExtendedFieldIds.Count );
        // Both counts are taken after the new ID is added: the total number of finished IDs, and
        // the cliff tops among them.
        AchievementController.sInstance.Overwrite( "EXTEND_CLIFF_TOP", GetExtendedCliffTop() );

        // Runs after the ID is recorded, so it reads the following slot (signboard 0 finishing ID
        // 0 opens field 1). The particles above were placed before the add, while GetNextExtendId
        // still named the completed slot.
        ResetExtendField();

        m_ExtendStartTime = 0;
        m_IsExtending = false;
        m_CreateCount = 0;

        // Disables the parent's BoxCollider, since m_IsExtending is false by now; the object must
        // have a parent.
        BoxCollider boxCollider = transform.transform.parent.GetComponent<BoxCollider>();
        if( boxCollider != null ){
            boxCollider.enabled = m_IsExtending;
        }
    }
    
    /// <summary>
    /// 増築が完了した際のエフェクトの表示
    /// </summary>
    ///
    private void ShowFinishParticle()
    {
        // Bridge and staircase use the six fixed map IDs in m_BridgeMapId; other areas get one
        // particle per walk point of the finishing slot.
        if( IsBridge() || IsStaircase() )
        {
            for(int i = 0; i < m_BridgeMapId.Length ; ++i )
            {
                GameObject ins = Instantiate( m_ExtendParticle ) as GameObject;
                ins.transform.position = MapController.GetPositionByMapID(m_BridgeMapId[i]);

                OneShot s = ins.GetComponent<OneShot>();
                if( s != null )
                {
                    s.SetOneShot(1.8f);
                }
            }
        }
        else
        {
            // The walk list is rebuilt on each pass, giving the same result because the next ID
            // does not change inside the loop.
            for( int i = 0; i < GetGatenyanWalkPointList().Count ; ++i )
            {
                GameObject ins = Instantiate( m_ExtendParticle ) as GameObject;
                ins.transform.position = MapController.GetPositionByMapID( GetGatenyanWalkPointList()[i] );

                OneShot s = ins.GetComponent<OneShot>();
                if( s != null )
                {
                    s.SetOneShot(1.8f);
                }
            }
        }
    }
    
    /// <summary>
    /// 増築完了による新規エリアの追加
    /// </summary>
    ///
    public void ResetExtendField()
    {
        // Turns the next ID into a position within the signboard: signboard 0 uses it as is, and
        // others take it modulo signboard × 5. For example, signboard 2 after ID 10 gives 11 % 10
        // = 1, and signboard 4 after the bridge gives 21 % 20 = 1 and after the staircase 22 % 20
        // = 2.
        int fieldID = (m_SignboardId==0) ? GetNextExtendId() : GetNextExtendId() % (m_SignboardId * 5);

        Debug.Log( "[" + m_SignboardId + "] ResetExtendField:" + fieldID );

        switch( m_SignboardId )
        {
            case 0:
                MapController.OpenArea0( fieldID );
                break;

            case 1:
                MapController.OpenArea1( fieldID );
                break;

            case 2:
                MapController.OpenArea2( fieldID );
                break;

            case 3:
                MapController.OpenArea3( fieldID );
                break;

            case 4:
                // Field 1 opens area 4 only; field 2 opens both area 4 and area 5; any other value
                // opens nothing.
                if( fieldID == 1 )
                {
                    MapController.OpenArea4();
                } else if( fieldID == 2 ) {
                    MapController.OpenArea4();
                    MapController.OpenArea5();
                }
                break;

            case 5:
                MapController.OpenArea9( fieldID );
                break;

            case 6:
                MapController.OpenArea10( fieldID );
                break;
        }

        SetVisibleBush();
        SetVisibleKanban();
    }

    /// <summary>
    /// fieldIdを増築したかを確認する
    /// </summary>
    ///
    public bool HasExtended( int fieldId )
    {
        return m_ExtendedFieldIds.Contains( fieldId );
    }
    
    /// <summary>
    /// 茂の可視状態の設定処理。
    /// </summary>
    ///
    private void SetVisibleBush()
    {
        // 全て探索
        var trans = new List<Transform>();
        // Children are gathered once, then matched by name against each index 0 to 35.
        foreach (Transform child in GameController.sInstance.m_BushBox.transform)
        {
            trans.Add( child );
        }
        for (int i = 0; i <= EXTEND_MAX_ID; ++i)
        {
            // 終端が一緒なら設定
            foreach (GameObject child in trans.Where( c => c.name == ( "BushList" + i ) ).Select(c=>c.gameObject))
            {
                // Unfinished slots stay visible, and the bush of the slot that comes next is
                // tinted white through all its descendants; finished slots have their bushes
                // destroyed.
                if( !HasExtended( i ) )
                {
                    child.SetActive( true );
                    if (child.transform.name == ( "BushList" + GetNextExtendId() ) )
                    {
                        SetBushWhiteColor(child.transform);
                    }
                } else {
                    Destroy( child );
                }
            }
        }
    }
    
    /// <summary>
    /// 看板の可視状態の設定処理。
    /// </summary>
    ///
    private void SetVisibleKanban()
    {
        if( IsBridge() )
        {
            // BrokenBridge
            var isComplete = GetNextExtendId() > BRIDGE_INDEX;
            // The bridge counts as complete once the next ID passes 20, i.e. after ID 20 (or the
            // staircase's 21) is the last finished entry; broken and complete objects are toggled
            // opposite each other.
            MapController.sInstance.m_BrokenBridge.gameObject.SetActive(!isComplete);
            MapController.sInstance.m_CompleteBridge.gameObject.SetActive(isComplete);
        } else if( IsStaircase() ) {
            // BrokenStaircase
            var isComplete = GetNextExtendId() > STAIRCASE_INDEX;
            // The staircase needs the next ID past 21.
            MapController.sInstance.m_BrokenStaircase.gameObject.SetActive(!isComplete);
            MapController.sInstance.m_CompleteStaircase.gameObject.SetActive(isComplete);
            
        } else {
            // 非表示にするか決定する
            int bushLineNum = (m_SignboardId==0 || m_SignboardId==2 || m_SignboardId==5) ? BUSH_LEFT_LINE_NUM : BUSH_RIGHT_LINE_NUM;
            // Counts this signboard's finished IDs among its first bushLineNum slots, e.g.
            // signboard 1 checks IDs 5 to 8.
            int count = m_ExtendedFieldIds.Count( c => ( c >= ( m_SignboardId * EXTEND_MAX_NUM ) ) && ( c < m_SignboardId * EXTEND_MAX_NUM + bushLineNum ) );

            if( m_SignboardId == 0 || m_SignboardId == 2 || m_SignboardId == 5 )
            {
                // Each counted slot shifts the sign from its Awake position, by (-4, 2, 2) here
                // and by (4, -2, -2) for signboards 1, 3 and 6; e.g. signboard 1 with IDs 5 and 6
                // finished moves by (8, -4, -4).
                transform.localPosition = m_ThisDefaultPosition +
                    new Vector3( count * -4f, count * 2f, count * 2f );
            } else
            if( m_SignboardId == 1 || m_SignboardId == 3 || m_SignboardId == 6 )
            {
                transform.localPosition = m_ThisDefaultPosition +
                    new Vector3( count * 4f, count * -2f, count * -2f );
            }

            // The sign hides once the count reaches bushLineNum, e.g. signboard 1 with IDs 5 to 8
            // all finished.
            gameObject.SetActive( (count < bushLineNum) );
        }
    }

    /// <summary>
    /// 茂の色を白に設定。
    /// </summary>
    ///
    private void SetBushWhiteColor( Transform obj ){
        // Walks every descendant recursively but leaves obj's own sprite unchanged.
        foreach( Transform child in obj ){
            exSprite sprite = child.GetComponent<exSprite>();
            if( sprite != null ){
                sprite.color = Color.white;
            }
            // 再帰
            SetBushWhiteColor(child);
        }

    }
}
