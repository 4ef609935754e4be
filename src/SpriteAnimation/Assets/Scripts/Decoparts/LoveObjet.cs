/*
 * Drives a seat object whose sprite and mask sprite are reapplied every frame to match the turn
 * state, and which lets characters claim its entry points. Occupancy lives in the used bitmask,
 * one bit per entry point. simultaneousUse decides whether the busy queries treat the object as
 * full after one claim or only after all bits are set. IsUsable claims the first free in-range
 * point and packs that index's jump, sit and offset points, with the sit timings, into a
 * RoutineParam for changeState. The holder later returns its useMask to Finish.
 */
using UnityEngine;

public class LoveObjet : DecopartsManager
{
    /// <summary>
    /// Sprite names that Update looks up in the atlas. The first pair is used for the normal facing
    /// and the second pair when TurnFlag is set.
    /// </summary>
    const string         defaultTexture     = "Item1533";
    const string         turnedTexture      = "LOVEOBJET_L";
    const string         defaultMaskTexture = "LOVEOBJET_R_mask";
    const string         turnedMaskTexture  = "LOVEOBJET_L_mask";
    [SerializeField]     bool simultaneousUse;
    [SerializeField]     Vector3[] entryPoints;
    [SerializeField]     Vector3[] jumpPoints;
    [SerializeField]     Vector3[] sitPoints;
    [SerializeField]     Vector3[] offsetPoints;
    [SerializeField]     Vector3   maskOffset;
    [SerializeField]     Vector3   defaultMaskOffset;
    int                  used;
    [SerializeField]     GameObject mask;
    exAtlas                         atlas;
    exSprite                        loveObjetSprite;
    exSprite                        maskObjectSprite;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_LoveObjet;
    [SerializeField] float sitTime = 0.8f;
    [SerializeField] float sitStartTimiing = 0.7f;
    [SerializeField] float sideSitTime = 0.8f;
    [SerializeField] float sideSitStartTiming = 0.7f;

    [SerializeField] float minSitTime = 5f;
    [SerializeField] float maxSitTime = 10f;

    [SerializeField] float minSleepTime = 10f;
    [SerializeField] float maxSleepTime = 15f;

    [SerializeField]
    Vector2 textureScale = new Vector3( 0.032f, 0.032f );    // 通常のテクスチャに対する倍率

    /// <summary>
    /// 起点情報取得.
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        // Returns the serialized array as it is, without RevisionTurn. IsUsable compares against
        // the same untransformed points.
        return entryPoints;
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 sitPoint;
        public Vector3 offsetPoint;
        public Vector3 maskOffset;
        public float sitTime;
        public float sitStartTiming;
        public int   useMask;
        public float minActionTime;
        public float maxActionTime;
    }
    
    /// <summary>
    /// いずれかが起点で使用中が.
    /// </summary>
    /// <returns>true/false.</returns>
    public override bool IsBusy()
    {
        return used != 0;
    }

    /// <summary>
    /// 全ての起点が使用中か.
    /// </summary>
    public override bool IsAllBusy()
    {
        // Without simultaneous use, any claim fills the object. With it, all entry bits must be
        // set, for example 7 for three entry points.
        return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1<<entryPoints.Length)-1));
    }

    /// <summary>
    /// アニメーション中に状態変更出来るか.
    /// </summary>
    /// <returns>true/false.</returns>
    public override bool IsPlayingAnimation()
    {
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

    /// <summary>
    /// 起点位置から使用中か判定.
    /// </summary>
    /// <param name="entryPointIndex">起点指定.</param>
    /// <returns>true/false.</returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // With simultaneous use, only this index's own bit counts. Otherwise any claim makes every
        // point busy.
        return simultaneousUse ? (((1 << entryPointIndex) & used) != 0) : (used != 0);
    }

    protected override void Awake()
    {
        base.Awake();
        loveObjetSprite = transform.GetComponent<exSprite>();
        // The mask object must carry its own exSprite. The atlas is taken from the main sprite and
        // used for both sprites.
        maskObjectSprite = mask.transform.GetComponent<exSprite>();
        atlas = loveObjetSprite.atlas;
        used = 0;
    }

    protected override void Update()
    {
        base.Update();
		// Scale and sprite choice are reapplied every frame, so a change of TurnFlag shows on the
		// next Update.
		loveObjetSprite.scale = textureScale;
        maskObjectSprite.scale = textureScale;
        if(objManager.TurnFlag)
        {
            loveObjetSprite.SetSprite(atlas, atlas.GetIndexByName(turnedTexture), true);
            maskObjectSprite.SetSprite(atlas, atlas.GetIndexByName(turnedMaskTexture), true);
            mask.transform.localPosition = maskOffset;
        } else {
            loveObjetSprite.SetSprite(atlas, atlas.GetIndexByName(defaultTexture), true);
            maskObjectSprite.SetSprite(atlas, atlas.GetIndexByName(defaultMaskTexture), true);
            mask.transform.localPosition = defaultMaskOffset;
        }
		
		// ロードの優先度を高める.テクスチャが未作成時、起動時にゲームオブジェクトが
		// 作成された場合に描画漏れが発生しない様にしている.
		loveObjetSprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.NECESSARY );
		maskObjectSprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.NECESSARY );
		
        // Blit completion is reported for each sprite once its load is complete. The load request
        // above is repeated every frame regardless.
        if (loveObjetSprite.IsLoadComplete())
        {
            DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(loveObjetSprite);
        }
        if (maskObjectSprite.IsLoadComplete())
        {
            DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(maskObjectSprite);
        }
    }

    /// <summary>
    /// 終了処理.
    /// </summary>
    /// <param name="useMask">使用マスク.</param>
    public void Finish( int useMask )
    {
        // 使用ビットから取り外し
        used &= ~useMask;
    }

    /// <summary>
    /// 使用可能か判定.
    /// </summary>
    /// <param name="chara">対象キャラクター.</param>
    /// <returns>使用パラメータ.</returns>
    protected override Param IsUsable(Character chara)
    {
        Vector3 p = chara.transform.localPosition - transform.localPosition;

        for (int i = 0, max = entryPoints.Length; i < max; ++i )
        {
            Vector3 entryPoint = entryPoints[i];
            // Bit i marks entry point i. This bit also becomes param.useMask.
            int     bit = 1 << i;

            // 使用中。
            if ((used & bit) != 0)
                continue;

            // 範囲チェック
            if ((entryPoint - p).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;

            // 行動を行う。
            {
                RoutineParam param = new RoutineParam();
                param.entryPoint = entryPoint;
                param.sitStartTiming = sitStartTimiing;
                // jumpPoints, sitPoints and offsetPoints are read at i, so each needs as many
                // elements as entryPoints.
                param.jumpPoint = jumpPoints[i];
                param.sitTime = sitTime;
                param.sitPoint = sitPoints[i];
                param.offsetPoint = offsetPoints[i];
                // Every claim copies the same maskOffset, whichever entry point is used.
                param.maskOffset = maskOffset;
                param.useMask = bit;
                param.minActionTime = minSitTime;
                param.maxActionTime = maxSitTime;
                // Claimed before returning, so the next call skips this point until Finish clears
                // useMask.
                used |= param.useMask;
                return CreateParam(changeState, param);
            }
        }
        return null;
    }
}
