/*
 * A table whose seats share indexes across m_EntryPoints, m_SitStartPoints and m_SitPoints.
 * m_UsingBits holds one bit per taken seat. IsUsable scans the seats in order and takes the first
 * free one whose mirrored entry point is within the entry distance of the cat. It sets that seat's
 * bit and returns its points and sitting timings for the party table state, and Finish clears the
 * bits given in useMask. IsAllBusy counts seats by m_SitPoints.Length while IsUsable loops over
 * m_EntryPoints, so the arrays need matching lengths.
 */
using UnityEngine;

/// <summary>
/// ふなっしーのパーティーテーブル
/// </summary>
public class FunassyiPartyTable : DecopartsManager
{
  public class RoutineParam
  {
    public int useMask;
    public bool isCenter;
    public Vector3 entryPoint;
    public Vector3 sitStartPoint;
    public Vector3 sitPoint;
    public float sitSpeedTime;
    public float minSittingTime;
    public float maxSittingTime;
    public int continuancePercent;
  }

  /// <summary>入場地点配列</summary>
  [SerializeField]
  private Vector3[] m_EntryPoints;
  /// <summary>着席座標配列</summary>
  [SerializeField]
  private Vector3[] m_SitStartPoints;
  /// <summary>着席アニメーション後の座標配列</summary>
  [SerializeField]
  private Vector3[] m_SitPoints;
  /// <summary>座る速度</summary>
  [SerializeField]
  private float m_SitSpeedTime = 0.8f;
  /// <summary>最少の着席時間</summary>
  [SerializeField]
  private float m_MinSitTime = 3f;
  /// <summary>最高の着席時間</summary>
  [SerializeField]
  private float m_MaxSitTime = 6f;
  /// <summary>同一テーブルを続ける確率</summary>
  [SerializeField]
  private int m_ContinuancePercent = 70;
  /// <summary>着席時の音</summary>
  [SerializeField]
  private SoundManager.SE m_SitSE = SoundManager.SE.Funassyi01;
  /// <summary>使用フラグ</summary>
  private int m_UsingBits;

  public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints); }
  public override bool IsBusy() { return m_UsingBits != 0; }
  /// <summary>
  /// With 3 seats, allBits is 0b111 = 7, and the table counts as full only when all three bits are
  /// set.
  /// </summary>
  public override bool IsAllBusy() { int allBits = (1 << m_SitPoints.Length) - 1; return (m_UsingBits & allBits) == allBits; }
  public override bool IsBusyByEntryPoint(int entryPointIndex) { return (m_UsingBits & (1 << entryPointIndex)) != 0; }
  public override bool IsPlayingAnimation() { return IsAllBusy(); }

  protected override void Awake()
  {
    base.Awake();
    m_UsingBits = 0;
  }

  /// <summary>
  /// 終わったときに呼ばれる
  /// </summary>
  public void Finish(int useMask, bool isCenter)
  {
    // Only the given bits are cleared, so other cats keep their seats; clearing a bit that is
    // already free changes nothing.
    m_UsingBits &= ~useMask;
  }

  public void PlaySE()
  {
    EL_Singleton<SoundManager>.GetInstance().Play(m_SitSE);
  }

  protected override Param IsUsable(Character chara)
  {
    Vector3 chara2Local = chara.transform.localPosition - transform.localPosition;
    for (int i = 0; i < m_EntryPoints.Length; ++i)
    {
      int sitBits = (1 << i);
      if ((m_UsingBits & sitBits) != 0) continue;
      if ((RevisionTurn(m_EntryPoints[i]) - chara2Local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

      RoutineParam param = new RoutineParam();
      param.useMask = sitBits;
      // The centre seat is index Length/2 with integer division, so 3 seats gives seat 1 and 4
      // seats gives seat 2.
      param.isCenter = (m_SitPoints.Length / 2 == i);
      param.entryPoint = RevisionTurn(m_EntryPoints[i]);
      param.sitStartPoint = RevisionTurn(m_SitStartPoints[i]);
      param.sitPoint = RevisionTurn(m_SitPoints[i]);
      param.sitSpeedTime = m_SitSpeedTime;
      param.minSittingTime = m_MinSitTime;
      param.maxSittingTime = m_MaxSitTime;
      param.continuancePercent = m_ContinuancePercent;
      // The bit is set before returning, so a later call, even in the same frame, skips this seat.
      m_UsingBits |= sitBits;
      return CreateParam(CharacterState.Decoparts_FunassyiPartyTable, param);
    }
    return null;
  }
}
