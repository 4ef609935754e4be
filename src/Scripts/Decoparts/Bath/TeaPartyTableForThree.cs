/*
 * Runs a three-seat tea table. Each entry point index owns one bit in m_UsingBits, and IsUsable
 * gives the first free seat within reach to a character as a RoutineParam. The param carries that
 * bit, the seat's turn-corrected points and the sitting timings. Seat index 1 counts as the centre
 * seat and also gets the jump point. The routine then drives the pot and tea animations through
 * the public Begin and End methods. It calls Finish with the same mask and centre flag to free the
 * seat and, for the centre seat, reset the pot and tea to their default clips.
 */
using UnityEngine;

/// <summary>
/// テーブル制御クラス
/// </summary>
public class TeaPartyTableForThree : DecopartsManager {

	/// <summary>
	/// テーブル制御パラメータクラス
	/// </summary>
	public class RoutineParam {

		/// <summary>
		/// index and useMask both come from the entry index i; toJumpPoint is set only when
		/// isCenter is true.
		/// </summary>
		public int			index;
		public int			useMask;
		public Vector3		entryPoint;
		public Vector3		sitStartPoint;
		public Vector3		sitPoint;
		public bool			isCenter;
		public Vector3		toJumpPoint;
		public float		sitSpeedTime;
		public float		teaWaitTime;
		public float		minSittingTime;
		public float		maxSittingTime;
		public int			continuancePercent;
	}

	/// <summary>デバッグ用</summary>
	[SerializeField]
	private bool m_DebugSphere;
	/// <summary>入場地点配列</summary>
	[SerializeField]
	private Vector3[] m_EntryPoints;
	/// <summary>着席座標配列</summary>
	[SerializeField]
	private Vector3[] m_SitStartPoints;
	/// <summary>着席アニメーション後の座標配列</summary>
	[SerializeField]
	private Vector3[] m_SitPoints;
	/// <summary>中央地点</summary>
	[SerializeField]
	private Vector3 m_ToJumpPoint;
	/// <summary>座る速度</summary>
	[SerializeField]
	private float m_SitSpeedTime;
	/// <summary>紅茶を飲むまでの待ち時間</summary>
	[SerializeField]
	private float m_TeaWaitTime;
	/// <summary>最少の着席時間</summary>
	[SerializeField]
	private float m_MinSitTime;
	/// <summary>最高の着席時間</summary>
	[SerializeField]
	private float m_MaxSitTime;
	/// <summary>同一テーブルを続ける確率</summary>
	[SerializeField]
	private int m_ContinuancePercent;
	/// <summary>ポット</summary>
	[SerializeField]
	private GameObject m_PotLocater;
	/// <summary>紅茶</summary>
	[SerializeField]
	private GameObject m_TeaLocater;
	/// <summary>ポットのアニメーションコンポーネント</summary>
	private Animation m_PotAnimation;
	/// <summary>紅茶のアニメーションコンポーネント</summary>
	private Animation m_TeaAnimation;
	/// <summary>使用フラグ</summary>
	private int m_UsingBits;

	// アニメーション名
	private	static string POT_ANIME_BEGIN	= "PotAnimationBegin";
	/// <summary>
	/// The _r pot clips are the mirrored versions, chosen when the object manager's TurnFlag is
	/// set.
	/// </summary>
	private	static string POT_ANIME_BEGIN_R = "PotAnimationBegin_r";
	private	static string POT_ANIME_END		= "PotAnimationEnd";
	private	static string POT_ANIME_END_R	= "PotAnimationEnd_r";
	private	static string POT_ANIME_DEF		= "PotAnimationDef";
	private	static string TEA_ANIME_BEGIN	= "TeaAnimationBegin";
	private	static string TEA_ANIME_END		= "TeaAnimationEnd";
	private	static string TEA_ANIME_DEF		= "TeaAnimationDef";


