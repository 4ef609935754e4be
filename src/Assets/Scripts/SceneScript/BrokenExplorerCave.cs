/*
 * Responds to a tap on the cave. After notifying the tutorial, it shows a field caution if the
 * player is below the item's unlock level or the bridge is unopened. Otherwise it shows a level
 * gauge while the attached ExtendBuildingObject is extending, or opens the extend dialog.
 */
using UnityEngine;


public class BrokenExplorerCave : MonoBehaviour {

	public void OnTap() {

		Tutorial_LetsExplorer.OnTapBrokenExplorerCave();

		if (PlayerController.sInstance.m_Level < GameController.sInstance.m_ItemList.Param[(int)ItemList.BROKENEXPLORERCAVE].UnLockLevel) {
			// 地震アイコンを表示
			TouchController.sInstance.CreateFieldCaution(transform, string.Format(GameString.GetString("FIELDCAUTION0"), GameController.sInstance.m_ItemList.Param[(int)ItemList.BROKENEXPLORERCAVE].UnLockLevel), Color.black, -1);
		}
		else if (!MapController.sInstance.m_BrokenBridge.HasOpenedBridge()) {
            // 橋がない場合
            TouchController.sInstance.CreateFieldCaution(transform, GameString.GetString("HINT17"), Color.black, -1);
        }
        else {
			// 設置物を調べる
			ExtendBuildingObject control = transform.GetComponent<ExtendBuildingObject>();
			
			if (control != null) {
				// 拡張中もしくは拡張可能の場合
				if (control.IsExtending()) {
					// Lvゲージパネルを表示
					Vector3 mousePos = GameCamera.Get().WorldToScreenPoint(transform.position);
					Vector3 touchpoint = UICamera.Get().ScreenToWorldPoint(mousePos);
					Vector3 pos = new Vector3(touchpoint.x - 100f, touchpoint.y - 20f, -50f);
					UIController.GrowMeterActiveOn(control, pos);
				}
				else {
					// 拡張ダイアログを表示
					UIController.OpenExplorerExtendDialog(control);
				}
			}
		}
	}
}
