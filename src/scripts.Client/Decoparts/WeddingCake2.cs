/*
 * Seats characters on a wedding cake, one per entry point, and tracks the taken entries as bits in
 * sits. IsUsable claims the first free entry within reach and passes turned entry, look and action
 * points, sit times and motion chances. Finish clears the bit given by the RoutineParam's useMask.
 */
using UnityEngine;

public class WeddingCake2 : DecopartsManager
{
	[SerializeField]
	private Vector3 lookTarget;
	[SerializeField]
	private Vector3[] entryPoints;
	[SerializeField]
	private Vector3[] actionPoints;
	[SerializeField]
	private Animation[] heartAnimes;
	[SerializeField]
	private float sideSitTime = 0.8f;//サイドにいる時の滞在時間
	[SerializeField]
	private float sideSitStartTiming = 0.7f;//上部への移動時間（サイドから登る時間）
	[SerializeField]
	private float minSitTime = 5f;//上にいられる時間 MIN
	[SerializeField]
	private float maxSitTime = 10f;//上部にいる時間MAX
	// モーション出現確率
	[SerializeField]
	private int sleepPro = 33;//どっかと眠る
	[SerializeField]
	private int gladPro = 33;//喜びで跳ねる

	//どれだけモノが滞在しているかのフラグ
	private int sits;

	public class RoutineParam
	{
		public int index;
		public Vector3 lookPoint;
		public Vector3 entryPoint;//入り口
		public Vector3 actionPoint;
		public int useMask;		

		public float minActionTime;
		public float maxActionTime;

		public int sleepPro;
		public int gladPro;
	}
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	public override bool IsBusy()
	{
		return sits != 0;
	}
	
	public override bool IsAllBusy()
	{
		// Fullness is measured over actionPoints.Length bits; with three action points the mask is
		// 7.
		int mask = (1 << actionPoints.Length) - 1;
		return (sits & mask) == mask;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & 1 << entryPointIndex) != 0;
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}
	
	public void Finish(int useMask)
	{
		sits &= ~useMask;
	}

	public void RequestHeartAnimation(int index)
	{
		// Stopping first makes a repeated request restart the heart clip from its beginning.
		if(heartAnimes[index].isPlaying)
		{
			heartAnimes[index].Stop();
		}
		heartAnimes[index].Play();
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 target = chara.transform.localPosition - transform.localPosition;
		
		
		for (int i = 0; i < entryPoints.Length; i++)
		{
			
			var enrey = RevisionTurn(entryPoints[i]);
			
			var flagbit = 1 << i;
			if ((sits & flagbit) != 0){ // その入口が使われているなら無視
				continue;
			}
			// The character offset and the turned entry point are compared by squared distance
			// against ENTRY_DISTANCE_LIMIT_SQR.
			if ((enrey-target).sqrMagnitude >ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			
			RoutineParam p = new RoutineParam();
			p.index = i;
			p.entryPoint = enrey;
			p.lookPoint = RevisionTurn(lookTarget);
			// actionPoints is read by the entry index, so it needs at least as many entries as
			// entryPoints.
			p.actionPoint = RevisionTurn(actionPoints[i]);
			// For example, entry index 2 gives useMask 4, which Finish later clears.
			p.useMask = flagbit;		
			p.minActionTime = minSitTime;
			p.maxActionTime = maxSitTime;
			p.sleepPro = sleepPro;
			p.gladPro = gladPro;
			
			sits |= p.useMask;//使用中のフラグ立てる
			return CreateParam(CharacterState.Decoparts_WeddingCake2,p);//つかう入り口とキャラクタのデータの状態
		}
		return null;
	}
}
