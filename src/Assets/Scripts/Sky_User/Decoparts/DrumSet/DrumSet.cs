/*
 * Lets characters sit at a drum set and drives its sound and animations. Seat i is described by
 * index i of m_EntryPoints, m_Waypoints, m_SitPoints and m_ExitPoints, and bit i of m_SitPointFlag
 * marks it taken. IsUsable claims the first free seat whose entry point is within
 * ENTRY_DISTANCE_LIMIT_SQR of the character. It fills a RoutineParam with the facing-adjusted
 * points, the shared timings and m_DrumAction, and passes it to CreateParam; Finish clears the
 * seat's bit. PlaySound runs a coroutine that lowers the BGM and repeats a drum SE, and StopSound
 * cancels it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ドラムセット用コンポーネント
/// </summary>	
public class DrumSet : DecopartsManager
{
	//--------------------------------------------------
	// 列挙型
	//--------------------------------------------------
	[System.Serializable]
	public enum DrumState
	{
		CloseHighHat,		// ハイハットを叩く
		HighHatSnare,		// スネアを叩く
		Move,				// 打楽器の位置に移動
		Fill,				// 打楽器の位置から定位置に移動
		Flam,				// 叩く
		OpenHighHat,		// ハイハットを開く
	};

	//--------------------------------------------------
	// クラス
	//--------------------------------------------------
	[System.Serializable]
	public class DrumAction
	{
		public float time;			// 時間
		public DrumState state;		// ドラムの状態
	}

	/// <summary>
	/// ルートパラメータ
	/// </summary>
	public class RoutineParam
	{
		/// <summary>
		/// 待ち位置
		/// </summary>
		public Vector3	entryPoint;
		
		/// <summary>
		/// 移動位置
		/// </summary>
		public Vector3	wayPoint;

		/// <summary>
		/// 打楽器位置
		/// </summary>
		public Vector3	sitPoint;
		
		/// <summary>
		/// 退出位置
		/// </summary>
		public Vector3	exitPoint;
		
		/// <summary>
		/// Equals 1 &lt;&lt; seat index; pass it to Finish to free the seat.
		/// </summary>
		public int  useMask;

		/// <summary>
		/// 着席アニメーションの秒数
		/// </summary>
		public float sitUpTime;

		/// <summary>
		/// 立ちアニメーションの秒数
		/// </summary>
		public float sitDownTime;

		/// <summary>
		/// 次のドラムが鳴るまでの待機秒数
		/// </summary>
		public float waitStartTime;

		/// <summary>
		/// 退席前の待機秒数
		/// </summary>
		public float waitEndTime;

		/// <summary>
		/// アクションの回数
		/// </summary>
		public int minActionCount;
		/// <summary>
		/// Together with minActionCount, this is the range for the number of actions.
		/// </summary>
		public int maxActionCount;

		/// <summary>
		/// ドラムの動作パターン
		/// </summary>
		public List<DrumAction> m_DrumAction;
	};

	[SerializeField]
	private GameObject m_BassDrum;
	[SerializeField]
	private GameObject m_HighHat;

	/// <summary>
	/// 待ち位置
	/// </summary>
	[SerializeField]
	Vector3[]	m_EntryPoints;
	/// <summary>
	/// 経由位置
	/// </summary>
	[SerializeField]
	Vector3[]	m_Waypoints;
	/// <summary>
	/// 座面のポジション
	/// </summary>
	[SerializeField]
	Vector3[]	m_SitPoints;
	/// <summary>
	/// 退出位置のポジション
	/// </summary>
	[SerializeField]
	Vector3[]	m_ExitPoints;
	/// <summary>
	/// 着席アニメーションの秒数
	/// </summary>
	[SerializeField]
	float		m_SitUpTime;
	/// <summary>
	/// 立ちアニメーションの秒数
	/// </summary>
	[SerializeField]
	float		m_SitDownTime;
	/// <summary>
	/// 次のドラムが鳴るまでの待機秒数
	/// </summary>
	[SerializeField]
	float		m_WaitStartTime;
	/// <summary>
	/// 退席前の待機秒数
	/// </summary>
	[SerializeField]
	float		m_WaitEndTime;
	/// <summary>
	/// アクションの回数
	/// </summary>
	[SerializeField]
	int			m_MinActionCount;
	[SerializeField]
	int			m_MaxActionCount;
	/// <summary>
	/// ドラムの動作パターン
	/// </summary>
	[SerializeField]
	List<DrumAction>	m_DrumAction;

	/// <summary>
	/// True while _PlayLoopSound is running. It is cleared when that coroutine ends or by
	/// StopSound.
	/// </summary>
	bool	m_IsPlayingSound;



	/// <summary>
	/// フラグ
	/// </summary>
	private int			m_SitPointFlag;
	/// <summary>
	/// Fetched in Awake from the same object.
	/// </summary>
	private ObjectManager m_ObjManager;

	//--------------------------------------------------
	//	基底クラスの実装
	//--------------------------------------------------
	/// <summary>
	/// 開始位置を取得
	/// </summary>
	/// <returns>開始位置群</returns>
	public override Vector3[]	GetEntryPoints() {
		return RevisionTurn( m_EntryPoints);
	}
	/// <summary>
	/// 混雑確認
	/// </summary>
	/// <returns>true:混雑中</returns>
	public override bool		IsBusy(){
		return (m_SitPointFlag != 0);
	}
	/// <summary>
	/// 全力確認
	/// </summary>
	/// <returns>true:全力</returns>
	public override bool		IsAllBusy() {
		// The mask size comes from m_SitPoints.Length. For example, 2 seats give 0b11.
		int mask = (1 << m_SitPoints.Length) - 1;
		return (m_SitPointFlag & mask) == mask;
	}
	/// <summary>
	/// 個別に混雑しているかどうか
	/// </summary>
	/// <param name="entryPointIndex">setting.EntryPointsのIndex</param>
	/// <returns>true:対象が混雑中</returns>
	public override bool		IsBusyByEntryPoint( int entryPointIndex) {
		return (m_SitPointFlag & (1 << entryPointIndex)) != 0;
	}
	public override bool		IsPlayingAnimation() {
		return IsAllBusy();
	}
	protected override void Awake() {
		base.Awake();
		m_SitPointFlag = 0;
		m_ObjManager = transform.GetComponent<ObjectManager>();
	}
	/// <summary>
	/// 終了処理
	/// </summary>
	/// <param name="useMask">使用マスク</param>
	public void Finish( int useMask) {
		// Clears only the given bits, so other seats stay taken.
		m_SitPointFlag &= ~useMask;
	}
	//--------------------------------------------------
	//	オーバーライド
	//--------------------------------------------------
	protected override Param IsUsable( Character chara) {
		//	利用できるかで分ける
		Vector3 toObject = chara.transform.localPosition - this.transform.localPosition;
		// m_Waypoints, m_SitPoints and m_ExitPoints must be at least as long as m_EntryPoints.
		for( int i = 0; i < m_EntryPoints.Length; i++) {
			Vector3 entry = RevisionTurn( m_EntryPoints[i]);
			int mask = 1 << i;

			if ((m_SitPointFlag & mask) != 0) {
				continue;
			}
			// Both vectors are relative to this object, so this compares the squared distance from
			// the character to the turned entry point.
			if ((entry - toObject).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			//	空いていそう
			var	param = new RoutineParam();
			param.entryPoint = entry;
			param.wayPoint = RevisionTurn( m_Waypoints[i]);
			param.sitPoint = RevisionTurn( m_SitPoints[i]);
			param.exitPoint = RevisionTurn( m_ExitPoints[i]);
			param.useMask = mask;
			
			param.sitUpTime = m_SitUpTime;
			param.sitDownTime = m_SitDownTime;
			param.waitStartTime = m_WaitStartTime;
			param.waitEndTime = m_WaitEndTime;
			param.minActionCount = m_MinActionCount;
			param.maxActionCount = m_MaxActionCount;
			// The same list instance is shared by every routine and by this component.
			param.m_DrumAction = m_DrumAction;

			//	座りフラグを立てる
			m_SitPointFlag |= param.useMask;
			// m_ChangeState is the serialized field declared below.
			return CreateParam( m_ChangeState, param);
		}
		
		return null;
	}
	[SerializeField]
	private CharacterState	m_ChangeState = CharacterState.Decoparts_Drum;
	



	/// <summary>
	/// Each call starts its own coroutine, so two calls play at the same time.
	/// </summary>
	public void PlaySound(int roopCount)
	{
		StartCoroutine(_PlayLoopSound(roopCount));
	}



	public bool IsPlayingSound()
	{
		return m_IsPlayingSound;
	}



	/// <summary>
	/// Fades the BGM down over 1 second, then plays Drum2 roopCount times. Each time it waits the
	/// SE's length, summed from deltaTime, plus one frame. With a count of 0, it fades the BGM down
	/// and straight back up.
	/// </summary>
	private IEnumerator _PlayLoopSound(int roopCount)
	{
		SoundManager manager = EL_Singleton<SoundManager>.GetInstance();
		m_IsPlayingSound = true;
		manager.FadeToLowVolumeBGM(1.0f);

		for (int i = 0; i < roopCount; ++i)
		{
			// ドラムセット稼働中は固定で音声を使用する事にする
			float time = 0.0f;
			float limit = manager.GetSELength(SoundManager.SE.Drum2);
			manager.Play(SoundManager.SE.Drum2);
			while (time < limit)
			{
				time += Time.deltaTime;
				yield return null;
			}

			yield return null;
		}

		manager.FadeToDefaultVolumeBGM(1.0f);
		m_IsPlayingSound = false;
		yield return null;
	}



	/// <summary>
	/// The BGM is restored only if a loop was running. StopAllCoroutines also cancels a pending
	/// _OpenShot.
	/// </summary>
	public void StopSound()
	{
		if (m_IsPlayingSound)
		{
			EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM(1.0f);
		}

		m_IsPlayingSound = false;
		StopAllCoroutines();
		EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Drum2);
	}


	public void BlowBass()
	{
		// m_BassDrum needs a legacy Animation with a "DrumSetBass" clip.
		m_BassDrum.animation.Play("DrumSetBass");
	}


	public void OpenShot()
	{
		StartCoroutine(_OpenShot());
	}
	
	private IEnumerator _OpenShot()
	{
		// The hi-hat clip plays 0.1 seconds after the call.
		yield return new WaitForSeconds(0.1f);
		m_HighHat.animation.Play("DrumSetOHH");
	}
}
