/*
 * Runs a crop-cutting tutorial. Awake caches four objects under each field child: the star
 * particles, two crop objects and the field texture. The children must be named FIELD1 to FIELDn,
 * where n is the child count. A reset shows every texture and star and stops and hides both crops.
 * Action(i) clears field i, plays the harvest sound and spawns a wheat crop UI over it under the
 * grip icon.
 */
using UnityEngine;

public class TutorialAnime_Cut : TutorialAnimeBase {
  [SerializeField] GameObject fields = null;
  GameObject[] particles = null;
  GameObject[] crops0 = null;
  GameObject[] crops1 = null;
  GameObject[] textures = null;

  [SerializeField] GameObject cropUiPrefab = null;
  [SerializeField] GameObject gripIcon = null;

  protected override void Awake() {
    base.Awake();
    int n = fields.transform.childCount;
    particles = new GameObject[n];
    crops0 = new GameObject[n];
    crops1 = new GameObject[n];
    textures = new GameObject[n];

    for (int i = 0; i < n; i++) {
      // Lookup uses 1-based names, so child i of the arrays comes from "FIELD" + (i + 1) rather
      // than from the child order.
      Transform t = fields.transform.FindChild("FIELD" + (i+1));
      particles[i] = t.FindChild("HarvestStar").gameObject;
      crops0[i] = t.FindChild("Harvest/Crop_0").gameObject;
      crops1[i] = t.FindChild("Harvest/Crop_1").gameObject;
      textures[i] = t.FindChild("Texture").gameObject;
    }
  }

  protected override void ResetAnimation() {
    base.ResetAnimation();

    for(int i = 0; i < textures.Length; i++){
      textures[i].SetActive(true);
      crops0[i].animation.Stop();
      crops0[i].SetActive(false);
      crops1[i].animation.Stop();
      crops1[i].SetActive(false);
      particles[i].SetActive(true);
    }
  }

  void Action(int i)
  {
    textures[i].SetActive(false);
    particles[i].SetActive(false);
    SoundManager.GetInstance().Play(SoundManager.SE.PatchHarvesting);

    // UI
    {
      GameObject ui = (GameObject)Instantiate(cropUiPrefab);
      ui.transform.parent = gripIcon.transform;
      ui.transform.localScale = 1.4f * Vector3.one;
      ui.transform.position = textures[i].transform.position;
      // After world placement, only the local z is forced to -1 so the UI draws in front; x and y
      // keep the field's position.
      ui.transform.localPosition = new Vector3(ui.transform.localPosition.x, ui.transform.localPosition.y, -1);
      ui.GetComponent<UICropAnimation>().SetCropItemSprite(ItemList.WHEAT);
    }
  }

}
