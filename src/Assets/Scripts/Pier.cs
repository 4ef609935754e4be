/*
 * Runs the fishing spots on one pier. A bitmask over the routes set in the editor records which
 * route indexes are in use. A Position (pier plus index) keys per-spot tables for the arrived
 * character, the spawned rod, the spawned line and the exclamation markers. The cat drives each
 * session through the Notify methods in order: arrival registers the character, pre-start spawns
 * the rod, start spawns the line from the rod tip to the fishing circle and retains textures, and
 * end removes both and releases the textures. Each step looks up entries that the previous step
 * added under the same Position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Pier : MonoBehaviour {
    [System.Serializable]
    public class Route {
        public Vector3[] Points;
    }

    /// <summary>
    /// Equality over Pier and Index together, given as comparer methods; EntryGrid and Routes play
    /// no part in it.
    /// </summary>
    public class Position : EqualityComparer<Position> {
        public Pier Pier;
        public int Index;
        public int EntryGrid;
        public Vector3[] Routes;

        public override int GetHashCode(Position position) {
            return position.Pier.GetHashCode() ^ position.Index.GetHashCode();
        }

        public override bool Equals(Position p0, Position p1) {
            return (p0.Pier == p1.Pier && p0.Index == p1.Index);
        }
    }

    // マスにおける猫の入口数
    // -1 未定
    [SerializeField]
    public int EntryGrid = 0;

    // Editor設定
    [SerializeField]
    public Route[] Routes;

    [SerializeField]
    public FishingCircle2 Circle;

    [SerializeField]
    private FishManager fishManager;

    //Used Materials
    public Material[] m_usedMaterial;

    // 使用されているRouteのマスク
    private int UsedPointMask = 0;
    private int AllUsedMask = 0;

    /// <summary>
    /// These dictionaries are created without a comparer, so their keys match by Position instance,
    /// and callers must pass back the same object they registered.
    /// </summary>
    private Dictionary<Position, Character> position2character = new Dictionary<Position, Character>();

    private Dictionary<Position, FishingLine> lineTable = new Dictionary<Position, FishingLine>();

    private Dictionary<Position, FishingRod> rodTable = new Dictionary<Position, FishingRod>();

    [SerializeField]
    private GameObject linePrefab;

    [SerializeField]
    private GameObject rodPrefab;

    [SerializeField]
    private GameObject bikkuriPrefab;
    [SerializeField]
    private Vector3 bikkuriOffset;

    private Dictionary<Position, Bikkuri> bikkuriTable = new Dictionary<Position, Bikkuri>();

    void Awake() {
        // One bit per route. With 3 routes this is (1 << 3) - 1 = 7, binary 111, which CatAssign
        // compares against to tell that every route is taken.
        AllUsedMask = (1 << Routes.Length) - 1;
    }

    void Start() {
        Circle.pier = this;
        return;
    }

    /// <summary>
    /// Returns the lowest clear bit of UsedPointMask and marks it used. With mask 101 and 3 routes,
    /// bit 1 is the first clear bit, so it returns 1 and the mask becomes 111. If the first
    /// Routes.Length bits are all set, the loop ends with n equal to Routes.Length and that bit is
    /// set instead, so callers check AllUsedMask first, as CatAssign does.
    /// </summary>
    public int AcquirePoint() {
        int count = this.UsedPointMask;
        int length = Routes.Length;

        int n = 0;
        int m = 1;
        for(;n < length; ++n) {
            if ((count & m) == 0) {
                break;
            }
            m += m;
        }
        UsedPointMask |= 1 << n;
        return n;
    }

    public void ReleasePoint(Position position) {
        int n = position.Index;
        // XOR toggles the bit, so it clears only a bit that is set; each acquired index is
        // released once. The & 0x1F keeps the shift within 0 to 31.
        UsedPointMask ^= 1 << (n & 0x1F);
    }

    /// <summary>
    /// 猫を見当てる
    /// </summary>
    public void CatAssign() {
        // チュートリアル時、矢印を消す
        GameObject go = transform.FindChild("TutorialGameArrowParent").gameObject;
        go.SetActive(false);

        if (PlayerController.GetFreeCatCount() > 0) {
            // Acquires only while at least one route bit is still clear.
            if (this.UsedPointMask != AllUsedMask) {
                int n = AcquirePoint();

                var pos = new Position { Pier = this, Index = n, EntryGrid = this.EntryGrid };

                var basePosition = transform.localPosition;
                // Route points are stored relative to the pier, so they are shifted by its local
                // position: a point (1, 0, 0) on a pier at (5, 2, 0) becomes (6, 2, 0).
                pos.Routes = Array.ConvertAll(Routes[n].Points, p => p + basePosition);
            } else {
                /* 使用中 */
            }
        } else {
            UIController.OpenCatEmptyDialog();
        }
    }

    /// <summary>
    /// 釣り開始
    /// </summary>
    public void FishingStart(Vector3 touchPositionOnScreen) {
        if (position2character.Count <= 0) {
            return;
        }

        // とりあえず最初に当たった一匹
        Position key = position2character.Keys.First();
        Character chara = position2character[key];
        // 待ち状態ならば座標を決定する
        if (chara.GetStateClass<CharacterState_Fishing>().IsWaiting()) {
            Vector3 fishingPos = GameCamera.Get().ScreenToWorldPoint(touchPositionOnScreen);
            // The touch is converted to world space, but the circle keeps its own z, so only x and
            // y move.
            Circle.SetFishingPosition(new Vector3(fishingPos.x, fishingPos.y, Circle.transform.position.z));
            Circle.fishingCollider.SetActive(true);
        }

        // Called whether or not the character was waiting; only the circle placement depends on
        // that state.
        chara.GetStateClass<CharacterState_Fishing>().StartFishing();
    }

    // パターン１：猫
    public void NotifyPreStartFishingFromCat(Character character, Pier.Position position) {
        _ActiveFishingRod(character, position);
        transform.Find("FishingArea").animation.Stop("FishingAreaAnimation");
        transform.Find("FishingArea").GetComponent<exSprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }

    public void NotifyArrival(Position position, Character character) {
        // Dictionary.Add throws if this Position is already registered, so a spot must end through
        // NotifyEndFishingFromCat before it is reused.
        position2character.Add(position, character);

        Animation anime = transform.Find("FishingArea").animation;
        anime["FishingAreaAnimation"].time = 0.0f;
        anime.Play("FishingAreaAnimation");
    }

    public void NotifyStartFishingFromCat(Character character, Pier.Position position) {
        // The line starts at the rod tip taken from rodTable, so NotifyPreStartFishingFromCat must
        // already have run for this Position.
        _ActiveFishingLine(character, position);
        // Each retain here is matched by the release in NotifyEndFishingFromCat.
        _LoadTexture();

        // StartCircleの拡縮を開始
        Circle.transform.parent.gameObject.SetActive(true);
        FishingController.sInstance.SetDefaultUIView(false);

        Circle.SetStartCircle(character);
    }

    public void NotifyEndFishingFromCat(Character character, Pier.Position position) {
        _InactiveFishingLine(position);
        _InactiveFishingRod(position);

        // 魚を暗くする
        if (FishingController.m_TargetFish != null) {
            FishingController.m_TargetFish.Hide();
        }

        position2character.Remove(position);
        _UnloadTexture();

        // StartCircleを非表示に
        Circle.transform.Find("StartCircle").gameObject.SetActive(false);

        // ゲームカメラからはずす.
        GameCamera.StopTracking();
        FishingController.sInstance.SetDefaultUIView(true);
    }

    public void SetTargetFish(GameObject obj) {
        if(obj == null) {
            return;
        }
        
        // Takes the first line in lineTable and the character under the same key, so that Position
        // must also be in position2character. The line's end moves from the circle to the fish.
        Position key = lineTable.Keys.First();
        FishingLine line = lineTable[key];
        line.SetEndPoint(obj.transform, Vector3.zero);
        line.Mode = FishingLine.MODE.Tight;

        Character chara = position2character[key];

        obj.GetComponent<FishFightMover>().character = chara;
        obj.GetComponent<Fish>().Cat = chara;
        
        CharacterState_Fishing state = chara.GetStateClass<CharacterState_Fishing>();
        state.StartFight();
    }

    public void HitTargetFish(GameObject obj) {
    }

    private void _ActiveFishingLine(Character chara, Pier.Position position) {
        GameObject go = (GameObject)Instantiate(this.linePrefab);
        FishingLine line = go.GetComponent<FishingLine>();

        lineTable.Add(position, line);
        line.SetBeginPoint(rodTable[position].GetTopPointTransform(), Vector3.zero);
        line.SetEndPoint(Circle.transform, Vector3.zero);
        line.Mode = FishingLine.MODE.Tight;
        line.Setup(chara);

        rodTable[position].Line = line;
    }

    private void _InactiveFishingLine(Position position) {
        Destroy(lineTable[position].gameObject);
        lineTable.Remove(position);
    }

    private void _ActiveFishingRod(Character chara, Pier.Position position) {
        GameObject go = (GameObject)Instantiate(this.rodPrefab);
        FishingRod rod = go.GetComponent<FishingRod>();

        this.rodTable.Add(position, rod);
        rod.Setup(chara);

        chara.GetStateClass<CharacterState_Fishing>().Rod = rod;
    }

    private void _InactiveFishingRod(Position position) {
        Destroy(rodTable[position].gameObject);
        rodTable.Remove(position);
    }

    private void _ActiveBikkuri(Position position) {
        GameObject go = (GameObject)Instantiate(bikkuriPrefab);
        go.transform.parent = transform;
     
        Vector3[] routes = this.Routes[position.Index].Points;

        // ビックリマークの位置は先端から離す
        go.transform.position = transform.position + routes[routes.Length - 1] + bikkuriOffset;

        Bikkuri bikkuri = go.GetComponent<Bikkuri>();

        bikkuriTable.Add(position, bikkuri);
        bikkuri.Open(_TapBikkuri, position);
    }

    private void _TapBikkuri(object param) {
        Position position = (Position)param;
        Debug.Log("Bikkuri " + position.Index);
    }

    void _InactiveBikkuri(Position position) {
        Bikkuri bikkuri = bikkuriTable[position];
        bikkuriTable.Remove(position);

        bikkuri.Close();
    }
    protected void _LoadTexture()
    {
        // ストーリーシーンなどでゲームを通らずにShaderが読み込まれるので、
        // 最低限の辻褄を合わせておく

        foreach (Material mat in m_usedMaterial)
        {
            TextureManager.Retain(mat);
        }
    }

    protected void _UnloadTexture()
    {
        foreach (Material mat in m_usedMaterial)
        {
            TextureManager.Release(mat);
        }
    }
}
