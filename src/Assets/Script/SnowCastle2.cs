/*
 * Runs a decoration that several characters can use at once, up to `capacity`. IsUsable turns away
 * a character when the count is full or the character is too far from the single entry point, and
 * otherwise builds a RoutineParam for the Decoparts_SnowCastle2 state. It does not change the
 * count itself: Assign and Release move catCount, and the busy queries read it. OpenDoor and
 * CloseDoor keep a reference count that decides which door objects are shown. Each frame while the
 * object is fixed, an idle animation plays on a random gimik object at random intervals, and taps
 * spawn particles chosen by prefab name and turn state.
 */
using UnityEngine;
using System;

public class SnowCastle2 : DecopartsManager
{
    /// <summary>
    /// Stored in local space: GetEntryPoints passes it through RevisionTurn, while IsUsable
    /// converts it with TransformPoint before the distance test.
    /// </summary>
    [SerializeField]
    public Vector3 entryPoint;
    [SerializeField]
    public Vector3 relayPoint;
    [SerializeField]
    public int relayRouteMask;
    [SerializeField]
    public Route[] routes;
    
    // Tapアクション
    [SerializeField]
    public GameObject[] TapParticle;          // 表示Prefab
    [SerializeField]
    public Transform[] TapParticlePosition;	// Prefab表示座標
    

    /// <summary>
    /// Each member is a distinct single bit, so several action types can be OR-ed into one int
    /// mask.
    /// </summary>
    public enum ActionType : int
    {
        Walk        = 0x01,
        Run         = 0x02,
        Jump        = 0x04,
        LookAround  = 0x08,
        LookAt      = 0x10,
        OpenDoor    = 0x20,
        CloseDoor   = 0x40,
        Wait        = 0x80,
        Escape      = 0x100,
        Sleep       = 0x200,
        Sit         = 0x400,
        Pose        = 0x800
    }
    /// <summary>
    /// PlayGimik subtracts one from these values to index gimikObject and astonishAnime, so Cat
    /// maps to element 0 and Pumpkin to element 1.
    /// </summary>
    public enum GimikType : int
    {
        None = 0,
        Cat,
        Pumpkin,
    }
    [Serializable]
    public class Action
    {
        public Vector3 point;
        public ActionType type;
        public Vector3 paramPoint;
        public float paramFloat1;
        public float paramFloat2;
        public float randomPosition;
        public GimikType gimik;
    }
    [Serializable]
    public class Route
    {
        public string routeName;
        public Action[] actions;
        public int nextRoutes;
        public bool returnRoute;
        public bool disableHistory;
        public bool usableSingle;
        public bool isUsing;
        /// <summary>
        /// Marked NonSerialized, so it is not saved with the inspector data and starts at 0 each
        /// time the object loads.
        /// </summary>
        [NonSerialized]
        public long lastUseTime;
        public int relationalRoute;
    }
    public class RoutineParam
    {
        public Vector3 entryPoint;
    }
    
    [SerializeField]
    private GameObject[] openDoorObjects;
    [SerializeField]
    private GameObject[] openDoorParticle;
    [SerializeField]
    private GameObject[] closeDoorObjects;
    /// <summary>
    /// Counts OpenDoor calls not yet matched by CloseDoor; the open objects stay visible while it
    /// is above zero.
    /// </summary>
    private int doorCount;

    // OnGimikObject
    [SerializeField]
    private GameObject[] gimikObject;
    [SerializeField]
    private AnimationClip[] astonishAnime;
    [SerializeField]
    private AnimationClip[] defaultAnime;
    /// <summary>
    /// Countdown in seconds to the next idle gimik animation; it starts at 0, so the first
    /// animation is attempted on the first fixed frame.
    /// </summary>
    private float autoGimikAnimeInterval;
    [SerializeField]
    private float minAutoGimikAnimeInterval = 3.0f;
    [SerializeField]
    private float maxAutoGimikAnimeInterval = 8.0f;
    
    // 猫制御(同時に呼べる上限数制御)
    private int catCount;
    [SerializeField]
    private int capacity = 4;
    [SerializeField]
    public int exitParsent = 20;

