/*
 * Stores a callback and its argument when Open is called, and runs the callback on Touch unless
 * closing is set. Close destroys the object at once; Update destroys it once closing is set and
 * its animation has stopped.
 */
using UnityEngine;

public class Bikkuri : MonoBehaviour
{
	private object param;
	private System.Action<object> touched;
	private bool closing = false;

	public void Open(System.Action<object> onTouched = null, object param = null)
	{
		this.param = param;
		this.touched = onTouched;
	}

	public void Close()
	{
		GameObject.Destroy(this.gameObject);
	}

	public void Update()
	{
		if (closing && !animation.isPlaying)
		{
			GameObject.Destroy(this.gameObject);
		}
	}

	public void Touch()
	{
		if (closing) return;
		if (touched != null)
		{
			touched(param);
		}
	}
}
