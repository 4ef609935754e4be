/*
 * Turns touch events on a button into callbacks and plays a small scale or bounce animation. Each
 * touch callback calls a delegate if one is set; otherwise it sends the configured method name to
 * CallBackClass and plays the sound picked by m_SoundType. StartAnimation picks a target and a
 * state, and Update then advances that state once per frame. Start records the rest scale and
 * position that every animation lerps from.
 */
using UnityEngine;

public class ButtonManager : MonoBehaviour
{
	public enum BtnAnimationState
	{
		NONE = -1,
		PRESSED = 0,
		RELEASED,
		POPING,
	};

  public enum SoundType
  {
    NONE = -1,
    TAP = 0,
    CLOSE,
    DECIDE
  };

  public GameObject      CallBackClass;
  public string          MethodToInvoke;
  public string          MethodToMoved;
  public string          MethodToEnded;
  /// <summary>
  /// Progress value shared by all three animations. Press raises it toward 1, Release lowers it
  /// back to 0, and Poping counts it up by 0.1 per frame.
  /// </summary>
  private float          m_Deltatime             = 0.0f;
  /// <summary>
  /// Frame of the last began or end callback. The start value never equals a frame count, so the
  /// first touch always passes. Began and end share this value, so an end in the same frame as a
  /// began is dropped.
  /// </summary>
  private int            lastFrame               = -124567;
  public  float          m_ButtonSpeed           = 10.0f;
  public  bool           m_AnimateFlag           = false;
  public  bool           m_NonAnimFlag           = false;
  public  BtnAnimationState m_BtnAnimationState  = BtnAnimationState.NONE;
  public  bool           ButtonEnable            = true;       //bool value true->enable / false->disable
	public	bool 		   FocusOutIsReleaseFlag   = true;
  private Vector3        m_DefaultScale;
  private Vector3        m_DefaultOffset;
  private Vector3        m_TransformedScale;
  private Vector3        m_TransformedOffset;

  private OnButtonPressedDelegate MethodDelegate;
  private OnButtonTouchedDelegate OnTouchedDelegate;

  public  SoundType       m_SoundType    = SoundType.TAP;
  
  public void SetDefaultScale(Vector3 s)
  {
    m_DefaultScale = s;
  }

  void Start()
  {
    m_DefaultScale  = transform.localScale;
    m_DefaultOffset = transform.localPosition;
  }
  
  void Update()
  {
    // m_NonAnimFlag pauses animation without clearing the state, so the same animation resumes
    // once the flag is cleared.
    if ( m_AnimateFlag == true && m_NonAnimFlag == false)
    {
      if(m_BtnAnimationState == BtnAnimationState.PRESSED)
      {
        Press();
      }
      else if(m_BtnAnimationState == BtnAnimationState.RELEASED)
      {
        Release();
      }
      else if(m_BtnAnimationState == BtnAnimationState.POPING)
      {
        Poping();
      }
    }
  }
  
  public void InvokeCallBack()
  {
    if (ButtonEnable == false) {
      return;
    }
    
    // The delegate runs only when no method name is set. With both set, the SendMessage path below
    // is used instead. No sound plays in this method.
    if (MethodDelegate != null)
    {
      if (MethodToInvoke == string.Empty || MethodToInvoke == null)
      {
        MethodDelegate(this);
        return;
      }
    }

    if (CallBackClass != null && MethodToInvoke != null && MethodToInvoke != string.Empty)
    {
      CallBackClass.SendMessage (MethodToInvoke, this, SendMessageOptions.DontRequireReceiver);
    }
  }
  
  public void OnTouchBeganCallBack()
  {
    if(lastFrame == Time.frameCount )
    {
      return;
    }
    
    lastFrame = Time.frameCount;
    
    if (ButtonEnable == false) {
      return;
    }
    
    // A touch delegate takes precedence over SendMessage and returns before any sound plays.
    if (OnTouchedDelegate != null)
    { 
      OnTouchedDelegate(this);
      return;
    }
    
    if (MethodToInvoke == string.Empty) {
      return;
    }
    
    if (CallBackClass != null)
    {
      CallBackClass.SendMessage (MethodToInvoke, this, SendMessageOptions.DontRequireReceiver);

      // Sound plays only when CallBackClass exists, and only after the message is sent. NONE is
      // silent, and any other value falls back to the tap sound.
      switch(m_SoundType)
      {
        case SoundType.CLOSE:
          SoundManager.GetInstance().Play(SoundManager.SE.CommonClose);
          break;
        case SoundType.TAP:
          SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
          break;
        case SoundType.DECIDE:
          SoundManager.GetInstance().Play(SoundManager.SE.CommonDecide);
          break;
        case SoundType.NONE:
          break;
        default:
          SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
          break;
      }
    }
  }
  
  public void OnTouchMoveCallBack()
  {
    if ( ButtonEnable == false ) {
      return;
    }
    
    if (OnTouchedDelegate != null)
    {
      OnTouchedDelegate(this);
      return;
    }
    
    if ( MethodToMoved == string.Empty ) {
      return;
    }
    
    if ( CallBackClass != null ) {
      CallBackClass.SendMessage (MethodToMoved, this, SendMessageOptions.DontRequireReceiver);
    }	
  }
  
