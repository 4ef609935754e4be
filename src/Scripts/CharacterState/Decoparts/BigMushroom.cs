/*
 * Gives a cat a free seat on the mushroom, together with that seat's entry, landing, sit and sleep
 * points, its action, and the timing ranges.
 */
using UnityEngine;

public class BigMushroom : SeatDecoparts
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

	protected override Param IsUsable( Character chara )
	{
		int i = TakeSeat( chara );
		if( i < 0 )
			return null;

		RoutineParam param = new RoutineParam();
		// Points are flipped with RevisionTurn when the mushroom is turned.
		param.entryPoint = RevisionTurn(entryPoints[i]);
		param.animeType = animeTypes[i];
		param.sitLandPoint = RevisionTurn(sitLandPoints[i]);
		param.sitPoint = RevisionTurn(sitPoints[i]);
		param.sleepPoint = RevisionTurn(sleepPoints[i]);
		param.minSitTime = minSitTime;
		param.maxSitTime = maxSitTime;
		param.minSleepTime = minSleepTime;
		param.maxSleepTime = maxSleepTime;
		// The bit for this seat, given back when the cat finishes.
		param.useMask = 1 << i;

		return CreateParam( changeState, param );
	}
}
