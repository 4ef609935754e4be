/*
 * Sets the orthographic camera size once on Awake from the camera's aspect ratio. The last
 * switchAspect threshold below the aspect picks cameraSize[i + 1], so cameraSize needs one more
 * entry than switchAspect. With the defaults, an aspect above 1.34 gives 500 and any other gives
 * 400.
 */
using UnityEngine;

// 開始時にカメラのサイズを自動切り替え
[ExecuteInEditMode]
public class CameraSizeSwitch : MonoBehaviour
{
	[SerializeField] private float[] switchAspect = new float[] { 1.34f };
	[SerializeField] private float[] cameraSize = new float[] { 400f, 500f };
	
	private void _Resize()
	{
		if (camera == null)
			return;
		
		float cAspect = camera.pixelWidth / camera.pixelHeight;
		float cSize = cameraSize[0];
		for (int i = 0; i < switchAspect.Length; ++i)
		{
			if (switchAspect[i] < cAspect)
				cSize = cameraSize[i + 1];
		}
		
		camera.orthographicSize = cSize;
	}
	
	private void Awake()
	{
		_Resize();
	}
}
