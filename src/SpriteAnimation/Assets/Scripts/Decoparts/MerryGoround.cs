/*
 * Runs a merry-go-round that takes riders in batches through a coroutine loop. The loop opens for
 * boarding, closes when the batch is full or the boarding deadline passes, waits until every rider
 * is on, spins up, spins for a random time, spins down, sends riders off and waits until all have
 * left. Entry points and usability come from a QueueSystem on the same object. Riders register
 * with Assign, which gives each one the free horse nearest the boarding point, and leave with
 * Release. The coroutine advances Angle, and Update applies it through _SetAngle, which moves each
 * horse.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メリーゴーランド
/// </summary>
public class MerryGoround : DecopartsManager {

    public class RoutineParam {
		public MerryGoroundHorse horse;
    }

    [SerializeField]
	public Vector3 situpOffset;
	[SerializeField]
	public Vector3[] exitPoints;

	[SerializeField]
	private float[]   foundationPointAngle;      // °で指定して下さい
	/// <summary>
	/// Built in Awake from foundationPointAngle as points on a circle of radius houseMoveRadius.
	/// </summary>
	private Vector3[] foundationPointOffset;     // 実行時に作ります
	[SerializeField]
	public Vector3[]  foundationEntryPoints;     // 待ち位置(センターに向かって複数指定して下さい)
	[SerializeField]
	private Vector3   foundationCheckPoint;      // 判定位置(キャラクターの足元の座標を指定して下さい)
	private QueueSystem queue;					// 起点情報制御
	private MerryGoroundHorse[] horses;
	/// <summary>
	/// True only while the coroutine is in its boarding phase. AcceptableFromQueue also requires a
	/// free place.
	/// </summary>
	private bool		acceptable;
	
	[HideInInspector]
	public float Angle = 0;
	/// <summary>
	/// Each Assign moves this deadline forward, so boarding closes once no new rider has joined for
	/// that span.
	/// </summary>
	long   		acceptLimit;	// 滞在受付最終タイミング
	
	[System.Serializable]
	public class RotateDef {
		public float      angle;
		public int        spriteIndex;
		public bool       turn;
		public Character.DIRECTION charaDirection;
		public CharaAnime charaAnime;
		public Vector3    charaOffset;
	}

	[SerializeField]
	private RotateDef[] rotateDefs;         // 回転時の定義
	
	// 回転アニメーションの定義
	[SerializeField]
	public Vector3        rotateCenter         = Vector3.zero;
	public float          angularForce         = 3.0f;        // 角運動量
	public float          maxAngularVelocity   = 50.0f;       // 最大角運動量
	[SerializeField]
	private float         minRotateTime        = 30f;         // 最低回転時間
	[SerializeField]
    private float         maxRotateTime        = 50f;         // 最大回転時間
	
	private Quaternion    eyeRotate            = Quaternion.Euler(-30f, 0, 0);
	private Quaternion    rotateTransform      = Quaternion.identity;
	
	/// <summary>
	/// Riders in the current batch. Assign adds to it, Release removes from it, and the coroutine
	/// waits on its count.
	/// </summary>
	private List<CharacterState_Decoparts_MerryGoround> charas = new List<CharacterState_Decoparts_MerryGoround>();
	[SerializeField]
	private int           maxAcceptCharas      = 3;           // 一度に乗車可能なキャラ数
	
	[SerializeField]
	public  Vector3       housePositionScale   = new Vector3( 1, 1, 0.25f );    // 移動(位置)用の拡大率
	[SerializeField]
	public  float         houseMoveRadius      = 2f;          // ハウスが移動する時の半径
	
	/// <summary>
	/// 起点座標で使用中か判定.
	/// </summary>
	/// <param name="entryPointIndex">起点指定</param>
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		return queue.IsBusyByEntryPoint( entryPointIndex );
	}
	
	/// <summary>
	/// 起点情報取得.
	/// </summary>
	/// <returns>起点情報</returns>
	public override Vector3[] GetEntryPoints()
	{
		return queue.GetEntryPoints();	
	}

	/// <summary>
	/// キューシステムを使用しているかどうか取得
	/// </summary>
	/// <returns>true.使っている</returns>
	public override bool UsedQueueSystem()
	{
		return true;	// キューシステム使ってる
	}

	/// <summary>
	/// キューシステムの情報取得.
	/// </summary>
	/// <param name="chara">対象.</param>
	/// <returns>キューシステム情報</returns>
	protected override Param IsUsable( Character chara )
	{
		return queue.IsUsable( chara );		// QueueSystemの情報を見る
	}
	
	/// <summary>
	/// キューシステムの受け入れ可能か判定
	/// </summary>
	/// <returns>true.受け入れ可能</returns>
	public override bool AcceptableFromQueue()
	{
		return acceptable && charas.Count < maxAcceptCharas;
	}
	
	/// <summary>
	/// いずれかが起点で使用中か判定
	/// </summary>
	/// <returns>true.使用中</returns>
	public override bool IsBusy()
	{
		return false;
	}
	
	/// <summary>
	/// 全ての起点が使用中か判定.
	/// </summary>
	/// <returns>true.使用中</returns>
	public override bool IsAllBusy()
	{
		return false;
	}
	
	/// <summary>
	/// アニメーション中に状態変更できるか判定
	/// </summary>
	/// <returns>true.変更可能</returns>
	public override bool IsPlayingAnimation()
	{
		return false;
	}
	
	/// <summary>
	/// 通常行動可能か判定.
	/// </summary>
	/// <returns>true.可能</returns>
	public override bool IsAnimationEnable()
	{	
		return charas.Count == 0;
	}

	protected override void Awake()
	{
		base.Awake();
		queue = gameObject.GetComponent<QueueSystem>();	// キューシステム準備
		horses = GetComponentsInChildren<MerryGoroundHorse>();
		_SetFoundationPointOffset();
	}

	/// <summary>
	/// 足元の座標とハウスの座標の差分を取る
	/// </summary>
	private void _SetFoundationPointOffset()
	{
		foundationPointOffset = foundationPointAngle.Select( (angle) => {
			// Angles are negated before cos and sin. With radius 2, 0° gives (2, 0, 0) and 90°
			// gives (0, 0, -2).
			float rad = -angle * Mathf.Deg2Rad;
			return new Vector3( Mathf.Cos(rad) * houseMoveRadius, 0, Mathf.Sin(rad) * houseMoveRadius );
		}).ToArray();
	}
	
	void Start () {
		StartCoroutine( Routine() );
	}
	
	/// <summary>
	/// キャラクターの乗車拒否用
	/// </summary>
	/// <returns>受付出来たらパラメータ、受付不能ならnull</returns>
	public RoutineParam Assign( CharacterState_Decoparts_MerryGoround chara )
	{
		// A full batch refuses the rider, and the caller gets null.
		if( charas.Count >= maxAcceptCharas ) return null;
		
		RoutineParam param = new RoutineParam();
		// The horse is picked before the rider is added, so the search skips only horses held by
		// riders already in the list.
		param.horse = _GetFreeHorse();

		charas.Add( chara );
		// Every new rider resets the boarding deadline to 7 from now through
		// GameController.GetAfterTime.
		acceptLimit = GameController.GetAfterTime( 7 );
		return param;
	}
	
	/// <summary>
	/// 空いている馬を取る
	/// </summary>
	private MerryGoroundHorse _GetFreeHorse()
	{
		MerryGoroundHorse result = null;
		Vector3 foundationCheckPoint = RevisionTurn( this.foundationCheckPoint );
		float distance = float.MaxValue;
		for( int i = 0; i < horses.Length; i++ )
		{
			MerryGoroundHorse horse = horses[i];
			// Horses already held by a registered rider are skipped. Of the rest, the one closest
			// by squared distance to the turned foundationCheckPoint wins.
			if( charas.Any( (CharacterState_Decoparts_MerryGoround chara) => chara.GetHorse() == horse ))
			{
				continue;
			}
			float targetDistance = (horse.transform.localPosition - foundationCheckPoint).sqrMagnitude;
			if( targetDistance >= distance ) continue;
			distance = targetDistance;
			result = horse;
		}
		// With no free horse, Debug.Break pauses the editor and null is returned.
		if( result == null ) Debug.Break();
		return result;
	}
	
	public void Release( CharacterState_Decoparts_MerryGoround state )
	{
		charas.Remove( state );
	}
	
	/// <summary>
	/// 回転用角度設定
	/// </summary>
	/// <param name="angle">°</param>
	private void _SetAngle( float angle ) {
		// C# % keeps the sign, so a rising angle wraps from 359 back toward 0.
		Angle = angle % 360;
		// The Y spin is applied first and then the fixed -30° tilt about X, so horses move on a
		// tilted circle when UpdateTransform reads it.
		rotateTransform = eyeRotate * Quaternion.AngleAxis(Angle, Vector3.up);
		foreach( var horse in horses )
		{
			horse.UpdateTransform();
		}
	}

	/// <summary>
	/// 回転角度の反映と配置状態の確認
	/// </summary>
	protected override void Update()
	{
		base.Update ();
		_SetAngle( Angle );
		if( objManager != null && objManager.IsFixed() == false ) {
			StopBGM();
		}
	}
	
	public float VelocityPersent { get; private set; }

	/// <summary>
	/// 回転と乗り降りの処理を行う
	/// </summary>
	protected IEnumerator Routine()
	{
		_SetAngle( 0 );
		VelocityPersent = 0;
		
		while( true ) {
			acceptable = true;
			while( true )
			{
				// Boarding closes when at least one rider is waiting and the deadline has passed,
				// or when the batch is full. With nobody assigned, this loop keeps waiting.
				if( charas.Count > 0 && GameController.GetDiffTime( acceptLimit ) > 0 ) break;
				if( charas.Count == maxAcceptCharas ) break;
				yield return null;
			}
			acceptable = false;
			
			// All on an empty list is true, so this wait ends at once if every rider has been
			// released.
			while( charas.All( (CharacterState_Decoparts_MerryGoround chara) => chara.DoesGetOn ) == false )
				yield return null;	// 人数貯まるか最終受付時間を過ぎたら乗ってるので待つ
			
			float angularVelocity = 0;
			float rotateTime      = Random.Range( minRotateTime, maxRotateTime );
			
			Working = true;
			PlayBGM();
            while( rotateTime > 0 && charas.Count > 0 ) {
				var dt = Time.deltaTime;
				
				if( angularVelocity < maxAngularVelocity ) {
					// Speed grows by angularForce per second up to the cap. With 3 and 50, full
					// speed takes about 16.7 seconds.
					angularVelocity = Mathf.Min( angularVelocity + angularForce * dt, maxAngularVelocity );
				}
				
				VelocityPersent = angularVelocity / maxAngularVelocity;
				Angle         	+= angularVelocity * dt;
				rotateTime     -= dt;
				yield return null;
			}
			
			Working = false;
			
			// Spin-down uses the same rate as spin-up, so stopping from full speed also takes
			// maxAngularVelocity / angularForce seconds.
			while( angularVelocity > 0 ) {
				var dt = Time.deltaTime;
				angularVelocity = Mathf.Max( 0, angularVelocity - angularForce * dt );
				VelocityPersent = angularVelocity / maxAngularVelocity;
				Angle           += angularVelocity * dt;
				yield return null;
			}

			StopBGM();

			foreach( var chara in charas ) {
				chara.GetOff();
			}
			
			while( charas.Count > 0 ) yield return null;	// 乗車者がいなくなるまで待機
		}
	}
	
	public Vector3 GetHorsePosition( MerryGoroundHorse horse )
	{
		return _GetHorsePosition( horse.PositionOffset );
	}
	
	/// <summary>
	/// 角度に対する馬の座標を計算する
	/// </summary>
	/// <param name='p'>
	/// P.
	/// </param>
	public Vector3 _GetHorsePosition( Vector3 p )
	{
		// The offset is rotated, scaled by housePositionScale (z 0.25 by default), moved by
		// rotateCenter and passed through RevisionTurn. At Angle 0, an offset of (2, 0, 0) stays
		// on the X axis because the tilt is about X.
		p = rotateTransform * p;
		return RevisionTurn( Vector3.Scale(p, housePositionScale) + rotateCenter );
	}
	
	/// <summary>
	/// 回転する座標に従うSpriteの画像を取得する
	/// </summary>
	/// <param name='angle'>
	/// Angle.
	/// </param>
	public RotateDef GetRotateDef( float angle )
	{
		RotateDef result = rotateDefs[0];
		angle %= 360;
		// Angles before the first definition or after the last clamp to that end. The search reads
		// rotateDefs as sorted ascending by angle.
		if( angle <= rotateDefs[0].angle )
		{
			result = rotateDefs[0];
		} else if( rotateDefs[rotateDefs.Length-1].angle <= angle )
		{
			result = rotateDefs[rotateDefs.Length-1];
		} else {
			for( int i = 1; i < rotateDefs.Length; i++ )
			{
				float prevRotate = rotateDefs[i-1].angle;
				float rotate = rotateDefs[i].angle;
				if( angle < prevRotate || rotate < angle ) continue;
				// Picks the nearer of the two bracketing definitions. Between 0 and 45, angle 30
				// gives 45 < 60 and so the 45 entry, while angle 20 gives 45 < 40, which is false,
				// and so the 0 entry.
				if( prevRotate + rotate < angle + angle ) {
					result = rotateDefs[i];
				} else {
					result = rotateDefs[i-1];
				}
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// 対象馬までのパスを取得する
	/// </summary>
	/// <param name='targetHorse'>
	/// Target horse.
	/// </param>
	public MovePath GetGetOnPath( MerryGoroundHorse targetHorse )
	{
		List<MovePath.Point> result = new List<MovePath.Point>();
		// Foundation points are placed on the ring at the current rotation and scaled. The point
		// Util.GetNearPoint returns for foundationCheckPoint becomes the jump-off point.
		Vector3 nearPoint = Util.GetNearPoint( foundationCheckPoint, foundationPointOffset.Select( (Vector3 offset) => {
			return Vector3.Scale( rotateTransform * offset + rotateCenter, housePositionScale );
		}).ToArray() );
		int nearIndex = Util.GetNearPointIndex( nearPoint, foundationEntryPoints );
		// The rider runs through the waiting points up to nearIndex, jumps to the ring point, then
		// runs to half of the horse's offset from the centre.
		for( int i = 0; i <= nearIndex; i++ )
		{
			Vector3 entryPoint = TransformPoint(foundationEntryPoints[i]);
			result.Add( new MovePath.Point( entryPoint, MovePath.Type.Running ) );
		}
		result.Add( new MovePath.Point( TransformPoint(nearPoint), MovePath.Type.Jump ) );
		result.Add( new MovePath.Point( transform.localPosition + _GetHorsePosition( targetHorse.PositionOffset * 0.5f ), MovePath.Type.Running ) );

		MovePath path = new MovePath();
		path.points = result.ToArray ();
		
		return path;
	}
}
