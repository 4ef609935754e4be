/*
 * Shows a shelf's children only while the shelf is near the camera's view, switching them in
 * LateUpdate and skipping the work when nothing changed since the last pass.
 */
using UnityEngine;

public class Shelf : MonoBehaviour {

	float cameraPositionY;


	float inCameraSize;

	[SerializeField]
	float mergin = 400f;

    // Use this for initialization
    void Awake () {

		// カメラの表示範囲に余白を加える
		Camera myCamera = UICamera.Get();
		// For example, an orthographic size of 500 with the default margin of 400 gives 900.
		inCameraSize = myCamera.orthographicSize + mergin;
	}

    int beforeChildCount = -1;
    bool beforeActive = false;
    // Update is called once per frame
    void LateUpdate () {
        _SetChildActive(_IsVisiable());
	}

    bool _IsVisiable()
    {
        // Only the parent's local y and this object's local y are summed; higher ancestors are not
        // counted.
        float position = this.transform.parent.localPosition.y + this.transform.localPosition.y;
		return (Mathf.Abs(position) < inCameraSize);
    }

    void _SetChildActive(bool active)
    {
        // The start value of -1 for the child count forces the first pass to run, and a child
        // added later also triggers a new pass.
        if(active == this.beforeActive && this.transform.childCount == beforeChildCount)
            return;

        this.beforeActive = active;
        this.beforeChildCount = this.transform.childCount;

        foreach (Transform child in this.transform)
        {
            GameObject gameObject = child.gameObject;
            if (gameObject.activeSelf ^ active)
                gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Clears the cached state so the next LateUpdate applies the visibility to the children again.
    /// </summary>
    public void ForceSetChildActive()
    {
        this.beforeActive = false;
        this.beforeChildCount = 0;
    }
    
}
