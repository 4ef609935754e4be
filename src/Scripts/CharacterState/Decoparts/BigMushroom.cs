using UnityEngine;

public class BigMushroom : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;		//!< 入場座標
		public CharaAnime animeType;	//!< 動作パターン(座り・就寝)
		public Vector3 sitLandPoint;	//!< 座る前に立つ座標
		public Vector3 sitPoint;		//!< 座る座標
		public Vector3 sleepPoint;		//!< 寝る座標
		public float minSitTime;
		public float maxSitTime;
		public float minSleepTime;
		public float maxSleepTime;
		public int useMask;				//!< 占有フラグ
	}

	[SerializeField]
	Vector3[] entryPoints;
	[SerializeField]
	CharaAnime[] animeTypes;			// 入場座標ごとの動作(Sit か Sleeping)
	[SerializeField]
	Vector3[] sitLandPoints;
	[SerializeField]
	Vector3[] sitPoints;
	[SerializeField]
	Vector3[] sleepPoints;
	[SerializeField]
	float minSitTime = 5.0f;
	[SerializeField]
	float maxSitTime = 10.0f;
	[SerializeField]
	float minSleepTime = 10.0f;
	[SerializeField]
	float maxSleepTime = 20.0f;
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_BigMushroom;

	int used = 0;						// 占有フラグ

	public override Vector3[]	GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool		IsBusy() { return used != 0; }
	public override bool		IsAllBusy() { int full = ((1 << entryPoints.Length) - 1); return (used & full) == full; }
	public override bool		IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }
	public override bool		IsPlayingAnimation() { return IsAllBusy(); }

	protected override void		Awake() { base.Awake(); used = 0; }

	public void Finish(int useMask)
	{
		used &= ~useMask;
	}

	protected override Param IsUsable( Character chara )
	{
		Vector3 pos = chara.transform.localPosition - transform.localPosition;

		for( int i = 0; i < entryPoints.Length; ++i )
		{
			int maskFlg = ( 1 << i );
			if( ( used & maskFlg ) != 0 )
				continue;

			Vector3 entryPos = RevisionTurn(entryPoints[i]);
			if( ( entryPos - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				continue;

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPos;
			param.animeType = animeTypes[i];
			param.sitLandPoint = RevisionTurn(sitLandPoints[i]);
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.sleepPoint = RevisionTurn(sleepPoints[i]);
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			param.minSleepTime = minSleepTime;
			param.maxSleepTime = maxSleepTime;
			param.useMask = maskFlg;

			used |= maskFlg;

			return CreateParam( changeState, param );
		}

		return null;
	}
}
