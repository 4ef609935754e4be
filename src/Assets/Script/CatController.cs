/*
 * Manages the pool of cat Character objects, split between a free parent transform and a working
 * parent transform. The static entry points pick the nearest free cat, or create a new one when
 * resuming saved work, and start it on a job. Each job is keyed by a param: a scene object, a
 * component or a boxed ItemList. Two dictionaries map job params to cats and cats back to params.
 * _Work fills both, and EndWork clears both when a cat returns to the free box. The class also
 * sends free cats to decoration parts, spawns and buys cats, and starts or stops the running sound
 * effect each frame. Awake must run before any static call, because all of them go through
 * sInstance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CatController : MonoBehaviour
{
	private static CatController sInstance;

	/// <summary>
	/// The controller's own transform. New cats are created under it before being moved to one of
	/// the two boxes.
	/// </summary>
	Transform characterBox;
	[SerializeField] GameObject characterPrefab;
    [SerializeField] Transform workingBox;
    [SerializeField] Transform freeBox;

    /// <summary>
    /// Keys are compared with Equals, so boxed ItemList values of the same member find the same
    /// entry.
    /// </summary>
    Dictionary<object, Character> workingCharaList = new Dictionary<object, Character>();
    Dictionary<Character, object> character2workingParam = new Dictionary<Character, object>();

	//========================================================================
	// interface
	//========================================================================

    public static bool EnabledSE = true;

	public static void Farm ( Vector3 startPosition, ItemList type )
	{
		// Field, flower-bed and tree work are keyed by item type with the duplicate check on, so
		// at most one cat works each type.
		sInstance._Work( CharacterState.Farming, startPosition, type, true );
	}

	public static void FlowerBedGrow( Vector3 startPosition, ItemList type )
	{
		sInstance._Work( CharacterState.FlowerBedGrow, startPosition, type, true );
	}

	public static void	TreeGrow( Vector3 startPosition, ItemList type )
	{
		sInstance._Work( CharacterState.TreeGrow, startPosition, type, true );
	}

	public static void	RockDestroy( GameObject rock )
	{
        // With checkAlreadyWorking false, the rock must not already be a key in workingCharaList,
        // since Dictionary.Add throws on a duplicate key. The same holds for TreeDestroy, Build
        // and Fishing.
        sInstance._Work(CharacterState.RockDestroy, rock.transform.localPosition, rock, false);
	}

	public static void	TreeDestroy( GameObject tree )
	{
		sInstance._Work( CharacterState.TreeDestroy, tree.transform.localPosition, tree, false );
	}

	public static void	CareAnimal( GameObject coop )
	{
		sInstance._Work( CharacterState.CareAnimal, coop.transform.localPosition, coop, true );
	}

	public static void	Facility( GameObject facility )
	{
		sInstance._Work( CharacterState.Facility, facility.transform.localPosition, facility, true );
	}

	public static void	Build( GameObject facility )
	{
        sInstance._Work(CharacterState.Build, facility.transform.localPosition, facility, false);
	}

	public static Character	Fishing( FishingPoint point )
	{
		return sInstance._Work( CharacterState.Fishing2, point.GetPosition(), point, false );
	}

	public static Character	RodBox( FishingRodBox rodbox )
	{
		// The cat is aimed at the rod box's grandparent transform rather than the rod box itself.
		return sInstance._Work( CharacterState.RodBox, rodbox.transform.parent.parent.localPosition, rodbox, true );
	}

	public static Character Explorer( ExplorerManager explorer)
	{
		return sInstance._Work( CharacterState.Explorer, explorer.transform.localPosition, explorer, true );
	}

	public static void WatchFishing( Character chara, CharacterState_WatchFishing.WatchFishingInitOffset_t param ) {
		// Changes the given cat's state directly, without registering a job, so EndWork finds no
		// params for it.
		chara.ChangeState( CharacterState.WatchFishing, param );
	}

	//============================================================================
	// impl
	//============================================================================


	Character _Work( CharacterState state, Vector3 position, object param , bool checkAlreadyWorking = false)
	{
		// This is null when the free box has no cats.
		var chara = _GetNearFreeCat(position);

		_Work( chara, state, param, checkAlreadyWorking, false );

		// When the param is already being worked on, _Work returns early, but this still returns
		// the nearest free cat with its state unchanged.
		return chara;
	}


	/// <summary>
	/// すでに作業中のアイテムを破棄することはありません。例えば肥料を撒いている畑の肥料がなくなったとき.
	/// </summary>
    void _Work(Character chara, CharacterState state, object param, bool checkAlreadyWorking, bool resume) {
        if (checkAlreadyWorking && this.workingCharaList.ContainsKey(param)) {
			return;
		}

		this.workingCharaList.Add( param, chara );
		character2workingParam.Add( chara, param );

        // Resumed jobs call Resume instead of ChangeState, so the saved state is restored rather
        // than started fresh.
        if (!resume) {
            chara.ChangeState( state, param );
        }
        else {
            chara.Resume(state, param);
        }
    }


    // 未完の個別作業再開.
    public static Character ResumeBuild(GameObject facility)
    {
        return sInstance._Resume(CharacterState.Build, facility);
    }

    public static Character	ResumeFacility( GameObject facility )
	{
        return sInstance._Resume(CharacterState.Facility, facility);
    }

	public static Character	ResumeAnimal( GameObject coop )
	{
        return sInstance._Resume(CharacterState.CareAnimal, coop);
    }

	public static Character	ResumeFarmCare( ItemList type ) 
	{
        return sInstance._Resume(CharacterState.Farming, type, true);
    }

    public static Character ResumeFlowerBedGrow( ItemList type )
    {
        return sInstance._Resume(CharacterState.FlowerBedGrow, type, true);
    }

    public static Character ResumeTreeGrow( ItemList type )
    {
        return sInstance._Resume(CharacterState.TreeGrow, type, true);
    }

	public static Character	ResumeRodBox( FishingRodBox rodbox )
	{
        return sInstance._Resume(CharacterState.RodBox, rodbox, true);
    }

	public static Character	ResumeExplorer( ExplorerManager explorer )
	{
        return sInstance._Resume(CharacterState.Explorer, explorer, true);
    }

    Character _Resume(CharacterState state, object param, bool checkAlreadyWorking = false)
    {
        Vector3 position = Vector3.zero;
        // Only GameObject params supply a position. ItemList, FishingRodBox and ExplorerManager
        // params leave the new cat at the origin.
        if (param is GameObject) {
            position = ((GameObject)param).transform.position;
        }
        Character existing;
        if (checkAlreadyWorking && _IsAlreadyWorking(param, out existing)) {
            return existing;
        }
        // Resumed work always uses a freshly created cat, never an existing free one. The cat
        // stays under characterBox, not in either box, until something reparents it.
        Character chara = _CreateNewCat( position );
        // _CreateNewCat set a local position; this overwrites it with the world position of the
        // target.
        chara.transform.position = position;

        // 作業中扱いするが、ステートはまだセットしない(NextStateを設定しない or SetStartStateでセットする)
        _Work( chara, state, param, checkAlreadyWorking, true );
        return chara;
    }

	//============================================================================
	// util
	//============================================================================

    public static void GotoFreeCatToDecoparts(ObjectManager obj, bool isSetUp = false, int? callCount = null)
    {
        //ヌコ以外では呼ばれないのでヌコチェックは不要
        if (obj == null) {
            return;
        }
        var decoparts = obj.GetComponent<DecopartsManager>();
        if (decoparts == null) {
            return;
        }

        // 距離で並び替える
        List<KeyValuePair<float, Character>> list = new List<KeyValuePair<float, Character>>();
        var center = obj.GetCenter();
        // Cats that are in a forced (playing) move or already heading to decoration parts are left
        // out.
        foreach(var chara in sInstance.freeBox.gameObject.GetComponentsInChildren<Character>()) {
            if (chara.IsPlaying() || chara.State == CharacterState.GotoDecoparts) {
                continue;
            }

            var x = (chara.transform.localPosition - center).sqrMagnitude;
            list.Add(new KeyValuePair<float,Character>(x, chara));
        }
		list.Sort(new DistanceCompare());

		// 処理呼び出し数は誘引猫数で頭打ちになる.
		// その後はまた集まってくるのに時間差が出る演出を行う.
		int num = (isSetUp) ? decoparts.attracts : decoparts.attractsWhenCall;

        // 指定呼び出し数.
        if(callCount != null) {
            num = callCount.Value;
        }

        // 0も設定できるように.
		num = Mathf.Min(num, list.Count);

		for (int i = 0; i < num;i++) {
			var chara = list[i].Value;
			chara.ChangeState( CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa( obj, null ) );
		}
    }


	class DistanceCompare : Comparer<KeyValuePair<float, Character>>
	{
		public override int Compare( KeyValuePair<float, Character> x, KeyValuePair<float, Character> y )
		{
			// Orders pairs by ascending squared distance, so the nearest cat comes first.
			return x.Key.CompareTo( y.Key );
		}
	}


	private void Awake()
	{
		characterBox = transform;

		sInstance = this;
	}

	private void Update() {
		// Runs every frame, before the sound check.
		Character.UpdateInactiveChara();

		// 走るSE再生
		_PlayRunningSE();
	}

	static int _CreateNewCharacterID() {
		// The ID is the current number of children in both boxes; for example, 3 working and 5
		// free give 8. Cats parented only under characterBox are not counted.
		return sInstance.workingBox.transform.childCount + sInstance.freeBox.transform.childCount;
	}
	
	
	static bool _IsAlreadyWorking( object item, out Character outChara )
	{
		return sInstance.workingCharaList.TryGetValue( item, out outChara );
	}

	static bool _IsAlreadyWorking( object item )
	{
		Character	chara;
		return _IsAlreadyWorking( item, out chara );
	}


	public static bool	IsAlreadyWorking( GameObject item, out Character outChara )
	{
		return _IsAlreadyWorking( item, out outChara );
	}
	public static bool	IsAlreadyWorking( GameObject item )
	{
		return _IsAlreadyWorking( item );
	}
	public static bool	IsAlreadyWorking( ItemList item, out Character outChara )
	{
		return _IsAlreadyWorking( item, out outChara );
	}
	public static bool	IsAlreadyWorking( ItemList item )
	{
		return _IsAlreadyWorking( item );
	}


	static Character _GetNearFreeCat( Vector3 position )
	{
		Character retCat = null;
		float distance = float.MaxValue;
		// This is a linear scan by squared distance. Because only strictly larger distances are
		// skipped, a tie goes to the later child.
		foreach(var chara in sInstance.freeBox.gameObject.GetComponentsInChildren<Character>() ) {
			float d = (chara.transform.localPosition - position).sqrMagnitude;
			if ( d > distance ) {
				continue;
			}

			distance = d;
			retCat = chara;
		}

		return retCat;
	}

	static float _GetFreeCatDistance( Character chara, Vector3 position )
	{
		float d = (chara.transform.localPosition - position).sqrMagnitude;

		// 強制移動中は優先距離を伸ばす
		if ( chara.IsPlaying() ) {
			// The penalties push busy cats behind idle ones when sorting. For example, a playing
			// cat at squared distance 4 scores 10000004, so it ranks after any idle cat closer
			// than that. A cat going to decoration parts ranks after both.
			d += 1.0e7f;
		}

		if ( chara.State == CharacterState.GotoDecoparts ) {
			d += 1.0e8f;
		}

		return d;
	}

	public static Character[] GetNearFreeCat( Vector3 position, int maxCount, Character[] excludeCat = null ,bool excludeGotoState = false)
	{
		Character[]	cats = sInstance.freeBox.gameObject.GetComponentsInChildren<Character>();

		if ( null != excludeCat && 0 < excludeCat.Length )
        {
			cats = cats.Except( excludeCat ).ToArray();
		}

		if(excludeGotoState == true) {
			cats = cats.Where((chara) => chara.State != CharacterState.GotoDecoparts ).ToArray();
		}

		// Results are sorted and cut down only when there are more cats than maxCount. Otherwise
		// every remaining cat is returned in child order, unsorted.
		if ( cats.Length > maxCount ) {
			// ソート用のキーを作る
			float[]	distanceKeysSrc = System.Array.ConvertAll( cats, ( chara ) => _GetFreeCatDistance( chara, position ) );

			// cat と float[] の配列を同期して sort する
			System.Array.Sort( distanceKeysSrc, cats );

			// 小さな配列を作る
			var	retCats = new Character[maxCount];
			System.Array.Copy( cats, retCats, maxCount );

			cats = retCats;
		}

		return cats;
	}

public static Character[] GetNearFreeWalkCat( Vector3 position, int maxCount, Character[] excludeCat = null ,bool excludeGotoState = false)
	{
		Character[]	cats = sInstance.freeBox.gameObject.GetComponentsInChildren<Character>();
		if ( null != excludeCat && 0 < excludeCat.Length )
        {
			cats = cats.Except( excludeCat ).ToArray();
		}
		
		if(excludeGotoState == true) {
			cats = cats.Where((chara) => chara.State != CharacterState.GotoDecoparts ).ToArray();
		}

		// Unlike GetNearFreeCat, only cats currently in the Walk state are candidates.
		cats = cats.Where((chara) => chara.State == CharacterState.Walk).ToArray();

		if ( cats.Length > maxCount ) {
			// ソート用のキーを作る
			float[]	distanceKeysSrc = System.Array.ConvertAll( cats, ( chara ) => _GetFreeCatDistance( chara, position ) );
			
			// cat と float[] の配列を同期して sort する
			System.Array.Sort( distanceKeysSrc, cats );
			
			// 小さな配列を作る
			var	retCats = new Character[maxCount];
			System.Array.Copy( cats, retCats, maxCount );
			
			cats = retCats;
		}
		
		return cats;
	}
	
	public static void			BeginWork( Character chara )
	{
		chara.transform.parent = sInstance.workingBox.transform;

        // A purchased cat was already counted in PurchaseNewCat, so it is not counted again here.
        if (chara.State != CharacterState.Purchase) {
            PlayerController.AddWorkingCatCount(1);
        }

        UIController.SetCatCount();
    }

	public static void			EndWork( Character chara )
	{
		chara.transform.parent = sInstance.freeBox.transform;

		object param;
		// Both dictionaries are cleared together, so a later job on the same param can register.
		if ( sInstance.character2workingParam.TryGetValue( chara, out param ) ) {
			sInstance.character2workingParam.Remove( chara );
			sInstance.workingCharaList.Remove( param );
		}

        // The count is decremented for every cat, including purchased ones, which balances the
        // increment made in PurchaseNewCat.
        PlayerController.AddWorkingCatCount(-1);

        UIController.SetCatCount();
    }

	public static void			JumpFreeCat( int n, Vector3 p )
	{
		if ( 0 == n ) {
			return;
		}

		p = CharacterStateBase.NormalizePosition( p );

		foreach ( var chara in sInstance.freeBox.gameObject.GetComponentsInChildren<Character>() )
		{
			if ( chara.RequestingAbort() ) {
				continue;
			}

			chara.ForceChangeState( CharacterState.DebugJump, p );

			// Cats that skip because they are requesting an abort do not use up n. A negative n
			// never reaches 0 here, so every free cat jumps.
			if ( 0 == --n ) {
				break;
			}
		}
	}

    public static void SetNewCatsRandomPosition(int cats)
    {
        List<int> enableMapList = new List<int>();
        var mapGrid = MapController.m_MapGrid;
        bool[] checkedGridList = new bool[mapGrid.Length];
        Queue<int> checkGridList = new Queue<int>();
        // A breadth-first flood fill collects every map cell reachable from the seed cells, with
        // IsMovable deciding each step. Each cell is marked when it is dequeued, so cells queued
        // twice are skipped.
        checkGridList.Enqueue(194);
        if(MapController.sInstance.m_BrokenStaircase.HasOpenedStaircase()) {
            checkGridList.Enqueue(1005);
        }
        // Each cell's neighbours are the indices 1 and 30 before and after it.
        int[] mapArrayIndexOffsetList = {1, -1, 30, -30};
        while(checkGridList.Count > 0) {
            var	mapId = checkGridList.Dequeue();
            if( checkedGridList[mapId] ) {
                continue;
            }
            checkedGridList[mapId] = true;
            enableMapList.Add(mapId);

            foreach(var offset in mapArrayIndexOffsetList) {
                var newMapID = mapId + offset;
                if(newMapID < 0 || newMapID >= checkedGridList.Length || checkedGridList[newMapID]) {
                    continue;
                }

                bool  isMove;   //移動可能
                bool  under;    //下移動
                if(!MapController.IsMovable(mapId, newMapID, out isMove, out under)) {
                    continue;
                }

                checkGridList.Enqueue(newMapID);
            }
        }

        var box = sInstance.freeBox;
        for(int i = 0; i < cats; i++) {
            // Cells are picked with replacement, so several cats can share a cell. Random.Range
            // excludes the upper bound, so every index is valid.
            var number = enableMapList[Random.Range(0, enableMapList.Count)];

            var position = MapController.GetCharaWalkPositionByMapID(number);
            var chara = _CreateNewCat(position);
            chara.transform.parent = box;
        }
    }
    public static Vector3 GetShopPosition() {
        return MapController.GetCharaWalkPositionByMapID(164);
    }
    public static Character PurchaseNewCat()
    {
        PlayerController.AddAllCatCount(1);
        // The new cat counts as working right away. For that reason BeginWork skips the Purchase
        // state, and the cat is placed directly into the working box.
        PlayerController.AddWorkingCatCount(1);

        Vector3 position = CatController.GetShopPosition();

        var chara = _CreateNewCat(position);
        chara.SetStartState(CharacterState.Purchase, null);
        chara.transform.parent = sInstance.workingBox;
		TutorialController.OnPurchaseNewCat( chara );

        return chara;
    }

	//============================================================================
	// debug
	//============================================================================

    // this.characterBoxを使用して配下に生成している.
    static Character _CreateNewCat( Vector3 pos )
    {
        var inst = sInstance;
        var obj = (GameObject)Instantiate(inst.characterPrefab);
        obj.transform.parent = inst.characterBox;
        var character = obj.GetComponent<Character>();
        character.transform.localPosition = pos;
        character.CharaId = _CreateNewCharacterID();
        return character;
    }

	/// <summary>
	/// Every free cat is destroyed, and the total cat count drops by one for each.
	/// </summary>
	public static void	DebugRemoveNeetCat() {
		foreach ( var chara in sInstance.freeBox.gameObject.GetComponentsInChildren<Character>() )
		{
			Destroy( chara.gameObject );
            PlayerController.AddAllCatCount(-1);
		}
	}

    private void _PlayRunningSE() {
        if (CharacterAnimeManager.PlayRunningSE && CharacterAnimeManager.IsEnabledPlaySE()) {
            var soundMgr = SoundManager.GetInstance();
            if(!soundMgr.IsPlayingSE(SoundManager.SE.Running) && EnabledSE) {
                soundMgr.PlayLoop(SoundManager.SE.Running);
            }

            // The flag is consumed each frame. The loop keeps playing only while something sets
            // PlayRunningSE again every frame; otherwise it is stopped on the next Update.
            CharacterAnimeManager.PlayRunningSE = false;
        } else {
            SoundManager.GetInstance().StopSE(SoundManager.SE.Running);
        }
    }
}
