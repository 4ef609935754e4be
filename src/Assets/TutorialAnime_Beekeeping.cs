/*
 * Runs a beekeeping tutorial. Each hive sprite has child bee animations named BEE_A, BEE_B and
 * BEE_C, which are always played together. Awake resolves the empty-box and full-box sprites and
 * registers each hive as a jump target. A reset empties every hive, sets the bees hungry and
 * restores the counter to 4. Action(0) harvests the first hive, and other indices are ignored.
 */
using UnityEngine;

public class TutorialAnime_Beekeeping : TutorialAnimeBase
{
#region debug editor
  public exSprite[] m_bee;
  private exSpriteAnimation[] m_beeA;
  private exSpriteAnimation[] m_beeB;
  private exSpriteAnimation[] m_beeC;
  public GameObject m_popup;
  public GameObject m_icon;
  public TextMesh m_counter1;
  public TextMesh m_counter2;
  public GameObject m_popupIcon;
#endregion

  private exAtlas atlas;
  int emptySprite;
  int waitSprite;
  int counter = 4;

  /// <summary>
  /// For "hungry" the three bees play bee_a_hungry, bee_b_hungry and bee_c_hungry.
  /// </summary>
  void _SetAnimation(int i, string animeName)
  {
    string aName = "bee_a_"+animeName;
    string bName = "bee_b_"+animeName;
    string cName = "bee_c_"+animeName;
    m_beeA[i].Play(aName);
    m_beeB[i].Play(bName);
    m_beeC[i].Play(cName);
  }

  protected override void Awake() {
    base.Awake();
    // Both sprite indices come from the first hive's atlas, and SetSprite later uses that atlas
    // for every hive.
    atlas = m_bee[0].atlas;
    emptySprite = atlas.GetIndexByName("bee_box_empty");
    waitSprite = atlas.GetIndexByName("bee_box");

    int n = m_bee.Length;
    m_beeA = new exSpriteAnimation[n];
    m_beeB = new exSpriteAnimation[n];
    m_beeC = new exSpriteAnimation[n];
    for (int i = 0; i < n; i++) {
      Transform t = m_bee[i].gameObject.transform;
      AddAnimalJumpTarget(m_bee[i].gameObject);
      m_beeA[i] = t.FindChild("BEE_A").GetComponent<exSpriteAnimation>();
      m_beeB[i] = t.FindChild("BEE_B").GetComponent<exSpriteAnimation>();
      m_beeC[i] = t.FindChild("BEE_C").GetComponent<exSpriteAnimation>();
    }
  }

  protected override void ResetAnimation() {
    base.ResetAnimation();
    counter = 4;
    m_counter1.text = m_counter2.text = "4";
    m_popup.SetActive(false);
    m_icon.SetActive(false);
    for (int i = 0; i < m_beeA.Length; i++) {
      m_bee[i].SetSprite(atlas, emptySprite, false);
      m_bee[i].Commit();
      _SetAnimation(i, "hungry");
    }
    m_popupIcon.SetActive(true);
  }

  void Action(int i)
  {
    // Only the first hive reacts; calls for any other index return without change.
    if (i != 0) return;

    _SetAnimation(i, "harvest");
    JumpAnimal(i);
    CreateUseItemAnimation(m_bee[i].transform.position, ItemList.ASTRAGALUS, this.transform);
    m_bee[i].SetSprite(atlas, waitSprite, false);
    m_bee[i].Commit();
    // The counter is decremented before display, so the first harvest after a reset shows 3 on
    // both text meshes.
    m_counter1.text = m_counter2.text = (--counter).ToString();
  }

  void ActiveIcon()
  {
    m_icon.SetActive(true);
    m_popupIcon.SetActive(false);
    SoundManager.GetInstance().Play(SoundManager.SE.PopUpTap);
  }
}