    public override Vector3[] GetEntryPoints()
    {
        return new Vector3[] { RevisionTurn(entryPoint) };
    }
    
    /// <summary>
    /// 何かやっているとき
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        return catCount != 0;
    }
    
    /// <summary>
    /// 全部が忙しい状態になっているか
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        // 同時に呼ぶことが可能な数と同じなら、全部忙しい
        return capacity <= catCount;
    }

    /// <summary>
    /// アニメーションが再生中か
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        return false;
    }
    
    /// <summary>
    /// エントリーポイントごとの予約状態を取得
    /// </summary>
    /// <param name="entryPointIndex"></param>
    /// <returns></returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return false;
    }
    
    /// <summary>
    /// アニメーションを行ったかいないか
    /// </summary>
    /// <returns>
    /// アニメを始めるかどうかのフラグ
    /// true	アニメーション可能とする（誰も呼んでいない状態）
    /// False	アニメーション不可とする（誰かすでに呼んでいる状態）
    /// </returns>
    public override bool IsAnimationEnable()
    {
        // まだ呼び出されていないのであれば
        return (catCount == 0);
    }
    
#region Can-Usable

    protected override Param IsUsable(Character chara)
    {
        //　これ以上呼べない場合は終了
        if ( IsAllBusy() )
        {
            // With capacity 4 and catCount 4, IsAllBusy is true and no parameter is made for any
            // further character.
            return null;
        }

        // エントリーポイントを取得
        var position = chara.transform.localPosition;
        var entry = TransformPoint(entryPoint);
        
        // 範囲チェック
        if ((entry - position).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
        {
            return null;
        }
                                   
        //呼び出せたらパラメータを作成
        var param = new RoutineParam();
        param.entryPoint = entry;
        return CreateParam(CharacterState.Decoparts_SnowCastle2, param);
    }

#endregion

    
    /// <summary>
    /// ドアの状態をリセット
    /// </summary>
    void Start()
    {
        // Starts every instance with the closed door objects shown and the count at zero.
        _ResetDoorState();
    }

    protected override void Update()
    {
        base.Update();

        // While the object is not fixed, the door count is forced back to zero every frame and the
        // gimik timer does not run.
        if (!objManager.IsFixed())
        {
            _ResetDoorState();
            return;
        }
        // オリジナルギミック
        _UpdateGimik();
    }
    
    /// <summary>
    /// Tapアクション（キャットボックス上でのTapアクション反応）
    /// </summary>
    public override void TapAction()
    {
        EffectStart();
    }

    /// <summary>
    /// キャットボックスエフェクト
    /// </summary>
    public void EffectStart()
    {
        if (TapParticle.Length <= 0)
        {
            return;
        }
        
        foreach (var obj in TapParticle)
        {
            if (obj != null)
            {
                // A turned object uses only the prefabs whose names end in ___turn, while an
                // unturned one uses only the plain names; other entries in TapParticle are
                // ignored. In both cases the left effect goes to z = 1 and the right one to z =
                // -1.
                if (!IsTurned())
                {
                    // タップエフェクトを生成
                    if (obj.name == "TapParticle2_L")
                    {
                        GameObject i = (GameObject)GameObject.Instantiate(obj);
                        i.transform.parent        = this.transform;
                        i.transform.localPosition = new Vector3( 0F, 3.5F, 1F );
                    }
                    else if (obj.name == "TapParticle2_R")
                    {
                        GameObject i = (GameObject)GameObject.Instantiate(obj);
                        i.transform.parent        = this.transform;
                        i.transform.localPosition = new Vector3( 0F, 3.5F, -1F );
                    }
                }
                else
                {
                    // タップエフェクトを生成_Turn
                    if (obj.name == "TapParticle2_L___turn")
                    {
                        GameObject i = (GameObject)GameObject.Instantiate(obj);
                        i.transform.parent        = this.transform;
                        i.transform.localPosition = new Vector3( 0F, 3.5F, 1F );
                    }
                    else if (obj.name == "TapParticle2_R___turn")
                    {
                        GameObject i = (GameObject)GameObject.Instantiate(obj);
                        i.transform.parent        = this.transform;
                        i.transform.localPosition = new Vector3( 0F, 3.5F, -1F );
                    }
                }
            }
        }
    }

    private void _SetDoorObjects(bool open)
    {
        // The two groups are always set to opposite states, so exactly one of them shows.
        foreach (var go in openDoorObjects)
        {
            go.SetActive(open);
        }
        foreach (var go in closeDoorObjects)
        {
            go.SetActive(!open);
        }
    }

    private void _ResetDoorState()
    {
        doorCount = 0;
        _SetDoorObjects(false);
    }

    public void OpenDoor()
    {
        // Post-increment: only the 0 to 1 step opens the door. For example, two characters call
        // OpenDoor and the count goes 0→1 (door shown, particle spawned), then 1→2 with no visual
        // change.
        if (doorCount++ == 0)
        {
            _SetDoorObjects(true);
            if (openDoorParticle.Length > 0)
            {
                foreach (var go in openDoorParticle)
                {
                    if (go != null)
                    {
                        if (!IsTurned())
                        {
                            // ドアオープンエフェクトを生成
                            if (go.name == "OpenDoorParticle")
                            {
                                GameObject i = (GameObject)GameObject.Instantiate(go);
                                i.SetParent(this.transform);
                                // The particle sits at x = -3 normally and at x = 3 on a turned
                                // object, which mirrors it to the other side.
                                i.transform.localPosition = new Vector3( -3F, 3.5F, -0.1F );
                            }
                        }
                        else
                        {
                            // ドアオープンエフェクトを生成_Turn
                            if (go.name == "OpenDoorParticle___turn")
                            {
                                GameObject i = (GameObject)GameObject.Instantiate(go);
                                i.SetParent(this.transform);
                                i.transform.localPosition = new Vector3( 3F, 3.5F, -0.1F );
                            }
                        }
                    }
                }
            }
        }
    }

    public void CloseDoor()
    {
        // Pre-decrement: the door closes only on the 1 to 0 step. Continuing the example, 2→1
        // keeps it open and 1→0 shows the closed objects.
        if ((-- doorCount) == 0)
        {
            _SetDoorObjects(false);
        }
    }

    public void PlayGimik(GimikType type)
    {
        // gimikObject and astonishAnime must be parallel arrays ordered by GimikType value.
        var index = (int)type - 1;
        gimikObject[index].animation.Play(astonishAnime[index].name);
    }

    private void _UpdateGimik()
    {
        // For example, if 3.2 seconds were drawn, the timer runs down by frame time and the next
        // animation fires on the first frame it reaches 0 or below; then a new interval between
        // the min and max is drawn.
        autoGimikAnimeInterval -= Time.deltaTime;
        if (autoGimikAnimeInterval > 0.0f)
        {
            return;
        }
        autoGimikAnimeInterval = UnityEngine.Random.Range(minAutoGimikAnimeInterval, maxAutoGimikAnimeInterval);

        if (gimikObject.Length > 0)
        {
            // The integer overload of Random.Range excludes its upper bound, so any index from 0
            // to Length-1 can be chosen. defaultAnime is read with the same index.
            int index = UnityEngine.Random.Range(0, gimikObject.Length);
            var anime = gimikObject[index].animation;
            // Objects already playing are skipped, so an astonish animation started by PlayGimik
            // is not cut off by the idle one.
            if (anime != null && ! anime.isPlaying)
            {
                anime.Play(defaultAnime[index].name);
            }
        }
    }

    public void Assign()
    {
        // Must be paired with Release; together they move the count that IsAllBusy compares
        // against capacity.
        ++ catCount;
    }

    public void Release()
    {
        -- catCount;
    }

    public void ResetUsingFlag()
    {
        // Clears the isUsing flag on every route, whatever state it was in.
        foreach (var r in routes)
        {
            r.isUsing = false;
        }
    }


}
