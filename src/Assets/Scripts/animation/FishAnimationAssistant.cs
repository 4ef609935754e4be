/*
 * Gives a fish sprite a random color at Start and switches on start and end ripple objects on
 * request.
 */
using UnityEngine;

public class FishAnimationAssistant : MonoBehaviour {
  //Property

  //Game Object
  public GameObject m_StartRipple;
  public GameObject m_EndRipple;

  private Color[] m_FishColorList =
  {
    new Color(255.0f/255.0f, 76.0f/255.0f, 89.0f/255.0f, 255.0f/255.0f),
    new Color(0.0f/255.0f, 156.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f),
    new Color(206.0f/255.0f, 144.0f/255.0f, 245.0f/255.0f, 255.0f/255.0f),
    new Color(255.0f/255.0f, 137.0f/255.0f, 190.0f/255.0f, 255.0f/255.0f),
    new Color(255.0f/255.0f, 208.0f/255.0f, 22.0f/255.0f, 255.0f/255.0f),
    new Color(255.0f/255.0f, 47.0f/255.0f, 20.0f/255.0f, 255.0f/255.0f),
  };

	// Use this for initialization
	void Start () {
    // Random.Range with ints excludes the upper bound, so any of the six colors can be picked.
    GetComponent<exSprite>().color = m_FishColorList[Random.Range(0, m_FishColorList.Length)];
	}

  // Update is called once per frame
	void Update () {
	
	}

  private void StartRipple(){
    // Only activates the ripple object; nothing here deactivates it again.
    m_StartRipple.SetActive(true);
  }

  private void EndRipple(){
    m_EndRipple.SetActive(true);
  }
}
