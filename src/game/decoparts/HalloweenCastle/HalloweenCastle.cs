/*
 * Runs a castle that up to capacity cats enter through one entry point, and stores serialized
 * routes of actions as data. IsUsable checks only capacity and distance; the occupant count moves
 * through Assign and Release, and IsAnimationEnable is true only while that count is zero. Doors
 * are reference-counted: OpenDoor and CloseDoor swap between the open and closed object sets, and
 * Update resets them while objManager.IsFixed() is false. While it is true, Update plays an idle
 * clip on a random gimmick object at random intervals, and PlayGimik plays a startled clip on
 * demand.
 */
using System;
using UnityEngine;

public class HalloweenCastle : DecopartsManager
{
    [Serializable]
    public class Route
    {
        public string routeName;
        public Action[] actions;
        public int nextRoutes;
        public bool returnRoute;
        public bool disableHistory;
        [NonSerialized]
        public long lastUseTime;
    }

    /// <summary>
    /// Each value is a single bit, so types can be combined into a mask.
    /// </summary>
    public enum ActionType
    {
        Walk        = 1 << 0, // 歩く
        Run         = 1 << 1, // 走る
        Jump        = 1 << 2, // ジャンプ
        LookAround  = 1 << 3, // 荒ぶる
        LookAt      = 1 << 4, // 注目する
        OpenDoor    = 1 << 5, // ドアを開ける
        CloseDoor   = 1 << 6, // ドアを閉める
        Wait        = 1 << 7, // 待機
        Escape      = 1 << 8, // 逃げる
        Sleep       = 1 << 9, // 寝る
    }

    public enum GimikType
    {
        None        = 0,
        Cat,
        Pumpkin,
    }

    [Serializable]
    public class Action
    {
        public Vector3          point;
        public ActionType       type;

        public Vector3          paramPoint;     // Lookat
        public float            paramFloat1;    // LookAt
        public float            paramFloat2;    // LookAt

        public float randomPosition;
        public GimikType gimik = GimikType.None;
    }

    [SerializeField]
    public Vector3              entryPoint;
    [SerializeField]
    public Vector3              relayPoint;
    [SerializeField]
    public int                  relayRouteMask;


    [SerializeField]
    public Route[]              routes;

    [SerializeField]
    private GameObject[]        openDoorObjects;
    [SerializeField]
    private GameObject[]        closeDoorObjects;
    /// <summary>
    /// Number of cats currently holding the doors open.
    /// </summary>
    private int                 doorCount;

    [SerializeField]
    private GameObject[]        gimikObject;
    [SerializeField]
    private AnimationClip[]     astonishAnime;
    [SerializeField]
    private AnimationClip[]     defaultAnime;
    /// <summary>
    /// Starts at 0, so the first fixed-state Update plays a gimmick straight away; after that it
    /// waits between the min and max interval, 3 to 8 s by default.
    /// </summary>
    private float               autoGimikAnimeInterval;

    private int                 catCount = 0;

    [SerializeField]
    public int exitParsent = 20;
    [SerializeField]
    private float minAutoGimikAnimeInterval = 3.0f;
    [SerializeField]
    private float maxAutoGimikAnimeInterval = 8.0f;
    [SerializeField]
    private int capacity = 4;
	
	public class RoutineParam
	{
		public Vector3	entryPoint;	// 入場座標
	}


    public override Vector3[]   GetEntryPoints()        { return new Vector3[] { RevisionTurn( entryPoint ) }; }
    public override bool        IsBusy()                { return catCount != 0; }
    /// <summary>
    /// catCount changes only through Assign and Release, not in IsUsable.
    /// </summary>
    public override bool        IsAllBusy()             { return capacity <= catCount; }
    public override bool        IsPlayingAnimation()    { return false; }
    public override bool        IsBusyByEntryPoint(int entryPointIndex) { return false; }
    public override bool        IsAnimationEnable()     { return catCount == 0; }

    protected override Param    IsUsable( Character chara )
    {
        if (IsAllBusy())
            return null;

        Vector3 pos = chara.transform.localPosition;
        // Unlike the seat-based parts, the entry point goes through TransformPoint and is compared
        // with the character's local position directly.
        Vector3 e = TransformPoint( entryPoint );

        if( ( e - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
            return null;

        RoutineParam param = new RoutineParam();
        param.entryPoint = e;

        return CreateParam( CharacterState.Decoparts_HalloweenCastle, param );
    }

    void Start()
    {
        _ResetDoorState();
    }

    protected override void Update()
    {
        base.Update();

        // While not fixed, the doors are forced closed each frame and the gimmicks pause.
        if (!objManager.IsFixed())
        {
            _ResetDoorState();
        }else{
            _UpdateGimik();
        }
    }


    private void _SetDoorObjects(bool open)
    {
        foreach( GameObject obj in openDoorObjects )
        {
            obj.SetActive( open );
        }

        foreach( GameObject obj in closeDoorObjects )
        {
            obj.SetActive( !open );
        }
    }

    private void _ResetDoorState()
    {
        doorCount       = 0;
        _SetDoorObjects( false );
    }

    public void OpenDoor()
    {
        // Only the first opener shows the open objects. For example, two OpenDoor calls followed
        // by one CloseDoor leave them open, and the second CloseDoor closes them.
        if( doorCount ++ == 0 )
        {
            _SetDoorObjects( true );
        }
    }

    public void CloseDoor()
    {
        if( -- doorCount == 0 )
        {
            _SetDoorObjects( false );
        }
    }

    public void PlayGimik( GimikType type )
    {
        // Cat maps to index 0 and Pumpkin to index 1; None would give -1, so only Cat or Pumpkin
        // may be passed. gimikObject and astonishAnime share indexes.
        int i = (int)type - 1;

        gimikObject[i].animation.Play( astonishAnime[i].name );
    }

    private void _UpdateGimik()
    {
        autoGimikAnimeInterval -= Time.deltaTime;
        if( autoGimikAnimeInterval > 0.0f )
        {
            return;
        }

        // The timer is reset before the pick, so a skipped pick still waits a full interval.
        autoGimikAnimeInterval = UnityEngine.Random.Range( minAutoGimikAnimeInterval, maxAutoGimikAnimeInterval );

        int i = UnityEngine.Random.Range( 0, gimikObject.Length );
        Animation anim = gimikObject[i].animation;
        // A gimmick that is already animating, for example from PlayGimik, is left alone.
        // defaultAnime shares indexes with gimikObject.
        if( anim != null && ! anim.isPlaying )
        {
            anim.Play( defaultAnime[i].name );
        }
    }

    public void Assign()
    {
        ++catCount;
    }
    public void Release()
    {
        --catCount;
    }
}
