/*
 * Plays the clip once through the attached AudioSource and counts frame time against the clip's
 * length; when that time runs out it replays the clip if the source's loop flag is set, or
 * destroys the object. OnDestroy then fires the single stored completion handler.
 */
using UnityEngine;

public class OneShotSE : MonoBehaviour {

	public AudioClip SE;

	private float mLength;
	private float mSeconds;

    public delegate void OnCompleteDelegate();
    private OnCompleteDelegate onCompleteDelegate = null;

	void Start () {
		mLength = SE.length;
		mSeconds = 0;
		audio.PlayOneShot (SE);
	}

	void Update () {
		if (mSeconds >= mLength) {
			if (audio.loop) {
				LoopRestart();
			}
			else {
				Destroy (gameObject);
			}
		}
		mSeconds += Time.deltaTime;
	}

	private void LoopRestart(){
		mSeconds = 0;
		audio.PlayOneShot (SE);
	}

    private void OnDestroy()
    {
        if (null != onCompleteDelegate)
        {
            onCompleteDelegate();
            onCompleteDelegate = null;
        }
    }

    public void SetCompleteDelegate(OnCompleteDelegate _handle)
    {
        onCompleteDelegate = _handle;
    }

}
