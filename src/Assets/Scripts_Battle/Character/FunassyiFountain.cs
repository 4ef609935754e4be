/*
 * A decoration with several seats, one per entry point. IsUsable calls TakeSeat, which marks the
 * first free seat near the cat as used. It then packs that seat's points, its action type and the
 * shared timings into a RoutineParam for changeState. middlePoints, actionPoints and actionTypes
 * are read with the seat index from entryPoints, so each needs at least that many elements. The
 * seat stays taken until SeatDecoparts.Finish clears its bit.
 */
using UnityEngine;

public class FunassyiFountain : SeatDecoparts
{
  public enum ActionType
  {
    Sit,          // 大砲のぼり
    PlayInPool,   // レインボー
    Perform,      // ニャンコアニメ
  }

  public class RoutineParam
  {
    public int useFlag;               //!< 占有フラグ
    public ActionType actionType;
    public Vector3 entryPoint;        //!< 入場座標
    public Vector3 middlePoint;       //!< 座る前に立つ座標
    public Vector3 actionPoint;       //!< 動作する座標
    public float actionTime;          //!< 座る時間
    public float actionStartTiming;   //!< 降りる時間
    public float minActionTime;
    public float maxActionTime;
    public float minPlayTime;
    public float maxPlayTime;
    public float poseProbability;     //!< ポーズする確率(0～1)
    public Vector3 jumpOffset;        //!< ジャンプ前に立つ位置(動作座標から)
    public GameObject ripple;         //!< レインボーエフェクト
  }

  [SerializeField]
  Vector3[] middlePoints;
  [SerializeField]
  Vector3[] actionPoints;
  [SerializeField]
  ActionType[] actionTypes;
  [SerializeField]
  float actionTime = 0.8f;
  [SerializeField]
  float actionStartTiming = 0.8f;
  [SerializeField]
  float minActionTime = 5.0f;
  [SerializeField]
  float maxActionTime = 10.0f;
  [SerializeField]
  float minPlayTime = 5.0f;
  [SerializeField]
  float maxPlayTime = 10.0f;
  [SerializeField]
  float poseProbability = 0.3f;
  [SerializeField]
  Vector3 jumpOffset;
  [SerializeField]
  GameObject ripple;
  [SerializeField]
  CharacterState changeState = CharacterState.Decoparts_FunassyiFountain;

  protected override Param IsUsable(Character chara)
  {
    int i = TakeSeat(chara);
    // -1 when every seat is busy or the cat is not within the entry distance of any free seat.
    if (i < 0) return null;

    RoutineParam param = new RoutineParam();
    // The bit of seat i, e.g. seat 2 gives 4; passing it to Finish(int) frees only that seat.
    param.useFlag = 1 << i;
    param.actionType = actionTypes[i];
    // TransformPoint adds the decoration's local position after mirroring, so these three points
    // are full local positions. jumpOffset is only mirrored and stays an offset.
    param.entryPoint = TransformPoint(entryPoints[i]);
    param.middlePoint = TransformPoint(middlePoints[i]);
    param.actionPoint = TransformPoint(actionPoints[i]);
    param.actionTime = actionTime;
    param.actionStartTiming = actionStartTiming;
    param.minActionTime = minActionTime;
    param.maxActionTime = maxActionTime;
    param.minPlayTime = minPlayTime;
    param.maxPlayTime = maxPlayTime;
    param.poseProbability = poseProbability;
    param.jumpOffset = RevisionTurn(jumpOffset);
    param.ripple = ripple;

    return CreateParam(changeState, param);
  }
}
