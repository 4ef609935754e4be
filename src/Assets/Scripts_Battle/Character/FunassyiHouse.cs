/*
 * A house with a single entry point shared by up to m_MaxEnteringCount cats. IsUsable admits a cat
 * standing near the entry and raises m_EnteringCount, Finish lowers it, and every busy check
 * compares that count. The door and the animations are reference counted. Each OpenDoor needs one
 * CloseDoor, and the door shows closed only when the count is back to zero. While any
 * RequestLockAnimation(true) is still unmatched by a false, neither the tap animation nor the idle
 * animations start. CanExitRoom lets at most one exit through per m_ExitRoomInterval seconds.
 */
using UnityEngine;

public class FunassyiHouse : DecopartsManager
{
  public class RoutineParam
  {
    public Vector3 entryPoint;
    public Vector3 actionPoint;
    public Vector3 thresholdPoint;
    public Vector3 stayPoint;
    public float actionRate;
    public float thresholdPointReachTime;
    public float stayPointReachTime;
    public float stayAnimTime;
    public int minStayCount;
    public int maxStayCount;
  }

  [SerializeField]
  Vector3 m_EntryPoint;

  [SerializeField]
  Vector3 m_ActionPoint;

  [SerializeField]
  Vector3 m_ThresholdPoint;

  [SerializeField]
  Vector3 m_StayPoint;

  [SerializeField]
  float m_ActionRate = 0.5f;    // 家の前でリアクションする確率(0～1)

  [SerializeField]
  float m_ThresholdPointReachTime = 0.8f;

  [SerializeField]
  float m_StayPointReachTime = 0.8f;

  [SerializeField]
  float m_StayAnimTime = 0.8f;

  [SerializeField]
  int m_MaxEnteringCount = 2;

  [SerializeField]
  int m_MinStayCount = 3;

  [SerializeField]
  int m_MaxStayCount = 5;

  [SerializeField]
  GameObject m_CloseDoorObject;

  [SerializeField]
  GameObject m_OpenDoorObject;

  [SerializeField]
  float m_ExitRoomInterval = 1f;

  [SerializeField]
  SoundManager.SE m_EnterSE = SoundManager.SE.Funassyi01;

  [SerializeField]
  CharacterState changeState = CharacterState.Decoparts_FunassyiHouse;

  /// <summary>
  /// Cats admitted and not yet finished; each admission needs one Finish call, or the house keeps
  /// counting as busy.
  /// </summary>
  int m_EnteringCount;
  int m_OpenDoorRequestCount;
  int m_LockRequestCount;
  /// <summary>
  /// Time.time of the last exit that was allowed. It starts at 0, so CanExitRoom returns false
  /// during the first m_ExitRoomInterval seconds of play.
  /// </summary>
  float m_LastExitTime;

  public override Vector3[] GetEntryPoints() { return RevisionTurn(new[] { m_EntryPoint }); }
  public override bool IsBusy() { return m_EnteringCount > 0; }
  public override bool IsAllBusy() { return m_EnteringCount >= m_MaxEnteringCount; }
  /// <summary>
  /// There is only one shared entry, so every entry index reports busy exactly when the house is
  /// full.
  /// </summary>
  public override bool IsBusyByEntryPoint(int i) { return IsAllBusy(); }
  public override bool IsPlayingAnimation() { return IsAllBusy(); }

  protected override void Awake()
  {
    base.Awake();
    m_EnteringCount = 0;
  }

  public void Finish()
  {
    m_EnteringCount--;
  }

  protected override Param IsUsable(Character chara)
  {
    if (IsAllBusy()) return null;

    // Both positions are local. The offset from the house is compared with the mirrored entry
    // point; a squared limit of 0.1 means within about 0.32 units.
    var toChara = chara.transform.localPosition - this.transform.localPosition;
    var entry = RevisionTurn(m_EntryPoint);
    if ((entry - toChara).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) return null;

    m_EnteringCount++;

    var param = new RoutineParam();
    param.entryPoint = entry;
    param.actionPoint = RevisionTurn(m_ActionPoint);
    param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
    param.stayPoint = RevisionTurn(m_StayPoint);
    param.actionRate = m_ActionRate;
    param.thresholdPointReachTime = m_ThresholdPointReachTime;
    param.stayPointReachTime = m_StayPointReachTime;
    param.stayAnimTime = m_StayAnimTime;
    param.minStayCount = m_MinStayCount;
    param.maxStayCount = m_MaxStayCount;
    return CreateParam(changeState, param);
  }

  public void OpenDoor()
  {
    m_CloseDoorObject.SetActive(false);
    m_OpenDoorObject.SetActive(true);
    // The open door is shown at once, even when it is already open, and the request count goes up
    // on every call.
    m_OpenDoorRequestCount++;
  }

  public void CloseDoor()
  {
    m_OpenDoorRequestCount--;
    // The door closes only when the count returns to exactly zero. ResetDoor forces a count of
    // zero and a closed door regardless.
    if (m_OpenDoorRequestCount == 0)
    {
      m_CloseDoorObject.SetActive(true);
      m_OpenDoorObject.SetActive(false);
    }
  }

  public void ResetDoor()
  {
    m_OpenDoorRequestCount = 0;
    m_CloseDoorObject.SetActive(true);
    m_OpenDoorObject.SetActive(false);
  }

  public void PlaySE()
  {
    EL_Singleton<SoundManager>.GetInstance().Play(m_EnterSE);
  }

  public void RequestLockAnimation(bool isLock)
  {
    m_LockRequestCount += isLock ? 1 : -1;
  }

  public bool CanExitRoom()
  {
    // The check and the claim happen in one call. A true result stamps the time, so when two cats
    // poll in the same frame, only the first one gets true.
    if (Time.time - m_LastExitTime > m_ExitRoomInterval)
    {
      m_LastExitTime = Time.time;
      return true;
    }
    return false;
  }

  public void PlayTapAnimation()
  {
    // The tap clip plays only when nothing is playing, no lock is held and the clip exists.
    if (!IsAnimating() && m_LockRequestCount <= 0 && animation.GetClip("DecopartsTap") != null)
    {
      animation.Play("DecopartsTap");
    }
  }

  public void PlayAnimation()
  {
    if (!IsAnimating() && m_LockRequestCount <= 0)
    {
      // Random.Range with ints excludes its max, so with N clips this picks DecoHouse0 through
      // DecoHouse(N-2); e.g. 4 clips gives DecoHouse0 to DecoHouse2.
      animation.Play("DecoHouse" + Random.Range(0, animation.GetClipCount() - 1));
    }
  }

  public bool IsAnimating()
  {
    return animation.isPlaying;
  }
}
