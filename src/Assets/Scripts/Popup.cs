/*
 * Shows a popup anchored to a world point. Opening can move the game camera to the point plus
 * cameraMoveOffset. It then stores the point, activates the object and plays "OpenPopUp". Each
 * frame the popup is placed again, so it follows the point while the camera moves. Every popup
 * registers itself with the UIController in Awake.
 */
using UnityEngine;

public class Popup : MonoBehaviour {

    [SerializeField]
    private Vector2 cameraMoveOffset;
    
    // エフェクト的に表示している座標.
    private Vector3 showWorldPosition;

    /**
     * 座標を指定してポップアップ表示する.
     * 入力パラメータ
     *   worldPosition: wolrd座標
     *   isMoveEnable: ポップアップ表示時にカメラの移動を行うかどうか
     */
    public virtual void OpenByWorldPosition(Vector3 worldPosition, bool isMoveEnable = true) {
        if (isMoveEnable == true) {
            // カメラの移動.
            GameCamera.MoveHighSpeed((Vector2)worldPosition + cameraMoveOffset);
        }
        
        // 表示座標の保存.
        showWorldPosition = worldPosition;

        GameObject obj = this.gameObject;
        obj.SetActive(true);

        // オープンアニメーションの実行.
        Animation anim = obj.animation;
        
        anim.Play("OpenPopUp");

        _UpdatePosition();
    }

    private void _UpdatePosition() {
        // The world point goes through the game camera to screen space and back out through the UI
        // camera; the popup keeps its own z.
        Vector3 pos =  GameCamera.Get().WorldToScreenPoint(showWorldPosition);

        Vector3 wpos = UICamera.Get().ScreenToWorldPoint(pos);
        this.gameObject.transform.position = new Vector3(wpos.x, wpos.y, this.transform.position.z);
    }

    void Update() {
        // カメラは動いてるはずなので、ポップアップの座標を更新.
        _UpdatePosition();
    }

    public bool IsOpened() {
        return this.gameObject.activeSelf;
    }

    public virtual void Close() {
        this.gameObject.SetActive(false);
    }
    
    virtual protected void Awake() {
        UIController.sInstance.RegisterPopup(this);
    }
}
