/*
 * Relays touch stages to targetObject by SendMessage, passing its own GameObject, under the method
 * names set for start, touching and end; an empty name or a missing target sends nothing.
 */
using UnityEngine;

public class SimpleTapObject : UnityEngine.MonoBehaviour {

	[SerializeField]
	public UnityEngine.GameObject	targetObject	= null;
	[SerializeField]
	public string		touchStart		= "";
	[SerializeField]
	public string		touching		= "";
	[SerializeField]
	public string		touchEnd		= "";

	private void _Callback(string method) {
		if(this.targetObject == null || string.IsNullOrEmpty(method)) {
			return;
		}

		this.targetObject.SendMessage(method, this.gameObject);
	}

	public void TouchStart() {
		_Callback(this.touchStart);
	}

	public void Touching() {
		_Callback(this.touching);
	}

	public void TouchEnd(){
		_Callback(this.touchEnd);
	}
}
