/*
 * Lets cats sit at the bowl, one per entry point. IsUsable walks the entry points in order and
 * skips any whose bit is set in sits or that lies beyond ENTRY_DISTANCE_LIMIT_SQR from the
 * character. It reserves the first match and hands the character state a RoutineParam with the
 * same-index sit point, the sit time range and sleepPro. Finish clears that bit again.
 */
using UnityEngine;

public class GoldFishBowl : DecopartsManager
{
	/// <summary>
	/// 使う座標郡
	/// </summary>
	[SerializeField]
	Vector3[] entryPoints;
    [SerializeField]
    Vector3[] sitPoints;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_GoldFishBowl;	// Characterのステート変更対象のステート
	/// <summary>
    /// 浸かったままだった時の、浸かる時間
	/// </summary>
	[SerializeField]
    float sideSitTime = 0.8f;	// 浸かり始めてから、他の事をしに行くまでの時間
	/// <summary>
    /// 浸かりはじめるタイミング（キーフレーム）
	/// </summary>
	[SerializeField]
    float sideSitStartTiming = 0.7f;	// 浸かり始めるタイミング(時間ではなく、キーフレーム）
    [SerializeField]
    float minSitTime = 5.0f;
    [SerializeField]
    float maxSitTime = 10.0f;
    [SerializeField]
    int sleepPro = 50;

    /// <summary>
    /// Bit i is set while entry i is taken. IsAllBusy compares against one bit per sit point; for
    /// example, two points need 0b11.
    /// </summary>
    int sits = 0;				// 占有フラグ
    public class RoutineParam
    {
        public Vector3 entryPoint;      //!< 入場座標
        public Vector3 sitPoint;        //!< 浸かる座標
        public int useMask;             //!< 占有フラグ
        public float minActionTime;     //!< 行動時間の最小値
        public float maxActionTime;     //!< 行動時間の最大値
        public int sleepPro;            //!< 釣りせず眠る確率
    }
	
    public override Vector3[]	GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool		IsBusy() { return sits != 0; }
    public override bool        IsAllBusy() { int full = ((1 << sitPoints.Length) - 1); return (sits & full) == full; }
    public override bool        IsBusyByEntryPoint(int entryPointIndex) { return (sits & (1 << entryPointIndex)) != 0; }
    public override bool        IsPlayingAnimation() { return IsAllBusy(); }
    
    protected override void		Awake() { base.Awake(); sits = 0; }

    public void Finish(int useMask)
    {
        sits &= ~useMask;
    }

    protected override Param IsUsable( Character chara )
	{
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        // sitPoints must have at least as many elements as entryPoints, because both are read with
        // index i.
        for( int i = 0; i < entryPoints.Length; ++i )
		{
            Vector3 entryPos = RevisionTurn(entryPoints[i]);
            int maskFlg = ( 1 << i );

			if( ( sits & maskFlg ) != 0 )
				continue;

            Vector3 diff = entryPos - pos;
            if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;
            
            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPos;
            param.sitPoint = RevisionTurn(sitPoints[i]);
            param.useMask = maskFlg;
            param.minActionTime = minSitTime;
            param.maxActionTime = maxSitTime;
            param.sleepPro = sleepPro;

            // Reserved before the state is created; the same mask comes back through Finish.
            sits |= param.useMask;

            return CreateParam( changeState, param );
		}
		
		return null;
	}	
}
