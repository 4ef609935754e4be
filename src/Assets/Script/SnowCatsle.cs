/*
 * Offers several seats, one per entry point index, and tracks which ones are taken in the `sits`
 * bitmask. IsUsable walks the entry points in order and picks the first free one within range. For
 * that slot it chooses either a sit action or a fixed action, then reserves the bit before
 * returning the parameter. Finish clears the bits it is given, and the busy queries read the mask.
 */
using UnityEngine;
using System;

public class SnowCatsle : DecopartsManager
{
    [SerializeField]
    private CharacterState	changeState = CharacterState.Decoparts_SnowCatsle;

    [SerializeField]
    private Vector3[] entryPoints;
    [SerializeField]
    private Vector3[] sitPoints;
    [SerializeField]
    private Vector3[] fixedPoints;

    [SerializeField]
    private float	sideSitTime              = 0.8f;
    [SerializeField]
    private float	sideSitStartTiming       = 0.7f;
    [SerializeField]
    private float	minSitTime               = 5.0f;
    [SerializeField]
    private float	maxSitTime               = 10.0f;
    [SerializeField]
    private int     sleepPro                = 50;
    [SerializeField]
    private int     minTermCount            = 2;
    [SerializeField]
    private int     maxTermCount            = 5;
    [SerializeField]
    private int     minActionCount          = 2;
    [SerializeField]
    private int     maxActionCount          = 5;
    [SerializeField]
    private float   fixedParsent            = 0.5F;

    public class RoutineParam
    {
        public Vector3  entryPoint;
        public Vector3  actionPoint;
        public int      useMask;        // 0x01:左, 0x02:右
        public float    minActionTime;
        public float    maxActionTime;
        public int      sleepPro;
        public int      minTermCount;
        public int      maxTermCount;
        public int      minActionCount;
        public int      maxActionCount;
        public bool     fixedFlag;
    }
    
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// 何かやっているとき
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        return sits != 0;
    }

    /// <summary>
    /// 全部が忙しい状態になっているか
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        // With three sit points, bit is (1 << 3) - 1 = 0b111. A mask of 0b101 is not all busy,
        // while 0b111 is.
        int bit = (1 << sitPoints.Length) - 1;
        return ((sits & bit) == bit);
    }

    /// <summary>
    /// エントリーポイントごとの予約状態を取得
    /// </summary>
    /// <param name="entryPointIndex"></param>
    /// <returns></returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Entry point i, sit point i and fixed point i share bit 1 << i, so reserving one index
        // reserves all three.
        return ((sits & (1 << entryPointIndex)) != 0);
    }

    /// <summary>
    /// アニメーションが再生中か
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }
	
    /// <summary>
    /// Bit i is set while seat i is reserved. Awake sets it to zero, IsUsable sets bits and Finish
    /// clears them.
    /// </summary>
    private int sits;
    
    protected override void Awake()
    {
        base.Awake();
        sits = 0;
    }
    
    public void Finish(int useMask)
    {
        // Clears only the bits in useMask; other seats stay reserved.
        sits &= ~useMask;
    }
    
    protected override Param IsUsable(Character chara)
    {
        var basePosition = this.transform.localPosition;
        // The character's position is made relative to this object so it can be compared with
        // turn-adjusted local entry points.
        var position = chara.transform.localPosition - basePosition;
        for (int i = 0; i < entryPoints.Length; ++ i)
        {
            // 判定前に調製（逆転・オフセット分を加味）
            var entryPoint = RevisionTurn(entryPoints[i]);
                        
            // 衝突していないかどうか
            int bit = (1 << i);
            // Taken seats are skipped, so the loop falls through to the next index.
            if ((sits & bit) != 0)  continue;
            
            // 範囲チェック
            if ((entryPoint - position).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)  continue;

            bool fixedSit = true;
            // A zero vector means no point is set for this index.
            bool sitExist = ( i < sitPoints.Length && sitPoints[i] != Vector3.zero );
            bool fixExist = ( i < fixedPoints.Length && fixedPoints[i] != Vector3.zero );

            // When both points exist, a random value at or above fixedParsent picks sitting; with
            // 0.5 each has about even odds. When only one exists, that one is used.
            if ( sitExist && fixExist )
            {
                fixedSit = ( UnityEngine.Random.value >= fixedParsent );
            }
            else
            {
                fixedSit = sitExist;
            }
            
            //呼び出せたらパラメータを作成
            var param = new RoutineParam();
            param.entryPoint = entryPoint;
            if ( fixedSit )
            {
                //sit
                param.actionPoint = RevisionTurn(sitPoints[i]);
                param.useMask = bit;
                param.minActionTime = minSitTime;
                param.maxActionTime = maxSitTime;
                param.sleepPro = sleepPro;
                param.fixedFlag = false;
            }
            else
            {
                //fixed
                param.actionPoint = RevisionTurn(fixedPoints[i]);
                param.useMask = bit;
                param.minActionTime = minSitTime;
                param.maxActionTime = maxSitTime;
                param.minTermCount = minTermCount;
                param.maxTermCount = maxTermCount;
                param.minActionCount = minActionCount;
                param.maxActionCount = maxActionCount;
                param.sleepPro = sleepPro;
                param.fixedFlag = true;
            }
            // The seat is reserved before the parameter is returned, so the next call, even in the
            // same frame, skips this index.
            sits |= param.useMask;
            return CreateParam(changeState, param);
        }
		
        return null;
    }
}
