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
		AnimalHouse(b, "CHICKENCOOP", DomesticAnimalManager.AnimalType.CHICKEN, ItemList.EGG, typeof(Chicken));
		AnimalHouse(b, "APIARY", DomesticAnimalManager.AnimalType.BEE, ItemList.HONEY, typeof(Bee));
		AnimalHouse(b, "COWPASTURE", DomesticAnimalManager.AnimalType.COW, ItemList.MILK, typeof(Cow));
		AnimalHouse(b, "PIGPEN", DomesticAnimalManager.AnimalType.PIG, ItemList.PORK, typeof(Pig));
	}

	// An animal house's prefab holds its animals (inactive until bought or restored) under "GameObject", the places they walk
	// to, the marks of its goods and the experience stars that collecting them shows.
	static void AnimalHouse(SceneBuilder b, string name, DomesticAnimalManager.AnimalType type, ItemList good, Type action)
	{
		GameObject house = b.Prefab((GameObject)Resources.Load(name));
		DomesticAnimalManager manager = house.AddComponent<DomesticAnimalManager>();
		manager.m_AnimalType = type;
		manager.m_GrowItem = (ItemListProperty)good;
		manager.m_AnimalsObject = b.Obj("GameObject", house.transform);
		manager.m_GetItem = GetItemEffect(b);
		int count = manager.m_AnimalMax[(int)type];
		Vector2[] points = new Vector2[count + 3];
		for (int i = 0; i < points.Length; i++) points[i] = new Vector2(-1.2f + 2.4f * i / (points.Length - 1), 0.5f);
		SceneBuilder.Set(manager, "points", points);
		manager.m_CompletionItem = new GameObject[count];
		manager.m_ExpStarList = new GameObject[count];
		for (int i = 0; i < count; i++) {
			manager.m_CompletionItem[i] = b.Obj("CompletionItem" + i, house.transform);
			manager.m_CompletionItem[i].SetActive(false);
			manager.m_ExpStarList[i] = b.Obj("ExpStar" + i, house.transform, typeof(ExperienceStar));
			manager.m_ExpStarList[i].SetActive(false);
			// The animals, touched as the island's objects are.
			// (Made inactive, so that they wake in the copies only.)
			GameObject animal = b.Obj(type.ToString(), manager.m_AnimalsObject.transform);
			animal.SetActive(false);
			foreach (Type t in new[] { typeof(BoxCollider), typeof(exSprite), typeof(exSpriteAnimation), typeof(AnimalManager), action }) animal.AddComponent(t);
			animal.tag = "GameObject";
			animal.GetComponent<exSprite>().atlas = new exAtlas();
			// The bees fly about their hive, which fills with honey.
			if (type == DomesticAnimalManager.AnimalType.BEE) Paths(b, animal.transform, "Honey", "BEE_A", "BEE_B", "BEE_C");
			animal.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 1f);
			animal.transform.localPosition = points[i];
			AnimalManager am = animal.GetComponent<AnimalManager>();
			am.m_Parent = house.transform;
			am.m_AnimalType = (AnimalManager.AnimalType)type;
			am.m_GrowItem = (ItemListProperty)good;
			am.m_ProperId = i;
			am.m_State = AnimalManager.AnimalState.NONE;
			am.m_ChildBoxCollider = animal.GetComponent<BoxCollider>();
			b.Wire(am, animal.transform, 1);
		}
		b.Wire(manager, house.transform, 1);
	}

	// The effect of an item flying to the storage (UIGetItemAnimation): a prefab with the parts that it finds.
	static GameObject GetItemEffect(SceneBuilder b)
	{
		GameObject effect = b.Prefab((GameObject)Resources.Load("start/GetItem"));
		Paths(b, effect.transform, "UIGetItemOption", "BackLight", "Particle");
		return effect;
	}

	static void ShopWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		UIController uic = ui.GetComponent<UIController>();
		PopupPaths(b, uic, "m_AnimalPopUp:UI/Counter/Count", "m_ObjectMoveAssistButtons:ButtonsParent");
		// The feed of the animal popup is dragged to the animals; the popup keeps the house it was opened on.
		uic.m_AnimalPopUp.AddComponent<AnimalPopUp>();
		GameObject feed = uic.m_AnimalPopUp.transform.Find("UI").gameObject;
		feed.tag = "UIObject";
		feed.AddComponent<exSprite>().atlas = new exAtlas();
		feed.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
		Clips(feed, 0.2f, "SelectObjectAnimation", "ReleaseObjectAnimation");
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
