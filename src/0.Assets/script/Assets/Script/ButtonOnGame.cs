/*
 * Touch forwards the input position via SendMessage to a method named in the Inspector on another
 * object. It then plays a tap clip, but only when that clip is registered by name on the Animation
 * component.
 */
using UnityEngine;

/// <summary>
/// ゲーム画面上のボタンコールバック用
/// NGUIのルートノードを参照しないので、NGUIのPanel_ALL上に配置しても大丈夫だと思う
/// </summary>
public class ButtonOnGame
	: MonoBehaviour
{
	public enum TouchType
	{
		Begin,
		Ended,
	}


	[SerializeField]
	private GameObject callbackObject;

	[SerializeField]
	private string method;

	[SerializeField]
	public TouchType touchType = TouchType.Ended;

	[SerializeField]
	private AnimationClip tapAnimationClip;

	[SerializeField]
	private Animation animationObj;

	public void Touch(Vector3 inputPosition)
	{
		if (callbackObject == null || string.IsNullOrEmpty(method))
		{
			return;
		}

		callbackObject.SendMessage(method, inputPosition);

		if( null != tapAnimationClip && null != animationObj && null != animationObj[tapAnimationClip.name] )
		{
			animationObj.Play( tapAnimationClip.name );
		}
	}
}