	/// <summary>
	/// 入場地点配列の取得
	/// </summary>
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints);
	}

	/// <summary>
	/// 使用可能か
	/// </summary>
	public override bool IsBusy() {
		return (m_UsingBits == 0 ? false : true);
	}

	/// <summary>
	/// 全部が使用不可能か
	/// </summary>
	public override bool IsAllBusy() {
		// One bit per seat, e.g. three sit points give (1 << 3) - 1 = 0b111, which is full only
		// when all three bits are set.
		int allBits = (1 << (m_SitPoints.Length)) - 1;
		return ((m_UsingBits & allBits) == allBits);
	}
	
	/// <summary>
	/// 指定した入り口の状態
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		// Entry index i maps to bit 1 << i, the same bit IsUsable claims.
		return ((m_UsingBits & ((1) << entryPointIndex)) == 0 ? false : true);
	}
	
	/// <summary>
	/// 何かのアニメーション中かを返す（暗転時などに警告を返すために利用、とりあえずillchanだけ)
	/// </summary>
	public override bool IsPlayingAnimation() {
		// Reports a busy animation only when every seat is taken.
		return IsAllBusy();
	}

	/// <summary>
	/// 起動時処理
	/// </summary>
	protected override void Awake() {
		base.Awake();
		m_UsingBits = 0;
		// Both Animation references are cached once here and then used directly by Finish and the
		// animation methods, so Awake must run first.
		m_PotAnimation = m_PotLocater.GetComponent<Animation>();
		m_TeaAnimation = m_TeaLocater.GetComponent<Animation>();
	}

	/// <summary>
	/// 終わったときに呼ばれる
	/// </summary>
	public void Finish(int useMask, bool isCenter) {
		// Clears only this visitor's bit; other seated characters keep theirs.
		m_UsingBits &= ~useMask;
		// 中央に座っているときのみポットとお茶をデフォルトに戻す
		if (isCenter == true) {
			// Any running clip is stopped before the default clip is played, so the pot and tea
			// return to their resting pose.
			if (m_PotAnimation.isPlaying == true) {
				m_PotAnimation.Stop();
			}
			m_PotAnimation.Play(POT_ANIME_DEF);
			if (m_TeaAnimation.isPlaying == true) {
				m_TeaAnimation.Stop();
			}
			m_TeaAnimation.Play(TEA_ANIME_DEF);
		}
	}

	/// <summary>
	/// 使用可能なチェックと使用開始にともないパラメータを変更する
	/// </summary>
	protected override Param IsUsable(Character chara) {
		// The character's offset from the table, in the same space as the turn-corrected entry
		// points.
		Vector3 chara2Local = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; ++i) {
			int sitBits = (1 << i);
			if ((m_UsingBits & sitBits) != 0) {
				continue;
			}
			// Entry points farther than ENTRY_DISTANCE_LIMIT_SQR, compared as a squared length,
			// are skipped.
			if ((RevisionTurn(m_EntryPoints[i]) - chara2Local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// The param is filled from index i, so m_SitStartPoints and m_SitPoints need at least
			// as many items as m_EntryPoints.
			RoutineParam param = new RoutineParam();
			// コンポーネントを見つけるためのインデックス番号
			param.index = i;
			// 使用不可能ビットフラグ
			param.useMask = sitBits;
			// 入場地点
			param.entryPoint = RevisionTurn(m_EntryPoints[i]);
			// 着席地点
			param.sitStartPoint = RevisionTurn(m_SitStartPoints[i]);
			// 着席ポイント
			param.sitPoint = RevisionTurn(m_SitPoints[i]);
			// 真ん中かどうか
			if (i == 1) {
				// 真ん中用のフラグ
				param.isCenter = true;
				// 真ん中への座標
				param.toJumpPoint = RevisionTurn(m_ToJumpPoint);
			}
			// 着席の速度
			param.sitSpeedTime = m_SitSpeedTime;
			// 紅茶を飲むまでの待ち時間
			param.teaWaitTime = m_TeaWaitTime;
			// 最少の着席時間
			param.minSittingTime = m_MinSitTime;
			// 最高の着席時間
			param.maxSittingTime = m_MaxSitTime;
			// 同一テーブルを続ける確率
			param.continuancePercent = m_ContinuancePercent;
			// 使用ビットを設定
			m_UsingBits |= sitBits;
			// パラメータボディに変更するパラメータをセット
			return CreateParam(CharacterState.Decoparts_TeaPartyTableForThree, param);
		}
		// 使用できなかった
		return null;
	}
#region アニメーション再生系関数類
	/// <summary>
	/// ポットのアニメーションが再生中でなければ、反転していなければ、ポット1テーブルアニメーション、
	/// 反転していればポット1テーブル左右逆アニメーション再生
	/// </summary>
	public void PotAnimationBegin() {
		bool isPlaying = false;
		if (m_PotAnimation.IsPlaying(POT_ANIME_BEGIN) == false ||
			m_PotAnimation.IsPlaying(POT_ANIME_BEGIN_R) == false) {
			isPlaying = true;
		}
		if (isPlaying == true) {
			// TurnFlag selects the mirrored clip, e.g. on a turned table PotAnimationBegin_r plays
			// instead of PotAnimationBegin.
			if (objManager.TurnFlag == false) {
				m_PotAnimation.Play(POT_ANIME_BEGIN);
			} else {
				m_PotAnimation.Play(POT_ANIME_BEGIN_R);
			}
		}
	}
	/// <summary>
	/// ポットのアニメーションが再生中でなければ、反転していなければ、ポット1テーブル終了アニメーション、
	/// 反転していればポット1テーブル終了左右逆アニメーション再生
	/// </summary>
	public void PotAnimationEnd() {
		bool isPlaying = false;
		if (m_PotAnimation.IsPlaying(POT_ANIME_END) == false ||
			m_PotAnimation.IsPlaying(POT_ANIME_END_R) == false) {
			isPlaying = true;
		}
		if (isPlaying == true) {
			// Uses the same mirrored-clip choice as PotAnimationBegin, with the End clips.
			if (objManager.TurnFlag == false) {
				m_PotAnimation.Play(POT_ANIME_END);
			} else {
				m_PotAnimation.Play(POT_ANIME_END_R);
			}
		}
	}
	/// <summary>
	/// The tea begin clip has no mirrored version, and calls made while it is playing do nothing.
	/// </summary>
	public void TeaAnimationBegin() {
		bool isPlaying = false;
		if (m_TeaAnimation.IsPlaying(TEA_ANIME_BEGIN) == false) {
			isPlaying = true;
		}
		if (isPlaying == true) {
			m_TeaAnimation.Play(TEA_ANIME_BEGIN);
		}
	}
	/// <summary>
	/// Calls made while the tea end clip is playing do nothing.
	/// </summary>
	public void TeaAnimationEnd() {
		bool isPlaying = false;
		if (m_TeaAnimation.IsPlaying(TEA_ANIME_END) == false) {
			isPlaying = true;
		}
		if (isPlaying == true) {
			m_TeaAnimation.Play(TEA_ANIME_END);
		}
	}
#endregion
}
