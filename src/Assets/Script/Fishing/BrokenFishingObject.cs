/*
 * Responds to a tap on the broken fishing spot with the first case that applies: a caution naming
 * the unlock level, a hint while map area 0 is not yet extended, or the grow meter or extend
 * dialog of the attached ExtendBuildingObject.
 */
using UnityEngine;

public class BrokenFishingObject : MonoBehaviour {
	public void OnTap() {
		if (PlayerController.sInstance.m_Level < FishingController.sInstance.m_TutorialParam.UnlockLevel) {
			TouchController.sInstance.CreateFieldCaution(base.transform, string.Format(GameString.GetString("FIELDCAUTION0", false, true), FishingController.sInstance.m_TutorialParam.UnlockLevel), Color.black, -1);
		}
		else if (!MapController.sInstance.HasExtendedArea(0)) {
			TouchController.sInstance.CreateFieldCaution(base.transform, GameString.GetString("HINT17", false, true), Color.black, -1);
			Tutorial_LetsFishing.OnTapBrokenFishPoint();
		}
		else {
			ExtendBuildingObject component = base.transform.GetComponent<ExtendBuildingObject>();
			if (component != null) {
				Tutorial_LetsFishing.OnTapBrokenFishPoint();
				if (component.IsExtending()) {
					// The spot's world position is projected to the screen by the game camera and
					// back into UI-camera space, then moved 100 left and 20 down at a fixed depth
					// of -50, so the meter appears next to the spot.
					Vector3 position = GameCamera.Get().WorldToScreenPoint(base.transform.position);
					Vector3 worldPoint = UICamera.Get().ScreenToWorldPoint(position);
					Vector3 offset = new Vector3(worldPoint.x - 100f, worldPoint.y - 20f, -50f);
					UIController.GrowMeterActiveOn(component, offset);
				}
				else {
					UIController.OpenFishingExtendDialog(component);
				}
			}
		}
	}
}
