/*
 * Slides a UI element up into place: Start takes its current local position as open and a point
 * 180 units lower as closed, StartOpen makes Update lerp between them each frame, and Close snaps
 * it down.
 */
using UnityEngine;

public class FacilityReserveAnimation : MonoBehaviour {

  public enum UIState{
    NONE = -1,
    STARTOPEN,
    OPEN,
    CLOSE,
  };

  private UIState m_UIState = UIState.NONE;
  private Vector3 m_ClosedPosition;
  private Vector3 m_OpenedPosition;
  private float m_DeltaTime;

	// Use this for initialization
	void Start () {
    m_OpenedPosition = transform.localPosition;
    m_ClosedPosition = new Vector3(m_OpenedPosition.x,
                                   m_OpenedPosition.y - 180.0f,
                                   m_OpenedPosition.z);
	}
	
	// Update is called once per frame
	void Update () {
    switch(m_UIState){
    case UIState.STARTOPEN:
      OpenUIAnimation();
      break;
    case UIState.OPEN:
      break;
    case UIState.CLOSE:
      break;
    default:
      break;
    }
	}

  public void StartOpen(){
    m_UIState = UIState.STARTOPEN;
  }

  public void OpenUIAnimation(){
    // Scaling frame time by four makes the slide last about a quarter second.
    m_DeltaTime += Time.deltaTime * 4.0f;

    transform.localPosition = Vector3.Lerp(m_ClosedPosition, m_OpenedPosition, m_DeltaTime);

    if(m_DeltaTime >= 1.0f){
      // Resetting progress lets a later StartOpen replay the slide from the closed position.
      m_DeltaTime = 0.0f;
      m_UIState = UIState.OPEN;
    }
  }

  public void Close(){
    transform.localPosition = m_ClosedPosition;
  }
}
