using UnityEngine;

public class TitleCamera : MonoBehaviour {
	private static Camera this_;
	
	public static Camera Get() {
		return this_;
	}
	
	public void Awake() {
		this_ = camera;
	}
	
	void OnDestroy() {
		this_ = null;
	}
}
