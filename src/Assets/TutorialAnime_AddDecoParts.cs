/*
 * Teaches dragging a decoration part onto a grid. DragStart and DragStop bracket a drag. In
 * between, Update moves the part by the hand's offset, snapped to a diagonal grid. The part turns
 * red whenever its x and y match the rock's. A lift effect can squash and shake the part in place.
 * Each reset returns the part to its Awake position and shows the assist arrows and buttons
 * without replaying their opening animation.
 */
using UnityEngine;

public class TutorialAnime_AddDecoParts : TutorialAnimeBase
{
  [SerializeField] GameObject cautionTextPrefab = null;
  [SerializeField] GameObject purchaseParticlePrefab = null;

  [SerializeField] Transform assistButtons = null;
  [SerializeField] Transform assistArrows = null;

#region Drag
  [SerializeField] Transform decoparts = null;
  [SerializeField] exSprite decopartsSprite = null;
  [SerializeField] Transform hand = null;
  [SerializeField] Transform rock = null;
  Vector3 handStartPosition = Vector3.zero;
  Vector3 decopartsStartLocalPosition = Vector3.zero;

  Vector3 decopartsLocalPosition = Vector3.zero;
  bool dragging = false;
#endregion


  /// <summary>
  /// Spawns the localized caution text as a child of the assist buttons, on the "Nyanko UI" layer
  /// and at 45× scale.
  /// </summary>
  public void CreateFieldCaution() {
    GameObject instance = (GameObject)Instantiate(cautionTextPrefab);
    instance.layer = LayerMask.NameToLayer("Nyanko UI");
    instance.transform.parent = assistButtons;
    instance.transform.localPosition = new Vector3(0, 0, -1);
    instance.transform.localScale = new Vector3(45, 45, 1);
    FieldText Caution = instance.GetComponent<FieldText>();
    Caution.SetParam(GameString.GetString("FIELDCAUTION4"), Color.black, -1, instance.transform.position);
  }

  public void CreatePurchaseParticle() {
  }


  protected override void Awake() {
    base.Awake();

    // Captured once here so every loop's ResetAnimation can return the part to the same place.
    decopartsStartLocalPosition = decoparts.localPosition;
  }





  protected override void ResetAnimation() {
    base.ResetAnimation();
    decoparts.localPosition = decopartsStartLocalPosition;

    // Zeroing the lift timer makes the next lift start its squash from full scale.
    m_LiftingDeltaTime = 0;
    ActiveAssistUINoPlayAnime();
  }

  /// <summary>
  /// The hand and part positions recorded here are the baselines that Update uses to turn hand
  /// movement into part movement.
  /// </summary>
  public void DragStart() {
    Tap();

    handStartPosition = hand.localPosition;
    decopartsLocalPosition = decoparts.localPosition;
    dragging = true;
  }

  /// <summary>
  /// Both OpenPopUp states are rewound and sampled before the objects are toggled, so they appear
  /// or hide at the clip's first frame. The clip is played again only when showing with playAnime
  /// set.
  /// </summary>
  void _SetActiveAssistUI(bool active, bool playAnime = true)
  {
    string openPopupKey = "OpenPopUp";

    Animation[] anis = {assistArrows.animation, assistButtons.animation};
    foreach (var ani in anis) {
      AnimationState state = ani[openPopupKey];
      state.time = 0;
      state.enabled = true;
      ani.Sample();
    }

    assistArrows.gameObject.SetActive(active);
    assistButtons.gameObject.SetActive(active);
    if (active && playAnime) {
      foreach (var ani in anis) {
        ani.Play();
      }
    }
  }


  public void ActiveAssistUINoPlayAnime()
  {
    _SetActiveAssistUI(true, false);
  }

  public void ActiveAssistUI()
  {
    _SetActiveAssistUI(true, true);
  }

  public void DeactiveAssistUI()
  {
    _SetActiveAssistUI(false, true);
  }

  public void TapAndSE()
  {
    Tap();

    SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
  }







  

  void Update() {
    if (dragging) {
      Vector3 handDelta = hand.localPosition - handStartPosition;

      Vector2 axisU = new Vector2(-1 * 0.8f, 1.6f);
      Vector2 axisV = new Vector2( 1 * 0.8f, 1.6f);

      float width = (float)(20.0f/64.0f);	// 外枠の数字と合わせる
      // Projecting onto the two diagonal axes and scaling by 20/64 gives grid steps, and the +0.5
      // before flooring rounds to the nearest step. For a hand offset of (3.2, 0): u = floor(-2.56
      // × 0.3125 + 0.5) = -1 and v = floor(2.56 × 0.3125 + 0.5) = 1.
      int u = Mathf.FloorToInt(Vector2.Dot( (Vector2)handDelta, axisU) * width + 0.5f);
      int v = Mathf.FloorToInt(Vector2.Dot( (Vector2)handDelta, axisV) * width + 0.5f);

      // Each u step moves the part (-2, 1) and each v step (2, 1). The example above, u = -1 and v
      // = 1, gives a part offset of (4, 0). The hand's z offset is kept.
      handDelta.x = (-u -u+ v+v);
      handDelta.y = (u+v);

      decoparts.localPosition = decopartsLocalPosition + handDelta;
    }

    Vector3 pos = decoparts.transform.localPosition;
    Vector3 rockPos = rock.localPosition;
    // z is ignored in the comparison, so the part counts as on the rock when only x and y match
    // exactly.
    pos.z = rockPos.z = 0;
    if (pos == rockPos) {
      decopartsSprite.color = Color.red;
    } else {
      decopartsSprite.color = Color.white;
    }
    
    if (liftAnime) {
      LiftAnimation();
    }
  }

  public void DragStop() {
    UnTap();
    dragging = false;
  }


#region LiftUp
  // 得る時に持ち上げるような演出
  bool liftAnime = false;
  float m_LiftingDeltaTime = 0f;
  Vector3 m_DefaultPosition;
  public void ActiveLift() {
    // The position saved here is the centre the shake moves around, and DeactiveLift restores it.
    m_DefaultPosition = decoparts.localPosition;
    liftAnime = true;
  }
  public void DeactiveLift() {
    decoparts.localPosition = m_DefaultPosition;
    decoparts.localScale = Vector3.one;
    liftAnime = false;
  }

  public void LiftAnimation() {
    // The timer grows by 0.01 per call, that is per frame, so the squash to (0.9, 0.8) finishes
    // after 25 frames, when timer × 2 reaches 1.
    m_LiftingDeltaTime += 0.01f;
    decoparts.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.9f, 0.8f, 1f), m_LiftingDeltaTime * 2f);

    // timer × 50 rises by 0.5 each frame, so the x offset flips between -0.05 and +0.05 about
    // every two frames.
    float x = m_LiftingDeltaTime * 50f % 2f < 1f ? -0.05f : 0.05f;
    decoparts.localPosition = new Vector3(m_DefaultPosition.x + x, m_DefaultPosition.y, m_DefaultPosition.z);
  }
#endregion

}