  public void OnTouchEndCallBack()
  {
    if(lastFrame == Time.frameCount )
    {
      return;
    }
    
    lastFrame = Time.frameCount;

    if( ButtonEnable == false ) {
      return;
    }
    if (OnTouchedDelegate != null)
    {
      OnTouchedDelegate(this);
      return;
    }

    if ( MethodToEnded == string.Empty ) {
      return;
    }
    
    if ( CallBackClass != null ) {
      CallBackClass.SendMessage (MethodToEnded, this, SendMessageOptions.DontRequireReceiver);

      switch(m_SoundType)
      {
        case SoundType.CLOSE:
          SoundManager.GetInstance().Play(SoundManager.SE.CommonClose);
          break;
        case SoundType.TAP:
          SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
          break;
        case SoundType.DECIDE:
          SoundManager.GetInstance().Play(SoundManager.SE.CommonDecide);
          break;
        case SoundType.NONE:
          break;
        default:
          SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
          break;
      }
    }
  }
  
  /// <summary>
  /// Press and Release both aim at 90 percent of the rest scale in x and y, with z fixed to 1.
  /// Poping aims 4 units above the rest position. An unknown type still sets m_AnimateFlag but
  /// keeps the previous state.
  /// </summary>
  public void StartAnimation(string type)
  {
    m_AnimateFlag = true;
    switch (type)
    {
      case "Press":
        m_TransformedScale = new Vector3(m_DefaultScale.x*0.9f, m_DefaultScale.y*0.9f,1.0f);
        m_BtnAnimationState = BtnAnimationState.PRESSED;
        break;
      case "Release":
        m_TransformedScale  = new Vector3(m_DefaultScale.x*0.9f, m_DefaultScale.y*0.9f,1.0f);
        m_BtnAnimationState = BtnAnimationState.RELEASED;
        break;
      case "Poping":
        m_TransformedOffset = new Vector3(m_DefaultOffset.x, m_DefaultOffset.y+4f,0.0f);
        m_BtnAnimationState = BtnAnimationState.POPING;
        break;
      default:
        break;
    }
  }
  
  /// <summary>
  /// With m_ButtonSpeed 10 at 60 frames per second, each frame adds about 0.167, so the shrink
  /// completes in six frames. m_Deltatime is left at 1 or more rather than reset, so a later
  /// Release starts from the shrunken scale and counts back down.
  /// </summary>
  public void Press()
  {
    m_Deltatime += Time.deltaTime * m_ButtonSpeed;
    transform.localScale =  Vector3.Lerp(m_DefaultScale, m_TransformedScale, m_Deltatime);
    
    
    if (m_Deltatime >= 1.0f )
    {
      m_AnimateFlag = false;
      m_BtnAnimationState = BtnAnimationState.NONE;
    }
  }

  /// <summary>
  /// Lerp clamps values above 1, so the scale stays fully shrunk until m_Deltatime drops below 1.
  /// It then grows back to the rest scale, and Finish resets the progress to 0.
  /// </summary>
  public void Release()
  {
    m_Deltatime -= Time.deltaTime * m_ButtonSpeed;
    transform.localScale =  Vector3.Lerp(m_DefaultScale, m_TransformedScale, m_Deltatime);
    if( m_Deltatime <= 0.0f)
    {
      Finish ();
    }
  }

  /// <summary>
  /// Steps by a fixed 0.1 per frame regardless of frame time, so the bounce lasts about ten frames.
  /// The lerp factor rises to 0.5 and falls back: it is 0.3 at 0.3 and again 0.3 at 0.7. The peak
  /// is therefore half the 4-unit offset, and the bounce ends at the rest position.
  /// </summary>
  public void Poping()
  {
    m_Deltatime += 0.1f;
    transform.localPosition =  Vector3.Lerp(m_DefaultOffset, m_TransformedOffset, m_Deltatime < 0.5f ? m_Deltatime : 0.5f-(m_Deltatime-0.5f));
    if( m_Deltatime >= 1.0f)
    {
      Finish ();
    }
  }

  public void Finish()
  {
    m_AnimateFlag = false;
    m_BtnAnimationState = BtnAnimationState.NONE;
    m_Deltatime = 0.0f;
  }
  public void SetEnableCollider()
  {
    BoxCollider thisCollider = GetComponent<BoxCollider>();
    thisCollider.enabled = true;
  }
  
  public void SetDisableCollider()
  {
    BoxCollider thisCollider = GetComponent<BoxCollider>();
    thisCollider.enabled = false;
  }
  
  /// <summary>
  /// Walks up the parent chain, prepending each name. A Button under Panel under Canvas yields
  /// "/Canvas/Panel/Button".
  /// </summary>
  public string GetGameObjectPath (GameObject obj)
  {
    string path = "/" + obj.name;
    while (obj.transform.parent != null)
    {
      obj = obj.transform.parent.gameObject;
      path = "/" + obj.name + path;
    }
    return path;
  }
}
