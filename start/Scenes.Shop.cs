// The shop's part of the game scene: the SHOP window, animals, the order shop, the facilities, coins and rubies.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Shop(SceneBuilder b, GameObject island, GameObject ui)
	{
		// The shop's icon opens the shop window (UIController.Open opens "Dialog" + the button's name).
		b.Button("SHOP", ui.transform, ui, UI(400f, 250f), new Vector2(100f, 100f)).MethodToEnded = "Open";
		GameObject facility = b.Obj("FacilityPopUp", ui.transform, typeof(ProcessingFacilityUI2));
		SceneBuilder.Set(ui.GetComponent<UIController>(), "m_FacilityPopUp", facility);
	}

	static void ShopWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		PopupPaths(b, ui.GetComponent<UIController>(), "m_AnimalPopUp:UI/Counter/Count", "m_ObjectMoveAssistButtons:ButtonsParent");
		// The facility window shows four goods.
		GameObject facility = SceneBuilder.Get<GameObject>(ui.GetComponent<UIController>(), "m_FacilityPopUp");
		var infos = new List<ProcessingFacilityUI2.Informations>();
		for (int i = 0; i < 4; i++) {
			infos.Add(new ProcessingFacilityUI2.Informations());
			b.Wire(infos[i], b.Obj("Info" + i, facility.transform).transform, 1);
		}
		facility.GetComponent<ProcessingFacilityUI2>().m_Infos = infos;
	}
}
