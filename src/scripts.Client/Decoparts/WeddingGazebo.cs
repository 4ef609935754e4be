/*
 * Lets characters either sit on or dive into a wedding gazebo, and tracks the taken entries as
 * bits in used. When simultaneousUse is false, any taken entry makes the whole gazebo busy;
 * otherwise each entry is busy on its own. IsUsable claims an entry, picks sit or dive, and fills
 * a RoutineParam from per-entry timing arrays. Finish releases the bit and lowers sitCount, which
 * CountUpSitCount raises; while sitCount is at the entry count, a coroutine repeats the first
 * heart animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeddingGazebo : DecopartsManager
{
	[SerializeField]
	private bool simultaneousUse;
	[SerializeField]
	public Vector3[] entryPoints;

	[SerializeField]
	public Vector3[] sitPoints;
	[SerializeField]
	public Vector3[] divePoints;
	[SerializeField]
	private float[] sitTimes;
	[SerializeField]
	private float[] sitStartTimings;
	[SerializeField]
	private float diveParsent;
	[SerializeField]
	private float[] diveTimes;
	[SerializeField]
	private float[] diveStartTimings;
	[SerializeField]
	private float[] diveJumpHeight;
	[SerializeField]
	private float[] diveAnimeSwitchTimings;
	[SerializeField]
	private float[] diveSitupTimes;
	[SerializeField]
	private Vector3[] diveLandingOffset;

	private int used;
	[SerializeField]
	private ParticleSystem dustParticle;
	[SerializeField]
	private Animation[] heartAnimes;
	
	/// <summary>
	/// キャラステータスの変更
	/// </summary>
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_WeddingGazebo;//行動中処理

	private int sitCount;
	private bool isCoroutine;

	[SerializeField]
	private float minSitTime = 5f;//上にいられる時間 MIN
	[SerializeField]
	private float maxSitTime = 10f;//上部にいる時間MAX

	public enum ActionType
	{
		Sit,
		Dive,
	}
	
	public class RoutineParam
	{
		//それぞれの入り口
		public Vector3 entryPoint;//入り口
		public Vector3 actionPoint;//位置
		public ActionType actionType;//座る、ダイブ

		//モノの状態
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		
		public float action2StartTiming;
		
		public float diveJumpHeight;
		public Vector3 diveLandingOffset;
		
		public int useFlag;

		//キャラの滞在時間
		public float minSitTime;
		public float maxSitTime;
	}

	public void EmmitDustParticle()
	{
		if (dustParticle != null) {
			dustParticle.Play ();
		}
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		return
			// 同時使用不可なら1ヶ所使用中で満員
			(!simultaneousUse && used != 0)
			||
			//同時使用可なら全入口使用中で満員
			(simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)//使用中かを返す
	{
		if(simultaneousUse)
		{
			return (1 << entryPointIndex & used) != 0;
		}
		// In exclusive mode the index does not matter: one taken entry blocks them all.
		return used != 0;
	}
	
	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
		// Lowering sitCount ends the _PopHeart loop once the count drops below the number of entry
		// points.
		sitCount --;
	}
	
	protected override Param IsUsable(Character chara)
	{
		//	同時使用不可で使用中ならnull
		if (!simultaneousUse && used != 0)
		{
			return null;
		}

		//	オブジェクトの地面位置から見たキャラクタの位置
		Vector3 target = chara.transform.localPosition - transform.localPosition;
		
		//配置入り口の数だけ判定
		for (int i = 0; i < entryPoints.Length; i++) //チェック件数はエントリー数
		{
			var enrey = RevisionTurn(entryPoints[i]);//入り口までのベクトル
			
			var flagbit = 1 << i;		
			if ((flagbit & used) != 0){ // その入口が使われているなら無視
				continue;
			}
			if ((enrey-target).sqrMagnitude >ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			
			used |= flagbit;	
			
			RoutineParam p = new RoutineParam();
			bool decideSit = true;
			// A zero vector marks an entry with no sit or dive point, and so does an index past
			// the end of the array.
			bool sitValid = (i < sitPoints.Length) && (sitPoints[i] != Vector3.zero);
			bool diveValid = (i < divePoints.Length) && (divePoints[i] != Vector3.zero);
			if (sitValid && diveValid)
			{
				// Random.value lies between 0 and 1, so diveParsent is the dive chance: 0.3 gives
				// a dive about 30% of the time.
				decideSit = UnityEngine.Random.value >= diveParsent;
			}
			else
			{
				// When only one action is valid, that action is chosen.
				decideSit = sitValid;
			}

			if (decideSit)
			{
				p.actionStartTiming = sitStartTimings[i];
				p.actionTime = sitTimes[i];
				p.situpTime = sitTimes[i];
				p.actionPoint = RevisionTurn(sitPoints[i]);
				p.entryPoint = enrey;
				p.actionType = ActionType.Sit;
			}
			else
			{
				// The dive arrays are read by the same index and need an entry for every entry
				// point that can dive.
				p.actionStartTiming = diveStartTimings[i];
				p.actionTime = diveTimes[i];
				p.actionPoint = RevisionTurn(divePoints[i]);
				p.situpTime = diveSitupTimes[i];
				p.action2StartTiming = diveAnimeSwitchTimings[i];
				p.diveJumpHeight = diveJumpHeight[i];
				p.diveLandingOffset = diveLandingOffset[i];
				p.entryPoint = enrey;
				p.actionType = ActionType.Dive;
			}
			p.useFlag = flagbit;		
			p.minSitTime = minSitTime;
			p.maxSitTime = maxSitTime;
			
			return CreateParam(changeState,p);//つかう入り口とキャラクタのデータの状態
		}
		return null;
	}
	
	public void RequestHeartAnimation(int index)
	{
		if(heartAnimes[index].isPlaying)
		{
			heartAnimes[index].Stop();
		}
		heartAnimes[index].Play();
	}

	public void CountUpSitCount()
	{
		sitCount++;
		// The heart loop starts when the count reaches entryPoints.Length, for example 3 with
		// three entry points.
		if (sitCount >= entryPoints.Length) {
			StartCoroutine(_PopHeart());
		}
	}
	
	IEnumerator _PopHeart() {
		float diffTime = 0;
		// Replays use the length of heart 0's clip as the interval, so each replay starts after
		// the previous one would end.
		float waitTime = heartAnimes[0].clip.length;
		while (sitCount >= entryPoints.Length) {
			diffTime += Time.deltaTime;
			if(diffTime>=waitTime) {
				diffTime = 0;
				RequestHeartAnimation (0);		
			}
			yield return null;
		}
	}
	
}
